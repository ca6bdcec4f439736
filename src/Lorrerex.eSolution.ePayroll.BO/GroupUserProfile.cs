using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class GroupUserProfile
    {
        public string GROUP_ID { get; set; }
        public string Hierarchy { get; set; }
        public string IS_ACTIVE { get; set; }
        public string PROFILE_ID { get; set; }
        public string ParentID { get; set; }
        public string USERID { get; set; }
    }
}
