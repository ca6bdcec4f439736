/*
 * Checks that PaySlipReport_PDF returns one employee's payslip lines for a period along with the
 * company name, employee name, career remarks and payment mode. FromToQuery carries a quoted
 * employee code, OrderBy names the sort column, and empty Company, Cycle and Query objects are
 * passed.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PayslipDALTests
    {
        [Fact]
        public void PaySlipReport_PDFGivesTheEmployeesPayslipLinesWithCompanyAndRemarks()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, DEPARTMENT_CODE) VALUES ('E01', 'ALI', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (CAREERID, EMP_NO, PAY_EFFECTIVE_DATE, REMARKS) VALUES ('1', 'E01', '2023-01-01', 'old')");
            // Two career rows are seeded. The report is expected to show the remarks of the one
            // with the later pay effective date.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (CAREERID, EMP_NO, PAY_EFFECTIVE_DATE, REMARKS) VALUES ('2', 'E01', '2024-02-01', 'promoted')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode, CompanyName) VALUES ('LRX', 'Lorrerex Sdn Bhd')");
            // This P_HTRX row is the only seeded data that ties the employee to the company whose
            // name the report shows.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (PERIOD, EMPCODE, PAYCODE, COMPANY) VALUES ('202403', 'E01', 'BASIC', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO PAYSLIP_PAYMENTMODE (EMP_NO, PAYMENT_MODE) VALUES ('E01', 'BANK')");
            StandInDatabase.Execute(dbconn, "INSERT INTO PAYSLIP (USERID, PERIOD, CYCLE, EMP_NO, DESC1, AMT1, TYPE1) VALUES ('USER', '202403', 'M', 'E01', 'BASIC PAY', 3000, 'B')");
            StandInDatabase.Execute(dbconn, "INSERT INTO PAYSLIP (USERID, PERIOD, CYCLE, EMP_NO, DESC1, AMT1, TYPE1) VALUES ('USER', '202403', 'M', 'E01', 'EPF', -330, 'D')");
            Period period = new Period();
            period.Value = "202403";
            period.XPeriod = "2024-03-31";
            ReportUtility util = new ReportUtility();
            util.OrderBy = "EMP_NO";
            util.FromToQuery = "'E01'";
            Employee employee = new Employee();
            employee.No = "E01";

            // Both payslip lines come back in the order they were inserted, and each carries the
            // joined employee, company, remarks and payment mode values.
            DataTable dt = new PayslipDAL().PaySlipReport_PDF(new Company(), new Cycle(), period, util, new Query(), employee, dbconn);

            Assert.Equal("", dbconn.ErrMsg);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("Lorrerex Sdn Bhd", dt.Rows[0]["COMPANY_NAME"]);
            Assert.Equal("ALI", dt.Rows[0]["N_EMP_NAME"]);
            Assert.Equal("promoted", dt.Rows[0]["REMARKS"]);
            Assert.Equal("BANK", dt.Rows[0]["PAYMENT_MODE"]);
            Assert.Equal("BASIC PAY", dt.Rows[0]["DESC1"]);
            Assert.Equal(3000m, dt.Rows[0]["AMT1"]);
            Assert.Equal("EPF", dt.Rows[1]["DESC1"]);
        }
    }
}
