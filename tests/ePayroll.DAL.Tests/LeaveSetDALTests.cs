/*
 * Checks that InitializeLeaveSet copies the previous year's LEAVESET rows into the year given in
 * Period.IniYear, and that LoadPeriodByLeaveSet lists each period once.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class LeaveSetDALTests
    {
        [Fact]
        public void InitializeCopiesLastYearsSetsAYearOnAndPeriodsListTheGeneralSets()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO LEAVESET (PERIOD, SCHEME, START_DATE, END_DATE, LEAVE_CODE, LEAVE_SCHEME, COMPANY_CODE) VALUES (2023, 'A', '2023-01-01', '2023-12-31', 'AL', NULL, NULL)");
            StandInDatabase.Execute(dbconn, "INSERT INTO LEAVESET (PERIOD, SCHEME, START_DATE, END_DATE, LEAVE_CODE, LEAVE_SCHEME, COMPANY_CODE) VALUES (2023, 'B', '2023-01-01', '2023-12-31', 'SL', 'S1', 'LRX')");
            // A 2024 row exists before initialization; its scheme OLD sorts after A and B, so the
            // row assertions below read only copied rows.
            StandInDatabase.Execute(dbconn, "INSERT INTO LEAVESET (PERIOD, SCHEME, LEAVE_CODE) VALUES (2024, 'OLD', 'XX')");
            Period period = new Period();
            period.IniYear = "2024";
            LeaveSetDAL dal = new LeaveSetDAL();

            // Returns 2, one for each copied 2023 row; the dates move one year, 2023-01-01 to
            // 2024-01-01 and 2023-12-31 to 2024-12-31, a NULL LEAVE_SCHEME comes back as an empty
            // string, and COMPANY_CODE is carried over.
            Assert.Equal(2, dal.InitializeLeaveSet(period, dbconn));

            DataTable copied = new DataTable();
            dbconn.FillTable("SELECT * FROM LEAVESET WHERE PERIOD = 2024 ORDER BY SCHEME", false, ref copied);
            Assert.Equal("A", copied.Rows[0]["SCHEME"]);
            Assert.Equal(new DateTime(2024, 1, 1), Convert.ToDateTime(copied.Rows[0]["START_DATE"]));
            Assert.Equal(new DateTime(2024, 12, 31), Convert.ToDateTime(copied.Rows[0]["END_DATE"]));
            Assert.Equal("", copied.Rows[0]["LEAVE_SCHEME"]);
            Assert.Equal("S1", copied.Rows[1]["LEAVE_SCHEME"]);
            Assert.Equal("LRX", copied.Rows[1]["COMPANY_CODE"]);
            // 2023 and 2024 each appear once, in ascending order, although each period holds
            // several rows.
            DataTable periods = dal.LoadPeriodByLeaveSet(dbconn);
            Assert.Equal(2, periods.Rows.Count);
            Assert.Equal(2023, Convert.ToInt32(periods.Rows[0]["PERIOD"]));
            Assert.Equal(2024, Convert.ToInt32(periods.Rows[1]["PERIOD"]));
        }
    }
}
