/*
 * Checks two EmployeeDAL paths against rows seeded with StandInDatabase.Execute: writing a stop
 * payment and reading it back, and counting family members for one pay period. Each test opens a
 * connection with StandInDatabase.Open and passes that same connection to every seed and DAL call,
 * so the reads see what the earlier steps wrote. The seeded rows pair employees that should be
 * counted with ones that should not, so each expected number can be traced to specific rows.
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
            // STOP_ENDDATE starts out filled with an earlier date, so only the update can turn it
            // into the DBNull asserted below.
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
            // DBNull instead of the seeded 2023-01-31 shows that updating an employee with no end
            // date clears the stored one.
            Assert.Equal(DBNull.Value, row["STOP_ENDDATE"]);
        }

        [Fact]
        public void FamilyCountsCountEachFamilyMemberOfTheExitNewAndIncrementedEmployees()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO PGRP_TRX (PAY_GROUP, PERIOD, START_DATE, END_DATE) VALUES ('G1', '202403', '2024-03-01', '2024-03-31')");
            // E1 is hired on 2024-03-04 and last paid on 2024-03-29, both inside March. E2 was
            // hired in 2020 and has no last payment date, so it can count as neither new nor
            // exiting.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_GROUP, HIRED_DATE, LAST_PAYMENT_DATE) VALUES ('E1', 'G1', '2024-03-04', '2024-03-29'), ('E2', 'G1', '2020-01-01', NULL)");
            // The INCR progression on 2024-03-15 also falls inside the period, so E1 is the only
            // incremented employee.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (CAREERID, EMP_NO, CODE, PROGRESSION_DATE) VALUES ('C1', 'E1', 'INCR', '2024-03-15')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Family (EMP_CODE, birth_date) VALUES ('E1', '2015-01-01'), ('E1', '2018-01-01'), ('E2', '2016-01-01')");
            Period period = new Period();
            period.Value = "202403";
            period.StartDate = new DateTime(2024, 3, 1);
            period.EndDate = new DateTime(2024, 3, 31);
            EmployeeDAL dal = new EmployeeDAL();

            // Each count is 2, which is E1's two family rows. If any of the three queries picked
            // up E2, its single family row would make that count 3.
            Assert.Equal(2, dal.LoadExitFamilyCountbyQueryandPeriod(new Query(), period, dbconn));
            Assert.Equal(2, dal.LoadNewFamilyCountbyQueryandPeriod(new Query(), period, dbconn));
            Assert.Equal(2, dal.LoadNewIncrementFamilyCountbyQueryandPeriod(new Query(), period, dbconn));
        }
    }
}
