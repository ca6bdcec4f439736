using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Company
    {
        public Company()
        {
            Address = new Address(this);
            CompanyCountry = new CompanyCountry(this);
        }

        public Address Address { get; set; }
        public string Code { get; set; } = string.Empty;
        public CompanyCountry CompanyCountry { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string Photograph { get; set; }
        public string RegistrationNumber { get; set; }
        public string WebsiteAddress { get; set; }
    }
}
