using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CategoryItem
    {
        public string Category { get; set; }
    }
}
