/*
 * Checks TableRefDAL on imported value rows: three rows from one document are summarised per
 * document, then removed first by employee and then by period, cycle and document. The NewRow
 * helper gives every row the same user, period, cycle and document name, so the summary has one
 * group.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class TableRefDALTests
    {
        /// <summary>
        /// Fills every field the insert writes; only the employee number and field name vary
        /// between calls.
        /// </summary>
        private static TableRef NewRow(string empNo, string field)
        {
            TableRef row = new TableRef();
            row.UserID = "ADMIN";
            row.Field = field;
            row.ValueEE = "100.50";
            row.Frequency = "1";
            row.Employee.No = empNo;
            row.Period.Value = "202406";
            row.Cycle = "1";
            row.TableName = "P_HTRX";
            row.Rate = "1";
            row.CurrCode = "MYR";
            row.RateType = "F";
            row.TempType = "A";
            row.DocName = "OT.xls";
            return row;
        }

        [Fact]
        public void InsertedRowsAreCountedPerDocumentAndDeletedPerEmployee()
        {
            DbConnect dbconn = StandInDatabase.Open();
            TableRefDAL dal = new TableRefDAL();
            dal.InsertTableRefLORREVEX(NewRow("E1", "OT1"), dbconn);
            dal.InsertTableRefLORREVEX(NewRow("E1", "OT2"), dbconn);
            dal.InsertTableRefLORREVEX(NewRow("E2", "OT1"), dbconn);

            DataTable dt = dal.GetDocumentNameAndPeriodAndCycle("ADMIN", dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("OT.xls", dt.Rows[0]["DOCNAME"]);
            Assert.Equal("202406", dt.Rows[0]["PERIOD"]);
            // Three rows for two employees, E1 twice and E2 once, give ROW_COUNT 3 and EMP_COUNT
            // 2.
            Assert.Equal(3, System.Convert.ToInt32(dt.Rows[0]["ROW_COUNT"]));
            Assert.Equal(2, System.Convert.ToInt32(dt.Rows[0]["EMP_COUNT"]));
            // With field null, both of E1's rows (OT1 and OT2) are removed, leaving E2's single
            // row.
            dal.DeleteTableRefLORREVEX(NewRow("E1", null), dbconn);
            Assert.Equal(1, dal.RowCount(dbconn));
            // Employee and field are both null here, so the delete relies only on period, cycle
            // and document name, and the last row goes.
            dal.DeleteTableRefByPeriodAndCycleAndDocNameLORREVEX(NewRow(null, null), dbconn);
            Assert.Equal(0, dal.RowCount(dbconn));
        }
    }
}
