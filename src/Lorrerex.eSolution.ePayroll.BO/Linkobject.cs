/*
 * Carries a code, a path and a period together with four query texts; the four queries start as
 * empty strings, the other three as null.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Linkobject
    {
        public string CCode { get; set; }
        public string Path { get; set; }
        public string Period { get; set; }
        public string UQuery { get; set; } = string.Empty;
        public string WageQuery { get; set; } = string.Empty;
        public string WQuery { get; set; } = string.Empty;
        public string XQuery { get; set; } = string.Empty;
    }
}
