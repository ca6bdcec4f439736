using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Sunset
    {
        public Sunset()
        {
            Period = new Period();
            Query = new Query();
        }

        public string ALLOW_CODE { get; set; }
        public string AMOUNT { get; set; }
        public string AUTOID { get; set; }
        public string DEPARTMENT_CODE { get; set; }
        public string EMPLOYMENT_TYPE { get; set; }
        public string EMP_NO { get; set; }
        public string FromDate { get; set; }
        public string IsCheck { get; set; }
        public Period Period { get; set; }
        public Query Query { get; set; }
        public string SCHEME { get; set; }
        public string TIER { get; set; }
        public string ToDate { get; set; }
        public string WORK_HOURS { get; set; }
    }
}
