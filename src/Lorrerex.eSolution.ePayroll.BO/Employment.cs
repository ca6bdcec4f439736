using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Employment
    {
        public Employment()
        {
            Employee = new Employee();
            Employee.Employment = this;
            FcurrCode = new Code();
        }

        // the employment of its owner employee (the cycle Employee -> Employment -> Employee)
        public Employment(Employee employee)
        {
            Employee = employee;
            FcurrCode = new Code();
        }

        public DateTime Confirm_due_date { get; set; }
        public DateTime Confirm_on_date { get; set; }
        public string Curr_code { get; set; }
        public string Demerit_indicator { get; set; }
        public DateTime Effective_Date { get; set; }
        public Employee Employee { get; set; }
        public string Employment_status { get; set; }
        public DateTime Expiry_date { get; set; }
        public Code FcurrCode { get; set; }
        public string Festival_advance { get; set; }
        public string ID { get; set; }
        public string Ic_check_no { get; set; }
        public string Isdelete { get; set; }
        public string Joblevel { get; set; }
        public string LastUpdateDate { get; set; }
        public string Nss_status { get; set; }
        public string Probation_prd { get; set; }
        public DateTime Reappoint_date { get; set; }
        public DateTime Reemploy_date { get; set; }
        public string Restraint { get; set; }
        public string Service_grade { get; set; }
        public string Shift_worker { get; set; }
        public string Subtoccp { get; set; }
        public string Tenure_serv { get; set; }
        public DateTime UNION_JOIN { get; set; }
        public DateTime UNION_LEFT { get; set; }
        public string Unit { get; set; }
    }
}
