/*
 * Checks two EmployeeDAL helpers. GetHiredEmp lists staff hired between the Start and End
 * parameters, turning IC, sex, race and dates into report fields. GetDailyRate divides the current
 * salary by a count of working days: the pay group's days for the month by default, or days from
 * the company's profile when the pay group sets a formula.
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
    public class EmployeeDAL_ESolutionEPayrollDALTests
    {
        [Fact]
        public void GetHiredEmpGivesTheNewOrElseTheOldICAndTheDatesDigitByDigit()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E1 has a new IC, so it is preferred over the old one.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, NEW_IC, OLD_IC, DOB, SEX, RACE_CODE, HIRED_DATE) VALUES ('E1', 'Ali', '800102-01-1111', 'A1', '1980-01-02', 'M', 'MALA', '2024-03-04')");
            // E2's new IC is empty, so the old IC A2 is used.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, NEW_IC, OLD_IC, DOB, SEX, RACE_CODE, HIRED_DATE) VALUES ('E2', 'Bee', '', 'A2', '1970-11-12', 'F', 'CHIN', '2024-03-20')");
            // E3 was hired on 1 April, after End, and is excluded.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, HIRED_DATE) VALUES ('E3', 'Cat', '2024-04-01')");
            Dictionary<string, object> param = new Dictionary<string, object> { { "Start", new DateTime(2024, 3, 1) }, { "End", new DateTime(2024, 3, 31) } };

            DataTable dt = new EmployeeDAL().GetHiredEmp(dbconn, param);

            Assert.Equal(2, dt.Rows.Count);
            DataRow ali = dt.Rows[0];
            Assert.Equal("Ali", ali["EMP_NAME"]);
            Assert.Equal("800102-01-1111", ali["IC"]);
            // ICStatus is B when the new IC is used and L when the fallback old IC is used.
            Assert.Equal("B", ali["ICStatus"]);
            // Dates are split into single digits of the ddMMyyyy text, numbered from the right
            // end. For 1980-01-02 the text is "02011980", so DOB0 is '0', DOB3 '1', DOB6 '2' and
            // DOB7 '0'.
            Assert.Equal("0", ali["DOB7"]);
            Assert.Equal("2", ali["DOB6"]);
            Assert.Equal("1", ali["DOB3"]);
            Assert.Equal("0", ali["DOB0"]);
            // Sex M is expected as L and F as P; race MALA maps to 01 and CHIN to 02.
            Assert.Equal("L", ali["SEX"]);
            Assert.Equal("01", ali["RACE_CODE_DESC"]);
            // The same digit split applies to the hire date: "04032024" gives '4' at HIRED_DATE6.
            Assert.Equal("4", ali["HIRED_DATE6"]);
            DataRow bee = dt.Rows[1];
            Assert.Equal("A2", bee["IC"]);
            Assert.Equal("L", bee["ICStatus"]);
            Assert.Equal("P", bee["SEX"]);
            Assert.Equal("02", bee["RACE_CODE_DESC"]);
        }

        [Fact]
        public void GetDailyRateOfASalariedEmployeeByDefaultDividesTheSalaryByThisMonthsWorkingDays()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO, PAY_EFFECTIVE_DATE, NEW_SALARY, ID) VALUES ('E1', '2024-01-01', 2600, 1)");
            // The 202402 row has 13+13=26 days and would give 100, so 104 can only come from the
            // 202403 row.
            StandInDatabase.Execute(dbconn, "INSERT INTO PGRP_TRX (PAY_GROUP, PERIOD, WORK_DAY1, WORK_DAY2) VALUES ('G1', '202402', '13', '13')");
            StandInDatabase.Execute(dbconn, "INSERT INTO PGRP_TRX (PAY_GROUP, PERIOD, WORK_DAY1, WORK_DAY2) VALUES ('G1', '202403', '12', '13')");
            Employee employee = new Employee();
            employee.No = "E1";
            employee.Period.Year = "2024";
            employee.Period.Value = "202403";
            employee.PayGroup.Code = "G1";
            employee.PayType.Code = "S";
            // GetDailyRate takes a raw connection plus a transaction, so one is opened on the test
            // connection.
            IDbTransaction tran = dbconn.dbConn.BeginTransaction();

            double rate = new EmployeeDAL().GetDailyRate(employee, "MALAYSIA", "P1", dbconn.dbConn, tran);

            // Worked case: the 202403 working days are 12+13=25, and the salary 2600/25 = 104.
            Assert.Equal(104, rate);
        }

        [Fact]
        public void GetDailyRateWithThePayGroupsUserDefinedDaysFormulaDividesTheSalaryByThoseDays()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO, PAY_EFFECTIVE_DATE, NEW_SALARY, ID) VALUES ('E1', '2024-01-01', 2600, 1)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANYCODE) VALUES ('E1', 'ACME')");
            // These rows link E1's company ACME in MALAYSIA to profile P1, whose CODE16 holds 26.
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies_Countries (CompanyCode, Country, PROFILECODE) VALUES ('ACME', 'MALAYSIA', 'P1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO PAYPARA1 (PROFILECODE, CODE16) VALUES ('P1', '26')");
            Employee employee = new Employee();
            employee.No = "E1";
            employee.Period.Year = "2024";
            employee.Period.Value = "202403";
            employee.PayGroup.Code = "G1";
            // Setting a DailyRateFormula on the pay group switches the divisor away from the
            // PGRP_TRX work days, none of which are seeded here.
            employee.PayGroup.DailyRateFormula = "12";
            employee.PayType.Code = "S";
            IDbTransaction tran = dbconn.dbConn.BeginTransaction();

            double rate = new EmployeeDAL().GetDailyRate(employee, "MALAYSIA", "P1", dbconn.dbConn, tran);

            // Worked case: 2600 divided by the profile's 26 days gives 100.
            Assert.Equal(100, rate);
        }
    }
}
