using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Calendar
    {
        public Calendar()
        {
            Employee = new Employee();
        }

        public string Date { get; set; }
        public Employee Employee { get; set; }
        public string WorkCode { get; set; }
    }
}
