using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EMPPROS_OBJ
    {
        public string AGE { get; set; }
        public string AIPERCENT { get; set; }
        public string ANNUALINC { get; set; }
        public string BRANCH { get; set; }
        public string CAREERID { get; set; }
        public string CATEGORY { get; set; }
        public string CLASSIFICATION_CODE { get; set; }
        public string CODE { get; set; }
        public string COMPANY { get; set; }
        public string COMPANYCODE { get; set; }
        public string COSTCENTRE { get; set; }
        public string COUNTRY { get; set; }
        public string CREATION_DATE { get; set; }
        public string CustomizeCompany { get; set; }
        public string DEPARTMENT { get; set; }
        public string DIVISION { get; set; }
        public DateTime EFFECTIVE_DATE { get; set; }
        public string EMPSTATUS { get; set; }
        public string EMP_NO { get; set; }
        public string EXCLUDE_COL { get; set; }
        public string EXTRA_SALARY1 { get; set; }
        public string EXTRA_SALARY10 { get; set; }
        public string EXTRA_SALARY11 { get; set; }
        public string EXTRA_SALARY12 { get; set; }
        public string EXTRA_SALARY2 { get; set; }
        public string EXTRA_SALARY3 { get; set; }
        public string EXTRA_SALARY4 { get; set; }
        public string EXTRA_SALARY5 { get; set; }
        public string EXTRA_SALARY6 { get; set; }
        public string EXTRA_SALARY7 { get; set; }
        public string EXTRA_SALARY8 { get; set; }
        public string EXTRA_SALARY9 { get; set; }
        public string EmploymentType { get; set; }
        public string FTE_EMP_TYPE { get; set; }
        public string FTE_FT_HR { get; set; }
        public string FTE_INC_AMT { get; set; }
        public string FTE_INC_TYPE { get; set; }
        public string FTE_NEW_SAL { get; set; }
        public string FTE_OLD_SAL { get; set; }
        public string FTE_PT_HR { get; set; }
        public string GRADE { get; set; }
        public string GROSSWAGE { get; set; }
        public string INCREMENT_AMT { get; set; }
        public DateTime INCRE_REVIEW_DATE { get; set; }
        public string IS_DELETE { get; set; }
        public bool IS_HIDE_WAGE { get; set; }
        public bool IS_KFC_APPLICATION { get; set; }
        public string JOBGRADE { get; set; }
        public string LASTUPDATEDATE { get; set; }
        public string LEN_OF_SVS_MTH { get; set; }
        public string LEN_OF_SVS_YRS { get; set; }
        public string LOCATION { get; set; }
        public DateTime NEWHIRE_CREATION_DATE { get; set; }
        public string NEW_SALARY { get; set; }
        public DateTime NEXT_INCR_DATE { get; set; }
        public string NVC { get; set; }
        public string NVCACCUM { get; set; }
        public string NVCMAX { get; set; }
        public string NVCPERCENT { get; set; }
        public string OCCUPATION { get; set; }
        public string OLD_CATEGORY { get; set; }
        public string OLD_COMPANY { get; set; }
        public string OLD_COST_CENTRE { get; set; }
        public string OLD_DEPARTMENT { get; set; }
        public string OLD_DIVISION { get; set; }
        public string OLD_GRADE { get; set; }
        public string OLD_JOBGRADE { get; set; }
        public string OLD_OCCUPATION { get; set; }
        public string OLD_PROGRESSION { get; set; }
        public string OLD_SALARY { get; set; }
        public string OLD_SCALE { get; set; }
        public string OLD_SECTION { get; set; }
        public DateTime PAYMENT_DATE { get; set; }
        public DateTime PAY_EFFECTIVE_DATE { get; set; }
        public string PAY_GROUP { get; set; }
        public string PERCENTAMT { get; set; }
        public string PERIOD { get; set; }
        public string PERIOD2 { get; set; }
        public DateTime PROGRESSION_DATE { get; set; }
        public string REASONS { get; set; }
        public DateTime REJOIN_CREATION_DATE { get; set; }
        public string REMARKS { get; set; }
        public DateTime RESIGN_CREATION_DATE { get; set; }
        public string SALARY_SCALE { get; set; }
        public string SALTYPE { get; set; }
        public string SECTION { get; set; }
        public string TER_ID { get; set; }
    }
}
