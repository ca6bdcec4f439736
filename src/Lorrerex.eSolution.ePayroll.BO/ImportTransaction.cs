using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ImportTransaction
    {
        public ImportTransaction()
        {
            Allowance = new Allowance();
        }

        public Allowance Allowance { get; set; }
        public string Columnseq { get; set; }
        public string TableType { get; set; }
        public string TempID { get; set; }
    }
}
