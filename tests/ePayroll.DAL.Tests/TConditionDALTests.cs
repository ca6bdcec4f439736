/*
 * Checks TConditionDAL on conditions that belong to a THeader row: insert fills in the new id,
 * update by id, a load that names each condition after its header, and delete by header. The
 * THeader row is seeded first so THID 1 refers to it.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class TConditionDALTests
    {
        [Fact]
        public void InsertThenLoadNamesTheConditionAfterItsHeader()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO THeader (THName, THTable) VALUES ('BANK', 'EMPLOYEE')");
            TCondition condition = new TCondition();
            condition.THeader.THID = 1;
            condition.TCName = "ACTIVE";
            condition.Value = "TERMINATION_DATE IS NULL";
            TConditionDAL dal = new TConditionDAL();
            dal.Insert(condition, dbconn);
            // Insert writes the new identity back into TCID, which UpdatebyID then uses.
            Assert.Equal(1, condition.TCID);
            condition.Value = "EMP_NO <> ''";

            dal.UpdatebyID(condition, dbconn);

            DataTable dt = dal.Load(dbconn);
            Assert.Single(dt.Rows);
            // Load joins the header and prefixes its name with a dot, so BANK and ACTIVE become
            // "BANK.ACTIVE", and it returns Value under the column Condition.
            Assert.Equal("BANK.ACTIVE", dt.Rows[0]["TCName"]);
            Assert.Equal("EMP_NO <> ''", dt.Rows[0]["Condition"]);
            Assert.Equal(1, System.Convert.ToInt32(dt.Rows[0]["THID"]));
            // Deleting by header removes every condition of THID 1, so the per-header load comes
            // back empty.
            dal.DeletebyTheaderID(condition.THeader, dbconn);
            Assert.Empty(dal.LoadbyTheaderID(condition.THeader, dbconn).Rows);
        }
    }
}
