/*
 * Checks IncoCalcDAL, which stores calculation text for each employee, period and cycle. It
 * inserts three rows, reads one text back with GetCalcText, and then applies two deletes. One
 * delete removes every period except the given one, and the other removes one employee's cycle.
 * The private Count helper reads INCO_CALC directly, so the deletes are checked without relying on
 * the DAL's own reads.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class IncoCalcDALTests
    {
        private static IncoCalc Calc(string emp, string period, string cycle, string text)
        {
            IncoCalc calc = new IncoCalc();
            calc.Emp_No = emp;
            calc.Period = period;
            calc.Cycle = cycle;
            calc.TextFile = text;
            calc.UserID = "ADMIN";
            return calc;
        }

        /// <summary>
        /// Counts every INCO_CALC row with no filter.
        /// </summary>
        private static int Count(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM INCO_CALC", false, ref dt);
            return dt.Rows.Count;
        }

        [Fact]
        public void InsertsReadsTheCalculationTextAndDeletes()
        {
            DbConnect dbconn = StandInDatabase.Open();
            IncoCalcDAL dal = new IncoCalcDAL();
            // The text is passed wrapped in single quotes, and GetCalcText returns it without
            // them.
            dal.Insert(Calc("E1", "202401", "1", "'Gross 5000; tax 120'"), dbconn);
            dal.Insert(Calc("E1", "202401", "2", "'Gross 100; tax 0'"), dbconn);
            dal.Insert(Calc("E2", "202312", "1", "'old'"), dbconn);

            // The text argument is null here because GetCalcText selects by employee, period and
            // cycle. The result table is named dt_INCOCALC.
            DataTable dt = dal.GetCalcText(Calc("E1", "202401", "1", null), dbconn);
            Assert.Equal("dt_INCOCALC", dt.TableName);
            Assert.Single(dt.Rows);
            Assert.Equal("Gross 5000; tax 120", dt.Rows[0]["TEXT_FILE"]);

            // Only Period is set. The E2 row from period 202312 is removed, which leaves the two
            // E1 rows.
            dal.DeleteDataNotInCurrentPeriod(Calc(null, "202401", null, null), dbconn);
            Assert.Equal(2, Count(dbconn));
            // Removes the E1 cycle 2 row. The cycle 1 row for the same employee and period
            // remains, as the last GetCalcText shows.
            dal.DeleteDataByEmpNoAndCycle(Calc("E1", null, "2", null), dbconn);
            Assert.Equal(1, Count(dbconn));
            Assert.Single(dal.GetCalcText(Calc("E1", "202401", "1", null), dbconn).Rows);
        }
    }
}
