/*
 * Checks UserDAL for user profiles, password state, modules, sessions and the users reachable
 * through group profiles. The first test chains an insert, an error-count update and a password
 * change on one user id, then reads the result back. The other tests seed USER_SESSION, EMPLOYEE
 * and the group profile tables directly and check which rows each lookup keeps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class UserDALTests
    {
        [Fact]
        public void ASavedUserCountsAndAPasswordChangeClearsItsErrorCount()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // One active module stored with a trailing space and one inactive module.
            StandInDatabase.Execute(dbconn, "INSERT INTO MODULE (MODULE_ID, ISACTIVE) VALUES ('PAYROLL ', '1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO MODULE (MODULE_ID, ISACTIVE) VALUES ('LEAVE', '0')");
            UserDAL dal = new UserDAL();
            UserProfile profile = new UserProfile();
            profile.USERID = "ALI";
            profile.USER_NAME = "Ali";
            profile.USER_PW = "old";
            profile.PW_RENEW_COUNT = "3";
            profile.PW_ERR_COUNT = "0";
            profile.ISLOCK = "0";
            profile.PW_EXPIRY_DATE = "2024-12-31";
            dal.Insert(profile, dbconn);
            User user = new User();
            user.UserID = "ALI";
            user.PasswordErrorCount = "2";
            user.IsLock = "1";
            // Sets the error count to 2 and locks the user, before the password change.
            dal.UpdatePWErrbyUserID(user, dbconn);
            Password password = new Password();
            password.User.UserID = "ALI";
            password.User.PasswordErrorCount = "0";
            password.Value = "new";
            password.LastChange = "2024-06-01";
            password.Expiry = "2024-09-01";
            // The password change writes the new value, both dates and an error count of 0 over
            // the earlier 2.
            dal.UpdatePasswordandLastChangeDateExpiryDateandErrorCount(password, dbconn);

            DataTable dt = dal.LoadPWandRenewandErr(user, dbconn);

            Assert.Equal(1, dal.UserIDCount(user, dbconn));
            Assert.Equal("new", dt.Rows[0]["USER_PW"]);
            // PW_RENEW_COUNT is untouched by the updates and stays at the inserted 3.
            Assert.Equal(3, Convert.ToInt32(dt.Rows[0]["PW_RENEW_COUNT"]));
            Assert.Equal(0, Convert.ToInt32(dt.Rows[0]["PW_ERR_COUNT"]));
            DataTable module = dal.GetModule(dbconn);
            // Only the active module comes back, its id trimmed.
            Assert.Single(module.Rows);
            Assert.Equal("PAYROLL", module.Rows[0]["MODULE_ID"]);
        }
        [Fact]
        public void TheSessionUpdateReachesTheTableThroughTheDefaultCompanysDatabase()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_SESSION (USERID, SESSIONID, [DATABASE], ISACTIVE) VALUES ('ALI', 'S1', 'LRX', 'Y')");
            // Same user, two sessions; only S1 is active.
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_SESSION (USERID, SESSIONID, [DATABASE], ISACTIVE) VALUES ('ALI', 'S2', 'LRX', 'N')");
            UserDAL dal = new UserDAL();
            // These keys are used without the ParamSyntax prefix.
            Dictionary<string, object> param = new Dictionary<string, object> { { "DefaultCompany", "ePayroll" }, { "UserId", "ALI" }, { "SessionId", "S1" }, { "Company", "LRX" } };

            dal.UserSessionUpdateCurrentTime(dbconn, param);

            Assert.Equal(string.Empty, dbconn.ErrMsg);
            DataTable dt = dal.GetSessionIDByUserID(dbconn, new Dictionary<string, object> { { "USERID", "ALI" } });
            // Only the active session S1 is returned, and after the update it has a last-active
            // time.
            Assert.Single(dt.Rows);
            Assert.Equal("S1", dt.Rows[0]["SESSIONID"]);
            Assert.NotEqual(DBNull.Value, dt.Rows[0]["LASTACTIVEDATETIME"]);
        }

        [Fact]
        public void TheDepartmentsUsersAreThoseOfTheGivenProfile()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E1 and E2 share the HR department.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, DEPARTMENT_CODE) VALUES ('E1', 'HR'), ('E2', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_PROFILE (ID, USERID, USER_NAME) VALUES (1, 'ALI', 'Ali'), (2, 'BOB', 'Bob')");
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_ACCESS_PROFILE (USERID, EMP_NO) VALUES ('ALI', 'E1'), ('BOB', 'E2')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GROUP_PROFILE (PROFILE_ID, GROUP_ID) VALUES ('DEFAULT', 'G1'), ('SG', 'G2')");
            // The user of E1 is under profile DEFAULT and the user of E2 under SG.
            StandInDatabase.Execute(dbconn, "INSERT INTO GROUP_USER_PROFILE (PROFILE_ID, USERID, GROUP_ID, IS_ACTIVE) VALUES ('DEFAULT', 'ALI', 'G1', '1'), ('SG', 'BOB', 'G2', '1')");

            // With profile SG and employee E1, the test expects only the user under SG, reached
            // through E1's department.
            DataTable dt = new UserDAL().GetUserIdAndNameByDepartment("SG", "E1", dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("BOB", dt.Rows[0]["USERID"]);
        }

        [Fact]
        public void TheLookupByUserAndParentGivesThatUserUnderThatParentOnly()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_PROFILE (ID, USERID, USER_NAME) VALUES (1, 'ALI', 'Ali'), (2, 'BOB', 'Bob')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GROUP_PROFILE (PROFILE_ID, GROUP_ID) VALUES ('SG', 'G1')");
            // Both users share parent 7 within profile SG.
            StandInDatabase.Execute(dbconn, "INSERT INTO GROUP_USER_PROFILE (PROFILE_ID, USERID, GROUP_ID, IS_ACTIVE, PARENT_ID) VALUES ('SG', 'ALI', 'G1', '1', 7), ('SG', 'BOB', 'G1', '1', 7)");
            UserDAL dal = new UserDAL();

            DataTable dt = dal.GetUserIdAndNameByUserAndParentID("SG", "ALI", "7", dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("ALI", dt.Rows[0]["USERID"]);
            // The same user under parent 8 gives no rows.
            Assert.Empty(dal.GetUserIdAndNameByUserAndParentID("SG", "ALI", "8", dbconn).Rows);
        }
    }
}
