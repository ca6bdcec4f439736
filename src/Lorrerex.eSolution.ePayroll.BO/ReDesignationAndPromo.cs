using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ReDesignationAndPromo
    {
        public string AUTOID { get; set; }
        public string CPFLEVY { get; set; }
        public string CST { get; set; }
        public string CpfAcNo { get; set; }
        public string DEP { get; set; }
        public string DIV { get; set; }
        public string EMP_NO { get; set; }
        public string EMP_TYPE { get; set; }
        public string IC { get; set; }
        public string IncomeTaxNo { get; set; }
        public string IsSemiMonth { get; set; }
        public string MODIFY_BY { get; set; }
        public string MODIFY_DATE { get; set; }
        public string MidMonthPercent { get; set; }
        public string NEW_ID { get; set; }
        public string OCU { get; set; }
        public string OLD_ID { get; set; }
        public string PROMO_TYPE { get; set; }
        public string PR_APRR_DATE { get; set; }
        public string PayType { get; set; }
        public string Pay_Group { get; set; } = string.Empty;
        public string SEC { get; set; }
        public string WORKGROUP { get; set; }
    }
}
