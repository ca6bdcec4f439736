using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class BonusMapping
    {
        public string BONU_CODE { get; set; }
        public string EMP_TYPE { get; set; }
    }
}
