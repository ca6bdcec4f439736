using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class LinkToken
    {
        public string User { get; set; }
    }
}
