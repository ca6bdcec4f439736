/*
 * Checks that GLErrorLogDAL stores each error description once and lists the descriptions sorted.
 * Delete clears them all, and the connection is left with no error message.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GLErrorLogDALTests
    {
        [Fact]
        public void InsertKeepsEachErrorOnceSortedAndDeleteClears()
        {
            DbConnect dbconn = StandInDatabase.Open();
            GLErrorLogDAL dal = new GLErrorLogDAL();
            dal.GLErrorLog_Insert("No GL code for OT", dbconn);
            dal.GLErrorLog_Insert("Missing cost centre", dbconn);
            // Repeating a message adds no row, so three inserts give two rows, with 'Missing cost
            // centre' ahead of 'No GL code for OT'.
            dal.GLErrorLog_Insert("No GL code for OT", dbconn);

            DataTable dt = dal.GLErrorLogReport_GetAll(dbconn);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("Missing cost centre", dt.Rows[0]["ErrorDescription"]);
            Assert.Equal("No GL code for OT", dt.Rows[1]["ErrorDescription"]);
            Assert.Equal(string.Empty, dbconn.ErrMsg);

            dal.GLErrorLog_Delete(dbconn);
            Assert.Empty(dal.GLErrorLogReport_GetAll(dbconn).Rows);
        }
    }
}
