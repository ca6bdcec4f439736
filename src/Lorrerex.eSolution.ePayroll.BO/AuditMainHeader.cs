using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class AuditMainHeader
    {
        public AuditMainHeader()
        {
            ReportUtil = new ReportUtility();
        }

        public DateTime DATECREATED { get; set; }
        public string EMP_NO { get; set; }
        public string ID { get; set; }
        public string Page { get; set; } = string.Empty;
        public string REMARKS { get; set; }
        public ReportUtility ReportUtil { get; set; }
        public string STATUS { get; set; }
        public string UQuery { get; set; }
        public string XQuery { get; set; }
    }
}
