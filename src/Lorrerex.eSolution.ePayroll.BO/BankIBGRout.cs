using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class BankIBGRout
    {
        public string IBG_ROUTE_CODE { get; set; }
        public string ID { get; set; }
    }
}
