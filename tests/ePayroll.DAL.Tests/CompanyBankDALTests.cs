using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CompanyBankDALTests
    {
        private static CompanyBank NewCompanyBank(string companyCode, string bankId, string accountNo)
        {
            CompanyBank companybank = new CompanyBank();
            companybank.Bank.ID = bankId;
            companybank.Bank.Bank_Branch = "KL01";
            companybank.AccountNo = accountNo;
            companybank.Company.Code = companyCode;
            companybank.Company.CompanyCountry.Country.Name = "MALAYSIA";
            return companybank;
        }

        private static DbConnect OpenWithBanks()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKMASTER (BANK_ID, BANK_BRANCH, BANKNAME) VALUES ('MBB', 'KL01', 'Maybank')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKMASTER (BANK_ID, BANK_BRANCH, BANKNAME) VALUES ('CIMB', 'KL01', 'CIMB Bank')");
            return dbconn;
        }

        [Fact]
        public void InsertThenLoadByCompanyAndCountryJoinsTheBankName()
        {
            DbConnect dbconn = OpenWithBanks();
            CompanyBankDAL dal = new CompanyBankDAL();
            dal.Insert(NewCompanyBank("LRX", "MBB", "111"), dbconn);
            dal.Insert(NewCompanyBank("OTHER", "CIMB", "222"), dbconn);

            DataTable dt = dal.LoadbyCompanyandCountry(NewCompanyBank("LRX", null, null).Company, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("Maybank", dt.Rows[0]["BankName"]);
            Assert.Equal("111", dt.Rows[0]["AccountNumber"]);
        }

        [Fact]
        public void UpdateChangesTheRowOfItsIdAndDeleteRemovesIt()
        {
            DbConnect dbconn = OpenWithBanks();
            CompanyBankDAL dal = new CompanyBankDAL();
            dal.Insert(NewCompanyBank("LRX", "MBB", "111"), dbconn);
            dal.Insert(NewCompanyBank("LRX", "CIMB", "222"), dbconn);
            CompanyBank second = NewCompanyBank("LRX", "MBB", "333");
            second.ID = "2";

            dal.Update(second, dbconn);

            Assert.Equal("333", dal.LoadbyID(second, dbconn).Rows[0]["AccountNumber"]);
            CompanyBank first = new CompanyBank();
            first.ID = "1";
            Assert.Equal("111", dal.LoadbyID(first, dbconn).Rows[0]["AccountNumber"]);

            dal.Delete(second, dbconn);

            Assert.Empty(dal.LoadbyID(second, dbconn).Rows);
            Assert.Single(dal.LoadbyID(first, dbconn).Rows);
        }

        [Fact]
        public void DeletebyCompanyRemovesOnlyThatCompanysBanks()
        {
            DbConnect dbconn = OpenWithBanks();
            CompanyBankDAL dal = new CompanyBankDAL();
            dal.Insert(NewCompanyBank("LRX", "MBB", "111"), dbconn);
            dal.Insert(NewCompanyBank("OTHER", "CIMB", "222"), dbconn);

            dal.DeletebyCompany(NewCompanyBank("LRX", null, null).Company, dbconn);

            Assert.Empty(dal.LoadbyCompanyandCountry(NewCompanyBank("LRX", null, null).Company, dbconn).Rows);
            Assert.Single(dal.LoadbyCompanyandCountry(NewCompanyBank("OTHER", null, null).Company, dbconn).Rows);
        }

        [Fact]
        public void LoadSinglebyCompanyCodeandCountryFillsTheBankOrSaysNone()
        {
            DbConnect dbconn = OpenWithBanks();
            CompanyBankDAL dal = new CompanyBankDAL();
            dal.Insert(NewCompanyBank("LRX", "MBB", "111"), dbconn);
            CompanyBank companybank = NewCompanyBank("LRX", null, null);

            Assert.True(dal.LoadSinglebyCompanyCodeandCountry(ref companybank, dbconn));
            Assert.Equal("MBB", companybank.Bank.Bank_ID);
            Assert.Equal("111", companybank.AccountNo);

            companybank.Company.CompanyCountry.Country.Name = "SINGAPORE";
            Assert.False(dal.LoadSinglebyCompanyCodeandCountry(ref companybank, dbconn));
        }

        [Fact]
        public void AStatementTheDatabaseRefusesLeavesErrMsgAndTheCallThrowsIt()
        {
            DbConnect dbconn = OpenWithBanks();
            StandInDatabase.Execute(dbconn, "DROP TABLE Companies_Banks");

            Exception ex = Assert.Throws<Exception>(() => new CompanyBankDAL().Insert(NewCompanyBank("LRX", "MBB", "111"), dbconn));

            Assert.NotEqual(string.Empty, dbconn.ErrMsg);
            Assert.Equal(dbconn.ErrMsg.Trim(), ex.Message);
            Assert.Contains("Companies_Banks", ex.Message, StringComparison.OrdinalIgnoreCase);
        }
    }
}
