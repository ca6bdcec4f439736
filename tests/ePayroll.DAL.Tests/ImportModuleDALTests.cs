using System;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ImportModuleDALTests
    {
        [Fact]
        public void ServiceYearAndMonthCountsTheStartingMonth()
        {
            ImportModuleDAL dal = new ImportModuleDAL();

            // 12 * (2020 - 2015) + 8 - 3 = 65 whole months, plus the month of hire = 66: 5 years 6 months.
            string service = dal.CAL_SERVICE_YEAR_AND_MONTH(new DateTime(2015, 3, 10), new DateTime(2020, 8, 31));

            Assert.Equal("5 Year - 6 Month", service);
        }
    }
}
