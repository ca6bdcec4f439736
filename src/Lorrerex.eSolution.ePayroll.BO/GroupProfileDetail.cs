using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class GroupProfileDetail
    {
        public string ALLOW_ADD { get; set; }
        public string ALLOW_DELETE { get; set; }
        public string ALLOW_EDIT { get; set; }
        public string ALLOW_VIEW { get; set; }
        public string GROUP_ID { get; set; }
        public string NODE_ID { get; set; }
        public string ORDER_NO { get; set; }
        public string PARENT_ID { get; set; }
        public string PROFILE_ID { get; set; }
        public string WORD { get; set; }
    }
}
