using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmailPayslip
    {
        public EmailPayslip()
        {
            Cycle = new Cycle();
            Period = new Period();
        }

        public Cycle Cycle { get; set; }
        public string Empno { get; set; }
        public Period Period { get; set; }
    }
}
