using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class FORMULATYPE
    {
        public string CALENDAR_DAY { get; set; } = "10";
        public string DAY14_PER_MTH { get; set; } = "04";
        public string DAY16_PER_MTH { get; set; } = "06";
        public string DAY22_PER_MTH { get; set; } = "09";
        public string DAY24_PER_MTH { get; set; } = "05";
        public string DAY26_PER_MTH { get; set; } = "08";
        public string DAY30_PER_MTH { get; set; } = "07";
        public string USER_DEFINED_DAYS { get; set; } = "12";
        public string WORKINGDAY_PER_MTH { get; set; } = "02";
        public string WORKINGDAY_PER_WEEK { get; set; } = "03";
        public string WORKING_HRS { get; set; } = "11";
        public string WORKING_YEAR { get; set; } = "01";
    }
}
