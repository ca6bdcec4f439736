using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ReportUtility
    {
        public ReportUtility()
        {
            Cycle = new Cycle();
        }

        public string BenefitInKind { get; set; }
        public string CAT1 { get; set; }
        public string CAT2 { get; set; }
        public string CATFROMTO { get; set; }
        public string CSTFROMTO { get; set; }
        public bool CheckAbsent { get; set; }
        public bool CheckNPL { get; set; }
        public bool CheckOT { get; set; }
        public bool CheckShift { get; set; }
        public string Company { get; set; }
        public string Condition { get; set; }
        public string Country { get; set; }
        public Cycle Cycle { get; set; }
        public string DECIMAL { get; set; }
        public string DEPFROMTO { get; set; }
        public string DIVFROMTO { get; set; }
        public string D_GroupBy { get; set; }
        public string DepFrom { get; set; }
        public string EMPFROMTO { get; set; }
        public string EPayCycle { get; set; }
        public string EmpFrom { get; set; }
        public string EmpNo { get; set; }
        public string EmpTo { get; set; }
        public string EnableRateFreqBasic { get; set; }
        public string FORMAT { get; set; }
        public string Formula { get; set; }
        public string FromToQuery { get; set; }
        public string GLID { get; set; } = string.Empty;
        public string GroupBy { get; set; }
        public string GroupBy1 { get; set; }
        public string GroupBy2 { get; set; }
        public int IGroups { get; set; }
        public bool IncludeBenefitInKind { get; set; }
        public bool IncludeFlag { get; set; }
        public bool IsOnlyCPFValriance { get; set; }
        public string LeaveCode { get; set; }
        public bool MELRETRALeaveEnhancement { get; set; }
        public string METHOD { get; set; }
        public string MvcOpt { get; set; }
        public string Name { get; set; }
        public string OCUFROMTO { get; set; }
        public string OrderBy { get; set; }
        public string PERIODFROMTO { get; set; }
        public string Paycode { get; set; }
        public string PayslipExpire { get; set; }
        public string PeriodFrom { get; set; }
        public string PeriodTo { get; set; }
        public bool PrintAnnuLeave { get; set; }
        public bool PrintBankPayAmt { get; set; }
        public string PrintCPFType { get; set; }
        public bool PrintChecking { get; set; }
        public bool PrintDotMatrix { get; set; }
        public string PrintGlobalMessage { get; set; }
        public bool PrintSickLeave { get; set; }
        public string PrintSize { get; set; }
        public bool PrintYTDAmt { get; set; }
        public bool PrintZeroPayEmployee { get; set; }
        public string Printby { get; set; }
        public string ReportName { get; set; }
        public string ReportType { get; set; }
        public string SECFROMTO { get; set; }
        public string SUM_ALW { get; set; }
        public string SValueDate { get; set; }
        public string SearchBy { get; set; }
        public string Sempcodescript { get; set; }
        public string ShowEndCycleOnly { get; set; }
        public int Sort { get; set; }
        public string Spaycodescript { get; set; }
        public string Status { get; set; }
        public bool SumAllow { get; set; }
        public string Type { get; set; }
        public string UserID { get; set; }
        public string YEAR { get; set; }
        public bool bBritishDateFormat { get; set; }
        public string cNSPCode { get; set; }
        public DateTime endDate { get; set; }
        public string mNo { get; set; }
        public string nDay { get; set; }
        public string noOfLine { get; set; }
        public bool printEmpRate { get; set; }
        public string profilecode { get; set; }
        public string sPdfData { get; set; }
        public DateTime startDate { get; set; }
    }
}
