using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ReportDetail
    {
        public ReportDetail()
        {
            Cycle = new Cycle();
            PeriodFrom = new Code();
            PeriodTo = new Code();
            ReportMain = new ReportMain();
        }

        public string CodeFlag { get; set; }
        public string CodeType { get; set; }
        public string ColumnDescr { get; set; }
        public string ColumnMFlag { get; set; }
        public string ColumnName { get; set; }
        public Cycle Cycle { get; set; }
        public string DelFlag { get; set; }
        public string ErrMsg { get; set; }
        public string FieldId { get; set; }
        public string FieldType { get; set; }
        public string FieldValue { get; set; }
        public string Header { get; set; }
        public string Id { get; set; }
        public string LeftFlag { get; set; }
        public string OperateFlag { get; set; }
        public Code PeriodFrom { get; set; }
        public Code PeriodTo { get; set; }
        public string RelType { get; set; }
        public ReportMain ReportMain { get; set; }
        public string RightFlag { get; set; }
        public string TableName { get; set; }
        public string UserSQL { get; set; }
        public string Width { get; set; }
    }
}
