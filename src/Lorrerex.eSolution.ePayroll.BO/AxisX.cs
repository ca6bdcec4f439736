using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class AxisX
    {
        public string SearchParam { get; set; }
        public string SearchType { get; set; }
    }
}
