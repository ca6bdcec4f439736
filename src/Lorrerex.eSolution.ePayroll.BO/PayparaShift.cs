using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class PayparaShift
    {
        public PayparaShift()
        {
            Profile = new Profile();
        }

        public string AutoID { get; set; }
        public Profile Profile { get; set; }
        public string baitulmal { get; set; }
        public string fund { get; set; }
        public string grp { get; set; }
        public string npl { get; set; }
        public string ot { get; set; }
        public string other1 { get; set; }
        public string other2 { get; set; }
        public string other3 { get; set; }
        public string other4 { get; set; }
        public string other5 { get; set; }
        public string pcb { get; set; }
        public string pcbfreq { get; set; }
        public string rate { get; set; }
        public string rd { get; set; }
        public string sdf { get; set; }
        public string shiftname { get; set; }
        public string shiftstatus { get; set; }
        public string socso { get; set; }
        public string tax { get; set; }
        public string voluntary { get; set; }
    }
}
