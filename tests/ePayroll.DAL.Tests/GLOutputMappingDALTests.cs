/*
 * Checks that GLOutputMappingDAL.Load filters on what is set in the mapping object and that Delete
 * removes the row with the given ID.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GLOutputMappingDALTests
    {
        [Fact]
        public void LoadsByTheSetPropertiesAndDeletesById()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO GLOutputMapping (ID) VALUES (1)");
            StandInDatabase.Execute(dbconn, "INSERT INTO GLOutputMapping (ID) VALUES (2)");
            GLOutputMappingDAL dal = new GLOutputMappingDAL();
            GLOutputMapping second = new GLOutputMapping();
            second.ID = 2;

            // An unfilled GLOutputMapping applies no filter, so both seeded rows return. Setting
            // ID 2 narrows the result to one row.
            Assert.Equal(2, dal.Load(new GLOutputMapping(), dbconn).Rows.Count);
            DataTable dt = dal.Load(second, dbconn);
            Assert.Single(dt.Rows);
            Assert.Equal(2, System.Convert.ToInt32(dt.Rows[0]["ID"]));

            Assert.True(dal.Delete(second, dbconn));
            Assert.Empty(dal.Load(second, dbconn).Rows);
            Assert.Single(dal.Load(new GLOutputMapping(), dbconn).Rows);
        }
    }
}
