using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_ESolutionDataAccessTests
    {
        [Fact]
        public void GetPayrollReportPaymentNamesTheMainBankAccountOrTheCheque()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID, BANK_AC_NO, PERCENT_) VALUES ('E1', 'CIMB', '7001', 30)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID, BANK_AC_NO, PERCENT_) VALUES ('E1', 'MBB', '5140', 70)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID, BANK_AC_NO, PERCENT_) VALUES ('E2', 'CHEQ', '', 100)");
            EmployeeDAL dal = new EmployeeDAL();

            Assert.Equal("MBB-5140", dal.GetPayrollReportPayment("E1", dbconn).Rows[0]["PAY_MODE"]);
            Assert.Equal("CHEQ", dal.GetPayrollReportPayment("E2", dbconn).Rows[0]["PAY_MODE"]);
        }
    }
}
