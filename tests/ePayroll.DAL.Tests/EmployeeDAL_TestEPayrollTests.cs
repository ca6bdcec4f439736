/*
 * Writes an address through UpdateLocalAddressNew and bank details through UpdateEmpBank for one
 * employee. It then reads the address back with LoadAddressByEmpNo, and the bank and office phone
 * fields straight from EMPLOYEE.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_TestEPayrollTests
    {
        [Fact]
        public void UpdateLocalAddressNewAndUpdateEmpBankAreReadBackByLoadAddressByEmpNo()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            Address address = new Address();
            address.Emp_no = "E1";
            address.Address1 = "1 Jalan Satu";
            address.Address2 = "Taman Dua";
            address.Postal = "50000";
            address.PhoneNumber = "03-1111";
            address.MobileNumber = "012-222";
            address.OfficePhone = "03-3333";
            // OfficePhone lands in TEL_NO and OfficeExt in TEL_EXT. The address query's TEL_EXT is
            // checked, and TEL_NO is read by the direct query further down.
            address.OfficeExt = "44";
            Employee employee = new Employee();
            employee.No = "E1";
            Bank bank = new Bank();
            bank.Bank_ID = "MBB";
            bank.Bank_Branch = "KL01";
            bank.Bank_Ac_No = "5140";
            bank.Particular = "SALARY";
            bank.Reference_no = "R9";
            // Bank details go through the Employee's Bank list. This one entry is expected in
            // BANK_ID, BANK_BRANCH_CODE, BANK_AC_NO, PARTICULARS and REFERENCE_NO.
            employee.Bank.Add(bank);
            EmployeeDAL dal = new EmployeeDAL();

            dal.UpdateLocalAddressNew(address, dbconn);
            // Both updates write to the same EMPLOYEE row, and the assertions expect the address
            // fields written just before to survive the bank update.
            dal.UpdateEmpBank(employee, dbconn);

            DataRow row = dal.LoadAddressByEmpNo(address, dbconn).Rows[0];
            Assert.Equal("1 Jalan Satu", row["ADDR1"]);
            Assert.Equal("Taman Dua", row["ADDR2"]);
            Assert.Equal("50000", row["POSTAL_CODE"]);
            Assert.Equal("03-1111", row["TEL_NO_HOME"]);
            Assert.Equal("012-222", row["MOBILE_PHONE"]);
            Assert.Equal("44", row["TEL_EXT"]);
            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT TEL_NO, BANK_ID, BANK_BRANCH_CODE, BANK_AC_NO, PARTICULARS, REFERENCE_NO FROM EMPLOYEE", null, dt);
            Assert.Equal("03-3333", dt.Rows[0]["TEL_NO"]);
            Assert.Equal("MBB", dt.Rows[0]["BANK_ID"]);
            Assert.Equal("KL01", dt.Rows[0]["BANK_BRANCH_CODE"]);
            Assert.Equal("5140", dt.Rows[0]["BANK_AC_NO"]);
            Assert.Equal("SALARY", dt.Rows[0]["PARTICULARS"]);
            Assert.Equal("R9", dt.Rows[0]["REFERENCE_NO"]);
        }
    }
}
