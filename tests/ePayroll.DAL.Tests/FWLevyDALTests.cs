/*
 * Takes FWLevyDAL through one year's levies. Two levies are inserted for 2023 and the second is
 * updated by ID. InitializeFWLLevy then copies both into 2024, where they are listed with a
 * description-plus-maximum label and counted by a class pattern.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class FWLevyDALTests
    {
        [Fact]
        public void ANewYearCopiesLastYearsLeviesWhichListWithTheirMonthlyMaximum()
        {
            DbConnect dbconn = StandInDatabase.Open();
            FWLevyDAL dal = new FWLevyDAL();
            Period year = new Period();
            year.Year = "2023";
            FundLevy levy = new FundLevy();
            levy.CLASS = "WP";
            levy.CATEGORY = "F";
            levy.DESCRIPTION = "Work permit";
            levy.DAILY_RATE = "10";
            levy.MAX_PER_MTH = "300";
            levy.PERIOD_PART = "1";
            dal.Insert(levy, year, dbconn);
            levy.CLASS = "SP";
            levy.DESCRIPTION = "S pass";
            dal.Insert(levy, year, dbconn);
            // The same object is reused, so the update targets ID 2, the S pass row inserted
            // second, and raises its monthly maximum from 300 to 450.
            levy.ID = "2";
            levy.MAX_PER_MTH = "450";
            dal.Update(levy, year, dbconn);
            Period next = new Period();
            next.IniYear = "2024";
            next.Year = "2024";

            // The returned count is the number of 2023 levies carried into 2024, which is both of
            // them.
            Assert.Equal(2, dal.InitializeFWLLevy(next, dbconn));
            DataTable dt = dal.LoadClassandDescriptionbyYear(next, dbconn);

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("S pass - $450", dt.Select("Code = 'SP'")[0]["CODESHOW"]);
            Assert.Equal("Work permit - $300", dt.Select("Code = 'WP'")[0]["CODESHOW"]);
            // The pattern '%P' matches both WP and SP, so the count is 2.
            levy.CLASS = "%P";
            Assert.Equal(2, dal.GetRowCountByCodeAndYearSearch(levy, next, dbconn));
        }
    }
}
