using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Period
    {
        public DateTime EndDate { get; set; }
        public string FirstDateOfYear { get; set; }
        public string IniYear { get; set; }
        public string LastDateOfYear { get; set; }
        // when not set, the month of Value (yyyymm)
        private string month;
        public string Month
        {
            get
            {
                if (month == null && Value != null && Value.Length >= 6)
                    return Value.Substring(4, 2);
                return month;
            }
            set { month = value; }
        }
        public DateTime StartDate { get; set; }
        public string Value { get; set; }
        public string XPeriod { get; set; }
        public string Year { get; set; }
        public string sCycle { get; set; }
        public string sPeriod { get; set; }

        public override string ToString()
        {
            return Value;
        }
    }
}
