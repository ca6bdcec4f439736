using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class BankExport
    {
        public BankExport()
        {
            Profile = new Profile();
        }

        public string Code { get; set; }
        public string Date { get; set; }
        public Profile Profile { get; set; }
    }
}
