using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class TDetail
    {
        public TDetail()
        {
            Category = new Category();
            THeader = new THeader();
        }

        public Category Category { get; set; }
        public string TDColumnName { get; set; }
        public string TDColumnType { get; set; }
        public string TDExternalColumnName { get; set; }
        public string TDFormat { get; set; }
        public string TDFormula { get; set; }
        public int TDID { get; set; }
        public string TDLength { get; set; }
        public string TDTableName { get; set; }
        public THeader THeader { get; set; }
    }
}
