using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ExRateData
    {
        public string CONTRACT_CURR { get; set; }
        public string PERIOD { get; set; }
        public string TRANSACT_CURR { get; set; }
    }
}
