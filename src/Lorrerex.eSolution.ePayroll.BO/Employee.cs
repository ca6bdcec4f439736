using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Employee
    {
        public Employee()
        {
            Address = new Address();
            Bank = new List<Bank>();
            BloodType = new Code();
            Branch = new Code();
            Category = new Code();
            Citizen = new Code();
            Classification = new Code();
            Company = new Company();
            CountryOfBirth = new Code();
            Department = new Code();
            Division = new Code();
            Education = new Code();
            EmpMisc = new EmpMisc();
            EmployeeCostCentre = new List<EmployeeCostCentre>();
            Esetup0 = new Esetup0();
            Grade = new Code();
            Hobby1 = new Code();
            Hobby2 = new Code();
            Hobby3 = new Code();
            JobGrade = new Code();
            LocationCode = new Code();
            MaritalStatus = new Code();
            Nationality = new Code();
            Occupation = new Code();
            PayGroup = new PayGroup(this);
            PayType = new PayType();
            Period = new Period();
            Progression = new Progression();
            RaceCode = new Code();
            Religion = new Code();
            Section = new Code();
            Sex = new Code();
            SexTitle = new Code();
            Spoken1 = new Code();
            Spoken2 = new Code();
            Spoken3 = new Code();
            TableDetail = new TableDetail();
            Written1 = new Code();
            Written2 = new Code();
            Written3 = new Code();
            Employment = new Employment(this);
        }

        public Address Address { get; set; }
        public string Allow_code { get; set; }
        public string Allow_desc { get; set; }
        public string Amt { get; set; }
        public string AutoID { get; set; }
        public List<Bank> Bank { get; set; }
        public string BatchNo { get; set; }
        public string Batch_group { get; set; }
        public Code BloodType { get; set; }
        public string Bonus_factor { get; set; }
        public Code Branch { get; set; }
        public string CATEGORY { get; set; }
        public string CORPID { get; set; }
        public string COUNTRY_NAME { get; set; }
        public string CVP_SCHEME { get; set; }
        public Code Category { get; set; }
        public Code Citizen { get; set; }
        public Code Classification { get; set; }
        public Company Company { get; set; }
        public DateTime Confirm_due_date { get; set; }
        public DateTime Confirm_on_date { get; set; }
        public string Country { get; set; }
        public Code CountryOfBirth { get; set; }
        public string Curr_code { get; set; }
        public string DateOfBirth { get; set; }
        public Code Department { get; set; }
        public string Dependent_child { get; set; }
        public Code Division { get; set; }
        public string EE_VOLNTRY_FUND { get; set; }
        public string EPass { get; set; }
        public string ER_VOLNTRY_FUND { get; set; }
        public Code Education { get; set; }
        public DateTime EffDate { get; set; }
        public string Email { get; set; }
        public string EmpAlias { get; set; }
        public EmpMisc EmpMisc { get; set; }
        public string EmpName { get; set; }
        public string EmpNativeName { get; set; }
        public byte[] EmpPhoto { get; set; }
        public string EmpStatus { get; set; }
        public string Emp_Type { get; set; }
        public string Emp_pass_ac_no { get; set; }
        public DateTime Emp_pass_cancel { get; set; }
        public DateTime Emp_pass_expiry { get; set; }
        public DateTime Emp_pass_issue_date { get; set; }
        public List<EmployeeCostCentre> EmployeeCostCentre { get; set; }
        public string Employer_cpf_ref { get; set; }
        public Employment Employment { get; set; }
        public DateTime EndDate { get; set; }
        public string Eptype { get; set; }
        public Esetup0 Esetup0 { get; set; }
        public string Expatriate { get; set; }
        public string FirstName { get; set; }
        public string FundInitial { get; set; } = string.Empty;
        public DateTime Fund_Cancellation { get; set; }
        public string Fund_acc_no { get; set; }
        public string Fund_class { get; set; }
        public string Fund_levy { get; set; }
        public DateTime Fwl_to_ep_date { get; set; }
        public DateTime Fwl_to_pr_date { get; set; }
        public Code Grade { get; set; }
        public string Hireddate { get; set; }
        public Code Hobby1 { get; set; }
        public Code Hobby2 { get; set; }
        public Code Hobby3 { get; set; }
        public DateTime INC_DATE { get; set; }
        public string IS_HRD { get; set; }
        public string IS_MID_DEDUCT_EPF { get; set; }
        public string IS_MID_DEDUCT_SOCSO { get; set; }
        public string IS_SOCSO_OLD { get; set; }
        public string Ic_check_no { get; set; }
        public string Income_tax_ac_no { get; set; }
        public string Incremental { get; set; }
        public string IsBlackList { get; set; }
        public string IsCP22A_old { get; set; }
        public string IsReEmploy { get; set; }
        public string IsShow { get; set; }
        public string IsWithDrawn { get; set; }
        public string Is_chg_fund { get; set; }
        public string Is_epf_old { get; set; }
        public string Is_paymonthly { get; set; }
        public string Is_pcb { get; set; }
        public string Is_semi_month { get; set; }
        public string Jamsos_ee { get; set; }
        public string Jamsos_er { get; set; }
        public string Jamsos_it { get; set; }
        public string Jkn_ee { get; set; }
        public string Jkn_er { get; set; }
        public Code JobGrade { get; set; }
        public string Job_title_tax { get; set; }
        public string JpEmployee { get; set; }
        public string JpEmployer { get; set; }
        public string LOGIN_DB { get; set; }
        public DateTime LastDateOfWork { get; set; }
        public DateTime LastPaymentDate { get; set; }
        public string Lastupdate_date { get; set; }
        public string LengthOfServiceMonth { get; set; }
        public string LengthOfServiceYear { get; set; }
        public string LocalForeigner { get; set; }
        public Code LocationCode { get; set; }
        public string MAIDEN_NAME { get; set; }
        public int MATRIX_ID { get; set; }
        public Code MaritalStatus { get; set; }
        public string Message1 { get; set; }
        public string Message2 { get; set; }
        public string MidMonthAmt { get; set; }
        public string MidMonthPercent { get; set; }
        public string MiddleName { get; set; }
        public string Myage { get; set; }
        public DateTime NEW_IC_EXPIRED_DATE { get; set; }
        public Code Nationality { get; set; }
        public DateTime NewHiredCreationDate { get; set; }
        public string Nk_no { get; set; }
        public string No { get; set; }
        public string Notice_by { get; set; }
        public string Notice_period { get; set; }
        public string Nric { get; set; }
        public DateTime Ntl_date { get; set; }
        public Code Occupation { get; set; }
        public string OldNo { get; set; }
        public string Old_IC { get; set; }
        public string Old_fund { get; set; }
        public string OriginalHireddate { get; set; }
        public string POINT_AMT { get; set; }
        public DateTime PassportExpiredDate { get; set; }
        public DateTime PassportIssueDate { get; set; }
        public string Passport_no { get; set; }
        public string Passport_place_issue { get; set; }
        public PayGroup PayGroup { get; set; }
        public PayType PayType { get; set; }
        public Period Period { get; set; }
        public DateTime Pr_approve_date { get; set; }
        public string Probation_period { get; set; }
        public Progression Progression { get; set; }
        public Code RaceCode { get; set; }
        public DateTime ReJoinCreationDate { get; set; }
        public string Reason { get; set; }
        public string Refund_code1 { get; set; }
        public string Refund_code2 { get; set; }
        public Code Religion { get; set; }
        public string Remark { get; set; }
        public string Remark1 { get; set; }
        public string Remark2 { get; set; }
        public string Renewal { get; set; }
        public string RepaymentTime { get; set; }
        public DateTime ResignCreationDate { get; set; }
        public string Retired_age { get; set; }
        public DateTime Retired_age_date { get; set; }
        public string SERVICE_CODE { get; set; }
        public string SERVICE_POINT { get; set; }
        public string SVS_PERCENT { get; set; }
        public string SVS_PERIOD { get; set; }
        public Code Section { get; set; }
        public string ServiceYear { get; set; }
        public Code Sex { get; set; }
        public Code SexTitle { get; set; }
        public Code Spoken1 { get; set; }
        public Code Spoken2 { get; set; }
        public Code Spoken3 { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StartYear { get; set; }
        public string Stop_indicator { get; set; }
        public string SurName { get; set; }
        public string TOTAL_SERVAMT { get; set; }
        public TableDetail TableDetail { get; set; }
        public string Tax_status { get; set; }
        public DateTime TenderDate { get; set; }
        public DateTime TerminationDate { get; set; }
        public string TerminationReason { get; set; }
        public string Termination_status { get; set; }
        public string Total_amount { get; set; }
        public string VOLNTRY_DESC { get; set; }
        public string Value { get; set; }
        public string Win_Id { get; set; }
        public string WithHeld { get; set; }
        public DateTime WithdrawnDate { get; set; }
        public string WorkType { get; set; }
        public int Workpermit_duration { get; set; }
        public string Wptype { get; set; }
        public Code Written1 { get; set; }
        public Code Written2 { get; set; }
        public Code Written3 { get; set; }
        public bool bIsChangefund { get; set; }
    }
}
