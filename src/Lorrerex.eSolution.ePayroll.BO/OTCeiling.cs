using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class OTCeiling
    {
        public string CODE { get; set; }
        public string FIXRATE { get; set; }
        public string ID { get; set; }
        public string OT_CEILING_BASIC { get; set; }
        public string OT_CEILING_MAX { get; set; }
        public string OT_CEILING_MIN { get; set; }
        public string SALARY { get; set; }
        public string _FROM { get; set; }
        public string _TO { get; set; }
    }
}
