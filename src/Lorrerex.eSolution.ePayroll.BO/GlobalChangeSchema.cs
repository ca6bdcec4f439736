using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class GlobalChangeSchema
    {
        public string COLUMN_NAME { get; set; }
        public string COLUMN_VALUE { get; set; }
        public string EMP_NO_COLUMN { get; set; }
        public string EMP_NO_VALUE { get; set; }
        public string TABLE_NAME { get; set; }
    }
}
