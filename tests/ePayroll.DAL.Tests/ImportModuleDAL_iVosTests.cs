/*
 * Covers the employee-calendar import path in ImportModuleDAL. INSERT_EMP_CLD adds days, and
 * LOAD_EMPCLD_BY_DATE_EMPNO reads one employee's days inside the STARTDATE/ENDDATE range of a
 * PAYGROUP_OBJ. UPDATE_EMP_CLD_BYID then changes one day's work code by row ID, and
 * EmployeeCalendarDAL reads the change back.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ImportModuleDAL_iVosTests
    {
        [Fact]
        public void ImportedCalendarDaysOfTheRangeLoadAndTakeANewWorkCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            ImportModuleDAL dal = new ImportModuleDAL();
            CALENDAR_OBJ day = new CALENDAR_OBJ();
            day.EMP_NO = "E1";
            day.WORKCODE = "W";
            foreach (string date in new[] { "2024-01-31", "2024-02-01", "2024-02-02" })
            {
                day.DATE = date;
                // INSERT_EMP_CLD returns 0 for each of these inserts.
                Assert.Equal(0, dal.INSERT_EMP_CLD(day, dbconn));
            }
            PAYGROUP_OBJ range = new PAYGROUP_OBJ();
            range.EMP_NO = "E1";
            range.STARTDATE = "2024-02-01";
            range.ENDDATE = "2024-02-29";

            // The first date falls before STARTDATE, so the range drops it. The two later days
            // come back with the earliest first.
            DataTable dt = dal.LOAD_EMPCLD_BY_DATE_EMPNO(range, dbconn);
            // Row 1 of the loaded table is the second day in the range, so its ID is the one set
            // to OFF. The count assertions afterwards read the table that was already loaded.
            dal.UPDATE_EMP_CLD_BYID(Convert.ToInt32(dt.Rows[1]["ID"]), "OFF", dbconn);

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(new DateTime(2024, 2, 1), Convert.ToDateTime(dt.Rows[0]["DATE"]));
            DataTable days = new EmployeeCalendarDAL().GetCalendarByDate("E1", new DateTime(2024, 2, 2), dbconn);
            Assert.Single(days.Rows);
            Assert.Equal("OFF", days.Rows[0]["WORKCODE"]);
        }
    }
}
