using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class FilterBy
    {
        public FilterBy()
        {
            Period = new Period();
            Query = new Query();
        }

        public string BatchGroup { get; set; }
        public string Code { get; set; }
        public string CycleDue { get; set; }
        public string Department { get; set; }
        public string EmpNo { get; set; }
        public string EmploymentType { get; set; }
        public string FromPeriod { get; set; }
        public string Idstring { get; set; }
        public string IsBonusCode { get; set; }
        public string IsPayment { get; set; }
        public string NumberOfCycle { get; set; }
        public Period Period { get; set; }
        public Query Query { get; set; }
        public string ToPeriod { get; set; }
        public bool UnconfirmedStaff { get; set; }
    }
}
