using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EMP_ALW_OBJECT
    {
        public string ALLOW_CODE { get; set; }
        public string AMT { get; set; }
        public string CURR_CODE { get; set; }
        public string DESCRIPTION { get; set; }
        public DateTime EFFDATE { get; set; }
        public string EMP_NO { get; set; }
        public DateTime ENDDATE { get; set; }
        public string ID { get; set; }
        public string INCREMENTAL { get; set; }
        public string IS_PAY_MONTHLY { get; set; }
        public string IS_PCB { get; set; }
        public string REPAYMENT_TIMES { get; set; }
        public DateTime STARTDATE { get; set; }
        public string TAMT { get; set; }
    }
}
