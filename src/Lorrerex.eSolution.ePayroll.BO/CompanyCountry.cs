using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CompanyCountry
    {
        public CompanyCountry()
        {
            Country = new Country();
            Profile = new Profile();
        }

        public Company Company { get; set; }
        public Country Country { get; set; }
        public Profile Profile { get; set; }
    }
}
