using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EMPLOYEE_OBJ
    {
        public string BASE_WAGE { get; set; }
        public string BATCH_GROUP { get; set; }
        public string BLOOD_TYPE { get; set; }
        public string BONUS_FACTOR { get; set; }
        public string CATEGORY_CODE { get; set; }
        public string CITIZEN_CODE { get; set; }
        public string CLASSIFICATION_CODE { get; set; }
        public string COMPANY_CODE { get; set; }
        public string COST_CENTRE_CODE { get; set; }
        public string DAYRATE_FMLR_CODE { get; set; }
        public string DAY_WORK_PERWEEK { get; set; }
        public string DEPARTMENT_CODE { get; set; }
        public string DIVISION_CODE { get; set; }
        public DateTime DOB { get; set; }
        public string DOBCTRY { get; set; }
        public string EDUCATION_CODE { get; set; }
        public string EMPLOYER_CPF_REF { get; set; }
        public string EMPLOYMENT_TYPE { get; set; }
        public string EMP_NO { get; set; }
        public string EP_TYPE { get; set; }
        public string E_PASS { get; set; }
        public string FCURR_CODE { get; set; }
        public string FUND_AC_NO { get; set; }
        public string FUND_CLASS { get; set; }
        public string FUND_LEVY { get; set; }
        public string GRADE { get; set; }
        public string HIRED_DATE { get; set; }
        public string HOBBY_1 { get; set; }
        public string HOBBY_2 { get; set; }
        public string HOBBY_3 { get; set; }
        public string HRS_WORK_PERYEAR { get; set; }
        public string IC_CHECK_NO { get; set; }
        public string INCOME_TAX_AC_NO { get; set; }
        public string ISLANG_SHOW { get; set; }
        public string IS_CHG_FUND { get; set; }
        public string IS_SEMI_MTH { get; set; }
        public string JOB_GRADE { get; set; }
        public string LASTUPDATEDATE { get; set; }
        public DateTime LAST_PAYMENT_DATE { get; set; }
        public string MAIDEN_NAME { get; set; }
        public string NATIONAL_CODE { get; set; }
        public string NK_NO { get; set; }
        public string NOTICE_BY { get; set; }
        public string NOTICE_PRD { get; set; }
        public string NPLRATE_FMLR_CODE { get; set; }
        public string OCCUPATION_CODE { get; set; }
        public DateTime ORI_HIRED_DATE { get; set; }
        public string PAY_GROUP { get; set; }
        public string PERIOD { get; set; }
        public string PROBATION_PRD { get; set; }
        public string RACE_CODE { get; set; }
        public string RELIGION_CODE { get; set; }
        public string RETIRE_AGE { get; set; }
        public DateTime RETIRE_AGE_DATE { get; set; }
        public string RFUND_CODE1 { get; set; }
        public string RFUND_CODE2 { get; set; }
        public string SECTION_CODE { get; set; }
        public string SPOKEN_1 { get; set; }
        public string SPOKEN_2 { get; set; }
        public string SPOKEN_3 { get; set; }
        public DateTime TERMINATION_DATE { get; set; }
        public string TERMINATION_STATUS { get; set; }
        public string WIN_ID { get; set; }
        public string WP_TYPE { get; set; }
        public string WRITTEN_1 { get; set; }
        public string WRITTEN_2 { get; set; }
        public string WRITTEN_3 { get; set; }
    }
}
