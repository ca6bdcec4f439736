using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Cycle
    {
        public string Code { get; set; }
        public string CycleAlias { get; set; }
        public string Name { get; set; }
        public string cCycles { get; set; }
        public string sCycle { get; set; }
    }
}
