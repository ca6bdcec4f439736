/*
 * Checks that EmployeeDAL.InsertEmployeeLorrevexNoAutoGenerateEmpNo stores the employee number the
 * caller gives and writes the new row's identity into its ref argument. A helper builds a fully
 * populated Employee. The test inserts two of them on one connection. It then reads them back,
 * once through GetEmpNoByIC and once by raw SQL, to check how each field maps to a column.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_DataAccessEmployeeNumbersTests
    {
        /// <summary>
        /// Builds an Employee with every field the insert is expected to map; only the number and
        /// NRIC vary, so two calls give two distinct rows. The cost centre and the bank go into
        /// lists, yet the test expects each single entry to land in flat EMPLOYEE columns.
        /// </summary>
        private static Employee NewEmployee(string no, string nric)
        {
            Employee employee = new Employee();
            employee.No = no;
            employee.EmpName = "Ali";
            employee.Nric = nric;
            employee.Hireddate = "2024-01-02";
            employee.Sex.Value = "M";
            employee.Company.Code = "LRX";
            employee.PayGroup.Code = "G1";
            employee.Department.Value = "HR";
            employee.LocalForeigner = "L";
            employee.Esetup0.LoginCountry = "MALAYSIA";
            employee.EmpPhoto = new byte[] { 7, 8 };
            EmployeeCostCentre costCentre = new EmployeeCostCentre();
            costCentre.CostCentre.Value = "CC1";
            employee.EmployeeCostCentre.Add(costCentre);
            Bank bank = new Bank();
            bank.ID = "MBB";
            bank.Bank_Branch = "KL01";
            employee.Bank.Add(bank);
            return employee;
        }

        [Fact]
        public void InsertEmployeeLorrevexNoAutoGenerateEmpNoSavesTheEmployeeAndGivesItsID()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmployeeDAL dal = new EmployeeDAL();
            // Both ids start at 0, so an insert that never writes its ref argument fails the
            // asserts below.
            int first = 0;
            int second = 0;

            dal.InsertEmployeeLorrevexNoAutoGenerateEmpNo(NewEmployee("E1", "800101-01-1111"), ref first, dbconn);
            dal.InsertEmployeeLorrevexNoAutoGenerateEmpNo(NewEmployee("E2", "800101-01-2222"), ref second, dbconn);

            // Identities 1 and 2 show the ids count up from an empty EMPLOYEE table, one per
            // insert, in call order.
            Assert.Equal(1, first);
            Assert.Equal(2, second);
            // Finds the second row by its NRIC, which shows the IC was stored and that
            // GetEmpNoByIC returns EMP_NO in its first row.
            Assert.Equal("E2", dal.GetEmpNoByIC("800101-01-2222", dbconn).Rows[0]["EMP_NO"]);
            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM EMPLOYEE WHERE EMP_NO = 'E1'", null, dt);
            DataRow row = dt.Rows[0];
            Assert.Equal("Ali", row["EMP_NAME"]);
            // Hireddate goes in as the string "2024-01-02" but comes back as a DateTime, so the
            // insert must convert it.
            Assert.Equal(new System.DateTime(2024, 1, 2), row["HIRED_DATE"]);
            Assert.Equal("M", row["SEX"]);
            Assert.Equal("LRX", row["COMPANYCODE"]);
            Assert.Equal("G1", row["PAY_GROUP"]);
            Assert.Equal("HR", row["DEPARTMENT_CODE"]);
            Assert.Equal("CC1", row["COST_CENTRE_CODE"]);
            Assert.Equal("MBB", row["BANK_ID"]);
            Assert.Equal("KL01", row["BANK_BRANCH_CODE"]);
            Assert.Equal("L", row["LOCAL_INDICATOR"]);
            // The photo bytes are stored as given. In the Indonesia insert test, where no photo is
            // set, PHOTOGRAPH is expected to be null instead.
            Assert.Equal(new byte[] { 7, 8 }, row["PHOTOGRAPH"]);
        }
    }
}
