/*
 * Builds and runs a dynamic report query over EMPLOYEE, written in SQL Server syntax, from report
 * definition tables, then derives grand-total and subtotal tables from the same query text.
 * SelectResult sets the order: Select fills the column list and the shared param dictionary,
 * HideWage masks salary columns, then From, Join, Where, GroupBy and OrderBy build the other
 * clauses. Back-pay columns cause the whole query to be wrapped in an outer query. The builders
 * share instance state: is* flags set in Select and Join steer Join, Where and the back-pay wrap,
 * and problems are collected in dtErrorLog instead of running the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds per-run build state. JoinQuery, WhereQuery and OrderByQuery are appended to and the
    /// is* flags are only ever set to true, so a second SelectResult call on the same instance
    /// starts from the first call's text and flags.
    /// </summary>
    public class ReportWriterDAL
    {
        /// <summary>
        /// Query parameters collected by Select: the cycle list, PERIOD_FROM and one period list
        /// per report row. Select recreates it on each call, and it is passed to every OpenTable
        /// call in SelectResult.
        /// </summary>
        Dictionary<string, object> param;

        /// <summary>
        /// Each is* table flag asks Join to add that table's LEFT JOIN. Join sets them from
        /// dtTableName, and Select also sets isEMPSERV when a group-by level comes from EMPSERV, so
        /// Select has to run before Join.
        /// </summary>
        private bool isEMPSERV = false;
        private bool isP_HTRX = false;
        private bool isEMP_PROS = false;
        private bool isEMPMISC = false;
        private bool isFAMILY = false;
        private bool isEMP_ALW = false;
        private bool isEMPLOYMT = false;
        /// <summary>
        /// Set by GetBackPayByGroup when any report column has back-pay pay codes; SelectResult
        /// then wraps the main query with PrepareMainQueryForBackPay.
        /// </summary>
        private bool isBackPay = false;
        /// <summary>
        /// True once any report column is named TOTAL_BONUS, compared in upper case; Where reads it
        /// to decide whether to limit joined P_HTRX rows to that pay code.
        /// </summary>
        private bool isTOTAL_BONUS = false;

        /// <summary>
        /// Clause texts kept between steps; SelectResult joins them in declaration order and reuses
        /// them for the grand-total and subtotal batches.
        /// </summary>
        private string SelectQuery;
        private string FromQuery;
        private string JoinQuery;
        private string WhereQuery;
        private string GroupByQuery;
        /// <summary>
        /// Starts as empty text because OrderBy appends to it rather than assigning it.
        /// </summary>
        private string OrderByQuery = string.Empty;
        /// <summary>
        /// Text returned by MultiCurrencyDAL.BindList for the cycle list, placed inside IN (...)
        /// wherever a cycle filter is written.
        /// </summary>
        private string CycleParams;
        /// <summary>
        /// Name of the PERIOD_FROM parameter, built from the connection's parameter prefix and used
        /// by the EMPSERV and P_HTRX joins and by the back-pay subqueries.
        /// </summary>
        private string PeriodFromParam;

        /// <summary>
        /// Build messages, one string column per row; any row present after Select stops
        /// SelectResult from running the query.
        /// </summary>
        public DataTable dtErrorLog;
        /// <summary>
        /// One row of totals for the numeric columns, filled by SelectResult from the #TEMP copy of
        /// the main result.
        /// </summary>
        public DataTable dtGTotal = new DataTable("GTotal");
        /// <summary>
        /// Totals per GB group, filled by SelectResult's last query.
        /// </summary>
        public DataTable dtEMPTRAXSUM = new DataTable("EMPTRAXSUM");

        public ReportWriterDAL()
        {
            // The log has only the ErrorDescription column, which InsertErrorLog writes.
            dtErrorLog = new DataTable(); 
            dtErrorLog.Columns.Add("ErrorDescription", typeof(string));
        }

        public void InsertErrorLog(string ErrorDescription)
        {
            // Appends one message. Nothing in this class clears the log, so messages from an
            // earlier run on the same instance stay in it.
            DataRow newErrorLog = dtErrorLog.NewRow();
            newErrorLog["ErrorDescription"] = ErrorDescription;
            dtErrorLog.Rows.Add(newErrorLog);
        }

        #region "GetPeriod"
        /// <summary>
        /// Returns a comma-separated period list with "','" between items, so that enclosing it in
        /// single quotes gives a quoted SQL list. The report-level FromFinancialPeriod and
        /// ToFinancialPeriod pair takes precedence over the row's own PeriodFrom and PeriodTo;
        /// inside a pair an empty side is dropped, and when all four are empty
        /// itemReportWriter.PeriodFrom is returned unchanged. Example: From "202301,202302" and To
        /// "202303" give "202301','202302','202303".
        /// </summary>
        public string GetPeriod(string FromPeriod, string ToPeriod, ReportWriter itemReportWriter)
        {
            if (!string.IsNullOrEmpty(itemReportWriter.FromFinancialPeriod) && !string.IsNullOrEmpty(itemReportWriter.ToFinancialPeriod))
            {
                return itemReportWriter.FromFinancialPeriod.Replace(",", "','") + "','" + itemReportWriter.ToFinancialPeriod.Replace(",", "','");
            }
            else if (!string.IsNullOrEmpty(itemReportWriter.FromFinancialPeriod) && string.IsNullOrEmpty(itemReportWriter.ToFinancialPeriod))
            {
                return itemReportWriter.FromFinancialPeriod.Replace(",", "','");
            }
            else if (string.IsNullOrEmpty(itemReportWriter.FromFinancialPeriod) && !string.IsNullOrEmpty(itemReportWriter.ToFinancialPeriod))
            {
                return itemReportWriter.ToFinancialPeriod.Replace(",", "','");
            }
            else if (!string.IsNullOrEmpty(FromPeriod) && !string.IsNullOrEmpty(ToPeriod))
            {
                return FromPeriod.Replace(",", "','") + "','" + ToPeriod.Replace(",", "','");
            }
            else if (!string.IsNullOrEmpty(FromPeriod) && string.IsNullOrEmpty(ToPeriod))
            {
                return FromPeriod.Replace(",", "','");
            }
            else if (string.IsNullOrEmpty(FromPeriod) && !string.IsNullOrEmpty(ToPeriod))
            {
                return ToPeriod.Replace(",", "','");
            }
            else
            {
                return itemReportWriter.PeriodFrom;
            }
        }
        #endregion

        #region "DynamicColumnName"
        /// <summary>
        /// Gives the alias for report row i. Brackets are stripped, and when the same ColumnName
        /// appears on more than one report row the row index is appended so the aliases stay
        /// distinct. Example: AMT_EE on rows 3 and 5 gives AMT_EE3 and AMT_EE5, while a name used
        /// on only one row keeps its plain form.
        /// </summary>
        private string DynamicColumnName(DataTable dtReportDTL, string ColumnName, int i)
        {
            DataRow[] dr = dtReportDTL.Select("ColumnName = '" + ColumnName + "'");
            if (dr.Length > 1)
            {
                return ColumnName.Replace("[", "").Replace("]", "") + i;
            }
            else
            {
                return ColumnName.Replace("[", "").Replace("]", "");
            }
        }
        #endregion

        #region "GetCodeTypeForReportCode_M"
        /// <summary>
        /// Maps a report row's table to the CodeType under which its columns are listed in
        /// REPORTCODE_M. Any other table throws, and Select and GroupBy call this for every row
        /// they process, so one such row ends the build of the whole report.
        /// </summary>
        private string GetCodeTypeForReportCode_M(string TableName)
        {
            switch (TableName)
            {
                case "EMPLOYEE":
                    return "EMP";
                case "EMPSERV":
                    return "EMSV";
                case "EMP_PROS":
                    return "PROS";
                case "P_HTRX":
                    return "TRX";
                case "EMPMISC":
                    return "MISC";
                case "FAMILY":
                    return "FAMY";
                case "EMPLOYMT":
                    return "EPMT";
                case "EMP_ALW":
                    return "ALW";
                default:
                    throw new System.Exception("The Table : \"" + TableName + "\" does not exist in REPORTCODE_M.");
            }
        }
        #endregion
        #region "GetPreviousBeginDate"
        /// <summary>
        /// Reads the first six characters of Period as yyyyMM and returns the first day of the
        /// previous month as yyyy-MM-dd. January rolls back a year: "202401" gives "2023-12-01",
        /// and "202405" gives "2024-04-01". Fewer than six characters, or non-digits in them, make
        /// int.Parse or Substring throw.
        /// </summary>
        private string GetPreviousBeginDate(string Period)
        {
            int year = int.Parse(Period.Substring(0, 4));
            int month = int.Parse(Period.Substring(4, 2));
            month--;
            if (month == 0)
            {
                month = 12;
                year--;
            }
            string monthString = string.Empty;
            // Months outside 1 to 12, which come from an input month of 00 or above 13, match no
            // case and leave only the year in the result.
            switch (month)
            {
                case 1: monthString = "-01-01"; break;
                case 2: monthString = "-02-01"; break;
                case 3: monthString = "-03-01"; break;
                case 4: monthString = "-04-01"; break;
                case 5: monthString = "-05-01"; break;
                case 6: monthString = "-06-01"; break;
                case 7: monthString = "-07-01"; break;
                case 8: monthString = "-08-01"; break;
                case 9: monthString = "-09-01"; break;
                case 10: monthString = "-10-01"; break;
                case 11: monthString = "-11-01"; break;
                case 12: monthString = "-12-01"; break;
            }
            return year.ToString() + monthString;
        }
        #endregion

        /// <summary>
        /// Connector for the next WHERE condition: the WHERE keyword when nothing has been written
        /// yet, otherwise AND. It reads the WhereQuery field, so it reflects whatever Where has
        /// built at the moment it is read.
        /// </summary>
        private string CheckCondition
        {
            get
            {
                if (string.IsNullOrEmpty(WhereQuery))
                {
                    return @"WHERE
    ";
                }
                else
                {
                    return @"    AND ";
                }
            }
        }

        /// <summary>
        /// Trimmed, case-sensitive comparison of ColumnName with every report row's ColumnName.
        /// PrepareMainQueryForBackPay uses it to ignore back-pay groups that are not columns of
        /// this report.
        /// </summary>
        private bool CheckThisColumnExistInReportDTL(DataTable dtReportDTL, string ColumnName)
        {
            foreach (DataRow dr in dtReportDTL.Rows)
            {
                if (ColumnName == dr["ColumnName"].ToString().Trim())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the first report row whose trimmed ColumnName equals the GROUP of
        /// exclusion row x, or Rows.Count when none matches. The caller checks presence first and
        /// passes the index to DynamicColumnName so it gets the same alias Select gave that group
        /// column.
        /// </summary>
        private int FindRowIndexOfBackPay(DataTable dtReportDTL, DataRow[] dr, int x)
        {
            int i = 0;
            for (i = 0; i < dtReportDTL.Rows.Count; i++)
            {
                if (dtReportDTL.Rows[i]["ColumnName"].ToString().Trim() == dr[x]["GROUP"].ToString())
                {
                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Builds the text placed between brackets in the outer back-pay SELECT. For a name used on
        /// several report rows it yields NAMEi] [NAME, so the caller's brackets produce [NAMEi]
        /// [NAME]: the inner, index-suffixed column aliased back to its plain name. Example: AMT_EE
        /// on rows 3 and 5 with i = 3 gives [AMT_EE3] [AMT_EE]. Unlike DynamicColumnName it leaves
        /// any brackets in the name.
        /// </summary>
        private string DynamicColumnNameForBackPay(DataTable dtReportDTL, string ColumnName, int i)
        {
            DataRow[] dr = dtReportDTL.Select("ColumnName = '" + ColumnName + "'");
            if (dr.Length > 1)
            {
                return ColumnName + i + "] [" + ColumnName;
            }
            else
            {
                return ColumnName;
            }
        }

        /// <summary>
        /// Wraps the finished main query as derived table A and selects its columns again in report
        /// order, so that back-pay amounts can be subtracted from the columns they are excluded
        /// from. A column named as EXCLUDEFROM becomes its value minus the sum of those of its
        /// back-pay group columns that are also on the report; every other column passes through.
        /// The GB columns are then selected again under the names Select gave them.
        /// </summary>
        private string PrepareMainQueryForBackPay(DataTable dtReportDTL, string MainQuery, DataTable dtDistinctGroupExcludeFrom, ReportWriter itemReportWriter)
        {
            // This local hides the SelectQuery field; the field keeps the unwrapped SELECT list,
            // which the total queries reuse.
            string SelectQuery = "SELECT ";
            for (int DR = 0; DR < dtReportDTL.Rows.Count; DR++)
            {
                string ColumnName = dtReportDTL.Rows[DR]["ColumnName"].ToString().Trim();
                // Rows of dtDistinctGroupExcludeFrom whose back-pay group amount is taken out of
                // this column.
                DataRow[] dr = dtDistinctGroupExcludeFrom.Select("EXCLUDEFROM = '" + ColumnName + "'");
                if (dr.Length > 0)
                {
                    string returnValue = string.Empty;
                    for (int x = 0; x < dr.Length; x++)
                    {
                        // Groups that are not columns of this report are skipped, since derived
                        // table A has no column for them.
                        if (!CheckThisColumnExistInReportDTL(dtReportDTL, dr[x]["GROUP"].ToString()))
                        { }
                        else
                        {
                            int DrToBeRemoveIndex = FindRowIndexOfBackPay(dtReportDTL, dr, x);
                            // Each group on the report adds "[alias] + ", where the alias must be
                            // the one Select produced for that group's own row.
                            returnValue = returnValue + "[" + DynamicColumnName(dtReportDTL, dr[x]["GROUP"].ToString(), DrToBeRemoveIndex) + "] + ";
                        }
                    }
                    if (returnValue != string.Empty)
                    {
                        // Drops the trailing " + " (three characters) left by the loop.
                        returnValue = returnValue.Substring(0, returnValue.Length - 3);
                    }
                    if (returnValue == string.Empty)
                    {
                        // No listed group is on the report, so the column is passed through under
                        // its inner alias.
                        SelectQuery = SelectQuery + "[" + DynamicColumnName(dtReportDTL, ColumnName, DR) + "]";
                    }
                    else
                    {
                        // Example: column GROSS with groups BP1 and BP2 on the report gives
                        // ([GROSS] - ([BP1] + [BP2])) [GROSS], aliased back to the plain name.
                        SelectQuery = SelectQuery + "([" + DynamicColumnName(dtReportDTL, ColumnName, DR) + "] - (" + returnValue + ")) [" + ColumnName + "]";
                    }
                }
                else
                {
                    SelectQuery = SelectQuery + "[" + DynamicColumnNameForBackPay(dtReportDTL, ColumnName, DR) + "]";
                }

                // A comma goes after every column except the last.
                if (!(DR == dtReportDTL.Rows.Count - 1))
                {
                    SelectQuery += ", ";
                }
            }

            // These branches have to match the GB columns Select emitted; when only Groupby2 is
            // set, Select named it GB1, so GB1 is selected here too.
            if (itemReportWriter.Groupby1 != string.Empty && itemReportWriter.Groupby2 != string.Empty && itemReportWriter.Groupby3 != string.Empty && itemReportWriter.Groupby4 != string.Empty)
            {
                SelectQuery += ", GB1, GB2, GB3, GB4";
            }
            else if (itemReportWriter.Groupby1 != string.Empty && itemReportWriter.Groupby2 != string.Empty && itemReportWriter.Groupby3 != string.Empty)
            {
                SelectQuery += ", GB1, GB2, GB3";
            }
            else if (itemReportWriter.Groupby1 != string.Empty && itemReportWriter.Groupby2 != string.Empty)
            {
                SelectQuery += ", GB1, GB2";
            }
            else if (itemReportWriter.Groupby1 == string.Empty && itemReportWriter.Groupby2 != string.Empty)
            {
                SelectQuery += ", GB1";
            }
            else if (itemReportWriter.Groupby1 != string.Empty && itemReportWriter.Groupby2 == string.Empty)
            {
                SelectQuery += ", GB1";
            }
            SelectQuery += @" FROM
";

            // The inner query keeps its own aliases, which the outer column list refers to through
            // A.
            SelectQuery = SelectQuery + "(" + MainQuery + @"
)A";

            return SelectQuery;
        }

        /// <summary>
        /// Returns a select-list expression that adds up, for each back-pay pay code of GROUP, the
        /// employee's AMT_EE in P_HTRX for the PERIOD_FROM period and the chosen cycles, a missing
        /// sum counting as 0. It returns empty text when GROUP has no back-pay codes, and otherwise
        /// sets isBackPay so that SelectResult later wraps the query. CycleParams and
        /// PeriodFromParam must already be set; Select sets them before its column loop.
        /// </summary>
        private string GetBackPayByGroup(DataTable dtReportDTL, int x, ReportWriter itemReportWriter, string GROUP, DbConnect dbconn)
        {
            BackPayDAL BackPayDAL = new BackPayDAL();
            DataTable dtBackPay = BackPayDAL.GetAllByGroup(GROUP, dbconn);
            if (dtBackPay.Rows.Count == 0) return string.Empty;
            isBackPay = true;
            string Query = "    (";
            for (int i = 0; i < dtBackPay.Rows.Count; i++)
            {
                // Each term is correlated to the outer row through EMPLOYEE.EMP_NO. The pay code
                // is written into the SQL text, while period and cycles go through parameters.
                Query = Query + "ISNULL((SELECT SUM(AMT_EE) FROM P_HTRX WHERE PERIOD = " + PeriodFromParam + " AND CYCLE IN (" + CycleParams + ") AND EMPCODE = EMPLOYEE.EMP_NO AND PAYCODE = \'" + dtBackPay.Rows[i]["PAYCODE"].ToString() + "\'),0)";
                if (!(i == dtBackPay.Rows.Count - 1))
                {
                    Query += @"
    +";
                }
            }
            // Example: codes P1 and P2 give (term for P1 + term for P2) followed by the group's
            // alias, named the same way Select names the group's own column.
            Query = Query + @"
    ) [" + DynamicColumnName(dtReportDTL, GROUP, x) + "]";
            return Query;
        }

        /// <summary>
        /// Removes result rows in which every one of the report's ALLOW, DEDUCT, NETPAY and
        /// GR_SALARY columns is 0; columns with other names play no part. Example: with ALLOW on
        /// row 2 and NETPAY on row 5 the filter is "ALLOW = 0 AND NETPAY = 0", so a row with ALLOW
        /// 0 and NETPAY 150 stays. When the report has none of these columns the condition stays
        /// empty and no row is removed.
        /// </summary>
        private void IncludeZero(ref DataTable dtResult, DataTable dtReportDTL)
        {
            string Condition = string.Empty;
            DataRow[] dr = null;
            for (int i = 0; i < dtReportDTL.Rows.Count; i++)
            {
                DataRow row = dtReportDTL.Rows[i];
                // Names are compared in upper case, but the filter uses the alias the column got
                // in the SELECT list, index suffix included for repeated names.
                if (row["ColumnName"].ToString().Trim().ToUpper() == "ALLOW")
                    Condition = Condition + DynamicColumnName(dtReportDTL, "ALLOW", i) + " = 0 AND ";
                else if (row["ColumnName"].ToString().Trim().ToUpper() == "DEDUCT")
                    Condition = Condition + DynamicColumnName(dtReportDTL, "DEDUCT", i) + " = 0 AND ";
                else if (row["ColumnName"].ToString().Trim().ToUpper() == "NETPAY")
                    Condition = Condition + DynamicColumnName(dtReportDTL, "NETPAY", i) + " = 0 AND ";
                else if (row["ColumnName"].ToString().Trim().ToUpper() == "GR_SALARY")
                    Condition = Condition + DynamicColumnName(dtReportDTL, "GR_SALARY", i) + " = 0 AND ";
            }
            if (!string.IsNullOrEmpty(Condition))
            {
                // Cuts the final " AND " (five characters).
                Condition =  Condition.Substring(0, Condition.Length - 5);
                // DataTable.Select returns a separate array, so removing its rows from dtResult
                // does not disturb the loop below.
                dr = dtResult.Select(Condition);
                for (int i = 0; i < dr.Length; i++)
                {
                    DataRow row = dr[i];
                    dtResult.Rows.Remove(row);
                }
            }
        }

        #region "Select"
        /// <summary>
        /// Builds the SELECT list with one expression per dtReportDTL row, in row order, followed
        /// by GB columns for the chosen group-by levels. It resets param and binds the cycle list,
        /// PERIOD_FROM and one period list per row, so it must run before any other builder that
        /// uses CycleParams or PeriodFromParam. Missing definitions go to dtErrorLog instead of
        /// being thrown, while an unknown table or a missing code category still throws.
        /// </summary>
        public string Select(ReportWriter itemReportWriter, DataTable dtReportDTL, DataTable dtReportCode_M, DataTable dtDistinctGroupExcludeFrom, DbConnect dbconn)
        {
            string SelectQuery = @"SELECT
";
            // A fresh dictionary per call; every parameter that the later clauses reference must
            // be added to this one.
            param = new Dictionary<string, object>();
            CycleParams = MultiCurrencyDAL.BindList(param, itemReportWriter.Cycle + "", "CYCLE", dbconn);
            PeriodFromParam = dbconn.ParamSyntax + "PERIOD_FROM";
            param.Add(PeriodFromParam, itemReportWriter.PeriodFrom + "");
            for (int DR = 0; DR < dtReportDTL.Rows.Count; DR++)
            {
                string ColumnName = dtReportDTL.Rows[DR]["ColumnName"].ToString().Trim();
                // Once any row is TOTAL_BONUS the flag stays true for the rest of the loop and for
                // Where.
                isTOTAL_BONUS = isTOTAL_BONUS || ColumnName.ToUpper() == "TOTAL_BONUS";
                string TableName = dtReportDTL.Rows[DR]["TableName"].ToString().Trim();
                string FieldType = dtReportDTL.Rows[DR]["FieldType"].ToString().Trim();
                string CodeFlag = dtReportDTL.Rows[DR]["CodeFlag"].ToString().Trim();

                string Period = GetPeriod(dtReportDTL.Rows[DR]["PeriodFrom"].ToString().Trim(), dtReportDTL.Rows[DR]["PeriodTo"].ToString().Trim(), itemReportWriter);
                // Each row gets its own parameter prefix, PERIOD0_, PERIOD1_ and so on, so rows
                // with different periods do not share parameter names.
                string periodParams = MultiCurrencyDAL.BindList(param, Period + "", "PERIOD" + DR + "_", dbconn);

                // A report with PAYCODE must also carry an AMT_EE or AMT_ER column; otherwise an
                // error is logged, and that later stops SelectResult from running the query.
                if (ColumnName == "PAYCODE")
                {
                    DataRow[] drAmt_EE_ER = dtReportDTL.Select("ColumnName='AMT_EE' OR ColumnName='AMT_ER'");
                    if (drAmt_EE_ER.Length == 0) InsertErrorLog("ColumnName : \"" + ColumnName + "\" and CodeType : \"" + 1 + "\" does not exist in REPORTCODE_M.\r\nReport ID is : \"" + itemReportWriter.ReportId + "\"");
                }
                // Back-pay group columns contribute their summed expression here; a column without
                // back-pay codes gets empty text.
                SelectQuery += GetBackPayByGroup(dtReportDTL, DR, itemReportWriter, ColumnName, dbconn);
                // Date columns skip the REPORTCODE_M lookup. The CASE has no ELSE, so 1900-01-01
                // is shown as NULL. This branch writes its own separator because continue skips
                // the shared comma step at the end of the loop.
                if (FieldType == "DATETIME")
                {
                    SelectQuery = SelectQuery + "    '" + DynamicColumnName(dtReportDTL, ColumnName, DR) + "' = CASE WHEN [" + TableName + "].[" + ColumnName + "] <> \'1900-01-01\' THEN [" + TableName + "].[" + ColumnName + "] END";
                    if (!(DR == dtReportDTL.Rows.Count - 1))
                    {
                        SelectQuery += @",
";
                    }
                    continue;
                }
                // Throws for a table that has no CodeType, ending the build.
                string CodeType = GetCodeTypeForReportCode_M(TableName);
                // The REPORTCODE_M rows for this column and CodeType decide the expression, and
                // each matching row appends one.
                DataRow[] dr = dtReportCode_M.Select("Code = '" + ColumnName + "' AND CodeType = '" + CodeType + "'");
                if (dr.Length != 0)
                {
                    foreach (DataRow r in dr)
                    {
                        if (CodeType == "TRX")
                        {
                            // TRX with IS_SUM 1 and a FIELDTYPE becomes a correlated subquery that
                            // sums that field for this row's periods, the cycles, this employee
                            // and the code row's PAYCODE, aliased by the code row. Without a
                            // FIELDTYPE the joined column is summed instead, which is why GroupBy
                            // leaves summed TRX columns out.
                            if (r["IS_SUM"].ToString() == "1")
                            {
                                if (!string.IsNullOrEmpty(r["FIELDTYPE"].ToString()))
                                    SelectQuery = SelectQuery + "    ISNULL((SELECT SUM(" + r["FIELDTYPE"].ToString() + ") FROM " + TableName + " WHERE PERIOD IN (" + periodParams + ") AND CYCLE IN (" + CycleParams + ") AND EMPCODE = EMPLOYEE.EMP_NO AND PAYCODE = \'" + r["PAYCODE"].ToString() + "\'),0) [" + DynamicColumnName(dtReportDTL, r["Code"].ToString(), DR) + "]";
                                else
                                    SelectQuery = SelectQuery + "    SUM(ISNULL(([" + TableName + "].[" + ColumnName + "]),0)) [" + DynamicColumnName(dtReportDTL, ColumnName, DR) + "]";
                            }
                            else
                            {
                                // Non-summed TRX with a FIELDTYPE takes the largest matching value
                                // through a MAX subquery. Without one, the joined column is read
                                // directly: numeric types default to 0 and anything else is
                                // right-trimmed.
                                if (!string.IsNullOrEmpty(r["FIELDTYPE"].ToString()))
                                    SelectQuery = SelectQuery + "    ISNULL((SELECT MAX(" + r["FIELDTYPE"].ToString() + ") " + r["FIELDTYPE"].ToString() + " FROM " + TableName + " WHERE PERIOD IN (" + periodParams + ") AND CYCLE IN (" + CycleParams + ") AND EMPCODE = EMPLOYEE.EMP_NO AND PAYCODE = \'" + r["PAYCODE"].ToString() + "\'),0) [" + DynamicColumnName(dtReportDTL, r["Code"].ToString(), DR) + "]";
                                else if (FieldType == "FLOAT" || FieldType == "DOUBLE" || FieldType == "DECIMAL")
                                    SelectQuery = SelectQuery + "    ISNULL([" + TableName + "].[" + ColumnName + "],0) [" + DynamicColumnName(dtReportDTL, ColumnName, DR) + "]";
                                else
                                    SelectQuery = SelectQuery + "    RTRIM([" + TableName + "].[" + ColumnName + "]) [" + DynamicColumnName(dtReportDTL, ColumnName, DR) + "]";
                            }
                        }
                        else
                        {
                            // CodeFlag 0 shows the stored value, while 1 and 2 translate it
                            // through the CODE table. Any other CodeFlag appends no expression for
                            // this column.
                            if (CodeFlag == "0")
                            {
                                // Any name containing AGE, NETT_WAGE included, is rounded to two
                                // decimal places and returned as text.
                                if (ColumnName.Contains("AGE"))
                                {
                                    SelectQuery = SelectQuery + "    CONVERT(VARCHAR(30),ROUND(RTRIM([" + TableName + "].[" + ColumnName + "]),2)) [" + DynamicColumnName(dtReportDTL, ColumnName, DR) + "]";
                                }
                                else
                                {
                                    // IS_SUM 1 sums the joined column over the rows that the joins
                                    // and GROUP BY bring together for each employee.
                                    if (r["IS_SUM"].ToString() == "1")
                                    {
                                        SelectQuery = SelectQuery + "    SUM(ISNULL(([" + TableName + "].[" + ColumnName + "]),0)) [" + DynamicColumnName(dtReportDTL, ColumnName, DR) + "]";
                                    }
                                    else if (FieldType == "FLOAT" || FieldType == "DOUBLE" || FieldType == "DECIMAL")
                                    {
                                        SelectQuery = SelectQuery + "    ISNULL([" + TableName + "].[" + ColumnName + "],0) [" + DynamicColumnName(dtReportDTL, ColumnName, DR) + "]";
                                    }
                                    else
                                    {
                                        SelectQuery = SelectQuery + "    RTRIM([" + TableName + "].[" + ColumnName + "]) [" + DynamicColumnName(dtReportDTL, ColumnName, DR) + "]";
                                    }
                                }
                            }
                            else if (CodeFlag == "1")
                            {
                                // CodeFlag 1 replaces the code with its description from CODE,
                                // using the first category the lookup returns; with no category
                                // the raw value is shown. The aliases in this branch are written
                                // without brackets, unlike the other branches.
                                CodeDAL CodeDAL = new CodeDAL();
                                DataTable dtCategory = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(ColumnName, dbconn);
                                if (dtCategory.Rows.Count > 0)
                                {
                                    SelectQuery = SelectQuery + "    ISNULL((SELECT RTRIM([DESC]) FROM CODE WHERE Code = " + TableName + "." + ColumnName + " AND CATEGORY = '" + dtCategory.Rows[0]["CATEGORY"].ToString() + "'), '') " + DynamicColumnName(dtReportDTL, ColumnName, DR);
                                }
                                else
                                {
                                    if (FieldType == "FLOAT" || FieldType == "DOUBLE" || FieldType == "DECIMAL")
                                    {
                                        SelectQuery = SelectQuery + "    ISNULL([" + TableName + "].[" + ColumnName + "],0) " + DynamicColumnName(dtReportDTL, ColumnName, DR);
                                    }
                                    else
                                    {
                                        SelectQuery = SelectQuery + "    RTRIM([" + TableName + "].[" + ColumnName + "]) " + DynamicColumnName(dtReportDTL, ColumnName, DR);
                                    }
                                }
                            }
                            else if (CodeFlag == "2")
                            {
                                // CodeFlag 2 does the same lookup but shows "code - description".
                                CodeDAL CodeDAL = new CodeDAL();
                                DataTable dtCategory = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(ColumnName, dbconn);
                                if (dtCategory.Rows.Count > 0)
                                {
                                    SelectQuery = SelectQuery + "    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + TableName + "." + ColumnName + " AND CATEGORY = '" + dtCategory.Rows[0]["CATEGORY"].ToString() + "'), '') " + DynamicColumnName(dtReportDTL, ColumnName, DR);
                                }
                                else
                                {
                                    if (FieldType == "FLOAT" || FieldType == "DOUBLE" || FieldType == "DECIMAL")
                                    {
                                        SelectQuery = SelectQuery + "    ISNULL([" + TableName + "].[" + ColumnName + "],0) " + DynamicColumnName(dtReportDTL, ColumnName, DR);
                                    }
                                    else
                                    {
                                        SelectQuery = SelectQuery + "    RTRIM([" + TableName + "].[" + ColumnName + "]) " + DynamicColumnName(dtReportDTL, ColumnName, DR);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A missing REPORTCODE_M entry is accepted only for columns listed as a GROUP
                    // in dtDistinctGroupExcludeFrom, which are the back-pay group columns; any
                    // other column is logged as an error.
                    DataRow[] drExclude = dtDistinctGroupExcludeFrom.Select("[GROUP] = '" + ColumnName + "'");
                    if (drExclude.Length == 0) InsertErrorLog("ColumnName : \"" + ColumnName + "\" and CodeType : \"" + CodeType + "\" does not exist in REPORTCODE_M.\r\nReport ID is : \"" + itemReportWriter.ReportId + "\"");
                }

                // A comma and line break go after every column except the last.
                if (!(DR == dtReportDTL.Rows.Count - 1))
                {
                    SelectQuery += @",
";
                }
            }
            // Group-by levels are taken in order: the third and fourth count only when every
            // earlier level is set, and Groupby2 on its own is named GB1. Each value must have the
            // form TABLE.COLUMN, because the part after the dot is used to look up the code
            // category and Rows[0] of that lookup has to exist. The whole value is also written
            // into the SQL as the code to match.
            if (itemReportWriter.Groupby1 != string.Empty && itemReportWriter.Groupby2 != string.Empty && itemReportWriter.Groupby3 != string.Empty && itemReportWriter.Groupby4 != string.Empty)
            {
                string[] r1 = itemReportWriter.Groupby1.Split('.');
                string[] r2 = itemReportWriter.Groupby2.Split('.');
                string[] r3 = itemReportWriter.Groupby3.Split('.');
                string[] r4 = itemReportWriter.Groupby4.Split('.');
                CodeDAL CodeDAL = new CodeDAL();
                DataTable dtCategory1 = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(r1[1].ToString(), dbconn);
                DataTable dtCategory2 = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(r2[1].ToString(), dbconn);
                DataTable dtCategory3 = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(r3[1].ToString(), dbconn);
                DataTable dtCategory4 = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(r4[1].ToString(), dbconn);
                SelectQuery = SelectQuery + @",
    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + itemReportWriter.Groupby1 + " AND CATEGORY = '" + dtCategory1.Rows[0]["CATEGORY"].ToString() + "'), '') GB1";
                SelectQuery = SelectQuery + @",
    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + itemReportWriter.Groupby2 + " AND CATEGORY = '" + dtCategory2.Rows[0]["CATEGORY"].ToString() + "'), '') GB2";
                SelectQuery = SelectQuery + @",
    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + itemReportWriter.Groupby3 + " AND CATEGORY = '" + dtCategory3.Rows[0]["CATEGORY"].ToString() + "'), '') GB3";
                SelectQuery = SelectQuery + @",
    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + itemReportWriter.Groupby4 + " AND CATEGORY = '" + dtCategory4.Rows[0]["CATEGORY"].ToString() + "'), '') GB4";
                // Grouping on an EMPSERV column needs the EMPSERV join, so the flag is set here
                // for Join to see.
                if (itemReportWriter.Groupby1.Contains("EMPSERV") || itemReportWriter.Groupby2.Contains("EMPSERV") || itemReportWriter.Groupby3.Contains("EMPSERV") || itemReportWriter.Groupby4.Contains("EMPSERV")) isEMPSERV = true;
            }
            else if (itemReportWriter.Groupby1 != string.Empty && itemReportWriter.Groupby2 != string.Empty && itemReportWriter.Groupby3 != string.Empty)
            {
                string[] r1 = itemReportWriter.Groupby1.Split('.');
                string[] r2 = itemReportWriter.Groupby2.Split('.');
                string[] r3 = itemReportWriter.Groupby3.Split('.');
                CodeDAL CodeDAL = new CodeDAL();
                DataTable dtCategory1 = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2( r1[1].ToString(), dbconn);
                DataTable dtCategory2 = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(r2[1].ToString(), dbconn);
                DataTable dtCategory3 = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(r3[1].ToString(), dbconn);
                SelectQuery = SelectQuery + @",
    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + itemReportWriter.Groupby1 + " AND CATEGORY = '" + dtCategory1.Rows[0]["CATEGORY"].ToString() + "'), '') GB1";
                SelectQuery = SelectQuery + @",
    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + itemReportWriter.Groupby2 + " AND CATEGORY = '" + dtCategory2.Rows[0]["CATEGORY"].ToString() + "'), '') GB2";
                SelectQuery = SelectQuery + @",
    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + itemReportWriter.Groupby3 + " AND CATEGORY = '" + dtCategory3.Rows[0]["CATEGORY"].ToString() + "'), '') GB3";
                if (itemReportWriter.Groupby1.Contains("EMPSERV") || itemReportWriter.Groupby2.Contains("EMPSERV") || itemReportWriter.Groupby3.Contains("EMPSERV")) isEMPSERV = true;
            }
            else if (itemReportWriter.Groupby1 != string.Empty && itemReportWriter.Groupby2 != string.Empty)
            {
                string[] r1 = itemReportWriter.Groupby1.Split('.');
                string[] r2 = itemReportWriter.Groupby2.Split('.');
                CodeDAL CodeDAL = new CodeDAL();
                DataTable dtCategory1 = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(r1[1].ToString(), dbconn);
                DataTable dtCategory2 = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(r2[1].ToString(), dbconn);
                // Here the comma follows GB1 instead of starting the GB2 line; the SQL comes out
                // the same.
                SelectQuery = SelectQuery + @",
    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + itemReportWriter.Groupby1 + " AND CATEGORY = '" + dtCategory1.Rows[0]["CATEGORY"].ToString() + "'), '') GB1,";
                SelectQuery = SelectQuery + @"
    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + itemReportWriter.Groupby2 + " AND CATEGORY = '" + dtCategory2.Rows[0]["CATEGORY"].ToString() + "'), '') GB2";
                if (itemReportWriter.Groupby1.Contains("EMPSERV") || itemReportWriter.Groupby2.Contains("EMPSERV")) isEMPSERV = true;
            }
            else if (itemReportWriter.Groupby1 == string.Empty && itemReportWriter.Groupby2 != string.Empty)
            {
                string[] r2 = itemReportWriter.Groupby2.Split('.');
                CodeDAL CodeDAL = new CodeDAL();
                DataTable dtCategory2 = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(r2[1].ToString(), dbconn);
                SelectQuery = SelectQuery + @",
    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + itemReportWriter.Groupby2 + " AND CATEGORY = '" + dtCategory2.Rows[0]["CATEGORY"].ToString() + "'), '') GB1";
                if (itemReportWriter.Groupby2.Contains("EMPSERV")) isEMPSERV = true;
            }
            else if (itemReportWriter.Groupby1 != string.Empty && itemReportWriter.Groupby2 == string.Empty)
            {
                string[] r1 = itemReportWriter.Groupby1.Split('.');
                CodeDAL CodeDAL = new CodeDAL();
                DataTable dtCategory1 = CodeDAL.LoadCategorybyCodeandCodeComplete1orCodeComplete2(r1[1].ToString(), dbconn);
                SelectQuery = SelectQuery + @",
    ISNULL((SELECT RTRIM(Code) + ' - ' + RTRIM([DESC]) FROM CODE WHERE Code = " + itemReportWriter.Groupby1 + " AND CATEGORY = '" + dtCategory1.Rows[0]["CATEGORY"].ToString() + "'), '') GB1";
                if (itemReportWriter.Groupby1.Contains("EMPSERV")) isEMPSERV = true;
            }
            return SelectQuery;
        }
        #endregion

        #region "HideWage"
        /// <summary>
        /// Rewrites the listed salary column references in SelectQuery, through both the ref
        /// argument and the return value. With WageQuery Y every occurrence becomes the masked
        /// literal; otherwise each becomes a CASE that shows the amount, cast to VARCHAR, only for
        /// employees matched by query.WQuery, and the masked literal for everyone else. Only the
        /// exact bracketed form [TABLE].[COLUMN] is matched, and the closing bracket keeps
        /// EXTRA_SALARY1 from matching EXTRA_SALARY10.
        /// </summary>
        public string HideWage(ref string SelectQuery, Query query)
        {
            StringBuilder WageQuery = new StringBuilder(SelectQuery);
            if (query.WageQuery == "Y")
            {
                WageQuery.Replace("[EMP_PROS].[NEW_SALARY]", "'**********'");
                WageQuery.Replace("[EMPSERV].[NEW_SALARY]", "'**********'");
                WageQuery.Replace("[EMPSERV].[INCREMENT_SALARY]", "'**********'");
                WageQuery.Replace("[EMPSERV].[OLD_SALARY]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY1]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY2]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY3]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY4]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY5]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY6]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY7]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY8]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY9]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY10]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY11]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY12]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[GROSS_PAY]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[OLD_SALARY]", "'**********'");
                WageQuery.Replace("[EMP_PROS].[INCREMENT_AMT]", "'**********'");
            }
            else
            {
                // Both CASE branches are text, hence the cast. query.WQuery follows EMP_NO <> ''
                // directly, so a non-empty value must begin with its own connector such as AND.
                WageQuery.Replace("[EMP_PROS].[NEW_SALARY]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[NEW_SALARY],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMPSERV].[NEW_SALARY]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMPSERV].[NEW_SALARY],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMPSERV].[INCREMENT_SALARY]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMPSERV].[INCREMENT_SALARY],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMPSERV].[OLD_SALARY]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMPSERV].[OLD_SALARY],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY1]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY1],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY2]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY2],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY3]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY3],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY4]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY4],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY5]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY5],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY6]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY6],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY7]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY7],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY8]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY8],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY9]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY9],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY10]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY10],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY11]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY11],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[EXTRA_SALARY12]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[EXTRA_SALARY12],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[GROSS_PAY]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[GROSS_PAY],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[OLD_SALARY]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[OLD_SALARY],0)AS VARCHAR) END )");
                WageQuery.Replace("[EMP_PROS].[INCREMENT_AMT]", "(SELECT CASE WHEN [EMPLOYEE].[EMP_NO] NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + " ) THEN '**********' ELSE CAST(ISNULL([EMP_PROS].[INCREMENT_AMT],0)AS VARCHAR) END )");
            }
            // SelectResult ignores the return value and uses the field updated through ref.
            return SelectQuery = WageQuery.ToString();
        }
        #endregion

        #region "From"
        /// <summary>
        /// Stores and returns the fixed FROM clause; SelectResult later rewrites the stored text to
        /// insert INTO #TEMP for the total queries.
        /// </summary>
        public string From()
        {
            return FromQuery = @"
FROM
    EMPLOYEE
";
        }
        #endregion

        #region "Join"
        /// <summary>
        /// Sets a flag for each known table named in dtTableName and appends one LEFT JOIN per
        /// flagged table to JoinQuery, keyed on the employee number. Flags set earlier, such as
        /// isEMPSERV from Select's group-by handling, also produce joins. The text is appended to,
        /// not reset.
        /// </summary>
        private string Join(Period period, ReportWriter itemReportWriter, DataTable dtTableName)
        {
            for (int i = 0; i < dtTableName.Rows.Count; i++)
            {
                switch (dtTableName.Rows[i]["TableName"].ToString().ToUpper().Trim())
                {
                    case "EMPSERV":
                        isEMPSERV = true;
                        break;
                    case "P_HTRX":
                        isP_HTRX = true;
                        break;
                    case "EMP_PROS":
                        isEMP_PROS = true;
                        break;
                    case "EMPMISC":
                        isEMPMISC = true;
                        break;
                    case "FAMILY":
                        isFAMILY = true;
                        break;
                    case "EMP_ALW":
                        isEMP_ALW = true;
                        break;
                    case "EMPLOYMT":
                        isEMPLOYMT = true;
                        break;
                    default:
                        break;
                }
            }
            // EMPSERV rows are limited to the PERIOD_FROM period, and P_HTRX rows to that period
            // and the chosen cycles. The limits sit in the join condition, so employees without
            // such rows still appear.
            if (isEMPSERV)
                JoinQuery = JoinQuery + "    LEFT JOIN EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO AND EMPSERV.PERIOD = " + PeriodFromParam + @"
";
            if (isP_HTRX)
                JoinQuery = JoinQuery + "    LEFT JOIN P_HTRX ON EMPLOYEE.EMP_NO = P_HTRX.EMPCODE AND P_HTRX.PERIOD = " + PeriodFromParam + " AND P_HTRX.CYCLE IN (" + CycleParams + @")
";
            if (isEMP_PROS)
            {
                // EMP_PROS career rows are limited to those whose PAY_EFFECTIVE_DATE month is on
                // or before the report month.
                JoinQuery = JoinQuery + @"    LEFT JOIN EMP_PROS ON EMPLOYEE.EMP_NO = EMP_PROS.EMP_NO
";

                string period1 = string.Empty;
                string args = string.Empty;
                // args is the report month as year-month text taken from period; without a period
                // value the current month is used, for example "202403" becomes "2024-03".
                if (period.Value != null && !string.IsNullOrEmpty(period.Value))  args = period.Year + "-" + period.Month;
                else
                {
                    period1 = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString().PadLeft(2, '0'); 
                    args = period1.Substring(0, 4) + "-" + period1.Substring(4, 2);
                }
                // RetrieveLatestCareer 1 keeps only the latest career row, newest date first and
                // then highest CAREERID. Otherwise every qualifying career row joins, so an
                // employee can bring several rows into the grouping. CONVERT style 126 cut to
                // seven characters gives yyyy-MM, which compares in date order as text against a
                // zero-padded args.
                if (!string.IsNullOrEmpty(itemReportWriter.RetrieveLatestCareer) && itemReportWriter.RetrieveLatestCareer.Trim() == "1")
                    JoinQuery = JoinQuery + "    AND EMP_PROS.CAREERID IN (SELECT TOP 1 EMP_PROS.CAREERID FROM EMP_PROS WHERE CONVERT(VARCHAR(7), EMP_PROS.PAY_EFFECTIVE_DATE, 126) <= '" + args + "' AND EMP_PROS.EMP_NO = EMPLOYEE.EMP_NO ORDER BY EMP_PROS.PAY_EFFECTIVE_DATE DESC, EMP_PROS.CAREERID DESC)" + @"
";
                else 
                    JoinQuery = JoinQuery + "    AND EMP_PROS.CAREERID IN (SELECT EMP_PROS.CAREERID FROM EMP_PROS WHERE CONVERT(VARCHAR(7), EMP_PROS.PAY_EFFECTIVE_DATE, 126) <= '" + args + "' AND EMP_PROS.EMP_NO = EMPLOYEE.EMP_NO)" + @"
";
            }
            if (isEMPMISC)
            {
                JoinQuery = JoinQuery + @"    LEFT JOIN EMPMISC ON EMPLOYEE.EMP_NO = EMPMISC.EMP_NO
";
            }
            if (isFAMILY)
            {
                JoinQuery = JoinQuery + @"    LEFT JOIN FAMILY ON EMPLOYEE.EMP_NO = FAMILY.EMP_CODE
";
            }
            if (isEMP_ALW)
            {
                JoinQuery = JoinQuery + @"    LEFT JOIN EMP_ALW ON EMPLOYEE.EMP_NO = EMP_ALW.EMP_NO
";
            }
            if (isEMPLOYMT)
            {
                JoinQuery = JoinQuery + @"    LEFT JOIN EMPLOYMT ON EMPLOYEE.EMP_NO = EMPLOYMT.EMP_NO
";
            }
            return JoinQuery;
        }
        #endregion

        #region "Where"
        /// <summary>
        /// Appends the termination-date filter, an optional P_HTRX pay-code filter and the caller's
        /// XQuery and UQuery to WhereQuery. When P_HTRX is joined the resign options are fixed to
        /// CM and CY and IncludeResign is ignored, so Join must already have run to set isP_HTRX.
        /// </summary>
        private string Where(Period period, Query query, ReportWriter itemReportWriter)
        {
            string [] includedResigns = null;
            if (isP_HTRX)
            {
                string merge = "CM" + "," + "CY";
                includedResigns = merge.Split(',');
            }
            else
            {
                // IncludeResign is a comma list of CM, CY, PM and PY; a null report writer or an
                // empty value adds no termination filter.
                includedResigns = itemReportWriter != null && !string.IsNullOrEmpty(itemReportWriter.IncludeResign) ? itemReportWriter.IncludeResign.Split(',') : null;
            }
            if (includedResigns != null && includedResigns.Length > 0)
            {
                if (string.IsNullOrEmpty(WhereQuery))
                {
                    WhereQuery = WhereQuery + @"WHERE
    (";
                }
                else
                {
                    WhereQuery = WhereQuery + @"    AND (";
                }
                // Options are joined with OR: an employee passes when not terminated or terminated
                // inside any chosen window. Example: "CM,PM" gives WHERE ( (CM test) OR (PM test)
                // ).
                int a = 0;
                foreach (string s in includedResigns)
                {
                    if (a > 0)
                        WhereQuery += " OR ";
                    // CM covers terminations from the report period's start date to its end date.
                    if (!string.IsNullOrEmpty(s) && s.Trim() == "CM")
                        WhereQuery += @" (EMPLOYEE.TERMINATION_DATE IS NULL OR (EMPLOYEE.TERMINATION_DATE BETWEEN '" + period.StartDate + "'  AND '" + period.EndDate + "')) ";
                    // CY covers terminations from the first to the last date of the report year.
                    if (!string.IsNullOrEmpty(s) && s.Trim() == "CY")
                        WhereQuery += " (EMPLOYEE.TERMINATION_DATE IS NULL OR (EMPLOYEE.TERMINATION_DATE BETWEEN '" + period.FirstDateOfYear + "'  AND '" + period.LastDateOfYear + "')) ";
                    // PM covers terminations from the first day of the month before period.Value
                    // up to the period's end date.
                    if (!string.IsNullOrEmpty(s) && s.Trim() == "PM")
                        WhereQuery += " (EMPLOYEE.TERMINATION_DATE IS NULL OR (EMPLOYEE.TERMINATION_DATE BETWEEN '" + GetPreviousBeginDate(period.Value) + "'  AND '" + period.EndDate + "')) ";
                    // PY keeps employees whose termination date is before today's local date.
                    if (!string.IsNullOrEmpty(s) && s.Trim() == "PY")
                        WhereQuery += " (EMPLOYEE.TERMINATION_DATE IS NULL OR EMPLOYEE.TERMINATION_DATE<'" + DateTime.Now.ToString("yyyy-MM-dd") + "') ";
                    a++;
                }
                WhereQuery += @")
";
            }
            // When P_HTRX is joined and the report has no TOTAL_BONUS column, joined P_HTRX rows
            // are limited to pay code TOTAL_BONUS; CheckCondition supplies WHERE or AND.
            if (!isTOTAL_BONUS && isP_HTRX) WhereQuery = WhereQuery + CheckCondition + @"P_HTRX.PAYCODE IN ('TOTAL_BONUS') 
";
            // XQuery and UQuery are appended as they are, with no connector added.
            WhereQuery += query.XQuery;
            WhereQuery += query.UQuery;
            return WhereQuery;
        }
        #endregion

        #region "GroupBy"
        /// <summary>
        /// Builds GROUP BY from the group-by levels, the employee number and every non-aggregated
        /// report column, following the same REPORTCODE_M rules as Select. GroupByQuery is assigned
        /// afresh, unlike the other clause fields.
        /// </summary>
        private string GroupBy(DataTable dtReportDTL, DataTable dtReportCode_M, ReportWriter itemReportWriter)
        {
            string CodeType = string.Empty;
            // Level choice follows Select: later levels count only when the earlier ones are set,
            // and Groupby2 stands alone when Groupby1 is empty. The TABLE.COLUMN values are used
            // whole here.
            if (itemReportWriter.Groupby1 == string.Empty && itemReportWriter.Groupby2 == string.Empty)
            {
                GroupByQuery = @"GROUP BY
    ";
            }
            else if (itemReportWriter.Groupby1 != string.Empty && itemReportWriter.Groupby2 != string.Empty && itemReportWriter.Groupby3 != string.Empty && itemReportWriter.Groupby4 != string.Empty)
            {
                GroupByQuery = @"GROUP BY
    " + itemReportWriter.Groupby1 + ", " + itemReportWriter.Groupby2 + "," + itemReportWriter.Groupby3 + ", " + itemReportWriter.Groupby4 + ", ";
            }
            else if (itemReportWriter.Groupby1 != string.Empty && itemReportWriter.Groupby2 != string.Empty && itemReportWriter.Groupby3 != string.Empty)
            {
                GroupByQuery = @"GROUP BY
    " + itemReportWriter.Groupby1 + ", " + itemReportWriter.Groupby2 + "," + itemReportWriter.Groupby3 + ", ";
            }
            else if (itemReportWriter.Groupby1 != string.Empty && itemReportWriter.Groupby2 != string.Empty)
            {
                GroupByQuery = @"GROUP BY
    " + itemReportWriter.Groupby1 + ", " + itemReportWriter.Groupby2 + ", ";
            }
            else if (itemReportWriter.Groupby1 != string.Empty)
            {
                GroupByQuery = @"GROUP BY
    " + itemReportWriter.Groupby1 + ", ";
            }
            else if (itemReportWriter.Groupby2 != string.Empty)
            {
                GroupByQuery = @"GROUP BY
    " + itemReportWriter.Groupby2 + ", ";
            }

            // EMP_NO is always grouped, so each employee keeps its own row, and the list is never
            // empty when the trailing separator is cut.
            GroupByQuery += "[EMPLOYEE].[EMP_NO], ";
            for (int DR = 0; DR < dtReportDTL.Rows.Count; DR++)
            {
                string TableName = dtReportDTL.Rows[DR]["TableName"].ToString().Trim();
                string ColumnName = dtReportDTL.Rows[DR]["ColumnName"].ToString().Trim();
                string FieldType = dtReportDTL.Rows[DR]["FieldType"].ToString().Trim();

                // Employee-number columns of EMPLOYEE are skipped because EMP_NO is already
                // grouped above.
                if ((ColumnName == "EMP_NO" || ColumnName == "EMPNO" || ColumnName == "EMPCODE" || ColumnName == "EMP_CODE") && TableName == "EMPLOYEE") continue;

                CodeType = GetCodeTypeForReportCode_M(TableName);
                DataRow[] dr = dtReportCode_M.Select("Code = '" + ColumnName + "' AND CodeType = '" + CodeType + "'");
                if (dr.Length != 0)
                {
                    foreach (DataRow r in dr)
                    {
                        if (CodeType == "TRX")
                        {
                            // Summed TRX columns are aggregates in Select and are left out. The
                            // others are grouped by the FIELDTYPE column when one is given,
                            // otherwise by the column itself.
                            if (r["IS_SUM"].ToString() != "1")
                            {
                                if (!string.IsNullOrEmpty(r["FIELDTYPE"].ToString()))
                                    GroupByQuery = GroupByQuery + "[" + TableName + "].[" + r["FIELDTYPE"].ToString() + "], ";
                                else
                                    GroupByQuery = GroupByQuery + "[" + TableName + "].[" + ColumnName + "], ";
                            }
                        }
                        else
                        {
                            // Every matching non-TRX column is grouped, IS_SUM ones included.
                            GroupByQuery = GroupByQuery + "[" + TableName + "].[" + ColumnName + "], ";
                        }
                    }
                    
                }
            }
            // Removes the trailing ", ".
            GroupByQuery = GroupByQuery.Substring(0, GroupByQuery.Length - 2);
            return GroupByQuery;
        }
        #endregion

        #region "OrderBy"
        /// <summary>
        /// Appends ORDER BY, using only the part after the dot of each Orderby value. Two, three or
        /// four levels are used only when every earlier level is set; with fewer than two the rows
        /// are ordered by employee number. Example: "EMPLOYEE.A" and "EMPSERV.B" give ORDER BY A,B.
        /// </summary>
        private string OrderBy(ReportWriter itemReportWriter)
        {
            OrderByQuery += @"
ORDER BY
";
            if (!string.IsNullOrEmpty(itemReportWriter.Orderby1) && !string.IsNullOrEmpty(itemReportWriter.Orderby2) && !string.IsNullOrEmpty(itemReportWriter.Orderby3) && !string.IsNullOrEmpty(itemReportWriter.Orderby4))
                OrderByQuery = OrderByQuery + "    " + itemReportWriter.Orderby1.Split('.').GetValue(1) + "," + itemReportWriter.Orderby2.Split('.').GetValue(1) + "," + itemReportWriter.Orderby3.Split('.').GetValue(1) + "," + itemReportWriter.Orderby4.Split('.').GetValue(1);
            else if (!string.IsNullOrEmpty(itemReportWriter.Orderby1) && !string.IsNullOrEmpty(itemReportWriter.Orderby2) && !string.IsNullOrEmpty(itemReportWriter.Orderby3))
                OrderByQuery = OrderByQuery + "    " + itemReportWriter.Orderby1.Split('.').GetValue(1) + "," + itemReportWriter.Orderby2.Split('.').GetValue(1) + "," + itemReportWriter.Orderby3.Split('.').GetValue(1);
            else if (!string.IsNullOrEmpty(itemReportWriter.Orderby1) && !string.IsNullOrEmpty(itemReportWriter.Orderby2))
                OrderByQuery = OrderByQuery + "    " + itemReportWriter.Orderby1.Split('.').GetValue(1) + "," + itemReportWriter.Orderby2.Split('.').GetValue(1);
            else
                OrderByQuery += @"    [EMPLOYEE].[EMP_NO]";
            return OrderByQuery;
        }
        #endregion

        #region "SelectResult"
        /// <summary>
        /// Builds the clauses in a fixed order and runs the main query into the returned table. It
        /// then runs a grand-total batch into dtGTotal and a subtotal batch into dtEMPTRAXSUM, and
        /// finally drops all-zero pay rows when IncludeZero is 0. It returns null when the build
        /// logged errors, and the log then ends with the main query text. Failed queries throw with
        /// the report id and the SQL that failed.
        /// </summary>
        public DataTable SelectResult(Period period, ReportWriter itemReportWriter, Query query, DataTable dtReportDTL, DataTable dtReportCode_M, DataTable dtTableName, DataTable dtDistinctGroupExcludeFrom, DbConnect dbconn)
        {
            string SelectQuery = string.Empty;

            DataTable dtResult = new DataTable("Result");

            try
            {
                // The order matters: Select sets param, CycleParams, PeriodFromParam,
                // isTOTAL_BONUS and possibly isEMPSERV; Join sets isP_HTRX, which Where reads.
                this.SelectQuery = Select(itemReportWriter, dtReportDTL, dtReportCode_M, dtDistinctGroupExcludeFrom, dbconn);
                // WageQuery N leaves salaries visible. Y masks them for everyone, and any other
                // value masks them for employees outside query.WQuery.
                if (query.WageQuery != "N") 
                    HideWage(ref this.SelectQuery, query);
                FromQuery = From();
                JoinQuery = Join(period, itemReportWriter, dtTableName);
                WhereQuery = Where(period, query, itemReportWriter);
                GroupByQuery = GroupBy(dtReportDTL, dtReportCode_M, itemReportWriter);
                OrderByQuery = OrderBy(itemReportWriter);

                // The local holds the full statement, while the field keeps only the SELECT list
                // for the total batches.
                SelectQuery = this.SelectQuery + FromQuery + JoinQuery + WhereQuery + GroupByQuery + OrderByQuery;
                // Back-pay subtraction needs the finished inner query, so the wrap happens after
                // every clause has been joined.
                if (isBackPay)
                {
                    SelectQuery = PrepareMainQueryForBackPay(dtReportDTL, SelectQuery, dtDistinctGroupExcludeFrom, itemReportWriter);
                }


                // Errors gathered during the build stop execution; the caller gets null and reads
                // dtErrorLog.
                if (dtErrorLog.Rows.Count > 0)
                {
                    InsertErrorLog("Main Query is below:\r\n" + SelectQuery);
                    return null;
                }
                if (!dbconn.OpenTable(SelectQuery, dtResult, param))
                {
                    throw new System.Exception(dbconn.ErrMsg + "\r\nReport ID is : " + itemReportWriter.ReportId + "\r\nMain Query is below:\r\n" + SelectQuery);
                }


                // Turning FROM into INTO #TEMP FROM makes the main query store its rows in a
                // temporary table, which the SELECT appended in the same batch then totals.
                FromQuery = FromQuery.Replace("FROM", "INTO #TEMP FROM");
                string criteria = @"
SELECT
";
                string criteria_output = @"
SELECT
";
                string GroupOut = string.Empty;
                // The subtotal output columns depend only on Groupby1 through Groupby4 in order;
                // when Groupby1 is empty no GB column or GROUP BY is added here.
                if (!string.IsNullOrEmpty(itemReportWriter.Groupby1) && !string.IsNullOrEmpty(itemReportWriter.Groupby2) && !string.IsNullOrEmpty(itemReportWriter.Groupby3) && !string.IsNullOrEmpty(itemReportWriter.Groupby4))
                {
                    criteria_output = @"
SELECT GB1,GB2,GB3,GB4,
";
                    GroupOut = @"GROUP BY GB1,GB2,GB3,GB4";
                }
                else if (!string.IsNullOrEmpty(itemReportWriter.Groupby1) && !string.IsNullOrEmpty(itemReportWriter.Groupby2) && !string.IsNullOrEmpty(itemReportWriter.Groupby3))
                {
                    criteria_output = @"
SELECT GB1,GB2,GB3,
";
                    GroupOut = @"GROUP BY GB1,GB2,GB3";
                }
                else if (!string.IsNullOrEmpty(itemReportWriter.Groupby1) && !string.IsNullOrEmpty(itemReportWriter.Groupby2))
                {
                    criteria_output = @"
SELECT GB1,GB2,
";
                    GroupOut = @"GROUP BY GB1,GB2";
                }
                else if (!string.IsNullOrEmpty(itemReportWriter.Groupby1))
                {
                    criteria_output = @"
SELECT GB1,
";
                    GroupOut = @"GROUP BY GB1";
                }
                string Interim_table = @"
FROM #TEMP 
";
                string criteria_Where = @"WHERE
";
                // Report rows and result columns are walked by the same index, so result column DR
                // must hold report row DR's value.
                for (int DR = 0; DR < dtReportDTL.Rows.Count; DR++)
                {
                    string FieldType = dtReportDTL.Rows[DR]["FieldType"].ToString().Trim();
                    DataColumn dc = dtResult.Columns[DR];
                    // A column counts as numeric by its declared FieldType or by the type the
                    // query returned.
                    if (FieldType == "DECIMAL" || FieldType == "DOUBLE" || FieldType == "FLOAT" || dc.DataType == typeof(decimal) || dc.DataType == typeof(double) || dc.DataType == typeof(float))
                    {
                        // Names containing AGE are skipped, except NETT_WAGE, which contains those
                        // letters but is still totalled.
                        if (!dc.ColumnName.Contains("AGE") || dc.ColumnName == "NETT_WAGE")
                        {
                            // Totals are built only when WageQuery is Q. The NOT IN filter drops
                            // masked rows, and CAST turns the VARCHAR text from HideWage back into
                            // numbers.
                            if (query.WageQuery == "Q")
                            {
                                criteria += @"SUM(CAST(" + dc.ColumnName + @" AS DECIMAL))" + dc.ColumnName;
                                criteria_output += @"SUM(CAST(" + dc.ColumnName + @" AS DECIMAL))" + dc.ColumnName;
                                criteria_Where += dc.ColumnName + " NOT IN  ('**********')";
                                // Separators are added unless this is the last report row, so a
                                // trailing comma or "and" can remain when the last numeric column
                                // is not the last row; the trims below remove it.
                                if (!(DR == dtReportDTL.Rows.Count - 1))
                                {
                                    criteria += @",
";
                                    criteria_output += @",
";
                                    criteria_Where += @"and
";
                                }
                            }
                        }
                    }
                }
                criteria = criteria.TrimEnd(',', '\r', '\n');
                criteria_output = criteria_output.TrimEnd(',', '\r', '\n');
                criteria_Where = criteria_Where.TrimEnd('\r', '\n');
                // Example: numeric columns on rows 1 and 2 of four leave text ending in "and"
                // after the line breaks are trimmed, and those three letters are cut.
                if (criteria_Where.EndsWith("and")) criteria_Where = criteria_Where.Substring(0, criteria_Where.Length - 3);
                // The batch is the main query without the back-pay wrap, stored into #TEMP,
                // followed by one row of totals read from #TEMP.
                SelectQuery = this.SelectQuery + FromQuery + JoinQuery + WhereQuery + GroupByQuery + OrderByQuery + criteria + Interim_table + criteria_Where;
                if (!dbconn.OpenTable(SelectQuery, ref dtGTotal,param)) throw new System.Exception(dbconn.ErrMsg + "\r\nReport ID is : " + itemReportWriter.ReportId + "\r\nGTotal Query is below:\r\n" + SelectQuery);
                // #TEMP is dropped only when the totals query returned rows.
                if (dtGTotal.Rows.Count > 0) dbconn.ExecuteNonQuery("DROP TABLE #TEMP", false);

                // The subtotal batch reuses FromQuery, so it selects INTO #TEMP again before
                // totalling per GB group.
                SelectQuery = this.SelectQuery + FromQuery + JoinQuery + WhereQuery + GroupByQuery + OrderByQuery + criteria_output + Interim_table + criteria_Where + GroupOut;
                if (!dbconn.OpenTable(SelectQuery, dtEMPTRAXSUM, param))
                {
                    throw new System.Exception(dbconn.ErrMsg + "\r\nReport ID is : " + itemReportWriter.ReportId + "\r\nSub Total Query is below:\r\n" + SelectQuery);
                }

                // IncludeZero 0 removes zero-pay rows from the returned table only; dtGTotal and
                // dtEMPTRAXSUM were already filled from the database.
                if (itemReportWriter.IncludeZero == "0")
                {
                    IncludeZero(ref dtResult, dtReportDTL);
                }
                
            }
            catch (System.Exception ex)
            {
                // Any exception from the build or the queries reaches the caller.
                throw ex;
            }

            return dtResult;
        }
        #endregion
    }

}
