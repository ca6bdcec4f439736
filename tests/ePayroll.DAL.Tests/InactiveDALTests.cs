/*
 * Checks that InactiveDAL.Update changes the pay period of the row given by ID. It also checks
 * that the three read methods (all rows, by ID, and pay cycle by code) agree after the change. Two
 * rows are seeded directly with SQL.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class InactiveDALTests
    {
        [Fact]
        public void UpdatesThePayPeriodAndReadsItByIdAndCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO INACTIVE (ID, CODE, PAY_PERIOD) VALUES (1, 'RESIGN', 1)");
            StandInDatabase.Execute(dbconn, "INSERT INTO INACTIVE (ID, CODE, PAY_PERIOD) VALUES (2, 'RETIRE', 2)");
            InactiveDAL dal = new InactiveDAL();
            Inactive inactive = new Inactive();
            inactive.ID = "2";
            // Only ID and PAY_PERIOD are set, and CODE keeps its stored value.
            inactive.PAY_PERIOD = "3";

            dal.Update(inactive, dbconn);

            Assert.Equal(2, dal.Load(dbconn).Rows.Count);
            DataRow row = dal.LoadbyID(2, dbconn).Rows[0];
            Assert.Equal("RETIRE", row["CODE"]);
            Assert.Equal(3, System.Convert.ToInt32(row["PAY_PERIOD"]));
            // GetPayCycleByCode returns the PAY_PERIOD of the code's row as an int. RETIRE now
            // gives the updated 3, while RESIGN still gives 1.
            Assert.Equal(3, dal.GetPayCycleByCode("RETIRE", dbconn));
            Assert.Equal(1, dal.GetPayCycleByCode("RESIGN", dbconn));
            // A code with no row gives 0.
            Assert.Equal(0, dal.GetPayCycleByCode("NONE", dbconn));
        }
    }
}
