using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class IBGFileTransferDALTests
    {
        [Fact]
        public void ReadsTheIbgFormatsByDescriptionAndTheFieldsOfOneCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_IBG_H (CODE, [DESC]) VALUES ('MBB', 'Maybank')");
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_IBG_H (CODE, [DESC]) VALUES ('CIMB', 'CIMB Bank')");
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_IBG_D (CODE, FIELDTYPE) VALUES ('MBB', 'H')");
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_IBG_D (CODE, FIELDTYPE) VALUES ('MBB', 'D')");
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_IBG_D (CODE, FIELDTYPE) VALUES ('CIMB', 'H')");
            IBGFileTransferDAL dal = new IBGFileTransferDAL();

            DataTable formats = dal.Get_OUTDSK_IBG_H(dbconn, null);
            Assert.Equal(2, formats.Rows.Count);
            Assert.Equal("CIMB", formats.Rows[0]["CODE"]);
            Assert.Equal("Maybank", formats.Rows[1]["DESC"]);

            Dictionary<string, object> param = new Dictionary<string, object> { { dbconn.ParamSyntax + "CODE", "MBB" } };
            DataTable fields = dal.OUTDSK_IBG_D_Get_By_CODE(dbconn, param);
            Assert.Equal(2, fields.Rows.Count);
            Assert.Equal("MBB", fields.Rows[0]["CODE"]);
            Assert.Equal(string.Empty, dbconn.ErrMsg);
        }
    }
}
