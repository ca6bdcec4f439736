using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class GroupProfileMaster
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
