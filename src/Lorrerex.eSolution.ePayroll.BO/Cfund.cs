using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Cfund
    {
        public Cfund()
        {
            Period = new Period();
        }

        public string CAT { get; set; }
        public string Companycode { get; set; }
        public string FROM_SALARY { get; set; }
        public string ID { get; set; }
        public Period Period { get; set; }
        public string RATE { get; set; }
        public string TO_SALARY { get; set; }
    }
}
