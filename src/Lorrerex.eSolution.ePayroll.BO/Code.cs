using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Code
    {
        public Code()
        {
            Category = new Category();
        }

        public string ApyMsg { get; set; }
        public string CODE { get; set; }
        public string COMPANY_CODE { get; set; }
        public string COUNTRY { get; set; }
        public Category Category { get; set; }
        public string CodeComplete1 { get; set; }
        public string CodeComplete2 { get; set; }
        public string CustomizedCompany { get; set; }
        public string DESC { get; set; }
        public string Description { get; set; }
        public string ETT { get; set; }
        public string End { get; set; }
        public string GroupCode { get; set; }
        public string ID { get; set; }
        public string IS_XMONTH { get; set; }
        public int IsActive { get; set; }
        public string MAPCODE { get; set; }
        public string MAPFIELD { get; set; }
        public string MAXSAL { get; set; }
        public string METHOD { get; set; }
        public string MINSAL { get; set; }
        public string MVC { get; set; }
        public string MapFor { get; set; }
        public string MapType { get; set; }
        public string PAYGROUP { get; set; }
        public string SOCSO_CODE { get; set; }
        public string SORTBY { get; set; }
        public string SearchBy { get; set; }
        public string Start { get; set; }
        public string TimeKeeper { get; set; }
        public string Value { get; set; }
        public string sColumnName { get; set; }
        public string sColumnName2 { get; set; }
        public string sTblName { get; set; }
    }
}
