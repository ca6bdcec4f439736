using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PHtrx
    {
        public PHtrx()
        {
            Cycle = new Cycle();
            Period = new Period();
        }

        public string ADJ_BASIC { get; set; }
        public string AMTEE { get; set; }
        public string AutoID { get; set; }
        public string CpfReference { get; set; }
        public Cycle Cycle { get; set; }
        public string EMPCODE { get; set; }
        public bool Is_process { get; set; }
        public Period Period { get; set; }
    }
}
