using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class AllowMapping
    {
        public AllowMapping()
        {
            Query = new Query();
        }

        public string ALLOWTYPE { get; set; }
        public string ALLOW_CODE { get; set; }
        public string AMOUNT { get; set; }
        public DateTime EFFDATE { get; set; }
        public string EMPTYPE { get; set; }
        public DateTime ENDDATE { get; set; }
        public string ID { get; set; }
        public string PAYTYPE { get; set; }
        public Query Query { get; set; }
    }
}
