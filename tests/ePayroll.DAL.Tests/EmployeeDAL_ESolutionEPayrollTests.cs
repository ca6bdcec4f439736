/*
 * Checks that a stop-payment update on one seeded employee reads back through GetStopPayment. The
 * stop indicator and start date come from the Employee object, and the stop end date comes back as
 * DBNull.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_ESolutionEPayrollTests
    {
        [Fact]
        public void UpdateStopPaymentIsReadBackByGetStopPaymentWithAnUnsetEndAsNull()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // The row starts with an end date already set, so the last assertion shows the update
            // clears it instead of leaving the old value.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, STOP_ENDDATE) VALUES ('E1', '2023-01-31')");
            Employee employee = new Employee();
            employee.No = "E1";
            employee.Stop_indicator = "Y";
            employee.StartDate = new DateTime(2024, 3, 1);
            EmployeeDAL dal = new EmployeeDAL();

            dal.UpdateStopPayment(employee, dbconn);

            DataRow row = dal.GetStopPayment(employee, dbconn);
            Assert.Equal("Y", row["STOP_IND"]);
            Assert.Equal(new DateTime(2024, 3, 1), row["STOP_STDATE"]);
            Assert.Equal(DBNull.Value, row["STOP_ENDDATE"]);
        }
    }
}
