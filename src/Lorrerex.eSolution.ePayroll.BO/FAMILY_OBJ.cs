using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class FAMILY_OBJ
    {
        public string BIRTH_DATE { get; set; }
        public string EMP_CODE { get; set; }
        public string IC_PASSPORT_NUM { get; set; }
    }
}
