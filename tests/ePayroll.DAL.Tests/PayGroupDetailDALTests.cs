/*
 * Checks that InitializePayGroupDetails copies only the week rows of the year just before IniYear
 * into IniYear, and that calling it again leaves no duplicates. The copy is then read back by pay
 * group and year.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PayGroupDetailDALTests
    {
        [Fact]
        public void InitializeCopiesLastYearsWeeksIntoTheNewYearOnce()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO PayGroupDetails (PAYGROUP, [YEAR], WEEKNUMBER, DAY1, DAY10) VALUES ('PG', 2024, '1', '5', '2'), ('PG', 2024, '2', '6', '1'), ('PG', 2023, '1', '9', '9')");
            PayGroupDetailDAL dal = new PayGroupDetailDAL();
            Period period = new Period { IniYear = "2025" };

            // The second call also returns 2, yet the later load finds only two rows, so repeating
            // the initialisation does not double the weeks.
            Assert.Equal(2, dal.InitializePayGroupDetails(period, dbconn));
            Assert.Equal(2, dal.InitializePayGroupDetails(period, dbconn));

            PayGroup paygroup = new PayGroup();
            paygroup.Code = "PG";
            paygroup.Period.Year = "2025";
            DataTable dt = dal.LoadPayGroupDetailsByPayGroupAndYear(paygroup, dbconn);
            Assert.Equal(2, dt.Rows.Count);
            // A copied week keeps its day values and pay group code, and its YEAR holds the new
            // year as an integer.
            DataRow week1 = dt.Select("WEEKNUMBER = '1'")[0];
            Assert.Equal("5", week1["DAY1"]);
            Assert.Equal("2", week1["DAY10"]);
            Assert.Equal(2025, week1["YEAR"]);
            Assert.Equal("PG", week1["PAYGROUP"]);
        }
    }
}
