/*
 * Checks that OutDiskHeaderDAL.Load lists OUTDSK_H formats ordered by CODE and leaves out those
 * marked hidden.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class OutDiskHeaderDALTests
    {
        [Fact]
        public void LoadLeavesOutHiddenFormatsInCodeOrder()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // An IS_HIDDEN of N or of NULL both count as shown, and only Y hides C. Rows are
            // inserted B before A to show the sorting.
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_H (CODE, [DESC], IS_HIDDEN) VALUES ('B', 'Bank B', 'N'), ('A', 'Bank A', NULL), ('C', 'Hidden', 'Y')");

            DataTable dt = new OutDiskHeaderDAL().Load(dbconn);

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("A", dt.Rows[0]["CODE"]);
            Assert.Equal("Bank A", dt.Rows[0]["DESC"]);
            Assert.Equal("B", dt.Rows[1]["CODE"]);
        }
    }
}
