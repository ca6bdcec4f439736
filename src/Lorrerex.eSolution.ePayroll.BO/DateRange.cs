using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class DateRange
    {
        public DateTime End { get; set; }
        public string FromMonth { get; set; }
        public DateTime Start { get; set; }
        public string ToMonth { get; set; }
    }
}
