/*
 * Checks that NsprptSummDAL stores one employee's summary figures. It also checks that LoadNSP
 * returns them joined with employee details, formatted dates and the span of that employee's
 * approved NSP leave in the period. The loaded row is checked column by column. UpdateNsprptSum is
 * then run and the load repeated to see PAYROLLLASTDAYS reset.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class NsprptSummDALTests
    {
        [Fact]
        public void InsertedSummaryLoadsWithTheEmployeesNspLeaveDates()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, SEX, PAY_TYPE, HIRED_DATE) VALUES ('E1', 'Ali', 'M', 'S1', '2020-02-03'), ('E2', 'Siti', 'F', 'S1', NULL)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, NEW_SALARY) VALUES ('E1', '202401', 3000), ('E2', '202401', 3000)");
            StandInDatabase.Execute(dbconn, "INSERT INTO LEAV_TRX (EMPCODE, PERIOD, LEAVE_CODE, APPROVED, [DATE]) VALUES ('E1', '202401', 'NSP', 'Y', '2024-01-08'), ('E1', '202401', 'NSP', 'Y', '2024-01-10')");
            NsprptSummDAL dal = new NsprptSummDAL();
            // The same summary is inserted twice, yet one row is expected back for E1. The numbers
            // passed all differ, so each asserted column can be tied to one argument, such as 2900
            // to PREVBASIC and 1 to PAYROLLLASTDAYS.
            dal.InsertNsprptSum("E1", 3000, "Current", 3, 2900, 3100, "Last", 2, 5, "PCurrent", 4, "PLast", 1, 10, 20, 30, 100, "Deduct", 3, 2, dbconn);
            dal.InsertNsprptSum("E1", 3000, "Current", 3, 2900, 3100, "Last", 2, 5, "PCurrent", 4, "PLast", 1, 10, 20, 30, 100, "Deduct", 3, 2, dbconn);
            nsp nspObj = new nsp();
            // The value holds E1 and E2 with a quote-comma-quote between them. E2 has no summary
            // row and is not expected in the result.
            nspObj.EmpFromTo = "E1','E2";
            nspObj.Method = "1";
            nspObj.LoginPeriod = "202401";
            nspObj.LastPeriod = "202312";

            DataTable dt = dal.LoadNSP(dbconn, nspObj, new Query());

            Assert.Equal("", dbconn.ErrMsg);
            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("E1", row["EMP_NO"]);
            // Dates come back as day/month/year text, so 2020-02-03 becomes 03/02/2020.
            Assert.Equal("03/02/2020", row["HIRED_DATE"]);
            Assert.Equal("Monthly Staff", row["PAY_TYPE"]);
            // FROMDATE and TODATE are the first and last approved NSP leave dates of E1 in 202401,
            // the 8th and the 10th.
            Assert.Equal("08/01/2024", row["FROMDATE"]);
            Assert.Equal("10/01/2024", row["TODATE"]);
            Assert.Equal(3000m, row["NEW_SALARY"]);
            Assert.Equal("Previous Month  Basic salary", row["PREVBASICLABEL"]);
            Assert.Equal(2900m, row["PREVBASIC"]);
            Assert.Equal("Current", row["LBLMINDEFCURR"]);
            Assert.Equal(5m, row["MINDEF"]);
            Assert.Equal(1m, row["PAYROLLLASTDAYS"]);
            Assert.Equal(20m, row["NSPCPF"]);
            Assert.Equal("Deduct", row["LBLNSPDEDUCTION"]);
            Assert.Equal(2m, row["LNDAY"]);
            // UpdateNsprptSum reports true, and the reload then shows PAYROLLLASTDAYS changed from
            // 1 to 0.
            Assert.True(dal.UpdateNsprptSum("E1", dbconn));
            Assert.Equal(0m, dal.LoadNSP(dbconn, nspObj, new Query()).Rows[0]["PAYROLLLASTDAYS"]);
        }
    }
}
