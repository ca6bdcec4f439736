using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class LEV_BEF_SCHEME
    {
        public string ACTION_CODE { get; set; }
        public string BENEFIT_SCHEME { get; set; }
        public DateTime BF_EFF_DATE { get; set; }
        public string EMP_NO { get; set; }
        public string FK_LV { get; set; }
        public string LEAVE_SCHEME { get; set; }
        public DateTime LV_EFF_DATE { get; set; }
        public string OLD_BF_SCHEME { get; set; }
        public string OLD_LV_SCHEME { get; set; }
        public string TYPE { get; set; }
    }
}
