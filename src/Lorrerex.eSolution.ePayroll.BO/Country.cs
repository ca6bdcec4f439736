using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Country
    {
        public string Code { get; set; }
        public string CompanySelect { get; set; } = string.Empty;
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
