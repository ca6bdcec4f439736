using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CODE_OBJ
    {
        public string CATEGORY { get; set; }
        public string CODE { get; set; }
    }
}
