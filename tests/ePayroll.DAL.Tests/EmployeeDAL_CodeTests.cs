/*
 * Checks EmployeeDAL's head-count, family, wage and tax loaders for one pay period, taken from pay
 * group G1's PGRP_TRX row for March 2024. The seeded employees are still paid (no
 * LAST_PAYMENT_DATE), last paid inside the period, or last paid before it. The same set is then
 * filtered by a Query whose XQuery text is added to the SQL, and by a department. A second test
 * checks that the tax load ends a terminated employee's year at the month of termination.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_CodeTests
    {
        [Fact]
        public void HeadCountTakesTheStillPaidAndExitHeadCountThoseLastPaidInThePeriodAndTheFiltersHoldForTheStillPaid()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO PGRP_TRX (PAY_GROUP, PERIOD, START_DATE, END_DATE) VALUES ('G1', '202403', '2024-03-01', '2024-03-31')");
            // E1 and E4 have no last payment date, E2 was last paid on 15 March, inside the
            // period, and E3 on 10 February, before it starts.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_GROUP, LAST_PAYMENT_DATE, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E1', 'G1', NULL, 'ACME', 'IT')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_GROUP, LAST_PAYMENT_DATE, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E2', 'G1', '2024-03-15', 'ACME', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_GROUP, LAST_PAYMENT_DATE) VALUES ('E3', 'G1', '2024-02-10')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_GROUP, LAST_PAYMENT_DATE, COMPANYCODE, DEPARTMENT_CODE) VALUES ('E4', 'G1', NULL, 'OTHER', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Family (EMP_CODE, birth_date) VALUES ('E1', '2015-01-01'), ('E1', '2018-01-01'), ('E4', '2016-01-01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202403', 'Gross_wage', 3000), ('E4', '202403', 'Gross_wage', 5000), ('E2', '202403', 'Gross_wage', 2000)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (EMP_NO, EFFECTIVE_DATE, TENURE_SERV) VALUES ('E1', '2020-01-01', 'PERM'), ('E4', '2020-01-01', 'PERM')");
            Period period = new Period();
            period.Value = "202403";
            period.Year = "2024";
            EmployeeDAL dal = new EmployeeDAL();
            Query acme = new Query();
            // XQuery is raw SQL with its own leading and. It narrows every call that takes it to
            // E1 and E2.
            acme.XQuery = " and COMPANYCODE='ACME'";
            Department it = new Department();
            it.Code = "IT";

            // Head count is E1, E2 and E4: 3. E3 drops out because its last payment predates the
            // period, and E2, last paid within it, is the single exit.
            Assert.Equal(3, dal.LoadHeadCountbyQueryandPeriod(new Query(), period, dbconn));
            Assert.Equal(1, dal.LoadExitHeadCountbyQueryandPeriod(new Query(), period, dbconn));
            Assert.Equal(2, dal.LoadHeadCountbyQueryandPeriod(acme, period, dbconn));
            // Among ACME staff only E1 has Family rows, so the wages with family are its 3000 and
            // the wages without family are E2's 2000. E4's children and 5000 are excluded by the
            // company filter.
            Assert.Equal(3000d, dal.LoadWagesWithFamilybyQueryandPeriod(acme, period, dbconn));
            Assert.Equal(2000d, dal.LoadWagesWithoutFamilybyQueryandPeriod(acme, period, dbconn));
            Assert.Equal(1, dal.LoadHeadCountWithFamilybyQueryandPeriod(acme, period, dbconn));
            // The family count is E1's two children.
            Assert.Equal(2, dal.LoadFamilyCountbyQueryandPeriod(acme, period, dbconn));
            Assert.Equal(2, dal.LoadTaxAmountbyQueryandPeriod(acme, period, dbconn).Rows.Count);
            Assert.Single(dal.LoadWagesbyQueryandPeriod(acme, period, dbconn).Rows);
            // With department IT and an empty Query, only E1 is returned.
            DataTable dt = dal.LoadWagesandBackPaybyDepartmentandQueryandPeriod(it, new Query(), period, dbconn);
            Assert.Single(dt.Rows);
            Assert.Equal("E1", dt.Rows[0]["emp_no"]);
        }

        [Fact]
        public void LoadTaxAmountEndsTheYearInTheMonthOfTheTermination()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E1 was terminated in April 2024, and E2 is still employed.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, HIRED_DATE, TERMINATION_DATE) VALUES ('E1', '2020-01-01', '2024-04-15'), ('E2', '2020-01-01', NULL)");
            Period period = new Period();
            period.Value = "202412";
            period.Year = "2024";

            DataTable dt = new EmployeeDAL().LoadTaxAmountbyQueryandPeriod(new Query(), period, dbconn);

            // With period 202412, E1's year must end in month 4, its termination month, while E2
            // runs to month 12. The rowno values are seven-digit, zero-padded strings.
            Assert.Equal(4, System.Convert.ToInt32(dt.Select("rowno = '0000001'")[0]["monthto"]));
            Assert.Equal(12, System.Convert.ToInt32(dt.Select("rowno = '0000002'")[0]["monthto"]));
        }
    }
}
