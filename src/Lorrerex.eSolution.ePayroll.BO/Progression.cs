using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Progression
    {
        public string Code { get; set; }
        public string EffectivePeriod { get; set; }
        public string JOB_BAND_CODE { get; set; }
        public string PROFESSION_CODE { get; set; }
        public string WorkGroup { get; set; }
    }
}
