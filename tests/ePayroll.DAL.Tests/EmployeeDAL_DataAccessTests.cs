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
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('FN', 'DEP', 'Finance')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E1', 'LRX', 'IT')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E2', 'LRX', 'IT')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE, DEPARTMENT_CODE, LAST_PAYMENT_DATE) VALUES ('E3', 'LRX', 'HR', '2024-06-30')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE, DEPARTMENT_CODE, LAST_PAYMENT_DATE) VALUES ('E4', 'LRX', 'FN', '2023-06-30')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E5', 'OTHER', 'FN')");
            Category category = new Category();
            category.Code = "DEP";
            Company company = new Company();
            company.Code = "LRX";
            Period period = new Period();
            period.FirstDateOfYear = "2024-01-01";

            DataTable dt = new EmployeeDAL().LoadEmployeeByCodeTypeAndCompanyCode(category, company, period, new Query(), dbconn);

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("HR", dt.Rows[0]["CODE"]);
            Assert.Equal("Human Resource", dt.Rows[0]["DESC"]);
            Assert.Equal("IT", dt.Rows[1]["CODE"]);
            Assert.Equal("Information", dt.Rows[1]["DESC"]);
        }
    }
}
