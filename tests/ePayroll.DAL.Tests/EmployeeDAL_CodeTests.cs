using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_CodeTests
    {
        [Fact]
        public void HeadCountTakesTheStillPaidAndExitHeadCountThoseLastPaidInThePeriod()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO PGRP_TRX (PAY_GROUP, PERIOD, START_DATE, END_DATE) VALUES ('G1', '202403', '2024-03-01', '2024-03-31')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_GROUP, LAST_PAYMENT_DATE) VALUES ('E1', 'G1', NULL)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_GROUP, LAST_PAYMENT_DATE) VALUES ('E2', 'G1', '2024-03-15')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_GROUP, LAST_PAYMENT_DATE) VALUES ('E3', 'G1', '2024-02-10')");
            Period period = new Period();
            period.Value = "202403";
            EmployeeDAL dal = new EmployeeDAL();

            Assert.Equal(2, dal.LoadHeadCountbyQueryandPeriod(new Query(), period, dbconn));
            Assert.Equal(1, dal.LoadExitHeadCountbyQueryandPeriod(new Query(), period, dbconn));
        }
    }
}
