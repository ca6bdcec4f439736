using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Password
    {
        public Password()
        {
            User = new User();
        }

        public string Expiry { get; set; }
        public string LastChange { get; set; }
        public User User { get; set; }
        public string Value { get; set; }
    }
}
