using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EMPMISC_OBJ
    {
        public string DEMERIT_INDICATOR { get; set; }
        public string EMP_NO { get; set; }
        public string IR21 { get; set; }
        public string LASTUPDATEDATE { get; set; }
        public string NO_SDF { get; set; }
    }
}
