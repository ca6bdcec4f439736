/*
 * Exercises CompanyCodeMappingDAL against a database from StandInDatabase.Open. Three mappings are
 * inserted, one is updated and one is deleted by numeric ID. Open then filters by a partial
 * condition, and the check and delete by code are run on another row.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CompanyCodeMappingDALTests
    {
        [Fact]
        public void InsertUpdateDeleteThenOpenByPartialCondition()
        {
            DbConnect dbconn = StandInDatabase.Open();
            CompanyCodeMappingDAL dal = new CompanyCodeMappingDAL();
            // The padded code can't show on its own that Insert trims, because ID 1 is later
            // overwritten by an update that carries an unpadded code.
            Assert.True(dal.Insert(dbconn, new CompanyCodeMapping(" LRX ", "1000", "KL")));
            Assert.True(dal.Insert(dbconn, new CompanyCodeMapping("ABC", "2000", "PG")));
            Assert.True(dal.Insert(dbconn, new CompanyCodeMapping("XYZ", "1000", "JB")));
            CompanyCodeMapping changed = new CompanyCodeMapping("LRX", "1000", "SA");
            // ID 1 is the first insert only if the table starts empty.
            changed.ID = "1";
            Assert.True(dal.Update(dbconn, changed));
            // The int overload deletes by ID. Row 3 shares SAP company code 1000 with row 1, so
            // removing it leaves one match for the filter below.
            Assert.True(dal.Delete(dbconn, 3));

            // The assertion expects empty fields to add no condition, so only the SAP company code
            // narrows the rows.
            DataTable dt = dal.Open(dbconn, new CompanyCodeMapping("", "1000", ""));

            Assert.Single(dt.Rows);
            Assert.Equal("LRX", dt.Rows[0]["CODE"]);
            Assert.Equal("1000", dt.Rows[0]["SAP_COMPANY_CODE"]);
            Assert.Equal("SA", dt.Rows[0]["SAP_OFFICE_CODE"]);
            Assert.True(dal.IsTsCompanyCodeExist(dbconn, "ABC"));
            // The string overload deletes by the mapping's code, not by its ID.
            Assert.True(dal.Delete(dbconn, "ABC"));
            Assert.False(dal.IsTsCompanyCodeExist(dbconn, "ABC"));
        }
    }
}
