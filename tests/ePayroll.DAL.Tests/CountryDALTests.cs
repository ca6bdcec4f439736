using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CountryDALTests
    {
        [Fact]
        public void LoadCodeandNameTrimsCodesAndNames()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO COUNTRIES (CountryCode, Country) VALUES ('MY  ', 'MALAYSIA  ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO COUNTRIES (CountryCode, Country) VALUES ('SG', 'SINGAPORE')");

            DataTable dt = new CountryDAL().LoadCodeandName(dbconn);

            Assert.Equal(2, dt.Rows.Count);
            DataRow[] malaysia = dt.Select("CountryCode = 'MY'");
            Assert.Single(malaysia);
            Assert.Equal("MALAYSIA", malaysia[0]["Country"]);
        }
    }
}
