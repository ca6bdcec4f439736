/*
 * Saves two work codes for year 2024 and updates the first by ID. It then reads that code back by
 * name and lists all codes of the year.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class WorkCodeDALTests
    {
        [Fact]
        public void ASavedWorkCodeOfTheYearLoadsItsValueAndCounts()
        {
            DbConnect dbconn = StandInDatabase.Open();
            WorkCodeDAL dal = new WorkCodeDAL();
            WorkCode code = new WorkCode();
            code.YRCODE = "2024";
            code.CODE = "WD";
            code.DESCR = "Work days";
            code.VALUE = "260";
            dal.Insert(code, dbconn);
            code.CODE = "OFF";
            dal.Insert(code, dbconn);
            // ID 1 is the WD row inserted first. The update changes its VALUE from 260 to 261 and
            // keeps its description.
            code.ID = "1";
            code.CODE = "WD";
            code.VALUE = "261";
            dal.Update(code, dbconn);

            DataTable dt = dal.LoadValueByCode(code, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal(261m, Convert.ToDecimal(dt.Rows[0]["VALUE"]));
            Assert.Equal("Work days", dt.Rows[0]["DESCR"]);
            // LoadByCode returns a count, 1, because only one WD code exists. Listing by year
            // returns both WD and OFF.
            Assert.Equal(1, dal.LoadByCode(code, dbconn));
            Assert.Equal(2, dal.LoadCodeByYear(code, dbconn).Rows.Count);
        }
    }
}
