/*
 * Builds the data sets behind the leave-costing reports and runs two smaller leave queries. Each
 * LoadCostingReport method calls its stored procedures several times through DbConnect with the
 * same parameters, changing only ReportFormat, or the leave code and procedure in the numbered
 * variants. It then merges the result tables, fills Employer_CPF and total columns where it
 * computes them, and sums a one-row GTotal table. Each returned DataSet lists a LeaveCosting table
 * first, then the count tables, then GTotal. After every call a non-blank dbconn.ErrMsg is raised
 * as an exception. All methods store their parameter maps in the shared instance field param.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no database connection of its own. Every method takes a DbConnect and runs its
    /// statements through it, using dbconn.dbTrans where a statement is run directly, so the caller
    /// decides the connection and the transaction scope.
    /// </summary>
    public class EmpLvtxDAL
    {
        /// <summary>
        /// Holds the parameter map of whichever call ran last. Every method assigns a fresh
        /// dictionary before each database call, and the last two methods reset it to null in their
        /// finally blocks. Because it is a field rather than a local, two calls running at the same
        /// time on one instance would write to the same reference.
        /// </summary>
        private Dictionary<String, Object> param;
        /// <summary>
        /// Same table name that LoadData_EmployeeLeaveResignation reads through its literal SQL
        /// text.
        /// </summary>
        public const string tablename = "Emp_LVTX";
        /// <summary>
        /// The string reads the same whether the current culture puts the month or the day first,
        /// because both parts are 01. The methods send this value to the database formatted as
        /// MM-dd-yyyy, both as a parameter and inside the termination-date SQL fragment.
        /// </summary>
        private DateTime DefaultDate = Convert.ToDateTime("01/01/1900");

        /// <summary>
        /// Produces the brought-forward accrual report from SP_GET_LEAVE_BF_ACCRUAL. The procedure
        /// runs as format D (per-employee rows), format O (the SubCount table) and, for summary
        /// reports only, format S. For each D row it looks up an employer maximum percentage,
        /// derives Employer_CPF and Total_AMT from BF_LEV_BAL_AMT, and accumulates the grand
        /// totals.
        /// </summary>
        public DataSet LoadCostingReport_BFACCRUAL(Company company, Cycle cycle, LeaveCost leavecost, Department Department, Code Code, ReportUtility ReportUtil, Query query, Period period,
           DbConnect dbconn)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable("LeaveCosting");
            DataTable dtsep = new DataTable("LeaveCosting");
            DataTable dtsubcount = new DataTable("SubCount");
            // new DateTime throws ArgumentOutOfRangeException when period.Month is outside 1–12 or
            // the year is out of range, so a bad period stops the method before any query runs.
            // The value only feeds the Desc parameter. For month 4 that parameter becomes "Apr/"
            // followed by period.Year in an English culture, since MMM uses the current culture's
            // month abbreviations.
            DateTime curdate = new DateTime(Convert.ToInt32(period.Year), Convert.ToInt32(period.Month), 1);
            String zCompanySQL = String.Empty;
            String zEmployeeSQL = String.Empty;
            try
            {
                int column = 0;
                // column ends at 0, 1 or 2 and counts how many group-by fields are set. GroupBy2
                // is trimmed before the test but GroupBy1 is not, so a GroupBy1 made of spaces
                // still counts.
                column = (!String.IsNullOrEmpty(ReportUtil.GroupBy1) && ReportUtil.GroupBy1 != "") ? column + 1 : column;
                column = (!String.IsNullOrEmpty(ReportUtil.GroupBy2) && ReportUtil.GroupBy2.Trim() != "") ? column + 1 : column;
                // The mapping is written back into the caller's ReportUtility object, so the
                // caller sees COM afterwards. Running the method again is harmless because COM
                // maps to itself.
                ReportUtil.GroupBy1 = (ReportUtil.GroupBy1 == "COMPANY" ? "COM" : ReportUtil.GroupBy1);
                ReportUtil.GroupBy2 = (ReportUtil.GroupBy2 == "COMPANY" ? "COM" : ReportUtil.GroupBy2);

                // Col1 and Col2 are the group codes after MiscDAL.RemoveAllKeyValue and
                // EmpServDAL.GetFieldNamebyCode. They reach the procedure as COLUMNNAME1 and
                // COLUMNNAME2, while the raw codes go as GB1 and GB2.
                string Col1 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(ReportUtil.GroupBy1));
                string Col2 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(ReportUtil.GroupBy2));

                // When IncludeFlag prints as true, this builds a SQL condition that the procedure
                // receives as IncludeFlag. It keeps employees whose termination date is blank,
                // null, or equal to DefaultDate, or falls on or after the DATEADD result. That
                // DATEADD adds (year−1900)*12+month months to day −1 in SQL Server, which lands on
                // the last day of the month the cast produces. period.Value is inserted into the
                // text as it stands. Otherwise the condition is empty.
                string cond3 = (ReportUtil.IncludeFlag.ToString().ToUpper() == "TRUE") ? "AND (EMPLOYEE.TERMINATION_DATE = '' OR EMPLOYEE.TERMINATION_DATE IS NULL OR EMPLOYEE.TERMINATION_DATE='" + DefaultDate.ToString("MM-dd-yyyy") + "' OR TERMINATION_DATE>= (SELECT DATEADD(month, ((YEAR((select cast(" + period.Value + "+'01' as datetime))) - 1900) * 12) + MONTH((select cast(" + period.Value + "+'01' as datetime))), -1)) )" : string.Empty;

                Boolean rs = true;
                DataTable DataResult = new System.Data.DataTable();
                // Parameter set for the per-employee pass, ReportFormat D. The O and S sets below
                // repeat every entry and change only ReportFormat, so a new parameter has to be
                // added to all three. Every key is prefixed with dbconn.ParamSyntax so it matches
                // the procedure's parameter names for the active provider.
                param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                        {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                        {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                        {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                        {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                        {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                        {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                        {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                        {dbconn.ParamSyntax + "ZeroPay", ""},
                        {dbconn.ParamSyntax + "PERIOD", period.Value},
                        {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                        {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                        {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                        {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                        {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                        {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                        {dbconn.ParamSyntax + "HideWage", query.WQuery},
                        {dbconn.ParamSyntax + "Year", period.Year},
                        {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT1},
                        {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                        {dbconn.ParamSyntax + "IncludeFlag", cond3},
                        {dbconn.ParamSyntax + "ReportFormat", "D"},
                        {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy}
                    };

                // The Boolean returned here is not examined. Failure is detected only through
                // dbconn.ErrMsg in the check below.
                rs = dbconn.ExecuteStoredProcedure("SP_GET_LEAVE_BF_ACCRUAL", dt, param); 

                // Any non-blank error text stops the whole report, and no partial DataSet is
                // returned.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // Named after the fill so that dt carries the LeaveCosting name expected in the
                // output DataSet.
                dt.TableName = "LeaveCosting";

                Boolean rs2 = true;

                // Same parameters with ReportFormat O. Its result becomes the SubCount table and
                // is added to the DataSet as returned, with no further processing.
                param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                        {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                        {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                        {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                        {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                        {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                        {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                        {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                        {dbconn.ParamSyntax + "ZeroPay", ""},
                        {dbconn.ParamSyntax + "PERIOD", period.Value},
                        {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                        {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                        {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                        {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                        {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                        {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                        {dbconn.ParamSyntax + "HideWage", query.WQuery},
                        {dbconn.ParamSyntax + "Year", period.Year},
                        {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT1},
                        {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                        {dbconn.ParamSyntax + "IncludeFlag", cond3},
                        {dbconn.ParamSyntax + "ReportFormat", "O"},
                        {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy}
                    };
                // The fill goes into dtsubcount, which already carries the SubCount name. The name
                // is set again after the call.
                rs2 = dbconn.ExecuteStoredProcedure("SP_GET_LEAVE_BF_ACCRUAL", dtsubcount, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                dtsubcount.TableName = "SubCount";

                // The third pass runs only for report type S. Its rows later replace dt as the
                // LeaveCosting table, and their Employer_CPF and Total_AMT are filled from sums
                // over dt.
                if (ReportUtil.ReportType == "S")
                {
                    Boolean rs3 = true;

                    param = new Dictionary<string,object>
                        { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                            {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                            {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                            {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                            {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                            {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                            {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                            {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                            {dbconn.ParamSyntax + "ZeroPay", ""},
                            {dbconn.ParamSyntax + "PERIOD", period.Value},
                            {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                            {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                            {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                            {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                            {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                            {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                            {dbconn.ParamSyntax + "HideWage", query.WQuery},
                            {dbconn.ParamSyntax + "Year", period.Year},
                            {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT1},
                            {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                            {dbconn.ParamSyntax + "IncludeFlag", cond3},
                            {dbconn.ParamSyntax + "ReportFormat", "S"},
                            {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy}
                        };
                    // ReportFormat S fills dtsep. Its rows must carry GB1, GB2, Employer_CPF and
                    // Total_AMT columns, because the summary loop below reads and writes them.
                    rs3 = dbconn.ExecuteStoredProcedure("SP_GET_LEAVE_BF_ACCRUAL", dtsep, param);

                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }

                    // dtsep takes the same LeaveCosting name as dt, so whichever of the two is
                    // added to the DataSet, the consumer finds it by one name.
                    dtsep.TableName = "LeaveCosting";
                }

                // Reassigned for each employee inside the loop so that one lookup's rows never
                // leak into the next.
                DataTable dtmax = new DataTable();
                DataTable dtGTotal = new DataTable("GTotal");

                // Setting DefaultValue to 0 matters. NewRow starts every column at zero, so the
                // first Convert.ToDecimal in the accumulation reads 0 instead of DBNull, which
                // would throw.
                dtGTotal.Columns.Add("LEV_BAL", typeof(double));
                dtGTotal.Columns["LEV_BAL"].DefaultValue = 0;
                dtGTotal.Columns.Add("LEV_BAL_AMT", typeof(double));
                dtGTotal.Columns["LEV_BAL_AMT"].DefaultValue = 0;
                dtGTotal.Columns.Add("Employer_CPF", typeof(double));
                dtGTotal.Columns["Employer_CPF"].DefaultValue = 0;
                dtGTotal.Columns.Add("Total_AMT", typeof(double));
                dtGTotal.Columns["Total_AMT"].DefaultValue = 0;

                dtGTotal.Rows.Clear();
                // One detached row collects the running sums. It joins dtGTotal only after the
                // loop, so with no employee rows GTotal still holds a single all-zero row.
                DataRow dr2 = dtGTotal.NewRow();

                // Walks the D rows in the order the procedure returned them. Each row's EMP_NO
                // drives one extra procedure call, so the number of database round trips grows
                // with the number of employees.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dtmax = new DataTable();

                    // Only two parameters are sent: the trimmed employee number from the current
                    // row and the period value.
                    param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "EMP_NO", dt.Rows[i]["EMP_NO"].ToString().Trim()},
                        {dbconn.ParamSyntax + "Period", period.Value}
                    };
                    // retrieve Maximun value from Employer_Contribution Table based on employee category
                    dbconn.ExecuteStoredProcedure("SP_RETRIEVE_EMPLOYER_MAX", dtmax, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }

                    // With no row returned, a placeholder row holding 0 is added so the formula
                    // below treats the employee as having no employer contribution. This only
                    // works if the returned table already has an EMPLOYER_MAX column.
                    if (dtmax.Rows.Count == 0)
                    {
                        dtmax.Rows.Add();
                        dtmax.Rows[0]["EMPLOYER_MAX"] = 0;
                    }
                    // Multiplies BF_LEV_BAL_AMT by EMPLOYER_MAX as a percentage, then Math.Round
                    // rounds to a whole number using banker's rounding. The format step only
                    // appends .00. Example: 1234.56 × 17 / 100 = 209.8752, which rounds to 210 and
                    // is stored as 210.00.
                    dt.Rows[i]["Employer_CPF"] = Convert.ToDecimal(string.Format("{0:0.00}", (Math.Round(Convert.ToDecimal(dt.Rows[i]["BF_LEV_BAL_AMT"]) * Convert.ToDecimal(dtmax.Rows[0]["EMPLOYER_MAX"]) / 100))));
                    // Adds the rounded contribution to the unrounded balance amount. With the
                    // figures above, Total_AMT is 1234.56 + 210 = 1444.56.
                    dt.Rows[i]["Total_AMT"] = Convert.ToDecimal(string.Format("{0:0.00}", (Convert.ToDecimal(dt.Rows[i]["BF_LEV_BAL_AMT"]) + Convert.ToDecimal(dt.Rows[i]["Employer_CPF"]))));

                    // The sums are kept as decimal and stored into double columns. The grand total
                    // reads LEV_BAL, but the amount column sums BF_LEV_BAL_AMT into LEV_BAL_AMT.
                    dr2["LEV_BAL"] = Convert.ToDecimal(dr2["LEV_BAL"]) + Convert.ToDecimal(dt.Rows[i]["LEV_BAL"]);
                    dr2["LEV_BAL_AMT"] = Convert.ToDecimal(dr2["LEV_BAL_AMT"]) + Convert.ToDecimal(dt.Rows[i]["BF_LEV_BAL_AMT"]);
                    dr2["Employer_CPF"] = Convert.ToDecimal(dr2["Employer_CPF"]) + Convert.ToDecimal(dt.Rows[i]["Employer_CPF"]);
                    dr2["Total_AMT"] = Convert.ToDecimal(dr2["Total_AMT"]) + Convert.ToDecimal(dt.Rows[i]["Total_AMT"]);
                    
                }

                // Copies the per-group sums from the detail rows onto each summary row, because
                // the S result comes back without the Employer_CPF and Total_AMT figures this
                // method computes.
                if (ReportUtil.ReportType == "S")
                {
                    foreach (DataRow spdr in dtsep.Rows)
                    {
                         // The filter matches GB1 and GB2 as string literals, so apostrophes in
                         // the group values are doubled to keep the expression valid. Compute
                         // returns DBNull when no detail row matches a summary row's group.
                         spdr["Employer_CPF"] = dt.Compute("SUM(Employer_CPF)", "GB1='" + spdr["GB1"].ToString().Replace("'", "''") + "' and GB2='" + spdr["GB2"].ToString().Replace("'", "''") + "' ");
                         spdr["Total_AMT"] = dt.Compute("SUM(Total_AMT)", "GB1='" + spdr["GB1"].ToString().Replace("'", "''") + "' and GB2='" + spdr["GB2"].ToString().Replace("'", "''") + "' ");
                    }
                }

             
                // Added only after the loop, because the accumulation needs the row detached from
                // any table.
                dtGTotal.Rows.Add(dr2);
                // For summary reports only dtsep is returned as LeaveCosting. The detail table dt,
                // with its computed columns, is used only as the source of the sums above.
                if (ReportUtil.ReportType == "S")
                    ds.Tables.Add(dtsep);
                else
                    ds.Tables.Add(dt);

                // The tables are added in a fixed order: LeaveCosting, SubCount, then GTotal.
                // Consumers can rely on either the names or this order.
                ds.Tables.Add(dtsubcount);
                ds.Tables.Add(dtGTotal);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Reached only when every procedure call succeeded. Every error path leaves by
            // exception instead.
            return ds;
        }

        /// <summary>
        /// Produces the format-1 leave report by pairing SP_GET_GENERAL_LEAVE_FORMAT1 (leave code
        /// CAT1) with SP_GET_LIEU_LEAVE_FORMAT1 (CAT2) for each report format. The general and lieu
        /// results are merged into one table. D gives the detail rows, O gives LeaveSubCount, Sub
        /// gives SubCount, and S gives the summary rows. The detail rows then get Employer_CPF,
        /// Total_AMT and AVG_AMT. When custzComp equals the value tested below, a parallel set of
        /// _C columns is computed and totalled as well.
        /// </summary>
        public DataSet LoadCostingReport1(Company company, Cycle cycle, LeaveCost leavecost, Department Department, Code Code, ReportUtility ReportUtil, Query query, Period period,
           DbConnect dbconn, String custzComp)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable("LeaveCosting");
            DataTable dtsep = new DataTable("LeaveCosting");
            DataTable dtsubcount = new DataTable("SubCount");
            DataTable dtsubcount1 = new DataTable("LeaveSubCount");
            // As in the accrual report, an out-of-range period.Month throws here. That also means
            // the AVG_AMT division by period.Month further down can never divide by zero.
            DateTime curdate = new DateTime(Convert.ToInt32(period.Year), Convert.ToInt32(period.Month), 1);
            String zCompanySQL = String.Empty;
            String zEmployeeSQL = String.Empty;
            try
            {
                int column = 0;
                // Counts the set group-by fields (0 to 2) with the same asymmetric trimming as the
                // accrual report.
                column = (!String.IsNullOrEmpty(ReportUtil.GroupBy1) && ReportUtil.GroupBy1 != "") ? column + 1 : column;
                column = (!String.IsNullOrEmpty(ReportUtil.GroupBy2) && ReportUtil.GroupBy2.Trim() != "") ? column + 1 : column;
                // Writes COM back into the caller's ReportUtility, exactly as the accrual report
                // does.
                ReportUtil.GroupBy1 = (ReportUtil.GroupBy1 == "COMPANY" ? "COM" : ReportUtil.GroupBy1);
                ReportUtil.GroupBy2 = (ReportUtil.GroupBy2 == "COMPANY" ? "COM" : ReportUtil.GroupBy2);

                string Col1 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(ReportUtil.GroupBy1));
                string Col2 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(ReportUtil.GroupBy2));

                // When PrintZeroPayEmployee prints as true, this SQL text restricts rows to a
                // positive A.LEV_BAL. Only the lieu procedure calls receive it as ZeroPay. The
                // general calls always pass an empty ZeroPay.
                string cond2 = (ReportUtil.PrintZeroPayEmployee.ToString().ToUpper() == "TRUE") ? "\r\n AND (A.LEV_BAL) > 0" : string.Empty;
                string cond3 = (ReportUtil.IncludeFlag.ToString().ToUpper() == "TRUE") ? "AND (EMPLOYEE.TERMINATION_DATE = '' OR EMPLOYEE.TERMINATION_DATE IS NULL OR EMPLOYEE.TERMINATION_DATE='" + DefaultDate.ToString("MM-dd-yyyy") + "' OR TERMINATION_DATE>= (SELECT DATEADD(month, ((YEAR((select cast(" + period.Value + "+'01' as datetime))) - 1900) * 12) + MONTH((select cast(" + period.Value + "+'01' as datetime))), -1)) )" : string.Empty;

                Boolean rs = true;
                DataTable DataResult = new System.Data.DataTable();

                // General-leave detail parameters: leave code CAT1, empty ZeroPay, format D, and
                // EncashmentCap taken from ReportUtil.nDay. The other general calls below differ
                // only in ReportFormat.
                param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                        {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                        {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                        {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                        {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                        {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                        {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                        {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                        {dbconn.ParamSyntax + "ZeroPay", ""},
                        {dbconn.ParamSyntax + "PERIOD", period.Value},
                        {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                        {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                        {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                        {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                        {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                        {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                        {dbconn.ParamSyntax + "HideWage", query.WQuery},
                        {dbconn.ParamSyntax + "Year", period.Year},
                        {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT1},
                        {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                        {dbconn.ParamSyntax + "IncludeFlag", cond3},
                        {dbconn.ParamSyntax + "ReportFormat", "D"},
                        {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy},
                        {dbconn.ParamSyntax + "EncashmentCap", ReportUtil.nDay}    
                    };
                // Fills DataResult. Its schema becomes the template for the merged detail table.
                rs = dbconn.ExecuteStoredProcedure("SP_GET_GENERAL_LEAVE_FORMAT1", DataResult, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                DataTable DataLieuResult = new System.Data.DataTable();

                // Lieu-leave detail parameters. They differ from the general set only in LeaveCode
                // (CAT2) and ZeroPay (cond2).
                param = new Dictionary<string,object>
                   { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                    {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                    {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                    {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                    {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                    {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                    {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                    {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                    {dbconn.ParamSyntax + "ZeroPay", cond2},
                    {dbconn.ParamSyntax + "PERIOD", period.Value},
                    {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                    {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                    {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                    {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                    {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                    {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                    {dbconn.ParamSyntax + "HideWage", query.WQuery},
                    {dbconn.ParamSyntax + "Year", period.Year},
                    {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT2},
                    {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                  {dbconn.ParamSyntax + "IncludeFlag", cond3},
                  {dbconn.ParamSyntax + "ReportFormat", "D"},
                  {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy},
                  {dbconn.ParamSyntax + "EncashmentCap", ReportUtil.nDay}          
                };
                // Fills DataLieuResult, which is merged into the general rows below.
                rs = dbconn.ExecuteStoredProcedure("SP_GET_LIEU_LEAVE_FORMAT1", DataLieuResult, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // Clone copies only the columns of the general result. The lieu rows imported next
                // are fitted into this schema.
                dt = DataResult.Clone();

                // Rows with a blank LEAVE_CODE_D are dropped from both sources before the merge.
                // The same filter is applied to the LeaveSubCount and summary merges in this
                // method.
                foreach (DataRow drLv1 in DataResult.Rows)
                    if (drLv1["LEAVE_CODE_D"].ToString().Trim() != "")
                        dt.ImportRow(drLv1);

                foreach (DataRow drLv2 in DataLieuResult.Rows)
                    if (drLv2["LEAVE_CODE_D"].ToString().Trim() != "")
                        dt.ImportRow(drLv2);

                // Sorting by GB1, GB2 and then ReportUtil.OrderBy interleaves general and lieu
                // rows within each group. OrderBy must name columns present in the merged table,
                // or assigning Sort throws. ToTable materialises the sorted copy as a new table.
                DataView DV = dt.DefaultView;
                DV.Sort = "GB1,GB2," + ReportUtil.OrderBy;
                dt = DV.ToTable();
                // ToTable returns a new table, so the LeaveCosting name has to be set again after
                // the sort.
                dt.TableName = "LeaveCosting";

                DataTable DataResult_Sub1 = new System.Data.DataTable();

                Boolean rs2 = true;
                // Format O for the general procedure. Its result, merged with the lieu O result,
                // becomes LeaveSubCount.
                param = new Dictionary<string,object>
                  { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                    {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                    {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                    {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                    {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                    {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                    {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                    {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                    {dbconn.ParamSyntax + "ZeroPay", ""},
                    {dbconn.ParamSyntax + "PERIOD", period.Value},
                    {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                    {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                    {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                    {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                    {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                    {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                    {dbconn.ParamSyntax + "HideWage", query.WQuery},
                    {dbconn.ParamSyntax + "Year", period.Year},
                    {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT1},
                    {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                    {dbconn.ParamSyntax + "IncludeFlag", cond3},
                    {dbconn.ParamSyntax + "ReportFormat", "O"},
                    {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy},
                    {dbconn.ParamSyntax + "EncashmentCap", ReportUtil.nDay}    
                };
                // rs2 is overwritten by the lieu call and is not read. Errors surface through
                // dbconn.ErrMsg.
                rs2 = dbconn.ExecuteStoredProcedure("SP_GET_GENERAL_LEAVE_FORMAT1", DataResult_Sub1, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                DataTable DataLieuResult_Sub1 = new System.Data.DataTable();
                // Format O for the lieu procedure, with CAT2 and cond2 as in the lieu detail call.
                param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                        {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                        {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                        {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                        {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                        {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                        {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                        {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                        {dbconn.ParamSyntax + "ZeroPay", cond2},
                        {dbconn.ParamSyntax + "PERIOD", period.Value},
                        {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                        {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                        {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                        {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                        {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                        {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                        {dbconn.ParamSyntax + "HideWage", query.WQuery},
                        {dbconn.ParamSyntax + "Year", period.Year},
                        {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT2},
                        {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                      {dbconn.ParamSyntax + "IncludeFlag", cond3},
                      {dbconn.ParamSyntax + "ReportFormat", "O"},
                      {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy},
                      {dbconn.ParamSyntax + "EncashmentCap", ReportUtil.nDay}          
                };
                rs2 = dbconn.ExecuteStoredProcedure("SP_GET_LIEU_LEAVE_FORMAT1", DataLieuResult_Sub1, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // The LeaveSubCount rows are a plain union of both O results after the blank
                // LEAVE_CODE_D filter, with no summing across the two sources, unlike SubCount.
                dtsubcount1 = DataResult_Sub1.Clone();

                foreach (DataRow drLv1 in DataResult_Sub1.Rows)
                    if (drLv1["LEAVE_CODE_D"].ToString().Trim() != "")
                        dtsubcount1.ImportRow(drLv1);

                foreach (DataRow drLv2 in DataLieuResult_Sub1.Rows)
                    if (drLv2["LEAVE_CODE_D"].ToString().Trim() != "")
                        dtsubcount1.ImportRow(drLv2);

                dtsubcount1.TableName = "LeaveSubCount";

                DataTable DataResult_Sub = new System.Data.DataTable();

                Boolean rs3 = true;
                // Format Sub for the general procedure. Its rows are the base of the SubCount
                // table built below.
                param = new Dictionary<string,object>
                  { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                    {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                    {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                    {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                    {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                    {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                    {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                    {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                    {dbconn.ParamSyntax + "ZeroPay", ""},
                    {dbconn.ParamSyntax + "PERIOD", period.Value},
                    {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                    {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                    {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                    {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                    {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                    {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                    {dbconn.ParamSyntax + "HideWage", query.WQuery},
                    {dbconn.ParamSyntax + "Year", period.Year},
                    {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT1},
                    {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                    {dbconn.ParamSyntax + "IncludeFlag", cond3},
                    {dbconn.ParamSyntax + "ReportFormat", "Sub"},
                    {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy},
                    {dbconn.ParamSyntax + "EncashmentCap", ReportUtil.nDay}    
                };
                rs3 = dbconn.ExecuteStoredProcedure("SP_GET_GENERAL_LEAVE_FORMAT1", DataResult_Sub, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                DataTable DataLieuResult_Sub = new System.Data.DataTable();
                // Format Sub for the lieu procedure. When both Sub results have rows, the EMPCOUNT
                // values from this result are added into the matching general rows.
                param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                        {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                        {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                        {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                        {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                        {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                        {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                        {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                        {dbconn.ParamSyntax + "ZeroPay", cond2},
                        {dbconn.ParamSyntax + "PERIOD", period.Value},
                        {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                        {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                        {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                        {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                        {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                        {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                        {dbconn.ParamSyntax + "HideWage", query.WQuery},
                        {dbconn.ParamSyntax + "Year", period.Year},
                        {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT2},
                        {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                      {dbconn.ParamSyntax + "IncludeFlag", cond3},
                      {dbconn.ParamSyntax + "ReportFormat", "Sub"},
                      {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy},
                      {dbconn.ParamSyntax + "EncashmentCap", ReportUtil.nDay}          
                };
                rs3 = dbconn.ExecuteStoredProcedure("SP_GET_LIEU_LEAVE_FORMAT1", DataLieuResult_Sub, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // Starts SubCount from the general Sub schema. If both Sub results are empty, it
                // stays an empty table with that schema.
                dtsubcount = DataResult_Sub.Clone();


                int TotalCalc = 0;
                DataRow[] drTotalSearch = new DataRow[0];
                // Three cases are handled: both sources have rows (counts are combined), only one
                // has rows (it is copied unchanged), or neither has rows (SubCount stays empty).
                if ((DataResult_Sub.Rows.Count > 0) && (DataLieuResult_Sub.Rows.Count > 0))
                {
                    foreach (DataRow dr1 in DataResult_Sub.Rows)
                    {
                        // GB1 and GB2 are trimmed and their apostrophes doubled in place, in both
                        // tables. The stored values can then be placed directly inside the quoted
                        // Select filter below. These altered values are also what ends up in
                        // SubCount.
                        dr1["GB1"] = dr1["GB1"].ToString().Trim().Replace("'", "''");
                        dr1["GB2"] = dr1["GB2"].ToString().Trim().Replace("'", "''");
                    }

                    foreach (DataRow drLieu in DataLieuResult_Sub.Rows)
                    {
                        drLieu["GB1"] = drLieu["GB1"].ToString().Trim().Replace("'", "''");
                        drLieu["GB2"] = drLieu["GB2"].ToString().Trim().Replace("'", "''");
                    }

                    // Only general group rows are emitted. A lieu group with no matching general
                    // GB1/GB2 pair contributes nothing to SubCount in this branch.
                    foreach (DataRow drMaster in DataResult_Sub.Rows)
                    {
                        // Finds the lieu rows for the same group. Because both tables were trimmed
                        // and escaped the same way, equal groups compare as equal.
                        drTotalSearch = DataLieuResult_Sub.Select("GB1='" + drMaster["GB1"] + "' AND GB2='" + drMaster["GB2"] + "'");
                        TotalCalc = 0;

                        foreach (DataRow dr1 in drTotalSearch)
                        {
                            // EMPCOUNT is read as text and parsed as an int, so a blank or
                            // non-integer count throws FormatException.
                            TotalCalc += Convert.ToInt32(dr1["EMPCOUNT"].ToString().Trim());
                        }

                        // Example: a general group with EMPCOUNT 5 and two lieu rows for the same
                        // group with counts 2 and 1 give 5 + 2 + 1 = 8, which is written back and
                        // imported.
                        TotalCalc += Convert.ToInt32(drMaster["EMPCOUNT"].ToString().Trim());
                        drMaster["EMPCOUNT"] = TotalCalc;
                        dtsubcount.ImportRow(drMaster);
                    }
                }
                else if ((DataResult_Sub.Rows.Count > 0) && (DataLieuResult_Sub.Rows.Count <= 0))
                {
                    // Only general Sub rows exist, so they are copied as they are, without
                    // trimming or escaping.
                    foreach (DataRow dr1 in DataResult_Sub.Rows)
                    {
                        dtsubcount.ImportRow(dr1);
                    }
                }
                else if ((DataResult_Sub.Rows.Count <= 0) && (DataLieuResult_Sub.Rows.Count > 0))
                {
                    // Only lieu Sub rows exist, so they fill SubCount through the general schema
                    // cloned above.
                    foreach (DataRow drLieu in DataLieuResult_Sub.Rows)
                    {
                        dtsubcount.ImportRow(drLieu);
                    }
                }

                // ImportRow keeps the clone's name, so the table is renamed to SubCount before it
                // is added to the DataSet.
                dtsubcount.TableName = "SubCount";

                // The summary pair runs only for report type S. The merged result replaces the
                // detail table as LeaveCosting in the output.
                if (ReportUtil.ReportType == "S")
                {
                    Boolean rs4 = true;
                    DataTable DataResult_Sub2 = new System.Data.DataTable();

                    param = new Dictionary<string,object>
                        { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                            {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                            {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                            {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                            {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                            {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                            {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                            {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                            {dbconn.ParamSyntax + "ZeroPay", ""},
                            {dbconn.ParamSyntax + "PERIOD", period.Value},
                            {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                            {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                            {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                            {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                            {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                            {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                            {dbconn.ParamSyntax + "HideWage", query.WQuery},
                            {dbconn.ParamSyntax + "Year", period.Year},
                            {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT1},
                            {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                            {dbconn.ParamSyntax + "IncludeFlag", cond3},
                            {dbconn.ParamSyntax + "ReportFormat", "S"},
                            {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy},
                            {dbconn.ParamSyntax + "EncashmentCap", ReportUtil.nDay}    
                        };
                    // Format S for the general procedure, with the same parameters as the other
                    // general calls.
                    rs4 = dbconn.ExecuteStoredProcedure("SP_GET_GENERAL_LEAVE_FORMAT1", DataResult_Sub2, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }

                    DataTable DataLieuResult_Sub2 = new System.Data.DataTable();
                    param = new Dictionary<string,object>
                        { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                            {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                            {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                            {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                            {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                            {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                            {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                            {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                            {dbconn.ParamSyntax + "ZeroPay", cond2},
                            {dbconn.ParamSyntax + "PERIOD", period.Value},
                            {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                            {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                            {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                            {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                            {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                            {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                            {dbconn.ParamSyntax + "HideWage", query.WQuery},
                            {dbconn.ParamSyntax + "Year", period.Year},
                            {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT2},
                            {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                          {dbconn.ParamSyntax + "IncludeFlag", cond3},
                          {dbconn.ParamSyntax + "ReportFormat", "S"},
                          {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy},
                          {dbconn.ParamSyntax + "EncashmentCap", ReportUtil.nDay}          
                    };
                    // Format S for the lieu procedure. Its rows are merged with the general S rows
                    // under the same LEAVE_CODE_D filter.
                    rs4 = dbconn.ExecuteStoredProcedure("SP_GET_LIEU_LEAVE_FORMAT1", DataLieuResult_Sub2, param);

                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }

                    // The summary merge uses the general S schema, and blank-LEAVE_CODE_D rows are
                    // dropped as in the detail merge.
                    dtsep = DataResult_Sub2.Clone();

                    foreach (DataRow drLv1 in DataResult_Sub2.Rows)
                        if (drLv1["LEAVE_CODE_D"].ToString().Trim() != "")
                            dtsep.ImportRow(drLv1);

                    foreach (DataRow drLv2 in DataLieuResult_Sub2.Rows)
                        if (drLv2["LEAVE_CODE_D"].ToString().Trim() != "")
                            dtsep.ImportRow(drLv2);

                    // Summary rows are sorted by group only. ReportUtil.OrderBy is not applied
                    // here, unlike the detail sort.
                    DataView DV2 = dtsep.DefaultView;
                    DV2.Sort = "GB1,GB2";
                    dtsep = DV2.ToTable();
                    dtsep.TableName = "LeaveCosting";
                }

                // Replaced for each employee in the loop below.
                DataTable dtmax = new DataTable();
                DataTable dtGTotal = new DataTable("GTotal");

                // Every GTotal column is a double defaulting to 0, so the first accumulation reads
                // a number instead of DBNull.
                dtGTotal.Columns.Add("CurM_LEV_Day", typeof(double));
                dtGTotal.Columns["CurM_LEV_Day"].DefaultValue = 0;
                dtGTotal.Columns.Add("CurM_LEV_AMT", typeof(double));
                dtGTotal.Columns["CurM_LEV_AMT"].DefaultValue = 0;
                dtGTotal.Columns.Add("CurY_LEV_Day", typeof(double));
                dtGTotal.Columns["CurY_LEV_Day"].DefaultValue = 0;
                dtGTotal.Columns.Add("CurY_LEV_AMT", typeof(double));
                dtGTotal.Columns["CurY_LEV_AMT"].DefaultValue = 0;
                dtGTotal.Columns.Add("LEV_BAL", typeof(double));
                dtGTotal.Columns["LEV_BAL"].DefaultValue = 0;
                dtGTotal.Columns.Add("LEV_BAL_AMT", typeof(double));
                dtGTotal.Columns["LEV_BAL_AMT"].DefaultValue = 0;
                dtGTotal.Columns.Add("Employer_CPF", typeof(double));
                dtGTotal.Columns["Employer_CPF"].DefaultValue = 0;
                dtGTotal.Columns.Add("Total_AMT", typeof(double));
                dtGTotal.Columns["Total_AMT"].DefaultValue = 0;
                dtGTotal.Columns.Add("AVG_AMT", typeof(double));
                dtGTotal.Columns["AVG_AMT"].DefaultValue = 0;

                // The _C columns exist in GTotal only for this custzComp value. Every later use of
                // them is guarded by the same comparison, so other callers never touch the
                // columns.
                if (custzComp == "DRABENO")
                {
                    dtGTotal.Columns.Add("LEV_BAL_C", typeof(double));
                    dtGTotal.Columns["LEV_BAL_C"].DefaultValue = 0;
                    dtGTotal.Columns.Add("LEV_BAL_AMT_C", typeof(double));
                    dtGTotal.Columns["LEV_BAL_AMT_C"].DefaultValue = 0;
                    dtGTotal.Columns.Add("Employer_CPF_C", typeof(double));
                    dtGTotal.Columns["Employer_CPF_C"].DefaultValue = 0;
                    dtGTotal.Columns.Add("Total_AMT_C", typeof(double));
                    dtGTotal.Columns["Total_AMT_C"].DefaultValue = 0;
                    dtGTotal.Columns.Add("AVG_AMT_C", typeof(double));
                    dtGTotal.Columns["AVG_AMT_C"].DefaultValue = 0;
                }
                // The row is created after all columns, including the optional _C ones, have been
                // added, so it carries a zero default for each of them.
                dtGTotal.Rows.Clear();
                DataRow dr2 = dtGTotal.NewRow();

                // Loops over the merged and sorted detail rows, so lieu rows also get an employer
                // lookup and computed columns.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dtmax = new DataTable();

                    // Each lookup sends the trimmed EMP_NO of the current row and the period
                    // value.
                    param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "EMP_NO", dt.Rows[i]["EMP_NO"].ToString().Trim()},
                        {dbconn.ParamSyntax + "Period", period.Value}
                    };
                    // retrieve Maximun value from Employer_Contribution Table based on employee category
                    dbconn.ExecuteStoredProcedure("SP_RETRIEVE_EMPLOYER_MAX", dtmax, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }

                    // Treats a missing employer maximum as 0 percent, which makes Employer_CPF 0
                    // and Total_AMT equal to LEV_BAL_AMT for that row.
                    if (dtmax.Rows.Count == 0)
                    {
                        dtmax.Rows.Add();
                        dtmax.Rows[0]["EMPLOYER_MAX"] = 0;
                    }
                    // Same rounding as the accrual report, but based on LEV_BAL_AMT. Example:
                    // 800.40 × 17 / 100 = 136.068, which rounds to 136 and is stored as 136.00.
                    dt.Rows[i]["Employer_CPF"] = Convert.ToDecimal(string.Format("{0:0.00}", (Math.Round(Convert.ToDecimal(dt.Rows[i]["LEV_BAL_AMT"]) * Convert.ToDecimal(dtmax.Rows[0]["EMPLOYER_MAX"]) / 100))));
                    // Continuing the example: Total_AMT = 800.40 + 136 = 936.40.
                    dt.Rows[i]["Total_AMT"] = Convert.ToDecimal(string.Format("{0:0.00}", (Convert.ToDecimal(dt.Rows[i]["LEV_BAL_AMT"]) + Convert.ToDecimal(dt.Rows[i]["Employer_CPF"]))));
                    // Divides the total by the period's month number as a monthly average. With
                    // Total_AMT 936.40 and month 4, AVG_AMT is 234.10. Month 12 divides by 12.
                    dt.Rows[i]["AVG_AMT"] = Convert.ToDecimal(string.Format("{0:0.00}", (Convert.ToDecimal(dt.Rows[i]["Total_AMT"]) / Convert.ToDecimal(period.Month))));

                    // Applies the same three formulas to the _C columns, which the procedures must
                    // supply for this custzComp value. The same employer percentage is reused.
                    if (custzComp == "DRABENO")
                    {
                        dt.Rows[i]["Employer_CPF_C"] = Convert.ToDecimal(string.Format("{0:0.00}", (Math.Round(Convert.ToDecimal(dt.Rows[i]["LEV_BAL_AMT_C"]) * Convert.ToDecimal(dtmax.Rows[0]["EMPLOYER_MAX"]) / 100))));
                        dt.Rows[i]["Total_AMT_C"] = Convert.ToDecimal(string.Format("{0:0.00}", (Convert.ToDecimal(dt.Rows[i]["LEV_BAL_AMT_C"]) + Convert.ToDecimal(dt.Rows[i]["Employer_CPF_C"]))));
                        dt.Rows[i]["AVG_AMT_C"] = Convert.ToDecimal(string.Format("{0:0.00}", (Convert.ToDecimal(dt.Rows[i]["Total_AMT_C"]) / Convert.ToDecimal(period.Month))));
                    }

                    // The grand totals sum the procedure's current-month and current-year figures
                    // as returned, together with the computed columns.
                    dr2["CurM_LEV_Day"] = Convert.ToDecimal(dr2["CurM_LEV_Day"]) + Convert.ToDecimal(dt.Rows[i]["CurM_LEV_Day"]);
                    dr2["CurM_LEV_AMT"] = Convert.ToDecimal(dr2["CurM_LEV_AMT"]) + Convert.ToDecimal(dt.Rows[i]["CurM_LEV_AMT"]);
                    dr2["CurY_LEV_Day"] = Convert.ToDecimal(dr2["CurY_LEV_Day"]) + Convert.ToDecimal(dt.Rows[i]["CurY_LEV_Day"]);
                    dr2["CurY_LEV_AMT"] = Convert.ToDecimal(dr2["CurY_LEV_AMT"]) + Convert.ToDecimal(dt.Rows[i]["CurY_LEV_AMT"]);
                    dr2["LEV_BAL"] = Convert.ToDecimal(dr2["LEV_BAL"]) + Convert.ToDecimal(dt.Rows[i]["LEV_BAL"]);
                    dr2["LEV_BAL_AMT"] = Convert.ToDecimal(dr2["LEV_BAL_AMT"]) + Convert.ToDecimal(dt.Rows[i]["LEV_BAL_AMT"]);
                    dr2["Employer_CPF"] = Convert.ToDecimal(dr2["Employer_CPF"]) + Convert.ToDecimal(dt.Rows[i]["Employer_CPF"]);
                    dr2["Total_AMT"] = Convert.ToDecimal(dr2["Total_AMT"]) + Convert.ToDecimal(dt.Rows[i]["Total_AMT"]);
                    dr2["AVG_AMT"] = Convert.ToDecimal(dr2["AVG_AMT"]) + Convert.ToDecimal(dt.Rows[i]["AVG_AMT"]);

                    // The _C totals are summed only for this custzComp value. The same condition
                    // that created the columns guards them here.
                    if (custzComp == "DRABENO")
                    {
                        dr2["LEV_BAL_C"] = Convert.ToDecimal(dr2["LEV_BAL_C"]) + Convert.ToDecimal(dt.Rows[i]["LEV_BAL_C"]);
                        dr2["LEV_BAL_AMT_C"] = Convert.ToDecimal(dr2["LEV_BAL_AMT_C"]) + Convert.ToDecimal(dt.Rows[i]["LEV_BAL_AMT_C"]);
                        dr2["Employer_CPF_C"] = Convert.ToDecimal(dr2["Employer_CPF_C"]) + Convert.ToDecimal(dt.Rows[i]["Employer_CPF_C"]);
                        dr2["Total_AMT_C"] = Convert.ToDecimal(dr2["Total_AMT_C"]) + Convert.ToDecimal(dt.Rows[i]["Total_AMT_C"]);
                        dr2["AVG_AMT_C"] = Convert.ToDecimal(dr2["AVG_AMT_C"]) + Convert.ToDecimal(dt.Rows[i]["AVG_AMT_C"]);
                    }
                }

                // Fills the summary rows from the detail sums. Unlike the accrual report, the
                // match also includes LEAVE_CODE_D, so general and lieu rows in one group are
                // totalled separately.
                if (ReportUtil.ReportType == "S")
                {
                    foreach (DataRow spdr in dtsep.Rows)
                    {
                        // Apostrophes in GB1, GB2 and LEAVE_CODE_D are doubled for the filter
                        // literals. A summary row with no matching detail rows receives DBNull.
                        spdr["Employer_CPF"] = dt.Compute("SUM(Employer_CPF)", "GB1='" + spdr["GB1"].ToString().Replace("'", "''") + "' and GB2='" + spdr["GB2"].ToString().Replace("'", "''") + "'and LEAVE_CODE_D='" + spdr["LEAVE_CODE_D"].ToString().Replace("'", "''") + "'");
                        spdr["Total_AMT"] = dt.Compute("SUM(Total_AMT)", "GB1='" + spdr["GB1"].ToString().Replace("'", "''") + "' and GB2='" + spdr["GB2"].ToString().Replace("'", "''") + "'and LEAVE_CODE_D='" + spdr["LEAVE_CODE_D"].ToString().Replace("'", "''") + "'");
                        spdr["AVG_AMT"] = dt.Compute("SUM(AVG_AMT)", "GB1='" + spdr["GB1"].ToString().Replace("'", "''") + "' and GB2='" + spdr["GB2"].ToString().Replace("'", "''") + "'and LEAVE_CODE_D='" + spdr["LEAVE_CODE_D"].ToString().Replace("'", "''") + "'");

                        // The summary _C columns are filled under the same custzComp condition,
                        // from the detail _C columns computed in the loop.
                        if (custzComp == "DRABENO")
                        {
                            spdr["Employer_CPF_C"] = dt.Compute("SUM(Employer_CPF_C)", "GB1='" + spdr["GB1"].ToString().Replace("'", "''") + "' and GB2='" + spdr["GB2"].ToString().Replace("'", "''") + "'and LEAVE_CODE_D='" + spdr["LEAVE_CODE_D"].ToString().Replace("'", "''") + "'");
                            spdr["Total_AMT_C"] = dt.Compute("SUM(Total_AMT_C)", "GB1='" + spdr["GB1"].ToString().Replace("'", "''") + "' and GB2='" + spdr["GB2"].ToString().Replace("'", "''") + "'and LEAVE_CODE_D='" + spdr["LEAVE_CODE_D"].ToString().Replace("'", "''") + "'");
                            spdr["AVG_AMT_C"] = dt.Compute("SUM(AVG_AMT_C)", "GB1='" + spdr["GB1"].ToString().Replace("'", "''") + "' and GB2='" + spdr["GB2"].ToString().Replace("'", "''") + "'and LEAVE_CODE_D='" + spdr["LEAVE_CODE_D"].ToString().Replace("'", "''") + "'");
                        }
                    }
                }
                
                // The single total row is attached only after all rows are summed.
                dtGTotal.Rows.Add(dr2);
                if (ReportUtil.ReportType == "S")
                    ds.Tables.Add(dtsep);
                else
                    ds.Tables.Add(dt);

                // SubCount holds the combined Sub counts and LeaveSubCount the merged O rows. Both
                // follow LeaveCosting and come before GTotal.
                ds.Tables.Add(dtsubcount);
                ds.Tables.Add(dtsubcount1);
                ds.Tables.Add(dtGTotal);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The DataSet holds four tables: LeaveCosting, SubCount, LeaveSubCount and GTotal.
            return ds;
        }

        /// <summary>
        /// Produces the format-2 leave report from the SP_GET_GENERAL_LEAVE_FORMAT2 and
        /// SP_GET_LIEU_LEAVE_FORMAT2 pair. It uses the same D, Sub, O and S passes and the same
        /// table names as format 1. It differs in a few ways: rows are not filtered on
        /// LEAVE_CODE_D, the general calls also receive XPeriod, no EncashmentCap is sent, and no
        /// employer lookup or computed columns are added. The detail rows are only summed into a
        /// wider GTotal row.
        /// </summary>
        public DataSet LoadCostingReport2(Company company, Cycle cycle, LeaveCost leavecost, Department Department, Code Code, ReportUtility ReportUtil, Query query, Period period,
           DbConnect dbconn)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable("LeaveCosting");
            DataTable dtsep = new DataTable("LeaveCosting");
            DataTable dtsubcount = new DataTable("SubCount");
            DataTable dtsubcount1 = new DataTable("LeaveSubCount");
            // An invalid period.Month throws here, before any query runs.
            DateTime curdate = new DateTime(Convert.ToInt32(period.Year), Convert.ToInt32(period.Month), 1);
            String zCompanySQL = String.Empty;
            String zEmployeeSQL = String.Empty;
            // Declared outside the try block, unlike the other two report methods. It is still set
            // to 0–2 in the same way.
            int column = 0;
            try
            {
                column = (!String.IsNullOrEmpty(ReportUtil.GroupBy1) && ReportUtil.GroupBy1 != "") ? column + 1 : column;
                column = (!String.IsNullOrEmpty(ReportUtil.GroupBy2) && ReportUtil.GroupBy2.Trim() != "") ? column + 1 : column;
                ReportUtil.GroupBy1 = (ReportUtil.GroupBy1 == "COMPANY" ? "COM" : ReportUtil.GroupBy1);
                ReportUtil.GroupBy2 = (ReportUtil.GroupBy2 == "COMPANY" ? "COM" : ReportUtil.GroupBy2);

                string Col1 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(ReportUtil.GroupBy1));
                string Col2 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(ReportUtil.GroupBy2));

                // cond2 reaches only the lieu calls as ZeroPay, matching format 1.
                string cond2 = (ReportUtil.PrintZeroPayEmployee.ToString().ToUpper() == "TRUE") ? "\r\n AND (A.LEV_BAL) > 0" : string.Empty;
                string cond3 = (ReportUtil.IncludeFlag.ToString().ToUpper() == "TRUE") ? "AND (EMPLOYEE.TERMINATION_DATE = '' OR EMPLOYEE.TERMINATION_DATE IS NULL OR EMPLOYEE.TERMINATION_DATE='" + DefaultDate.ToString("MM-dd-yyyy") + "' OR TERMINATION_DATE>= (SELECT DATEADD(month, ((YEAR((select cast(" + period.Value + "+'01' as datetime))) - 1900) * 12) + MONTH((select cast(" + period.Value + "+'01' as datetime))), -1)) )" : string.Empty;

                Boolean rs = true;
                DataTable DataResult = new System.Data.DataTable();
                // General detail parameters for format 2. Unlike format 1, the set has no
                // EncashmentCap entry.
                param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                        {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                        {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                        {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                        {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                        {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                        {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                        {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                        {dbconn.ParamSyntax + "ZeroPay", ""},
                        {dbconn.ParamSyntax + "PERIOD", period.Value},
                        {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                        {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                        {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                        {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                        {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                        {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                        {dbconn.ParamSyntax + "HideWage", query.WQuery},
                        {dbconn.ParamSyntax + "Year", period.Year},
                        {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT1},
                        {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                        {dbconn.ParamSyntax + "IncludeFlag", cond3},
                        {dbconn.ParamSyntax + "ReportFormat", "D"},
                        {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy}
                    };
                // Added after the initializer, so XPeriod is the last entry. It is sent only to
                // the general procedure, never to the lieu one.
                param.Add("XPeriod", period.XPeriod);
                // The returned flag is stored in rs and not read. Failure shows up through
                // dbconn.ErrMsg.
                rs = dbconn.ExecuteStoredProcedure("SP_GET_GENERAL_LEAVE_FORMAT2", DataResult, param); 

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                DataTable DataLieuResult = new System.Data.DataTable();

                // Lieu detail parameters: CAT2 and cond2, with no XPeriod.
                param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                        {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                        {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                        {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                        {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                        {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                        {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                        {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                        {dbconn.ParamSyntax + "ZeroPay", cond2},
                        {dbconn.ParamSyntax + "PERIOD", period.Value},
                        {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                        {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                        {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                        {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                        {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                        {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                        {dbconn.ParamSyntax + "HideWage", query.WQuery},
                        {dbconn.ParamSyntax + "Year", period.Year},
                        {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT2},
                        {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                        {dbconn.ParamSyntax + "IncludeFlag", cond3},
                        {dbconn.ParamSyntax + "ReportFormat", "D"},
                        {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy}  
                    };
                rs = dbconn.ExecuteStoredProcedure("SP_GET_LIEU_LEAVE_FORMAT2", DataLieuResult, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // Builds the merged detail table on the general schema. It takes every row from
                // both sources, with no blank-code filter.
                dt = DataResult.Clone();

                foreach (DataRow drLv1 in DataResult.Rows)
                    dt.ImportRow(drLv1);

                foreach (DataRow drLv2 in DataLieuResult.Rows)
                    dt.ImportRow(drLv2);

                // The same GB1, GB2, OrderBy sort as format 1. OrderBy must name columns of the
                // merged table.
                DataView DV = dt.DefaultView;
                DV.Sort = "GB1,GB2," + ReportUtil.OrderBy;
                dt = DV.ToTable();
                dt.TableName = "LeaveCosting";

                DataTable DataResult_Sub = new System.Data.DataTable();

                Boolean rs2 = true;

                // Sub pass for the general procedure. It runs before the O pass here, the reverse
                // of format 1, but each result still lands in the same table.
                param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                        {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                        {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                        {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                        {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                        {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                        {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                        {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                        {dbconn.ParamSyntax + "ZeroPay", ""},
                        {dbconn.ParamSyntax + "PERIOD", period.Value},
                        {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                        {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                        {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                        {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                        {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                        {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                        {dbconn.ParamSyntax + "HideWage", query.WQuery},
                        {dbconn.ParamSyntax + "Year", period.Year},
                        {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT1},
                        {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                        {dbconn.ParamSyntax + "IncludeFlag", cond3},
                        {dbconn.ParamSyntax + "ReportFormat", "Sub"},
                        {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy}
                    };
                // Only the general Sub call gets XPeriod. The lieu Sub call below does not.
                param.Add("XPeriod", period.XPeriod);
                rs2 = dbconn.ExecuteStoredProcedure("SP_GET_GENERAL_LEAVE_FORMAT2", DataResult_Sub, param); 


                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                DataTable DataLieuResult_Sub = new System.Data.DataTable();
                param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                        {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                        {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                        {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                        {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                        {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                        {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                        {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                        {dbconn.ParamSyntax + "ZeroPay", cond2},
                        {dbconn.ParamSyntax + "PERIOD", period.Value},
                        {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                        {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                        {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                        {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                        {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                        {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                        {dbconn.ParamSyntax + "HideWage", query.WQuery},
                        {dbconn.ParamSyntax + "Year", period.Year},
                        {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT2},
                        {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                        {dbconn.ParamSyntax + "IncludeFlag", cond3},
                        {dbconn.ParamSyntax + "ReportFormat", "Sub"},
                        {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy}  
                    };
                rs2 = dbconn.ExecuteStoredProcedure("SP_GET_LIEU_LEAVE_FORMAT2", DataLieuResult_Sub, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // SubCount is built exactly as in format 1: the lieu counts are summed into the
                // matching general group rows when both sides have rows.
                dtsubcount = DataResult_Sub.Clone();

                int TotalCalc=0;
                DataRow[] drTotalSearch = new DataRow[0];
                // In the both-present case, only groups that exist in the general result appear in
                // SubCount.
                if ((DataResult_Sub.Rows.Count > 0) && (DataLieuResult_Sub.Rows.Count > 0))
                {
                    foreach (DataRow dr1 in DataResult_Sub.Rows)
                    {
                        // Trimming and doubling apostrophes in place is what lets the Select
                        // filter below compare the stored values directly.
                        dr1["GB1"] = dr1["GB1"].ToString().Trim().Replace("'", "''");
                        dr1["GB2"] = dr1["GB2"].ToString().Trim().Replace("'", "''");
                    }

                    foreach (DataRow drLieu in DataLieuResult_Sub.Rows)
                    {
                        drLieu["GB1"] = drLieu["GB1"].ToString().Trim().Replace("'", "''");
                        drLieu["GB2"] = drLieu["GB2"].ToString().Trim().Replace("'", "''");
                    }

                    foreach (DataRow drMaster in DataResult_Sub.Rows)
                    {
                        // Example: a general group with EMPCOUNT 3 and one lieu match with 4
                        // yields 7.
                        drTotalSearch = DataLieuResult_Sub.Select("GB1='" + drMaster["GB1"] + "' AND GB2='" + drMaster["GB2"] + "'");
                        TotalCalc = 0;

                        foreach (DataRow dr1 in drTotalSearch)
                        {
                            TotalCalc += Convert.ToInt32(dr1["EMPCOUNT"].ToString().Trim());
                        }

                        TotalCalc += Convert.ToInt32(drMaster["EMPCOUNT"].ToString().Trim());
                        drMaster["EMPCOUNT"] = TotalCalc;
                        dtsubcount.ImportRow(drMaster);
                    }
                }
                else if ((DataResult_Sub.Rows.Count > 0) && (DataLieuResult_Sub.Rows.Count <= 0))
                {
                    // Only the general result has rows, so it is copied unchanged.
                    foreach (DataRow dr1 in DataResult_Sub.Rows)
                    {
                        dtsubcount.ImportRow(dr1);
                    }
                }
                else if ((DataResult_Sub.Rows.Count <= 0) && (DataLieuResult_Sub.Rows.Count > 0))
                {
                    // Only the lieu result has rows, so it is copied into the general schema.
                    foreach (DataRow drLieu in DataLieuResult_Sub.Rows)
                    {
                        dtsubcount.ImportRow(drLieu);
                    }
                }

                dtsubcount.TableName = "SubCount";

                Boolean rs3 = true;
                DataTable DataResult_Sub1 = new System.Data.DataTable();

                // O pass for the general procedure. Its merged result becomes LeaveSubCount.
                param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                        {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                        {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                        {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                        {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                        {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                        {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                        {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                        {dbconn.ParamSyntax + "ZeroPay", ""},
                        {dbconn.ParamSyntax + "PERIOD", period.Value},
                        {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                        {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                        {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                        {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                        {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                        {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                        {dbconn.ParamSyntax + "HideWage", query.WQuery},
                        {dbconn.ParamSyntax + "Year", period.Year},
                        {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT1},
                        {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                        {dbconn.ParamSyntax + "IncludeFlag", cond3},
                        {dbconn.ParamSyntax + "ReportFormat", "O"},
                        {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy}
                    };
                // XPeriod is again added to the general call only.
                param.Add("XPeriod", period.XPeriod);
                rs3 = dbconn.ExecuteStoredProcedure("SP_GET_GENERAL_LEAVE_FORMAT2", DataResult_Sub1, param); 

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                DataTable DataLieuResult_Sub1 = new System.Data.DataTable();
                param = new Dictionary<string,object>
                    { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                        {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                        {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                        {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                        {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                        {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                        {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                        {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                        {dbconn.ParamSyntax + "ZeroPay", cond2},
                        {dbconn.ParamSyntax + "PERIOD", period.Value},
                        {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                        {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                        {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                        {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                        {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                        {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                        {dbconn.ParamSyntax + "HideWage", query.WQuery},
                        {dbconn.ParamSyntax + "Year", period.Year},
                        {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT2},
                        {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                        {dbconn.ParamSyntax + "IncludeFlag", cond3},
                        {dbconn.ParamSyntax + "ReportFormat", "O"},
                        {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy}  
                    };
                rs3 = dbconn.ExecuteStoredProcedure("SP_GET_LIEU_LEAVE_FORMAT2", DataLieuResult_Sub1, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // LeaveSubCount is the union of both O results with no filtering, unlike format 1,
                // which drops blank LEAVE_CODE_D rows.
                dtsubcount1 = DataResult_Sub1.Clone();

                foreach (DataRow drLv1 in DataResult_Sub1.Rows)
                    dtsubcount1.ImportRow(drLv1);

                foreach (DataRow drLv2 in DataLieuResult_Sub1.Rows)
                    dtsubcount1.ImportRow(drLv2);

                dtsubcount1.TableName = "LeaveSubCount";

                // The summary pair runs only for report type S. The merged result replaces the
                // detail table in the output.
                if (ReportUtil.ReportType == "S")
                {
                    Boolean rs7 = true;
                    DataTable DataResult_Sub2 = new System.Data.DataTable();

                    param = new Dictionary<string,object>
                        { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                            {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                            {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                            {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                            {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                            {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                            {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                            {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                            {dbconn.ParamSyntax + "ZeroPay", ""},
                            {dbconn.ParamSyntax + "PERIOD", period.Value},
                            {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                            {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                            {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                            {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                            {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                            {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                            {dbconn.ParamSyntax + "HideWage", query.WQuery},
                            {dbconn.ParamSyntax + "Year", period.Year},
                            {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT1},
                            {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                            {dbconn.ParamSyntax + "IncludeFlag", cond3},
                            {dbconn.ParamSyntax + "ReportFormat", "S"},
                            {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy}
                        };
                    // The general S call also receives XPeriod.
                    param.Add("XPeriod", period.XPeriod);
                    rs7 = dbconn.ExecuteStoredProcedure("SP_GET_GENERAL_LEAVE_FORMAT2", DataResult_Sub2, param); 
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }

                    DataTable DataLieuResult_Sub2 = new System.Data.DataTable();
                    param = new Dictionary<string,object>
                        { { dbconn.ParamSyntax + "GB1", ReportUtil.GroupBy1 },
                            {dbconn.ParamSyntax + "GB2", ReportUtil.GroupBy2},
                            {dbconn.ParamSyntax + "COLUMNNAME1", Col1},
                            {dbconn.ParamSyntax + "COLUMNNAME2", Col2},
                            {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                            {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                            {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                            {dbconn.ParamSyntax + "WQUERY", query.WageQuery},
                            {dbconn.ParamSyntax + "ZeroPay", cond2},
                            {dbconn.ParamSyntax + "PERIOD", period.Value},
                            {dbconn.ParamSyntax + "ServicePoint", leavecost.IsServicePoint},
                            {dbconn.ParamSyntax + "Formula", leavecost.Formula},
                            {dbconn.ParamSyntax + "CYCLE", cycle.Code},
                            {dbconn.ParamSyntax + "Desc", (curdate.ToString("MMM") + "/" + period.Year)},
                            {dbconn.ParamSyntax + "DefaultDate", DefaultDate.ToString("MM-dd-yyyy")},
                            {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt},
                            {dbconn.ParamSyntax + "HideWage", query.WQuery},
                            {dbconn.ParamSyntax + "Year", period.Year},
                            {dbconn.ParamSyntax + "LeaveCode", ReportUtil.CAT2},
                            {dbconn.ParamSyntax + "STRDEPLIST", Department.Code},
                            {dbconn.ParamSyntax + "IncludeFlag", cond3},
                            {dbconn.ParamSyntax + "ReportFormat", "S"},
                            {dbconn.ParamSyntax + "OrderBy", ReportUtil.OrderBy}  
                        };
                    rs7 = dbconn.ExecuteStoredProcedure("SP_GET_LIEU_LEAVE_FORMAT2", DataLieuResult_Sub2, param);

                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }

                    // Summary rows are merged without a LEAVE_CODE_D filter. This method never
                    // fills Employer_CPF, Total_AMT or AVG_AMT on them.
                    dtsep = DataResult_Sub2.Clone();

                    foreach (DataRow drLv1 in DataResult_Sub2.Rows)
                        dtsep.ImportRow(drLv1);

                    foreach (DataRow drLv2 in DataLieuResult_Sub2.Rows)
                        dtsep.ImportRow(drLv2);

                    // As in format 1, the summary rows are sorted by group only.
                    DataView DV2 = dtsep.DefaultView;
                    DV2.Sort = "GB1,GB2";
                    dtsep = DV2.ToTable();
                    dtsep.TableName = "LeaveCosting";
                }

                // GTotal here covers salary, entitlement, balance, earned, current-month and
                // carried-forward figures, and has none of the employer columns used in format 1.
                DataTable dtGTotal = new DataTable("GTotal");

                // Each column defaults to 0 so that the first addition reads a number.
                dtGTotal.Columns.Add("Basic_Salary", typeof(double));
                dtGTotal.Columns["Basic_Salary"].DefaultValue = 0;
                dtGTotal.Columns.Add("LEV_ENT_DAY", typeof(double));
                dtGTotal.Columns["LEV_ENT_DAY"].DefaultValue = 0;
                dtGTotal.Columns.Add("LEV_ENT_AMT", typeof(double));
                dtGTotal.Columns["LEV_ENT_AMT"].DefaultValue = 0;

                dtGTotal.Columns.Add("LEV_BAL", typeof(double));
                dtGTotal.Columns["LEV_BAL"].DefaultValue = 0;
                dtGTotal.Columns.Add("LEV_BAL_AMT", typeof(double));
                dtGTotal.Columns["LEV_BAL_AMT"].DefaultValue = 0;
                dtGTotal.Columns.Add("LEV_ERN_DAY", typeof(double));
                dtGTotal.Columns["LEV_ERN_DAY"].DefaultValue = 0;
                dtGTotal.Columns.Add("LEV_ERN_AMT", typeof(double));
                dtGTotal.Columns["LEV_ERN_AMT"].DefaultValue = 0;

                dtGTotal.Columns.Add("CurM_LEV_Day", typeof(double));
                dtGTotal.Columns["CurM_LEV_Day"].DefaultValue = 0;
                dtGTotal.Columns.Add("CurM_LEV_AMT", typeof(double));
                dtGTotal.Columns["CurM_LEV_AMT"].DefaultValue = 0;

                dtGTotal.Columns.Add("LEV_BAL_CF_D", typeof(double));
                dtGTotal.Columns["LEV_BAL_CF_D"].DefaultValue = 0;
                dtGTotal.Columns.Add("LEV_BAL_CF_D_AMT", typeof(double));
                dtGTotal.Columns["LEV_BAL_CF_D_AMT"].DefaultValue = 0;

                // The total row is created after all eleven columns exist, so each starts at its
                // default of 0.
                dtGTotal.Rows.Clear();
                DataRow dr2 = dtGTotal.NewRow();

                // Loops over the detail rows only. Lieu rows merged into dt are included, and the
                // summary rows are not.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A DBNull or empty cell prints as an empty string and is counted as 0, so
                    // missing values from either procedure never make Convert.ToDecimal throw. A
                    // non-numeric string would still throw.
                    dr2["Basic_Salary"] = Convert.ToDecimal(dr2["Basic_Salary"]) + Convert.ToDecimal(string.IsNullOrEmpty(dt.Rows[i]["Basic_Salary"].ToString()) ? 0 : dt.Rows[i]["Basic_Salary"]);
                    dr2["LEV_ENT_DAY"] = Convert.ToDecimal(dr2["LEV_ENT_DAY"]) + Convert.ToDecimal(string.IsNullOrEmpty(dt.Rows[i]["LEV_ENT_DAY"].ToString()) ? 0 : dt.Rows[i]["LEV_ENT_DAY"]);
                    dr2["LEV_ENT_AMT"] = Convert.ToDecimal(dr2["LEV_ENT_AMT"]) + Convert.ToDecimal(string.IsNullOrEmpty(dt.Rows[i]["LEV_ENT_AMT"].ToString()) ? 0 : dt.Rows[i]["LEV_ENT_AMT"]);

                    dr2["LEV_BAL"] = Convert.ToDecimal(dr2["LEV_BAL"]) + Convert.ToDecimal(string.IsNullOrEmpty(dt.Rows[i]["LEV_BAL"].ToString()) ? 0 : dt.Rows[i]["LEV_BAL"]);
                    dr2["LEV_BAL_AMT"] = Convert.ToDecimal(dr2["LEV_BAL_AMT"]) + Convert.ToDecimal(string.IsNullOrEmpty(dt.Rows[i]["LEV_BAL_AMT"].ToString()) ? 0 : dt.Rows[i]["LEV_BAL_AMT"]);
                    dr2["LEV_ERN_DAY"] = Convert.ToDecimal(dr2["LEV_ERN_DAY"]) + Convert.ToDecimal(string.IsNullOrEmpty(dt.Rows[i]["LEV_ERN_DAY"].ToString()) ? 0 : dt.Rows[i]["LEV_ERN_DAY"]);
                    dr2["LEV_ERN_AMT"] = Convert.ToDecimal(dr2["LEV_ERN_AMT"]) + Convert.ToDecimal(string.IsNullOrEmpty(dt.Rows[i]["LEV_ERN_AMT"].ToString()) ? 0 : dt.Rows[i]["LEV_ERN_AMT"]);

                    dr2["CurM_LEV_Day"] = Convert.ToDecimal(dr2["CurM_LEV_Day"]) + Convert.ToDecimal(string.IsNullOrEmpty(dt.Rows[i]["CurM_LEV_Day"].ToString()) ? 0 : dt.Rows[i]["CurM_LEV_Day"]);
                    dr2["CurM_LEV_AMT"] = Convert.ToDecimal(dr2["CurM_LEV_AMT"]) + Convert.ToDecimal(string.IsNullOrEmpty(dt.Rows[i]["CurM_LEV_AMT"].ToString()) ? 0 : dt.Rows[i]["CurM_LEV_AMT"]);


                    // The carried-forward day and amount columns are summed the same way. Every
                    // column read here must exist in the merged table, or the indexer throws.
                    dr2["LEV_BAL_CF_D"] = Convert.ToDecimal(dr2["LEV_BAL_CF_D"]) + Convert.ToDecimal(string.IsNullOrEmpty(dt.Rows[i]["LEV_BAL_CF_D"].ToString()) ? 0 : dt.Rows[i]["LEV_BAL_CF_D"]);
                    dr2["LEV_BAL_CF_D_AMT"] = Convert.ToDecimal(dr2["LEV_BAL_CF_D_AMT"]) + Convert.ToDecimal(string.IsNullOrEmpty(dt.Rows[i]["LEV_BAL_CF_D_AMT"].ToString()) ? 0 : dt.Rows[i]["LEV_BAL_CF_D_AMT"]);
                }



                // Attached after the loop. With no detail rows, GTotal holds one all-zero row.
                dtGTotal.Rows.Add(dr2);

                // dtsep and dt both carry the LeaveCosting name, so the output shape is the same
                // for both report types.
                if (ReportUtil.ReportType == "S")
                    ds.Tables.Add(dtsep);
                else
                    ds.Tables.Add(dt);

                // The table order matches format 1: LeaveCosting, SubCount, LeaveSubCount, then
                // GTotal.
                ds.Tables.Add(dtsubcount);
                ds.Tables.Add(dtsubcount1);
                ds.Tables.Add(dtGTotal);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// Returns annual-leave figures (leave code ANNU) for a list of employees in one period.
        /// Each row holds the entitlement, brought-forward, adjusted, taken and balance days, plus
        /// a cost column that is either masked or computed as balance times a per-day rate chosen
        /// by reportUtil.Formula. The SQL runs through FillTable inside dbconn.dbTrans. Only
        /// emplst[0] is used.
        /// </summary>
        public DataTable LoadData_EmployeeLeaveResignation(Cycle cycle, Period period, Query query,
            List<Employee> emplst, ReportUtility reportUtil, DbConnect dbconn)
        {
            DataTable DataLeaveResult = new System.Data.DataTable();
            // The employee numbers come from a single comma-separated string in the first list
            // element. An empty list throws here, and an empty string yields one employee
            // parameter holding an empty value.
            string[] empNos = emplst[0].Value.Split(',');
            string empParams = string.Empty;
            // Builds one placeholder per employee. Three numbers give
            // "@EMP_NO0,@EMP_NO1,@EMP_NO2", which goes into the IN list, so the values are bound
            // as parameters rather than written into the SQL.
            for (int i = 0; i < empNos.Length; i++)
                empParams += (i > 0 ? "," : "") + "@EMP_NO" + i;

            // The first statement copies the period's ANNU rows into #EMP_LVTX, reading the year
            // from the first four characters of @period and the month from the last two. The outer
            // SELECT masks the cost when @WageQuery is Y. When it is Q, only employees matched by
            // the query.WQuery fragment are masked. Otherwise the cost is BAL_LEAVE × LEAVE_COST
            // as decimal(18,2) text. Example with formula F1: salary 5200 and 5 working days a
            // week give 5200×12/(5×52) = 240.00 per day, so a balance of 3.5 costs 840.00. F2
            // divides the salary by the pay group's TOTAL. An unmatched formula yields a rate of
            // 0.
            String SQLStmt = "SELECT * INTO #EMP_LVTX FROM Emp_LVTX WHERE LEAVE_CODE='ANNU' AND [YEAR]=LEFT(@period,4) AND [MONTH]=RIGHT(@period,2) " +
                " SELECT A.EMP_NO,A.YTDEntl_LEAVE,BF_LEAVE,ADJ_LEAVE,TAKEN_LEAVE,BAL_LEAVE, " +
                " CASE @WageQuery WHEN 'Y' THEN  '********' " +
                " WHEN 'Q' THEN (SELECT CASE WHEN A.EMP_NO IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + ") THEN '********' " +
                                  "                      ELSE CAST( convert (decimal(18,2),BAL_LEAVE * A.LEAVE_COST) as VARCHAR) END) " +
                                  "ELSE CAST( convert (decimal(18,2),BAL_LEAVE * A.LEAVE_COST) as VARCHAR) END LEAVE_COST " +
                " FROM (Select EMPLOYEE.EMP_NO,ISNULL(TXENTITLE ,0)YTDEntl_LEAVE," +
                " ISNULL(TXBF,0)BF_LEAVE," +
                " ISNULL(TXADJU,0)ADJ_LEAVE," +
                " ISNULL(TXTAKE ,0)TAKEN_LEAVE," +
                " ISNULL(TXBALANCE,0) BAL_LEAVE," +
                " ISNULL((CASE @Formula " +
                " WHEN 'GRPR' " +
                " THEN (SELECT ISNULL(" + Query.Decrypt("GRP_D_RATE", dbconn.IsEncrypt) + " ,0) FROM YTDEMPL WHERE YTDEMPL.EMP_CODE=EMPLOYEE.EMP_NO AND Cycle=@Cycle AND PERIOD=@period) " +
                " WHEN 'F1' " +
                " Then Convert(decimal(18,2), ISNULL(((SELECT " + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + " NEW_SALARY FROM EMPSERV WHERE PERIOD=@period AND EMPSERV.EMP_NO=EMPLOYEE.EMP_NO)*12)/(DAY_WORK_PERWEEK*52),0)) " +
                " WHEN 'F2' " +
                " Then Convert(decimal(18,2), (SELECT ISNULL(" + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + " , 0) FROM EMPSERV WHERE PERIOD=@period AND EMPSERV.EMP_NO=EMPLOYEE.EMP_NO)/(select TOTAL from PGRP_TRX where PGRP_TRX.PAY_GROUP=EMPLOYEE.PAY_GROUP and PERIOD=@period)) END  ),0)LEAVE_COST " +
                " FROM EMPLOYEE,#EMP_LVTX " +
                " WHERE EMPLOYEE.EMP_NO=#EMP_LVTX.EMPCODE" +
                " AND LEAVE_CODE='ANNU' and [YEAR]=LEFT(@period,4) and [MONTH]=RIGHT(@period,2)" +
                " AND EMPLOYEE.EMP_NO in (" + empParams + "))A";

            // Every @ in the assembled text is swapped for the provider's prefix. This includes
            // any @ inside the spliced query.WQuery fragment or the Query.Decrypt expressions, so
            // those must not use @ for anything else.
            SQLStmt = SQLStmt.Replace("@", dbconn.ParamSyntax);
            // A null WageQuery or Formula becomes an empty string. With an empty WageQuery the
            // cost is computed and never masked. With an empty Formula no CASE branch matches, so
            // ISNULL sets the rate to 0.
            param = new Dictionary<string,object>
                { { dbconn.ParamSyntax + "period", period.Value },
                {dbconn.ParamSyntax + "Cycle", cycle.Code},
                {dbconn.ParamSyntax + "WageQuery", query.WageQuery ?? string.Empty},
                {dbconn.ParamSyntax + "Formula", reportUtil.Formula ?? string.Empty}
                };
            // Each value is trimmed, stripped of surrounding apostrophes, and has doubled
            // apostrophes collapsed, so an input of 'A1','B''2' binds A1 and B'2. The parameter
            // names line up with the placeholders by index.
            for (int i = 0; i < empNos.Length; i++)
                param.Add(dbconn.ParamSyntax + "EMP_NO" + i, empNos[i].Trim().Trim('\'').Replace("''", "'"));

            try
            {
                // FillTable fills DataLeaveResult by reference within the current transaction. The
                // temporary table exists only for that database session.
                dbconn.FillTable(SQLStmt, dbconn.dbTrans, ref DataLeaveResult, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after success or failure, so param does not keep this call's employee
                // values afterwards.
                param = null;
            }

            // The table holds one row per matching employee with an ANNU record for the period.
            // Employees without one are simply absent.
            return DataLeaveResult;

        }

        /// <summary>
        /// Runs a single UPDATE on EMPLIEU for one employee and one leave date, inside
        /// dbconn.dbTrans, and raises any error reported by dbconn.
        /// </summary>
        public void UpdateEmpLieu(String EmpNo, DateTime LeaveDate, DbConnect dbconn)
        {
            string stmt = "UPDATE EMPLIEU SET LEAVE_DATE = @LEAVE_DATE WHERE EMP_NO = @EMP_NO AND LEAVE_DATE = @LEAVE_DATE";

            // The statement is rewritten for the provider's prefix before the parameter keys are
            // built with the same prefix, so the names match.
            stmt = stmt.Replace("@", dbconn.ParamSyntax);
            // Both LEAVE_DATE placeholders in the statement bind to this one entry, so one value
            // serves as both the assigned value and the filter value.
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "LEAVE_DATE", LeaveDate }, { dbconn.ParamSyntax + "EMP_NO", EmpNo } };

            try
            {
                // Runs within the caller's transaction. The affected-row count is not returned, so
                // a match on no rows is not reported as an error.
                dbconn.ExecuteNonQuery(stmt, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clears the shared field whether the update succeeded or threw.
                param = null;
            }
        }
    }
}
