/*
 * Checks GLMiniDAL on GL posting lines for employees. It covers insert, existence by pay element,
 * opening by filter object or by employee and period, update by ID, and delete by employee.
 * NewLine fills every posting field. Opened rows also carry the DESCRIPTION of the GLHEADER_NEW
 * row with the same allowance code, which is why that row is seeded first.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GLMiniDALTests
    {
        private static GLMini NewLine(string emp, string allow)
        {
            GLMini line = new GLMini();
            line.EmpNo = emp;
            line.Period = "202401";
            line.AllowCode = allow;
            line.PostingKey = "40";
            line.AccountCode = "5000";
            line.DebitAmount = "100.50";
            line.CreditAmount = "0";
            line.TaxCode = "TX";
            line.Assignment = "A1";
            line.Text = "Salary Jan";
            line.CostCentre = "CC01";
            line.BusinessArea = "BA";
            line.FunctionalArea = "FA";
            return line;
        }

        [Fact]
        public void InsertOpensWithHeaderDescriptionUpdatesAndDeletes()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO GLHEADER_NEW (ALLOW_CODE, CATEGORY, DESCRIPTION) VALUES ('BASIC', 'A', 'Basic pay')");
            GLMiniDAL dal = new GLMiniDAL();
            Assert.True(dal.Insert(dbconn, NewLine("E1", "BASIC")));
            Assert.True(dal.Insert(dbconn, NewLine("E2", "BASIC")));

            // Existence depends on the allowance code: E1 has a BASIC line but no OT line.
            Assert.True(dal.IsPayElementExists(dbconn, NewLine("E1", "BASIC")));
            Assert.False(dal.IsPayElementExists(dbconn, NewLine("E1", "OT")));

            // only EmpNo set: the unset strings are empty, so no filter on them
            GLMini filter = new GLMini();
            filter.EmpNo = "E2";
            DataRow row = dal.Open(dbconn, filter).Rows[0];
            // E2's line was inserted second, so it has ID 2. The properties map to columns such as
            // POST_KEY, ACC_CODE and AMT_DR, and the text "100.50" reads back as the decimal
            // 100.50.
            Assert.Equal(2, System.Convert.ToInt32(row["ID"]));
            Assert.Equal("Basic pay", row["DESCRIPTION"]);
            Assert.Equal("40", row["POST_KEY"]);
            Assert.Equal("5000", row["ACC_CODE"]);
            Assert.Equal(100.50m, System.Convert.ToDecimal(row["AMT_DR"]));
            Assert.Equal("CC01", row["COST_CENTRE"]);
            Assert.Equal("Salary Jan", row["TEXT"]);
            Assert.Equal("FA", row["FUNCTIONAL_AREA"]);

            GLMini changed = NewLine("E2", "BASIC");
            // Update needs the ID. Apart from the account code 6000, the line matches the
            // original.
            changed.ID = 2;
            changed.AccountCode = "6000";
            Assert.True(dal.Update(dbconn, changed));
            Assert.Equal("6000", dal.Open(dbconn, "E2", "202401").Rows[0]["ACC_CODE"]);

            // Only EmpNo is set, so the delete removes E1's line and leaves E2's.
            GLMini gone = new GLMini();
            gone.EmpNo = "E1";
            Assert.True(dal.Delete(dbconn, gone));
            Assert.Empty(dal.Open(dbconn, "E1", "202401").Rows);
            Assert.Single(dal.Open(dbconn, "E2", "202401").Rows);
        }
    }
}
