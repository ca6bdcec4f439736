using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class RowRange
    {
        public string End { get; set; }
        public string Start { get; set; }
    }
}
