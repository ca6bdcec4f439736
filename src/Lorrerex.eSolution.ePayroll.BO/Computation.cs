using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Computation
    {
        public Computation()
        {
            FORMULATYPE = new FORMULATYPE();
            PERIOD = new Code();
        }

        public double BASESALARY { get; set; }
        public bool CMTH { get; set; }
        public double DAYS_PER_USER { get; set; }
        public double DAYWORKPERWEEK { get; set; }
        public double EFFECTIVEBASESALARY { get; set; }
        public FORMULATYPE FORMULATYPE { get; set; }
        public double HRSWORKPERDAY { get; set; }
        public double HRSWORKPERYEAR { get; set; }
        public int IFORMULA { get; set; }
        public double LASTMTHNDAYS { get; set; }
        public double NLMTHDAY { get; set; }
        public double NWKMONTH { get; set; }
        public string PAY_TYPE { get; set; }
        public Code PERIOD { get; set; }
        public string PROFILECODE { get; set; }
        public double WKDAYVALUE { get; set; }
        public double WORKDAYFHALF { get; set; }
        public double WORKDAYSHALF { get; set; }
        public int iCODE6 { get; set; }
    }
}
