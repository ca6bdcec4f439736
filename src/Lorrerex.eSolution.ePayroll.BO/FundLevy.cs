using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class FundLevy
    {
        public string CATEGORY { get; set; }
        public string CLASS { get; set; }
        public string Code { get; set; }
        public string DAILY_RATE { get; set; }
        public string DESCRIPTION { get; set; }
        public string ID { get; set; }
        public string MAX_PER_MTH { get; set; }
        public string PERIOD_PART { get; set; }
        public string SDF { get; set; }
        public string SDF_MAX { get; set; }
        public string SDF_MIN { get; set; }
    }
}
