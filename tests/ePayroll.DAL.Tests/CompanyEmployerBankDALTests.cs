/*
 * Tests CompanyEmployerBankDAL. Employer bank setups are inserted for two companies, and the first
 * is moved to another bank, branch and account by its ID. Loading by country and company joins
 * BANKMASTER for the bank name of the updated bank. The file also checks how many employees use
 * the employer bank code and deletes by ID, leaving the other setup.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CompanyEmployerBankDALTests
    {
        [Fact]
        public void InsertUpdateThenLoadByCountryAndCompanyJoinsTheBankName()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKMASTER (BANK_ID, BANK_BRANCH, BANKNAME) VALUES ('MBB', 'KL01', 'Maybank')");
            // This second bank, on its own branch, is the one the update switches to, so the name
            // joined in follows the update.
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKMASTER (BANK_ID, BANK_BRANCH, BANKNAME) VALUES ('CIMB', 'KL02', 'CIMB Bank')");
            // One employee uses employer bank code ER1, and IsUsedEmployee is expected to count
            // that employee.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, ER_BANK_CODE) VALUES ('E1', 'ER1')");
            CompanyEmployerBankDAL dal = new CompanyEmployerBankDAL();
            EmployerBankSetup bank = new EmployerBankSetup { ER_BANK_CODE = "ER1", BANK_ID = "MBB", BANK_BRANCH = "KL01", ACCOUNT_NO = "111", COUNTRY = "MALAYSIA", COMPANYCODE = "LRX" };
            // The assertion expects Insert to return 0 on success.
            Assert.Equal(0, dal.Insert(bank, dbconn));
            dal.Insert(new EmployerBankSetup { ER_BANK_CODE = "ER2", BANK_ID = "MBB", BANK_BRANCH = "KL01", ACCOUNT_NO = "222", COUNTRY = "MALAYSIA", COMPANYCODE = "ABC" }, dbconn);
            // ID 1 is the first setup only if the table starts empty. Update finds the row by this
            // ID.
            bank.ID = "1"; bank.BANK_ID = "CIMB"; bank.BANK_BRANCH = "KL02"; bank.ACCOUNT_NO = "333";
            dal.Update(bank, dbconn);

            DataTable dt = dal.LoadByCountryAndCompanyCodoe("MALAYSIA", "LRX", dbconn);

            Assert.Single(dt.Rows);
            DataRow r = dt.Rows[0];
            Assert.Equal("ER1", r["ER_BANK_CODE"]);
            Assert.Equal("CIMB", r["BANK_ID"]);
            Assert.Equal("KL02", r["BANK_BRANCH"]);
            Assert.Equal("333", r["ACCOUNT_NO"]);
            Assert.Equal("CIMB Bank", r["BANK_NAME"]);
            // Exactly one EMPLOYEE row refers to ER1, so the count is 1.
            Assert.Equal(1, dal.IsUsedEmployee(bank, dbconn));
            dal.Delete(bank, dbconn);
            // LoadById takes the numeric ID. After deleting row 1, the other company's row 2
            // remains.
            Assert.Empty(dal.LoadById(1, dbconn).Rows);
            Assert.Single(dal.LoadById(2, dbconn).Rows);
        }
    }
}
