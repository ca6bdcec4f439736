using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class Category
    {
        public string Code { get; set; } = string.Empty;
        public string Description { get; set; }
        public string ID { get; set; }
    }
}
