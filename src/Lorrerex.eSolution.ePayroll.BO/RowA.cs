using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class RowA
    {
        public string SearchParam { get; set; }
        public string SearchType { get; set; }
    }
}
