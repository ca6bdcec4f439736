/*
 * Checks EPFReturnDAL.GetReport, which builds the EPF return from a parameter dictionary.
 * Employees are selected either by employer EPF account or by company code. Their P_HTRX rows for
 * the period are summed into total, wage, employer and employee EPF amounts. Trial-run rows are
 * excluded, the employee deduction comes back positive, and each row carries a RowNo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EPFReturnDALTests
    {
        /// <summary>
        /// Both employees share the employer account and the company, but only E1 has pay
        /// transactions, so each report yields one row.
        /// </summary>
        private static DbConnect OpenWithEPF()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, FUND_AC_NO, NK_NO, NEW_IC, COMPANYCODE) VALUES ('E1', 'Ali', 'F1', 'N1', '800101-14-5555', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E2', 'Bob', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PAYITEM_MY (EMP_NO, ER_EPF_ACC) VALUES ('E1', 'ER1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PAYITEM_MY (EMP_NO, ER_EPF_ACC) VALUES ('E2', 'ER1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE, AMT_ER) VALUES ('E1', '202403', 'EPF_EMP', -110, 130)");
            // A trial-run row with large amounts. The totals match only if this row is excluded.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE, AMT_ER, TRIAL_RUN) VALUES ('E1', '202403', 'EPF_EMP', -999, 999, 'T')");
            // The wage pay code carries the EPF wage in AMT_EE.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202403', 'EPF_WAGE', 1000)");
            return dbconn;
        }

        [Fact]
        public void GetReportSumsTheEPFOfTheEmployerAccountsEmployees()
        {
            DbConnect dbconn = OpenWithEPF();
            // The keys give the sort column, an extra query, the period and the employer EPF
            // account that selects employees.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "SortBy", "EMPLOYEE.EMP_NO" }, { "Query", "" }, { "Period", "202403" }, { "EmployerEPFAccountNo", "ER1" }
            };

            DataTable dt = new EPFReturnDAL().GetReport(dbconn, param, "EPF");

            // An empty ErrMsg shows the generated statement ran without a database error.
            Assert.Equal(string.Empty, dbconn.ErrMsg);
            Assert.Single(dt.Rows);
            DataRow r = dt.Rows[0];
            Assert.Equal("E1", r["EMP_NO"]);
            Assert.Equal("Ali", r["EMP_NAME"]);
            Assert.Equal("F1", r["FUND_AC_NO"]);
            Assert.Equal("N1", r["NK_NO"]);
            Assert.Equal("800101-14-5555", r["NEW_IC"]);
            // Employer 130 plus the employee's -110 made positive gives 240. The trial-run 999
            // amounts add nothing.
            Assert.Equal(240m, Convert.ToDecimal(r["TotalEPF"]));
            Assert.Equal(1000m, Convert.ToDecimal(r["EPFWages"]));
            Assert.Equal(130m, Convert.ToDecimal(r["EmployerEPF"]));
            Assert.Equal(110m, Convert.ToDecimal(r["EmployeeEPF"]));
            Assert.Equal(1L, Convert.ToInt64(r["RowNo"]));
        }

        [Fact]
        public void WithoutAnEmployerAccountGetReportTakesTheCompanysEmployees()
        {
            DbConnect dbconn = OpenWithEPF();
            // With no EmployerEPFAccountNo key, COMPANYCODE chooses the employees, and the rows
            // sort by name.
            Dictionary<string, object> param = new Dictionary<string, object> { { "SortBy", "EMP_NAME" }, { "Query", "" }, { "Period", "202403" }, { "COMPANYCODE", "LRX" } };

            DataTable dt = new EPFReturnDAL().GetReport(dbconn, param, "EPF");

            Assert.Single(dt.Rows);
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            Assert.Equal(240m, Convert.ToDecimal(dt.Rows[0]["TotalEPF"]));
        }
    }
}
