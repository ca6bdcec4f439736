using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class IncoCalc
    {
        public string Cycle { get; set; }
        public string Emp_No { get; set; }
        public string Period { get; set; }
        public string TextFile { get; set; }
        public string UserID { get; set; }
    }
}
