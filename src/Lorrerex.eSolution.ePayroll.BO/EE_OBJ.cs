using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EE_OBJ
    {
        public string COMPANY_CODE { get; set; }
        public string EMPLOYER_CPF_REF { get; set; }
        public string EMP_NO { get; set; }
        public string PROBATION_PRD { get; set; }
        public string RETIRE_AGE { get; set; }
    }
}
