using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Casual
    {
        public Casual()
        {
            Query = new Query();
        }

        public string ALLOW_CODE1 { get; set; }
        public string ALLOW_CODE2 { get; set; }
        public string ALLOW_CODE3 { get; set; }
        public string ALLOW_CODE4 { get; set; }
        public string ALLOW_CODE5 { get; set; }
        public string AMOUNT { get; set; }
        public string AMOUNT1 { get; set; }
        public string AMOUNT2 { get; set; }
        public string AMOUNT3 { get; set; }
        public string AMOUNT4 { get; set; }
        public string AMOUNT5 { get; set; }
        public string BATCHNO { get; set; }
        public string BEGINDDATE { get; set; }
        public string COMPANYCODE { get; set; } = string.Empty;
        public string CYCLE { get; set; }
        public string DEPARTMENT_CODE { get; set; }
        public string EMPCODE { get; set; }
        public string ENDDATE { get; set; }
        public DateTime FROMDATE { get; set; }
        public string HOUR { get; set; }
        public string ID { get; set; }
        public string ISCPFWORKERONLY { get; set; }
        public DateTime PDATE { get; set; }
        public string PERIOD { get; set; }
        public DateTime PERIOD_OBJ { get; set; }
        public Query Query { get; set; }
        public string RATE { get; set; }
        public string REPORTTYPE { get; set; }
        public string SECTION_CODE { get; set; }
        public string SORTBY { get; set; }
        public DateTime TODATE { get; set; }
        public string TOTAL_AMOUNT { get; set; }
        public string TempTableName { get; set; }
        public string VOUCHER { get; set; }
        public string WORKERTYPE { get; set; }
    }
}
