/*
 * Exercises ReportCodeMasterDAL against rows it writes itself and rows seeded with raw SQL. The
 * first case inserts one allowance code under two code types and renames its description through
 * Update for one type. It then reads the rows back through two load queries. The second case seeds
 * a category mapping and two report detail rows, runs the repair of old query expert data, and
 * reads REPORTDETAIL in ID order.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ReportCodeMasterDALTests
    {
        private static ReportCodeMaster NewCode(string id, string codeType)
        {
            ReportCodeMaster code = new ReportCodeMaster();
            code.ID = id;
            code.CodeType = codeType;
            code.DataType = "DECIMAL";
            code.Allowance.Code = "TRP";
            code.Allowance.Desc = "Transport";
            code.Allowance.Country.Name = "MALAYSIA";
            return code;
        }

        [Fact]
        public void UpdateRenamesTheCodeOfItsOwnCodeTypeOnly()
        {
            DbConnect dbconn = StandInDatabase.Open();
            ReportCodeMasterDAL dal = new ReportCodeMasterDAL();
            dal.Insert(NewCode("1", "ALW"), dbconn);
            dal.Insert(NewCode("2", "YTD"), dbconn);
            ReportCodeMaster renamed = NewCode("1", "ALW");
            renamed.Allowance.Desc = "Transport allowance";

            dal.Update(renamed, dbconn);
            renamed.IsUsing = "1";
            DataTable dt = dal.LoadbyIsUsing(renamed, dbconn);

            // Both rows come back, but only the first has the new description, so Update matches
            // on CodeType as well as the allowance code, and the YTD row keeps the old text.
            Assert.Equal(2, dt.Rows.Count);
            // Code is expected in the bracketed form [TRP], while PAYCODE holds the bare code.
            Assert.Equal("[TRP]", dt.Rows[0]["Code"]);
            Assert.Equal("TRP", dt.Rows[0]["PAYCODE"]);
            Assert.Equal("AMT_EE", dt.Rows[0]["FIELDTYPE"]);
            Assert.Equal("Transport allowance", dt.Rows[0]["Description"]);
            Assert.Equal("Transport", dt.Rows[1]["Description"]);
            DataTable quick = dal.LoadCodeandDescriptionandHeaderbyIsUsingandCodeTypeandDatatypenotequalDateTime(renamed, dbconn);
            // Only one row comes back, because the ALW code type on renamed leaves out the YTD
            // row.
            Assert.Single(quick.Rows);
            Assert.Equal("TRP", quick.Rows[0]["Header"]);
        }

        [Fact]
        public void FixingOldQueryExpertDataTakesTheCodeTypeOfTheColumnsCategory()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO CATEGORYTABLE (CODE, CODE_COMPLETE1, CODE_COMPLETE2) VALUES ('DEP', 'DEPARTMENT_CODE', 'DEPARTMENT_DESC')");
            StandInDatabase.Execute(dbconn, "INSERT INTO REPORTDETAIL (REPORTID, COLUMNNAME, FIELDVALUE) VALUES (1, 'DEPARTMENT_CODE', 'Department'), (1, 'EMP_NAME', 'Name')");

            new ReportCodeMasterDAL().FixedNewQueryExpertDataFromOldQueryExpert(dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT CODETYPE, COLUMNDESCR FROM REPORTDETAIL ORDER BY ID", null, dt);
            // A column whose name matches CODE_COMPLETE1 in CATEGORYTABLE takes that category's
            // CODE, and its old FIELDVALUE moves to COLUMNDESCR. EMP_NAME has no category row and
            // keeps its own name as CODETYPE.
            Assert.Equal("DEP", dt.Rows[0]["CODETYPE"]);
            Assert.Equal("Department", dt.Rows[0]["COLUMNDESCR"]);
            Assert.Equal("EMP_NAME", dt.Rows[1]["CODETYPE"]);
        }
    }
}
