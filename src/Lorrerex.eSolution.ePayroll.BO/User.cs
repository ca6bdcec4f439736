using System;
using System.Collections.Generic;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.BO
{
    public class User
    {
        public User()
        {
            Profile = new Profile();
        }

        public string AccessDate { get; set; }
        public string IsLock { get; set; }
        public string PasswordErrorCount { get; set; }
        public Profile Profile { get; set; }
        public string UserID { get; set; }
    }
}
