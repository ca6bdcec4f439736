/*
 * Exercises two EmployeeDAL paths: saving a new employee and reading it back joined with its
 * service row for a period, and the thrift loan report filtered by company and employee lists.
 * Both tests seed through StandInDatabase.Execute and read through the DAL on the same connection.
 * The first test also queries EMPLOYEE directly with FillTable for the columns it checks outside
 * the information query.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_IXVIVIKTests
    {
        [Fact]
        public void InsertEmployeeDBSavesTheItemThatGetEmployeeInformationByEmpNoReadsWithThePeriodsService()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // This service row carries the category, cost centre, department and salary that the
            // read-back expects. Those values therefore come from EMPSERV for period 202403, not
            // from the inserted item.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, CATEGORY, COST_CENTRE, DEPARTMENT, NEW_SALARY) VALUES ('E1', '202403', 'STAFF', 'CC1', 'HR', 3000)");
            EmployeeInserItem item = new EmployeeInserItem();
            item.EItem.EmpNo = "E1";
            item.EItem.EmpName = "Ali bin Abu";
            // The hired date goes in as text and is asserted below as the DateTime 2 January 2024.
            item.EItem.Hireddate = "2024-01-02";
            item.EItem.MiddleName = "bin";
            item.EItem.MAIDEN_NAME = "Abu";
            item.EItem.Spoken2 = "MS";
            item.EItem.Spoken3 = "EN";
            item.EItem.EmpPhoto = new byte[] { 9 };
            item.CompanyCode = "LRX";
            item.PayGroup = "G1";
            item.PayType = "M";
            item.IsChgangeFund = true;

            new EmployeeDAL().InsertEmployeeDB(item, "MALAYSIA", dbconn);

            EmployeeQueryItem query = new EmployeeQueryItem();
            query.EmpNo = "E1";
            query.Period = "202403";
            DataRow row = new EmployeeDAL().GetEmployeeInformationByEmpNo(query, dbconn).Rows[0];
            Assert.Equal("E1", row["EMP_NO"]);
            // The mixed-case name comes back upper-cased, while MAIDEN_NAME, checked further down,
            // keeps the case it was given.
            Assert.Equal("ALI BIN ABU", row["EMP_NAME"]);
            Assert.Equal(new System.DateTime(2024, 1, 2), row["HIRED_DATE"]);
            Assert.Equal("G1", row["PAY_GROUP"]);
            Assert.Equal("M", row["PAY_TYPE"]);
            Assert.Equal("LRX", row["COMPANYCODE"]);
            Assert.Equal("STAFF", row["CATEGORY_CODE"]);
            Assert.Equal("CC1", row["COST_CENTRE_CODE"]);
            Assert.Equal("HR", row["DEPARTMENT_CODE"]);
            // 3000 is the NEW_SALARY of the seeded service row, read back under the name
            // BASIC_SALARY.
            Assert.Equal(3000m, System.Convert.ToDecimal(row["BASIC_SALARY"]));
            // IsChgangeFund set to true is read back as the text 1.
            Assert.Equal("1", row["IS_CHG_FUND"].ToString());
            DataTable saved = new DataTable();
            dbconn.FillTable("SELECT SPOKEN_2, SPOKEN_3, MAIDEN_NAME, PHOTOGRAPH FROM EMPLOYEE", null, saved);
            Assert.Equal("MS", saved.Rows[0]["SPOKEN_2"]);
            Assert.Equal("EN", saved.Rows[0]["SPOKEN_3"]);
            Assert.Equal("Abu", saved.Rows[0]["MAIDEN_NAME"]);
            // The one-byte photo array is compared by content.
            Assert.Equal(new byte[] { 9 }, saved.Rows[0]["PHOTOGRAPH"]);
        }

        [Fact]
        public void TMSThriftLoanListsTheLoansOfAPreQuotedEmployeeListHoldingAnApostrophe()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E3 has company ACME and department HR, the same as E1, so only the employee list can
            // keep it out of the result.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, COMPANY_CODE, DEPARTMENT_CODE) VALUES ('E1', 'Ali', 'ACME', 'ACME', 'HR'), ('O''NEIL', 'Neil', 'BETA', 'BETA', 'HR'), ('E3', 'Chan', 'ACME', 'ACME', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, COMPANY, DEPARTMENT) VALUES ('E1', '202403', 'ACME', 'HR'), ('O''NEIL', '202403', 'BETA', 'HR'), ('E3', '202403', 'ACME', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO THRIFTLOAN (EMP_NO, SUBSCRIPT, LOAN, INTEREST, DEPOSIT, [TOTAL]) VALUES ('E1', 10, 100, 1, 5, 116), ('O''NEIL', 20, 200, 2, 6, 228), ('E3', 30, 300, 3, 7, 340)");
            // Company and EmpFrom each hold two values already joined by quote, comma, quote. The
            // employee number containing an apostrophe is given with the apostrophe undoubled.
            ReportUtility reportUtil = new ReportUtility { GroupBy1 = "", GroupBy2 = "", Company = "ACME','BETA", DepFrom = "HR", EmpFrom = "E1','O'NEIL", OrderBy = "EMP_NO" };

            DataTable dt = new EmployeeDAL().TMSThriftLoan(new Period { Value = "202403" }, reportUtil, new Query(), dbconn);

            // Two rows come back: E1 and the apostrophe employee, with E3 left out by the employee
            // list. OrderBy EMP_NO puts E1 first.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            Assert.Equal("O'NEIL", dt.Rows[1]["EMP_NO"]);
            // 228 is the seeded TOTAL of the second thrift row (20 + 200 + 2 + 6).
            Assert.Equal(228m, System.Convert.ToDecimal(dt.Rows[1]["TOTAL"]));
        }
    }
}
