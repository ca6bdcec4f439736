using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class GraphicGroup
    {
        public GraphicGroup()
        {
            GroupBy = new GroupBy();
            GroupProfileMaster = new GroupProfileMaster();
            PeriodFrom = new Period();
            PeriodTo = new Period();
        }

        public string ChartType { get; set; }
        public string Cycles { get; set; }
        public GroupBy GroupBy { get; set; }
        public GroupProfileMaster GroupProfileMaster { get; set; }
        public string ID { get; set; }
        public Period PeriodFrom { get; set; }
        public Period PeriodTo { get; set; }
        public string ReportType { get; set; }
    }
}
