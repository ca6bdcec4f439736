using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PayType
    {
        public string Code { get; set; }
    }
}
