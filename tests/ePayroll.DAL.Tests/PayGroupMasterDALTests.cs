/*
 * Checks that InitializePayGroupMaster rolls the previous year's pay groups forward into IniYear.
 * Start and end dates move on by one year, while the formula, advanced setting and total days are
 * kept. The copies are then read back through the single-group, holiday-setting, by-year and
 * code-exclusion lookups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PayGroupMasterDALTests
    {
        [Fact]
        public void InitializeCopiesLastYearsPayGroupsAYearOn()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO PayGroupMaster (PayGroup, [Year], StartDate, EndDate, OTFormula, AdvancedSetting, TotalDay) VALUES "
                + "('PG', 2024, '2024-01-01', '2024-12-31', 'F1', 'PH', 261), ('PG2', 2024, '2024-01-01', '2024-12-31', 'F2', NULL, 200), ('OLD', 2023, '2023-01-01', '2023-12-31', 'F3', NULL, 1)");
            PayGroupMasterDAL dal = new PayGroupMasterDAL();

            // Only the two rows of the year before IniYear are copied, and the older row is not.
            // This is why the by-year load below finds two rows.
            Assert.Equal(2, dal.InitializePayGroupMaster(new Period { IniYear = "2025" }, dbconn));

            DataTable dt = dal.GetPayGroupMasterDB("PG", "2025", dbconn);
            Assert.Single(dt.Rows);
            Assert.Equal(new DateTime(2025, 1, 1), dt.Rows[0]["StartDate"]);
            Assert.Equal(new DateTime(2025, 12, 31), dt.Rows[0]["EndDate"]);
            Assert.Equal("F1", dt.Rows[0]["OTFormula"]);
            Assert.Equal(261m, dt.Rows[0]["TotalDay"]);
            Assert.Equal("PH", dal.GetPublicHolidayApplyToCalender("PG", "2025", dbconn).Rows[0]["ADVANCEDSETTING"]);
            Assert.Equal(2, dal.LoadPayGroupByYear(new Period { Year = "2025" }, dbconn).Rows.Count);
            // Every code in the list is excluded across all years, so of the three seeded codes
            // only OLD is left.
            DataTable others = dal.LoadCodeNotInList(new List<PayGroup> { new PayGroup { Code = "PG" }, new PayGroup { Code = "PG2" } }, dbconn);
            Assert.Single(others.Rows);
            Assert.Equal("OLD", others.Rows[0]["PayGroup"]);
        }
    }
}
