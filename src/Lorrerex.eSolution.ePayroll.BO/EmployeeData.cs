using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmployeeData
    {
        public string EMP_NO { get; set; }
        public string WQUERY { get; set; }
    }
}
