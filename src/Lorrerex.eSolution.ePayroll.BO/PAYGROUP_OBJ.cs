using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PAYGROUP_OBJ
    {
        public string DAILYRATEFORMULA { get; set; }
        public string DAY1 { get; set; }
        public string DAY10 { get; set; }
        public string DAY2 { get; set; }
        public string DAY3 { get; set; }
        public string DAY4 { get; set; }
        public string DAY5 { get; set; }
        public string DAY6 { get; set; }
        public string DAY7 { get; set; }
        public string DAY8 { get; set; }
        public string DAY9 { get; set; }
        public string DAYWORKPERWEEK { get; set; }
        public string EMP_NO { get; set; }
        public string ENDDATE { get; set; }
        public string HOURWORKPERYEAR { get; set; }
        public string NPLFORMULA { get; set; }
        public string PAY_GROUP { get; set; }
        public string STARTDATE { get; set; }
        public string WEEKNUMBER { get; set; }
        public string YEAR { get; set; }
    }
}
