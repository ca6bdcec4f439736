using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class BANK_OBJ
    {
        public string AMOUNT { get; set; }
        public string BANK_AC_NO { get; set; }
        public string BANK_BRANCH { get; set; }
        public string BANK_ID { get; set; }
        public string CURR_CODE { get; set; }
        public string EMP_NO { get; set; }
        public string IS_DEFAULT { get; set; }
        public string IS_DELETE { get; set; }
        public string MULTI_CURR_FLAG { get; set; }
        public string PARTICULAR { get; set; }
        public string PERCENT_ { get; set; }
        public string REFERENCE_NO { get; set; }
    }
}
