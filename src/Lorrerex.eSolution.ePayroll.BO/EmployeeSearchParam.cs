using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmployeeSearchParam
    {
        public EmployeeSearchParam()
        {
            Period = new Period();
        }

        public string CompanyCode { get; set; }
        public string EmpNo { get; set; } = string.Empty;
        public string EndDate { get; set; }
        public Period Period { get; set; }
        public string StartDate { get; set; }
        public string UQuery { get; set; }
        public string XQuery { get; set; }
        public string Year { get; set; }
    }
}
