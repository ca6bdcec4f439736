/*
 * Checks ExchangeRateDAL against seeded EXRATE rows. A single rate is looked up by period plus
 * transaction and contract currency, and a whole period's rates come back as a table.
 * InitializeExchangeRate for a new year makes last year's rates readable under the new year's
 * periods. Every step shares one connection, and the last lookup only succeeds after the
 * initialisation call.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ExchangeRateDALTests
    {
        [Fact]
        public void TheRateOfThePeriodIsPickedByCurrencyAndANewYearCopiesLastYearsRates()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EXRATE (PERIOD, EX_RATE, CURR, EXCODE) VALUES ('202401', 3.1234, 'SGD', 'MYR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EXRATE (PERIOD, EX_RATE, CURR, EXCODE) VALUES ('202401', 4.5678, 'USD', 'MYR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EXRATE (PERIOD, EX_RATE, CURR, EXCODE) VALUES ('202402', 3.2, 'SGD', 'MYR')");
            ExchangeRateDAL dal = new ExchangeRateDAL();
            ExRateData rate = new ExRateData();
            rate.PERIOD = "202401";
            rate.TRANSACT_CURR = "SGD";
            rate.CONTRACT_CURR = "MYR";

            Assert.Equal(3.1234, dal.GetRateByPeriodAndCurrencyCode(rate, dbconn));
            DataTable dt = dal.GetRateByPeriod(rate, dbconn);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(4.5678, Convert.ToDouble(dt.Select("CURR = 'USD'")[0]["EX_RATE"]));

            Period next = new Period();
            next.IniYear = "2025";
            dal.InitializeExchangeRate(next, dbconn);
            rate.PERIOD = "202501";
            // No 202501 row was ever inserted, so 3.1234 can only come from the copied 202401 SGD
            // rate, not the 202402 rate of 3.2.
            Assert.Equal(3.1234, dal.GetRateByPeriodAndCurrencyCode(rate, dbconn));
        }
    }
}
