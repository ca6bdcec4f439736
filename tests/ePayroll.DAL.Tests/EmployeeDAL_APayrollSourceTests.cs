/*
 * Checks that EmployeeDAL.OpenTablePaymentProfile adds to the caller's DataSet an ADTEMP table of
 * the P_HTRX allowance transactions for the listed periods. Each row is joined to the employee
 * name and the ALLOWNCE description.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_APayrollSourceTests
    {
        [Fact]
        public void OpenTablePaymentProfileFillsTheCallersDataSetWithTheAllowancesOfThePeriods()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E1', 'Ali')");
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], [DESC]) VALUES ('TRN', 2024, 'Transport')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, CYCLE, AMT_EE, AMT_ER, TRANSTYPE) VALUES ('E1', '202402', 'TRN', 'M', 150, 0, 'ALLOW')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, CYCLE, AMT_EE, AMT_ER, TRANSTYPE) VALUES ('E1', '202405', 'TRN', 'M', 99, 0, 'ALLOW')");
            Period from = new Period();
            from.Value = "202401";
            Period to = new Period();
            to.Value = "202403";
            Cycle cycle = new Cycle();
            cycle.Code = "M";
            ReportUtility reportUtil = new ReportUtility();
            reportUtil.OrderBy = "EMP_NO";
            DataSet ds = new DataSet();

            // The period list spans 202401 to 202403, so the 202405 row is left out; the empty
            // pay-group and employee lists still let E1 through.
            new EmployeeDAL().OpenTablePaymentProfile(new Query(), cycle, new List<Period> { from, to }, new List<PayGroup>(), new List<Employee>(), from, reportUtil, ds, dbconn);

            DataTable dt = ds.Tables["ADTEMP"];
            Assert.Single(dt.Rows);
            // EMP_NO is trimmed before comparing, and EMP_NAME comes back in upper case as ALI.
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"].ToString().Trim());
            Assert.Equal("ALI", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal("202402", dt.Rows[0]["PERIOD"]);
            Assert.Equal("Transport", dt.Rows[0]["DESC"]);
            Assert.Equal(150m, System.Convert.ToDecimal(dt.Rows[0]["AMT_EE"]));
        }
    }
}
