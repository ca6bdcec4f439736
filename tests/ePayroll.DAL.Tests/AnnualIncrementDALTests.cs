/*
 * Tests AnnualIncrementDAL against seeded employee, career (EMP_PROS) and salary-increase rows.
 * LoadByAllByEmploymentType is expected to join each increment to its career and employee by
 * employment type and keep only increments whose progression month falls between the filter's
 * FromPeriod and ToPeriod. DeleteIDAndPeriod is expected to remove a career's SALARY_INC rows
 * inside a period range while leaving other periods and other careers untouched.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class AnnualIncrementDALTests
    {
        [Fact]
        public void InsertThenLoadByEmploymentTypeTakesTheProgressionMonthsInThePeriods()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E01', 'ALI')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (CAREERID, EMP_NO, EMPLOYMENT_TYPE) VALUES ('7', 'E01', 'P')");
            AnnualIncrementDAL dal = new AnnualIncrementDAL();
            AnnualIncrement inc = new AnnualIncrement();
            inc.CAREERID = "7";
            inc.OLD_SALARY = "3000";
            inc.NEW_SALARY = "3150";
            inc.WAGE_INC_AMT = "150";
            inc.PROGRESSION_DATE = new DateTime(2024, 3, 15);
            dal.Insert(inc, dbconn);
            // The same object is inserted twice with a different date. 2024-03-15 falls inside
            // 202401 to 202403 and 2024-05-01 does not, so only the first insert is expected back.
            inc.PROGRESSION_DATE = new DateTime(2024, 5, 1);
            dal.Insert(inc, dbconn);
            FilterBy filter = new FilterBy();
            filter.EmploymentType = "P";
            filter.FromPeriod = "202401";
            filter.ToPeriod = "202403";

            DataTable dt = dal.LoadByAllByEmploymentType(filter, dbconn);

            Assert.Single(dt.Rows);
            // An AUTOID of 1 is expected, the id of the first row inserted, which is the March
            // increment.
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["AUTOID"]));
            Assert.Equal("ALI", dt.Rows[0]["EMP_NAME"]);
            // The salaries were set as strings and are expected back as decimal values.
            Assert.Equal(3000m, dt.Rows[0]["OLD_SALARY"]);
            Assert.Equal(3150m, dt.Rows[0]["NEW_SALARY"]);
            Assert.Equal(150m, dt.Rows[0]["WAGE_INC_AMT"]);
        }

        [Fact]
        public void DeleteIDAndPeriodDeletesTheCareersIncrementsOfThosePeriodsOnly()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Of the three rows, career 7 in 202403 lies inside the filter's range and should be
            // deleted. Career 7 in 202503 lies outside the range, and career 8 is a different id,
            // so both should remain.
            StandInDatabase.Execute(dbconn, "INSERT INTO SALARY_INC (CAREERID, PERIOD, NEW_SALARY) VALUES (7, '202403', 3150), (7, '202503', 3300), (8, '202403', 2800)");
            FilterBy filter = new FilterBy();
            filter.Idstring = "7";
            filter.FromPeriod = "202401";
            filter.ToPeriod = "202412";

            new AnnualIncrementDAL().DeleteIDAndPeriod(filter, dbconn);

            DataTable dt = new DataTable();
            // Passing dbconn.dbTrans reads on the connection's current transaction. Ordering by
            // CAREERID puts career 7's surviving row first and career 8's second.
            dbconn.FillTable("SELECT CAREERID, PERIOD FROM SALARY_INC ORDER BY CAREERID", dbconn.dbTrans, dt);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("202503", dt.Rows[0]["PERIOD"]);
            Assert.Equal(8, Convert.ToInt32(dt.Rows[1]["CAREERID"]));
        }
    }
}
