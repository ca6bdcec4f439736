using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class FormulaCode
    {
        public FormulaCode()
        {
            Allowance = new Allowance();
        }

        public Allowance Allowance { get; set; }
        public string VAID { get; set; }
    }
}
