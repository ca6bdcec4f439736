/*
 * Checks PasswordDAL's password-history query and its two single-value password reads. The private
 * helper sets the user, value and change date on a new Password before each insert. History rows
 * go in out of date order, so the order of the result comes from the query and not from the order
 * of insertion.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PasswordDALTests
    {
        private static void Insert(PasswordDAL dal, DbConnect dbconn, string user, string value, string lastChange)
        {
            Password password = new Password();
            password.User.UserID = user;
            password.Value = value;
            password.LastChange = lastChange;
            dal.Insert(password, dbconn);
        }

        [Fact]
        public void TheReuseCycleTakesTheUsersLatestPasswords()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PasswordDAL dal = new PasswordDAL();
            Insert(dal, dbconn, "ALI", "p1", "2024-01-01");
            Insert(dal, dbconn, "ALI", "p3", "2024-03-01");
            Insert(dal, dbconn, "ALI", "p2", "2024-02-01");
            Insert(dal, dbconn, "BOB", "p9", "2024-04-01");
            User user = new User();
            user.UserID = "ALI";
            // With a reuse cycle of 2 and three history rows for this user, only the two latest by
            // change date are expected, newest first (p3, then p2). The oldest row and the other
            // user's row are left out.
            user.Profile.PasswordSetting.ReusePasswordCycle = 2;

            DataTable dt = dal.GetRowCountbyReuseCycleandUserIDandPassword(user, dbconn);

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("p3", dt.Rows[0]["USER_PW"]);
            // The change date goes in as text but must come back as a DateTime for this comparison
            // to pass, so the column holds a date type.
            Assert.Equal(new DateTime(2024, 3, 1), dt.Rows[0]["PW_LAST_CHANGE"]);
            Assert.Equal("p2", dt.Rows[1]["USER_PW"]);
        }

        [Fact]
        public void UserAndProfilePasswordsReadOrEmpty()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_PROFILE (USERID, USER_PW) VALUES ('ALI', 'secret')");
            StandInDatabase.Execute(dbconn, "INSERT INTO PAYPARA1 (PROFILECODE, MASTEREL) VALUES ('P1', 'master')");
            PasswordDAL dal = new PasswordDAL();
            User user = new User();
            user.UserID = "ALI";
            user.Profile.Code = "P1";

            Assert.Equal("secret", dal.GetUserPassword(user, dbconn));
            Assert.Equal("master", dal.GetPayparaUserPassword(user, dbconn));
            // A user id with no USER_PROFILE row reads back as an empty string, not null.
            user.UserID = "BOB";
            Assert.Equal("", dal.GetUserPassword(user, dbconn));
        }
    }
}
