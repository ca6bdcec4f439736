using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class FreeField
    {
        public string Caption { get; set; }
        public string ID { get; set; }
        public string Line { get; set; }
    }
}
