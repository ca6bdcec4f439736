/*
 * Checks that OutgldDAL.GetGLHeader returns the header field rows of one code from OUTGL_D, each
 * with its formula code, value, description and cell.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class OutgldDALTests
    {
        [Fact]
        public void GetGLHeaderTakesTheHeaderFieldsOfTheCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // GL1 has a header field H1 and a detail field D1, and GL2 has its own H1. Only GL1's
            // H1 is expected.
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTGL_D (CODE, FIELDTYPE, FORMULA_CODE, VALUE, [DESC], CELL) VALUES "
                + "('GL1', 'H1', 'F1', 'Journal', 'Title', 'A1'), ('GL1', 'D1', 'F2', 'x', 'Detail', 'A2'), ('GL2', 'H1', 'F3', 'y', 'Other', 'A1')");
            GL gl = new GL();
            gl.CODE = "GL1";

            DataTable dt = new OutgldDAL().GetGLHeader(gl, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("H1", dt.Rows[0]["FIELDTYPE"]);
            Assert.Equal("F1", dt.Rows[0]["FORMULA_CODE"]);
            Assert.Equal("Journal", dt.Rows[0]["VALUE"]);
            Assert.Equal("Title", dt.Rows[0]["DESC"]);
            Assert.Equal("A1", dt.Rows[0]["CELL"]);
        }
    }
}
