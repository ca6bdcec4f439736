/*
 * Checks EmpLvtxDAL.LoadData_EmployeeLeaveResignation. For the listed employees it reads the leave
 * transaction row for the report period's month and returns the entitlement, brought-forward,
 * adjusted, taken and balance days. It prices the balance with the rate in YTDEMPL for that period
 * and cycle.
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
    public class EmpLvtxDALTests
    {
        [Fact]
        public void LoadData_EmployeeLeaveResignationCostsTheAnnualLeaveBalance()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E1', 'Ali')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_LVTX (EMPCODE, LEAVE_CODE, [YEAR], [MONTH], TXENTITLE, TXBF, TXADJU, TXTAKE, TXBALANCE) VALUES ('E1', 'ANNU', 2024, 3, 14, 2, 1, 5, 12)");
            // A row for an earlier month with a different balance. The result must take the row
            // for the period's month instead.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_LVTX (EMPCODE, LEAVE_CODE, [YEAR], [MONTH], TXBALANCE) VALUES ('E1', 'ANNU', 2024, 2, 99)");
            StandInDatabase.Execute(dbconn, "INSERT INTO YTDEMPL (EMP_CODE, PERIOD, CYCLE, GRP_D_RATE) VALUES ('E1', '202403', 1, 100.5)");
            Employee list = new Employee();
            // Value holds the employee number already wrapped in quotes.
            list.Value = "'E1'";

            // With Formula GRPR, the expected cost matches the GRP_D_RATE stored in YTDEMPL for
            // this period and cycle.
            DataTable dt = new EmpLvtxDAL().LoadData_EmployeeLeaveResignation(new Cycle { Code = "1" }, new Period { Value = "202403" }, new Query { WageQuery = "N", WQuery = "" },
                new List<Employee> { list }, new ReportUtility { Formula = "GRPR" }, dbconn);

            Assert.Single(dt.Rows);
            DataRow r = dt.Rows[0];
            Assert.Equal("E1", r["EMP_NO"]);
            Assert.Equal(14m, Convert.ToDecimal(r["YTDEntl_LEAVE"]));
            Assert.Equal(2m, Convert.ToDecimal(r["BF_LEAVE"]));
            Assert.Equal(1m, Convert.ToDecimal(r["ADJ_LEAVE"]));
            Assert.Equal(5m, Convert.ToDecimal(r["TAKEN_LEAVE"]));
            Assert.Equal(12m, Convert.ToDecimal(r["BAL_LEAVE"]));
            // The balance of 12 days times the rate of 100.5 gives 1206, which comes back as text
            // with two decimals.
            Assert.Equal("1206.00", r["LEAVE_COST"]); // CAST(CONVERT(decimal(18,2), ..) AS VARCHAR)
        }
    }
}
