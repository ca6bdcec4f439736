using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class LeaveBenefitScheme
    {
        public LeaveBenefitScheme()
        {
            Employee = new Employee();
        }

        public string ActionCode { get; set; }
        public string BENEFIT_SCHEME { get; set; }
        public DateTime BF_EFF_DATE { get; set; }
        public Employee Employee { get; set; }
        public string FK_LV { get; set; }
        public string ID { get; set; }
        public string LEAVE_SCHEME { get; set; }
        public DateTime LV_EFF_DATE { get; set; }
        public string OLD_BF_SCHEME { get; set; }
        public string OLD_LV_SCHEME { get; set; }
        public string PR_GEN { get; set; }
        public string SHIFTWORKER { get; set; }
        public string STATE { get; set; }
        public string TYPE { get; set; }
    }
}
