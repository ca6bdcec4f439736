/*
 * Checks that OT_TransDAL stamps a pay period and cycle on one employee's overtime rows within a
 * date range. LoadDataForStatus then returns those rows by status, period and cycle, and
 * UpdateByStatus clears the stamped period again.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class OT_TransDALTests
    {
        [Fact]
        public void PayPeriodIsSetForTheEmployeesDatesLoadedByStatusAndClearedAgain()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Only the first row is E1 within 1 to 31 January. The February row falls outside the
            // range, and E2 is another employee with status P.
            StandInDatabase.Execute(dbconn, "INSERT INTO OT_TRANS (EMP_NO, CDATE, STATUS, DEPT, NORMAL_HRS, SHIFT_ALW) VALUES "
                + "('E1', '2024-01-05', 'A', 'D1', 2.5, 10), ('E1', '2024-02-05', 'A', 'D1', 1, 0), ('E2', '2024-01-06', 'P', 'D1', 3, 0)");
            OT_TransDAL dal = new OT_TransDAL();
            OverTimeTrx obj = new OverTimeTrx();
            obj.EMP_NO = "E1";
            obj.FROMDATE = new DateTime(2024, 1, 1);
            obj.TODATE = new DateTime(2024, 1, 31);
            obj.PAYPERIOD = "202401";
            obj.PAYCYCLE = "M";
            // This must run before the status load, which is given PERIOD 202401 and CYCLE M and
            // finds only the row stamped here.
            dal.UpdatePayPeriodAndPayCycle(obj, dbconn);
            obj.STATUS = "A";
            obj.PERIOD = "202401";
            obj.CYCLE = "M";

            DataTable dt = dal.LoadDataForStatus(obj, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal(1, dt.Rows[0]["ID"]);
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            Assert.Equal(new DateTime(2024, 1, 5), dt.Rows[0]["CDATE"]);
            Assert.Equal(2.5m, dt.Rows[0]["NORMAL_HRS"]);
            Assert.Equal(10m, dt.Rows[0]["SHIFT_ALW"]);
            Assert.Equal("202401", dt.Rows[0]["PAYPERIOD"]);
            Assert.Equal("M", dt.Rows[0]["PAYCYCLE"]);
            dal.UpdateByStatus(obj, dbconn);
            // After UpdateByStatus the same row is still returned, now with PAYPERIOD set to
            // DBNull.
            Assert.Equal(DBNull.Value, dal.LoadDataForStatus(obj, dbconn).Rows[0]["PAYPERIOD"]);
        }
    }
}
