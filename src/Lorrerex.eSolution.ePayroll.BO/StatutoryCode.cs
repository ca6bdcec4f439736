using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class StatutoryCode
    {
        public StatutoryCode()
        {
            Country = new Country();
        }

        public string Code { get; set; }
        public Country Country { get; set; }
        public string Description { get; set; }
    }
}
