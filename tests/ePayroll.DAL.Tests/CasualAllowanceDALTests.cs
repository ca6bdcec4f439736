/*
 * Runs CasualAllowanceDAL through insert, update, delete and LoadData on one table. The same
 * object is inserted twice to create ids 1 and 2. It is then given id 1 and changed fields for the
 * update, and id 2 is deleted.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CasualAllowanceDALTests
    {
        [Fact]
        public void InsertUpdateDeleteThenLoadData()
        {
            DbConnect dbconn = StandInDatabase.Open();
            CasualAllowanceDAL dal = new CasualAllowanceDAL();
            CasualAllowance a = new CasualAllowance { Allow1 = "A1", Allow2 = "A2", Allow3 = "A3", Allow4 = "A4", Allow5 = "A5", Borned_By_Emp = "Y", Cpf_deduct = "N" };
            dal.Insert(a, dbconn);
            dal.Insert(a, dbconn);
            // Only Allow1, Allow5 and the two flags change; the load shows Allow2 to Allow4
            // keeping A2 to A4, so Update writes the object's current values into row 1.
            a.ID = "1"; a.Allow1 = "B1"; a.Allow5 = "B5"; a.Borned_By_Emp = "N"; a.Cpf_deduct = "Y";
            dal.Update(a, dbconn);
            // The delete is given only the ID; the other fields of the new object are left unset.
            dal.Delete(new CasualAllowance { ID = "2" }, dbconn);

            DataTable dt = dal.LoadData(dbconn);

            Assert.Single(dt.Rows);
            DataRow r = dt.Rows[0];
            Assert.Equal(1, System.Convert.ToInt32(r["ID"]));
            Assert.Equal("B1", r["ALLOW1"]);
            Assert.Equal("A2", r["ALLOW2"]);
            Assert.Equal("A3", r["ALLOW3"]);
            Assert.Equal("A4", r["ALLOW4"]);
            Assert.Equal("B5", r["ALLOW5"]);
            Assert.Equal("N", r["BORNED_BY_EMP"]);
            Assert.Equal("Y", r["CPF_DEDUCT"]);
        }
    }
}
