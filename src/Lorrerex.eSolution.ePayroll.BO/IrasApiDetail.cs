using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class IrasApiDetail
    {
        public string ACTIVE { get; set; }
        public string EMPCODE { get; set; }
        public string ID { get; set; }
        public string RECORDID { get; set; }
    }
}
