using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class TenureAdjustment
    {
        public string ID { get; set; }
        public string SCHEME { get; set; }
        public string TIER1 { get; set; }
        public string TIER2 { get; set; }
        public string TIER3 { get; set; }
    }
}
