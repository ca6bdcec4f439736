using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PayGroup
    {
        public PayGroup()
        {
            Employee = new Employee();
            Employee.PayGroup = this;
            Period = new Period();
        }

        // the pay group of its owner employee (the cycle Employee -> PayGroup -> Employee)
        public PayGroup(Employee employee)
        {
            Period = new Period();
            Employee = employee;
        }

        public string AutoID { get; set; }
        public string Code { get; set; }
        public string DailyRateFormula { get; set; } = string.Empty;
        public string Day1 { get; set; }
        public string Day10 { get; set; }
        public string Day2 { get; set; }
        public string Day3 { get; set; }
        public string Day4 { get; set; }
        public string Day5 { get; set; }
        public string Day6 { get; set; }
        public string Day7 { get; set; }
        public string Day8 { get; set; }
        public string Day9 { get; set; }
        public string DayWorkPerWeek { get; set; }
        public Employee Employee { get; set; }
        public DateTime EndDate { get; set; }
        public string HourWorkPerYear { get; set; }
        public DateTime MidDate { get; set; }
        public string NplFormula { get; set; }
        public Period Period { get; set; }
        public DateTime StartDate { get; set; }
        public string TotalDay { get; set; }
        public string Weeknumber { get; set; }
        public string WorkDay1 { get; set; }
        public string WorkDay2 { get; set; }
    }
}
