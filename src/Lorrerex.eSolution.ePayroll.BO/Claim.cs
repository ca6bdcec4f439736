using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Claim
    {
        public string AllowDedCode { get; set; }
        public string EmpCode { get; set; }
        public string PeriodToTransfer { get; set; }
    }
}
