using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class EmployeeInserItem
    {
        public EmployeeInserItem()
        {
            EItem = new EItem();
        }

        public string BankBranch { get; set; }
        public string BankID { get; set; }
        public string BonusFactor { get; set; }
        public string Category { get; set; }
        public string Classification { get; set; }
        public string CompanyCode { get; set; }
        public DateTime ConfirmDueDate { get; set; }
        public DateTime ConfirmOnDate { get; set; }
        public string CostCentre { get; set; }
        public string DailyRateFormula { get; set; }
        public string DayWorkPerWeek { get; set; }
        public string DefaultSemiMonth { get; set; }
        public string Department { get; set; }
        public string Division { get; set; }
        public EItem EItem { get; set; }
        public string EPass { get; set; }
        public string Eptype { get; set; }
        public string FundAccNo { get; set; }
        public string FundClass { get; set; }
        public string FundLevy { get; set; }
        public string Grade { get; set; }
        public string HourWorkPerYear { get; set; }
        public string IcCheckNo { get; set; }
        public string IncomeTaxAccNo { get; set; }
        public bool IsChangeNric { get; set; }
        public bool IsChangePhoto { get; set; }
        public bool IsChgangeFund { get; set; }
        public string LastupdateDate { get; set; }
        public string NkNo { get; set; }
        public string NplFormula { get; set; }
        public string Occupation { get; set; }
        public string PayGroup { get; set; }
        public string PayType { get; set; }
        public string ProbationPeriod { get; set; }
        public string RetiredAge { get; set; }
        public DateTime RetiredAgeDate { get; set; }
        public string RfundCode1 { get; set; }
        public string RfundCode2 { get; set; }
        public string Section { get; set; }
        public string TerminationStatus { get; set; }
        public string Wptype { get; set; }
    }
}
