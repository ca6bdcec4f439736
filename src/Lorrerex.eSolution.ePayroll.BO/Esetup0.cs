using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Esetup0
    {
        public string Customize_Company { get; set; }
        public string LoginCountry { get; set; }
    }
}
