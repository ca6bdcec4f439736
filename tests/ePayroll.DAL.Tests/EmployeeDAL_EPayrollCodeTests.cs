/*
 * Checks more EmployeeDAL loaders. The status counts take a pre-quoted employee list and a date
 * range. The other tests list employees for payslip emails, give each employee its company name,
 * and build the union listing report. Each test seeds only the tables its method reads and passes
 * empty Category, Company or Query objects where no filter is wanted. Two tests pass lists that
 * hold an employee number with an unescaped apostrophe. One expects the list fully quoted, the
 * other with the outer quotes left off for the DAL to add.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_EPayrollCodeTests
    {
        [Fact]
        public void GetEmployeeStatusByPeriodCountsTheActiveNewLastPaidAndResignedOfTheListedEmployees()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, HIRED_DATE, TERMINATION_DATE, LAST_PAYMENT_DATE) VALUES ('E1', '2020-01-01', NULL, NULL)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, HIRED_DATE, TERMINATION_DATE, LAST_PAYMENT_DATE) VALUES ('E2', '2024-03-10', NULL, NULL)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, HIRED_DATE, TERMINATION_DATE, LAST_PAYMENT_DATE) VALUES ('E3', '2020-01-01', '2024-02-20', '2024-03-05')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, HIRED_DATE, TERMINATION_DATE, LAST_PAYMENT_DATE) VALUES ('E4', '2020-01-01', '2024-03-15', '2024-03-15')");
            // E5 has the same dates as E1 but is not in the EMPCODE list. If the list were
            // ignored, ACTIVE would count it and become 2.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, HIRED_DATE, TERMINATION_DATE, LAST_PAYMENT_DATE) VALUES ('E5', '2020-01-01', NULL, NULL)");
            Casual casual = new Casual();
            casual.EMPCODE = "'E1','E2','E3','E4'";
            // BEGINDDATE and ENDDATE are plain yyyy-MM-dd strings bounding March 2024.
            casual.BEGINDDATE = "2024-03-01";
            casual.ENDDATE = "2024-03-31";

            DataRow row = new EmployeeDAL().GetEmployeeStatusByPeriod(casual, dbconn).Rows[0];

            // The four listed employees are set up so that each counter is expected to be exactly
            // 1.
            Assert.Equal(1, System.Convert.ToInt32(row["ACTIVE"]));
            Assert.Equal(1, System.Convert.ToInt32(row["NEWHIRED"]));
            Assert.Equal(1, System.Convert.ToInt32(row["LASTPAY"]));
            Assert.Equal(1, System.Convert.ToInt32(row["RESIGN"]));
        }

        [Fact]
        public void GetEmployeeStatusByPeriodCountsAListedEmployeeWhoseNumberHoldsAnApostrophe()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, HIRED_DATE, TERMINATION_DATE, LAST_PAYMENT_DATE) VALUES ('E1', '2020-01-01', NULL, NULL), ('O''NEIL', '2020-01-01', NULL, NULL)");
            // Both listed employees are active, so ACTIVE must be 2. That holds only if O'NEIL in
            // the list still matches its EMPLOYEE row.
            Casual casual = new Casual { EMPCODE = "'E1','O'NEIL'", BEGINDDATE = "2024-03-01", ENDDATE = "2024-03-31" };

            DataRow row = new EmployeeDAL().GetEmployeeStatusByPeriod(casual, dbconn).Rows[0];

            Assert.Equal(2, System.Convert.ToInt32(row["ACTIVE"]));
        }

        [Fact]
        public void LoadEmpNoAndNameForEmailPayslipWithNoCompanyOrGroupListsThoseWithAPayslip()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, EMAIL_AC_NO) VALUES ('E1', 'Ali', 'ACME', 'ali@acme.com')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E2', 'Bee', 'ACME')");
            StandInDatabase.Execute(dbconn, "INSERT INTO TPAYSLIP (EMPCODE, PERIOD, CYCLE) VALUES ('E1', '202403', '1')");
            // The empty Category and Company objects apply no company or group filter. Period,
            // FirstDateOfYear, sPeriod and sCycle pick the payslip run.
            Period period = new Period { FirstDateOfYear = "2024-01-01", sPeriod = "202403", sCycle = "1" };

            DataTable dt = new EmployeeDAL().LoadEmpNoAndNameForEmailPayslip(new Category(), new Category(), new Company(), period, new Query(), dbconn);

            // E2 has no TPAYSLIP row for 202403 cycle 1, so only E1 is listed. Its employee number
            // comes back in the CODE column.
            Assert.Single(dt.Rows);
            Assert.Equal("E1", dt.Rows[0]["CODE"]);
            Assert.Equal("ali@acme.com", dt.Rows[0]["EMAIL_AC_NO"]);
        }

        [Fact]
        public void LoadCompanyCodeGivesEachEmployeesCompanyItsOwnName()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode, CompanyName) VALUES ('ACME', 'Acme'), ('BETA', 'Beta')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE) VALUES ('E1', 'ACME'), ('E2', 'BETA')");
            Period period = new Period();
            period.FirstDateOfYear = "2024-01-01";

            DataTable dt = new EmployeeDAL().LoadCompanyCode(period, new Query(), dbconn);

            Assert.Equal(2, dt.Rows.Count);
            // Each row's COMPANYNAME must come from its own COMPANYCODE, not one name repeated for
            // every employee.
            Assert.Equal("Acme", dt.Select("COMPANYCODE = 'ACME'")[0]["COMPANYNAME"]);
            Assert.Equal("Beta", dt.Select("COMPANYCODE = 'BETA'")[0]["COMPANYNAME"]);
        }

        [Fact]
        public void LoadUnionListingReportGroupedOnlyByTheSecondGroupingListsItsMembers()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, SEX, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E1', 'Ali', 'M', 'ACME', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, COMPANY, DEPARTMENT) VALUES ('E1', '202403', 'ACME', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, AMT_EE, COMPANY, DEPARTMENT) VALUES ('E1', '202403', '1', 'UNION', 12, 'ACME', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('HR', 'Human Resource', 'DEP')");
            // GroupBy1 is empty and GroupBy2 is DEP, so only the second grouping column is filled.
            // The report reads UNION pay rows for company ACME, department HR and employee E1.
            ReportUtility reportUtil = new ReportUtility { GroupBy1 = "", GroupBy2 = "DEP", Company = "ACME", DepFrom = "HR", EmpFrom = "E1", Paycode = "UNION", OrderBy = "EMP_NO" };

            DataTable dt = new EmployeeDAL().LoadUnionListingReport(new Period { Value = "202403" }, new Cycle { sCycle = "1" }, reportUtil, new Query(), dbconn);

            Assert.Single(dt.Rows);
            // GB2 joins the department code with its CODE description in brackets.
            Assert.Equal("HR (Human Resource)", dt.Rows[0]["GB2"]);
            Assert.Equal(12m, System.Convert.ToDecimal(dt.Rows[0]["AMT_EE"]));
        }

        [Fact]
        public void LoadUnionListingReportListsThePreQuotedEmployeesOfAnApostropheName()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, SEX, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E1', 'Ali', 'M', 'ACME', 'HR'), ('O''NEIL', 'Neil', 'M', 'BETA', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, COMPANY, DEPARTMENT) VALUES ('E1', '202403', 'ACME', 'HR'), ('O''NEIL', '202403', 'BETA', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, AMT_EE, COMPANY, DEPARTMENT) VALUES ('E1', '202403', '1', 'UNION', 12, 'ACME', 'HR'), ('O''NEIL', '202403', '2', 'UNION', 15, 'BETA', 'HR')");
            // Company and EmpFrom are lists without their outer quotes, which the DAL adds.
            // EmpFrom also holds O'NEIL with its apostrophe not doubled.
            ReportUtility reportUtil = new ReportUtility { GroupBy1 = "", GroupBy2 = "", Company = "ACME','BETA", DepFrom = "HR", EmpFrom = "E1','O'NEIL", Paycode = "UNION", OrderBy = "EMP_NO" };

            // The cycle list covers cycles 1 and 2, so O'NEIL's cycle-2 row of 15 is included.
            DataTable dt = new EmployeeDAL().LoadUnionListingReport(new Period { Value = "202403" }, new Cycle { sCycle = "1','2" }, reportUtil, new Query(), dbconn);

            Assert.Equal(2, dt.Rows.Count);
            // Ordered by EMP_NO, E1 sorts before O'NEIL, so O'NEIL is the second row.
            Assert.Equal("O'NEIL", dt.Rows[1]["EMP_NO"]);
            Assert.Equal(15m, System.Convert.ToDecimal(dt.Rows[1]["AMT_EE"]));
        }
    }
}
