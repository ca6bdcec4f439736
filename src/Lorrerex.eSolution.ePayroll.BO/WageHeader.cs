using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class WageHeader
    {
        public WageHeader()
        {
            OccuMap = new OccuMap();
        }

        public string Category { get; set; }
        public string CodeType { get; set; }
        public string DEPARTMENT { get; set; }
        public string EDUCATION_CODE { get; set; } = string.Empty;
        public string EMPLOYMENT_TYPE { get; set; }
        public string JOB_GRADE { get; set; }
        public string OCCUPATION_CODE { get; set; }
        public OccuMap OccuMap { get; set; }
        public string SCHEME { get; set; }
        public string TIER { get; set; }
        public string WAGE_ID { get; set; }
        public string WAGE_TYPE { get; set; }
    }
}
