using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class RelationMapping
    {
        public string RFirstColumnName { get; set; }
        public string RFirstTableName { get; set; }
        public int RID { get; set; }
        public string RSecondColumnName { get; set; }
        public string RSecondTableName { get; set; }
    }
}
