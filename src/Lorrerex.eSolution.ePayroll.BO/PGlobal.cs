using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PGlobal
    {
        public int PGID { get; set; }
        public string PGName { get; set; }
        public string PGValue { get; set; }
    }
}
