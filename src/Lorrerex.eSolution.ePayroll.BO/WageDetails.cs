using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class WageDetails
    {
        public string ID { get; set; }
        public string MAX_AMT { get; set; }
        public string MID_AMT { get; set; }
        public string MIN_AMT { get; set; }
        public string TIER { get; set; }
        public string WAGE { get; set; }
        public string WAGE_ID { get; set; }
    }
}
