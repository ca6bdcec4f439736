using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class AccessTokenDB
    {
        public string Customize_Company { get; set; }
    }
}
