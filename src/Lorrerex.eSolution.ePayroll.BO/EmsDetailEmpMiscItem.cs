using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmsDetailEmpMiscItem
    {
        public string DemeritIndicator { get; set; }
        public string EmpNo { get; set; }
        public string Ir21 { get; set; }
        public string LastUpdateDate { get; set; }
        public string NoSdf { get; set; }
    }
}
