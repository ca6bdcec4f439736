using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class TEMPLATE_TABLE
    {
        public string COLUMN_DESC { get; set; }
        public string ID { get; set; }
        public string TABLE_COLUMN { get; set; }
        public string TABLE_NAME { get; set; }
    }
}
