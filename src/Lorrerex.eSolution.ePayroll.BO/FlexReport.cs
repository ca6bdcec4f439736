using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class FlexReport
    {
        public FlexReport()
        {
            User = new User();
        }

        public string Code { get; set; }
        public string Date { get; set; }
        public string Description { get; set; }
        public string Format { get; set; }
        public string ID { get; set; }
        public string IsShare { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public string Type { get; set; }
        public User User { get; set; }
    }
}
