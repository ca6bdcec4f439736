using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class UserSetupBO
    {
        public string IS_SHOW_AGAIN { get; set; }
        public string USERID { get; set; }
    }
}
