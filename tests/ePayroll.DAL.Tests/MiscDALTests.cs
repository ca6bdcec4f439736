/*
 * Checks two static helpers of MiscDAL: Decrypt, given the same password, reverses Encrypt in
 * place for the named columns of a DataTable, and RemoveAllKeyValue strips characters from a
 * string.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class MiscDALTests
    {
        [Fact]
        public void EncryptedColumnsOfATableDecryptBackAndOthersStay()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("EMP_NO");
            dt.Columns.Add("SALARY");
            dt.Rows.Add("E1", MiscDAL.Encrypt("1234.50", "pw"));

            MiscDAL.Decrypt(dt, new List<string> { "SALARY" }, "pw");

            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            Assert.Equal("1234.50", dt.Rows[0]["SALARY"]);
            Assert.NotEqual("1234.50", MiscDAL.Encrypt("1234.50", "pw"));
            // Commas, spaces, semicolons and apostrophes are removed, so "a, ;'b" becomes ab.
            Assert.Equal("ab", MiscDAL.RemoveAllKeyValue("a, ;'b"));
        }
    }
}
