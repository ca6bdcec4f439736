using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmployeeProgression
    {
        public EmployeeProgression()
        {
            Employee = new Employee();
        }

        public string Code { get; set; }
        public string Customize_Company { get; set; }
        public string EffectivePeriod { get; set; }
        public Employee Employee { get; set; }
        public string EmploymentType { get; set; }
        public string GrossWage { get; set; }
        public double Incrementsalary { get; set; }
        public string JOB_BAND_CODE { get; set; }
        public double Newslary { get; set; }
        public string OLD_JOB_BAND_CODE { get; set; }
        public string OLD_PROFESSION_CODE { get; set; }
        public string OdlDivision { get; set; }
        public string OldCategory { get; set; }
        public string OldCode { get; set; }
        public string OldCompany { get; set; }
        public string OldCostCenter { get; set; }
        public string OldDepartment { get; set; }
        public string OldGrade { get; set; }
        public string OldJobGrade { get; set; }
        public string OldOccupation { get; set; }
        public string OldSection { get; set; }
        public string Old_EmploymentType { get; set; }
        public double Oldsalary { get; set; }
        public string PROFESSION_CODE { get; set; }
        public DateTime PayeffectiveDate { get; set; }
        public DateTime ProgressionDate { get; set; }
        public string Status_update { get; set; }
    }
}
