using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class INDO_TAX_OBJ
    {
        public string EMP_NO { get; set; }
        public string JAMSOS_EE { get; set; }
        public string JAMSOS_ER { get; set; }
        public string JAMSOS_IT { get; set; }
        public string Jkn_ee { get; set; }
        public string Jkn_er { get; set; }
        public string Jp_ee { get; set; }
        public string Jp_er { get; set; }
    }
}
