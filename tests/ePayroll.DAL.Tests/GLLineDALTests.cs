/*
 * Exercises GLLineDAL on GL line descriptions. Insert and generate both add lines, but generate
 * adds nothing when the description is already present. Update, usage counting against
 * GLHEADER_NEW, and delete are then checked.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GLLineDALTests
    {
        [Fact]
        public void InsertsGeneratesUpdatesChecksUseAndDeletesLines()
        {
            DbConnect dbconn = StandInDatabase.Open();
            GLLineDAL dal = new GLLineDAL();
            Assert.True(dal.GLLineInsert("Salary", dbconn));
            Assert.True(dal.GLLineInsert("Bonus", dbconn));
            dal.GLLineGenerate("Bonus", dbconn);
            // A description with an apostrophe is stored intact and gets ID 3, because the earlier
            // Bonus generate added nothing.
            dal.GLLineGenerate("Staff's OT", dbconn);

            DataTable lines = dal.Load_GLLine(dbconn);
            Assert.Equal(3, lines.Rows.Count);
            Assert.Equal("Staff's OT", lines.Select("ID = 3")[0]["DESC"]);
            Assert.Equal(1, dal.CheckGLLineRecord("Bonus", dbconn));

            Assert.True(dal.GLLineUpdate("2", "Bonus'24", dbconn));
            Assert.Equal("Bonus'24", dal.Load_DescByID("2", dbconn));

            StandInDatabase.Execute(dbconn, "INSERT INTO GLHEADER_NEW (DRLineID, CRLineID) VALUES ('1', '1')");
            // ID 1 is referenced by both DRLineID and CRLineID of one header, so it counts 2. ID 2
            // is not referenced and counts 0.
            Assert.Equal(2, dal.GLLineISUsing("1", dbconn));
            Assert.Equal(0, dal.GLLineISUsing("2", dbconn));

            Assert.True(dal.GLLineDelete("1", dbconn));
            Assert.Equal(2, dal.Load_GLLine(dbconn).Rows.Count);
            // A deleted ID yields an empty string rather than null.
            Assert.Equal(string.Empty, dal.Load_DescByID("1", dbconn));
        }
    }
}
