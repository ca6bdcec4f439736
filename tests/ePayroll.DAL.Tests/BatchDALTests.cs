/*
 * Exercises BatchDAL on a connection each test gets from StandInDatabase.Open, building every
 * Batch through NewBatch so that only the group, report id and date vary. The first test inserts
 * three batches, rewrites one through UpdateByReportId and reads the group back with
 * LoadQuerybyBatchPeriodCycle. The second inserts a prior-year batch, runs InitializeBatch for a
 * year and then checks each month's groups with LoadByPeriodCycle. Both tests write their rows
 * before the load calls that count them.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class BatchDALTests
    {
        /// <summary>
        /// Every batch shares period 202403, cycle M and an HR query filter, so the loads select on
        /// group alone; passing null for reportId and date builds the probe used for lookups.
        /// </summary>
        private static Batch NewBatch(string group, string reportId, string date)
        {
            Batch batch = new Batch();
            batch.BATCH_GROUP = group;
            batch.DESCRIPTION = "Batch " + group;
            batch.TRANSACTIONDATE = date;
            batch.PERIOD.Value = "202403";
            batch.CYCLE.Code = "M";
            batch.QUERY_DATA = "AND DEPARTMENT_CODE = 'HR'";
            batch.REPORTID = reportId;
            return batch;
        }

        [Fact]
        public void InsertUpdateByReportIdThenLoadQuerybyBatchPeriodCycle()
        {
            DbConnect dbconn = StandInDatabase.Open();
            BatchDAL dal = new BatchDAL();
            dal.Insert(NewBatch("A", "1", "2024-03-01"), dbconn);
            dal.Insert(NewBatch("A", "2", "2024-03-05"), dbconn);
            dal.Insert(NewBatch("B", "3", "2024-03-06"), dbconn);
            Batch changed = NewBatch("A", "1", "2024-03-09");
            changed.QUERY_DATA = "AND DEPARTMENT_CODE = 'IT'";

            // Only report 1 changes: its date moves to 2024-03-09 and its filter to IT, while
            // report 2 in group A and report 3 in group B stay as inserted.
            dal.UpdateByReportId(changed, dbconn);
            DataTable dt = dal.LoadQuerybyBatchPeriodCycle(NewBatch("A", null, null), dbconn).Tables[0];

            // Group A holds reports 1 and 2, so two rows come back and group B's report 3 is
            // excluded; the assertions expect report 1 before report 2.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["REPORTID"]));
            Assert.Equal("AND DEPARTMENT_CODE = 'IT'", dt.Rows[0]["QUERY_DATA"]);
            Assert.Equal("202403", dt.Rows[0]["PERIOD"]);
            Assert.Equal("M", dt.Rows[0]["CYCLE"]);
            Assert.Equal(new DateTime(2024, 3, 9), dt.Rows[0]["TRANSACTIONDATE"]);
            Assert.Equal(2, Convert.ToInt32(dt.Rows[1]["REPORTID"]));
        }

        [Fact]
        public void InitializeBatchCopiesLastYearsBatchesAndAddsTheDefaultsOfEachMonth()
        {
            DbConnect dbconn = StandInDatabase.Open();
            BatchDAL dal = new BatchDAL();
            Batch lastYear = NewBatch("A", "7", "2023-03-01");
            lastYear.PERIOD.Value = "202303";
            dal.Insert(lastYear, dbconn);
            dal.Insert(NewBatch("OLD", "8", "2024-03-01"), dbconn);
            Period period = new Period();
            period.IniYear = "2024";

            // InitializeBatch is given only the year 2024; batch A for 202303 and batch OLD for
            // 202403 already exist when it runs.
            dal.InitializeBatch(period, dbconn);

            Period march = new Period();
            march.sPeriod = "202403";
            Cycle monthly = new Cycle();
            monthly.Code = "M";
            DataTable groups = dal.LoadByPeriodCycle(march, monthly, dbconn);
            // March 2024 monthly is expected to hold DEFAULT first and then A, copied from the
            // 202303 batch; OLD, inserted directly for 202403, is not among the two rows.
            Assert.Equal(2, groups.Rows.Count);
            Assert.Equal("DEFAULT", groups.Rows[0]["BATCH_GROUP"]);
            Assert.Equal("A", groups.Rows[1]["BATCH_GROUP"]);
            Batch copied = NewBatch("A", null, null);
            DataTable a = dal.LoadQuerybyBatchPeriodCycle(copied, dbconn).Tables[0];
            // The copied batch keeps the HR filter and report id 7 of last year's batch.
            Assert.Equal("AND DEPARTMENT_CODE = 'HR'", a.Rows[0]["QUERY_DATA"]);
            Assert.Equal(7, Convert.ToInt32(a.Rows[0]["REPORTID"]));
            march.sPeriod = "202411";
            monthly.Code = "3";
            // Period 202411 with cycle code 3 is expected to yield exactly one group row.
            Assert.Single(dal.LoadByPeriodCycle(march, monthly, dbconn).Rows);
        }
    }
}
