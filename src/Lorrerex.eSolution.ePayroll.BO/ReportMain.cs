using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class ReportMain
    {
        public ReportMain()
        {
            User = new User();
        }

        public string Description { get; set; }
        public string ErrMsg { get; set; }
        public string FCYCLE { get; set; }
        public string FPERIODFROM { get; set; }
        public string FPERIODTO { get; set; }
        public string FirstGroupBy { get; set; }
        public string FirstSortBy { get; set; }
        public string ForthGroupBy { get; set; }
        public int ID { get; set; }
        public string IsShared { get; set; }
        public string Name { get; set; }
        public string Rdo { get; set; }
        public string ReportID { get; set; }
        public string SecondGroupBy { get; set; }
        public string SecondSortBy { get; set; }
        public string Selection { get; set; }
        public string ThirdGroupBy { get; set; }
        public string ThirdSortBy { get; set; }
        public string Type { get; set; }
        public User User { get; set; }
    }
}
