using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class MvcNew
    {
        public MvcNew()
        {
            Profile = new Profile();
        }

        public string Amount { get; set; }
        public string Code { get; set; }
        public Profile Profile { get; set; }
        public string Type { get; set; }
    }
}
