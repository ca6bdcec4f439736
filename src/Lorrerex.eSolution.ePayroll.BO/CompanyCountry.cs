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
            Company = new Company();
            Company.CompanyCountry = this;
        }

        // the country entry of its owner company (the cycle Company -> CompanyCountry -> Company)
        public CompanyCountry(Company company)
        {
            Country = new Country();
            Profile = new Profile();
            Company = company;
        }

        public Company Company { get; set; }
        public Country Country { get; set; }
        public Profile Profile { get; set; }
    }
}
