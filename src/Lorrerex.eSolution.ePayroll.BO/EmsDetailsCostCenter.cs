using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmsDetailsCostCenter
    {
        public string CostCentre { get; set; }
        public string Department { get; set; }
        public string EmpNo { get; set; }
        public string Percent { get; set; }
        public string Period { get; set; }
    }
}
