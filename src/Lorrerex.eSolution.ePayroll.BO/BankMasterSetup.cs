using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class BankMasterSetup
    {
        public string BANKNAME { get; set; }
        public string BANK_ADDRESS { get; set; }
        public string BANK_BRANCH { get; set; }
        public string BANK_CODE { get; set; }
        public string BANK_ID { get; set; }
        public string COMPANYNAME { get; set; }
        public string COUNTRY { get; set; }
        public string CURRENCYCODE { get; set; }
        public string SETTLEMENT_AC_NO { get; set; }
        public string SWIFTCODE { get; set; }
    }
}
