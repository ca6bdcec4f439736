/*
 * Builds and runs SQL Server batches for a payroll summary report. They produce allowance totals
 * per first grouping or overall, counts of distinct employees (overall, per first grouping, per
 * grouping pair), and positive, negative and net nett-wage totals for a bank listing. Five of the
 * six methods follow one path: rewrite the group-by codes on the passed ReportUtility, build a
 * quote-joined paycode list, load matching P_HTRX rows joined to EMPLOYEE and EMPSERV into a
 * @RESULTS table variable, then aggregate it in the same batch. Company, department, employee and
 * cycle lists are spliced into the SQL text between IN (' and '), so callers must pass them
 * already joined with "','"; period, group-by categories, year and report type go through the
 * param dictionary. Those five write GroupBy1, GroupBy2 and Paycode back onto reportUtil, so the
 * caller sees the changed values afterward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;
using System.Data;
using System.Data.SqlClient;
using Lorrerex.eSolution.Class;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {        
        //Payroll Summary
        public DataTable LoadTMSPayrollGB1ALW(Period period, Cycle cycle, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            // "COMPANY" is rewritten to "COM" on the caller's ReportUtility itself; the rewritten
            // value is both turned into an EMPSERV column name below and sent as
            // @GroupBy1/@GroupBy2, the CATEGORY used to look up descriptions in the code table.
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;
            // GB1Field is spliced unquoted after "ESVR.", so it must come out as an EMPSERV column
            // name; it is only used when GroupBy1 is non-empty.
            string GB1Field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
            string GB2Field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));
            DataTable dtRecord = new DataTable();
            DataTable dtPayCode = new DataTable();
            string sql, sQ;
            //Load to determine allowance only
            ReportDetailDAL reportDAL = new ReportDetailDAL();
            // The ColumnName values of the rows returned by LoadTMSReportHeader become the
            // allowance paycode filter.
            dtPayCode = reportDAL.LoadTMSReportHeader(reportUtil, dbconn);
            // Joining with "','" lets the outer IN ('...') quotes close the list: ColumnName
            // values A1 and A2 give "A1','A2", so the filter reads PAYCODE IN ('A1','A2'); with no
            // rows it becomes IN (''). The list is stored back on reportUtil.
            reportUtil.Paycode = string.Join("','", dtPayCode.AsEnumerable().Select(x => x.Field<String>("ColumnName").ToString()).ToArray());
            // @RESULTS is a table variable, which exists only within one batch, so this text and
            // the aggregate query in sQ must be sent together in a single call. AMT_EE is filled
            // from the expression Query.Decrypt returns for dbconn.IsEncrypt.
            sql = "DECLARE @RESULTS AS TABLE(\r\n" +
                "EMP_NO NVARCHAR(15),EMP_NAME NVARCHAR(50),PAYCODE VARCHAR(20),COMPANYCODE VARCHAR(50),AMT_EE FLOAT,\r\n" +
                "TRANSTYPE VARCHAR(20),GB1 VARCHAR(100),GB2 VARCHAR(100))\r\n" +
                "Insert Into @RESULTS \r\n" +
                "select EMPLOYEE.EMP_NO,EMP_NAME,PAYCODE,COMPANYCODE," + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + " AMT_EE,TRANSTYPE,\r\n";
            // With a group-by set, GB1 is the trimmed EMPSERV code followed by its code-table
            // description in brackets, e.g. code HQ with description Head Office gives "HQ (Head
            // Office)". If no code row matches, the subquery is NULL and, under SQL Server's
            // default null concatenation, so is GB1. Without a group-by, GB1 is an empty string,
            // so every row falls into one bucket.
            sql += (!String.IsNullOrEmpty(reportUtil.GroupBy1) ? "RTRIM(ESVR." + GB1Field + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + GB1Field + " and CATEGORY=@GroupBy1) +')' GB1,\r\n" : "'' GB1, \r\n");
            // GB2 is built the same way from GroupBy2; it is the last selected column, so neither
            // branch has a trailing comma.
            sql += (!String.IsNullOrEmpty(reportUtil.GroupBy2) ? "RTRIM(ESVR." + GB2Field + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + GB2Field + " and CATEGORY=@GroupBy2) +')' GB2\r\n" : "'' GB2 \r\n");
            // Rows are tied by employee number, and P_HTRX and EMPSERV are also matched on period,
            // so the EMPSERV row for the report period supplies company, department and group-by
            // values. Rows with TRIAL_RUN 'T' are excluded. XQuery and UQuery are appended as raw
            // text, so each must be empty or begin with its own AND.
            sql += "FROM EMPLOYEE,P_HTRX P,EMPSERV ESVR\r\n" +
                "where EMPLOYEE.EMP_NO=P.EMPCODE\r\n" +
                "AND EMPLOYEE.EMP_NO=ESVR.EMP_NO\r\n" +
                "AND P.EMPCODE=ESVR.EMP_NO\r\n" +
                "AND P.PERIOD=ESVR.PERIOD\r\n" +
                "AND P.PERIOD=@Period \r\n" +
                "AND ESVR.COMPANY IN ('" + reportUtil.Company + "') \r\n" +
                "AND ESVR.DEPARTMENT IN ('" + reportUtil.DepFrom + "') \r\n" +
                "AND EMPLOYEE.EMP_NO IN ('" + reportUtil.EmpFrom + "') \r\n" +
                "AND PAYCODE IN ('" + reportUtil.Paycode + "') \r\n" +
                "AND CYCLE IN ('" + cycle.sCycle + "') \r\n" +
                "AND P.TRIAL_RUN <> 'T' \r\n" + query.XQuery + "\r\n" + query.UQuery;
            // WageQuery "Y" adds EMP_NO='', keeping only rows with a blank employee number. "Q"
            // drops every employee that WQuery selects from EMPLOYEE, and WQuery follows
            // EMP_NO<>'', so it must start with its own AND. Any other value adds nothing.
            if (query.WageQuery == "Y")
                sql += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                sql += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \r\n";
            // OrderBy is appended after "EMPLOYEE." and so must be an EMPLOYEE column name; it
            // orders the rows fed into @RESULTS, while the final aggregate has no ORDER BY of its
            // own.
            sql += "ORDER BY EMPLOYEE." + reportUtil.OrderBy + "\r\n";
           
            // Sums amounts per paycode and GB1 for ALLOW rows whose paycode is a ReportDetail
            // ColumnName in a report of @ReportType, with that detail's Header returned as Title.
            // The PAYCODE output column holds the ALLOWNCE description for @Year, not the code.
            // HAVING drops groups whose total is exactly zero, e.g. +200 and -200 in one group.
            sQ = "SELECT (select distinct [DESC] from ALLOWNCE where ALLOW_CODE=R.PAYCODE and [YEAR]=@Year) PAYCODE ,SUM(AMT_EE) Total,"
                + "Header 'Title',GB1\r\n" +
                "from @RESULTS R,ReportDetail RD \r\n" +
                "where R.PAYCODE=RD.ColumnName and R.TRANSTYPE='ALLOW'\r\n" +
                "and RD.ReportId in (select reportid from ReportMain where ReportType=@ReportType)\r\n" +
                "group by PAYCODE,GB1,Header \r\n" +
                "having SUM(AMT_EE)<>0";

            // param is instance state, rebuilt for each call and set to null in finally.
            // ParamSyntax is prefixed to each name to match the @ markers in the text. Year and
            // ReportType are turned into strings by adding string.Empty, so a null value is sent
            // as an empty string.
            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "Period", period.Value },
                { dbconn.ParamSyntax + "Cycle", cycle.sCycle },
                { dbconn.ParamSyntax + "GroupBy1", reportUtil.GroupBy1 },
                { dbconn.ParamSyntax + "GroupBy2", reportUtil.GroupBy2 },
                { dbconn.ParamSyntax + "Year", period.Year + string.Empty },
                { dbconn.ParamSyntax + "ReportType", reportUtil.ReportType + string.Empty }
            };
            try
            {
                // DECLARE and INSERT return no result set, so dtRecord is filled from the final
                // SELECT of the batch.
                dbconn.FillTable((sql + sQ), false, ref dtRecord, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clearing param runs whether the query succeeded or threw.
                param = null;
            }
            // Columns are PAYCODE (description), Total, Title and GB1; an empty table means no
            // nonzero allowance total matched.
            return dtRecord;
        }

        public DataTable LoadTMSPayrollGtoalALW(Period period, Cycle cycle, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;
            string GB1Field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
            string GB2Field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));
            DataTable dtRecord = new DataTable();
            DataTable dtPayCode = new DataTable();
            string sql, sQ;
            //Load to determine allowance only
            ReportDetailDAL reportDAL = new ReportDetailDAL();
            dtPayCode = reportDAL.LoadTMSReportHeader(reportUtil, dbconn);
            reportUtil.Paycode = string.Join("','", dtPayCode.AsEnumerable().Select(x => x.Field<String>("ColumnName").ToString()).ToArray());
            sql = "DECLARE @RESULTS AS TABLE(\r\n" +
                "EMP_NO NVARCHAR(15),EMP_NAME NVARCHAR(50),PAYCODE VARCHAR(20),COMPANYCODE VARCHAR(50),AMT_EE FLOAT,\r\n" +
                "TRANSTYPE VARCHAR(20),GB1 VARCHAR(100),GB2 VARCHAR(100))\r\n" +
                "Insert Into @RESULTS \r\n" +
                "select EMPLOYEE.EMP_NO,EMP_NAME,PAYCODE,COMPANYCODE," + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + " AMT_EE,TRANSTYPE,\r\n";
            sql += (!String.IsNullOrEmpty(reportUtil.GroupBy1) ? "RTRIM(ESVR." + GB1Field + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + GB1Field + " and CATEGORY=@GroupBy1) +')' GB1,\r\n" : "'' GB1, \r\n");
            sql += (!String.IsNullOrEmpty(reportUtil.GroupBy2) ? "RTRIM(ESVR." + GB2Field + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + GB2Field + " and CATEGORY=@GroupBy2) +')' GB2\r\n" : "'' GB2 \r\n");
            sql += "FROM EMPLOYEE,P_HTRX P,EMPSERV ESVR\r\n" +
                "where EMPLOYEE.EMP_NO=P.EMPCODE\r\n" +
                "AND EMPLOYEE.EMP_NO=ESVR.EMP_NO\r\n" +
                "AND P.EMPCODE=ESVR.EMP_NO\r\n" +
                "AND P.PERIOD=ESVR.PERIOD\r\n" +
                "AND P.PERIOD=@Period \r\n" +
                "AND ESVR.COMPANY IN ('" + reportUtil.Company + "') \r\n" +
                "AND ESVR.DEPARTMENT IN ('" + reportUtil.DepFrom + "') \r\n" +
                "AND EMPLOYEE.EMP_NO IN ('" + reportUtil.EmpFrom + "') \r\n" +
                "AND PAYCODE IN ('" + reportUtil.Paycode + "') \r\n" +
                "AND CYCLE IN ('" + cycle.sCycle + "') \r\n" +
                "AND P.TRIAL_RUN <> 'T' \r\n" + query.XQuery + "\r\n" + query.UQuery;
            if (query.WageQuery == "Y")
                sql += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                sql += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \r\n";
            sql += "ORDER BY EMPLOYEE." + reportUtil.OrderBy + "\r\n";
            
            // GB1 is neither selected nor grouped here, so amounts from every group fold into one
            // Total per paycode and Header; GB1 and GB2 are still computed into @RESULTS because
            // the insert text is shared.
            sQ = "SELECT (select distinct [DESC] from ALLOWNCE where ALLOW_CODE=R.PAYCODE and [YEAR]=@Year) PAYCODE,SUM(AMT_EE) Total,"
                + "Header 'Title'\r\n" +
                "from @RESULTS R,ReportDetail RD \r\n" +
                "where R.PAYCODE=RD.ColumnName and R.TRANSTYPE='ALLOW' \r\n" +
                "and RD.ReportId in (select reportid from ReportMain where ReportType=@ReportType)\r\n" +
                "group by PAYCODE,Header \r\n" +
                "having SUM(AMT_EE)<>0";

            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "Period", period.Value },
                { dbconn.ParamSyntax + "Cycle", cycle.sCycle },
                { dbconn.ParamSyntax + "GroupBy1", reportUtil.GroupBy1 },
                { dbconn.ParamSyntax + "GroupBy2", reportUtil.GroupBy2 },
                { dbconn.ParamSyntax + "Year", period.Year + string.Empty },
                { dbconn.ParamSyntax + "ReportType", reportUtil.ReportType + string.Empty }
            };
            try
            {
                // sql and sQ go as one batch so @RESULTS is still in scope when the totals are
                // read.
                dbconn.FillTable((sql + sQ), false, ref dtRecord, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dtRecord;
        }
        
        /// <summary>
        /// Returns the number of distinct employees with matching payroll rows, as the string
        /// ExecuteScalar writes into dtRecord.
        /// </summary>
        public string TMSPayrollSummaryCount(Period period, Cycle cycle, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            string dtRecord = string.Empty;
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;
            string GB1Field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
            string GB2Field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));
            DataTable dtRecord1 = new DataTable();
            DataTable dtPayCode = new DataTable();
            string sql, sQ;
            string sqlpaycode;
            //Load to determine paycode of allowance,basic and deduction
            sqlpaycode = "SELECT ColumnName FROM ReportDetail WHERE ReportId IN(SELECT ReportId FROM ReportMain WHERE ReportType=@ReportType)\r\n" + "ORDER BY FieldId";
            // The paycode list is read directly from ReportDetail for every report of @ReportType,
            // ordered by FieldId, rather than through LoadTMSReportHeader, so every column of
            // those reports takes part in the filter.
            dbconn.FillTable(sqlpaycode, false, ref dtPayCode, new Dictionary<string, Object>() { { dbconn.ParamSyntax + "ReportType", reportUtil.ReportType + string.Empty } });
            //Replacing Paycode don't exist in htrx, but header is required 
            reportUtil.Paycode = "BASIC','" + string.Join("','", dtPayCode.AsEnumerable().Select(x => x.Field<String>("ColumnName").ToString()).ToArray());
            // BASIC is always included even when ReportDetail lacks it. Example: columns CPFEE,
            // CPFER and GROSS WAGE give "BASIC','CPFEE','CPFER','GROSS WAGE", which becomes
            // "BASIC','CPFEMP','CPFEMP','GROSS_WAGE"; a repeated code does no harm inside IN.
            // Replace works on substrings, so any name containing CPFEE is rewritten too. With no
            // columns the filter is IN ('BASIC','').
            reportUtil.Paycode = reportUtil.Paycode.Replace("CPFEE", "CPFEMP")
                    .Replace("CPFER", "CPFEMP")
                    .Replace("EPFEE", "EPFEMP")
                    .Replace("EPFER", "EPFEMP")
                    .Replace("GROSS WAGE", "GROSS_WAGE")
                    .Replace("NETT WAGE", "NETT_WAGE");
            sql = "DECLARE @RESULTS AS TABLE(\r\n" +
                "EMP_NO NVARCHAR(15),EMP_NAME NVARCHAR(50),PAYCODE VARCHAR(20),COMPANYCODE VARCHAR(50),AMT_EE FLOAT,\r\n" +
                "TRANSTYPE VARCHAR(20),GB1 VARCHAR(100),GB2 VARCHAR(100))\r\n" +
                "Insert Into @RESULTS \r\n" +
                "select EMPLOYEE.EMP_NO,EMP_NAME,PAYCODE,COMPANYCODE," + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + " AMT_EE,TRANSTYPE,\r\n";
            sql += (!String.IsNullOrEmpty(reportUtil.GroupBy1) ? "RTRIM(ESVR." + GB1Field + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + GB1Field + " and CATEGORY=@GroupBy1) +')' GB1,\r\n" : "'' GB1, \r\n");
            sql += (!String.IsNullOrEmpty(reportUtil.GroupBy2) ? "RTRIM(ESVR." + GB2Field + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + GB2Field + " and CATEGORY=@GroupBy2) +')' GB2\r\n" : "'' GB2 \r\n");
            sql += "FROM EMPLOYEE,P_HTRX P,EMPSERV ESVR\r\n" +
                "where EMPLOYEE.EMP_NO=P.EMPCODE\r\n" +
                "AND EMPLOYEE.EMP_NO=ESVR.EMP_NO\r\n" +
                "AND P.EMPCODE=ESVR.EMP_NO\r\n" +
                "AND P.PERIOD=ESVR.PERIOD\r\n" +
                "AND P.PERIOD=@Period \r\n" +
                "AND ESVR.COMPANY IN ('" + reportUtil.Company + "') \r\n" +
                "AND ESVR.DEPARTMENT IN ('" + reportUtil.DepFrom + "') \r\n" +
                "AND EMPLOYEE.EMP_NO IN ('" + reportUtil.EmpFrom + "') \r\n" +
                "AND PAYCODE IN ('" + reportUtil.Paycode + "') \r\n" +
                "AND CYCLE IN ('" + cycle.sCycle + "') \r\n" +
                "AND P.TRIAL_RUN <> 'T' \r\n" + query.XQuery + "\r\n" + query.UQuery;
            if (query.WageQuery == "Y")
                sql += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                sql += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \r\n";                        
            sql += "ORDER BY EMPLOYEE." + reportUtil.OrderBy + "\r\n";
            // The count runs in the same batch after the insert. COUNT(DISTINCT EMP_NO) counts
            // each employee once however many paycodes they have, e.g. an employee with BASIC and
            // two allowances counts as 1.
            sql += "    SELECT distinct Count(distinct EMP_NO)Total\r\n" +
                   "    FROM @RESULTS RESULTS \r\n";
            // No Year or ReportType entries are needed, because the counting batch refers to
            // neither; the ReportType lookup above used its own dictionary.
            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "Period", period.Value },
                { dbconn.ParamSyntax + "Cycle", cycle.sCycle },
                { dbconn.ParamSyntax + "GroupBy1", reportUtil.GroupBy1 },
                { dbconn.ParamSyntax + "GroupBy2", reportUtil.GroupBy2 }
            };
            try
            {
                // ExecuteScalar writes the single Total value into dtRecord through the ref
                // argument.
                dbconn.ExecuteScalar((sql), false, ref dtRecord, param);
                
                // Returning inside try still runs the finally block, so param is cleared before
                // the caller gets the count.
                return dtRecord;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Same selection as TMSPayrollSummaryCount, but returns a table with one distinct-employee
        /// count per GB1 value.
        /// </summary>
        public DataTable TMSPayrollSummaryGB1Count(Period period, Cycle cycle, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;
            string GB1Field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
            string GB2Field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));
            DataTable dtRecord = new DataTable();
            DataTable dtPayCode = new DataTable();
            string sql, sQ;
            string sqlpaycode;
            //Load to determine paycode of allowance,basic and deduction
            sqlpaycode = "SELECT ColumnName FROM ReportDetail WHERE ReportId IN(SELECT ReportId FROM ReportMain WHERE ReportType=@ReportType)\r\n" + "ORDER BY FieldId";
            dbconn.FillTable(sqlpaycode, false, ref dtPayCode, new Dictionary<string, Object>() { { dbconn.ParamSyntax + "ReportType", reportUtil.ReportType + string.Empty } });
            //Replacing Paycode don't exist in htrx, but header is required 
            reportUtil.Paycode = "BASIC','" + string.Join("','", dtPayCode.AsEnumerable().Select(x => x.Field<String>("ColumnName").ToString()).ToArray());
            // Same paycode rewrite as in TMSPayrollSummaryCount; the three count methods share it
            // so their counts cover the same rows.
            reportUtil.Paycode = reportUtil.Paycode.Replace("CPFEE", "CPFEMP")
                    .Replace("CPFER", "CPFEMP")
                    .Replace("EPFEE", "EPFEMP")
                    .Replace("EPFER", "EPFEMP")
                    .Replace("GROSS WAGE", "GROSS_WAGE")
                    .Replace("NETT WAGE", "NETT_WAGE");
            sql = "DECLARE @RESULTS AS TABLE(\r\n" +
                "EMP_NO NVARCHAR(15),EMP_NAME NVARCHAR(50),PAYCODE VARCHAR(20),COMPANYCODE VARCHAR(50),AMT_EE FLOAT,\r\n" +
                "TRANSTYPE VARCHAR(20),GB1 VARCHAR(100),GB2 VARCHAR(100))\r\n" +
                "Insert Into @RESULTS \r\n" +
                "select EMPLOYEE.EMP_NO,EMP_NAME,PAYCODE,COMPANYCODE," + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + " AMT_EE,TRANSTYPE,\r\n";
            sql += (!String.IsNullOrEmpty(reportUtil.GroupBy1) ? "RTRIM(ESVR." + GB1Field + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + GB1Field + " and CATEGORY=@GroupBy1) +')' GB1,\r\n" : "'' GB1, \r\n");
            sql += (!String.IsNullOrEmpty(reportUtil.GroupBy2) ? "RTRIM(ESVR." + GB2Field + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + GB2Field + " and CATEGORY=@GroupBy2) +')' GB2\r\n" : "'' GB2 \r\n");
            sql += "FROM EMPLOYEE,P_HTRX P,EMPSERV ESVR\r\n" +
                "where EMPLOYEE.EMP_NO=P.EMPCODE\r\n" +
                "AND EMPLOYEE.EMP_NO=ESVR.EMP_NO\r\n" +
                "AND P.EMPCODE=ESVR.EMP_NO\r\n" +
                "AND P.PERIOD=ESVR.PERIOD\r\n" +
                "AND P.PERIOD=@Period \r\n" +
                "AND ESVR.COMPANY IN ('" + reportUtil.Company + "') \r\n" +
                "AND ESVR.DEPARTMENT IN ('" + reportUtil.DepFrom + "') \r\n" +
                "AND EMPLOYEE.EMP_NO IN ('" + reportUtil.EmpFrom + "') \r\n" +
                "AND PAYCODE IN ('" + reportUtil.Paycode + "') \r\n" +
                "AND CYCLE IN ('" + cycle.sCycle + "') \r\n" +
                "AND P.TRIAL_RUN <> 'T' \r\n" + query.XQuery + "\r\n" + query.UQuery;
            if (query.WageQuery == "Y")
                sql += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                sql += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \r\n";
            sql += "ORDER BY EMPLOYEE." + reportUtil.OrderBy + "\r\n";                       
            // One row per GB1 value in @RESULTS. With no GroupBy1, every row has GB1 '', so the
            // table holds a single overall count.
            sql += "    SELECT distinct Count(distinct EMP_NO)Total,GB1\r\n" +
                           "    FROM @RESULTS RESULTS \r\n" +
                           "    GROUP BY GB1";

            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "Period", period.Value },
                { dbconn.ParamSyntax + "Cycle", cycle.sCycle },
                { dbconn.ParamSyntax + "GroupBy1", reportUtil.GroupBy1 },
                { dbconn.ParamSyntax + "GroupBy2", reportUtil.GroupBy2 }
            };
            try
            {
                // The resulting table has columns Total and GB1.
                dbconn.FillTable(sql, false, ref dtRecord, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dtRecord;
        }
        /// <summary>
        /// Counts distinct employees for each GB1 and GB2 pair, using the same selection and
        /// paycode list as the other count methods.
        /// </summary>
        public DataTable TMSPayrollSummaryGB2Count(Period period, Cycle cycle, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;
            string GB1Field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
            string GB2Field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));
            DataTable dtRecord = new DataTable();
            DataTable dtPayCode = new DataTable();
            string sql, sQ;
            string sqlpaycode;
            //Load to determine paycode of allowance,basic and deduction
            sqlpaycode = "SELECT ColumnName FROM ReportDetail WHERE ReportId IN(SELECT ReportId FROM ReportMain WHERE ReportType=@ReportType)\r\n" + "ORDER BY FieldId";
            dbconn.FillTable(sqlpaycode, false, ref dtPayCode, new Dictionary<string, Object>() { { dbconn.ParamSyntax + "ReportType", reportUtil.ReportType + string.Empty } });
            //Replacing Paycode don't exist in htrx, but header is required 
            reportUtil.Paycode = "BASIC','" + string.Join("','", dtPayCode.AsEnumerable().Select(x => x.Field<String>("ColumnName").ToString()).ToArray());
            reportUtil.Paycode = reportUtil.Paycode.Replace("CPFEE", "CPFEMP")
                    .Replace("CPFER", "CPFEMP")
                    .Replace("EPFEE", "EPFEMP")
                    .Replace("EPFER", "EPFEMP")
                    .Replace("GROSS WAGE", "GROSS_WAGE")
                    .Replace("NETT WAGE", "NETT_WAGE");
            sql = "DECLARE @RESULTS AS TABLE(\r\n" +
                "EMP_NO NVARCHAR(15),EMP_NAME NVARCHAR(50),PAYCODE VARCHAR(20),COMPANYCODE VARCHAR(50),AMT_EE FLOAT,\r\n" +
                "TRANSTYPE VARCHAR(20),GB1 VARCHAR(100),GB2 VARCHAR(100))\r\n" +
                "Insert Into @RESULTS \r\n" +
                "select EMPLOYEE.EMP_NO,EMP_NAME,PAYCODE,COMPANYCODE," + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + " AMT_EE,TRANSTYPE,\r\n";
            sql += (!String.IsNullOrEmpty(reportUtil.GroupBy1) ? "RTRIM(ESVR." + GB1Field + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + GB1Field + " and CATEGORY=@GroupBy1) +')' GB1,\r\n" : "'' GB1, \r\n");
            sql += (!String.IsNullOrEmpty(reportUtil.GroupBy2) ? "RTRIM(ESVR." + GB2Field + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + GB2Field + " and CATEGORY=@GroupBy2) +')' GB2\r\n" : "'' GB2 \r\n");
            // This filter has no TRIAL_RUN condition, so rows are counted whatever their TRIAL_RUN
            // value.
            sql += "FROM EMPLOYEE,P_HTRX P,EMPSERV ESVR\r\n" +
                "where EMPLOYEE.EMP_NO=P.EMPCODE\r\n" +
                "AND EMPLOYEE.EMP_NO=ESVR.EMP_NO\r\n" +
                "AND P.EMPCODE=ESVR.EMP_NO\r\n" +
                "AND P.PERIOD=ESVR.PERIOD\r\n" +
                "AND P.PERIOD=@Period \r\n" +
                "AND ESVR.COMPANY IN ('" + reportUtil.Company + "') \r\n" +
                "AND ESVR.DEPARTMENT IN ('" + reportUtil.DepFrom + "') \r\n" +
                "AND EMPLOYEE.EMP_NO IN ('" + reportUtil.EmpFrom + "') \r\n" +
                "AND PAYCODE IN ('" + reportUtil.Paycode + "') \r\n" +
                "AND CYCLE IN ('" + cycle.sCycle + "') \r\n" + query.XQuery + "\r\n" + query.UQuery;
            if (query.WageQuery == "Y")
                sql += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                sql += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \r\n";
            sql += "ORDER BY EMPLOYEE." + reportUtil.OrderBy + "\r\n";
            // One row per GB1 and GB2 pair present in @RESULTS; an employee is counted once within
            // each pair they appear in.
            sql += "    SELECT distinct Count(distinct EMP_NO)Total,GB1,GB2\r\n" +
                           "    FROM @RESULTS RESULTS \r\n" +
                           "    GROUP BY GB1,GB2";
            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "Period", period.Value },
                { dbconn.ParamSyntax + "Cycle", cycle.sCycle },
                { dbconn.ParamSyntax + "GroupBy1", reportUtil.GroupBy1 },
                { dbconn.ParamSyntax + "GroupBy2", reportUtil.GroupBy2 }
            };
            try
            {
                dbconn.FillTable(sql, false, ref dtRecord, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dtRecord;
        }

        /// <summary>
        /// Totals the nett wage of the selected employees into Positive, Negative and Total; it
        /// leaves reportUtil's group-by and paycode fields unchanged.
        /// </summary>
        public DataTable TMSPayrollBank(Period period, Cycle cycle, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            DataTable dtFooter = new DataTable();
            // The CTE keeps only NETT_WAGE rows for @Period and the chosen cycles, company,
            // department and employees, excluding trial runs; CYCLE is kept so amounts can be
            // matched per employee and cycle.
            string sqlFooter = "WITH RESULTS AS (\r\n" +
                "select EMPCODE,AMT_EE,CYCLE from EMPLOYEE,P_HTRX,EMPSERV ESVR \r\n" +
                "where EMPLOYEE.EMP_NO=P_HTRX.EMPCODE \r\n" +
                "AND EMPLOYEE.EMP_NO=ESVR.EMP_NO\r\n" +
                "AND P_HTRX.EMPCODE=ESVR.EMP_NO\r\n" +
                "AND P_HTRX.PERIOD=ESVR.PERIOD\r\n" +
                "AND EMPLOYEE.EMP_NO IN ('" + reportUtil.EmpFrom + "') \r\n" +
                "AND P_HTRX.PERIOD =@Period\r\n" +
                "AND PAYCODE='NETT_WAGE'\r\n" +
                "AND CYCLE IN ('" + cycle.sCycle + "') \r\n" +
                "AND ESVR.COMPANY IN ('" + reportUtil.Company + "') \r\n" +
                "AND ESVR.DEPARTMENT IN ('" + reportUtil.DepFrom + "') \r\n" +
                "AND P_HTRX.TRIAL_RUN <> 'T' \r\n" + query.XQuery + "\r\n" + query.UQuery + "\r\n";
            // Here WageQuery "Q" appends WQuery straight into the CTE's WHERE rather than as a NOT
            // IN on EMPLOYEE, so its condition restricts the rows directly and must start with
            // AND.
            if (query.WageQuery == "Y")
                sqlFooter += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                sqlFooter += query.WQuery + "\r\n";
            // For each CTE row, PAmt is the sum of that employee's positive amounts in the same
            // cycle and NAmt the sum of the negative ones. A subquery with no match gives NULL,
            // which the outer ISNULL turns into 0. Example: employee A with 1000 and employee B
            // with -50 in cycle 1 give Positive 1000, Negative -50, Total 950. An employee with
            // two NETT_WAGE rows in one cycle has the cycle sum added once per row.
            sqlFooter = sqlFooter + ")\r\n" +
                "select sum(isnull(PAmt,0)) Positive,sum(isnull(NAmt,0)) Negative,sum(isnull(PAmt,0))+sum(isnull(NAmt,0)) Total\r\n" +
                "from\r\n(\r\n" +
                "  SELECT\r\n" +
                "  (select sum(isnull(AMT_EE,0)) from RESULTS r1 where r1.EMPCODE=RESULTS.empcode and r1.CYCLE=RESULTS.CYCLE and AMT_EE>0) PAmt,\r\n" +
                "  (SELECT SUM(isnull(AMT_EE,0)) from RESULTS r1 WHERE r1.EMPCODE=RESULTS.empcode and r1.CYCLE=RESULTS.CYCLE and AMT_EE<0) NAmt\r\n" +
                "  FROM RESULTS )A";

            // Only @Period is bound; every other filter value is already in the text.
            param = new Dictionary<string, Object>()
                    {
                        { dbconn.ParamSyntax + "Period", period.Value }
                    };

            try
            {
                // Aggregates without GROUP BY return one row even when the CTE is empty, but then
                // its sums are NULL rather than 0.
                dbconn.FillTable(sqlFooter, false, ref dtFooter, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            // The table has one row with columns Positive, Negative and Total.
            return dtFooter;
        }
    }
}
