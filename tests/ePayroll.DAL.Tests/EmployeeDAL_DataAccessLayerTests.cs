/*
 * Checks two EmployeeDAL report queries against seeded tables. LoadData_NPL_Shift_OT_Absent is
 * expected to return only the transaction kinds switched on in ReportUtility, with readable type
 * names and department descriptions. GetCPFMaxSummaryReport and GetCPFMaxDetailReport are run over
 * a list of periods, both with and without the variance-only switch.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_DataAccessLayerTests
    {
        [Fact]
        public void LoadData_NPL_Shift_OT_AbsentListsTheCheckedKindsOfTransactionsNamed()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E1', 'Ali')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('HR', 'DEP', 'Human Resource')");
            // Two transactions for the same employee and period: an NPL_DAY row and a SHIFT row,
            // both in department HR.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, TRANSTYPE, AMT_EE, RATE, FREQUENCY, DEPARTMENT) VALUES ('E1', '202403', 'M', 'NPL', 'NPL_DAY', -100, 50, 2, 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, TRANSTYPE, AMT_EE, RATE, FREQUENCY, DEPARTMENT) VALUES ('E1', '202403', 'M', 'SHF', 'SHIFT', 30, 10, 3, 'HR')");
            Period period = new Period();
            period.Value = "202403";
            Employee from = new Employee();
            from.Value = "E1";
            Employee to = new Employee();
            to.Value = "E9";
            Cycle cycle = new Cycle();
            cycle.sCycle = "M";
            ReportUtility reportUtil = new ReportUtility();
            // NPL and OT are switched on, but shift is not, so only the NPL_DAY row may come back.
            reportUtil.CheckNPL = true;
            reportUtil.CheckOT = true;

            DataTable dt = new EmployeeDAL().LoadData_NPL_Shift_OT_Absent(period, cycle, reportUtil, new List<Period> { period }, new List<Employee> { from, to }, new Query(), dbconn);

            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("E1", row["EMP_NO"]);
            Assert.Equal("Ali", row["EMP_NAME"]);
            Assert.Equal("NPL", row["PAYCODE"]);
            // The stored type NPL_DAY is expected to be shown as "NO PAY DAY".
            Assert.Equal("NO PAY DAY", row["TRANSTYPE"]);
            Assert.Equal(-100m, System.Convert.ToDecimal(row["AMT_EE"]));
            Assert.Equal(50m, System.Convert.ToDecimal(row["RATE"]));
            Assert.Equal(2m, System.Convert.ToDecimal(row["FREQUENCY"]));
            // DEPARTMENT holds the CODE description for HR (category DEP), not the raw code.
            Assert.Equal("Human Resource", row["DEPARTMENT"]);
        }

        [Fact]
        public void GetCPFMaxSummaryReportLimitsByTheYearsJanuaryAndGivesTheDecemberVariance()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Both staff share company LRX and the same TERMINATION_DATE, so the filters below
            // separate them only by their wage rows.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, TERMINATION_DATE) VALUES ('E1', 'Ali', 'LRX', '1900-01-01'), ('E2', 'Bob', 'LRX', '1900-01-01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CPFMAX (EMPCODE, [YEAR], CPFMAX) VALUES ('E1', 2024, 8000), ('E2', 2024, 8000)");
            // E1 has a 2023 row that falls before the 202401 start of the period list. E2 has only
            // a December row.
            StandInDatabase.Execute(dbconn, "INSERT INTO YTDEMPL (EMP_CODE, PERIOD, CPFOWWAGE, CPFAWWAGE, ACTUAL_AW_PAID, ADJCPFWAGE) VALUES ('E1', '202301', 1000, 0, 0, 0), ('E1', '202401', 4000, 0, 0, 0), "
                + "('E1', '202402', 4000, 0, 0, 0), ('E1', '202412', 4000, 10000, 10000, 0), ('E2', '202412', 4000, 8000, 8000, 0)");
            Period period = new Period { Value = "202402", Year = "2024" };
            ReportUtility reportUtil = new ReportUtility { Country = "SINGAPORE" };
            // A single Employee whose Value is a pre-quoted, comma-separated list of both numbers.
            List<Employee> emps = new List<Employee> { new Employee { Value = "'E1', 'E2'" } };
            EmployeeDAL dal = new EmployeeDAL();

            DataTable february = dal.GetCPFMaxSummaryReport(period, reportUtil, new Query(), emps, new List<Period> { new Period { Value = "202401" }, period }, dbconn);
            // Across 202401 to 202402 only E1 has rows, so exactly one row is expected. E1's
            // 202301 row lies outside the range.
            Assert.Single(february.Rows);
            Assert.Equal(4000m, System.Convert.ToDecimal(february.Rows[0]["YTDOWLIMIT"]));
            Assert.Equal(81000m, System.Convert.ToDecimal(february.Rows[0]["CPFMAX"]));
            // With the variance switch on, the query is run again over 202401 to 202412.
            reportUtil.IsOnlyCPFValriance = true;
            DataTable december = dal.GetCPFMaxSummaryReport(period, reportUtil, new Query(), emps, new List<Period> { new Period { Value = "202401" }, new Period { Value = "202412" } }, dbconn);
            Assert.Single(december.Rows);
            Assert.Equal("E1", december.Rows[0]["EMP_NO"]);
            // In December, E1's AW wage is 10000 and E2's is 8000, with all other figures equal.
            // Only E1 is expected, with a VARIANCE of 2000.
            Assert.Equal(2000m, System.Convert.ToDecimal(december.Rows[0]["VARIANCE"]));
            DataTable detail = dal.GetCPFMaxDetailReport(period, reportUtil, new Query(), emps, new List<Period> { new Period { Value = "202401" }, new Period { Value = "202412" } }, dbconn);
            Assert.Single(detail.Rows);
            // The detail report, still variance-only, returns just E1's December row and not its
            // January or February rows.
            Assert.Equal("202412", detail.Rows[0]["PERIOD"]);
        }
    }
}
