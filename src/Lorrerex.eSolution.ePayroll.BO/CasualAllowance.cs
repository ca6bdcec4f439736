using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class CasualAllowance
    {
        public string Allow1 { get; set; }
        public string Allow2 { get; set; }
        public string Allow3 { get; set; }
        public string Allow4 { get; set; }
        public string Allow5 { get; set; }
        public string Borned_By_Emp { get; set; }
        public string Cpf_deduct { get; set; }
        public string ID { get; set; }
    }
}
