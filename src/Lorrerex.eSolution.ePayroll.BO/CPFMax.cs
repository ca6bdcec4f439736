using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CPFMax
    {
        public string CPFAWWAGE { get; set; }
        public string CPFMAX { get; set; }
        public string CPFOWWAGE { get; set; }
        public string EMP_NAME { get; set; }
        public string EMP_NO { get; set; }
        public string PERIOD { get; set; }
    }
}
