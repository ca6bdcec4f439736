using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class THeader
    {
        public int THID { get; set; }
        public string THName { get; set; }
        public string THTable { get; set; }
    }
}
