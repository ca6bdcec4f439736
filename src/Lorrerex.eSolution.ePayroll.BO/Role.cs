using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Role
    {
        public string EMP_NO { get; set; }
        public string FLOW { get; set; }
        public string MODULE { get; set; }
        public string PROFILE { get; set; }
        public string QUERY { get; set; }
        public string ROLE { get; set; }
    }
}
