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
        public string Month { get; set; }
        public DateTime StartDate { get; set; }
        public string Value { get; set; }
        public string XPeriod { get; set; }
        public string Year { get; set; }
        public string sCycle { get; set; }
        public string sPeriod { get; set; }
    }
}
