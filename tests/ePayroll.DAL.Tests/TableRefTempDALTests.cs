/*
 * Checks that overtime rows staged in TABLE_REF_TEMP reach TABLE_REF after TableRefTempDAL's steps
 * run in this order: PrepareOT, SetAllOTtoC, SetNullRatetoOne, CopytoTableRef and Clear. PrepareOT
 * gets user, cycle, period, document name and the field prefix "IMP_" from the TableRef. The rows
 * come out with that prefix removed and the staging table is left empty.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class TableRefTempDALTests
    {
        [Fact]
        public void PreparedOvertimeRowsAreCopiedToTableRef()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // This row has a NULL rate and rate type 'F', which the steps are expected to turn
            // into rate 1 and rate type 'AT'.
            StandInDatabase.Execute(dbconn, "INSERT INTO TABLE_REF_TEMP (EMP_NO, FIELD, VALUE_EE, RATE, RATETYPE) VALUES ('E1', 'IMP_OT1.5', 10, NULL, 'F')");
            // A non-overtime row with rate 2 and type 'DR', which the asserts show is copied with
            // its rate and type unchanged.
            StandInDatabase.Execute(dbconn, "INSERT INTO TABLE_REF_TEMP (EMP_NO, FIELD, VALUE_EE, RATE, RATETYPE) VALUES ('E1', 'IMP_BASIC', 3000, 2, 'DR')");
            TableRef tableref = new TableRef();
            tableref.UserID = "ADMIN";
            tableref.Cycle = "1";
            tableref.Period.Value = "202406";
            tableref.DocName = "OT.xls";
            tableref.Field = "IMP_";
            TableRefTempDAL dal = new TableRefTempDAL();

            dal.PrepareOT(tableref, dbconn);
            dal.SetAllOTtoC(dbconn);
            dal.SetNullRatetoOne(dbconn);
            dal.CopytoTableRef(dbconn);
            dal.Clear(dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM TABLE_REF ORDER BY FIELD", dbconn.dbTrans, dt);
            Assert.Equal(2, dt.Rows.Count);
            // Ordered by FIELD, "BASIC" sorts before "OT1.5C"; "IMP_BASIC" only loses its prefix,
            // while "IMP_OT1.5" also gains a trailing C.
            Assert.Equal("BASIC", dt.Rows[0]["FIELD"]);
            Assert.Equal("DR", dt.Rows[0]["RATETYPE"]);
            Assert.Equal(2m, System.Convert.ToDecimal(dt.Rows[0]["RATE"]));
            Assert.Equal("OT1.5C", dt.Rows[1]["FIELD"]);
            Assert.Equal("AT", dt.Rows[1]["RATETYPE"]);
            Assert.Equal(1m, System.Convert.ToDecimal(dt.Rows[1]["RATE"]));
            Assert.Equal(10m, System.Convert.ToDecimal(dt.Rows[1]["VALUE_EE"]));
            Assert.Equal("ADMIN", dt.Rows[1]["USERID"]);
            // TABLE_NAME is "P_HTRX" although the TableRef never sets it, so the steps supply that
            // table name themselves.
            Assert.Equal("P_HTRX", dt.Rows[1]["TABLE_NAME"]);
            Assert.Equal("202406", dt.Rows[1]["Period"]);
            Assert.Equal(1, System.Convert.ToInt32(dt.Rows[1]["Cycle"]));
            Assert.Equal("OT.xls", dt.Rows[1]["DOCNAME"]);
            DataTable left = new DataTable();
            dbconn.FillTable("SELECT * FROM TABLE_REF_TEMP", dbconn.dbTrans, left);
            // Clear is expected to empty TABLE_REF_TEMP once the copy is done.
            Assert.Empty(left.Rows);
        }
    }
}
