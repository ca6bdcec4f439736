using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PayMessage
    {
        public PayMessage()
        {
            Period = new Period();
        }

        public string EMPCODE { get; set; }
        public Period Period { get; set; }
        public string REMARK1 { get; set; }
        public string REMARK2 { get; set; }
    }
}
