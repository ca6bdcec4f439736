using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CALENDAR_OBJ
    {
        public string DATE { get; set; }
        public string EMP_NO { get; set; }
        public string WORKCODE { get; set; }
    }
}
