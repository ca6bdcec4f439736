using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class UserProfile
    {
        public DateTime? ACCESS_DATE { get; set; }
        public string ISLOCK { get; set; }
        public string PW_EFF_DATE { get; set; }
        public string PW_ERR_COUNT { get; set; }
        public string PW_EXPIRY_DATE { get; set; }
        public string PW_RENEW_COUNT { get; set; }
        public string SUPERVISOR { get; set; }
        public string USERID { get; set; }
        public string USER_CREATE_DATE { get; set; }
        public string USER_NAME { get; set; }
        public string USER_PW { get; set; }
    }
}
