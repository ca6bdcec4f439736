/*
 * Checks four EmployeeDAL report queries for a period: employees last paid in it with their gross
 * wage and tax, employees with certain tenure records in it, exits with an earlier month's amount,
 * and new hires with their identity number. Each test seeds a row that should appear next to rows
 * that differ from it in one field. A single expected row then shows which field does the
 * filtering.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_LorrerexClassTests
    {
        [Fact]
        public void LoadTerminatedEmployeebyQueryandPeriodGivesTheLastPaidInThePeriodWithGrossAndTax()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // The pay group's PGRP_TRX row gives period 202403 its March dates. The Period used in
            // this test sets only Value and no dates.
            StandInDatabase.Execute(dbconn, "INSERT INTO PGRP_TRX (PAY_GROUP, PERIOD, START_DATE, END_DATE) VALUES ('G1', '202403', '2024-03-01', '2024-03-31')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, INCOME_TAX_AC_NO, PAY_GROUP, LAST_PAYMENT_DATE) VALUES ('E1', 'Ali', 'T1', 'G1', '2024-03-20')");
            // E2 has a gross wage for the period but no last payment date, so the test also checks
            // that such an employee is left out.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, INCOME_TAX_AC_NO, PAY_GROUP, LAST_PAYMENT_DATE) VALUES ('E2', 'Bala', 'T2', 'G1', NULL)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202403', 'GROSS_WAGE', 4000)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202403', 'INCO', 150)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E2', '202403', 'GROSS_WAGE', 5000)");
            Period period = new Period();
            period.Value = "202403";

            DataTable dt = new EmployeeDAL().LoadTerminatedEmployeebyQueryandPeriod(new Query(), period, dbconn);

            Assert.Single(dt.Rows);
            // rownum numbers the result rows starting from 1.
            Assert.Equal(1L, System.Convert.ToInt64(dt.Rows[0]["rownum"]));
            Assert.Equal("T1", dt.Rows[0]["INCOME_TAX_AC_NO"]);
            Assert.Equal("Ali", dt.Rows[0]["emp_name"]);
            // 4000 and 150 come from E1's GROSS_WAGE and INCO rows. E2's 5000 does not appear
            // anywhere in the result.
            Assert.Equal(4000m, System.Convert.ToDecimal(dt.Rows[0]["gross_wage"]));
            Assert.Equal(150m, System.Convert.ToDecimal(dt.Rows[0]["inco"]));
        }

        [Fact]
        public void LoadCutEvidencebyQueryandPeriodListsTheFilteredStillPaidWithAPupOrPnRecordInThePeriodOnce()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO PGRP_TRX (PAY_GROUP, PERIOD, START_DATE, END_DATE) VALUES ('G1', '202403', '2024-03-01', '2024-03-31')");
            // E1, E3 and E4 are in FIN. E2 is in HR and is dropped by the XQuery filter below.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, PAY_GROUP, DEPARTMENT_CODE) VALUES ('E1', 'Ali', 'G1', 'FIN'), ('E2', 'Bala', 'G1', 'HR'), ('E3', 'Chong', 'G1', 'FIN'), ('E4', 'Devi', 'G1', 'FIN')");
            // E1 has two tenure records in March (PUP and PN), E3 has none, and E4 has only a PERM
            // record. That makes E1 the only FIN employee with a PUP or PN record.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (EMP_NO, EFFECTIVE_DATE, TENURE_SERV) VALUES ('E1', '2024-03-01', 'PUP'), ('E1', '2024-03-20', 'PN'), ('E2', '2024-03-01', 'PUP'), ('E4', '2024-03-01', 'PERM')");
            Query query = new Query();
            // XQuery holds an SQL condition fragment that starts with a space and "and".
            query.XQuery = " and DEPARTMENT_CODE = 'FIN'";
            Period period = new Period();
            period.Value = "202403";
            period.StartDate = new System.DateTime(2024, 3, 1);
            period.EndDate = new System.DateTime(2024, 3, 31);

            DataTable dt = new EmployeeDAL().LoadCutEvidencebyQueryandPeriod(query, period, dbconn);

            // One row comes back even though E1 has two matching records, so each employee is
            // listed once.
            Assert.Single(dt.Rows);
            Assert.Equal("Ali", dt.Rows[0]["emp_name"]);
        }

        [Fact]
        public void LoadManPowerExitbyDepartmentandQueryandPeriodGivesThePreviousMonthsAmount()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E1 left on 2024-02-20, which is inside the February period.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, DEPARTMENT_CODE, TERMINATION_DATE) VALUES ('E1', 'Ali', 'FIN', '2024-02-20')");
            // February's amount is 1500 and January's is 4000. The expected 4000 is the month
            // before the period, not the period itself.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE, DEPARTMENT) VALUES ('E1', '202402', 'GROSS_WAGE', 1500, 'FIN'), ('E1', '202401', 'GROSS_WAGE', 4000, 'FIN')");
            Department department = new Department();
            department.Code = "FIN";
            Period period = new Period();
            period.Value = "202402";
            period.Year = "2024";
            period.Month = "02";

            DataTable dt = new EmployeeDAL().LoadManPowerExitbyDepartmentandQueryandPeriod(department, new Query(), period, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal(4000m, System.Convert.ToDecimal(dt.Rows[0]["AMT_EE"]));
        }

        [Fact]
        public void LoadManPowerbyQueryandPeriodShowsThePassportOfAnEmployeeWithoutAnIC()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // NEW_IC is NULL and PASSPORT_NO holds P123. The hire date falls in the March period.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, HIRED_DATE, NEW_IC, PASSPORT_NO) VALUES ('E1', 'Ali', '2024-03-04', NULL, 'P123')");
            Period period = new Period();
            period.Value = "202403";

            DataTable dt = new EmployeeDAL().LoadManPowerbyQueryandPeriod(new Query(), period, dbconn);

            Assert.Single(dt.Rows);
            // Because the IC is null, the NEW_IC column carries the passport number instead.
            Assert.Equal("P123", dt.Rows[0]["NEW_IC"]);
        }
    }
}
