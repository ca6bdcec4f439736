using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class UserAccessProfile
    {
        public string ACCESS_QUERY { get; set; }
        public string ACCESS_QUERY_TEXT { get; set; }
        public string CustomizeCompany { get; set; }
        public string DISABLE_UPDATE_SALARY { get; set; }
        public string EMP_NO { get; set; }
        public string EditBlackList { get; set; }
        public string IS_AUTOPROMT_RPT { get; set; }
        public string IS_CLAIM_ADMIN { get; set; }
        public string IS_RESTRICT_USRE { get; set; }
        public DateTime IS_SHOW_AGAIN { get; set; }
        public string IsAllowApiSubmission { get; set; }
        public string IsEnabledDataEntryInModifyWithHideWage { get; set; }
        public string LOCK_BASIC { get; set; }
        public string MODULE_ADMIN { get; set; }
        public string PROFILE_ID { get; set; }
        public string REPORTID { get; set; }
        public string REPORT_WAGEID { get; set; }
        public string SHOW_AUTOPROMT_BY { get; set; }
        public string USERID { get; set; }
        public string WAGE_QUERY { get; set; }
        public string WAGE_QUERY_TEXT { get; set; }
    }
}
