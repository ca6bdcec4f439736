/*
 * Two ImportModuleDAL insert checks. An employee's misc row is counted before and after
 * INSERT_EMPMISC, and the bank account from INSERT_BANK is read back through EmployeeBankDAL with
 * the bank name joined from BANKMASTER. A progression with country MALAYSIA is then inserted and
 * read back, and it must keep its location and branch.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ImportModuleDAL_ESTTests
    {
        [Fact]
        public void AnImportedEmployeeGetsItsMiscRowAndItsBankAccount()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKMASTER (BANK_ID, BANK_BRANCH, BANKNAME) VALUES ('DBS', '001', 'DBS Bank')");
            ImportModuleDAL dal = new ImportModuleDAL();
            EMPMISC_OBJ misc = new EMPMISC_OBJ();
            misc.EMP_NO = "E1";
            misc.IR21 = "N";
            // LOAD_EMPMISC returns a row count, so 0 here and 1 after the insert.
            Assert.Equal(0, dal.LOAD_EMPMISC(misc, dbconn));
            dal.INSERT_EMPMISC(misc, dbconn);
            BANK_OBJ bank = new BANK_OBJ();
            bank.EMP_NO = "E1";
            bank.BANK_ID = "DBS";
            bank.BANK_BRANCH = "001";
            bank.BANK_AC_NO = "123-456";
            bank.PERCENT_ = "100";
            bank.IS_DEFAULT = "T";
            dal.INSERT_BANK(bank, dbconn);

            Employee emp = new Employee();
            emp.No = "E1";
            DataTable dt = new DataTable();
            // LoadAllEmployeeBank yields a reader, so DataTable.Load materialises it.
            dt.Load(new EmployeeBankDAL().LoadAllEmployeeBank(emp, dbconn));

            Assert.Equal(1, dal.LOAD_EMPMISC(misc, dbconn));
            Assert.Single(dt.Rows);
            Assert.Equal("DBS Bank", dt.Rows[0]["BANKNAME"]);
            Assert.Equal("123-456", dt.Rows[0]["BANK_AC_NO"]);
            Assert.Equal(100d, Convert.ToDouble(dt.Rows[0]["PERCENT_"]));
            Assert.Equal("T", dt.Rows[0]["IS_DEFAULT"]);
        }

        [Fact]
        public void AMalaysianProgressionKeepsItsLocationAndBranch()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EMPPROS_OBJ pros = new EMPPROS_OBJ();
            pros.EMP_NO = "E1";
            pros.COUNTRY = "MALAYSIA";
            pros.LOCATION = "KL";
            pros.BRANCH = "HQ";
            pros.SALARY_SCALE = "NULL";
            pros.NEW_SALARY = "3000";
            // A chained assignment sets all eight amount fields to "0".
            pros.OLD_SALARY = pros.INCREMENT_AMT = pros.NVC = pros.NVCACCUM = pros.NVCPERCENT = pros.AIPERCENT = pros.ANNUALINC = pros.NVCMAX = "0";

            new ImportModuleDAL().INSERT_EMPPROS(pros, dbconn);

            DataTable dt = new DataTable();
            // This FillTable overload takes null and the table itself, not the ref form used
            // elsewhere.
            dbconn.FillTable("SELECT EMP_NO, LOCATION, BRANCH, NEW_SALARY FROM EMP_PROS", null, dt);
            Assert.Single(dt.Rows);
            Assert.Equal("KL", dt.Rows[0]["LOCATION"]);
            Assert.Equal("HQ", dt.Rows[0]["BRANCH"]);
            Assert.Equal(3000m, dt.Rows[0]["NEW_SALARY"]);
        }
    }
}
