/*
 * Runs a sunset allowance setup through its whole life in SunsetPackageDAL: insert, duplicate
 * count, update by id, a listing that joins descriptions, load by id, and delete. ALLOWNCE is
 * seeded for 2024 so the description join has a row to match.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class SunsetPackageDALTests
    {
        [Fact]
        public void InsertUpdateAndLoadWithDescThenDelete()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], [DESC]) VALUES ('TRAN', 2024, 'Transport')");
            Sunset sunset = new Sunset();
            sunset.ALLOW_CODE = "TRAN";
            sunset.EMPLOYMENT_TYPE = "P";
            sunset.SCHEME = "L";
            sunset.TIER = "1";
            sunset.AMOUNT = "150";
            SunsetPackageDAL dal = new SunsetPackageDAL();
            dal.Insert(sunset, dbconn);
            // ChekDuplicate returns how many setups share the allowance, type, scheme and tier,
            // here the single one just inserted.
            Assert.Equal(1, dal.ChekDuplicate(sunset, dbconn));
            // Insert does not give back the new id, so the test sets AUTOID to 1, the first id in
            // an empty table, for UpdateByID to find the row.
            sunset.AUTOID = "1";
            sunset.SCHEME = "F";
            sunset.AMOUNT = "175.50";

            dal.UpdateByID(sunset, dbconn);

            DataRow row = dal.LoadWithDesc("2024", dbconn).Rows[0];
            Assert.Equal("TRAN", row["ALLOW_CODE"]);
            Assert.Equal("P", row["EMPLOYMENT_TYPE"]);
            Assert.Equal("F", row["SCHEME"]);
            Assert.Equal("1", row["TIER"]);
            Assert.Equal(175.50m, System.Convert.ToDecimal(row["AMOUNT"]));
            // Scheme "F" is expected to read back as "Foreigner", and ALLOW_DESC is built as
            // description followed by the code in brackets, giving "Transport [TRAN]".
            Assert.Equal("Foreigner", row["SCHEME_DESC"]);
            Assert.Equal("Transport [TRAN]", row["ALLOW_DESC"]);
            Assert.Single(dal.LoadByID(1, dbconn).Rows);
            dal.DeleteByAutoID(1, dbconn);
            Assert.Empty(dal.Load(dbconn).Rows);
        }
    }
}
