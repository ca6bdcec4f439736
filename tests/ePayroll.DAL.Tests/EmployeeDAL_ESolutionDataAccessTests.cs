/*
 * Checks two EmployeeDAL report helpers. GetPayrollReportPayment builds a PAY_MODE text from an
 * employee's EMP_BNK rows. GetEmpCountbyGB1 counts active staff per grouping, and the test shows
 * GroupBy2 filling GB1 when GroupBy1 is empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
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
            // E1's pay is split 30/70. The 70 percent MBB account is the one expected in PAY_MODE.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID, BANK_AC_NO, PERCENT_) VALUES ('E1', 'MBB', '5140', 70)");
            // E2 is paid by cheque with an empty account number.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID, BANK_AC_NO, PERCENT_) VALUES ('E2', 'CHEQ', '', 100)");
            EmployeeDAL dal = new EmployeeDAL();

            // The bank id and account number are joined with a hyphen: MBB and 5140 give
            // "MBB-5140".
            Assert.Equal("MBB-5140", dal.GetPayrollReportPayment("E1", dbconn).Rows[0]["PAY_MODE"]);
            // With an empty account number, only the bank id appears, without a trailing hyphen.
            Assert.Equal("CHEQ", dal.GetPayrollReportPayment("E2", dbconn).Rows[0]["PAY_MODE"]);
        }

        [Fact]
        public void GetEmpCountbyGB1WithOnlyASecondGroupingCountsByThatGrouping()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, DEPARTMENT_CODE, HIRED_DATE) VALUES ('E1', 'HR', '2020-01-01'), ('E2', 'HR', '2021-01-01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, DEPARTMENT) VALUES ('E1', '202403', 'HR'), ('E2', '202403', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('HR', 'Human Resource', 'DEP')");
            Period period = new Period { Value = "202403", StartDate = new DateTime(2024, 3, 1), EndDate = new DateTime(2024, 3, 31) };
            // With GroupBy1 empty, the DEP grouping from GroupBy2 becomes GB1.
            ReportUtility reportUtil = new ReportUtility { GroupBy1 = "", GroupBy2 = "DEP" };
            List<Employee> emplst = new List<Employee> { new Employee { Value = "E1" }, new Employee { Value = "E9" } };
            // Department codes are passed already quoted, as in the payroll report.
            List<Department> deplst = new List<Department> { new Department { Code = "'HR'" } };

            DataTable dt = new EmployeeDAL().GetEmpCountbyGB1("Active", period, new Query(), reportUtil, emplst, deplst, dbconn);

            Assert.Single(dt.Rows);
            // Both E1 and E2 fall in the range E1..E9 and in HR, so they are counted in one group
            // of 2.
            Assert.Equal(2, Convert.ToInt32(dt.Rows[0]["mycount"]));
            Assert.Equal("HR (Human Resource)", dt.Rows[0]["GB1"]);
        }
    }
}
