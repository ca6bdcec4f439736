/*
 * Checks that PeriodLorrevexDAL reads periods by employee type. Type code HRRT finds the row
 * stored under H, and SAEE finds the one stored under S. After DeleteByEmpType("S"), reading S
 * finds nothing.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PeriodLorrevexDALTests
    {
        [Fact]
        public void GetPeriodLorrevexByEmpTypeReadsTheSalariedOrHourlyGroupOfTheType()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PeriodLorrevexDAL dal = new PeriodLorrevexDAL();
            dal.Insert("202403", "M", "H", dbconn);
            dal.Insert("202404", "E", "S", dbconn);

            DataTable hourly = dal.GetPeriodLorrevexByEmpType("HRRT", dbconn);
            DataTable salaried = dal.GetPeriodLorrevexByEmpType("SAEE", dbconn);

            Assert.Single(hourly.Rows);
            Assert.Equal("202403", hourly.Rows[0]["PERIOD"]);
            Assert.Equal("M", hourly.Rows[0]["CYCLE"]);
            Assert.Single(salaried.Rows);
            Assert.Equal("202404", salaried.Rows[0]["PERIOD"]);
            dal.DeleteByEmpType("S", dbconn);
            Assert.Empty(dal.GetPeriodLorrevexByEmpType("S", dbconn).Rows);
        }
    }
}
