using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ReportWriter
    {
        public string Cycle { get; set; }
        public string FromFinancialPeriod { get; set; }
        public string Groupby1 { get; set; }
        public string Groupby2 { get; set; }
        public string Groupby3 { get; set; }
        public string Groupby4 { get; set; }
        public string IncludeResign { get; set; }
        public string IncludeZero { get; set; }
        public string Orderby1 { get; set; }
        public string Orderby2 { get; set; }
        public string Orderby3 { get; set; }
        public string Orderby4 { get; set; }
        public string PeriodFrom { get; set; }
        public string ReportId { get; set; }
        public string RetrieveLatestCareer { get; set; }
        public string ToFinancialPeriod { get; set; }
    }
}
