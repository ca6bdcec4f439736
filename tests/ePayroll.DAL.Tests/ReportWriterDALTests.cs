/*
 * Runs ReportWriterDAL.SelectResult against a database from StandInDatabase.Open seeded by plain
 * INSERTs, then checks the returned rows and the totals left in the DAL's dtGTotal and
 * dtEMPTRAXSUM fields. Every test builds four input tables by hand: the report columns
 * (dtReportDTL), the code master that gives each column a code type (dtReportCode_M), the tables
 * to read (dtTableName) and an exclusion table with no rows. All four Groupby values are emptied
 * and WageQuery is set to Q before the call. Only the seed data and the column lists differ, so
 * each test covers one shape of report.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ReportWriterDALTests
    {
        [Fact]
        public void SelectResultListsTheColumnsPerEmployeeAndTheGrandTotal()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, MID_MTH_AMT) VALUES ('E1', 100)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, MID_MTH_AMT) VALUES ('E2', 20)");
            // Only E1 gets an EMPSERV row, and the test checks NEW_SALARY for E1 alone.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, NEW_SALARY) VALUES ('E1', '202401', 5000)");
            DataTable dtReportDTL = new DataTable();
            // Rows below are added positionally, so each one lists ColumnName, TableName,
            // FieldType, CodeFlag, PeriodFrom and PeriodTo in this order.
            foreach (string c in new string[] { "ColumnName", "TableName", "FieldType", "CodeFlag", "PeriodFrom", "PeriodTo" })
                dtReportDTL.Columns.Add(c);
            dtReportDTL.Rows.Add("EMP_NO", "EMPLOYEE", "NVARCHAR", "0", "", "");
            dtReportDTL.Rows.Add("MID_MTH_AMT", "EMPLOYEE", "DECIMAL", "0", "", "");
            dtReportDTL.Rows.Add("NEW_SALARY", "EMPSERV", "DECIMAL", "0", "", "");
            DataTable dtReportCode_M = new DataTable();
            foreach (string c in new string[] { "Code", "CodeType", "IS_SUM", "FIELDTYPE", "PAYCODE" })
                dtReportCode_M.Columns.Add(c);
            // The code types follow the tables: EMP for the two EMPLOYEE columns and EMSV for the
            // EMPSERV column, with IS_SUM 0 for all three.
            dtReportCode_M.Rows.Add("EMP_NO", "EMP", "0", "", "");
            dtReportCode_M.Rows.Add("MID_MTH_AMT", "EMP", "0", "", "");
            dtReportCode_M.Rows.Add("NEW_SALARY", "EMSV", "0", "", "");
            DataTable dtTableName = new DataTable();
            dtTableName.Columns.Add("TableName");
            dtTableName.Rows.Add("EMPLOYEE");
            dtTableName.Rows.Add("EMPSERV");
            // The exclusion table has its two columns but no rows.
            DataTable dtExclude = new DataTable();
            dtExclude.Columns.Add("GROUP");
            dtExclude.Columns.Add("EXCLUDEFROM");
            ReportWriter writer = new ReportWriter();
            // The chained assignment empties all four grouping levels in one statement.
            writer.Groupby1 = writer.Groupby2 = writer.Groupby3 = writer.Groupby4 = string.Empty;
            writer.PeriodFrom = "202401";
            Query query = new Query();
            query.WageQuery = "Q";
            ReportWriterDAL dal = new ReportWriterDAL();

            DataTable dt = dal.SelectResult(new Period(), writer, query, dtReportDTL, dtReportCode_M, dtTableName, dtExclude, dbconn);

            // One row per employee, in E1, E2 order.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            Assert.Equal(100m, System.Convert.ToDecimal(dt.Rows[0]["MID_MTH_AMT"]));
            Assert.Equal("5000.00", dt.Rows[0]["NEW_SALARY"]); // HideWage's CAST(ISNULL([EMPSERV].[NEW_SALARY],0) AS VARCHAR)
            Assert.Equal("E2", dt.Rows[1]["EMP_NO"]);
            Assert.Equal(20m, System.Convert.ToDecimal(dt.Rows[1]["MID_MTH_AMT"]));
            // Both total tables hold MID_MTH_AMT as 100 + 20 = 120.
            Assert.Equal(120m, System.Convert.ToDecimal(dal.dtGTotal.Rows[0]["MID_MTH_AMT"]));
            Assert.Equal(120m, System.Convert.ToDecimal(dal.dtEMPTRAXSUM.Rows[0]["MID_MTH_AMT"]));
        }

        [Fact]
        public void SelectResultTotalsTheNumericColumnsWhenTheLastColumnIsText()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, MID_MTH_AMT) VALUES ('E1', 'Ali', 100)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, MID_MTH_AMT) VALUES ('E2', 'Siti', 20)");
            DataTable dtReportDTL = new DataTable();
            foreach (string c in new string[] { "ColumnName", "TableName", "FieldType", "CodeFlag", "PeriodFrom", "PeriodTo" })
                dtReportDTL.Columns.Add(c);
            dtReportDTL.Rows.Add("EMP_NO", "EMPLOYEE", "NVARCHAR", "0", "", "");
            dtReportDTL.Rows.Add("MID_MTH_AMT", "EMPLOYEE", "DECIMAL", "0", "", "");
            // EMP_NAME is added last, so the final report column is text; the test still expects
            // the numeric MID_MTH_AMT to total 100 + 20 = 120.
            dtReportDTL.Rows.Add("EMP_NAME", "EMPLOYEE", "NVARCHAR", "0", "", "");
            DataTable dtReportCode_M = new DataTable();
            foreach (string c in new string[] { "Code", "CodeType", "IS_SUM", "FIELDTYPE", "PAYCODE" })
                dtReportCode_M.Columns.Add(c);
            dtReportCode_M.Rows.Add("EMP_NO", "EMP", "0", "", "");
            dtReportCode_M.Rows.Add("MID_MTH_AMT", "EMP", "0", "", "");
            dtReportCode_M.Rows.Add("EMP_NAME", "EMP", "0", "", "");
            DataTable dtTableName = new DataTable();
            dtTableName.Columns.Add("TableName");
            dtTableName.Rows.Add("EMPLOYEE");
            DataTable dtExclude = new DataTable();
            dtExclude.Columns.Add("GROUP");
            dtExclude.Columns.Add("EXCLUDEFROM");
            ReportWriter writer = new ReportWriter();
            writer.Groupby1 = writer.Groupby2 = writer.Groupby3 = writer.Groupby4 = string.Empty;
            writer.PeriodFrom = "202401";
            Query query = new Query();
            query.WageQuery = "Q";
            ReportWriterDAL dal = new ReportWriterDAL();

            DataTable dt = dal.SelectResult(new Period(), writer, query, dtReportDTL, dtReportCode_M, dtTableName, dtExclude, dbconn);

            // Two employees give two rows, whatever the column order.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(120m, System.Convert.ToDecimal(dal.dtGTotal.Rows[0]["MID_MTH_AMT"]));
            Assert.Equal(120m, System.Convert.ToDecimal(dal.dtEMPTRAXSUM.Rows[0]["MID_MTH_AMT"]));
        }

        [Fact]
        public void SelectResultSumsAPayCodeOverAPreQuotedPeriodList()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            // Worked sum: of the four BASIC rows, only the cycle 1 rows in the two listed periods
            // count, 100 + 200 = 300; the third-period row (400) falls outside the list and the
            // 800 row is cycle 2.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (PERIOD, CYCLE, EMPCODE, PAYCODE, AMT_EE) VALUES "
                + "('202401', '1', 'E1', 'BASIC', 100), ('202402', '1', 'E1', 'BASIC', 200), ('202403', '1', 'E1', 'BASIC', 400), ('202402', '2', 'E1', 'BASIC', 800)");
            DataTable dtReportDTL = new DataTable();
            foreach (string c in new string[] { "ColumnName", "TableName", "FieldType", "CodeFlag", "PeriodFrom", "PeriodTo" })
                dtReportDTL.Columns.Add(c);
            dtReportDTL.Rows.Add("EMP_NO", "EMPLOYEE", "NVARCHAR", "0", "", "");
            dtReportDTL.Rows.Add("BASIC", "P_HTRX", "DECIMAL", "0", "", "");
            DataTable dtReportCode_M = new DataTable();
            foreach (string c in new string[] { "Code", "CodeType", "IS_SUM", "FIELDTYPE", "PAYCODE" })
                dtReportCode_M.Columns.Add(c);
            dtReportCode_M.Rows.Add("EMP_NO", "EMP", "0", "", "");
            // IS_SUM 1 with FIELDTYPE AMT_EE and PAYCODE BASIC marks BASIC as a summed pay code
            // whose amount comes from AMT_EE.
            dtReportCode_M.Rows.Add("BASIC", "TRX", "1", "AMT_EE", "BASIC");
            DataTable dtTableName = new DataTable();
            dtTableName.Columns.Add("TableName");
            // Only EMPLOYEE is listed, although the BASIC column sits on P_HTRX.
            dtTableName.Rows.Add("EMPLOYEE");
            DataTable dtExclude = new DataTable();
            dtExclude.Columns.Add("GROUP");
            dtExclude.Columns.Add("EXCLUDEFROM");
            ReportWriter writer = new ReportWriter();
            writer.Groupby1 = writer.Groupby2 = writer.Groupby3 = writer.Groupby4 = string.Empty;
            writer.PeriodFrom = "202401";
            // The period list is passed already quoted and comma-separated; Cycle narrows the sum
            // to cycle 1.
            writer.FromFinancialPeriod = "'202401','202402'";
            writer.Cycle = "1";
            Query query = new Query();
            query.WageQuery = "Q";
            ReportWriterDAL dal = new ReportWriterDAL();

            DataTable dt = dal.SelectResult(new Period(), writer, query, dtReportDTL, dtReportCode_M, dtTableName, dtExclude, dbconn);

            // E1 is the only employee, so one row carries the whole 300.
            Assert.Single(dt.Rows);
            Assert.Equal(300m, System.Convert.ToDecimal(dt.Rows[0]["BASIC"]));
            Assert.Equal(300m, System.Convert.ToDecimal(dal.dtGTotal.Rows[0]["BASIC"]));
        }
    }
}
