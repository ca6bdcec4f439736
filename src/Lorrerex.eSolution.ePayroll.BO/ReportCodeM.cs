using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ReportCodeM
    {
        public string CODE { get; set; }
        public string CODETYPE { get; set; }
        public string COLUMNDESCR { get; set; }
        public string COLUMNMFLAG { get; set; }
        public string COLUMNNAME { get; set; }
        public string COUNTRY { get; set; }
        public string DELFLAG { get; set; }
        public string DESCRIPTION { get; set; }
        public string FIELDID { get; set; }
        public string FIELDTYPE { get; set; }
        public string FIELDVALUE { get; set; }
        public string HEADER { get; set; }
        public string ID { get; set; }
        public string ISSHARED { get; set; }
        public bool IsUpdateEmptyString { get; set; }
        public string LEFTFLAG { get; set; }
        public string OPERATEFLAG { get; set; }
        public string PERIOD { get; set; }
        public string QUERYSTRING { get; set; }
        public string QUERY_TYPE { get; set; }
        public string RELTYPE { get; set; }
        public string REPORTDESCR { get; set; }
        public string REPORTID { get; set; }
        public string REPORTNAME { get; set; }
        public string REPORTYTPE { get; set; }
        public string RIGHTFLAG { get; set; }
        public string SELECTION { get; set; }
        public string SEQUENCE { get; set; }
        public string TABLENAME { get; set; }
        public string USERID { get; set; }
        public string USERSQL { get; set; }
    }
}
