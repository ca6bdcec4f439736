/*
 * Builds two weeks of pay group day settings for two employees in 2023 and changes one week for
 * E1. It then runs the year initialization into 2024 and checks that only the current employee's
 * weeks are copied, along with their day values.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeePaygroupDetailDALTests
    {
        [Fact]
        public void LastYearsWeeksOfCurrentEmployeesAreCarriedIntoTheNewYear()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_GROUP) VALUES ('E1', 'PG1')");
            // E2 has a last payment date in 2022, so its weeks are expected not to be carried into
            // the new year.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_GROUP, LAST_PAYMENT_DATE) VALUES ('E2', 'PG1', '2022-06-30')");
            EmployeePaygroupDetailDAL dal = new EmployeePaygroupDetailDAL();
            PayGroup week = new PayGroup();
            week.Code = "PG1";
            week.Period.Year = "2023";
            week.Day1 = "F";
            week.Day6 = "H";
            foreach (string emp in new[] { "E1", "E2" })
            {
                // The same PayGroup object is reused, with Employee.No and Weeknumber changed
                // before each insert.
                week.Employee.No = emp;
                week.Weeknumber = "1";
                dal.InsertEmployeePayGroupDetails(week, dbconn);
                week.Weeknumber = "2";
                dal.InsertEmployeePayGroupDetails(week, dbconn);
            }
            week.Employee.No = "E1";
            // Weeknumber is still 2 from the loop, so the update targets E1's week 2 and sets DAY7
            // only there.
            week.Day7 = "O";
            dal.UpdateEmployeePayGroupDetails(week, dbconn);
            Period period = new Period();
            period.IniYear = "2024";

            int copied = dal.InitializeEmpPayGroupDetails(period, dbconn);

            // Two rows are copied: E1's weeks 1 and 2.
            Assert.Equal(2, copied);
            week.Period.Year = "2024";
            DataTable dt = dal.LoadEmployeePayGroupDetails(week, dbconn);
            Assert.Equal(2, dt.Rows.Count);
            DataRow second = dt.Select("WEEKNUMBER = 2")[0];
            Assert.Equal("PG1", second["PAYGROUP"]);
            Assert.Equal("F", second["DAY1"]);
            Assert.Equal("H", second["DAY6"]);
            Assert.Equal("O", second["DAY7"]);
            // Week 1 was never updated, so its DAY7 stays null after the copy.
            Assert.Equal(DBNull.Value, dt.Select("WEEKNUMBER = 1")[0]["DAY7"]);
        }
    }
}
