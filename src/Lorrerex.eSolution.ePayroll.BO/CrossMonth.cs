using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CrossMonth
    {
        public CrossMonth()
        {
            Profile = new Profile();
        }

        public string IsXMonth { get; set; }
        public Profile Profile { get; set; }
    }
}
