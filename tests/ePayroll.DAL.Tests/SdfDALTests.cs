/*
 * Exercises SdfDAL. A rate row for the year before IniYear is seeded, and InitializeSDF copies it
 * into IniYear. GetSDFbyPeriod then finds the copy by a period inside that year. Update changes
 * the copy's rates by ID while the seeded row keeps its own.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class SdfDALTests
    {
        [Fact]
        public void InitializeSDFCopiesLastYearsRatesAndUpdateChangesThem()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO SDF (PERIODSTART, PERIODEND, SDF, SDF_MIN, SDF_MAX) VALUES ('202301', '202312', 0.25, 2, 11.25)");
            Period period = new Period();
            period.IniYear = "2024";
            SdfDAL dal = new SdfDAL();

            // Returns 1 with one seeded row to copy.
            Assert.Equal(1, dal.InitializeSDF(period, dbconn));

            period.Value = "202406";
            DataTable dt = dal.GetSDFbyPeriod(period, dbconn);
            Assert.Single(dt.Rows);
            // The copy keeps the rates, but its range moves to the first and last month of
            // IniYear. The seeded row's range does not cover the period asked for, so it is not
            // returned.
            Assert.Equal("202401", dt.Rows[0]["PERIODSTART"]);
            Assert.Equal("202412", dt.Rows[0]["PERIODEND"]);
            Assert.Equal(0.25m, System.Convert.ToDecimal(dt.Rows[0]["SDF"]));
            Assert.Equal(2m, System.Convert.ToDecimal(dt.Rows[0]["SDF_MIN"]));
            Assert.Equal(11.25m, System.Convert.ToDecimal(dt.Rows[0]["SDF_MAX"]));
            FundLevy fund = new FundLevy();
            fund.ID = dt.Rows[0]["ID"].ToString();
            fund.SDF = "0.5";
            fund.SDF_MIN = "3";
            fund.SDF_MAX = "12";

            dal.Update(fund, dbconn);

            DataRow row = dal.LoadByID(System.Convert.ToInt32(fund.ID), dbconn).Rows[0];
            Assert.Equal(0.5m, System.Convert.ToDecimal(row["SDF"]));
            Assert.Equal(3m, System.Convert.ToDecimal(row["SDF_MIN"]));
            Assert.Equal(12m, System.Convert.ToDecimal(row["SDF_MAX"]));
            // The seeded row still has id 1 and its 0.25 rate, so Update touched only the copy's
            // ID.
            Assert.Equal(0.25m, System.Convert.ToDecimal(dal.LoadByID(1, dbconn).Rows[0]["SDF"]));
        }
    }
}
