using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class GL
    {
        public string AMTEE { get; set; }
        public string AMTER { get; set; }
        public string Allow_Code { get; set; }
        public string CHANGEDATE { get; set; }
        public string CODE { get; set; }
        public string CONTROL { get; set; }
        public string Category { get; set; }
        public string Country { get; set; }
        public string GLCODE { get; set; }
        public string GLDESC { get; set; }
        public string GLTYPE { get; set; }
        public bool HasGLHeaderCategory { get; set; }
        public bool HasGLLine { get; set; }
        public string KEY { get; set; }
        public string PAYCODE { get; set; }
        public string POSTINGKEY { get; set; }
        public string SEQ { get; set; }
        public string TAXCODE { get; set; }
    }
}
