using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Address
    {
        public Address()
        {
            Company = new Company();
            Company.Address = this;
            Country = new Country();
        }

        // the address of its owner company (the cycle Company -> Address -> Company)
        public Address(Company company)
        {
            Company = company;
            Country = new Country();
        }

        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string BlockNo { get; set; }
        public string Building { get; set; }
        public Company Company { get; set; }
        public string ContactRelationship { get; set; }
        public Country Country { get; set; }
        public string Designation { get; set; }
        public string Email { get; set; }
        public string EmergencyContact { get; set; }
        public string Emp_no { get; set; }
        public string FaxNumber { get; set; }
        public string HomeNo { get; set; }
        public string ID { get; set; }
        public string IS_IRAS_ADDRESS { get; set; }
        public string Level { get; set; }
        public string MobileNumber { get; set; }
        public string OfficeExt { get; set; }
        public string OfficeFax { get; set; }
        public string OfficeMail { get; set; }
        public string OfficePhone { get; set; }
        public string PagerNumber { get; set; }
        public string PhoneNumber { get; set; }
        public string Postal { get; set; }
        public string SpouseName { get; set; }
        public string State { get; set; }
        public string StreetName { get; set; }
        public string Type { get; set; }
        public string Unit { get; set; }
    }
}
