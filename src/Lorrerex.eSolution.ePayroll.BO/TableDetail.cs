using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class TableDetail
    {
        public string TDColumnName { get; set; }
        public string TDTableName { get; set; }
    }
}
