using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EMPLOYMENT_OBJ
    {
        public DateTime CONFIRM_DUE_DATE { get; set; }
        public DateTime CONFIRM_ON_DATE { get; set; }
        public string CURR_CODE { get; set; }
        public string DEMERIT_INDICATOR { get; set; }
        public DateTime EFFECTIVE_DATE { get; set; }
        public string EMPLOYMENT_STATUS { get; set; }
        public string EMP_NO { get; set; }
        public DateTime EXPIRY_DATE { get; set; }
        public string FCURR_CODE { get; set; }
        public string FESTIVAL_ADVANCE { get; set; }
        public string IC_CHECK_NO { get; set; }
        public string IS_DELETE { get; set; }
        public string LASTUPDATEDATE { get; set; }
        public string NSS_STATUS { get; set; }
        public string NS_SERVICE { get; set; }
        public string PROBATION_PRD { get; set; }
        public DateTime REAPPOINT_DATE { get; set; }
        public DateTime REEMPLOY_DATE { get; set; }
        public string RESTRAINT { get; set; }
        public string RETIRE_AGE { get; set; }
        public DateTime RETIRE_AGE_DATE { get; set; }
        public string SHIFT_WORKER { get; set; }
        public string TENURE_SERV { get; set; }
    }
}
