using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class AuditItem
    {
        public string Cycle { get; set; }
        public string Description { get; set; }
        public string Empno { get; set; }
        public string FieldName { get; set; }
        public string NewValue { get; set; }
        public string OldValue { get; set; }
        public string Operation { get; set; }
        public string Otherdesciption { get; set; }
        public string Period { get; set; }
        public string TableName { get; set; }
        public string UserID { get; set; }
    }
}
