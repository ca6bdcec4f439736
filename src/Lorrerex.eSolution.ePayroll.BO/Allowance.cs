using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Allowance
    {
        public Allowance()
        {
            BField = new Code();
            Country = new Country();
            CrossRate = new Code();
            DayrateFmlyCode = new Code();
            GrossRatePay = new Code();
            MultiCurrency = new Code();
            Period = new Period();
            ProrateAllowFMLR = new Code();
            XprorateAllowFMLR = new Code();
        }

        public string ANL { get; set; }
        public string Absent { get; set; }
        public string AutoID { get; set; }
        public Code BField { get; set; }
        public string BankAllow { get; set; }
        public string CalcType { get; set; }
        public string Code { get; set; }
        public Country Country { get; set; }
        public Code CrossRate { get; set; }
        public string Custom { get; set; }
        public Code DayrateFmlyCode { get; set; }
        public string Deduction { get; set; }
        public string Desc { get; set; }
        public string FactorUnit { get; set; }
        public string Fund { get; set; }
        public string GLIdentifier { get; set; }
        public string GRP { get; set; }
        public string Gross { get; set; }
        public Code GrossRatePay { get; set; }
        public string GroupCode { get; set; }
        public string HourlyWage { get; set; }
        public string MSO { get; set; }
        public Code MultiCurrency { get; set; }
        public string NPItem { get; set; }
        public string NPL { get; set; }
        public string NSP { get; set; }
        public string OT { get; set; }
        public string Other1 { get; set; }
        public string Other2 { get; set; }
        public string Other3 { get; set; }
        public string Other4 { get; set; }
        public string Other5 { get; set; }
        public Period Period { get; set; }
        public Profile Profile { get; set; }
        public string Prorate { get; set; }
        public Code ProrateAllowFMLR { get; set; }
        public string Rate { get; set; }
        public string RateType { get; set; }
        public string Recurring { get; set; }
        public string RptCode { get; set; }
        public string Shift { get; set; }
        public string Sic { get; set; }
        public string Tax { get; set; }
        public string Union { get; set; }
        public string VOL { get; set; }
        public Code XprorateAllowFMLR { get; set; }
        public string fixGRP { get; set; }
        public string fixNPL { get; set; }
    }
}
