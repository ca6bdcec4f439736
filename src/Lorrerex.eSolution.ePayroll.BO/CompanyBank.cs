using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CompanyBank
    {
        public CompanyBank()
        {
            Bank = new Bank();
            Company = new Company();
        }

        public string AccountNo { get; set; }
        public Bank Bank { get; set; }
        public Company Company { get; set; }
        public string ID { get; set; }
    }
}
