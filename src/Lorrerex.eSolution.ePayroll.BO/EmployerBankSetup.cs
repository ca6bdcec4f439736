using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmployerBankSetup
    {
        public string ACCOUNT_NO { get; set; }
        public string BANK_BRANCH { get; set; }
        public string BANK_ID { get; set; }
        public string BANK_NAME { get; set; }
        public string COMPANYCODE { get; set; }
        public string COUNTRY { get; set; }
        public string CompanyName { get; set; }
        public string EMP_NO { get; set; }
        public string ER_BANK_CODE { get; set; }
        public string ID { get; set; }
    }
}
