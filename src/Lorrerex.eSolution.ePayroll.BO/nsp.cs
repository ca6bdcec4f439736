using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class nsp
    {
        public string Country { get; set; }
        public string EmpFromTo { get; set; }
        public string EmpName { get; set; }
        public string EmpNo { get; set; }
        public string EmprCode { get; set; }
        public string F_Cat { get; set; }
        public string F_Code { get; set; }
        public string LastPeriod { get; set; }
        public string LoginPeriod { get; set; }
        public string Method { get; set; }
        public string PERIODFROMTO { get; set; }
        public string Remarks { get; set; }
        public string SatDate { get; set; }
        public string month { get; set; }
        public string year { get; set; }
    }
}
