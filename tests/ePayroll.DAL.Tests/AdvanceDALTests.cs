/*
 * Checks that AdvanceDAL.AllowanceCodeCount counts only the Advance rows whose ALLW_DED_CODE
 * equals the allowance's Code: of the three seeded rows, two are ADV and one is OT, so 2 is
 * expected.
 */
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class AdvanceDALTests
    {
        [Fact]
        public void AllowanceCodeCountCountsTheAdvancesOfThatCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO Advance (ALLW_DED_CODE) VALUES ('ADV')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Advance (ALLW_DED_CODE) VALUES ('ADV')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Advance (ALLW_DED_CODE) VALUES ('OT')");
            Allowance allowance = new Allowance();
            allowance.Code = "ADV";

            Assert.Equal(2, new AdvanceDAL().AllowanceCodeCount(allowance, dbconn));
        }
    }
}
