/*
 * Exercises RoleDAL on role rows keyed by employee number. Three roles are inserted for two
 * employees, and one is removed by its QUERY value. The loads show which roles remain before
 * Delete clears every role of one employee. NewRole fixes ROLE, PROFILE and FLOW, so only
 * employee, module and query vary.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class RoleDALTests
    {
        private static Role NewRole(string empNo, string module, string query)
        {
            Role role = new Role();
            role.EMP_NO = empNo;
            role.MODULE = module;
            role.ROLE = "ADMIN";
            role.PROFILE = "P1";
            role.QUERY = query;
            role.FLOW = "F1";
            return role;
        }

        [Fact]
        public void InsertThenLoadAndDeleteByQueryKeepsTheOtherRoles()
        {
            DbConnect dbconn = StandInDatabase.Open();
            RoleDAL dal = new RoleDAL();
            // Insert is expected to return 0 here.
            Assert.Equal(0, dal.Insert(NewRole("E1", "PAY", "Q1"), dbconn));
            dal.Insert(NewRole("E1", "LEAVE", "Q2"), dbconn);
            dal.Insert(NewRole("E2", "PAY", "Q1"), dbconn);

            // Q2 belongs only to E1's LEAVE role, so E1 keeps PAY and E2's role is untouched.
            dal.DeleteByQuery("Q2", dbconn);

            DataTable dt = dal.LoadCfgRoleByEmpNo("E1", dbconn);
            Assert.Single(dt.Rows);
            Assert.Equal("PAY", dt.Rows[0]["MODULE"]);
            Assert.Equal("ADMIN", dt.Rows[0]["ROLE"]);
            Assert.Equal("P1", dt.Rows[0]["PROFILE"]);
            // MENU_PROFILE is never set, yet it reads back as the PROFILE value.
            Assert.Equal("P1", dt.Rows[0]["MENU_PROFILE"]);
            Assert.Equal("Q1", dt.Rows[0]["QUERY"]);
            Assert.Equal("F1", dt.Rows[0]["FLOW"]);
            dal.Delete("E1", dbconn);
            Assert.Empty(dal.LoadCfgRoleByEmpNo("E1", dbconn).Rows);
            Assert.Single(dal.LoadCfgRoleByEmpNo("E2", dbconn).Rows);
        }
    }
}
