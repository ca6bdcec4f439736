using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class OutDisk
    {
        public OutDisk()
        {
            Combo = new Code();
            Component = new Code();
        }

        public string Code { get; set; }
        public Code Combo { get; set; }
        public Code Component { get; set; }
        public string LabelText { get; set; }
        public string ProcessType { get; set; }
        public string ValueSrc { get; set; }
    }
}
