using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class GLHeaderNew
    {
        public string AllowCode { get; set; }
        public string CRAccount { get; set; }
        public string CRBreak { get; set; }
        public string CRCostCentre { get; set; }
        public string CRCtr { get; set; }
        public string CRLineId { get; set; }
        public string CRProfit { get; set; }
        public string Category { get; set; }
        public string Changes { get; set; }
        public string CreatedDate { get; set; }
        public string CreatedUserId { get; set; }
        public string DRAccount { get; set; }
        public string DRBreak { get; set; }
        public string DRCostCentre { get; set; }
        public string DRCtr { get; set; }
        public string DRLineId { get; set; }
        public string DRProfit { get; set; }
        public string Description { get; set; }
        public string FunctionalArea { get; set; }
        public string GLID { get; set; }
        public string ShowAllowDesc { get; set; }
    }
}
