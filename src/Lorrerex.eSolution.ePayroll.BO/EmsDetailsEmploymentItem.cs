using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmsDetailsEmploymentItem
    {
        public DateTime ConfirmDueDate { get; set; }
        public DateTime ConfirmOnDate { get; set; }
        public string DemeritIndicator { get; set; }
        public DateTime EffectiveDate { get; set; }
        public string EmpNo { get; set; }
        public string EmploymentStatus { get; set; }
        public string FcurrCode { get; set; }
        public string IcCheckNo { get; set; }
        public string IsDelete { get; set; }
        public string LastUpdateDate { get; set; }
        public string NationalService { get; set; }
        public string NssStatus { get; set; }
        public string ProbationPeriod { get; set; }
        public string Restraint { get; set; }
        public string ShiftWorker { get; set; }
        public string TenureServ { get; set; }
    }
}
