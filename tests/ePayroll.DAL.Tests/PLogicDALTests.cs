/*
 * Runs PLogicDAL through one fixed sequence on a newly opened connection: two inserts, a rename of
 * the second row, a single-row load, then deleting the first row and loading all rows. The id and
 * row-count checks only hold if the table starts empty, so the steps cannot be freely reordered.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PLogicDALTests
    {
        [Fact]
        public void InsertGivesTheIdThenUpdateLoadAndDelete()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PLogicDAL dal = new PLogicDAL();
            PLogic first = new PLogic { PLName = "BANK" };
            dal.Insert(first, dbconn);
            PLogic second = new PLogic { PLName = "GL" };
            dal.Insert(second, dbconn);
            second.PLName = "GL EXPORT";
            dal.Update(second, dbconn);

            DataTable dt = dal.LoadSingle(second, dbconn);

            // Two inserts into an empty table are expected to leave the second object's PLID at 2,
            // and the surviving row after the delete carries that same id.
            Assert.Equal(2, second.PLID);
            Assert.Equal("GL EXPORT", dt.Rows[0]["PLName"]);
            dal.Delete(first, dbconn);
            DataTable left = dal.Load(dbconn);
            Assert.Single(left.Rows);
            Assert.Equal(2, left.Rows[0]["PLID"]);
        }
    }
}
