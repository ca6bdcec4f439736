using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class IrasApi
    {
        public string BATCH { get; set; }
        public string COMPANY_CODE { get; set; }
        public string DOCUMENTDATA { get; set; }
        public string DOCUMENTID { get; set; }
        public string DOCUMENT_IND { get; set; }
        public string IRAS_MESSAGE { get; set; }
        public string IRAS_STATUSCODE { get; set; }
        public bool ISMCO { get; set; }
        public string SUB_DATE { get; set; }
        public string SUB_STATUS { get; set; }
        public string TOTAL { get; set; }
        public string USERID { get; set; }
        public string YEAR { get; set; }
    }
}
