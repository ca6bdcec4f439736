using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CodeItem
    {
        public string Category { get; set; }
        public string CompanyCode { get; set; }
        public string IsActive { get; set; }
    }
}
