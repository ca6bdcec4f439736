using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Cpf
    {
        public string ID { get; set; }
        public string S1_ADD_EE { get; set; }
        public string S1_ADD_ER { get; set; }
        public string S1_EE { get; set; }
        public string S1_ER { get; set; }
        public string S1_MINUS_EE { get; set; }
        public string S1_MINUS_ER { get; set; }
        public string S2_ADD_EE { get; set; }
        public string S2_ADD_ER { get; set; }
        public string S2_EE { get; set; }
        public string S2_ER { get; set; }
        public string S2_MINUS_EE { get; set; }
        public string S2_MINUS_ER { get; set; }
        public string S3_ADD_EE { get; set; }
        public string S3_ADD_ER { get; set; }
        public string S3_EE { get; set; }
        public string S3_ER { get; set; }
        public string S3_MINUS_EE { get; set; }
        public string S3_MINUS_ER { get; set; }
        public string S4_ADD_EE { get; set; }
        public string S4_ADD_ER { get; set; }
        public string S4_EE { get; set; }
        public string S4_ER { get; set; }
        public string S4_MINUS_EE { get; set; }
        public string S4_MINUS_ER { get; set; }
        public string S5_AW_EE { get; set; }
        public string S5_AW_ER { get; set; }
        public string S5_MAXWAGE_EE { get; set; }
        public string S5_MAXWAGE_ER { get; set; }
        public string S5_OW_EE { get; set; }
        public string S5_OW_ER { get; set; }
        public string SALARY_TO1 { get; set; }
        public string SALARY_TO2 { get; set; }
        public string SALARY_TO3 { get; set; }
        public string SALARY_TO4 { get; set; }
        public string SALARY_TO5 { get; set; }
    }
}
