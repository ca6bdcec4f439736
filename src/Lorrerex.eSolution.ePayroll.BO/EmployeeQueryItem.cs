using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmployeeQueryItem
    {
        public string CompanyCode { get; set; }
        public string Country { get; set; }
        public string Cycle { get; set; }
        public string EmpNo { get; set; }
        public string Period { get; set; }
        public string TrialRun { get; set; }
        public string Uquery { get; set; }
        public string Wquery { get; set; } = string.Empty;
        public string Xquery { get; set; }
    }
}
