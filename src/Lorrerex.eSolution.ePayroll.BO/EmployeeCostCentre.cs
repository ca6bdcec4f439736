using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmployeeCostCentre
    {
        public EmployeeCostCentre()
        {
            CostCentre = new Code();
            Employee = new Employee();
            Period = new Period();
            ReportUtility = new ReportUtility();
            department = new Code();
        }

        public Code CostCentre { get; set; }
        public Employee Employee { get; set; }
        public Period Period { get; set; }
        public string Periodend { get; set; }
        public string Periodstart { get; set; }
        public ReportUtility ReportUtility { get; set; }
        public Code department { get; set; }
        public string percent { get; set; }
        public string periodstring { get; set; }
    }
}
