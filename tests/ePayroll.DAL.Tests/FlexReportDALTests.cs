/*
 * Checks FlexReportDAL inserts, filtered loads and deletion of saved report definitions. Loading
 * by type and user returns just the matching report's ID and name. Loading by ID exposes the
 * stored user, format and code columns. Deleting one ID leaves the other report in place.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class FlexReportDALTests
    {
        /// <summary>
        /// Name and Code are derived from id, so "R2" gives "Report R2" and "CR2". The test passes
        /// null for the arguments a given call does not need.
        /// </summary>
        private static FlexReport NewReport(string id, string type, string user)
        {
            FlexReport report = new FlexReport();
            report.ID = id;
            report.Name = "Report " + id;
            report.Description = "Desc";
            report.Format = "PDF";
            report.Code = "C" + id;
            report.Type = type;
            report.User.UserID = user;
            report.Date = "2024-01-31";
            report.IsShare = "N";
            return report;
        }

        [Fact]
        public void InsertLoadsByTypeAndUserAndByIdThenDeletes()
        {
            DbConnect dbconn = StandInDatabase.Open();
            FlexReportDAL dal = new FlexReportDAL();
            dal.Insert(NewReport("R1", "PAY", "ADMIN"), dbconn);
            dal.Insert(NewReport("R2", "PAY", "OTHER"), dbconn);

            // Both reports are of type PAY, so the single row shows the user filter applies; R2
            // belongs to OTHER.
            DataTable dt = dal.LoadIDandNamebyTypeandUser(NewReport(null, "PAY", "ADMIN"), dbconn);
            Assert.Single(dt.Rows);
            Assert.Equal("R1", dt.Rows[0]["ReportID"]);
            Assert.Equal("Report R1", dt.Rows[0]["RptName"]);

            DataRow row = dal.LoadbyID(NewReport("R2", null, null), dbconn).Rows[0];
            Assert.Equal("OTHER", row["ADD_USER"]);
            Assert.Equal("PDF", row["RPTFORMAT"]);
            Assert.Equal("CR2", row["RPTCODE"]);

            dal.DeletebybyID(NewReport("R1", null, null), dbconn);
            Assert.Empty(dal.LoadbyID(NewReport("R1", null, null), dbconn).Rows);
            Assert.Single(dal.LoadbyID(NewReport("R2", null, null), dbconn).Rows);
        }
    }
}
