using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class WorkCode
    {
        public string CODE { get; set; }
        public string DESCR { get; set; }
        public string ID { get; set; }
        public string VALUE { get; set; }
        public string YRCODE { get; set; }
    }
}
