/*
 * Checks that EmpalwDAL's resignation deduction report returns, for the employees in the given
 * list, their negative EMP_ALW amounts with an outstanding balance for each. Positive allowances
 * and employees outside the list are left out, so only E1's LOAN and ADV rows come back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmpalwDALTests
    {
        [Fact]
        public void DeductionsOfTheListedLeaversCarryTheMonthsLeftAsOutstandingBalance()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_DATE) VALUES ('E1', '2024-01-31')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_DATE) VALUES ('E2', '2024-01-31')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_ALW (EMP_NO, ALLOW_CODE, DESCRIPTION, AMT, EFFDATE, ENDDATE) VALUES ('E1', 'LOAN', 'Car loan', -100, '2023-01-01', '2024-06-30')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_ALW (EMP_NO, ALLOW_CODE, DESCRIPTION, AMT, EFFDATE, ENDDATE) VALUES ('E1', 'ADV', 'Advance', -50, '2023-01-01', NULL)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_ALW (EMP_NO, ALLOW_CODE, DESCRIPTION, AMT, EFFDATE) VALUES ('E1', 'TRANS', 'Transport', 200, '2023-01-01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_ALW (EMP_NO, ALLOW_CODE, DESCRIPTION, AMT, EFFDATE) VALUES ('E2', 'ADV', 'Advance', -70, '2023-01-01')");
            Employee list = new Employee();
            // The list entry's Value carries its own single quotes around the employee number.
            list.Value = "'E1'";

            DataTable dt = new EmpalwDAL().LoadData_EmployeeDeductionResignation(new Period(), new List<Employee> { list }, new ReportUtility(), dbconn);

            Assert.Equal(2, dt.Rows.Count);
            DataRow loan = dt.Select("ALLOW_CODE = 'LOAN'")[0];
            Assert.Equal("E1", loan["EMP_NO"]);
            Assert.Equal("Car loan", loan["DESCRIPTION"]);
            Assert.Equal(-100m, Convert.ToDecimal(loan["AMT"]));
            // E1 left on 2024-01-31 and LOAN runs to 2024-06-30, five months later, so its balance
            // is 5 × -100 = -500. ADV has no end date, and its balance is one month's -50.
            Assert.Equal(-500m, Convert.ToDecimal(loan["OUTBALANCE"]));
            Assert.Equal(-50m, Convert.ToDecimal(dt.Select("ALLOW_CODE = 'ADV'")[0]["OUTBALANCE"]));
        }
    }
}
