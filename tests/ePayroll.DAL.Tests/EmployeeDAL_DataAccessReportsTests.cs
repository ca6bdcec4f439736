/*
 * Checks EmployeeDAL.OpenTrxTableByFilter and OpenEmployeeTableByFilter against seeded EMPLOYEE,
 * CODE, ALLOWNCE, P_HTRX and EMPSERV rows. The transaction report sums pay per employee and
 * paycode within an employee range and a period range. It labels the group column GB1 as "code
 * (description)" from CODE. The tests also show which grouping fills GB1 when GroupBy1 is empty.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_DataAccessReportsTests
    {
        [Fact]
        public void OpenTrxTableByFilterSumsThePayOfTheEmployeeRangeByPaycodeAndGroup()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E2')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('HR', 'DEP', 'Human Resource')");
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], [DESC]) VALUES ('TRN', 2024, 'Transport')");
            // E1 has two TRN rows in range: hours 2 and 3, AMT_EE 100 and 50, AMT_ER 1 and 2.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, CYCLE, HOUR, AMT_EE, AMT_ER, TRANSTYPE, DEPARTMENT) VALUES ('E1', '202401', 'TRN', 'M', 2, 100, 1, 'ALLOW', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, CYCLE, HOUR, AMT_EE, AMT_ER, TRANSTYPE, DEPARTMENT) VALUES ('E1', '202402', 'TRN', 'M', 3, 50, 2, 'ALLOW', 'HR')");
            // E2's row is outside the E1..E1 employee range and must not be counted.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, CYCLE, HOUR, AMT_EE, AMT_ER, TRANSTYPE, DEPARTMENT) VALUES ('E2', '202402', 'TRN', 'M', 1, 70, 0, 'ALLOW', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, CYCLE, HOUR, AMT_EE, AMT_ER, TRANSTYPE, DEPARTMENT) VALUES ('E1', '202402', 'TRN', 'M', 1, 999, 0, 'ALLOW', 'HR')");
            // The 999 row is flagged TRIAL_RUN 'T' and must be left out of the sums.
            StandInDatabase.Execute(dbconn, "UPDATE P_HTRX SET TRIAL_RUN = 'T' WHERE AMT_EE = 999");
            Period period = new Period();
            // Only the Year is set on this period. It matches the 2024 ALLOWNCE row that supplies
            // the DESC "Transport".
            period.Year = "2024";
            Period from = new Period();
            from.Value = "202401";
            Period to = new Period();
            to.Value = "202412";
            Employee empFrom = new Employee();
            empFrom.Value = "E1";
            Employee empTo = new Employee();
            // From and to are both E1, so the employee range holds one employee.
            empTo.Value = "E1";
            Cycle cycle = new Cycle();
            cycle.sCycle = "M";
            ReportUtility reportUtil = new ReportUtility();
            // DEP groups by department; the label comes from the CODE row with category DEP.
            reportUtil.GroupBy1 = "DEP";
            reportUtil.GroupBy2 = "";

            DataTable dt = new EmployeeDAL().OpenTrxTableByFilter(period, cycle, reportUtil, new List<Employee> { empFrom, empTo }, new List<Period> { from, to }, new Query(), dbconn);

            // Worked sums for E1: HOUR 2+3=5, AMT_EE 100+50=150, AMT_ER 1+2=3. The 999 trial row
            // and E2's row are dropped, leaving one row.
            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("E1", row["EMPCODE"]);
            Assert.Equal("TRN", row["PAYCODE"]);
            Assert.Equal("Transport", row["DESC"]);
            Assert.Equal(5m, System.Convert.ToDecimal(row["HOUR"]));
            Assert.Equal(150m, System.Convert.ToDecimal(row["AMT_EE"]));
            Assert.Equal(3m, System.Convert.ToDecimal(row["AMT_ER"]));
            Assert.Equal("HR (Human Resource)", row["GB1"]);
        }

        [Fact]
        public void OpenEmployeeTableByFilterOfThePayrollReportRunsWithoutTheCostCentreTable()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // BANK_AC_NO on EMPLOYEE is expected to appear in the BANKACCOUNT column.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, DEPARTMENT_CODE, BANK_AC_NO) VALUES ('E1', 'Ali', 'HR', '5140')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, NEW_SALARY) VALUES ('E1', '202403', 3000)");
            Period period = new Period();
            period.Value = "202403";
            period.StartDate = new System.DateTime(2024, 3, 1);
            period.EndDate = new System.DateTime(2024, 3, 31);
            Employee empFrom = new Employee();
            empFrom.Value = "E1";
            Employee empTo = new Employee();
            empTo.Value = "E9";
            Department department = new Department();
            // The department code is passed already quoted, as "'HR'".
            department.Code = "'HR'";
            ReportUtility reportUtil = new ReportUtility();
            reportUtil.GroupBy1 = "";
            reportUtil.GroupBy2 = "";
            // The report name "Payroll" selects the payroll form of the query.
            reportUtil.ReportName = "Payroll";

            DataTable dt = new EmployeeDAL().OpenEmployeeTableByFilter(period, new Cycle(), reportUtil, new List<Department> { department }, new List<Employee> { empFrom, empTo }, new Query(), "", dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("Ali", dt.Rows[0]["EMP_NAME"]);
            // NEW_SALARY comes from the EMPSERV row for period 202403.
            Assert.Equal(3000m, System.Convert.ToDecimal(dt.Rows[0]["NEW_SALARY"]));
            Assert.Equal("5140", dt.Rows[0]["BANKACCOUNT"]);
            // Nothing seeded supplies D_PERCENT, yet the column must still exist in the result,
            // because the DataRow indexer would throw if it were missing; its value is null.
            Assert.Equal(System.DBNull.Value, dt.Rows[0]["D_PERCENT"]);
        }

        [Fact]
        public void OpenTrxTableByFilterGroupsByCompanyThroughTheCompanyCodeCategory()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('LRX', 'COM', 'Lorrerex')");
            // The transaction carries company LRX, and CODE holds LRX under category COM.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, CYCLE, AMT_EE, TRANSTYPE, COMPANY) VALUES ('E1', '202401', 'TRN', 'M', 100, 'ALLOW', 'LRX')");
            Period from = new Period();
            from.Value = "202401";
            Employee emp = new Employee();
            emp.Value = "E1";
            Cycle cycle = new Cycle();
            cycle.sCycle = "M";
            ReportUtility reportUtil = new ReportUtility();
            reportUtil.GroupBy1 = "COMPANY";
            reportUtil.GroupBy2 = "";

            // A list holding the same employee twice, and another holding the same period twice,
            // make single-value ranges. The first Period is left empty.
            DataTable dt = new EmployeeDAL().OpenTrxTableByFilter(new Period(), cycle, reportUtil, new List<Employee> { emp, emp }, new List<Period> { from, from }, new Query(), dbconn);

            // GroupBy1 "COMPANY" is resolved through CODE category COM, giving "LRX (Lorrerex)".
            Assert.Equal("LRX (Lorrerex)", dt.Rows[0]["GB1"]);
        }

        [Fact]
        public void OpenTrxTableByFilterGroupsByTheSecondGroupingWhenTheFirstIsEmpty()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('HR', 'DEP', 'Human Resource')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, CYCLE, AMT_EE, TRANSTYPE, DEPARTMENT) VALUES ('E1', '202401', 'TRN', 'M', 100, 'ALLOW', 'HR')");
            Period from = new Period();
            from.Value = "202401";
            Employee emp = new Employee();
            emp.Value = "E1";
            Cycle cycle = new Cycle();
            cycle.sCycle = "M";
            ReportUtility reportUtil = new ReportUtility();
            reportUtil.GroupBy1 = "";
            // GroupBy1 is empty, so the DEP grouping in GroupBy2 is expected to fill GB1.
            reportUtil.GroupBy2 = "DEP";

            DataTable dt = new EmployeeDAL().OpenTrxTableByFilter(new Period(), cycle, reportUtil, new List<Employee> { emp, emp }, new List<Period> { from, from }, new Query(), dbconn);

            Assert.Equal("HR (Human Resource)", dt.Rows[0]["GB1"]);
        }
    }
}
