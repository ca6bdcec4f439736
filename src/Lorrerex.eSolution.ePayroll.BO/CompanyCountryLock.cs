using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CompanyCountryLock
    {
        public CompanyCountryLock()
        {
            Company = new Company();
            Country = new Country();
            Period = new Period();
        }

        public Company Company { get; set; }
        public Country Country { get; set; }
        public string Lock { get; set; }
        public Period Period { get; set; }
    }
}
