/*
 * Seeds two group masters with SQL and checks GroupProfileMasterDAL. It lists both, finds one by
 * GROUP_ID with its description and generated ID, and DeleteByGroupID removes only the named
 * group.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GroupProfileMasterDALTests
    {
        [Fact]
        public void LoadsAllAndByCodeAndDeletesByCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO GROUP_PROFILE_MASTER (GROUP_ID, DESCRIPTION) VALUES ('PAY', 'Payroll')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GROUP_PROFILE_MASTER (GROUP_ID, DESCRIPTION) VALUES ('HR', 'Human resources')");
            GroupProfileMasterDAL dal = new GroupProfileMasterDAL();

            Assert.Equal(2, dal.Load(dbconn).Rows.Count);
            DataTable hr = dal.LoadByGroupCode("HR", dbconn);
            Assert.Single(hr.Rows);
            Assert.Equal("Human resources", hr.Rows[0]["DESCRIPTION"]);
            // The insert gave no ID, so 2 relies on HR being the second row added to an empty
            // table.
            Assert.Equal(2, System.Convert.ToInt32(hr.Rows[0]["ID"]));

            dal.DeleteByGroupID("PAY", dbconn);
            Assert.Empty(dal.LoadByGroupCode("PAY", dbconn).Rows);
            Assert.Single(dal.Load(dbconn).Rows);
        }
    }
}
