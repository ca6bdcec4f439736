using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmsDetailsEmpAllowanceItem
    {
        public string AllowCode { get; set; }
        public string Amount { get; set; }
        public string CurrCode { get; set; }
        public DateTime EffDate { get; set; }
        public string EmpNo { get; set; }
        public DateTime EndDate { get; set; }
        public string Incremental { get; set; }
        public string IsPaymonthly { get; set; }
        public string IsPcb { get; set; }
        public string RepaymentTime { get; set; }
        public DateTime StartDate { get; set; }
        public string TotalAmount { get; set; }
    }
}
