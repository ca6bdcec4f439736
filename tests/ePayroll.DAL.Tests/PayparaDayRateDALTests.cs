/*
 * Checks that PayparaDayRateDAL stores one rate row per profile and day description, updates a row
 * by AutoID, and reads one row back by profile code and pay type.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PayparaDayRateDALTests
    {
        [Fact]
        public void InsertUpdateThenLoadDataByProfileCodeAndDayDesc()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PayparaDayRateDAL dal = new PayparaDayRateDAL();
            foreach (string day in new[] { "SATURDAY", "SUNDAY" })
            {
                PayparaDayRate rate = new PayparaDayRate();
                rate.daydesc = day;
                rate.dailyhour = "8";
                rate.Profile.Code = "MY01";
                dal.Insert(rate, dbconn);
            }
            PayparaDayRate saturday = new PayparaDayRate();
            // AutoID "1" is the first row inserted into the new database, the Saturday one. The
            // update object sets no day or profile, yet that row still matches the Saturday lookup
            // afterwards with the new hours.
            saturday.AutoID = "1";
            saturday.dailyhour = "4.5";
            dal.Update(saturday, dbconn);
            Computation computation = new Computation();
            computation.PROFILECODE = "MY01";
            // The Computation's PAY_TYPE is matched against the stored day description.
            computation.PAY_TYPE = "SATURDAY";

            DataTable dt = dal.LoadDataByProfileCodeAndDayDesc(computation, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal(4.5m, dt.Rows[0]["DAILY_HOUR"]);
            saturday.Profile.Code = "MY01";
            // Both inserted days belong to the profile, so the count is 2.
            Assert.Equal(2, dal.GetPayparaDRByProfileCode(saturday, dbconn));
        }
    }
}
