using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class OccuMap
    {
        public string Code { get; set; }
        public string Code2 { get; set; }
        public string Code3 { get; set; } = string.Empty;
        public string Code4 { get; set; }
        public string Id { get; set; }
        public string mapType { get; set; }
    }
}
