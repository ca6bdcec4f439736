using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class TableRef
    {
        public TableRef()
        {
            Employee = new Employee();
            Period = new Period();
        }

        public string CurrCode { get; set; }
        public string Cycle { get; set; }
        public string DocName { get; set; }
        public Employee Employee { get; set; }
        public string Field { get; set; }
        public string Frequency { get; set; }
        public Period Period { get; set; }
        public string Rate { get; set; }
        public string RateType { get; set; }
        public string TableName { get; set; }
        public string TempType { get; set; }
        public string UserID { get; set; }
        public string ValueEE { get; set; }
    }
}
