/*
 * Checks ProrateAllowanceDAL's InsertPA and UpdatePA for one profile's prorate flags. The row is
 * read back by AutoID and counted per profile. A PAYPARA1 row for the profile is seeded before the
 * insert.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ProrateAllowanceDALTests
    {
        [Fact]
        public void InsertPAUpdatePAThenGetDataByIDAndCountForTheProfile()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO PAYPARA1 (PROFILECODE, PROFILEDESC) VALUES ('MY01', 'Malaysia')");
            ProrateAllowanceDAL dal = new ProrateAllowanceDAL();
            Allowance allowance = new Allowance();
            allowance.Profile = new Profile();
            allowance.Profile.Code = "MY01";
            allowance.Prorate = "TRP";
            allowance.NPL = "T";
            allowance.Absent = "F";
            dal.InsertPA(allowance, dbconn);
            // AutoID 1 is the row just inserted. The update turns on Absent and Sic, and the
            // prorate code and NPL flag set before the insert are still read back.
            allowance.AutoID = "1";
            allowance.Absent = "T";
            allowance.Sic = "T";

            dal.UpdatePA(allowance, dbconn);
            DataTable dt = dal.GetDataByID(allowance, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("TRP", dt.Rows[0]["PRORATE_CODE"]);
            Assert.Equal("T", dt.Rows[0]["IS_NPL"]);
            Assert.Equal("T", dt.Rows[0]["IS_ABSENT"]);
            Assert.Equal("T", dt.Rows[0]["IS_SIC"]);
            Assert.Equal("MY01", dt.Rows[0]["PROFILECODE"]);
            // The single allowance row for the profile gives a count of 1.
            Assert.Equal(1, dal.GetRowCountByCode(allowance.Profile, dbconn));
        }
    }
}
