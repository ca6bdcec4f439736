using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CL_TransDALTests
    {
        [Fact]
        public void UpdatePayPeriodAndPayCycleThenLoadDataForStatusOfThePayPeriod()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO CL_TRANS (EMP_NO, [DATE], STATUS, DEPARTMENT, NORMAL_AMT, NORMAL_HRS, MEAL_ALW) VALUES ('E01', '2024-03-04', 'A', 'HR', 80, 8, 5.5)");
            StandInDatabase.Execute(dbconn, "INSERT INTO CL_TRANS (EMP_NO, [DATE], STATUS, PAYPERIOD, PAYCYCLE) VALUES ('E02', '2024-03-05', 'A', '202402', 'M')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CL_TRANS (EMP_NO, [DATE], STATUS) VALUES ('E03', '2024-03-06', 'P')");
            CL_TransDAL dal = new CL_TransDAL();
            OverTimeTrx trx = new OverTimeTrx();
            trx.EMP_NO = "E01";
            trx.PAYPERIOD = "202403";
            trx.PAYCYCLE = "M";
            trx.FROMDATE = new DateTime(2024, 3, 1);
            trx.TODATE = new DateTime(2024, 3, 31);
            dal.UpdatePayPeriodAndPayCycle(trx, dbconn);
            trx.STATUS = "A";
            trx.PERIOD = "202403";
            trx.CYCLE = "M";

            DataTable dt = dal.LoadDataForStatus(trx, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["ID"]));
            Assert.Equal("HR", dt.Rows[0]["DEPARTMENT"]);
            Assert.Equal("202403", dt.Rows[0]["PAYPERIOD"]);
            Assert.Equal(80m, dt.Rows[0]["NORMAL_AMT"]);
            Assert.Equal(8m, dt.Rows[0]["NORMAL_HRS"]);
            Assert.Equal(5.5m, dt.Rows[0]["MEAL_ALW"]);
        }
    }
}
