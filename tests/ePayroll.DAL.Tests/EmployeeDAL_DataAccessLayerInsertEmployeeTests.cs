/*
 * Checks the Indonesia path of EmployeeDAL.InsertEmployeeLorrevex. With LoginCountry INDONESIA,
 * the marital status is expected in TAX_STATUS as well. The new identity comes back through the
 * ref argument.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_DataAccessLayerInsertEmployeeTests
    {
        [Fact]
        public void InsertEmployeeLorrevexSavesTheEmployeeWithTheTaxStatusOfIndonesiaAndGivesItsID()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Row E0 takes identity 1, so the inserted employee must get 2. The employee number is
            // never set, which is why the row is read back by ID.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E0')");
            Employee employee = new Employee();
            employee.EmpName = "Budi";
            employee.Nric = "3171";
            employee.Hireddate = "2024-02-01";
            employee.MaritalStatus.Value = "K1";
            employee.Esetup0.LoginCountry = "INDONESIA";
            EmployeeCostCentre costCentre = new EmployeeCostCentre();
            costCentre.CostCentre.Value = "CC2";
            employee.EmployeeCostCentre.Add(costCentre);
            Bank bank = new Bank();
            bank.ID = "BCA";
            bank.Bank_Branch = "JK01";
            employee.Bank.Add(bank);
            int identity = 0;

            new EmployeeDAL().InsertEmployeeLorrevex(employee, ref identity, dbconn);

            Assert.Equal(2, identity);
            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM EMPLOYEE WHERE ID = 2", null, dt);
            DataRow row = dt.Rows[0];
            Assert.Equal("Budi", row["EMP_NAME"]);
            Assert.Equal("3171", row["NEW_IC"]);
            Assert.Equal(new System.DateTime(2024, 2, 1), row["HIRED_DATE"]);
            Assert.Equal("K1", row["MARITAL_STATUS"]);
            // TAX_STATUS must equal MARITAL_STATUS ("K1"); this copy is what the INDONESIA login
            // country is expected to produce.
            Assert.Equal("K1", row["TAX_STATUS"]);
            Assert.Equal("CC2", row["COST_CENTRE_CODE"]);
            Assert.Equal("BCA", row["BANK_ID"]);
            Assert.Equal("JK01", row["BANK_BRANCH_CODE"]);
            // EmpPhoto was never set, so PHOTOGRAPH must be stored as null and not as an empty
            // array.
            Assert.Equal(System.DBNull.Value, row["PHOTOGRAPH"]);
        }
    }
}
