/*
 * Exercises SQLDAL's text-built import. exporttotable inserts a row from a comma-separated column
 * list and a value list, and exporttotableUpdate changes a row picked by key columns. HasRecord
 * checks a list of column and value searches against a table. Reads go straight to EMPLOYEE
 * through FillTable.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class SQLDALTests
    {
        [Fact]
        public void ExportToTableInsertsAndUpdatesTheImportedRow()
        {
            DbConnect dbconn = StandInDatabase.Open();
            SQLDAL dal = new SQLDAL();
            // Each value is a SQL literal followed by ^, in the order of the column list, and text
            // values carry their own quotes.
            dal.exporttotable("EMP_NO,EMP_NAME", "'E1'^'ALI'^", "EMPLOYEE", dbconn);
            dal.exporttotable("EMP_NO,EMP_NAME", "'E2'^'SITI'^", "EMPLOYEE", dbconn);

            // Key values and key columns are parallel arrays, here EMP_NO = E1. Columns are
            // bracketed and values end in ^ as on insert, and the numeric 5 has no quotes. Only E1
            // changes, so the other row keeps its name and a null MID_MTH_PERCENT.
            dal.exporttotableUpdate(new string[] { "E1" }, new string[] { "EMP_NO" }, "[EMP_NAME],[MID_MTH_PERCENT]", "'BOB'^5^", "EMPLOYEE", dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT EMP_NO, EMP_NAME, MID_MTH_PERCENT FROM EMPLOYEE ORDER BY EMP_NO", dbconn.dbTrans, dt);
            Assert.Equal("BOB", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal(5m, System.Convert.ToDecimal(dt.Rows[0]["MID_MTH_PERCENT"]));
            Assert.Equal("SITI", dt.Rows[1]["EMP_NAME"]);
            Assert.Equal(System.DBNull.Value, dt.Rows[1]["MID_MTH_PERCENT"]);
            Search byName = new Search();
            byName.SearchType = "EMP_NAME";
            byName.SearchParam = "BOB";
            Search byNo = new Search();
            byNo.SearchType = "EMP_NO";
            byNo.SearchParam = "E1";
            // Every search must match the same row: the new name with E1 is found, but the same
            // name with E2 is not.
            Assert.True(dal.HasRecord(dbconn, new List<Search> { byName, byNo }, "EMPLOYEE"));
            byNo.SearchParam = "E2";
            Assert.False(dal.HasRecord(dbconn, new List<Search> { byName, byNo }, "EMPLOYEE"));
        }

        [Fact]
        public void ExportToTableUpdateSetsASingleColumn()
        {
            DbConnect dbconn = StandInDatabase.Open();
            SQLDAL dal = new SQLDAL();
            dal.exporttotable("EMP_NO,EMP_NAME", "'E1'^'ALI'^", "EMPLOYEE", dbconn);

            dal.exporttotableUpdate(new string[] { "E1" }, new string[] { "EMP_NO" }, "[EMP_NAME]", "'BOB'^", "EMPLOYEE", dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT EMP_NAME FROM EMPLOYEE", dbconn.dbTrans, dt);
            Assert.Equal("BOB", dt.Rows[0]["EMP_NAME"]);
        }
    }
}
