/*
 * Tests the BankTrxDAL loads of one period's bank transactions, which split each employee's
 * payments by way of payment: a bank account, CASH, CHEQ, TT or a negative amount.
 * OpenWithTransactions seeds one employee of company LRX in department HR with a NETT_WAGE of 1700
 * for cycle 1 of 202403 and an MBB account at 100 percent. It also seeds transactions of 1500 to
 * MBB, 300 cash, 250 TT and -350 to MBB. Cycle1 supplies the cycle as SQL condition text. The list
 * loads return Monetary objects, whereas LoadBankExportDetail returns a DataTable.
 */
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class BankTrxDALTests
    {
        private static DbConnect OpenWithTransactions()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, DEPARTMENT_CODE, COMPANYCODE) VALUES ('E01', 'ALI', 'HR', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, [DESC]) VALUES ('DEP', 'HR', 'Human Resource')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, TRANSTYPE, AMT_EE) VALUES ('E01', '202403', '1', 'NETT_WAGE', 'WAGES', 1700)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID, BANK_BRANCH, BANK_AC_NO, PERCENT_) VALUES ('E01', 'MBB', 'KL1', '11-22', 100)");
            // Each entry gives the BANK_ID, BANK_AC_NO and TRAN_AMT of one row. The MBB account
            // gets both 1500 and -350, which net to 1150.
            string[] rows = { "'MBB', '11-22', 1500", "'CASH', '', 300", "'TT', '', 250", "'MBB', '11-22', -350" };
            foreach (string row in rows)
                StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, PERIOD, CYCLE, BANK_ID, BANK_AC_NO, TRAN_AMT) VALUES ('E01', '202403', 1, " + row + ")");
            return dbconn;
        }

        private static Cycle Cycle1()
        {
            Cycle cycle = new Cycle();
            // This sCycle holds a whole condition, column name included, whereas the tests of
            // LoadBankExportDetail pass only the IN list.
            cycle.sCycle = "CYCLE IN ('1')";
            return cycle;
        }

        [Fact]
        public void LoadAllbyPeriodandCyclesSplitsTheNettPayByWayOfPayment()
        {
            DbConnect dbconn = OpenWithTransactions();
            Period period = new Period();
            period.Value = "202403";
            Company company = new Company();
            company.Code = "LRX";

            List<Monetary> list = new BankTrxDAL().LoadAllbyPeriodandCycles(new Query(), Cycle1(), period, company, new ReportUtility(), dbconn);

            Assert.Single(list);
            Assert.Equal("E01", list[0].Bank.Employee.No);
            Assert.Equal("Human Resource", list[0].Bank.Employee.Department.Description);
            // Bank.Amount is only the positive MBB row, 1500, while the -350 row is reported
            // separately as NegativeAmount.
            Assert.Equal(1500.0, list[0].Bank.Amount);
            Assert.Equal(300.0, list[0].CashAmount);
            Assert.Equal(250.0, list[0].TtAmount);
            Assert.Equal(-350.0, list[0].NegativeAmount);
            // No CHEQ transaction is seeded, so ChequeAmount is expected to be 0.
            Assert.Equal(0.0, list[0].ChequeAmount);
            // 1700 equals both the seeded NETT_WAGE and 1500 + 300 + 250 - 350.
            Assert.Equal(1700.0, list[0].TotalAmount);
        }

        [Fact]
        public void TheLoadsOfABankGiveItsAmountBranchAndOwnPercent()
        {
            DbConnect dbconn = OpenWithTransactions();
            // The extra EMP_BNK rows give the employee CASH at 40 percent and CHEQ, TT and RHB at
            // 20 percent each, alongside MBB at 100.
            foreach (string row in new[] { "'CASH', '', 40", "'CHEQ', '', 20", "'TT', '', 20", "'RHB', '', 20" })
                StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID, BANK_AC_NO, PERCENT_) VALUES ('E01', " + row + ")");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, PERIOD, CYCLE, BANK_ID, BANK_AC_NO, TRAN_AMT) VALUES ('E01', '202403', 1, 'CHEQ', '', 200), ('E01', '202403', 1, 'RHB', '', 200)");
            Period period = new Period();
            period.Value = "202403";
            Company company = new Company();
            // Company code ALL is passed here, where LRX is used elsewhere, and the employee of
            // LRX is still expected to be found.
            company.Code = "ALL";
            Bank bank = new Bank();
            bank.Bank_ID = "MBB";
            BankTrxDAL dal = new BankTrxDAL();

            List<Monetary> list = dal.LoadbyTTbyPeriodandCycles(bank, new Query(), Cycle1(), period, company, new ReportUtility(), dbconn);

            Assert.Single(list);
            Assert.Equal("E01", list[0].Bank.Employee.No);
            // For MBB, the two transactions of 1500 and -350 are summed to 1150, and Bank_Branch
            // and Percent_ come from the MBB EMP_BNK row.
            Assert.Equal(1150.0, list[0].Bank.Amount);
            Assert.Equal("KL1", list[0].Bank.Bank_Branch);
            Assert.Equal(100.0, list[0].Bank.Percent_);
            bank.Bank_ID = "TT";
            // Percent_ is each bank's own EMP_BNK percent: 20 for TT, and 20 for CHEQ through the
            // cash-and-cheque load.
            Assert.Equal(20.0, dal.LoadbyTTbyPeriodandCycles(bank, new Query(), Cycle1(), period, company, new ReportUtility(), dbconn)[0].Bank.Percent_);
            bank.Bank_ID = "CHEQ";
            Assert.Equal(20.0, dal.LoadbyCashChequebyPeriodandCycles(bank, new Query(), Cycle1(), period, company, new ReportUtility(), dbconn)[0].Bank.Percent_);
            // Only banks other than CASH, CHEQ and TT are expected, which leaves two entries, MBB
            // and RHB.
            List<Monetary> banks = dal.LoadBankExcludeCashChequeandTTbyPeriodandCycles(new Query(), Cycle1(), period, company, new ReportUtility(), dbconn);
            Assert.Equal(2, banks.Count);
            Assert.Equal(20.0, banks.Find(m => m.Bank.Bank_ID == "RHB").Bank.Percent_);
        }

        [Fact]
        public void LoadBankExportDetailGivesEachBankAccountsNettWage()
        {
            DbConnect dbconn = OpenWithTransactions();
            Period period = new Period();
            period.Value = "202403";
            Company company = new Company();
            company.Code = "LRX";
            Cycle cycle = new Cycle();
            cycle.sCycle = " IN ('1')";

            // its "TRAN_AMT !=0AND" reads as "!=0 AND"
            System.Data.DataTable dt = new BankTrxDAL().LoadBankExportDetail(new BankExport(), new Query(), cycle, period, company, new ReportUtility(), dbconn);

            // Two rows are expected, and the MBB row nets 1500 and -350 to 1150 with branch KL1
            // from EMP_BNK.
            Assert.Equal(2, dt.Rows.Count);
            System.Data.DataRow mbb = dt.Select("BANK_ID = 'MBB'")[0];
            Assert.Equal(1150m, System.Convert.ToDecimal(mbb["NETT_WAGE"]));
            Assert.Equal("KL1", mbb["BANK_BRANCH"]);
        }

        [Fact]
        public void LoadBankExportDetailForSWASortedByBankGivesTheRowsUnsorted()
        {
            DbConnect dbconn = OpenWithTransactions();
            Period period = new Period();
            period.Value = "202403";
            Company company = new Company();
            company.Code = "LRX";
            Cycle cycle = new Cycle();
            cycle.sCycle = " IN ('1')";
            BankExport bankExport = new BankExport();
            bankExport.Code = "SWA";
            ReportUtility reportUtility = new ReportUtility();
            // The export code is SWA with Sort set to 2, and only the row count, two, is checked.
            reportUtility.Sort = 2;

            System.Data.DataTable dt = new BankTrxDAL().LoadBankExportDetail(bankExport, new Query(), cycle, period, company, reportUtility, dbconn);

            Assert.Equal(2, dt.Rows.Count);
        }
    }
}
