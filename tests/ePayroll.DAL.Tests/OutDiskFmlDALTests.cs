/*
 * Checks that LoadProcessTypeandValueSrcbyCode fills ProcessType and ValueSrc of the passed
 * OutDisk from the OUTDSK_FML row whose FORMULA_CODE equals its Code. For a code with no row, the
 * method returns false.
 */
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class OutDiskFmlDALTests
    {
        [Fact]
        public void LoadProcessTypeandValueSrcbyCodeFillsTheOutDiskOrSaysNone()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_FML (FORMULA_CODE, PROCESSTYPE, VALUE_SRC) VALUES ('F1', 'D', 'NETT_WAGE')");
            OutDisk outDisk = new OutDisk();
            outDisk.Code = "F1";

            // The object is passed by ref, and its fields are read afterwards.
            Assert.True(new OutDiskFmlDAL().LoadProcessTypeandValueSrcbyCode(ref outDisk, dbconn));

            Assert.Equal("D", outDisk.ProcessType);
            Assert.Equal("NETT_WAGE", outDisk.ValueSrc);
            outDisk.Code = "F2";
            Assert.False(new OutDiskFmlDAL().LoadProcessTypeandValueSrcbyCode(ref outDisk, dbconn));
        }
    }
}
