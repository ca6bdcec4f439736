using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class MidMonthPayroll
    {
        public MidMonthPayroll()
        {
            Period = new Period();
            Query = new Query();
        }

        public string BENEFIT { get; set; }
        public string BS_MAX { get; set; }
        public string BS_MIN { get; set; }
        public string CHECKED { get; set; }
        public string CYCLE { get; set; }
        public string DEPARTMENT_CODE { get; set; }
        public string ID { get; set; }
        public string MID_MONTH_AMT { get; set; }
        public string PERIOD { get; set; }
        public Period Period { get; set; }
        public Query Query { get; set; }
        public string USERID { get; set; }
    }
}
