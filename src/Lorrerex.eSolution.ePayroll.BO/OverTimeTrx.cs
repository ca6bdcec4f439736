using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class OverTimeTrx
    {
        public OverTimeTrx()
        {
            Query = new Query();
        }

        public string CYCLE { get; set; }
        public string EMP_NO { get; set; }
        public char EXCLUDE_CASUAL_STAFF { get; set; }
        public char EXCLUDE_CONTRACT_STAFF { get; set; }
        public char EXCLUDE_NORMAL_STAFF { get; set; }
        public DateTime FROMDATE { get; set; }
        public string ID { get; set; }
        public bool IsNewCLTrans { get; set; }
        public string PAYCYCLE { get; set; }
        public string PAYPERIOD { get; set; }
        public string PERIOD { get; set; }
        public Query Query { get; set; }
        public string STATUS { get; set; }
        public DateTime TODATE { get; set; }
    }
}
