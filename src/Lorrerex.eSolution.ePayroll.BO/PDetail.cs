using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PDetail
    {
        public PDetail()
        {
            PHeader = new PHeader();
            TCondition = new TCondition();
        }

        public string DateInput { get; set; }
        public string PDAutomated { get; set; }
        public string PDExternalTableName { get; set; }
        public int PDID { get; set; }
        public string PDRun { get; set; }
        public PHeader PHeader { get; set; }
        public TCondition TCondition { get; set; }
        public string Xquery { get; set; }
    }
}
