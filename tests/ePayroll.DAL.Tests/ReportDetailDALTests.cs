/*
 * Exercises ReportDetailDAL, whose rows hold per-report filter criteria that it turns into
 * employee queries. NewDetail builds a criterion for report 5 with a fixed table, cycle and period
 * range. Where the DAL only reads, cases seed EMPLOYEE, EMPSERV, CODE, REPORTMAIN, REPORTDETAIL or
 * REPORTDTL with raw SQL. The cases cover saving and updating a criterion, the next free field id,
 * the WHERE fragment built from saved criteria, running a report for a period, pairing detail rows
 * with their report, and renumbering field ids.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ReportDetailDALTests
    {
        /// <summary>
        /// The GetQueryReport cases pass empty strings for the criterion fields and change
        /// ReportMain.ID to pick which seeded REPORTDTL rows apply.
        /// </summary>
        private static ReportDetail NewDetail(string fieldId, string column, string type, string op, string value, string relType)
        {
            ReportDetail detail = new ReportDetail();
            detail.ReportMain.ID = 5;
            detail.FieldId = fieldId;
            detail.TableName = "EMPLOYEE";
            detail.ColumnName = column;
            detail.FieldType = type;
            detail.OperateFlag = op;
            detail.FieldValue = value;
            detail.RelType = relType;
            detail.Cycle.Code = "M";
            detail.PeriodFrom.Value = "202401";
            detail.PeriodTo.Value = "202403";
            return detail;
        }

        [Fact]
        public void InsertReportDetailTableUpdateByQueryFilterAndTheNextFieldID()
        {
            DbConnect dbconn = StandInDatabase.Open();
            ReportDetailDAL dal = new ReportDetailDAL();
            Assert.True(dal.InsertReportDetailTable(NewDetail("1", "EMP_NO", "NVARCHAR", "=", "E01", "AND"), "TEMP", dbconn));
            Assert.True(dal.InsertReportDetailTable(NewDetail("2", "EMP_NAME", "NVARCHAR", "Like", "ALI", ""), "TEMP", dbconn));
            ReportDetail changed = NewDetail("2", "EMP_NAME", "NVARCHAR", "=", "BOB", "");
            // Cycle and PeriodTo differ from the stored row while PeriodFrom stays the same, so
            // the read-back shows which columns the update writes.
            changed.Cycle.Code = "E";
            changed.PeriodTo.Value = "202406";

            Assert.True(dal.UpdateReportDetailByQueryFilter(changed, dbconn));

            // 3 is one past the highest FIELDID, 2, saved for report 5.
            Assert.Equal(3, dal.GetQueryExpertDetailFieldID(changed, dbconn));
            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM REPORTDETAIL WHERE FIELDID = 2", dbconn.dbTrans, dt);
            Assert.Equal("BOB", dt.Rows[0]["FIELDVALUE"]);
            Assert.Equal("E", dt.Rows[0]["CYCLE"]);
            Assert.Equal("202401", dt.Rows[0]["PERIODFROM"]);
            Assert.Equal("202406", dt.Rows[0]["PERIODTO"]);
        }

        [Fact]
        public void GetQueryConditionJoinsTheSavedFiltersIntoAnEmployeeCondition()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, DEPARTMENT_CODE, AGE) VALUES ('E01', 'HR', 40)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, DEPARTMENT_CODE, AGE) VALUES ('E02', 'HR', 25)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, DEPARTMENT_CODE, AGE) VALUES ('E03', 'IT', 50)");
            ReportDetailDAL dal = new ReportDetailDAL();
            dal.InsertReportDetailTable(NewDetail("1", "DEPARTMENT_CODE", "NVARCHAR", "=", "HR", "AND"), "", dbconn);
            dal.InsertReportDetailTable(NewDetail("2", "AGE", "INT", ">", "30", ""), "", dbconn);
            ReportMain report = new ReportMain();
            report.ID = 5;
            Period period = new Period();
            period.Value = "202403";

            // The result is appended after WHERE 1=1, so it must begin with its own connective.
            // The single E01 row shows that RelType AND on field 1 joins it to field 2. E01 (HR,
            // 40) passes both, E02 fails AGE > 30 and E03 fails the department.
            string condition = dal.GetQueryCondition(report, period, dbconn);

            DataTable dt = new DataTable();
            Assert.True(dbconn.FillTable("SELECT EMP_NO FROM EMPLOYEE WHERE 1=1" + condition, dbconn.dbTrans, dt));
            Assert.Single(dt.Rows);
            Assert.Equal("E01", dt.Rows[0]["EMP_NO"]);
        }

        [Fact]
        public void GetQueryReportListsTheEmployeesOfThePeriodThatMeetTheSavedFilter()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, DEPARTMENT_CODE) VALUES ('E01', 'Ali', 'HR'), ('E02', 'Bob', 'HR'), ('E03', 'Chan', 'IT')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD) VALUES ('E01', '202403'), ('E02', '202402'), ('E03', '202403')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC], CODE_COMPLETE1) VALUES ('HR', 'DEP', 'Human Resource', 'DEPARTMENT_CODE')");
            StandInDatabase.Execute(dbconn, "INSERT INTO REPORTDTL (REPORTID, FIELDID, TABLENAME, COLUMNNAME, OPERATEFLAG, FIELDTYPE, FIELDVALUE) VALUES (5, 1, 'EMPLOYEE', 'DEPARTMENT_CODE', '=', 'NVARCHAR', 'HR')");
            Period period = new Period();
            period.Value = "202403";

            // The criterion comes from the seeded REPORTDTL row, not from REPORTDETAIL.
            DataTable dt = new ReportDetailDAL().GetQueryReport(NewDetail("1", "", "", "", "", ""), period, dbconn).Tables[0];

            // E02 drops out because its EMPSERV row is for another period, and E03 because of its
            // department. DEPARTMENT_CODE comes back as the CODE table's DESC for HR, not the code
            // itself.
            Assert.Single(dt.Rows);
            Assert.Equal("E01", dt.Rows[0]["EMP_NO"]);
            Assert.Equal("Human Resource", dt.Rows[0]["DEPARTMENT_CODE"]);
        }

        [Fact]
        public void LoadGeneralTableGivesEachDetailRowUnderItsOwnReport()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO REPORTMAIN (REPORTID, REPORTNAME, REPORTTYPE) VALUES (1, 'Staff', 'ALW'), (2, 'Bonus', 'ALW')");
            StandInDatabase.Execute(dbconn, "INSERT INTO REPORTDETAIL (REPORTID, FIELDID, COLUMNNAME) VALUES (1, 1, 'TPT'), (2, 2, 'MEAL')");
            ReportCodeM code = new ReportCodeM();
            code.REPORTYTPE = "ALW";

            // The ReportCodeM list supplies report type ALW, which both seeded reports share. Each
            // REPORTDETAIL COLUMNNAME comes back as ALLOW_CODE beside the name of the report whose
            // REPORTID it carries.
            DataTable dt = new ReportDetailDAL().LoadGeneralTable(new AccessToken(), dbconn, new List<ReportCodeM> { code });

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("TPT", dt.Rows[0]["ALLOW_CODE"]);
            Assert.Equal("Staff", dt.Rows[0]["ReportName"]);
            Assert.Equal("MEAL", dt.Rows[1]["ALLOW_CODE"]);
            Assert.Equal("Bonus", dt.Rows[1]["ReportName"]);
        }

        [Fact]
        public void UpdateColumnFlagMAndSortFieldIDChangeTheReportsRows()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO REPORTDETAIL (REPORTID, FIELDID, COLUMNNAME, COLUMNMFLAG) VALUES (5, 9, 'EMP_NO', '1'), (5, 9, 'EMP_NO', '1'), (5, 9, 'AGE', '1'), (6, 9, 'AGE', '1')");
            ReportDetailDAL dal = new ReportDetailDAL();

            // UPDATE T SET .. FROM (SELECT .. FROM REPORTDETAIL WHERE REPORTID = 5) T: that table's rows
            dal.UpdateColumnFlagM(5, dbconn);
            dal.SortFieldIDByReportID(5, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT FIELDID, COLUMNMFLAG FROM REPORTDETAIL ORDER BY ID", dbconn.dbTrans, dt);
            // Each pair is FIELDID then COLUMNMFLAG, in ID order. Report 5's three rows are
            // renumbered 1, 2, 3. Of its two EMP_NO rows only the later keeps flag 1, and the lone
            // AGE row drops to 0, while report 6's row keeps 9 and 1.
            Assert.Equal("1 0, 2 1, 3 0, 9 1", string.Join(", ", dt.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1])));
        }

        [Fact]
        public void GetQueryReportRunsANumericLikeCriterionAlonePlacedOrFirst()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, DEPARTMENT_CODE, AGE) VALUES ('E01', 'HR', 40), ('E02', 'HR', 25), ('E03', 'IT', 45)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD) VALUES ('E01', '202403'), ('E02', '202403'), ('E03', '202403')");
            StandInDatabase.Execute(dbconn, "INSERT INTO REPORTDTL (REPORTID, FIELDID, TABLENAME, COLUMNNAME, OPERATEFLAG, FIELDTYPE, FIELDVALUE, RELTYPE) VALUES (5, 1, 'EMPLOYEE', 'AGE', 'Like', 'INT', '4', ''), (6, 1, 'EMPLOYEE', 'AGE', 'Like', 'INT', '4', 'AND'), (6, 2, 'EMPLOYEE', 'DEPARTMENT_CODE', '=', 'NVARCHAR', 'HR', '')");
            Period period = new Period();
            period.Value = "202403";
            ReportDetailDAL dal = new ReportDetailDAL();
            ReportDetail both = NewDetail("1", "", "", "", "", "");
            both.ReportMain.ID = 6;

            // Ages 40 and 45 match Like '4' and 25 does not, so report 5 alone gives two rows. In
            // report 6 the same criterion comes first and is joined by AND to DEPARTMENT_CODE =
            // HR, which leaves only E01.
            DataTable single = dal.GetQueryReport(NewDetail("1", "", "", "", "", ""), period, dbconn).Tables[0];
            DataTable first = dal.GetQueryReport(both, period, dbconn).Tables[0];

            Assert.Equal(2, single.Rows.Count);
            Assert.Single(first.Rows);
            Assert.Equal("E01", first.Rows[0]["EMP_NO"]);
        }
    }
}
