using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PayparaDayRate
    {
        public PayparaDayRate()
        {
            Profile = new Profile();
        }

        public string AutoID { get; set; }
        public Profile Profile { get; set; }
        public string dailyhour { get; set; }
        public string daydesc { get; set; }
    }
}
