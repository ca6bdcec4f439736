/*
 * Checks that LoadbyCodeandType returns the OUTDSK_D rows of a code whose FIELDTYPE starts with
 * the process type, sorted by FIELDTYPE. It also checks that the method returns false when no row
 * matches.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class OutDiskDetailDALTests
    {
        [Fact]
        public void LoadbyCodeandTypeTakesTheFieldsOfTheTypesFirstLetterInOrder()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // H2 is inserted before H1 to show that the result is sorted. D1 and the OTH row must
            // be left out.
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_D (CODE, FIELDTYPE) VALUES ('BNK', 'H2'), ('BNK', 'H1'), ('BNK', 'D1'), ('OTH', 'H1')");
            OutDisk outDisk = new OutDisk();
            outDisk.Code = "BNK";
            outDisk.ProcessType = "H";

            Assert.True(new OutDiskDetailDAL().LoadbyCodeandType(outDisk, out DataTable dt, dbconn));

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("H1", dt.Rows[0]["FIELDTYPE"]);
            Assert.Equal("H2", dt.Rows[1]["FIELDTYPE"]);
            outDisk.ProcessType = "T";
            // No BNK field type starts with T, so the method returns false.
            Assert.False(new OutDiskDetailDAL().LoadbyCodeandType(outDisk, out dt, dbconn));
        }
    }
}
