using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EItem
    {
        public string BatchNo { get; set; }
        public string BloodType { get; set; }
        public string Citizen { get; set; }
        public string CountryOfBirth { get; set; }
        public string DateOfBirth { get; set; }
        public string Education { get; set; }
        public string EmpAlias { get; set; }
        public string EmpName { get; set; }
        public string EmpNativeName { get; set; }
        public string EmpNo { get; set; }
        public byte[] EmpPhoto { get; set; }
        public string EmployerCpfReference { get; set; }
        public string FirstName { get; set; }
        public string Hireddate { get; set; }
        public string Hobby1 { get; set; }
        public string Hobby2 { get; set; }
        public string Hobby3 { get; set; }
        public string IsShow { get; set; }
        public string Is_epf_old { get; set; }
        public string MAIDEN_NAME { get; set; }
        public string MaritalStatus { get; set; }
        public string MiddleName { get; set; }
        public DateTime NEW_IC_EXPIRED_DATE { get; set; }
        public string Nationality { get; set; }
        public string Nric { get; set; }
        public string OriginalHireddate { get; set; }
        public DateTime PassportExpiredDate { get; set; }
        public DateTime PassportIssueDate { get; set; }
        public string PassportNumber { get; set; }
        public string PassportPlaceIssue { get; set; }
        public string RaceCode { get; set; }
        public string Religion { get; set; }
        public string Sex { get; set; }
        public string SexTitle { get; set; }
        public string Spoken1 { get; set; }
        public string Spoken2 { get; set; }
        public string Spoken3 { get; set; }
        public string SurName { get; set; }
        public string Win_Id { get; set; }
        public string Written1 { get; set; }
        public string Written2 { get; set; }
        public string Written3 { get; set; }
    }
}
