using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ModifyRecord
    {
        public string ADJ_BASIC { get; set; }
        public string AMT_EE { get; set; }
        public string AMT_ER { get; set; }
        public string BASE_EXCHANGE_RATE { get; set; }
        public string BATCH_GROUP { get; set; }
        public string CATEGORY { get; set; }
        public string CLASSIFICATION_CODE { get; set; }
        public string COMPANY { get; set; }
        public string COSTCENTER { get; set; }
        public string CPFREFERENCE { get; set; }
        public string CPFTYPE { get; set; }
        public string CURR_CODE { get; set; }
        public string CV_AMT_EE { get; set; }
        public string CV_AMT_ER { get; set; }
        public string CYCLE { get; set; }
        public string DAILYAMT { get; set; }
        public string DAILYRATE { get; set; }
        public string DAY { get; set; }
        public string DEPARTMENT { get; set; }
        public string DESCR { get; set; }
        public string DIVISION { get; set; }
        public string EMP_NO { get; set; }
        public string EXCHANGE_RATE { get; set; }
        public string FACTOR { get; set; }
        public string FAMOUNT_EE { get; set; }
        public string FAMOUNT_ER { get; set; }
        public string FCURR_CODE { get; set; }
        public string FREQUENCY { get; set; }
        public string HOUR { get; set; }
        public string HOURLYRATE { get; set; }
        public string ID { get; set; }
        public string NO { get; set; }
        public string OT_TYPE { get; set; }
        public string PAYCODE { get; set; }
        public string PERIOD { get; set; }
        public string RATE { get; set; }
        public string SCURR_CODE { get; set; }
        public string SECTION { get; set; }
        public string SPLIT_AMT { get; set; }
        public string TRANSTYPE { get; set; }
        public string TRIAL_RUN { get; set; }
    }
}
