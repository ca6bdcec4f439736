using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class TERMINATION_OBJ
    {
        public string AGE { get; set; }
        public string EMP_NO { get; set; }
        public DateTime LAST_PAYMENT_DATE { get; set; }
        public string NOTICE_PRD { get; set; }
        public string REASON_TERMINATE_CODE { get; set; }
        public string SERVICE_YEAR { get; set; }
        public DateTime TERMINATION_DATE { get; set; }
    }
}
