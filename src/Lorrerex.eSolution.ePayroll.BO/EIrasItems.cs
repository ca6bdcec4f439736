using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EIrasItems
    {
        public EIrasItems()
        {
            Period = new Period();
        }

        public string EMPNO { get; set; }
        public Period Period { get; set; }
        public string TYPE { get; set; }
    }
}
