/*
 * Checks EmployeeDAL lookups that list codes in use by current staff, and the staff movement
 * report. Each test seeds CODE rows and employee rows on its own connection, then checks which
 * codes or rows survive the company and last-payment filters. Descriptions are joined in from CODE
 * by category.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_DataAccessTests
    {
        [Fact]
        public void LoadEmployeeByCodeTypeAndCompanyCodeListsTheCodesInUseByTheCompanysCurrentStaff()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('HR', 'DEP', 'Human Resource')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('IT', 'DEP', 'Information')");
            // FN exists as a DEP code, but no current LRX employee uses it.
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('FN', 'DEP', 'Finance')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E1', 'LRX', 'IT')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E2', 'LRX', 'IT')");
            // E3 was last paid in 2024, on or after the year start, so HR still counts.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE, DEPARTMENT_CODE, LAST_PAYMENT_DATE) VALUES ('E3', 'LRX', 'HR', '2024-06-30')");
            // E4 was last paid in 2023, before FirstDateOfYear, so FN is dropped on this row.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE, DEPARTMENT_CODE, LAST_PAYMENT_DATE) VALUES ('E4', 'LRX', 'FN', '2023-06-30')");
            // E5 works in FN but belongs to company OTHER, so it cannot bring FN back.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E5', 'OTHER', 'FN')");
            Category category = new Category();
            category.Code = "DEP";
            Company company = new Company();
            company.Code = "LRX";
            Period period = new Period();
            // Current staff are those with no LAST_PAYMENT_DATE or one on or after this date.
            period.FirstDateOfYear = "2024-01-01";

            DataTable dt = new EmployeeDAL().LoadEmployeeByCodeTypeAndCompanyCode(category, company, period, new Query(), dbconn);

            // Two rows, HR then IT, in code order. IT appears once although both E1 and E2 use it.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("HR", dt.Rows[0]["CODE"]);
            Assert.Equal("Human Resource", dt.Rows[0]["DESC"]);
            Assert.Equal("IT", dt.Rows[1]["CODE"]);
            Assert.Equal("Information", dt.Rows[1]["DESC"]);
        }

        [Fact]
        public void LoadEmployeeByCodeTypeAndTenureServiceListsTheTenuresOfTheCurrentStaff()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('PERM', 'TEN', 'Permanent')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('CONT', 'TEN', 'Contract')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE) VALUES ('E1', 'LRX')");
            // E2 was last paid before StartDate, so its tenure CONT must be excluded.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE, LAST_PAYMENT_DATE) VALUES ('E2', 'LRX', '2023-06-30')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (EMP_NO, TENURE_SERV) VALUES ('E1', 'PERM')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (EMP_NO, TENURE_SERV) VALUES ('E2', 'CONT')");
            Category category = new Category();
            category.Code = "TEN";
            Period period = new Period();
            // Here the cut-off is StartDate, not FirstDateOfYear. No company is passed to this
            // lookup.
            period.StartDate = new System.DateTime(2024, 1, 1);

            DataTable dt = new EmployeeDAL().LoadEmployeeByCodeTypeAndTenureService(category, period, new Query(), dbconn);

            // Only E1's PERM remains, with its CODE description.
            Assert.Single(dt.Rows);
            Assert.Equal("PERM", dt.Rows[0]["CODE"]);
            Assert.Equal("Permanent", dt.Rows[0]["DESC"]);
        }

        [Fact]
        public void OpenStaffMovementListsTheServiceRowsOfTheCompanysStaff()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('HR', 'DEP', 'Human Resource')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('EX', 'CAT', 'Executive')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE) VALUES ('E1', 'LRX')");
            // E2 belongs to OTHER, so its EMPSERV row must not appear for company LRX.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE) VALUES ('E2', 'OTHER')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, DEPARTMENT, CATEGORY) VALUES ('E1', '202401', 'HR', 'EX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, DEPARTMENT, CATEGORY) VALUES ('E2', '202401', 'HR', 'EX')");
            Company company = new Company();
            company.Code = "LRX";
            ReportUtility reportutil = new ReportUtility();
            reportutil.GroupBy1 = "DEP";
            // The two groupings come back as columns named DEP and CAT, each labelled "code
            // (description)".
            reportutil.GroupBy2 = "CAT";
            Period period = new Period();
            period.Value = "202401";

            // The same period is given as both ends of the range, covering 202401 only.
            DataTable dt = new EmployeeDAL().OpenStaffMovement(company, reportutil, new Query(), period, new List<Period> { period, period }, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            Assert.Equal("HR (Human Resource)", dt.Rows[0]["DEP"]);
            Assert.Equal("EX (Executive)", dt.Rows[0]["CAT"]);
        }
    }
}
