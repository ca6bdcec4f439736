using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class FilterLORREVEX
    {
        public string Category { get; set; }
        public string Code { get; set; }
        public string EmploymentType { get; set; }
        public string OccupationCode { get; set; }
        public string Scheme { get; set; }
        public string WageType { get; set; }
    }
}
