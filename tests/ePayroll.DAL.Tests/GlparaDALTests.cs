/*
 * Checks GlparaDAL reads of GLPARA parameter rows by code and key, of header rows, of the combined
 * cost-centre list and of the connection parameter. It also checks an update that writes a
 * parameter value by key.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GlparaDALTests
    {
        [Fact]
        public void ReadsParametersByCodeKeyHeaderAndCostCentresAndUpdatesByKey()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO GLPARA (ID, CODE, [KEY], [DESC], PARAMETER) VALUES (2, 'SAP', 'HEADER3', 'Second', 'P2')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GLPARA (ID, CODE, [KEY], [DESC], PARAMETER) VALUES (1, 'SAP', 'HEADER3', 'First', 'P1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GLPARA (ID, CODE, [KEY], [DESC], PARAMETER) VALUES (3, 'SAP', 'CST_BS', 'Branch ', 'BR1 ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GLPARA (ID, CODE, [KEY], PARAMETER) VALUES (4, 'SAP', 'Server', 'db01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('CC1 ', 'Cost centre', 'CST')");
            GlparaDAL dal = new GlparaDAL();
            GL gl = new GL();
            gl.CODE = "SAP";
            gl.KEY = "CST_BS";

            // For code SAP and key CST_BS, the Branch row comes back with the trailing space of
            // 'Branch ' kept.
            Assert.Equal("Branch ", dal.GLPara_GetByID(gl, dbconn).Rows[0]["DESC"]);
            // Both HEADER3 rows return with 'First', ID 1, leading although it was inserted
            // second.
            DataTable header = dal.GetGLHeader(gl, dbconn);
            Assert.Equal(2, header.Rows.Count);
            Assert.Equal("First", header.Rows[0]["DESC"]);
            Assert.Equal("P1", header.Rows[0]["PARAMETER"]);
            // Cost centres combine the CST_BS row of GLPARA with the CST rows of CODE. Both lists
            // are trimmed, so BR1 and CC1 match exactly and 'Branch ' loses its space.
            DataTable centres = dal.GLPara_GetBy_CST_BS(dbconn);
            Assert.Equal(2, centres.Rows.Count);
            Assert.Equal("Branch", centres.Select("CODE = 'BR1'")[0]["DESC"]);
            Assert.Equal("Cost centre", centres.Select("CODE = 'CC1'")[0]["DESC"]);

            GL server = new GL();
            server.KEY = "Server";
            server.SEQ = "db02";
            // The new value travels in SEQ and is written to PARAMETER of the row whose KEY is
            // Server.
            dal.GLPARA_UpdateByKey(server, dbconn);
            // Only the Server row comes back, now holding db02.
            DataTable connection = dal.GLPara_GetConnection(dbconn);
            Assert.Single(connection.Rows);
            Assert.Equal("db02", connection.Rows[0]["PARAMETER"]);
        }
    }
}
