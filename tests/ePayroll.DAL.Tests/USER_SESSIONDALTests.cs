/*
 * Checks the session data-access class against three seeded USER_SESSION rows: it counts and lists
 * the active sessions, saves the head count twice, then reads back the subscribed count and the
 * session state. The test expects the table to hold only the rows it inserts.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using DataAccess;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class USER_SESSIONDALTests
    {
        [Fact]
        public void HeadCountSaveUpdateSetsTheSubscriptionAndEndsTheSessions()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_SESSION (USERID, ISACTIVE) VALUES ('U1', 'Y')");
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_SESSION (USERID, ISACTIVE) VALUES ('U2', 'Y')");
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_SESSION (USERID, ISACTIVE) VALUES ('U3', 'N')");
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("DefaultCompany", "LRX");
            USER_SESSIONDAL dal = new USER_SESSIONDAL();
            // Only U1 and U2 have ISACTIVE 'Y', so both the ActiveUser count and the active
            // session list expect 2.
            Assert.Equal(2, Convert.ToInt32(dal.GetActiveUserCount(dbconn, param).Rows[0]["ActiveUser"]));
            Assert.Equal(2, dal.GetAllActiveSessions(dbconn, param).Rows.Count);
            // The Subscribe key carries the connection's ParamSyntax prefix, while DefaultCompany
            // is added without it.
            param.Add(dbconn.ParamSyntax + "Subscribe", 10);
            dal.HeadCount_SaveUpdate(dbconn, param);
            param[dbconn.ParamSyntax + "Subscribe"] = 25;

            dal.HeadCount_SaveUpdate(dbconn, param);

            Assert.Equal("", dbconn.ErrMsg);
            System.Data.DataTable subscribed = dal.GetSubscribedUserCount(dbconn, param);
            // After two saves there is still a single subscription row, and it holds the last
            // value, 25, not 10. No session is left active afterwards.
            Assert.Single(subscribed.Rows);
            Assert.Equal(25, Convert.ToInt32(subscribed.Rows[0]["HEADCOUNT"]));
            Assert.Empty(dal.GetAllActiveSessions(dbconn, param).Rows);
        }
    }
}
