/*
 * Checks how GraphicGroupDAL round-trips chart settings. Two settings are inserted under different
 * group codes, and the first is updated by ID. LoadByGroupProfileMasterCode then shows which
 * business-object field lands in which result column. NewGroup fills every field, so the calls
 * differ only in group code and chart type. Delete is checked to remove the matching group's row
 * and leave the other group's row.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GraphicGroupDALTests
    {
        private static GraphicGroup NewGroup(string group, string chart)
        {
            GraphicGroup graphic = new GraphicGroup();
            graphic.GroupProfileMaster.Code = group;
            graphic.GroupBy.SearchType = "DEPT";
            graphic.GroupBy.SearchParam = "IT";
            graphic.ChartType = chart;
            graphic.ReportType = "SUM";
            graphic.Cycles = "M";
            graphic.PeriodFrom.Value = "202401";
            graphic.PeriodTo.Value = "202412";
            return graphic;
        }

        [Fact]
        public void InsertUpdateLoadByGroupAndDelete()
        {
            DbConnect dbconn = StandInDatabase.Open();
            GraphicGroupDAL dal = new GraphicGroupDAL();
            dal.Insert(NewGroup("G1", "PIE"), dbconn);
            dal.Insert(NewGroup("G2", "BAR"), dbconn);
            GraphicGroup changed = NewGroup("G1", "LINE");
            // ID "1" assumes the G1 row was the first one inserted into an empty table, so the
            // update lands on it and not on G2.
            changed.ID = "1";
            changed.PeriodTo.Value = "202406";
            dal.Update(changed, dbconn);

            DataTable dt = dal.LoadByGroupProfileMasterCode(changed.GroupProfileMaster, dbconn);
            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            // The result renames fields: Code and Detail hold GroupBy.SearchType and SearchParam,
            // Options holds ReportType, and Range holds Cycles.
            Assert.Equal("DEPT", row["Code"]);
            Assert.Equal("IT", row["Detail"]);
            Assert.Equal("LINE", row["ChartType"]);
            Assert.Equal("SUM", row["Options"]);
            Assert.Equal("M", row["Range"]);
            Assert.Equal("202401", row["PeriodFrom"]);
            Assert.Equal("202406", row["PeriodTo"]);

            dal.Delete(changed, dbconn);
            Assert.Empty(dal.LoadByGroupProfileMasterCode(changed.GroupProfileMaster, dbconn).Rows);
            // A null chart type is enough here because only GroupProfileMaster is passed to the
            // lookup.
            Assert.Single(dal.LoadByGroupProfileMasterCode(NewGroup("G2", null).GroupProfileMaster, dbconn).Rows);
        }
    }
}
