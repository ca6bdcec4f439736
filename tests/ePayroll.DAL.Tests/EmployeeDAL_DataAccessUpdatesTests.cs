/*
 * Checks that EmployeeDAL.UpdateTerminateEmployee writes one employee's termination fields,
 * matched by No, onto its EMPLOYEE row and leaves other rows untouched.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_DataAccessUpdatesTests
    {
        [Fact]
        public void UpdateTerminateEmployeeSetsTheTerminationOfThatEmployee()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_STATUS) VALUES ('E1', 'A')");
            // A second active row shows the update is limited to the matching employee number.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_STATUS) VALUES ('E2', 'A')");
            Employee employee = new Employee();
            employee.No = "E1";
            employee.TerminationReason = "RES";
            // Notice period and age are strings on the Employee and are expected back unchanged as
            // strings.
            employee.Notice_period = "30";
            employee.Notice_by = "D";
            employee.Myage = "41";
            employee.Termination_status = "R";
            employee.TerminationDate = new DateTime(2024, 3, 15);
            employee.LastPaymentDate = new DateTime(2024, 3, 31);

            new EmployeeDAL().UpdateTerminateEmployee(employee, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM EMPLOYEE ORDER BY EMP_NO", null, dt);
            DataRow row = dt.Rows[0];
            Assert.Equal("RES", row["REASON_TERMINATE_CODE"]);
            Assert.Equal("30", row["NOTICE_PRD"]);
            Assert.Equal("D", row["NOTICE_BY"]);
            Assert.Equal("41", row["AGE"]);
            Assert.Equal("R", row["TERMINATION_STATUS"]);
            Assert.Equal(new DateTime(2024, 3, 15), row["TERMINATION_DATE"]);
            Assert.Equal(new DateTime(2024, 3, 31), row["LAST_PAYMENT_DATE"]);
            // This update leaves RETIRE_AGE_DATE null.
            Assert.Equal(DBNull.Value, row["RETIRE_AGE_DATE"]);
            // E2 keeps status A and a null termination date.
            Assert.Equal("A", dt.Rows[1]["TERMINATION_STATUS"]);
            Assert.Equal(DBNull.Value, dt.Rows[1]["TERMINATION_DATE"]);
        }
    }
}
