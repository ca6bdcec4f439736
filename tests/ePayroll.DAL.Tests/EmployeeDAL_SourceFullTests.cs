/*
 * Tests three areas of EmployeeDAL. A statutory update copies Employee pass, levy and fund fields
 * onto the EMPLOYEE row. Two graphic-group counts group by CODE description and by company name. A
 * count of employees is taken by occupation code, a date list and a list of fund levies.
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
    public class EmployeeDAL_SourceFullTests
    {
        [Fact]
        public void UpdateEmployeeFromStatutoryRequirementSetsThePassAndFundFieldsWithUnsetDatesAsNull()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // NTL_DATE is seeded with a value that the Employee never sets, and the test expects
            // the update to clear it to DBNull.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, NTL_DATE) VALUES ('E1', '2020-01-01')");
            Employee employee = new Employee();
            employee.No = "E1";
            employee.Nric = "S123";
            employee.Fund_levy = "A1";
            // Old_fund is expected back in the FWL1TOFWL2 column.
            employee.Old_fund = "B2";
            employee.Emp_pass_ac_no = "WP9";
            employee.Workpermit_duration = 24;
            employee.Emp_pass_issue_date = new DateTime(2024, 1, 15);
            employee.Employer_cpf_ref = "200012345A";
            employee.Dependent_child = "1";

            new EmployeeDAL().UpdateEmployeeFromStatutoryRequirement(employee, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM EMPLOYEE", null, dt);
            DataRow row = dt.Rows[0];
            Assert.Equal("S123", row["NEW_IC"]);
            Assert.Equal("A1", row["FUND_LEVY"]);
            Assert.Equal("B2", row["FWL1TOFWL2"]);
            Assert.Equal("WP9", row["EMP_PASS_AC_NO"]);
            // The duration is compared as text, so the check passes whether the column reads back
            // as a number or a string.
            Assert.Equal("24", row["WORKPERMIT_DURATION"].ToString());
            Assert.Equal(new DateTime(2024, 1, 15), row["EMP_PASS_ISSUE_DATE"]);
            Assert.Equal(DBNull.Value, row["NTL_DATE"]);
            Assert.Equal("200012345A", row["EMPLOYER_CPF_REF"]);
            Assert.Equal("1", row["DEPENDENT_CHILD"]);
        }

        [Fact]
        public void TheGraphicGroupCountsOverTheLastPaymentDateKeepToTheGroupsSearchParam()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Both employees lack a last payment date and share company ACME, yet each query is
            // expected to count only E1, in department IT.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, DEPARTMENT_CODE, COMPANY_CODE) VALUES ('E1', 'IT', 'ACME'), ('E2', 'HR', 'ACME')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, [DESC]) VALUES ('DEP', 'IT', 'Info Tech')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode, CompanyName) VALUES ('ACME', 'Acme')");
            GraphicGroup graphicgroup = new GraphicGroup();
            graphicgroup.ReportType = "LAST_PAYMENT_DATE";
            graphicgroup.GroupBy.SearchType = "DEP";
            // SearchParam IT is the group value that narrows both counts, including the company
            // count.
            graphicgroup.GroupBy.SearchParam = "IT";
            graphicgroup.PeriodFrom.StartDate = new DateTime(2024, 1, 1);
            graphicgroup.PeriodTo.EndDate = new DateTime(2024, 12, 31);
            EmployeeDAL dal = new EmployeeDAL();

            DataTable byCode = dal.LoadCodeDescriptionandSumRowbyGraphicGroupUXQuery(new Query(), graphicgroup, dbconn);
            DataTable byCompany = dal.LoadCompanyNameandSumRowbyGraohpicGroupandUXQuery(new Query(), graphicgroup, dbconn);

            Assert.Single(byCode.Rows);
            // ITEM is the CODE description of IT, and AMT is the number of employees counted for
            // it.
            Assert.Equal("Info Tech", byCode.Rows[0]["ITEM"]);
            Assert.Equal(1, Convert.ToInt32(byCode.Rows[0]["AMT"]));
            Assert.Single(byCompany.Rows);
            // Both employees belong to ACME, so a company count of 1 shows the department search
            // still applies here.
            Assert.Equal(1, Convert.ToInt32(byCompany.Rows[0]["AMT"]));
        }

        [Fact]
        public void GetRowCountbyDatesandCodeandQueryandFundlevysCountsTheEmployeesOfTheListedLevies()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, OCCUPATION_CODE, HIRED_DATE, FUND_LEVY) VALUES ('E1', 'CLK', '2023-01-02', 'A1'), ('E2', 'CLK', '2023-01-02', 'B2')");
            // APY_MSG Y on occupation code CLK matches code.ApyMsg, and its CATEGORY OCU matches
            // code.Category.Code.
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, APY_MSG) VALUES ('CLK', 'OCU', 'Y')");
            Code code = new Code();
            code.ApyMsg = "Y";
            code.Category.Code = "OCU";
            FundLevy levy = new FundLevy();
            levy.Code = "A1";
            // The list holds 31 January and then 1 January 2024; both employees were hired on 2
            // January 2023, before either date.
            List<DateTime> dates = new List<DateTime> { new DateTime(2024, 1, 31), new DateTime(2024, 1, 1) };

            int count = new EmployeeDAL().GetRowCountbyDatesandCodeandQueryandFundlevys(dates, code, new Query(), new List<FundLevy> { levy }, dbconn);

            // Only E1's levy A1 is in the list, so the count is 1, and E2 with B2 is left out.
            Assert.Equal(1, count);
        }
    }
}
