using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PHeader
    {
        public PHeader()
        {
            PLogic = new PLogic();
        }

        public string CUSTOMIZE_COMPANY { get; set; }
        public string PERIOD { get; set; }
        public string PHAutomated { get; set; }
        public string PHFileName { get; set; }
        public int PHID { get; set; }
        public string PHName { get; set; }
        public string PHRun { get; set; }
        public PLogic PLogic { get; set; }
    }
}
