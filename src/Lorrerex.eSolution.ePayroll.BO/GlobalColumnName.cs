using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class GlobalColumnName
    {
        public string ColumnName { get; set; }
    }
}
