/*
 * Tests two kinds of audit records in AuditDAL. Single-field changes are written with
 * InsertWithEmpNo and read with GetAuditRegular. Header rows are created or reused by
 * UpdateAndReturnID and read with GetAuditLORREVEX, GetAuditDetailByHeaderID, GetAuditDetail and
 * GetAuditHeaderAll. The tests pin down the shape of the results: date and time formatted as text,
 * user id in upper case, details matched to a day rather than an instant, and headers narrowed by
 * employee range, department, date range, status and page.
 */
using System;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class AuditDALTests
    {
        [Fact]
        public void InsertWithEmpNoThenGetAuditRegularShowsTheChange()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E01', 'ALI BIN ABU')");
            AuditDAL dal = new AuditDAL();
            Audit audit = new Audit();
            audit.TableName = "EMPLOYEE";
            audit.FieldName = "BASIC_PAY";
            audit.OldValue = "3000";
            audit.NewValue = "3150";
            audit.User.UserID = "admin";
            // 2024-03-05 14:07 is expected back split into ADATE 05/03/2024 (day first) and ATIME
            // 02:07:00 PM (12-hour clock).
            audit.TranStamp = new DateTime(2024, 3, 5, 14, 7, 0);
            audit.Empno = "E01";
            audit.Operation = "U";
            audit.Period.Value = "202403";
            dal.InsertWithEmpNo(audit, dbconn);
            Query query = new Query();

            DataTable dt = dal.GetAuditRegular(query, dbconn).Tables[0];

            Assert.Single(dt.Rows);
            Assert.Equal("05/03/2024", dt.Rows[0]["ADATE"]);
            Assert.Equal("02:07:00 PM", dt.Rows[0]["ATIME"]);
            Assert.Equal("BASIC_PAY", dt.Rows[0]["FIELDNAME"]);
            Assert.Equal("'3000'", dt.Rows[0]["OLD_VALUE"]);
            Assert.Equal("'3150'", dt.Rows[0]["NEW_VALUE"]);
            // The user id, stored as admin, is expected back as ADMIN. EMP_NAME comes from the
            // EMPLOYEE row matching Empno.
            Assert.Equal("ADMIN", dt.Rows[0]["USERID"]);
            Assert.Equal("ALI BIN ABU", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal("202403", dt.Rows[0]["PERIOD"]);
        }

        [Fact]
        public void UpdateAndReturnIDInsertsAHeaderWhenNoneHasTheStatus()
        {
            DbConnect dbconn = StandInDatabase.Open();
            AuditDAL dal = new AuditDAL();
            AuditMainHeader header = new AuditMainHeader();
            header.STATUS = "P";
            header.EMP_NO = "E01";
            int id = 0;

            // The first call finds no header with status P for E01, so it inserts one and sets id
            // to the new id, 1. The second call is expected to find that header and return the
            // same id rather than insert again.
            dal.UpdateAndReturnID(header, ref id, dbconn);
            int again = 0;
            dal.UpdateAndReturnID(header, ref again, dbconn);

            Assert.Equal(1, id);
            Assert.Equal(1, again);
            ReportUtility util = new ReportUtility();
            util.EmpNo = "E01";
            // DATECREATED is not set by the test. Formatted to the millisecond, it has to match
            // the stored header for GetAuditLORREVEX to return true.
            util.SValueDate = header.DATECREATED.ToString("yyyy-MM-dd HH:mm:ss.fff");
            Assert.True(dal.GetAuditLORREVEX(util, dbconn));
        }

        [Fact]
        public void GetAuditDetailFindsTheChangesOfTheDayAsked()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO V_REPORT (EMP_NO, DEPARTMENT_CODE, PERIOD) VALUES ('E01', 'HR', '202403')");
            // Both detail rows share TRANS_ID 7 but fall on 5 and 6 March. Only the 5 March row
            // should match a header created at 18:00 that day and the report's one-day range.
            StandInDatabase.Execute(dbconn, "INSERT INTO AUDITMAIN (TRANSTAMP, TABLENAME, FIELDNAME, EMP_NO, OP_DESC, TRANS_ID) VALUES "
                + "('2024-03-05 10:11:12', 'EMPLOYEE', 'EMP_NAME', 'E01', 'Edit EMS profile', 7), ('2024-03-06 09:00:00', 'EMPLOYEE', 'EMP_NAME', 'E01', 'Edit EMS profile', 7)");
            AuditMainHeader header = new AuditMainHeader();
            header.ID = "7";
            header.EMP_NO = "E01";
            header.DATECREATED = new DateTime(2024, 3, 5, 18, 0, 0);
            ReportUtility util = new ReportUtility();
            util.PeriodFrom = "202403";
            util.startDate = util.endDate = new DateTime(2024, 3, 5);
            util.EmpFrom = util.EmpTo = "E01";
            // DepFrom and DEPFROMTO are both HR, matching the department of the V_REPORT row for
            // E01 in 202403.
            util.DepFrom = util.DEPFROMTO = "HR";
            util.Status = "ALL";

            // CONVERT(DATE, TRANSTAMP) compared with '2024-03-05' compares as dates
            Assert.Equal("2024-03-05 10:11:12", new AuditDAL().GetAuditDetailByHeaderID(header, dbconn).Rows.Cast<DataRow>().Single()["DATE"]);
            // GetAuditDetailByHeaderID returns its DATE column as text, whereas GetAuditDetail
            // returns DATECREATED as a DateTime.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 11, 12), new AuditDAL().GetAuditDetail(new Query(), util, dbconn).Rows.Cast<DataRow>().Single()["DATECREATED"]);
        }

        [Fact]
        public void GetAuditHeaderAllWithNoPageListsTheHeadersOfEveryGrade()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, DEPARTMENT_CODE, JOB_GRADE_CODE) VALUES ('E01', 'ALI', 'HR', 'R1'), ('E02', 'BEE', 'HR', 'G1')");
            // Both headers have status P on the same day, inside the employee range E01 to E02 and
            // department HR; E01 has job grade R1 and E02 has G1.
            StandInDatabase.Execute(dbconn, "INSERT INTO AUDITDTL_LORREVEX (DATECREATED, EMP_NO, STATUS) VALUES ('2024-03-05 10:00:00', 'E01', 'P'), ('2024-03-05 11:00:00', 'E02', 'P')");
            AuditMainHeader header = new AuditMainHeader();
            header.ReportUtil.EmpFrom = "E01";
            header.ReportUtil.EmpTo = "E02";
            header.ReportUtil.DEPFROMTO = "HR";
            header.ReportUtil.startDate = header.ReportUtil.endDate = new DateTime(2024, 3, 5);
            header.ReportUtil.Status = "ALL";

            DataTable dt = new AuditDAL().GetAuditHeaderAll(header, dbconn);

            Assert.Equal(2, dt.Rows.Count);
            // With Page set to PM, only E01 (grade R1) is expected, whereas with no page both E01
            // and E02 are listed.
            header.Page = "PM";
            Assert.Equal("E01", new AuditDAL().GetAuditHeaderAll(header, dbconn).Rows.Cast<DataRow>().Single()["EMP_NO"]);
        }
    }
}
