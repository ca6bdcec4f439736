/*
 * Checks that PatchDAL.Update and LoadVersionByToken act only on Patch rows whose Enabled flag is
 * set. The disabled token keeps its old version and reads back as an empty string. Its
 * lastupdatedate stays null, which the test reads directly with FillTable on the connection's
 * current transaction.
 */
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PatchDALTests
    {
        [Fact]
        public void UpdateSetsTheVersionOfTheEnabledTokenOnly()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO Patch (CompanyToken, CurrentVersion, Enabled) VALUES ('T1', '1.0', 1), ('T2', '1.0', 0)");
            PatchDAL dal = new PatchDAL();

            dal.Update(new Patch { License = "T1", CurrentVersion = "1.1" }, dbconn);
            dal.Update(new Patch { License = "T2", CurrentVersion = "1.1" }, dbconn);

            Assert.Equal("1.1", dal.LoadVersionByToken(new Patch { License = "T1" }, dbconn));
            // An empty string rather than the stored version shows that the read also filters on
            // Enabled, not just the update.
            Assert.Equal("", dal.LoadVersionByToken(new Patch { License = "T2" }, dbconn));
            System.Data.DataTable dt = new System.Data.DataTable();
            dbconn.FillTable("SELECT CurrentVersion, lastupdatedate FROM Patch WHERE CompanyToken = 'T2'", dbconn.dbTrans, dt);
            Assert.Equal("1.0", dt.Rows[0]["CurrentVersion"]);
            Assert.Equal(System.DBNull.Value, dt.Rows[0]["lastupdatedate"]);
        }
    }
}
