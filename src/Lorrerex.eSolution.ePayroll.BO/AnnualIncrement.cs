using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class AnnualIncrement
    {
        public DateTime ANNU_INC_DATE { get; set; }
        public string AUTOID { get; set; }
        public string CAREERID { get; set; }
        public string COMPUTED_SALARY { get; set; }
        public DateTime EFFECTIVE_DATE { get; set; }
        public string NEW_SALARY { get; set; }
        public string NOWPR { get; set; }
        public string OLD_SALARY { get; set; }
        public string PB_RATING { get; set; }
        public string PERIOD { get; set; }
        public DateTime PROGRESSION_DATE { get; set; }
        public string P_BONUS { get; set; }
        public string SALARY_WAGE_MAX { get; set; }
        public string SALARY_WAGE_MIN { get; set; }
        public string WAGE_INC_AMT { get; set; }
    }
}
