/*
 * Walks GLCodeDAL through the life of GL codes on one connection. It covers saving two codes,
 * duplicate and usage checks, and an update that recodes 2000 to 2500. It also covers loads
 * filtered by kind and a WHERE clause, a sorted report, and deletion. Later steps depend on
 * earlier ones: the report expects the 2500 row, and the usage check relies on a GLHEADER_NEW row
 * inserted mid-test. NewGL fills every field, so each step only sets code, description and kind.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GLCodeDALTests
    {
        private static GL NewGL(string code, string desc, string kind)
        {
            GL gl = new GL();
            gl.GLCODE = code;
            gl.GLDESC = desc;
            gl.GLTYPE = "D";
            gl.SEQ = "0";
            gl.CONTROL = "N";
            gl.CHANGEDATE = "2024-01-31";
            gl.CODE = kind;
            gl.TAXCODE = "TX";
            gl.POSTINGKEY = "40";
            return gl;
        }

        [Fact]
        public void SavesChecksUpdatesLoadsAndDeletesGLCodes()
        {
            DbConnect dbconn = StandInDatabase.Open();
            GLCodeDAL dal = new GLCodeDAL();
            User user = new User();
            user.UserID = "ADMIN";
            Assert.True(dal.Save_GL_CODE(user, NewGL("1000", "Salary", "BS"), dbconn));
            Assert.True(dal.Save_GL_CODE(user, NewGL("2000", "Bonus", ""), dbconn));

            // Check_GL_CODE answers with text: the duplicate message for an existing code, and an
            // empty string when the code is free.
            Assert.Equal("Duplicate.  Check it again.", dal.Check_GL_CODE(NewGL("1000", null, null), dbconn));
            Assert.Equal(string.Empty, dal.Check_GL_CODE(NewGL("3000", null, null), dbconn));
            StandInDatabase.Execute(dbconn, "INSERT INTO GLHEADER_NEW (DR_ACCOUNT, CR_ACCOUNT) VALUES ('9999', '2000')");
            ReportUtility used = new ReportUtility();
            used.Condition = "2000";
            // Appearing as CR_ACCOUNT of a header row is enough for 2000 to count as used. Code
            // 1000 appears in neither account column.
            Assert.Equal("GLCODE = 2000 is already used.", dal.Check_GL_CODE_Relation(used, dbconn));
            ReportUtility unused = new ReportUtility();
            unused.Condition = "1000";
            Assert.Equal(string.Empty, dal.Check_GL_CODE_Relation(unused, dbconn));

            GL changed = NewGL("2500", "Bonus 2", "");
            changed.SEQ = "5";
            // used carries Condition "2000", so 2000 is the row replaced. changed brings code
            // 2500, a new description and SEQ 5, and the report later shows ADMIN as the changing
            // user.
            Assert.True(dal.UPDATE_GL_CODE(user, changed, used, dbconn));

            ReportUtility bs = new ReportUtility();
            bs.GLID = "BS";
            bs.SearchBy = " WHERE GLCODE = '1000'";
            // SearchBy is raw SQL text with its own leading WHERE. GLID "BS" selects the kind that
            // 1000 was saved with.
            DataRow salary = dal.Load_GL_CODE(bs, dbconn).Rows[0];
            Assert.Equal("Salary", salary["DESC"]);
            // SEQ "0" was saved but reads back as DBNull, and the 2024-01-31 date comes back as
            // dd/MM/yyyy text.
            Assert.Equal(System.DBNull.Value, salary["SEQ"]);
            Assert.Equal("31/01/2024", salary["CREATEDDATE"]);
            Assert.Equal("TX", salary["TAX_CODE"]);
            Assert.Equal("40", salary["POSTING_KEY"]);

            ReportUtility all = new ReportUtility();
            all.OrderBy = " ORDER BY GLCODE";
            DataTable report = dal.Load_GL_CODE_Report(all, dbconn);
            // OrderBy is also raw SQL text; ordering by GLCODE puts 1000 before 2500.
            Assert.Equal(2, report.Rows.Count);
            Assert.Equal("2500", report.Rows[1]["GLCODE"]);
            Assert.Equal("Bonus 2", report.Rows[1]["DESC"]);
            Assert.Equal(5, System.Convert.ToInt32(report.Rows[1]["SEQ"]));
            Assert.Equal("ADMIN", report.Rows[1]["CHANGESUSERID"]);
            Assert.Equal("31/01/2024", report.Rows[1]["CHANGESDATE"]);

            ReportUtility gone = new ReportUtility();
            gone.Condition = "1000";
            // Load_GL_CODE_ByID accepts either a ReportUtility or a GL. After 1000 is deleted only
            // 2500 remains, which GetAllCode confirms with one row.
            Assert.True(dal.DELETE_GL_CODE(gone, dbconn));
            Assert.Empty(dal.Load_GL_CODE_ByID(gone, dbconn).Rows);
            Assert.Equal("Bonus 2", dal.Load_GL_CODE_ByID(changed, dbconn).Rows[0]["DESC"]);
            Assert.Single(dal.GetAllCode(dbconn).Rows);
        }
    }
}
