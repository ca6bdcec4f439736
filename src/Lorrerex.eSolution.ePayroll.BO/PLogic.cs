using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PLogic
    {
        public int PLID { get; set; }
        public string PLName { get; set; }
    }
}
