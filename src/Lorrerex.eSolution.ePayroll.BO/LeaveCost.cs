using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class LeaveCost
    {
        public string Formula { get; set; }
        public string IsServicePoint { get; set; }
    }
}
