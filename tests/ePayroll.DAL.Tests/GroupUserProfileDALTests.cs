/*
 * Exercises GroupUserProfileDAL, whose rows link a user, profile and group with an active flag,
 * hierarchy and parent. Three links are inserted, and one is moved to another group. Hierarchy and
 * parent are read back, then the rows are removed by each delete method in turn. The count after
 * each step shows exactly which rows a delete touched.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GroupUserProfileDALTests
    {
        private static GroupUserProfile Link(string user, string profile, string group, string active)
        {
            GroupUserProfile link = new GroupUserProfile();
            link.USERID = user;
            link.PROFILE_ID = profile;
            link.GROUP_ID = group;
            link.IS_ACTIVE = active;
            link.Hierarchy = "1";
            link.ParentID = "10";
            return link;
        }

        /// <summary>
        /// Reads the whole table directly, so deletions are counted without going through any DAL
        /// filter.
        /// </summary>
        private static int Count(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM GROUP_USER_PROFILE", false, ref dt);
            return dt.Rows.Count;
        }

        [Fact]
        public void InsertsUpdatesReadsHierarchyAndParentAndDeletes()
        {
            DbConnect dbconn = StandInDatabase.Open();
            GroupUserProfileDAL dal = new GroupUserProfileDAL();
            dal.Insert(Link("U1", "ADM", "PAY", "1"), dbconn);
            dal.Insert(Link("U2", "ADM", "PAY", "0"), dbconn);
            dal.Insert(Link("U3", "USR", "HR", "1"), dbconn);
            GroupUserProfile moved = Link("U1", "ADM", "HR", "1");
            moved.Hierarchy = "2";
            moved.ParentID = "20";
            // The group changes from PAY to HR, yet later lookups find one U1 row, so Update
            // matches on user and profile.
            dal.Update(moved, dbconn);

            Assert.Equal(2, System.Convert.ToInt32(dal.GetHierarchy("U1", dbconn).Rows[0]["HIERARCHY"]));
            Assert.Equal(20, System.Convert.ToInt32(dal.GetParentID("U1", "ADM", dbconn).Rows[0]["PARENT_ID"]));
            // U2's row exists with profile ADM but IS_ACTIVE "0", and the test expects no parent
            // for it.
            Assert.Empty(dal.GetParentID("U2", "ADM", dbconn).Rows);

            // UpdateHieararchy sets both the hierarchy and the profile, which is why U3 is then
            // found under SUP.
            dal.UpdateHieararchy("U3", 5, "SUP", dbconn);
            Assert.Equal(5, System.Convert.ToInt32(dal.GetHierarchy("U3", dbconn).Rows[0]["HIERARCHY"]));
            Assert.Single(dal.GetParentID("U3", "SUP", dbconn).Rows);

            // The group is passed first. This removes U1, the only HR/ADM row.
            dal.DeleteProfileAndGroup("HR", "ADM", dbconn);
            Assert.Empty(dal.GetHierarchy("U1", dbconn).Rows);
            dal.DeleteUser("U3", dbconn);
            // Only U2 remains once U1 and U3 are gone.
            Assert.Equal(1, Count(dbconn));
            dal.Insert(Link("U4", "ADM", "PAY", "1"), dbconn);
            // DeleteUserAndProfile takes only a user ID, and it brings the count back to 1 by
            // removing U4.
            dal.DeleteUserAndProfile("U4", dbconn);
            Assert.Equal(1, Count(dbconn));
            Code profile = new Code();
            profile.CODE = "ADM";
            // Deleting by Code removes U2, the last ADM row.
            dal.Delete(profile, dbconn);
            Assert.Equal(0, Count(dbconn));
        }
    }
}
