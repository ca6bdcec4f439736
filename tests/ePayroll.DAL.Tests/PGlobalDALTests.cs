/*
 * Checks PGlobalDAL. Insert sets the new PGID on the object, Update and Load work by that ID, and
 * Delete removes one row while leaving the other.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PGlobalDALTests
    {
        [Fact]
        public void InsertGivesTheIdThenUpdateLoadAndDelete()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PGlobalDAL dal = new PGlobalDAL();
            PGlobal first = new PGlobal { PGName = "Path", PGValue = "C:\\out" };
            dal.Insert(first, dbconn);
            PGlobal second = new PGlobal { PGName = "Year", PGValue = "2024" };
            dal.Insert(second, dbconn);
            second.PGValue = "2025";
            dal.Update(second, dbconn);

            DataTable dt = dal.Load(second, dbconn);

            // second was inserted after first and is expected to carry PGID 2.
            Assert.Equal(2, second.PGID);
            Assert.Single(dt.Rows);
            Assert.Equal("Year", dt.Rows[0]["PGName"]);
            Assert.Equal("2025", dt.Rows[0]["PGValue"]);
            // first still holds PGID 1 from its insert, so only it is removed.
            dal.Delete(first, dbconn);
            DataTable left = dal.Load(dbconn);
            Assert.Single(left.Rows);
            Assert.Equal(2, left.Rows[0]["PGID"]);
        }
    }
}
