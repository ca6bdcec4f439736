using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EMPPROS_KEY
    {
        public string CODE { get; set; }
        public string EMP_NO { get; set; }
        public string PAY_EFFECTIVE_DATE { get; set; }
        public string PROGRESSION_DATE { get; set; }
    }
}
