/*
 * Checks GroupProfileDetailDAL, which stores per-group access rights for a profile. Three detail
 * rows are inserted across two profiles and two groups. They are then read by group and profile,
 * by group alone, and through a user's profile. The T/F flags come back from the user query as
 * Yes/No text. Detail fixes order, parent and node, so ALLOW_ADD is the flag that tells rows
 * apart.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GroupProfileDetailDALTests
    {
        private static GroupProfileDetail Detail(string profile, string group, string word, string add)
        {
            GroupProfileDetail detail = new GroupProfileDetail();
            detail.PROFILE_ID = profile;
            detail.GROUP_ID = group;
            detail.WORD = word;
            detail.ORDER_NO = "1";
            detail.PARENT_ID = "0";
            detail.NODE_ID = "7";
            detail.ALLOW_ADD = add;
            detail.ALLOW_EDIT = "F";
            detail.ALLOW_VIEW = "T";
            detail.ALLOW_DELETE = "F";
            return detail;
        }

        [Fact]
        public void InsertsReadsForGroupProfileAndUserThenDeletes()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO GROUP_USER_PROFILE (USERID, PROFILE_ID, GROUP_ID) VALUES ('U1', 'ADM', 'PAY')");
            GroupProfileDetailDAL dal = new GroupProfileDetailDAL();
            dal.Insert(Detail("ADM", "PAY", "Payroll", "T"), dbconn);
            dal.Insert(Detail("ADM", "HR", "Staff", "F"), dbconn);
            dal.Insert(Detail("OTHER", "PAY", "Payroll", "F"), dbconn);

            // The group comes before the profile in this call.
            DataRow row = dal.LoadByGroupIDAndProfileID("PAY", "ADM", dbconn).Rows[0];
            Assert.Equal("T", row["ALLOW_ADD"]);
            Assert.Equal("F", row["ALLOW_EDIT"]);
            Assert.Equal(7, System.Convert.ToInt32(row["NODE_ID"]));
            Assert.Equal("Payroll", row["WORD"]);
            // Reading by group alone returns PAY rows of both profiles, ADM and OTHER.
            Assert.Equal(2, dal.LoadByGroupID("PAY", dbconn).Rows.Count);

            User user = new User();
            user.UserID = "U1";
            user.Profile.Code = "ADM";
            // Both ADM rows are returned although U1's group row names only PAY, so rights follow
            // the user's profile. SrNo numbers the rows from 1.
            DataTable rights = dal.LoadbyUser(user, dbconn);
            Assert.Equal(2, rights.Rows.Count);
            Assert.Equal(1, System.Convert.ToInt32(rights.Rows[0]["SrNo"]));
            // Only the PAY row has ALLOW_ADD "T", and its ALLOW_VIEW "T" reads back as "Yes".
            Assert.Equal("Yes", rights.Select("ALLOW_ADD = 'Yes'")[0]["ALLOW_VIEW"]);
            Assert.Equal("No", rights.Rows[0]["ALLOW_DELETE"]);

            // Word and flags can be null because the row is matched by profile and group alone.
            dal.Delete(Detail("ADM", "PAY", null, null), dbconn);
            Assert.Single(dal.LoadByGroupID("PAY", dbconn).Rows);
            Code profile = new Code();
            profile.CODE = "OTHER";
            // Deleting by Code clears the remaining PAY row of OTHER, while HR under ADM stays.
            dal.Delete(profile, dbconn);
            Assert.Empty(dal.LoadByGroupID("PAY", dbconn).Rows);
            Assert.Single(dal.LoadByGroupID("HR", dbconn).Rows);
        }
    }
}
