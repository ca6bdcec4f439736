using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PasswordSetting
    {
        public string HasLower { get; set; }
        public string HasNumber { get; set; }
        public string HasSymbol { get; set; }
        public string HasUpper { get; set; }
        public string IsComplex { get; set; }
        public string LoginErrorCount { get; set; }
        public string MinimumPasswordCharacter { get; set; }
        public string PasswordExpiredCount { get; set; }
        public int ReusePasswordCycle { get; set; }
    }
}
