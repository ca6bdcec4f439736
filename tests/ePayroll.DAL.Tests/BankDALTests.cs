/*
 * Tests BankDAL in two parts. Bank master rows are created with InsertLORREVEX, changed with
 * UpdateLORREVEX, and read by AutoID or by a bank-id pattern, country and row range. Settlement
 * accounts are stored with InsertSettlement and read with LoadSettlement, together with each
 * matching employee's account and net pay for a period. NewBank fills the fields the inserts use,
 * giving every bank Malaysia as both its country and its address country.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class BankDALTests
    {
        private static Bank NewBank(string id, string branch, string name)
        {
            Bank bank = new Bank();
            bank.ID = id;
            bank.Bank_Branch = branch;
            bank.BankName = name;
            bank.Country.Name = "MALAYSIA";
            bank.Address.Country.Name = "MALAYSIA";
            bank.IBG_BANKCODE = "MBBEMYKL";
            // The account-number length is held as a string and is read back in the CHK_AC_NO_LEN
            // column.
            bank.AccountNoLengh = "12";
            return bank;
        }

        [Fact]
        public void InsertLORREVEXUpdateLORREVEXThenLoadByAutoIDAndByRowRange()
        {
            DbConnect dbconn = StandInDatabase.Open();
            BankDAL dal = new BankDAL();
            dal.InsertLORREVEX(NewBank("7199", "001", "Maybank"), dbconn);
            dal.InsertLORREVEX(NewBank("7144", "002", "CIMB"), dbconn);
            Bank bank = NewBank("7199", "001", "Maybank Berhad");
            // AutoID 1 is the first bank inserted (7199). UpdateLORREVEX selects its row by
            // AutoID, so the new name and account length land on that bank.
            bank.AutoID = "1";
            bank.AccountNoLengh = "14";

            dal.UpdateLORREVEX(bank, dbconn);
            DataTable byId = dal.LoadByAutoID(bank, dbconn);
            RowRange range = new RowRange();
            range.Start = "1";
            range.End = "1";
            // The ID becomes the pattern 7%, which matches both 7199 and 7144. With the range 1 to
            // 1 only one row is returned, and 7144 is expected as that row rather than 7199, the
            // first inserted.
            bank.ID = "7%";
            DataTable firstPage = dal.LoadByBankIDandCountryNameandRowRange(bank, range, dbconn);

            Assert.Single(byId.Rows);
            Assert.Equal("Maybank Berhad", byId.Rows[0]["BANKNAME"]);
            Assert.Equal("14", byId.Rows[0]["CHK_AC_NO_LEN"]);
            Assert.Equal("MBBEMYKL", byId.Rows[0]["IBG_BANKCODE"]);
            Assert.Single(firstPage.Rows);
            Assert.Equal("7144", firstPage.Rows[0]["BANK_ID"]);
        }

        [Fact]
        public void LoadSettlementOfABankJoinsTheEmployeesAccountsAndNett()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E01', 'ALI')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID, BANK_BRANCH, BANK_AC_NO) VALUES ('E01', 'HSBC', 'SG1', '123')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, BANK_AC_NO, PERIOD, TRAN_AMT) VALUES ('E01', '123', '202403', 2500)");
            BankDAL dal = new BankDAL();
            BankMasterSetup setup = new BankMasterSetup();
            setup.BANK_CODE = "HSBC";
            setup.BANK_BRANCH = "SG1";
            setup.BANKNAME = "HSBC Singapore";
            setup.COUNTRY = "SINGAPORE";
            setup.SETTLEMENT_AC_NO = "999";
            dal.InsertSettlement(setup, dbconn);
            Period period = new Period();
            period.Value = "202403";

            // The bank argument is "SG1-HSBC Singapore", the setup's BANK_BRANCH and BANKNAME
            // joined by a dash. Together with the period and the country SINGAPORE, it selects the
            // settlement and E01's HSBC account.
            DataTable dt = dal.LoadSettlement(dbconn, "SG1-HSBC Singapore", period, "SINGAPORE");

            Assert.Single(dt.Rows);
            Assert.Equal("999", dt.Rows[0]["SETTLEMENT_AC_NO"]);
            Assert.Equal("ALI", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal("123", dt.Rows[0]["BANK_AC_NO"]);
            // NETT is expected as a double, 2500.0, which is the BANKTRX amount for 202403 on
            // account 123.
            Assert.Equal(2500.0, dt.Rows[0]["NETT"]);
        }
    }
}
