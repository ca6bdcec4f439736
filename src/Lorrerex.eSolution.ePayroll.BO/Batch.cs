using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Batch
    {
        public Batch()
        {
            CYCLE = new Cycle();
            PERIOD = new Code();
        }

        public string BATCH_GROUP { get; set; }
        public Cycle CYCLE { get; set; }
        public string DESCRIPTION { get; set; }
        public Code PERIOD { get; set; }
        public string QUERY_DATA { get; set; }
        public string REPORTID { get; set; }
        public string TRANSACTIONDATE { get; set; }
    }
}
