using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PayparaOverTime
    {
        public PayparaOverTime()
        {
            Profile = new Profile();
        }

        public string AutoID { get; set; }
        public Profile Profile { get; set; }
        public string fund { get; set; }
        public string grp { get; set; }
        public string npl { get; set; }
        public string otcurrency { get; set; }
        public string otdesc { get; set; }
        public string otname { get; set; }
        public string otordaddwage { get; set; }
        public string otrate { get; set; }
        public string otstatus { get; set; }
        public string ottype { get; set; }
        public string pcb { get; set; }
        public string pcbfreq { get; set; }
        public string proratehiredterminate { get; set; }
        public string sal { get; set; }
        public string sdf { get; set; }
        public string sdfmax { get; set; }
        public string sdfmin { get; set; }
        public string sdfpercent { get; set; }
        public string shiftaveragemonth { get; set; }
        public string socso { get; set; }
        public string tax { get; set; }
        public string voluntary { get; set; }
    }
}
