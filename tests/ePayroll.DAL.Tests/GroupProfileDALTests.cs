/*
 * Exercises GroupProfileDAL over group masters and their links to a profile. Code, user, access
 * and group-user rows are seeded with raw SQL, and three masters are created through the DAL. The
 * test then reads profiles, the linked and unlinked groups, and one user's data. It finishes with
 * three ways of removing links. The profile is passed as "ADM " with a trailing blank while the
 * seeded rows hold 'ADM', so every assertion depends on the lookups matching the two.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GroupProfileDALTests
    {
        private static GroupProfileMaster Master(string code, string desc)
        {
            GroupProfileMaster master = new GroupProfileMaster();
            master.Code = code;
            master.Description = desc;
            return master;
        }

        [Fact]
        public void GroupsOfAProfileAndTheRestAreReadAfterTheyAreSaved()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('ADM', 'Administrator', 'UPF')");
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_PROFILE (USERID, USER_NAME) VALUES ('U1', 'Ann')");
            StandInDatabase.Execute(dbconn, "INSERT INTO USER_ACCESS_PROFILE (USERID, PROFILE_ID, WAGE_QUERY) VALUES ('U1', 'ADM', 'Q')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GROUP_USER_PROFILE (USERID, PROFILE_ID, GROUP_ID) VALUES ('U1', 'ADM', 'PAY')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GROUP_USER_PROFILE (USERID, PROFILE_ID, GROUP_ID) VALUES ('U1', 'OTHER', 'HR')");
            GroupProfileDAL dal = new GroupProfileDAL();
            dal.InsertGroupMaster(Master("PAY", "Payroll"), dbconn);
            dal.InsertGroupMaster(Master("HR", "Human"), dbconn);
            dal.InsertGroupMaster(Master("RPT", "Reports"), dbconn);
            // UpdateGroupMaster finds the master by code and replaces its description, which is
            // why HasDesc finds the new text and no longer the old one.
            dal.UpdateGroupMaster(Master("HR", "Human resources"), dbconn);
            dal.InsertGroupProfile("PAY", "ADM ", dbconn);
            dal.InsertGroupProfile("HR", "ADM ", dbconn);

            // HasCode and HasDesc return match counts rather than booleans.
            Assert.Equal(1, dal.HasCode("PAY", dbconn));
            Assert.Equal(1, dal.HasDesc("Human resources", dbconn));
            Assert.Equal(0, dal.HasDesc("Human", dbconn));

            DataTable profiles = dal.LoadProfileIDandProfileName(dbconn);
            Assert.Single(profiles.Rows);
            Assert.Equal("ADM", profiles.Rows[0]["PROFILE_ID"]);
            // PROFILENAME carries the description of the CODE row.
            Assert.Equal("Administrator", profiles.Rows[0]["PROFILENAME"]);

            // HR comes first although PAY was linked first. Its ID of 2 fits HR being both the
            // second master and the second link inserted.
            DataTable groups = dal.LoadGroupByProfileID("ADM ", dbconn);
            Assert.Equal(2, groups.Rows.Count);
            Assert.Equal("HR", groups.Rows[0]["CODE"]);
            Assert.Equal("Human resources", groups.Rows[0]["CODE_DESC"]);
            Assert.Equal(2, System.Convert.ToInt32(groups.Rows[0]["ID"]));
            Assert.Equal("PAY", dal.LoadRole("ADM ", dbconn).Rows[1]["CODE"]);
            // LoadRoleMaster returns the masters not linked to the profile, so only RPT is left
            // out of PAY, HR and RPT.
            DataTable others = dal.LoadRoleMaster("ADM ", dbconn);
            Assert.Single(others.Rows);
            Assert.Equal("Reports", others.Rows[0]["CODE_DESC"]);

            // U1 has two group rows, but only the one under its access profile ADM comes back,
            // which gives PAY and not HR.
            DataTable user = dal.GetUserData("U1", dbconn);
            Assert.Single(user.Rows);
            Assert.Equal("Ann", user.Rows[0]["USER_NAME"]);
            Assert.Equal("Q", user.Rows[0]["WAGE_QUERY"]);
            Assert.Equal("PAY", user.Rows[0]["GROUP_ID"]);

            // DeleteByGroupID takes the profile first and removes just that one link, so PAY
            // remains.
            dal.DeleteByGroupID("ADM ", "HR", dbconn);
            Assert.Single(dal.LoadRole("ADM ", dbconn).Rows);
            Code profile = new Code();
            profile.CODE = "ADM ";
            // Deleting by a Code object removes every link of that profile.
            dal.Delete(profile, dbconn);
            Assert.Empty(dal.LoadRole("ADM ", dbconn).Rows);
            // PAY is linked again so that DeleteGroupProfileByProfile has a row to clear.
            dal.InsertGroupProfile("PAY", "ADM ", dbconn);
            dal.DeleteGroupProfileByProfile("ADM ", dbconn);
            Assert.Empty(dal.LoadRole("ADM ", dbconn).Rows);
        }
    }
}
