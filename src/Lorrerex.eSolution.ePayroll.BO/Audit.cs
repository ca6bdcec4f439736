using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Audit
    {
        public Audit()
        {
            Cycle = new Cycle();
            Period = new Period();
            User = new User();
        }

        public string ApprovedDate { get; set; }
        public Cycle Cycle { get; set; }
        public string Description { get; set; }
        public string Empno { get; set; }
        public string FieldName { get; set; }
        public string Key_Column { get; set; }
        public string Key_Value { get; set; }
        public string NewValue { get; set; }
        public string OldValue { get; set; }
        public string Operation { get; set; }
        public string Otherdesciption { get; set; }
        public Period Period { get; set; }
        public string Remarks { get; set; }
        public string RowID { get; set; }
        public string Status { get; set; }
        public string TableName { get; set; }
        public DateTime TranStamp { get; set; }
        public string TransID { get; set; }
        public int Type { get; set; }
        public User User { get; set; }
    }
}
