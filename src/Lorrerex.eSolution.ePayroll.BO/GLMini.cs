using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class GLMini
    {
        public string AccountCode { get; set; }
        public string AllowCode { get; set; } = string.Empty;
        public string Assignment { get; set; }
        public string BaselineDate { get; set; }
        public string BusinessArea { get; set; }
        public string CostCentre { get; set; }
        public string CreditAmount { get; set; }
        public string DebitAmount { get; set; }
        public string EmpNo { get; set; } = string.Empty;
        public string FunctionalArea { get; set; }
        public int ID { get; set; }
        public string Period { get; set; } = string.Empty;
        public string PostingKey { get; set; }
        public string TaxCode { get; set; }
        public string Text { get; set; }
    }
}
