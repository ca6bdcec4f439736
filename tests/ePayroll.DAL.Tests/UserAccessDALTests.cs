/*
 * Exercises the user-access data-access class. The first test inserts an access profile and
 * applies a query-expert report setting. It then reads back one combined row built from the seeded
 * USER_PROFILE, GROUP_USER_PROFILE and GROUP_PROFILE_MASTER rows. In that row the flags appear as
 * YES, NO or NIL text instead of the stored Y, N, 0 or empty values. The second test fetches a
 * user's session for one database and expects its last-active time to be refreshed.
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
    public class UserAccessDALTests
    {
        [Fact]
        public void InsertThenQueryExpertUpdateAndLoadbyUserShowTheAccessAsYesNo()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_PROFILE (USERID, [USER_NAME], ISLOCK, USER_CREATE_DATE, PW_RENEW_COUNT) VALUES ('U1', 'Ali', 'F', '2024-03-05', 6)");
            StandInDatabase.Execute(dbconn, "INSERT INTO GROUP_USER_PROFILE (USERID, GROUP_ID, PROFILE_ID) VALUES ('U1', 'G1', 'P1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GROUP_PROFILE_MASTER (GROUP_ID, [DESCRIPTION]) VALUES ('G1', 'Payroll Admin')");
            UserAccessProfile profile = new UserAccessProfile();
            profile.USERID = "U1";
            profile.EMP_NO = "";
            profile.WAGE_QUERY = "Y";
            // ACCESS_QUERY is stored as N here, yet the row read back expects YES, so the
            // query-expert update below is expected to switch it.
            profile.ACCESS_QUERY = "N";
            profile.PROFILE_ID = "P1";
            profile.IS_RESTRICT_USRE = "Y";
            // LOCK_BASIC '0' is expected back as NO, and the empty EMP_NO is expected back as NIL.
            profile.LOCK_BASIC = "0";
            profile.DISABLE_UPDATE_SALARY = "N";
            profile.IS_AUTOPROMT_RPT = "Y";
            profile.IsAllowApiSubmission = "Y";
            profile.IS_SHOW_AGAIN = new DateTime(2024, 7, 1);
            UserAccessDAL dal = new UserAccessDAL();
            dal.Insert(profile, dbconn);
            ReportCodeM access = new ReportCodeM();
            access.REPORTYTPE = "U";
            access.USERID = "U1";
            access.REPORTID = "12";
            access.QUERY_TYPE = "Y";
            // The query string begins with AND. The expected ACCESS_QUERY_TEXT is the same text
            // with that leading AND removed, keeping the space that followed it.
            access.QUERYSTRING = "AND EMPLOYEE.DEPARTMENT_CODE = 'HR'";
            dal.UpdateUserAccessProfileFromQueryExpert(access, dbconn);
            User user = new User();
            user.UserID = "U1";
            // Profile code P1 matches the PROFILE_ID of both the inserted profile and the
            // GROUP_USER_PROFILE row. That row's group, G1, supplies the USER_ROLE description.
            user.Profile.Code = "P1";

            DataTable dt = dal.LoadbyUser(user, dbconn);

            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("Ali", row["USER_NAME"]);
            Assert.Equal("YES", row["WAGE_QUERY"]);
            Assert.Equal("YES", row["ACCESS_QUERY"]);
            Assert.Equal("YES", row["IS_RESTRICT_USER"]);
            Assert.Equal("NO", row["DISABLE_UPDATE_SALARY"]);
            Assert.Equal("NO", row["LOCK_BASIC"]);
            Assert.Equal("NO", row["ISLOCK"]);
            Assert.Equal("NIL", row["EMP_NO"]);
            Assert.Equal("YES", row["IS_ALLOW_API"]);
            // The stored 2024-03-05 comes back as day/month/year text, 05/03/2024, and the seeded
            // PW_RENEW_COUNT of 6 appears as VALIDITY_MONTH.
            Assert.Equal("05/03/2024", row["USER_CREATE_DATE"]);
            Assert.Equal("Payroll Admin", row["USER_ROLE"]);
            Assert.Equal(6, Convert.ToInt32(row["VALIDITY_MONTH"]));
            Assert.Equal(" EMPLOYEE.DEPARTMENT_CODE = 'HR'", row["ACCESS_QUERY_TEXT"]);
            // REPORTID was given as the string 12 and is read back as a number.
            Assert.Equal(12, Convert.ToInt32(dal.LoadDataByUser("U1", dbconn).Rows[0]["REPORTID"]));
        }

        [Fact]
        public void GetSessionIDByUserIDMarksTheSessionActiveNowAndReturnsIt()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_SESSION (USERID, ISACTIVE, [DATABASE], LASTACTIVEDATETIME) VALUES ('U1', 'Y', 'LRX', '2000-01-01')");
            // The two active sessions for U1 differ only in DATABASE. The Company parameter LRX
            // should select just the first. Its LASTACTIVEDATETIME should move from the year 2000
            // to within the last five minutes.
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_SESSION (USERID, ISACTIVE, [DATABASE], LASTACTIVEDATETIME) VALUES ('U1', 'Y', 'OTHER', '2000-01-01')");
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("DefaultCompany", "MASTER");
            param.Add(dbconn.ParamSyntax + "USERID", "U1");
            param.Add(dbconn.ParamSyntax + "Company", "LRX");

            DataTable dt = new UserAccessDAL().GetSessionIDByUserID(dbconn, param);

            Assert.Single(dt.Rows);
            Assert.Equal("LRX", dt.Rows[0]["DATABASE"]);
            Assert.True(Convert.ToDateTime(dt.Rows[0]["LASTACTIVEDATETIME"]) > DateTime.Now.AddMinutes(-5));
        }
    }
}
