using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class SystemSetting
    {
        public SystemSetting()
        {
            Period = new Period();
            Profile = new Profile();
            Query = new Query();
            formula = new Code();
            localcurrency = new Code();
        }

        public string AnnualSalaryMonth { get; set; }
        public string AutoAdjustment { get; set; }
        public string AutoBoat { get; set; }
        public string CODE20 { get; set; }
        public string CODE8 { get; set; }
        public string CUST_INCO_JST { get; set; }
        public string CUST_JKK_JHT_JKM { get; set; }
        public string CUST_JOB_TITLE { get; set; }
        public string CUST_NO_JAMSOSEE { get; set; }
        public string CUST_PRORATE_TAX { get; set; }
        public string CUST_TAX_ADJ { get; set; }
        public string Code16 { get; set; }
        public string DeductMidSocso { get; set; }
        public string DiscountCapping { get; set; }
        public string DiscountReimbustment { get; set; }
        public string EpfNoRound { get; set; }
        public string IsCompEofVol { get; set; }
        public string Jamsos_EE { get; set; }
        public string Jamsos_ER { get; set; }
        public string Jamsos_IT { get; set; }
        public string MidMonthPaySubjectToJST { get; set; }
        public string MidMonthSubjectToSDF { get; set; }
        public Period Period { get; set; }
        public Profile Profile { get; set; }
        public string PublicHodiay { get; set; }
        public Query Query { get; set; }
        public string UserDefineDay { get; set; }
        public string VolRoundMethod { get; set; }
        public bool additionalcom { get; set; }
        public string autoallow { get; set; }
        public bool autodetectfwllevyifnplabsent { get; set; }
        public string bonusfactor { get; set; }
        public string code1 { get; set; }
        public string code12 { get; set; }
        public string code15 { get; set; }
        public string code2 { get; set; }
        public string code5 { get; set; }
        public string code6 { get; set; }
        public bool confirmatonduenotice { get; set; }
        public string cpfmaxformula { get; set; }
        public string dateformat { get; set; }
        public string dayratefmlrcode { get; set; }
        public string defmvc { get; set; }
        public bool enablescriptinject { get; set; }
        public string enchashmentcode { get; set; }
        public string enchashresignstaff { get; set; }
        public Code formula { get; set; }
        public string hiredage { get; set; }
        public string hourworkperyear { get; set; }
        public string linkclaim { get; set; }
        public string linkleave { get; set; }
        public Code localcurrency { get; set; }
        public string message1 { get; set; }
        public string message2 { get; set; }
        public string method { get; set; }
        public bool midmonthcpffactor { get; set; }
        public bool midmonthpaysubecttocpf { get; set; }
        public string mosscheme { get; set; }
        public string msoaddmax { get; set; }
        public string msomax { get; set; }
        public string mvc { get; set; }
        public string mvcmax { get; set; }
        public string mvcmethod { get; set; }
        public string mvcscheme { get; set; }
        public string nplratefmlrcode { get; set; }
        public string nspcode { get; set; }
        public string onabsent { get; set; }
        public string onnpl { get; set; }
        public string onnplhour { get; set; }
        public string onot { get; set; }
        public string onrestday { get; set; }
        public string onsfh { get; set; }
        public string otceilingbasic { get; set; }
        public string otceilingmax { get; set; }
        public string otceilingmin { get; set; }
        public string othrsceiling { get; set; }
        public string otratefmlcord { get; set; }
        public bool paysubcomfund { get; set; }
        public string premium { get; set; }
        public string probationperiod { get; set; }
        public bool proratenewhired { get; set; }
        public string retiredage { get; set; }
        public string roundingformula { get; set; }
        public string shfavgmonth { get; set; }
    }
}
