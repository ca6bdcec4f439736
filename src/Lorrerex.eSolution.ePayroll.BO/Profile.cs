using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Profile
    {
        public Profile()
        {
            Allowance = new Allowance();
            Country = new Country();
            PasswordSetting = new PasswordSetting();
            nspFormaula = new Code();
            PayparaRestDay = new PayparaRestDay(this);
        }

        public Allowance Allowance { get; set; }
        public string Code { get; set; }
        public Country Country { get; set; }
        public string DefaultCompany { get; set; }
        public string DefaultPayType { get; set; }
        public string DefaultSemiMonth { get; set; }
        public string DefaultTenure { get; set; }
        public string ExcludeAllow10 { get; set; }
        public string ExcludeAllow11 { get; set; }
        public string ExcludeAllow12 { get; set; }
        public string ExcludeAllow3 { get; set; }
        public string ExcludeAllow4 { get; set; }
        public string ExcludeAllow5 { get; set; }
        public string ExcludeAllow6 { get; set; }
        public string ExcludeAllow7 { get; set; }
        public string ExcludeAllow8 { get; set; }
        public string ExcludeAllow9 { get; set; }
        public string ExtarCode10 { get; set; }
        public string ExtarCode11 { get; set; }
        public string ExtarCode12 { get; set; }
        public string ExtarCode3 { get; set; }
        public string ExtarCode4 { get; set; }
        public string ExtarCode5 { get; set; }
        public string ExtarCode6 { get; set; }
        public string ExtarCode7 { get; set; }
        public string ExtarCode8 { get; set; }
        public string ExtarCode9 { get; set; }
        public string ExtraCodeAllowHoliday { get; set; }
        public string ExtraCodeAnnualLeaveEnchashment { get; set; }
        public string Name { get; set; }
        public PasswordSetting PasswordSetting { get; set; }
        public PayparaRestDay PayparaRestDay { get; set; }
        public string ShiftWorker { get; set; }
        public Code nspFormaula { get; set; }
        public string otSNP { get; set; }
        public string restNSP { get; set; }
        public string shiftNSP { get; set; }
    }
}
