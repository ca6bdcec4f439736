/*
 * Checks PayGroupTrxDAL's per-period rows for one pay group: insert, UpdatePayGroupWeekly2, loads
 * by year and by period, min/max dates, the end-date lookup and deletion by year. NewPeriod builds
 * a PayGroup for code PG in a fixed year with its start on the 1st, mid on the 15th and end on the
 * 28th of the given month. Only the period text and month change between calls.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PayGroupTrxDALTests
    {
        private static PayGroup NewPeriod(string period, int month)
        {
            PayGroup paygroup = new PayGroup();
            paygroup.Code = "PG";
            paygroup.Period.IniYear = "2024";
            paygroup.Period.Year = "2024";
            paygroup.Period.sPeriod = period;
            paygroup.StartDate = new DateTime(2024, month, 1);
            paygroup.MidDate = new DateTime(2024, month, 15);
            paygroup.EndDate = new DateTime(2024, month, 28);
            paygroup.WorkDay1 = "10";
            paygroup.WorkDay2 = "0";
            paygroup.TotalDay = "20";
            paygroup.Weeknumber = "0";
            return paygroup;
        }

        [Fact]
        public void InsertedPeriodsUpdateAndLoadForThePayGroupsYear()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PayGroupTrxDAL dal = new PayGroupTrxDAL();
            dal.Insert(NewPeriod("202401", 1), dbconn);
            dal.Insert(NewPeriod("202402", 2), dbconn);
            PayGroup february = NewPeriod("202402", 2);
            february.EndDate = new DateTime(2024, 2, 29);
            // The update is matched on pay group and period. Only the February row's end date
            // moves to the 29th, and the January row keeps its dates, as the min/max check shows.
            dal.UpdatePayGroupWeekly2(february, dbconn);

            DataTable dt = new DataTable();
            dt.Load(dal.LoadAllDataByPayGroupAndYear(february, dbconn));

            Assert.Equal(2, dt.Rows.Count);
            DataRow row = dt.Select("PERIOD = '202402'")[0];
            Assert.Equal(new DateTime(2024, 2, 1), row["START_DATE"]);
            Assert.Equal(new DateTime(2024, 2, 15), row["MID_DATE"]);
            Assert.Equal(new DateTime(2024, 2, 29), row["END_DATE"]);
            Assert.Equal("10", row["WORK_DAY1"]);
            // WorkDay2 is set to "0" but comes back as null, while WorkDay1 comes back as the text
            // "10" and TotalDay as a decimal.
            Assert.Equal(DBNull.Value, row["WORK_DAY2"]);
            Assert.Equal(20m, row["TOTAL"]);
            Assert.Equal(new DateTime(2024, 2, 29), dal.GetEndDate("PG", "202402", dbconn));
            DataTable minmax = dal.GetMinMaxDateDB("PG", "2024", dbconn);
            Assert.Equal(new DateTime(2024, 1, 1), minmax.Rows[0]["START_DATE"]);
            Assert.Equal(new DateTime(2024, 2, 29), minmax.Rows[0]["END_DATE"]);
            // The object is built for month 12, so its own dates differ from the stored ones.
            // Afterwards its end date matches the stored January row, so the lookup uses code and
            // period and writes the found dates into the ref argument.
            PayGroup loaded = NewPeriod("202401", 12);
            dal.GetPayGroupDatebyPaygroupandPeriod(ref loaded, dbconn);
            Assert.Equal(new DateTime(2024, 1, 28), loaded.EndDate);
            dal.DeletePGRP_TRXByYearAndPayGroup(february, dbconn);
            // This check passes whether the query returns no row or one row with null dates,
            // because it filters on START_DATE instead of counting rows.
            Assert.Empty(dal.GetMinMaxDateByPayGroupAndYear(february, dbconn).Select("START_DATE IS NOT NULL"));
        }

        [Fact]
        public void GetPayGroupDateFindsThePeriodWithoutAMidDate()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PayGroupTrxDAL dal = new PayGroupTrxDAL();
            PayGroup march = NewPeriod("202403", 3);
            dal.Insert(march, dbconn);
            // DateTime.MinValue is written as the mid date. The reload still returns true and
            // gives MinValue back, so a missing mid date does not make the period lookup fail.
            march.MidDate = DateTime.MinValue;
            dal.UpdatePayGroupWeekly2(march, dbconn);
            PayGroup loaded = NewPeriod("202403", 12);

            Assert.True(dal.GetPayGroupDatebyPaygroupandPeriod(ref loaded, dbconn));
            Assert.Equal(DateTime.MinValue, loaded.MidDate);
            Assert.Equal(new DateTime(2024, 3, 28), loaded.EndDate);
        }
    }
}
