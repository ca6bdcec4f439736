using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ThrifAndLoanSetup
    {
        public string CODE { get; set; }
        public string DEPOSIT { get; set; }
        public string EMP_NO { get; set; }
        public string ID { get; set; }
        public string INTEREST { get; set; }
        public string LOAN { get; set; }
        public string PERIOD { get; set; }
        public string SUBSCRIPT { get; set; }
        public string TOTAL { get; set; }
    }
}
