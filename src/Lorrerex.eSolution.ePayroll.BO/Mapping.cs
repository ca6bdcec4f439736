using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Mapping
    {
        public Mapping()
        {
            Category = new Category();
        }

        public Category Category { get; set; }
        public string FirstValue { get; set; }
        public int MID { get; set; }
        public string SecondValue { get; set; }
    }
}
