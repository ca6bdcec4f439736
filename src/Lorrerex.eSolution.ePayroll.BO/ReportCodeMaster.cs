using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ReportCodeMaster
    {
        public ReportCodeMaster()
        {
            Allowance = new Allowance();
        }

        public Allowance Allowance { get; set; }
        public string CodeType { get; set; }
        public string DataType { get; set; }
        public string ErrMsg { get; set; }
        public string Header { get; set; }
        public string ID { get; set; }
        public string IsUsing { get; set; }
        public string TableName { get; set; }
    }
}
