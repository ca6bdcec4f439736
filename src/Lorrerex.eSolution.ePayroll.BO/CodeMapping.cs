using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CodeMapping
    {
        public string Category { get; set; }
        public string Code { get; set; }
        public string CustomizeCompany { get; set; }
    }
}
