/*
 * Exercises ReportMainDAL on ReportMain rows. It inserts a report and reads its columns back,
 * orders heading rows by sequence, saves preview group and sort settings, and copies a report
 * under a new id. Cases that need existing reports seed them with raw SQL, so new ids can be
 * checked against the highest id present.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ReportMainDALTests
    {
        [Fact]
        public void ReportMainInsertGivesTheNextIdAndTheRowReadsBack()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO ReportMain (REPORTID, REPORTNAME, REPORTTYPE) VALUES (4, 'OLD', 'T')");
            ReportMain report = new ReportMain();
            report.User.UserID = "ADMIN";
            report.Name = "PAYLIST";
            report.Description = "Pay list";
            report.Type = "F";
            report.IsShared = "1";
            report.Selection = "QUERY";
            report.FPERIODFROM = "202401";
            report.FPERIODTO = "202403";
            report.FCYCLE = "1";
            ReportMainDAL dal = new ReportMainDAL();

            dal.ReportMain_Insert(report, dbconn);

            // The seeded report has id 4, so the insert takes the next id, 5, and writes it into
            // report.ID for the reads that follow.
            Assert.Equal(5, report.ID);
            DataRow row = dal.GetReportMainByReportID(report, dbconn).Rows[0];
            Assert.Equal("PAYLIST", row["REPORTNAME"]);
            Assert.Equal("Pay list", row["REPORTDESCR"]);
            Assert.Equal("F", row["REPORTTYPE"]);
            Assert.Equal("QUERY", row["SELECTION"]);
            Assert.Equal("ADMIN", row["USERID"]);
            // IsShared went in as the text "1" but reads back as a number, hence the conversion
            // before comparing.
            Assert.Equal(1, System.Convert.ToInt32(row["ISSHARED"]));
            Assert.Equal("202401", row["FPERIODFROM"]);
            Assert.Equal("202403", row["FPERIODTO"]);
            Assert.Equal("1", row["FCYCLE"]);
            // The table holds two reports but GetReportMain yields one. The seeded row, which has
            // no USERID, is left out.
            Assert.Single(dal.GetReportMain(report, dbconn).Rows);
            // Gives 1 when exactly one report is named PAYLIST.
            Assert.Equal(1, dal.GetReportByReportName("PAYLIST", dbconn));
        }

        [Fact]
        public void LoadHeadingTableOrdersTheTitlesByTheirSequenceNumber()
        {
            DbConnect dbconn = StandInDatabase.Open();
            ReportMainDAL dal = new ReportMainDAL();
            // Sequences are added as 1, 10, 2 so that text order (1, 10, 2) and numeric order (1,
            // 2, 10) differ.
            foreach (string sequence in new[] { "1", "10", "2" })
                dal.InsertReportMainFromFixedAll(new ReportCodeM { REPORTID = sequence, REPORTYTPE = "H", QUERYSTRING = "T" + sequence, SEQUENCE = sequence }, dbconn);

            DataTable dt = dal.LoadHeadingTable(new ReportUtility { ReportType = "H" }, new AccessToken(), dbconn);

            // T1, T2, T10 is numeric order, so LoadHeadingTable sorts SEQUENCE as a number.
            Assert.Equal(new object[] { "T1", "T2", "T10" }, new object[] { dt.Rows[0]["QUERYSTRING"], dt.Rows[1]["QUERYSTRING"], dt.Rows[2]["QUERYSTRING"] });
        }
            [Fact]
        public void UpdateReportWriterPreviewFilterSavesAllFourGroupBys()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO ReportMain (REPORTID, REPORTNAME) VALUES (7, 'PAYLIST')");
            ReportMain report = new ReportMain();
            // The update finds its row through the text ReportID, not the integer ID the other
            // cases use. GetReportWriterFilter is given the same object to read it back.
            report.ReportID = "7";
            report.FirstGroupBy = "EMPLOYEE.COMPANY_CODE";
            report.SecondGroupBy = "EMPLOYEE.DEPARTMENT_CODE";
            report.ThirdGroupBy = "EMPLOYEE.SECTION_CODE";
            report.ForthGroupBy = "EMPLOYEE.GRADE";
            report.FirstSortBy = "EMPLOYEE.EMP_NO";
            report.Rdo = "1";
            ReportMainDAL dal = new ReportMainDAL();

            dal.UpdateReportWriterPreviewFilter(report, dbconn);

            DataRow row = dal.GetReportWriterFilter(report, dbconn).Rows[0];
            Assert.Equal("EMPLOYEE.COMPANY_CODE", row["FirstGroupBy"]);
            Assert.Equal("EMPLOYEE.DEPARTMENT_CODE", row["SecondGroupBy"]);
            Assert.Equal("EMPLOYEE.SECTION_CODE", row["ThirdGroupBy"]);
            Assert.Equal("EMPLOYEE.GRADE", row["ForthGroupBy"]);
            Assert.Equal("EMPLOYEE.EMP_NO", row["FirstSortBy"]);
            Assert.Equal("1", row["rdo"]);
        }

        [Fact]
        public void CopyAndInsertCopiesTheGivenReportUnderTheNextId()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO ReportMain (REPORTID, REPORTNAME, QUERYSTRING) VALUES (4, 'PAYLIST', 'Q4')");
            StandInDatabase.Execute(dbconn, "INSERT INTO ReportMain (REPORTID, REPORTNAME, QUERYSTRING) VALUES (7, 'BANKLIST', 'Q7')");
            ReportMainDAL dal = new ReportMainDAL();

            int newId = dal.CopyAndInsertAndReturnReportID(4, "ADMIN", "T", false, dbconn);

            // The copy gets 8, one past the highest id 7, not one past the copied report's 4.
            // REPORTNAME and QUERYSTRING come from report 4.
            Assert.Equal(8, newId);
            ReportMain report = new ReportMain();
            report.ID = newId;
            DataRow row = dal.GetReportMainByReportID(report, dbconn).Rows[0];
            Assert.Equal("PAYLIST", row["REPORTNAME"]);
            Assert.Equal("Q4", row["QUERYSTRING"]);
        }
    }
}
