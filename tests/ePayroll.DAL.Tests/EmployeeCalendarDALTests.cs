/*
 * Checks EmployeeCalendarDAL's per-day work codes: days are inserted one at a time, changed by
 * date and by id, and read back for the dates of the employee's pay group.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeCalendarDALTests
    {
        [Fact]
        public void CalendarDaysOfThePayGroupPeriodLoadWithTheirWorkCodes()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmployeeCalendarDAL dal = new EmployeeCalendarDAL();
            Calendar day = new Calendar();
            day.Employee.No = "E1";
            day.WorkCode = "W";
            foreach (string date in new[] { "2024-01-31", "2024-02-01", "2024-02-29", "2024-03-01" })
            {
                day.Date = date;
                dal.InsertEmployeeCalendar(day, dbconn);
            }
            day.Date = "2024-02-01";
            day.WorkCode = "OFF";
            dal.UpdateCalendarByID(day, dbconn);
            DataTable ids = dal.LoadIDByFromTo("E1", new DateTime(2024, 2, 29), new DateTime(2024, 2, 29), dbconn);
            // The day for 2024-02-29 was the third insert, so its ID is 3; the int overload sets
            // its work code to REST.
            dal.UpdateCalendarByID(Convert.ToInt32(ids.Rows[0]["ID"]), "REST", dbconn);
            Employee emp = new Employee();
            emp.No = "E1";
            emp.PayGroup.StartDate = new DateTime(2024, 2, 1);
            emp.PayGroup.EndDate = new DateTime(2024, 2, 29);

            DataTable dt = dal.GetEmployeeCalendar(emp, dbconn);

            // The pay group runs from 2024-02-01 to 2024-02-29, so 31 January and 1 March are left
            // out while both end days are kept.
            Assert.Equal(2, dt.Rows.Count);
            // The rows are sorted by DATE here, so the test does not depend on the order they are
            // returned in.
            DataRow[] rows = dt.Select("", "DATE");
            Assert.Equal(new DateTime(2024, 2, 1), Convert.ToDateTime(rows[0]["DATE"]));
            Assert.Equal("OFF", rows[0]["WORKCODE"]);
            Assert.Equal(3, Convert.ToInt32(rows[1]["ID"]));
            Assert.Equal("REST", rows[1]["WORKCODE"]);
        }
    }
}
