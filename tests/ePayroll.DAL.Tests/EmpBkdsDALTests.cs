/*
 * Checks EmpBkdsDAL, which holds the cash and bank breakdown of pay. Clear empties it first.
 * Insert stores a cash payment with counts per denomination, and InsertNotCash stores a bank
 * payment. LoadAllCash and LoadAllBank read the rows back with details from EMPLOYEE and, for bank
 * payments, the bank name from BANKMASTER.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmpBkdsDALTests
    {
        /// <summary>
        /// Builds a payment of the whole amount at 100 percent to one account on a fixed branch.
        /// The cash payment passes CASH as the bank ID.
        /// </summary>
        private static Monetary Pay(string empNo, string bankId, string account, double amount)
        {
            Monetary m = new Monetary();
            m.Bank.Employee.No = empNo;
            m.Bank.Bank_ID = bankId;
            m.Bank.Bank_Branch = "KL01";
            m.Bank.Bank_Ac_No = account;
            m.Bank.Percent_ = 100;
            m.Bank.Amount = amount;
            return m;
        }

        [Fact]
        public void InsertThenLoadTheCashAndBankPayments()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, NEW_IC) VALUES ('E1', 'Ali', 'IC1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, NEW_IC) VALUES ('E2', 'Bob', 'IC2')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKMASTER (BANK_ID, BANK_BRANCH, BANKNAME) VALUES ('MBB', 'KL01', 'Maybank')");
            EmpBkdsDAL dal = new EmpBkdsDAL();
            // Clear runs before the inserts, so the loads see only the two payments written here.
            dal.Clear(dbconn);
            Monetary cash = Pay("E1", "CASH", "", 161.3);
            // One of each denomination set here gives 100 + 50 + 10 + 1 + 0.20 + 0.10 = 161.30,
            // the payment's amount.
            cash.Hundred = "1"; cash.Fifty = "1"; cash.Ten = "1"; cash.One = "1"; cash.TwentyCent = "1"; cash.TenCent = "1";
            dal.Insert(cash, dbconn);
            dal.InsertNotCash(Pay("E2", "MBB", "111", 2500), dbconn);

            DataRow c = dal.LoadAllCash(dbconn).Rows[0];
            Assert.Equal("E1", c["EMPCODE"]);
            Assert.Equal("Ali", c["EMP_NAME"]);
            Assert.Equal(161.3m, Convert.ToDecimal(c["AMOUNT"]));
            Assert.Equal(100m, Convert.ToDecimal(c["PERCENT"]));
            // Denomination counts land in MNY columns. One that was never set, such as MNY5, stays
            // null.
            Assert.Equal(1, Convert.ToInt32(c["MNY100"]));
            Assert.Equal(1, Convert.ToInt32(c["MNY20C"]));
            Assert.Equal(DBNull.Value, c["MNY5"]);
            DataTable bank = dal.LoadAllBank(dbconn);
            // The cash payment does not appear among the bank payments.
            Assert.Single(bank.Rows);
            Assert.Equal("E2", bank.Rows[0]["EMPCODE"]);
            Assert.Equal("111", bank.Rows[0]["BANK_AC_NO"]);
            Assert.Equal("IC2", bank.Rows[0]["NEW_IC"]);
            // The bank name comes from BANKMASTER for the payment's bank, and the IC number comes
            // from the employee.
            Assert.Equal("Maybank", bank.Rows[0]["BANK_NAME"]);
            Assert.Equal(2500m, Convert.ToDecimal(bank.Rows[0]["AMOUNT"]));
        }
    }
}
