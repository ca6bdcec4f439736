/*
 * Inserts the same employer bank once for Malaysia and once for Singapore, then updates the first.
 * It checks that LoadDataForEmployerBank returns only the Malaysian row with a pipe-joined
 * DataValueField, and that IsUsedEmployee counts the employee who uses its bank code.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployerBankDALTests
    {
        [Fact]
        public void MalaysianEmployerBanksLoadWithTheCompanyInTheValueField()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, ER_BANK_CODE) VALUES ('E1', 'ER1')");
            EmployerBankDAL dal = new EmployerBankDAL();
            EmployerBankSetup bank = new EmployerBankSetup();
            bank.ER_BANK_CODE = "ER1";
            bank.BANK_ID = "MBB";
            bank.BANK_BRANCH = "KL01";
            bank.BANK_NAME = "Maybank";
            bank.CompanyName = "Lorrerex";
            bank.ACCOUNT_NO = "111";
            bank.COUNTRY = "MALAYSIA";
            dal.Insert(bank, dbconn);
            bank.COUNTRY = "SINGAPORE";
            dal.Insert(bank, dbconn);
            // ID 1 is the first insert, the Malaysian one, and COUNTRY is set back to MALAYSIA so
            // the update keeps it there.
            bank.ID = "1";
            bank.COUNTRY = "MALAYSIA";
            // The new account number has a trailing space, which does not appear in
            // DataValueField.
            bank.ACCOUNT_NO = "222 ";
            dal.Update(bank, dbconn);

            DataTable dt = dal.LoadDataForEmployerBank(bank, dbconn);

            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal(1, Convert.ToInt32(row["ID"]));
            Assert.Equal("ER1", row["ER_BANK_CODE"]);
            Assert.Equal("KL01", row["BANK_BRANCH"]);
            Assert.Equal("Lorrerex", row["CompanyName"]);
            // DataValueField joins account number, company name and bank ID with '|': 222,
            // Lorrerex and MBB.
            Assert.Equal("222|Lorrerex|MBB", row["DataValueField"]);
            Assert.Equal(1, dal.IsUsedEmployee(bank, dbconn));
        }
    }
}
