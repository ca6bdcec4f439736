using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmsDetailsBankItem
    {
        public string Amount { get; set; }
        public string BankBranch { get; set; }
        public string BankID { get; set; }
        public string CurrencyCode { get; set; }
        public string EmpNo { get; set; }
        public string IsDefault { get; set; }
        public string IsDelete { get; set; }
        public string MultiCurrFlag { get; set; }
        public string Percent_ { get; set; }
    }
}
