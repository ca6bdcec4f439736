using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Prompt
    {
        public Prompt()
        {
            User = new User();
        }

        public string Code { get; set; }
        public string Enabled { get; set; }
        public string FieldName { get; set; }
        public string MonthValue { get; set; }
        public string Options { get; set; }
        public string PrdMonth { get; set; }
        public string RptDescr { get; set; }
        public string Type { get; set; }
        public User User { get; set; }
    }
}
