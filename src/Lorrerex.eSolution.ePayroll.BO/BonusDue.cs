using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class BonusDue
    {
        public string AUTOID { get; set; }
        public string AWS_DATE { get; set; }
        public string BONUS_CODE { get; set; }
        public string BONUS_DUE_AMT { get; set; }
        public string CAREERID { get; set; }
        public string CYCLE { get; set; }
        public string EMP_NO { get; set; }
        public string IS_CONFIRMED { get; set; }
        public string IS_PAYMENT { get; set; }
        public string NEXT_AWS_DATE { get; set; }
        public string PERIOD { get; set; }
        public string TOTAL_WAGE { get; set; }
        public string WORK_PAID_PERIOD { get; set; }
    }
}
