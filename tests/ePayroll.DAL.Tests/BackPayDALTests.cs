/*
 * Checks that BackPayDAL.GetAllByGroup matches the group it is given after trimming and returns
 * only that group's BACKPAY rows. PAYCODE, DESCRIPTION, EXCLUDEFROM and Database come back with
 * their trailing spaces removed, and ID comes back as a string.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class BackPayDALTests
    {
        [Fact]
        public void GetAllByGroupGivesTheTrimmedPayCodesOfTheGroup()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO BACKPAY (ID, PAYCODE, [DESCRIPTION], [GROUP], EXCLUDEFROM, [Database]) VALUES (1, 'BASIC  ', 'Basic pay ', 'A', 'OT  ', 'EMPLOYEE ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BACKPAY (ID, PAYCODE, [GROUP]) VALUES (2, 'OT', 'B')");

            // The group is passed as " A ", with spaces on both sides, yet it is expected to match
            // the row stored as A and not the row in group B.
            DataTable dt = new BackPayDAL().GetAllByGroup(" A ", dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("1", dt.Rows[0]["ID"]);
            Assert.Equal("BASIC", dt.Rows[0]["PAYCODE"]);
            Assert.Equal("Basic pay", dt.Rows[0]["DESCRIPTION"]);
            Assert.Equal("OT", dt.Rows[0]["EXCLUDEFROM"]);
            Assert.Equal("EMPLOYEE", dt.Rows[0]["Database"]);
        }
    }
}
