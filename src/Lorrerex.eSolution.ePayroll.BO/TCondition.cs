using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class TCondition
    {
        public TCondition()
        {
            THeader = new THeader();
        }

        public int TCID { get; set; }
        public string TCName { get; set; }
        public THeader THeader { get; set; }
        public string Value { get; set; }
    }
}
