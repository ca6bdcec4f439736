using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class FORMULATYPE
    {
        public string CALENDAR_DAY { get; set; }
        public string DAY14_PER_MTH { get; set; }
        public string DAY16_PER_MTH { get; set; }
        public string DAY22_PER_MTH { get; set; }
        public string DAY24_PER_MTH { get; set; }
        public string DAY26_PER_MTH { get; set; }
        public string DAY30_PER_MTH { get; set; }
        public string USER_DEFINED_DAYS { get; set; }
        public string WORKINGDAY_PER_MTH { get; set; }
        public string WORKINGDAY_PER_WEEK { get; set; }
        public string WORKING_HRS { get; set; }
        public string WORKING_YEAR { get; set; }
    }
}
