/*
 * Seeds one report definition, one allowance, one department code and two employees, each with a
 * transport allowance in period 202403. It then checks that LoadTMSPayrollGB1ALW returns one row
 * per allowance within the first grouping. The amounts are summed across employees, PAYCODE holds
 * the allowance description, Title holds the report header and GB1 holds the department code with
 * its description.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_ESolutionSPTests
    {
        [Fact]
        public void LoadTMSPayrollGB1ALWTotalsTheReportsAllowancesByTheFirstGroup()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO ReportMain (REPORTID, REPORTTYPE) VALUES (1, 'TMS')");
            // The report detail ties column TRN to the header Allowances, and the test expects
            // that header back as Title.
            StandInDatabase.Execute(dbconn, "INSERT INTO ReportDetail (REPORTID, FIELDID, COLUMNNAME, HEADER) VALUES (1, 1, 'TRN', 'Allowances')");
            // The allowance description Transport for 2024 is what the result shows as PAYCODE,
            // not the code TRN itself.
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], [DESC]) VALUES ('TRN', 2024, 'Transport')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('HR', 'DEP', 'Human Resource')");
            foreach (string emp in new[] { "E1", "E2" })
            {
                StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('" + emp + "', 'N" + emp + "', 'LRX')");
                StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, COMPANY, DEPARTMENT) VALUES ('" + emp + "', '202403', 'LRX', 'HR')");
                StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, TRANSTYPE, AMT_EE, TRIAL_RUN) VALUES ('" + emp + "', '202403', 'M', 'TRN', 'ALLOW', 100, 'F')");
            }
            Period period = new Period();
            period.Value = "202403";
            period.Year = "2024";
            Cycle cycle = new Cycle();
            cycle.sCycle = "M";
            ReportUtility reportUtil = new ReportUtility();
            reportUtil.GroupBy1 = "DEP";
            reportUtil.GroupBy2 = "";
            reportUtil.Company = "LRX";
            reportUtil.DepFrom = "HR";
            // Both employees are passed in this one string, joined by ',', and the test expects
            // both of their amounts in the total.
            reportUtil.EmpFrom = "E1','E2";
            reportUtil.ReportType = "TMS";
            reportUtil.OrderBy = "EMP_NO";

            DataTable dt = new EmployeeDAL().LoadTMSPayrollGB1ALW(period, cycle, reportUtil, new Query(), dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("Transport", dt.Rows[0]["PAYCODE"]);
            // Each employee has 100 of TRN in period 202403, cycle M, so the single row totals 2 ×
            // 100 = 200.
            Assert.Equal(200d, System.Convert.ToDouble(dt.Rows[0]["Total"]));
            Assert.Equal("Allowances", dt.Rows[0]["Title"]);
            // GB1 joins the department code and its CODE description: HR and Human Resource give
            // HR (Human Resource).
            Assert.Equal("HR (Human Resource)", dt.Rows[0]["GB1"]);
        }
    }
}
