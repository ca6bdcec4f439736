using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Inactive
    {
        public Inactive()
        {
            Period = new Period();
        }

        public string CODE { get; set; }
        public string DEPARTMENT_CODE { get; set; }
        public string ID { get; set; }
        public string PAY_PERIOD { get; set; }
        public string PERIOD_STRING { get; set; }
        public Period Period { get; set; }
    }
}
