using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class YearToDate
    {
        public YearToDate()
        {
            Cycle = new Cycle();
            Period = new Period();
        }

        public Cycle Cycle { get; set; }
        public string EMP_CODE { get; set; }
        public Period Period { get; set; }
    }
}
