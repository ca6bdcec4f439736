using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Patch
    {
        public string CurrentVersion { get; set; }
        public string License { get; set; }
    }
}
