/*
 * Checks EmployeeBankDAL's account rows for one employee: a default CASH entry, a bank account
 * inserted and then edited through the grid update, and the load that joins BANKMASTER for the
 * bank name. Rows come back newest first, so the edited MBB account comes before CASH.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeBankDALTests
    {
        [Fact]
        public void SavedAccountsLoadNewestFirstWithTheBankName()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKMASTER (BANK_ID, BANK_BRANCH, BANKNAME) VALUES ('MBB', 'KL01', 'Maybank')");
            EmployeeBankDAL dal = new EmployeeBankDAL();
            Bank cash = new Bank();
            cash.ID = "CASH";
            cash.Bank_Branch = "";
            cash.Employee.No = "1001";
            cash.Percent_ = 100;
            cash.Is_Default = "T";
            dal.InsertDefaultEmpBank(cash, dbconn);
            Bank bank = new Bank();
            bank.Employee.No = "1001";
            bank.Bank_ID = "MBB";
            bank.Bank_Branch = "KL01";
            bank.Bank_Ac_No = "1122";
            bank.Country.Code = "MALAYSIA";
            bank.Beneficiary = "Ali";
            bank.Percent_ = 40;
            dal.InsertEmpBank(bank, dbconn);
            // TransactionID 2 is the id of the second inserted account. The grid update changes
            // its percentage from 40 to 60 and marks it as not the default.
            bank.TransactionID = "2";
            bank.Percent_ = 60;
            bank.Amount = 0;
            bank.Is_Default = "F";
            dal.UpdateEmpBankGrid(bank, dbconn);

            Employee emp = new Employee();
            emp.No = "1001";
            DataTable dt = new DataTable();
            // LoadAllEmployeeBank returns a data reader, so DataTable.Load copies its rows into a
            // table.
            dt.Load(dal.LoadAllEmployeeBank(emp, dbconn));

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("Maybank", dt.Rows[0]["BANKNAME"]);
            Assert.Equal("1122", dt.Rows[0]["BANK_AC_NO"]);
            Assert.Equal("Ali", dt.Rows[0]["BENEFICIARY"]);
            Assert.Equal(60d, Convert.ToDouble(dt.Rows[0]["PERCENT_"]));
            Assert.Equal("F", dt.Rows[0]["IS_DEFAULT"]);
            Assert.Equal("CASH", dt.Rows[1]["BANK_ID"]);
            // No BANKMASTER row exists for CASH, so its BANKNAME is null.
            Assert.Equal(DBNull.Value, dt.Rows[1]["BANKNAME"]);
            Assert.Equal(1, dal.LoadCountByIdAndBranchAndEmpNo(bank, dbconn));
            Assert.Equal(1001, dal.GetEmployeePercentIsNotEqual100("1001", dbconn));
        }
    }
}
