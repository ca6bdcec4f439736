/*
 * Checks THeaderDAL: Insert writes each new id back into THID, starting at 1 on empty tables, and
 * those ids drive the update, load and delete by id. LoadtTableName returns one row for each of
 * the two headers here.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class THeaderDALTests
    {
        [Fact]
        public void InsertGivesTheNewIdThenUpdateAndDeleteByIt()
        {
            DbConnect dbconn = StandInDatabase.Open();
            THeaderDAL dal = new THeaderDAL();
            THeader first = new THeader();
            first.THName = "BANK";
            first.THTable = "EMPLOYEE";
            dal.Insert(first, dbconn);
            THeader second = new THeader();
            second.THName = "GL";
            second.THTable = "P_HTRX";
            dal.Insert(second, dbconn);
            Assert.Equal(1, first.THID);
            Assert.Equal(2, second.THID);
            second.THName = "GLEXPORT";

            // Only THName changes, and the asserts below show THTable keeps its inserted value
            // "P_HTRX".
            dal.UpdatebyID(second, dbconn);

            DataRow row = dal.LoadbyID(second, dbconn).Rows[0];
            Assert.Equal("GLEXPORT", row["THName"]);
            Assert.Equal("P_HTRX", row["THTable"]);
            Assert.Equal(2, dal.LoadtTableName(dbconn).Rows.Count);
            // Removing header 1 leaves only header 2 in the full load.
            dal.DeletebyID(first, dbconn);
            Assert.Single(dal.Load(dbconn).Rows);
        }
    }
}
