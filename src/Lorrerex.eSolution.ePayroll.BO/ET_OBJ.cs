using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ET_OBJ
    {
        public DateTime CONFIRM_DUE_DATE { get; set; }
        public DateTime CONFIRM_ON_DATE { get; set; }
        public DateTime EFFECTIVE_DATE { get; set; }
        public string EMP_NO { get; set; }
        public string PROBATION_PRD { get; set; }
        public DateTime RETIRE_AGE_DATE { get; set; }
    }
}
