using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class COSTCTR_OBJ
    {
        public string COST_CENTRE { get; set; }
        public string DEPARTMENT { get; set; }
        public string D_PERCENT { get; set; }
        public string EMPCODE { get; set; }
        public string ID { get; set; }
        public string PERIOD { get; set; }
    }
}
