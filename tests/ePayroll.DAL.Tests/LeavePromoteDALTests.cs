/*
 * Drives LeavePromoteDAL through inserts, updates keyed either by employee and scheme or by FK_LV,
 * and four kinds of delete. Results are checked both through LoadByEmpNo and through NewTable,
 * which reads LV_PROMOTE directly.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class LeavePromoteDALTests
    {
        private static LeaveBenefitScheme Promote(string emp, string scheme, string fk, DateTime date)
        {
            LeaveBenefitScheme promote = new LeaveBenefitScheme();
            promote.Employee.No = emp;
            promote.LEAVE_SCHEME = scheme;
            promote.FK_LV = fk;
            promote.LV_EFF_DATE = date;
            return promote;
        }

        /// <summary>
        /// Reads LV_PROMOTE ordered by FK_LV, so while all three inserts remain, Rows[1] is the
        /// FK_LV 2 row.
        /// </summary>
        private static DataTable NewTable(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM LV_PROMOTE ORDER BY FK_LV", false, ref dt);
            return dt;
        }

        [Fact]
        public void WritesBothPromotionTablesAndReadsTheRowsOfEach()
        {
            DbConnect dbconn = StandInDatabase.Open();
            LeavePromoteDAL dal = new LeavePromoteDAL();
            dal.Insert(Promote("E1", "A", "1", new DateTime(2024, 1, 1)), dbconn);
            // Inserted with default(DateTime); UpdateByFK_LV later gives this row a real date.
            dal.Insert(Promote("E1", "B", "2", default(DateTime)), dbconn);
            dal.Insert(Promote("E2", "A", "3", new DateTime(2024, 1, 1)), dbconn);
            // With no FK_LV set, this update finds E1's scheme A row and moves its date from 1
            // January to 1 March 2024.
            dal.Update(Promote("E1", "A", null, new DateTime(2024, 3, 1)), dbconn);
            // No employee is set; the FK_LV 2 row changes its scheme from B to C and gets 1 April
            // 2024.
            dal.UpdateByFK_LV(Promote(null, "C", "2", new DateTime(2024, 4, 1)), dbconn);

            DataTable dt = dal.LoadByEmpNo(Promote("E1", null, null, default(DateTime)), dbconn);
            Assert.Equal(2, dt.Rows.Count);
            DataRow a = dt.Select("FK_LV = '1'")[0];
            Assert.Equal("A", a["LEAVE_SCHEME"]);
            Assert.Equal(new DateTime(2024, 3, 1), Convert.ToDateTime(a["EFFECTIVE_DATE"]));
            DataRow c = dt.Select("FK_LV = '2'")[0];
            Assert.Equal("C", c["LEAVE_SCHEME"]);
            Assert.Equal(new DateTime(2024, 4, 1), Convert.ToDateTime(c["EFFECTIVE_DATE"]));
            Assert.Equal("C", NewTable(dbconn).Rows[1]["LEAVE_SCHEME"]);

            // FK_LV 3 belongs to E2, so E1's two rows survive and LV_PROMOTE keeps 2 rows.
            dal.DeleteByFK_LV(Promote(null, null, "3", default(DateTime)), dbconn);
            Assert.Equal(2, NewTable(dbconn).Rows.Count);
            // Removes E1's scheme C row and leaves its scheme A row; Delete then drops all of E1's
            // rows, which empties LV_PROMOTE because E2's row is already gone.
            dal.DeleteByScheme(Promote("E1", "C", null, default(DateTime)), dbconn);
            Assert.Equal(1, dal.LoadByEmpNo(Promote("E1", null, null, default(DateTime)), dbconn).Rows.Count);
            dal.Delete(Promote("E1", null, null, default(DateTime)), dbconn);
            Assert.Empty(dal.LoadByEmpNo(Promote("E1", null, null, default(DateTime)), dbconn).Rows);
            Assert.Empty(NewTable(dbconn).Rows);
        }
    }
}
