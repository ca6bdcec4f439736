using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class HistoryImport
    {
        public string CAPPED_SALARY { get; set; }
        public string CAREER_ID { get; set; }
        public string EMP_NO { get; set; }
        public string IMPORT_DATE { get; set; }
        public string IMPORT_SALARY { get; set; }
        public string NEW_SALARY { get; set; }
        public string USERID { get; set; }
    }
}
