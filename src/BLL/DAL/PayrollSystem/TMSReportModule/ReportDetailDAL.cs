/*
 * Reads and writes the report definition tables of a payroll reporting module. REPORTMAIN holds
 * one header row per report, and the rows describing each report's columns and filter criteria sit
 * in two parallel tables, REPORTDETAIL and REPORTDTL, which several methods copy between or clear.
 * All SQL goes through the DbConnect passed in, mostly inside its dbTrans, so the caller owns the
 * transaction and decides the order of multi-step changes. OpenQueryReport, GetQueryReport and
 * GetQueryCondition turn stored criteria rows into SQL text: each row is validated by
 * CheckCriteria, appended to a fixed EMPLOYEE query, and department codes in the results are then
 * swapped for descriptions from CODE or COMPANIES. Most methods raise a non-empty dbconn.ErrMsg as
 * an exception, while others return the connection's result unchecked; the param field is filled
 * per call and reset to null in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Lorrerex.DbUtil;

using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no state apart from param. Each public method builds its own parameters, sends one or
    /// a few statements through the DbConnect it receives, and returns a flag, a table, a dataset
    /// or nothing.
    /// </summary>
    public class ReportDetailDAL
    {
        /// <summary>
        /// Parameter dictionary shared by many methods. Each of them assigns a fresh dictionary at
        /// the start and sets it back to null in finally, so it only holds values during a call.
        /// Several methods declare a local of the same name that hides this field for their whole
        /// body.
        /// </summary>
        private Dictionary<string, object> param;
        /// <summary>
        /// Names of the two field tables, public for callers; the SQL in this class writes the
        /// table names inline instead of reading these constants.
        /// </summary>
        public const string tablename = "ReportDTL";
        public const string tablename_reportdetail = "REPORTDETAIL";

        #region "As Is"
        /// <summary>
        /// Nothing to set up: the connection, the transaction and all values arrive as method
        /// arguments.
        /// </summary>
        public ReportDetailDAL()
        {
        }

        /// <summary>
        /// Clears every field row of one report from one of the two tables. sType "IN" targets
        /// REPORTDETAIL; any other value, null included, targets REPORTDTL. Returns the
        /// connection's result, but a non-empty ErrMsg after the call becomes an exception.
        /// </summary>
        public bool DeleteReportDetailByFilter(ReportMain ReportObj, string sType, DbConnect dbconn)
        {
            string strSQL = string.Empty;

            bool bResult = false;
            try
            {
                param = new Dictionary<string, object>();
                // The key is built from the connection's prefix so that it matches the placeholder
                // once '@' in the SQL text is rewritten.
                param.Add(dbconn.GetParamSyntax() + "REPORTID", ReportObj.ID);
                if (sType == "IN")
                    strSQL = "DELETE FROM REPORTDETAIL WHERE REPORTID=@REPORTID";
                else
                    strSQL = "DELETE FROM REPORTDTL WHERE REPORTID=@REPORTID";
                // Every '@' in the statement becomes ParamSyntax, so @REPORTID turns into the
                // prefixed name used for the key.
                strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
                bResult = dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

                // ErrMsg is trimmed before the test, so a message of only spaces does not count as
                // an error.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // The caught exception is thrown again, and the finally block still clears param
                // before it leaves the method.
                throw ex;
            }
            finally
            {
                // Clearing the shared field on every exit, success or failure, keeps a later call
                // from picking up these values.
                param = null;
            }
            return bResult;
        }

        /// <summary>
        /// Copies a report's live field rows between the two tables in one batch. With "IN",
        /// REPORTDETAIL rows with DELFLAG '0' are inserted into REPORTDTL, then rows with DELFLAG
        /// '1' are deleted from REPORTDETAIL. Otherwise REPORTDTL rows with DELFLAG '0' are
        /// inserted into REPORTDETAIL and nothing is deleted. Rows already in the target are not
        /// removed here, so the copy adds to whatever the target holds unless the caller clears it
        /// first, for example with DeleteReportDetailByFilter.
        /// </summary>
        public bool ImportToRptDtlTable(ReportMain ReportObj, string sType, DbConnect dbconn)
        {
            string strSQL = string.Empty;

            bool bResult = false;
            try
            {
                param = new Dictionary<string, object>();
                // The key is spelled with '@' and this SQL does not go through the ParamSyntax
                // rewrite, so the name reaches the connection exactly as written.
                param.Add("@REPORTID", ReportObj.ID);

                if (sType == "IN")
                {
                    // Both statements share one command text separated by ';'. The delete
                    // therefore runs after the insert in the same batch, and the insert copies
                    // every listed column, UserSQL included.
                    strSQL = "INSERT INTO REPORTDTL (REPORTID, FIELDID, USERID," +
                    "TABLENAME, LEFTFLAG, COLUMNNAME, COLUMNDESCR, HEADER, OPERATEFLAG," +
                    "FIELDTYPE, FIELDVALUE, RIGHTFLAG, CODEFLAG, RELTYPE, WIDTH, UserSQL, " +
                    "CYCLE, PERIODFROM, PERIODTO, COLUMNMFLAG, DELFLAG)" +
                    "SELECT REPORTID, FIELDID, USERID, TABLENAME, LEFTFLAG, COLUMNNAME, COLUMNDESCR, " +
                    "HEADER, OPERATEFLAG, FIELDTYPE, FIELDVALUE, RIGHTFLAG, CODEFLAG, RELTYPE, WIDTH, UserSQL, " +
                    "CYCLE, PERIODFROM, PERIODTO, COLUMNMFLAG, DELFLAG " +
                    "FROM REPORTDETAIL WHERE DELFLAG='0' AND REPORTID=@REPORTID;" +
                    "DELETE FROM REPORTDETAIL WHERE DELFLAG='1' and REPORTID=@REPORTID;";
                }
                else
                {
                    // The reverse direction copies only DELFLAG '0' rows; REPORTDTL keeps all its
                    // rows, flagged ones included.
                    strSQL = "INSERT INTO REPORTDETAIL (REPORTID, FIELDID, USERID, TABLENAME, " +
                    "LEFTFLAG, COLUMNNAME, COLUMNDESCR, HEADER, OPERATEFLAG, FIELDTYPE, FIELDVALUE, RIGHTFLAG, " +
                    "CODEFLAG, RELTYPE, WIDTH, UserSQL, CYCLE, PERIODFROM, PERIODTO, COLUMNMFLAG, DELFLAG)" +
                    "SELECT REPORTID, FIELDID, USERID, TABLENAME, LEFTFLAG, COLUMNNAME, COLUMNDESCR, HEADER, " +
                    "OPERATEFLAG, FIELDTYPE, FIELDVALUE, RIGHTFLAG, CODEFLAG, RELTYPE, WIDTH, UserSQL, CYCLE, " +
                    "PERIODFROM, PERIODTO, COLUMNMFLAG, DELFLAG " +
                    "FROM REPORTDTL WHERE REPORTID=@REPORTID AND DELFLAG='0';";
                }
                // bResult is the connection's result for the whole command text, not for each
                // statement.
                bResult = dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
            return bResult;
        }

        /// <summary>
        /// Swaps the FIELDID values of two field rows of one report in REPORTDETAIL, using 100000
        /// as a parking value so the two rows never hold the same id at once. Example with iTop 3
        /// and iBottom 4: the row at 3 becomes 100000, the row at 4 becomes 3, then the row at
        /// 100000 becomes 4. The three updates must run in this order on the same dbTrans. A report
        /// that already has a row at FIELDID 100000 would also be moved by the last step.
        /// </summary>
        public bool AdjustColumnID(ReportDetail DetailObj, int iTop, int iBottom, DbConnect dbconn)
        {
            string strSQL = string.Empty;

            // Each flag holds the result of one of the three updates, in order.
            bool bSeventyFive =false;
            bool bTopOne =false;
            bool bBottomOne =false;
            try
            {
                param = new Dictionary<string, object>();
                // All three statements share this dictionary, and each uses only the names it
                // refers to.
                param.Add("@REPORTID", DetailObj.ReportMain.ID);
                param.Add("@ITOP", iTop);
                param.Add("@IBOTTOM", iBottom);
                // Step one parks the row at iTop. If no row has that id, nothing moves and the
                // next steps still run.
                strSQL = "UPDATE REPORTDETAIL SET FIELDID=100000 WHERE FIELDID=@ITOP " +
                "AND REPORTID=@REPORTID ";
                bSeventyFive = dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                
                // Step two moves the row at iBottom into the id just freed.
                strSQL = "UPDATE REPORTDETAIL SET FIELDID=@ITOP WHERE FIELDID=@IBOTTOM  " +
                "AND REPORTID=@REPORTID ";
                bTopOne = dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                
                // Step three gives the parked row iBottom, which completes the swap.
                strSQL = "UPDATE REPORTDETAIL SET FIELDID=@IBOTTOM WHERE FIELDID=100000 " +
                "AND REPORTID=@REPORTID ";
                bBottomOne = dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
            // True only when the first two updates report success; the third result is not part of
            // the returned value.
            if (bSeventyFive && bTopOne)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Builds and runs an employee query from the criteria rows stored in REPORTDTL for a
        /// report. Each row supplies an opening bracket (LeftFlag), a table and column, an
        /// operator, a field type and value, a closing bracket (RightFlag) and a connector to the
        /// next row (RelType). The rows are concatenated in the order FillTable returns them onto a
        /// fixed SELECT of EMPLOYEE joined to EMPSERV for the period. Returns false when there are
        /// no criteria rows; otherwise returns the result of filling the query table, after each
        /// result row's DEPARTMENT_CODE has been replaced by its description.
        /// </summary>
        public bool OpenQueryReport(ReportDetail DetailObj, Period PeriodObj, string sDataTable, DbConnect dbconn)
        {
            bool bResult = false;

            // An empty period falls back to the current year and month as yyyyMM, so March 2024
            // gives "202403". Only the first four characters are used below.
            string strPeriod = (!string.IsNullOrEmpty(PeriodObj.Value) ? PeriodObj.Value : DateTime.Now.Year.ToString() + (DateTime.Now.Month.ToString()).PadLeft(2, '0'));
            // A period shorter than four characters throws here, before the try block.
            string strYear = strPeriod.Substring(0, 4);
            // Builds 1 January of the period year. With day and month both 01, the parse gives the
            // same date whether the culture reads the day or the month first.
            DateTime dtmYear = Convert.ToDateTime("01/01/" + strYear);

            DataTable dtbRpt = new DataTable();
            // The query table takes the caller's name, sDataTable.
            DataTable dtbQry = new DataTable(sDataTable);

            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam.Add("@REPORTID", DetailObj.ReportMain.ID);
            // This parameter takes the raw period value, so the fallback above only affects the
            // start date.
            dicParam.Add("@PERIOD", PeriodObj.Value);
            // The start date is passed as MM-dd-yyyy text, for example "01-01-2024", and compared
            // with LAST_PAYMENT_DATE at the end of the query.
            dicParam.Add("@STARTDATE", dtmYear.ToString("MM-dd-yyyy"));

            // No ORDER BY, so the criteria are chained in whatever order the database returns the
            // rows.
            string strSQL = "SELECT * FROM REPORTDTL WHERE REPORTID=@REPORTID";
            // Base query that the criteria text is appended to. Dates are formatted with SQL
            // Server style 103, and any SEX other than 'M' shows as FEMALE.
            string sStatement = "SELECT DISTINCT EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME, CONVERT(VARCHAR(12),EMPLOYEE.DOB,103) DOB, EMPLOYEE.AGE, " +
                "EMPLOYEE.DEPARTMENT_CODE, CASE WHEN EMPLOYEE.SEX='M' THEN 'MALE' ELSE 'FEMALE' END SEX, CONVERT(VARCHAR(12),EMPLOYEE.HIRED_DATE,103) HIRED_DATE, " +
                "CONVERT(VARCHAR(12),EMPLOYEE.TERMINATION_DATE,103) TERMINATION_DATE FROM EMPLOYEE " +
                "INNER JOIN EMPSERV ON (EMPLOYEE.EMP_NO=EMPSERV.EMP_NO AND EMPSERV.PERIOD=@PERIOD) ";
            try
            {
                // The criteria rows are read inside the caller's transaction, and a reported error
                // becomes an exception right away.
                bResult = dbconn.FillTable(strSQL, dbconn.dbTrans, dtbRpt, dicParam);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                // No criteria, or a failed read, ends the method with false and the employee query
                // never runs.
                if (!bResult || dtbRpt.Rows.Count == 0)
                    return false;

                // iCount decides which of the four position branches applies to each row: the only
                // row, the first of several, a middle row, or the last row.
                int iCount = dtbRpt.Rows.Count;
                for (int idx = 0; idx < dtbRpt.Rows.Count; idx++)
                {
                    DataRow drwRD = dtbRpt.Rows[idx];

                    // DBNull converts to an empty string through ToString, so a missing value
                    // takes the default: "" for most columns, EMPLOYEE for TableName. Column name,
                    // field type and value are also uppercased, so the comparisons below use
                    // uppercase type names.
                    string strLeftFlag = (drwRD["LeftFlag"] != null && !string.IsNullOrEmpty(drwRD["LeftFlag"].ToString()) ? drwRD["LeftFlag"].ToString().Trim() : "");
                    string strColumnName = (drwRD["ColumnName"] != null && !string.IsNullOrEmpty(drwRD["ColumnName"].ToString()) ? drwRD["ColumnName"].ToString().Trim().ToUpper() : "");
                    string strOperateFlag = (drwRD["OperateFlag"] != null && !string.IsNullOrEmpty(drwRD["OperateFlag"].ToString()) ? drwRD["OperateFlag"].ToString().Trim() : "");
                    string strFieldType = (drwRD["FieldType"] != null && !string.IsNullOrEmpty(drwRD["FieldType"].ToString()) ? drwRD["FieldType"].ToString().Trim().ToUpper() : "");
                    string strFieldValue = (drwRD["FieldValue"] != null && !string.IsNullOrEmpty(drwRD["FieldValue"].ToString()) ? drwRD["FieldValue"].ToString().Trim().ToUpper() : "");
                    string strRightFlag = (drwRD["RightFlag"] != null && !string.IsNullOrEmpty(drwRD["RightFlag"].ToString()) ? drwRD["RightFlag"].ToString().Trim() : "");
                    string strRelType = (drwRD["RelType"] != null && !string.IsNullOrEmpty(drwRD["RelType"].ToString()) ? drwRD["RelType"].ToString().Trim() : "");
                    // Only here does a missing table name default to EMPLOYEE; the other columns
                    // default to "".
                    string strTableName = (drwRD["TableName"] != null && !string.IsNullOrEmpty(drwRD["TableName"].ToString()) ? drwRD["TableName"].ToString().Trim() : "EMPLOYEE");

                    // A RelType of "---" is replaced by a single space, so no connector joins this
                    // row to the next.
                    strRelType = (strRelType == "---" ? " " : strRelType);

                    // Date values other than NULL and empty are reparsed from the raw column and
                    // rewritten as MM-dd-yyyy, so a stored "2024-03-15" becomes "03-15-2024". A
                    // value Convert.ToDateTime cannot read throws and leaves the method.
                    if (strFieldType == "DATETIME" && strFieldValue != "NULL" && strFieldValue != "")
                        strFieldValue = (drwRD["FieldValue"] != null && !string.IsNullOrEmpty(drwRD["FieldValue"].ToString()) ? Convert.ToDateTime(drwRD["FieldValue"].ToString().Trim()).ToString("MM-dd-yyyy") : "01/01/1900");

                    // Doubles each single quote so a value like A'B stays one SQL literal, 'A''B'.
                    strFieldValue = strFieldValue.Replace("'", "''");

                    // The column reference carries its opening brackets in front: LeftFlag "("
                    // with AGE gives "( EMPLOYEE.AGE".
                    string strColumn = strLeftFlag + " " + strTableName + "." + strColumnName;
                    // Text and date types are written as quoted literals. INT and FLOAT are
                    // written unquoted, and any other type is also unquoted.
                    bool bIsText = (strFieldType == "NVARCHAR" || strFieldType == "VARCHAR" || strFieldType == "CHAR" ||
                        strFieldType == "NCHAR" || strFieldType == "DATETIME");
                    // A date criterion whose value is the word NULL becomes IS NULL or IS NOT NULL
                    // instead of a comparison.
                    bool bIsNullDate = (strFieldType == "DATETIME" && !string.IsNullOrEmpty(strFieldValue) && strFieldValue.ToUpper() == "NULL");
                    // Validates the row before any of it is appended. For INT or FLOAT with an
                    // operator other than Like, the value must also parse as a decimal. Any
                    // failure throws "Invalid report criteria." and no query runs.
                    CheckCriteria(strLeftFlag, strTableName, strColumnName, strOperateFlag, strRightFlag,
                        (strFieldType == "INT" || strFieldType == "FLOAT") && strOperateFlag != "Like" ? strFieldValue : null);

                    // Only criterion: it opens with WHERE. The text, Like and other-type forms add
                    // no connector, while the date NULL and numeric forms still append RelType.
                    if (idx == 0 && iCount == 1)
                    {
                        if (bIsText)
                        {
                            // Like wraps the value in % on both sides, so ABC becomes LIKE
                            // '%ABC%'. Only the exact spelling "Like" selects this form.
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " where " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " ";
                            else if (bIsNullDate)
                            {
                                // Operator "=" gives IS NULL; any other operator gives IS NOT
                                // NULL.
                                if (strOperateFlag == "=")
                                    sStatement = sStatement + " WHERE " + strColumn + " IS NULL " + strRightFlag + " " + strRelType + " ";
                                else
                                    sStatement = sStatement + " WHERE " + strColumn + " IS NOT NULL " + strRightFlag + " " + strRelType + " ";
                            }
                            else
                                sStatement = sStatement + " where " + strColumn + " " + strOperateFlag + " '" + strFieldValue + "' " + strRightFlag + " ";
                        }
                        else if (strFieldType == "INT" || strFieldType == "FLOAT")
                        {
                            // An empty numeric value becomes 0 only after validation, which skips
                            // empty values.
                            if (string.IsNullOrEmpty(strFieldValue)) strFieldValue = "0";
                            // A lone numeric criterion is joined with AND rather than WHERE, so it
                            // extends the ON condition of the EMPSERV join.
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " AND " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " " + strRelType + " ";
                            else
                                sStatement = sStatement + " AND " + strColumn + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                        }
                        else
                        {
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " where " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " ";
                            else
                                sStatement = sStatement + " where " + strColumn + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " ";
                        }
                    }
                    // First of several rows: opens with WHERE and always appends RelType so the
                    // next row follows the connector. Example: rows ("(", AGE, ">", INT, "30", "",
                    // "AND") then ("", SEX, "=", CHAR, "M", ")", "") append " WHERE ( EMPLOYEE.AGE
                    // > 30  AND " followed by "  EMPLOYEE.SEX = 'M' ) ".
                    if (idx == 0 && iCount > 1 && idx != (iCount - 1))
                    {
                        if (bIsText)
                        {
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " where " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " " + strRelType + " ";
                            else if (bIsNullDate)
                            {
                                if (strOperateFlag == "=")
                                    sStatement = sStatement + " where " + strColumn + " IS NULL " + strRightFlag + " " + strRelType + " ";
                                else
                                    sStatement = sStatement + " where " + strColumn + " IS NOT NULL " + strRightFlag + " " + strRelType + " ";
                            }
                            else
                                sStatement = sStatement + " where " + strColumn + " " + strOperateFlag + " '" + strFieldValue + "' " + strRightFlag + " " + strRelType + " ";
                        }
                        else if (strFieldType == "INT" || strFieldType == "FLOAT")
                        {
                            if (string.IsNullOrEmpty(strFieldValue)) strFieldValue = "0";
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " WHERE " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " " + strRelType + " ";
                            else
                                sStatement = sStatement + " WHERE " + strColumn + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                        }
                        else
                        {
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " where " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " " + strRelType + " ";
                            else
                                sStatement = sStatement + " where " + strColumn + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                        }
                    }
                    // Middle rows add only the condition and its connector, with no WHERE.
                    if (idx != 0 && idx != (iCount - 1))
                    {
                        if (bIsText)
                        {
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " " + strRelType + " ";
                            else if (bIsNullDate)
                            {
                                if (strOperateFlag == "=")
                                    sStatement = sStatement + " " + strColumn + " IS NULL " + strRightFlag + " " + strRelType + " ";
                                else
                                    sStatement = sStatement + " " + strColumn + " IS NOT NULL " + strRightFlag + " " + strRelType + " ";
                            }
                            else
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " '" + strFieldValue + "' " + strRightFlag + " " + strRelType + " ";
                        }
                        else if (strFieldType == "INT" || strFieldType == "FLOAT")
                        {
                            if (string.IsNullOrEmpty(strFieldValue)) strFieldValue = "0";
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " " + strRelType + " ";
                            else
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                        }
                        else
                        {
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " " + strRelType + " ";
                            else
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                        }
                    }
                    // Last row: the text, Like and other-type forms end without RelType, so a
                    // connector stored on the last row is dropped. The date NULL and numeric forms
                    // still append it.
                    if (idx != 0 && idx == (iCount - 1))
                    {
                        if (bIsText)
                        {
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " ";
                            else if (bIsNullDate)
                            {
                                if (strOperateFlag == "=")
                                    sStatement = sStatement + " " + strColumn + " IS NULL " + strRightFlag + " " + strRelType + " ";
                                else
                                    sStatement = sStatement + " " + strColumn + " IS NOT NULL " + strRightFlag + " " + strRelType + " ";
                            }
                            else
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " '" + strFieldValue + "' " + strRightFlag + " ";
                        }
                        else if (strFieldType == "INT" || strFieldType == "FLOAT")
                        {
                            if (string.IsNullOrEmpty(strFieldValue)) strFieldValue = "0";
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " " + strRelType + " ";
                            else
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                        }
                        else
                        {
                            if (strOperateFlag == "Like")
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " '%" + strFieldValue + "%' " + strRightFlag + " ";
                            else
                                sStatement = sStatement + " " + strColumn + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " ";
                        }
                    }
                }

                // Every statement ends with this filter: last payment on or after 1 January of the
                // period year, no payment date, or exactly 01/01/1900. It starts with AND, so it
                // attaches to the WHERE clause or join condition built above.
                sStatement = sStatement + " AND (LAST_PAYMENT_DATE >= @STARTDATE  OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')";
                // bResult now reflects the employee query alone; the description lookups below do
                // not change it.
                bResult = dbconn.FillTable(sStatement, dbconn.dbTrans, dtbQry, dicParam);

                // Each returned employee gets its department translated, at two lookups per row.
                if (dtbQry != null && dtbQry.Rows.Count > 0)
                {
                    for (int idx = 0; idx < dtbQry.Rows.Count; idx++)
                    {
                        DataRow drwQry = dtbQry.Rows[idx];

                        // DetailObj is reused as the lookup argument, so the caller's object ends
                        // with ColumnName DEPARTMENT_CODE and the last row's code in FieldValue.
                        DetailObj.ColumnName = "DEPARTMENT_CODE";
                        DetailObj.FieldValue = (drwQry["DEPARTMENT_CODE"] != null && !string.IsNullOrEmpty(drwQry["DEPARTMENT_CODE"].ToString()) ? drwQry["DEPARTMENT_CODE"].ToString().Trim() : string.Empty);

                        // The code is overwritten in place with its description; a code with no
                        // match becomes an empty string.
                        drwQry["DEPARTMENT_CODE"] = GetDescriptionFromCode(DetailObj, dbconn);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bResult;
        }

        /// <summary>
        /// Maps a code value to its description. First, the CODE row whose CODE_COMPLETE1 or
        /// CODE_COMPLETE2 equals the column name supplies the category. Then COMPANY and
        /// OLD_COMPANY look up COMPANIES by code and return CompanyName, while any other column
        /// looks up CODE by category and code and returns DESC. Returns an empty string when the
        /// second lookup finds nothing; ErrMsg is not checked.
        /// </summary>
        public string GetDescriptionFromCode(ReportDetail DetailObj, DbConnect DbConn)
        {
            string strCategory = "";
            DataTable dtbCompany = new DataTable();
            DataTable dtbCode = new DataTable();

            // Normalises the caller's ColumnName in place, so " company " becomes "COMPANY" for
            // both the category match and the branch test.
            DetailObj.ColumnName = DetailObj.ColumnName.Trim().ToUpper();

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@COLUMNNAME", DetailObj.ColumnName);
            // Despite its name, @COMPANYCODE carries the code to translate in both branches.
            param.Add("@COMPANYCODE", DetailObj.FieldValue);

            // TOP 1 without ORDER BY takes whichever matching row the database returns first.
            string strSQL = "SELECT TOP 1 CATEGORY FROM CODE WHERE [CODE_COMPLETE1]=@COLUMNNAME OR [CODE_COMPLETE2]=@COLUMNNAME ";
            // strCategory starts as "" and is filled by reference with the category found.
            DbConn.ExecuteScalar(strSQL, DbConn.dbTrans, ref strCategory, param);
            // Added only once the category is known; the company branch does not use it.
            param.Add("@CATEGORY", strCategory);

            // Company columns are resolved through COMPANIES rather than the CODE table.
            if (DetailObj.ColumnName.Trim().ToUpper() == "COMPANY" || DetailObj.ColumnName.Trim().ToUpper() == "OLD_COMPANY")
            {
                strSQL = "SELECT COMPANYCODE, COMPANYNAME FROM COMPANIES WHERE COMPANYCODE=@COMPANYCODE ";
                bool bResult = DbConn.FillTable(strSQL, DbConn.dbTrans, dtbCompany, param);
                // No matching company gives an empty description rather than an exception.
                if (dtbCompany.Rows.Count == 0) return "";
                DataRow drwCompany = dtbCompany.Rows[0];
                return drwCompany["CompanyName"].ToString().Trim();
            }
            else
            {
                // Matches both category and code, so the same code in two categories resolves to
                // the one tied to this column.
                strSQL = "SELECT CODE, [DESC] FROM CODE WHERE CATEGORY=@CATEGORY AND CODE=@COMPANYCODE ";
                bool bResult = DbConn.FillTable(strSQL, DbConn.dbTrans, dtbCode, param);
                if (dtbCode.Rows.Count == 0) return "";
                DataRow drwCode = dtbCode.Rows[0];
                return drwCode["DESC"].ToString().Trim();
            }
        }

        /// <summary>
        /// Writes a field row's filter settings back to REPORTDETAIL, keyed by report and FIELDID:
        /// brackets, operator, value, connector, code flag, cycle and period range. Column name,
        /// type and header stay as they are. Returns the connection's result without checking
        /// ErrMsg.
        /// </summary>
        public bool UpdateReportDetailByQueryFilter(ReportDetail DetailObj, DbConnect DbConn)
        {
            bool bResult = false;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@LEFTFLAG", DetailObj.LeftFlag);
            param.Add("@OPERATEFLAG", DetailObj.OperateFlag);
            param.Add("@FIELDVALUE", DetailObj.FieldValue);
            param.Add("@RIGHTFLAG", DetailObj.RightFlag);
            param.Add("@CODEFLAG", DetailObj.CodeFlag);
            // Cycle, PeriodFrom and PeriodTo are read without checks, so they must be set on
            // DetailObj.
            param.Add("@CYCLE", DetailObj.Cycle.Code);
            param.Add("@PERIODFROM", DetailObj.PeriodFrom.Value);
            param.Add("@PERIODTO", DetailObj.PeriodTo.Value);
            param.Add("@RELTYPE", DetailObj.RelType);
            param.Add("@FIELDID", DetailObj.FieldId);
            param.Add("@REPORTID", DetailObj.ReportMain.ID);

            try
            {
                // Updates only the row matching both FIELDID and REPORTID; if none matches,
                // nothing changes.
                string strSQL = "UPDATE REPORTDETAIL SET LEFTFLAG=@LEFTFLAG, OPERATEFLAG=@OPERATEFLAG,FIELDVALUE=@FIELDVALUE,RIGHTFLAG=@RIGHTFLAG," +
                "CODEFLAG=@CODEFLAG,CYCLE=@CYCLE,PERIODFROM=@PERIODFROM,PERIODTO=@PERIODTO,RELTYPE=@RELTYPE WHERE FIELDID=@FIELDID AND REPORTID=@REPORTID";
                bResult = DbConn.ExecuteNonQuery(strSQL, DbConn.dbTrans, param);
            }
            finally
            {
                param = null;
            }
            return bResult;
        }

        /// <summary>
        /// Returns the next free FIELDID for a report: the highest existing FIELDID in REPORTDETAIL
        /// plus one, or 1 when the report has no rows. For example, field ids 1, 2 and 7 give 8.
        /// </summary>
        public int GetQueryExpertDetailFieldID(ReportDetail DetailObj, DbConnect DbConn)
        {
            int iFieldID = 1;

            DataTable dtbRptDtl = new DataTable();

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("ID", DetailObj.ReportMain.ID);

            try
            {
                // Whole rows are read in descending FIELDID order, but only the first row is used.
                string strSQL = "SELECT * FROM REPORTDETAIL WHERE REPORTID=@ID ORDER BY FIELDID DESC";
                bool bResult = DbConn.FillTable(strSQL, DbConn.dbTrans, dtbRptDtl, param);

                if (dtbRptDtl != null && dtbRptDtl.Rows.Count > 0)
                {
                    DataRow drwRptDtl = dtbRptDtl.Rows[0];
                    // The value passes through ToString and Convert.ToInt32, so a non-numeric
                    // FIELDID throws.
                    iFieldID =Convert.ToInt32(drwRptDtl["FIELDID"].ToString()) + 1;
                }
                

            }
            finally
            {
                dtbRptDtl = null;
                param = null;
            }
            return iFieldID;
        }

        /// <summary>
        /// Inserts one field row with all its settings except UserSQL. sFlag "TEMP" targets
        /// REPORTDETAIL; any other value targets REPORTDTL. ReportMain.User, Cycle, PeriodFrom and
        /// PeriodTo must be set on DetailObj.
        /// </summary>
        public bool InsertReportDetailTable(ReportDetail DetailObj, string sFlag, DbConnect DbConn)
        {
            bool bResult = false;
            string strSQL = string.Empty;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@REPORTID", DetailObj.ReportMain.ID);
            param.Add("@USERID", DetailObj.ReportMain.User.UserID);

            param.Add("@FIELDID", DetailObj.FieldId);
            param.Add("@TABLENAME", DetailObj.TableName);
            param.Add("@LEFTFLAG", DetailObj.LeftFlag);
            param.Add("@COLUMNNAME", DetailObj.ColumnName);
            param.Add("@COLUMNDESCR", DetailObj.ColumnDescr);
            param.Add("@HEADER", DetailObj.Header);
            param.Add("@OPERATEFLAG", DetailObj.OperateFlag);
            param.Add("@FIELDTYPE", DetailObj.FieldType);
            param.Add("@FIELDVALUE", DetailObj.FieldValue);
            param.Add("@RIGHTFLAG", DetailObj.RightFlag);
            param.Add("@CODEFLAG", DetailObj.CodeFlag);
            param.Add("@RELTYPE", DetailObj.RelType);
            param.Add("@WIDTH", DetailObj.Width);
            param.Add("@CYCLE", DetailObj.Cycle.Code);
            param.Add("@PERIODFROM", DetailObj.PeriodFrom.Value);
            // Placeholder names pair with the VALUES list as written (@PERIDTO for PERIODTO,
            // @COLUMNFLAG for COLUMNMFLAG), so renaming one side means renaming the other.
            param.Add("@PERIDTO", DetailObj.PeriodTo.Value);
            param.Add("@COLUMNFLAG", DetailObj.ColumnMFlag);
            param.Add("@DELFLAG", DetailObj.DelFlag);
            try
            {
                // The flag compare is exact and case-sensitive, so "temp" writes to REPORTDTL.
                if (sFlag == "TEMP")
                    strSQL = "INSERT INTO REPORTDETAIL ";
                else
                    strSQL = "INSERT INTO REPORTDTL ";

                strSQL += "(REPORTID,USERID,FIELDID,TABLENAME,LEFTFLAG,COLUMNNAME,COLUMNDESCR,HEADER,OPERATEFLAG,FIELDTYPE,FIELDVALUE,RIGHTFLAG,CODEFLAG,RELTYPE,WIDTH,CYCLE,PERIODFROM,PERIODTO,COLUMNMFLAG,DELFLAG) " +
                "VALUES (@REPORTID, @USERID, @FIELDID, @TABLENAME, @LEFTFLAG, @COLUMNNAME, @COLUMNDESCR, @HEADER, @OPERATEFLAG, @FIELDTYPE, @FIELDVALUE, @RIGHTFLAG, @CODEFLAG, @RELTYPE, @WIDTH, @CYCLE, @PERIODFROM, @PERIDTO, @COLUMNFLAG, @DELFLAG) ";

                bResult = DbConn.ExecuteNonQuery(strSQL, DbConn.dbTrans, param);
            }
            finally
            {
                param = null;
            }
            return bResult;
        }

        /// <summary>
        /// Removes a single REPORTDETAIL row by report and FIELDID. The remaining ids are not
        /// renumbered; SortFieldIDByReportID closes gaps.
        /// </summary>
        public bool DeleteReportCodeDetail(ReportDetail DetailObj, DbConnect DbConn)
        {
            bool bResult = false;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@REPORTID", DetailObj.ReportMain.ID);
            param.Add("@FIELDID", DetailObj.FieldId);

            try
            {
                string strsql = "DELETE FROM REPORTDETAIL WHERE REPORTID=@REPORTID AND FIELDID=@FIELDID";
                bResult = DbConn.ExecuteNonQuery(strsql, DbConn.dbTrans, param);


            }
            finally
            {
                param = null;
            }
            return bResult;
        }
        /// <summary>
        /// Inserts the REPORTMAIN header row with the id supplied by the caller, so the id must be
        /// chosen before the call. Returns the connection's result without checking ErrMsg.
        /// </summary>
        public bool InsertReportMainTable(ReportMain MainObj, DbConnect DbConn)
        {
            bool bResult = false;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@REPORTID", MainObj.ID);
            param.Add("@USERID", MainObj.User.UserID);
            param.Add("@REPORTNAME", MainObj.Name);
            param.Add("@REPORTDESCR", MainObj.Description);
            param.Add("@REPORTTYPE", MainObj.Type);
            param.Add("@ISSHARED", MainObj.IsShared);
            param.Add("@SELECTION", MainObj.Selection);

            try
            {

                string strsql = "INSERT INTO REPORTMAIN(REPORTID, USERID, REPORTNAME, REPORTDESCR, REPORTTYPE, ISSHARED, SELECTION) " +
                "VALUES (@REPORTID, @USERID, @REPORTNAME, @REPORTDESCR, @REPORTTYPE, @ISSHARED, @SELECTION); ";

                bResult = DbConn.ExecuteNonQuery(strsql, DbConn.dbTrans, param);
            }
            finally
            {
                param = null;
            }
            return bResult;

        }

        /// <summary>
        /// Returns an SQL fragment that starts with " and(", or "" when there is nothing to add or
        /// any step fails. Report ids below -1 select built-in filters by Name over the period
        /// month: ACTIVE, ALL, CONF, HIRE and TERM; any other name falls through to the stored
        /// rows. Stored ReportDtl rows become conditions on EMPLOYEE columns much as in
        /// OpenQueryReport, and the whole chain is wrapped in one pair of brackets.
        /// </summary>
        public string GetQueryCondition(ReportMain ReportObj, Period PeriodObj, DbConnect DbConn)
        {
            string strPeriodValue =PeriodObj.Value;
            // PeriodObj.Value must be yyyyMM: "202402" gives month "02" and year "2024". A shorter
            // or null value throws here, outside the try block.
            string strMonth = strPeriodValue.Substring(4, 2);
            string strYear = strPeriodValue.Substring(0, 4);
            DateTime dtFnfo = DateTime.Parse(strYear + "-" + strMonth + "-01");
            // Last day of the month via DaysInMonth: "202402" gives 2024-02-29 and "202404" gives
            // 2024-04-30.
            DateTime dtTnfo = DateTime.Parse(strYear + "-" + strMonth + "-" + DateTime.DaysInMonth(Convert.ToInt32(strYear), Convert.ToInt32(strMonth)));
           
            DataTable dt = new DataTable();
            string strTerms = string.Empty;
            // Only ids below -1 reach the built-in filters; -1 and above always read stored rows.
            if (ReportObj.ID < -1)
            {
                // ACTIVE keeps employees hired by the month end who were either still employed at
                // the month start or have no termination date. For "202402" that means HIRED_DATE
                // <= '02-29-2024' and either TERMINATION_DATE >= '02-01-2024' or NULL.
                if (ReportObj.Name == "ACTIVE")
                    return " AND ((HIRED_DATE <= '" + dtTnfo.ToString("MM-dd-yyyy") + "' AND TERMINATION_DATE >= '" + dtFnfo.ToString("MM-dd-yyyy") + "') OR (HIRED_DATE <= '" + dtTnfo.ToString("MM-dd-yyyy") + "' AND TERMINATION_DATE IS NULL ))";
                // ALL adds no condition.
                if (ReportObj.Name == "ALL")
                    return "";
                // CONF, HIRE and TERM keep rows whose confirmation, hire or termination date falls
                // inside the month, both ends included.
                if (ReportObj.Name == "CONF")
                    return " AND ((CONFIRM_DUE_DATE >= '" + dtFnfo.ToString("MM-dd-yyyy") + "') and (CONFIRM_DUE_DATE <= '" + dtTnfo.ToString("MM-dd-yyyy") + "'))";
                if (ReportObj.Name == "HIRE")
                    return " AND ((HIRED_DATE >= '" + dtFnfo.ToString("MM-dd-yyyy") + "') and (HIRED_DATE <= '" + dtTnfo.ToString("MM-dd-yyyy") + "' ))";
                if (ReportObj.Name == "TERM")
                    return " AND ((TERMINATION_DATE >= '" + dtFnfo.ToString("MM-dd-yyyy") + "') AND (TERMINATION_DATE <= '" + dtTnfo.ToString("MM-dd-yyyy") + "' ))";
            }

            // The key and the rewritten placeholder both come from GetParamSyntax(), so they
            // match.
            param = new Dictionary<string, object>();
            param.Add(DbConn.GetParamSyntax() + "ID", ReportObj.ID);

            String strSQl = "select * from ReportDtl where ReportId=@ID";
            strSQl = strSQl.Replace("@", DbConn.GetParamSyntax());
            try
            {

                // OpenTable loads the rows into DbConn.dbDataSet under the name ReportDtlTemp, and
                // the loop below reads them from there.
                DbConn.OpenTable(strSQl, "ReportDtlTemp", param);

                // With no rows, strTemp stays empty and the Substring at the end throws; the catch
                // turns that into an empty result.
                if (DbConn.dbDataSet.Tables["ReportDtlTemp"].Rows.Count == 0)
                {
                    strTerms = "";
                }
                string strTemp = string.Empty;
                int iCount = DbConn.dbDataSet.Tables["ReportDtlTemp"].Rows.Count;
                for (int idx = 0; idx < DbConn.dbDataSet.Tables["ReportDtlTemp"].Rows.Count; idx++)
                {
                    DataRow drwRDD = DbConn.dbDataSet.Tables["ReportDtlTemp"].Rows[idx];

                    // Only the field type is uppercased here. Column name and value keep their
                    // stored case, and no table name is read: every condition is written against
                    // EMPLOYEE.
                    string strLeftFlag = (drwRDD["LeftFlag"] != null && !string.IsNullOrEmpty(drwRDD["LeftFlag"].ToString()) ? drwRDD["LeftFlag"].ToString().Trim() : "");
                    string strColumnName = (drwRDD["ColumnName"] != null && !string.IsNullOrEmpty(drwRDD["ColumnName"].ToString()) ? drwRDD["ColumnName"].ToString().Trim() : "");
                    string strOperateFlag = (drwRDD["OperateFlag"] != null && !string.IsNullOrEmpty(drwRDD["OperateFlag"].ToString()) ? drwRDD["OperateFlag"].ToString().Trim() : "");
                    string strFieldType = (drwRDD["FieldType"] != null && !string.IsNullOrEmpty(drwRDD["FieldType"].ToString()) ? drwRDD["FieldType"].ToString().Trim().ToUpper() : "");
                    string strFieldValue = (drwRDD["FieldValue"] != null && !string.IsNullOrEmpty(drwRDD["FieldValue"].ToString()) ? drwRDD["FieldValue"].ToString().Trim() : "");
                    // Every DATETIME value is rewritten as MM-dd-yyyy. A value Convert.ToDateTime
                    // cannot read, the word NULL included, throws and yields "" through the catch.
                    if (strFieldType == "DATETIME")
                        strFieldValue = (drwRDD["FieldValue"] != null && !string.IsNullOrEmpty(drwRDD["FieldValue"].ToString()) ? Convert.ToDateTime(drwRDD["FieldValue"].ToString().Trim()).ToString("MM-dd-yyyy") : "01/01/1900");
                    // Quotes are doubled after the date conversion, so the rewritten value is what
                    // gets escaped.
                    strFieldValue = strFieldValue.Replace("'", "''");
                    string strRightFlag = (drwRDD["RightFlag"] != null && !string.IsNullOrEmpty(drwRDD["RightFlag"].ToString()) ? drwRDD["RightFlag"].ToString().Trim() : "");
                    string strRelType = (drwRDD["RelType"] != null && !string.IsNullOrEmpty(drwRDD["RelType"].ToString()) ? drwRDD["RelType"].ToString().Trim() : "");
                    if (strRelType == "---") strRelType = " ";
                    // The table name is passed empty, so only the column name is checked. The
                    // value is checked as a number for every type other than the text and date
                    // types unless the operator is Like, including rows with an empty field type.
                    CheckCriteria(strLeftFlag, "", strColumnName, strOperateFlag, strRightFlag,
                        strFieldType != "NVARCHAR" && strFieldType != "VARCHAR" && strFieldType != "CHAR" && strFieldType != "NCHAR" && strFieldType != "DATETIME" && strOperateFlag != "Like" ? strFieldValue : null);
                    // Only criterion: prefixed with " and " and closed without a connector. Dates
                    // are quoted like text but never take the Like form.
                    if (idx == 0 && iCount == 1)
                    {
                        if (strFieldType == "NVARCHAR" || strFieldType == "VARCHAR" ||
                        strFieldType == "CHAR" || strFieldType == "NCHAR")
                        {
                            if (strOperateFlag == "Like")
                            {
                                strTemp = strTemp + " and " + strLeftFlag + " EMPLOYEE." + strColumnName + " " +
                                strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " ";
                            }
                            else
                            {
                                strTemp = strTemp + " and " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag +
                                    " " + "'" + strFieldValue + "'" + " " + strRightFlag + " ";
                            }


                        }
                        else if (strFieldType == "DATETIME")
                        {
                            strTemp = strTemp + " and " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag +
                                    " " + "'" + strFieldValue + "'" + " " + strRightFlag + " ";
                        }
                        else
                        {
                            if (strOperateFlag == "Like")
                            {
                                strTemp = strTemp + " and " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag +
                                    " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " ";
                            }
                            else
                            {
                                strTemp = strTemp + " and " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag +
                                    " " + strFieldValue + " " + strRightFlag + " ";
                            }
                        }
                    }
                    // First of several rows: " and " and then the condition with its RelType.
                    if (idx == 0 && iCount > 1 && idx != (iCount - 1))
                    {
                        if (strFieldType == "NVARCHAR" || strFieldType == "VARCHAR" || strFieldType == "DATETIME" ||
                        strFieldType == "CHAR" || strFieldType == "NCHAR")
                        {
                            if (strOperateFlag == "Like")
                            {
                                strTemp = strTemp + " and " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                            }
                            else
                            {
                                strTemp = strTemp + " and " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + "'" + strFieldValue + "'" + " " + strRightFlag + " " + strRelType + " ";
                            }


                        }
                        else
                        {
                            if (strOperateFlag == "Like")
                            {
                                strTemp = strTemp + " and " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                            }
                            else
                            {
                                strTemp = strTemp + " and " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                            }
                        }
                    }


                    // Middle rows: condition plus connector, with no leading "and".
                    if (idx != 0 && idx != (iCount - 1))
                    {
                        if (strFieldType == "NVARCHAR" || strFieldType == "VARCHAR" || strFieldType == "DATETIME" ||
                        strFieldType == "CHAR" || strFieldType == "NCHAR")
                        {

                            if (strOperateFlag == "Like")
                            {
                                strTemp = strTemp + " " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                            }
                            else
                            {
                                strTemp = strTemp + " " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + "'" + strFieldValue + "'" + " " + strRightFlag + " " + strRelType + " ";
                            }



                        }
                        else
                        {
                            if (strOperateFlag == "Like")
                            {
                                strTemp = strTemp + " " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                            }
                            else
                            {
                                strTemp = strTemp + " " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                            }
                        }
                    }
                    // Last row: no RelType is appended, whatever the row stores.
                    if (idx != 0 && idx == (iCount - 1))
                    {
                        if (strFieldType == "NVARCHAR" || strFieldType == "VARCHAR" || strFieldType == "DATETIME" ||
                        strFieldType == "CHAR" || strFieldType == "NCHAR")
                        {
                            if (strOperateFlag == "Like")
                            {
                                strTemp = strTemp + " " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " ";
                            }
                            else
                            {
                                strTemp = strTemp + " " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + "'" + strFieldValue + "'" + " " + strRightFlag + " ";
                            }
                        }
                        else
                        {
                            if (strOperateFlag == "Like")
                            {
                                strTemp = strTemp + " " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " ";
                            }
                            else
                            {
                                strTemp = strTemp + " " + strLeftFlag + " EMPLOYEE." + strColumnName + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " ";
                            }
                        }
                    }
                }
                // Keeps the first four characters " and" and brackets everything after the fifth.
                // A single row gives " and  EMPLOYEE.AGE > 30  ", which becomes " and(
                // EMPLOYEE.AGE > 30  )".
                strTerms = strTemp.Substring(0, 4) + "(" + strTemp.Substring(5, strTemp.Length - 5) + ")";
            }
            catch
            {
                strTerms = "";
            }
            return strTerms;
        }

        /// <summary>
        /// Same copy as ImportToRptDtlTable without the UserSQL column, sent as separate
        /// statements. With "IN", the insert into REPORTDTL runs, then the delete of DELFLAG '1'
        /// rows from REPORTDETAIL; otherwise a single insert into REPORTDETAIL runs. bResult holds
        /// only the last statement's result, and ErrMsg is not checked.
        /// </summary>
        public bool ImportToReportDtlTable(ReportDetail DetailObj, string sType, DbConnect DbConn)
        {
            string sSql = "";
            bool bResult = false;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@REPORTID", DetailObj.ReportMain.ID);

            try
            {
                if (sType == "IN")
                {
                    sSql = "INSERT INTO REPORTDTL (REPORTID, FIELDID, USERID," +
               "TABLENAME, LEFTFLAG, COLUMNNAME, COLUMNDESCR, " +
               "HEADER, " +
               "OPERATEFLAG, FIELDTYPE, FIELDVALUE, RIGHTFLAG, CODEFLAG, RELTYPE, " +
               "WIDTH, CYCLE, PERIODFROM, PERIODTO, COLUMNMFLAG, DELFLAG)" +
               "SELECT " +
               "REPORTID, FIELDID, USERID, " +
               "TABLENAME, LEFTFLAG, COLUMNNAME, COLUMNDESCR, " +
               "HEADER, " +
               "OPERATEFLAG, " +
               "FIELDTYPE, FIELDVALUE, RIGHTFLAG, CODEFLAG, RELTYPE, WIDTH, " +
               "CYCLE, PERIODFROM, PERIODTO, COLUMNMFLAG, DELFLAG " +
               "FROM REPORTDETAIL WHERE DELFLAG='0' and REPORTID=@REPORTID;";

                    bResult = DbConn.ExecuteNonQuery(sSql, DbConn.dbTrans, param);

                    // Runs after the copy; the copy already excludes flagged rows, so this only
                    // removes them from REPORTDETAIL.
                    sSql = "DELETE FROM REPORTDETAIL WHERE DELFLAG='1' and REPORTID=@REPORTID;";

                    bResult = DbConn.ExecuteNonQuery(sSql, DbConn.dbTrans, param);
                }
                else
                {
                    sSql = "INSERT INTO REPORTDETAIL (REPORTID, FIELDID, USERID, TABLENAME, " +
                "LEFTFLAG, COLUMNNAME, COLUMNDESCR, HEADER, OPERATEFLAG, FIELDTYPE, FIELDVALUE, RIGHTFLAG, " +
                "CODEFLAG, RELTYPE, WIDTH, CYCLE, PERIODFROM, PERIODTO, COLUMNMFLAG, DELFLAG)" +
                "SELECT REPORTID, FIELDID, USERID, TABLENAME, LEFTFLAG, COLUMNNAME, COLUMNDESCR, HEADER, " +
                "OPERATEFLAG, FIELDTYPE, FIELDVALUE, RIGHTFLAG, CODEFLAG, RELTYPE, WIDTH, CYCLE, "+
                "PERIODFROM, PERIODTO, COLUMNMFLAG, DELFLAG " +
                "FROM REPORTDTL WHERE REPORTID=@REPORTID AND DELFLAG='0'";
                    bResult = DbConn.ExecuteNonQuery(sSql, DbConn.dbTrans, param);
                }
            }
            finally
            {
                param = null;
            }
            return bResult;
        }

        /// <summary>
        /// Returns a DataSet holding one table of BATCH rows for the cycle and period, empty when
        /// none match.
        /// </summary>
        public DataSet GetBatchByPeriodAndCycle(Period PeriodObj, Cycle CycleObj, DbConnect DbConn)
        {
            DataSet dstRpt = new DataSet();

            DataTable dtbBath = new DataTable();

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@CYCLE", CycleObj.Code);
            param.Add("@PERIOD", PeriodObj.Value);
            try
            {
                string strSQL = "SELECT * FROM BATCH WHERE CYCLE=@CYCLE AND PERIOD=@PERIOD";
                bool bResult = DbConn.FillTable(strSQL, DbConn.dbTrans, dtbBath, param);

                // The DataSet keeps its own reference to the filled table.
                dstRpt.Tables.Add(dtbBath);
            }
            finally
            {
                param = null;
                // Nulling the local does not affect the table already added to the DataSet.
                dtbBath = null;
            }
            return dstRpt;
        }

        /// <summary>
        /// Same as GetBatchByPeriodAndCycle, but BATCH_GROUP must also equal sBatchID; the rows
        /// returned are whole BATCH rows.
        /// </summary>
        public DataSet GetReportIDByBatchID(string sBatchID, Cycle CycleObj, Period PeriodObj, DbConnect DbConn)
        {
            DataSet dstRpt = new DataSet();

            DataTable dtbBath = new DataTable();

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@BATCH_GROUP", sBatchID);
            param.Add("@CYCLE", CycleObj.Code);
            param.Add("@PERIOD", PeriodObj.Value);

            try
            {
                string strSQL = "SELECT * FROM BATCH WHERE BATCH_GROUP=@BATCH_GROUP AND CYCLE=@CYCLE AND PERIOD=@PERIOD";
                bool bResult = DbConn.FillTable(strSQL, DbConn.dbTrans, dtbBath, param);

                dstRpt.Tables.Add(dtbBath);
            }
            finally
            {
                dtbBath = null;
                param = null;
            }
            return dstRpt;
        }

        /// <summary>
        /// Searches REPORTCODE_M for active SG codes of a code type whose CODE or DESCRIPTION
        /// contains the text in CodeObj.Allowance.Code. Each code's column length is read from
        /// INFORMATION_SCHEMA. The code type picks the table whose columns are measured.
        /// </summary>
        public DataSet GetQueryReportCodeM(ReportCodeMaster CodeObj, bool bEmpServ, DbConnect DbConn)
        {
            string strSQL = string.Empty;
            string strTable = string.Empty;

            DataSet dstRpt = new DataSet();
            DataTable dtbCodeM = new DataTable();

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@CODE", CodeObj.Allowance.Code);
            param.Add("@CODETYPE", CodeObj.CodeType);

            try
            {
                // Maps each code type to the table whose matching column supplies the maximum
                // character length.
                switch (CodeObj.CodeType)
                {
                   case "EMP" :
                        strTable = "EMPLOYEE";
                        break;

                    case "PROS":
                        strTable = "EMP_PROS";
                        break;

                    case "TRX":
                        strTable = "P_HTRX";
                        break;

                    case "MISC":
                        strTable = "EMPMISC";
                        break;

                    case "EPMT":
                        strTable = "EMPLOYMT";
                        break;

                    case "EMSV":
                        strTable = "EMPSERV";
                        break;

                    case "ALW":
                        strTable = "EMP_ALW";
                        break;

                    case "FAMY":
                        strTable = "FAMILY";
                        break;

                    // An unknown code type gives an empty table name, so no INFORMATION_SCHEMA row
                    // matches and LENGTH falls back to 10.
                    default:
                        strTable = "";
                        break;
                }
                param.Add("@TABLENAME", strTable);

                // Without bEmpServ, only rows of the given type are returned, measured against
                // that table alone. COALESCE turns a missing column, or a NULL length as for
                // numeric columns, into 10.
                if (!bEmpServ)
                    strSQL = "SELECT ID, CODE, DESCRIPTION, HEADER, DATATYPE, COALESCE((SELECT CHARACTER_MAXIMUM_LENGTH CHAR_LEN FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME=@TABLENAME AND COLUMN_NAME = M.CODE), 10) [LENGTH] FROM REPORTCODE_M M WHERE CODETYPE=@CODETYPE AND COUNTRY='SG' AND ISUSING = '1' AND (CODE LIKE '%' + @CODE + '%' OR DESCRIPTION LIKE '%' + @CODE + '%')";
                else
                    strSQL = "SELECT MAX(ID) ID, CODE, DESCRIPTION, HEADER, MIN(DATATYPE) DATATYPE, COALESCE((SELECT MAX(CHARACTER_MAXIMUM_LENGTH) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME IN (@TABLENAME, 'EMPSERV') AND COLUMN_NAME = M.CODE), 10) [LENGTH] FROM REPORTCODE_M M WHERE (CODETYPE=@CODETYPE OR CODETYPE='EMSV') AND COUNTRY='SG' AND ISUSING = '1' AND (CODE LIKE '%' + @CODE + '%' OR DESCRIPTION LIKE '%' + @CODE + '%') GROUP BY CODE, [DESCRIPTION], HEADER ORDER BY CODE ";
                // With bEmpServ, EMSV rows join the search. Rows sharing CODE, DESCRIPTION and
                // HEADER collapse into one, keeping the largest ID, the smallest DATATYPE and the
                // largest length found in either table, ordered by CODE.
                bool bResult = DbConn.FillTable(strSQL, DbConn.dbTrans, dtbCodeM, param);
                dstRpt.Tables.Add(dtbCodeM);
            }
            finally
            {
                param = null;
                dtbCodeM = null;
            }
            return dstRpt;
        }

        /// <summary>
        /// Lists active SG codes of types EMP and EMSV with a derived TABLENAME (EMPLOYEE for EMP,
        /// EMPSERV otherwise) and column length, sorted by a caller-chosen column and direction.
        /// </summary>
        public DataSet GetQueryReportCodeM_Sort(string SortField, string SortDirect, DbConnect DbConn)
        {
            DataSet dstRpt = new DataSet();

            DataTable dtbCodeM = new DataTable();

            Dictionary<string, object> param = new Dictionary<string, object>();

            string[] arrSortFields = { "ID", "CODE", "DESCRIPTION", "HEADER", "DATATYPE", "TABLENAME", "LENGTH" };
            // The sort column is always one of the seven listed names, otherwise CODE: "
            // description " becomes DESCRIPTION, while "SALARY" or null becomes CODE.
            string strSortField = (SortField != null && Array.IndexOf(arrSortFields, SortField.Trim().ToUpper()) >= 0) ? SortField.Trim().ToUpper() : "CODE";
            // Direction is DESC only for "desc" in any case and with any surrounding spaces;
            // anything else, null included, sorts ascending.
            string strSortType = (SortDirect != null && SortDirect.Trim().ToUpper() == "DESC") ? "DESC" : "ASC";

            // The chosen name is placed in brackets in ORDER BY, so it may also name the LENGTH
            // and TABLENAME aliases.
            string strSQL = "SELECT ID, CODE, DESCRIPTION, HEADER, DATATYPE, (CASE WHEN M.CODETYPE='EMP' THEN 'EMPLOYEE' ELSE 'EMPSERV' END) TABLENAME, COALESCE((SELECT CHARACTER_MAXIMUM_LENGTH CHAR_LEN FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = (CASE WHEN M.CODETYPE='EMP' THEN 'EMPLOYEE' ELSE 'EMPSERV' END) AND COLUMN_NAME = M.CODE), 10) [LENGTH] FROM REPORTCODE_M M WHERE (CODETYPE = 'EMP' OR CODETYPE='EMSV') AND COUNTRY = 'SG' AND ISUSING = '1' ORDER BY [" + strSortField + "] " + strSortType;

            try
            {
                bool bResult = DbConn.FillTable(strSQL, DbConn.dbTrans, dtbCodeM, param);

                dstRpt.Tables.Add(dtbCodeM);
            }
            finally
            {
                param = null;
                dtbCodeM = null;
            }
            return dstRpt;
        }

        /// <summary>
        /// Returns the single REPORTCODE_M row with the given ID, with all its columns plus the
        /// derived TABLENAME and LENGTH; an unknown ID gives an empty table.
        /// </summary>
        public DataSet GetQueryExpertReportCodeM_ID(ReportCodeMaster CodeObj, DbConnect DbConn)
        {
            DataSet dstRpt = new DataSet();

            DataTable dtbCodeM = new DataTable();

            Dictionary<string, object> paramCodeM = new Dictionary<string, object>();
            paramCodeM.Add("ID", CodeObj.ID);

            try
            {
                
                DbConn.FillTable("SELECT *, (CASE WHEN M.CODETYPE='EMP' THEN 'EMPLOYEE' ELSE 'EMPSERV' END) TABLENAME, COALESCE((SELECT CHARACTER_MAXIMUM_LENGTH CHAR_LEN FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = (CASE WHEN M.CODETYPE='EMP' THEN 'EMPLOYEE' ELSE 'EMPSERV' END) AND COLUMN_NAME = M.CODE), 10) [LENGTH] FROM REPORTCODE_M M WHERE ID=@ID ", DbConn.dbTrans, dtbCodeM, paramCodeM);

                dstRpt.Tables.Add(dtbCodeM);
            }
            finally
            {
                dtbCodeM = null;
                param = null;
            }
            return dstRpt;
        }

        /// <summary>
        /// Fetches one field row by report and FIELDID. It looks in ReportDtl first and, when that
        /// finds nothing, in ReportDetail, filling the same table. The returned table is empty when
        /// neither holds the row.
        /// </summary>
        public DataTable GetQueryExpertDtl(ReportDetail DetailObj, DbConnect DbConn)
        {
            DataTable dtbDtl = new DataTable();

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("REPORTID", DetailObj.ReportMain.ID);
            param.Add("FIELDID", DetailObj.FieldId);
            string strRPTDTL = "SELECT * FROM ReportDtl WHERE ReportId = @REPORTID AND FIELDID = @FIELDID ";
            strRPTDTL.Replace("@", DbConn.GetParamSyntax());
            DbConn.FillTable(strRPTDTL, DbConn.dbTrans, dtbDtl, param);
            // Takes the first row when there is one; the fallback below depends on this being
            // null.
            DataRow dr = (dtbDtl != null && dtbDtl.Rows.Count > 0 ? dtbDtl.Rows[0] : null);

            if (dr == null)
            {
                string strRPTDet = "SELECT * FROM ReportDetail WHERE ReportId = @REPORTID AND FIELDID = @FIELDID ";
                strRPTDet.Replace("@", DbConn.GetParamSyntax());
                // The second fill targets the same DataTable, which is still empty at this point,
                // so the result holds rows from one table only.
                DbConn.FillTable(strRPTDet, DbConn.dbTrans, dtbDtl, param);
                dr = (dtbDtl != null && dtbDtl.Rows.Count > 0 ? dtbDtl.Rows[0] : null);
            }

            return dtbDtl;
        }

        /// <summary>
        /// Every REPORTDTL row of the report, unordered, with a reported error raised as an
        /// exception.
        /// </summary>
        public DataTable LoadByReportMainID(ReportMain reportmain, DbConnect dbconn)
        {
            DataTable dtbResult = new DataTable();
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"ReportID",reportmain.ID}
            };
            string strSQL = "SELECT * FROM ReportDTL WHERE REPORTID =@ReportID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans,dtbResult,param);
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
                param = null;
            }
            return dtbResult;
        }
        /// <summary>
        /// Every REPORTDETAIL row of the report, unordered, with a reported error raised as an
        /// exception.
        /// </summary>
        public DataTable LoadReportDetailID(ReportMain reportmain, DbConnect dbconn)
        {
            DataTable dtbResult = new DataTable();
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"ReportID",reportmain.ID}
            };
            string strSQL = "SELECT * FROM REPORTDETAIL WHERE REPORTID =@ReportID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dtbResult, param);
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
                param = null;
            }
            return dtbResult;
        }

        /// <summary>
        /// All REPORTDTL rows of a report without an ErrMsg check; empty when the report has none.
        /// </summary>
        public DataTable GetQueryExpertDtl_ID(ReportDetail DetailObj, DbConnect DbConn)
        {
            DataTable dtbDtl = new DataTable();

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@REPORTID", DetailObj.ReportMain.ID);

            try
            {
                DbConn.FillTable("SELECT * FROM REPORTDTL WHERE REPORTID=@REPORTID ", DbConn.dbTrans, dtbDtl, param);
            }
            finally
            {
                param = null;
            }
            return dtbDtl;
        }

        /// <summary>
        /// Builds and runs the same criteria query as OpenQueryReport but returns the rows. When it
        /// returns, the DataSet holds exactly one table, which is empty if the criteria cannot be
        /// read or there are none. Differences: table names are uppercased, the start date is
        /// written into the SQL text, SEX reads Male or Female, no AGE column is selected, and
        /// department codes go through GetDescriptionFromCodeDetail.
        /// </summary>
        public System.Data.DataSet GetQueryReport(ReportDetail DetailObj, Period PeriodObj, DbConnect DbConn)
        {
            DataSet dsRpt = new DataSet();

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@REPORTID", DetailObj.ReportMain.ID);
            param.Add("@PERIOD", PeriodObj.Value);

            // Same fallback as OpenQueryReport: an empty period uses the current yyyyMM, and only
            // the year is used.
            string strPeriod = (!string.IsNullOrEmpty(PeriodObj.Value) ? PeriodObj.Value : DateTime.Now.Year.ToString() + (DateTime.Now.Month.ToString()).PadLeft(2, '0'));
            string strYear = strPeriod.Substring(0, 4);
            DateTime dtmYear = Convert.ToDateTime("01/01/" + strYear);

            DataTable dtbRpt = new DataTable();
            string sSql = "SELECT * FROM REPORTDTL WHERE REPORTID=@REPORTID";
            // bFillTable records the employee query's result but does not affect what is returned.
            bool bFillTable = true;

            DataTable dtbQry = new DataTable();

            // A failed or empty criteria read skips straight to returning the empty query table.
            if (DbConn.FillTable(sSql, DbConn.dbTrans, dtbRpt, param))
            {
                if (dtbRpt.Rows.Count > 0)
                {
                    // The criteria below start with WHERE after this join, exactly as in
                    // OpenQueryReport.
                    string sStatement = "SELECT DISTINCT EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME, CONVERT(VARCHAR(12), EMPLOYEE.DOB,103) DOB, " +
                    "EMPLOYEE.DEPARTMENT_CODE,CASE WHEN EMPLOYEE.SEX='M' THEN 'Male' ELSE 'Female' END SEX, CONVERT(VARCHAR(12), EMPLOYEE.HIRED_DATE, 103) HIRED_DATE, " +
                    "CONVERT(VARCHAR(12), EMPLOYEE.TERMINATION_DATE,103) TERMINATION_DATE FROM EMPLOYEE " +
                    "INNER JOIN EMPSERV ON (EMPSERV.EMP_NO = EMPLOYEE.EMP_NO AND EMPSERV.PERIOD=@PERIOD) ";

                    int iCount = dtbRpt.Rows.Count;
                    for (int idx = 0; idx < dtbRpt.Rows.Count; idx++)
                    {
                        DataRow drwRD = dtbRpt.Rows[idx];

                        string strLeftFlag = (drwRD["LeftFlag"] != null && !string.IsNullOrEmpty(drwRD["LeftFlag"].ToString()) ? drwRD["LeftFlag"].ToString().Trim() : "");
                        string strColumnName = (drwRD["ColumnName"] != null && !string.IsNullOrEmpty(drwRD["ColumnName"].ToString()) ? drwRD["ColumnName"].ToString().Trim().ToUpper() : "");
                        string strOperateFlag = (drwRD["OperateFlag"] != null && !string.IsNullOrEmpty(drwRD["OperateFlag"].ToString()) ? drwRD["OperateFlag"].ToString().Trim() : "");
                        string strFieldType = (drwRD["FieldType"] != null && !string.IsNullOrEmpty(drwRD["FieldType"].ToString()) ? drwRD["FieldType"].ToString().Trim().ToUpper() : "");
                        string strFieldValue = (drwRD["FieldValue"] != null && !string.IsNullOrEmpty(drwRD["FieldValue"].ToString()) ? drwRD["FieldValue"].ToString().Trim().ToUpper() : "");
                        string strRightFlag = (drwRD["RightFlag"] != null && !string.IsNullOrEmpty(drwRD["RightFlag"].ToString()) ? drwRD["RightFlag"].ToString().Trim() : "");
                        string strRelType = (drwRD["RelType"] != null && !string.IsNullOrEmpty(drwRD["RelType"].ToString()) ? drwRD["RelType"].ToString().Trim() : "");
                        // The table name is uppercased here, unlike in OpenQueryReport.
                        string strTableName = (drwRD["TableName"] != null && !string.IsNullOrEmpty(drwRD["TableName"].ToString()) ? drwRD["TableName"].ToString().Trim().ToUpper() : "EMPLOYEE");

                        strRelType = (strRelType == "---" ? " " : strRelType);

                        // Dates other than NULL and empty become MM-dd-yyyy from the raw column;
                        // an unreadable date throws.
                        if (strFieldType == "DATETIME" && strFieldValue != "NULL" && strFieldValue != "")
                            strFieldValue = (drwRD["FieldValue"] != null && !string.IsNullOrEmpty(drwRD["FieldValue"].ToString()) ? Convert.ToDateTime(drwRD["FieldValue"].ToString().Trim()).ToString("MM-dd-yyyy") : "01/01/1900");

                        strFieldValue = strFieldValue.Replace("'", "''");
                        // Same validation as OpenQueryReport; a rejected row throws before any
                        // query runs.
                        CheckCriteria(strLeftFlag, strTableName, strColumnName, strOperateFlag, strRightFlag,
                            (strFieldType == "INT" || strFieldType == "FLOAT") && strOperateFlag != "Like" ? strFieldValue : null);

                        if (idx == 0 && iCount == 1)
                        {
                            if (strFieldType == "NVARCHAR" || strFieldType == "VARCHAR" || strFieldType == "CHAR" ||
                            strFieldType == "NCHAR" || strFieldType == "DATETIME")
                            {
                                // In the only-row text case, Like is matched in any case; every
                                // other branch needs the exact spelling "Like".
                                if (strOperateFlag.ToUpper() == "LIKE")
                                {
                                    sStatement = sStatement + " where " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag +
                                        " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " ";
                                }
                                else if (strFieldType == "DATETIME" && !string.IsNullOrEmpty(strFieldValue) && strFieldValue.ToUpper() == "NULL")
                                {
                                    if(strOperateFlag == "=")
                                        sStatement = sStatement + " WHERE " + strLeftFlag + " " + strTableName + "." + strColumnName + " IS NULL " + strRightFlag + " " + strRelType + " ";
                                    else
                                        sStatement = sStatement + " WHERE " + strLeftFlag + " " + strTableName + "." + strColumnName + " IS NOT NULL " + strRightFlag + " " + strRelType + " ";
                                }
                                else
                                {
                                    sStatement = sStatement + " where " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag +
                                        " " + "'" + strFieldValue + "'" + " " + strRightFlag + " ";

                                }
                            }
                            else if (strFieldType == "INT" || strFieldType == "FLOAT")
                            {
                                // Empty numbers default to 0 after validation. A lone numeric
                                // criterion is appended with AND, extending the EMPSERV join
                                // condition.
                                if (string.IsNullOrEmpty(strFieldValue)) strFieldValue = "0";
                                if (strOperateFlag == "Like")
                                {
                                    sStatement = sStatement + " AND " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag +
                                    " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                                }
                                else
                                {
                                    sStatement = sStatement + " AND " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag +
                                        " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                                }
                            }

                            else
                            {
                                if (strOperateFlag == "Like")
                                {
                                    sStatement = sStatement + " where " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag +
                                        " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " ";
                                }
                                else
                                {
                                    sStatement = sStatement + " where " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag +
                                        " " + strFieldValue + " " + strRightFlag + " ";
                                }

                            }

                        }
                        // First of several rows: WHERE plus the condition and its RelType.
                        if (idx == 0 && iCount > 1 && idx != (iCount - 1))
                        {
                            if (strFieldType == "NVARCHAR" || strFieldType == "VARCHAR" || strFieldType == "CHAR" ||
                            strFieldType == "DATETIME" || strFieldType == "NCHAR")
                            {
                                if (strOperateFlag == "Like")
                                {
                                    sStatement = sStatement + " where " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                                }
                                else if (strFieldType == "DATETIME" && !string.IsNullOrEmpty(strFieldValue) && strFieldValue.ToUpper() == "NULL")
                                {
                                    if (strOperateFlag == "=")
                                        sStatement = sStatement + " where " + strLeftFlag + " " + strTableName + "." + strColumnName + " IS NULL " + strRightFlag + " " + strRelType + " ";
                                    else
                                        sStatement = sStatement + " where " + strLeftFlag + " " + strTableName + "." + strColumnName + " IS NOT NULL " + strRightFlag + " " + strRelType + " ";
                                }
                                else
                                {
                                    sStatement = sStatement + " where " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'" + strFieldValue + "'" + " " + strRightFlag + " " + strRelType + " ";
                                }

                            }
                            else if (strFieldType == "INT" || strFieldType == "FLOAT")
                            {
                                if (string.IsNullOrEmpty(strFieldValue)) strFieldValue = "0";
                                if (strOperateFlag == "Like")
                                {
                                    sStatement = sStatement + " WHERE " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                                }
                                else
                                {
                                    if (idx == 0)
                                        sStatement = sStatement + " WHERE " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                                    else
                                        sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                                }
                            }

                            else
                            {
                                if (strOperateFlag == "Like")
                                {
                                    sStatement = sStatement + " where " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                                }
                                else
                                {
                                    sStatement = sStatement + " where " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                                }

                            }

                        }


                        // Middle rows: condition and connector only.
                        if (idx != 0 && idx != (iCount - 1))
                        {
                            if (strFieldType == "NVARCHAR" || strFieldType == "VARCHAR" || strFieldType == "DATETIME" || strFieldType == "CHAR" || strFieldType == "NCHAR")
                            {
                                if (strOperateFlag == "Like")
                                {
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                                }
                                else if (strFieldType == "DATETIME" && !string.IsNullOrEmpty(strFieldValue) && strFieldValue.ToUpper() == "NULL")
                                {
                                    if (strOperateFlag == "=")
                                        sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " IS NULL " + strRightFlag + " " + strRelType + " ";
                                    else
                                        sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " IS NOT NULL " + strRightFlag + " " + strRelType + " ";
                                }
                                else
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'" + strFieldValue + "'" + " " + strRightFlag + " " + strRelType + " ";
                            }
                            else if (strFieldType == "INT" || strFieldType == "FLOAT")
                            {
                                if (string.IsNullOrEmpty(strFieldValue)) strFieldValue = "0";
                                if (strOperateFlag == "Like")
                                {
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                                }
                                else
                                {
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                                }


                            }

                            else
                            {
                                if (strOperateFlag == "Like")
                                {
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                                }
                                else
                                {
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                                }
                            }
                        }
                        // Last row: the text, Like and other-type forms drop RelType; the date
                        // NULL and numeric forms keep it.
                        if (idx != 0 && idx == (iCount - 1))
                        {

                            if (strFieldType == "NVARCHAR" || strFieldType == "VARCHAR" || strFieldType == "DATETIME" || strFieldType == "CHAR" || strFieldType == "NCHAR")
                            {

                                if (strOperateFlag == "Like")
                                {
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " ";
                                }
                                else if (strFieldType == "DATETIME" && !string.IsNullOrEmpty(strFieldValue) && strFieldValue.ToUpper() == "NULL")
                                {
                                    if (strOperateFlag == "=")
                                        sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " IS NULL " + strRightFlag + " " + strRelType + " ";
                                    else
                                        sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " IS NOT NULL " + strRightFlag + " " + strRelType + " ";
                                }
                                else
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'" + strFieldValue + "'" + " " + strRightFlag + " ";
                            }
                            else if (strFieldType == "INT" || strFieldType == "FLOAT")
                            {
                                if (string.IsNullOrEmpty(strFieldValue)) strFieldValue = "0";
                                if (strOperateFlag == "Like")
                                {
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " " + strRelType + " ";
                                }
                                else
                                {
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " " + strRelType + " ";
                                }
                            }

                            else
                            {
                                if (strOperateFlag == "Like")
                                {
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + "'%" + strFieldValue + "%'" + " " + strRightFlag + " ";
                                }
                                else
                                {
                                    sStatement = sStatement + " " + strLeftFlag + " " + strTableName + "." + strColumnName + " " + strOperateFlag + " " + strFieldValue + " " + strRightFlag + " ";
                                }
                            }
                        }
                    }
                    try
                    {
                        // The start of the period year is written into the SQL as 'MM-dd-yyyy',
                        // for example '01-01-2024'; the other values stay parameters.
                        sStatement = sStatement + " AND (LAST_PAYMENT_DATE >= '" + dtmYear.ToString("MM-dd-yyyy") + "'  OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')";
                        bFillTable = DbConn.FillTable(sStatement, DbConn.dbTrans, dtbQry, param);
                    }
                    finally
                    {
                        // The local param is released once the query has run; the lookups below
                        // build their own dictionaries.
                        param = null;
                    }

                    if (dtbQry != null && dtbQry.Rows.Count > 0)
                    {
                        for (int idx = 0; idx < dtbQry.Rows.Count; idx++)
                        {
                            DataRow drwQry = dtbQry.Rows[idx];

                            // A new ReportDetail per row leaves the caller's object unchanged,
                            // since only the local reference is reassigned.
                            DetailObj = new ReportDetail();

                            DetailObj.ColumnName = "DEPARTMENT_CODE";
                            // A DBNull department code becomes an empty string before the lookup.
                            DetailObj.FieldValue = drwQry["DEPARTMENT_CODE"].ToString().Trim();


                            // Replaces the code with its description, or with an empty string when
                            // no match exists.
                            drwQry["DEPARTMENT_CODE"] = GetDescriptionFromCodeDetail(DetailObj, DbConn).ToString();


                        }
                    }



                }
            }
            // Added on every path that reaches here, so callers can read Tables[0] without a count
            // check.
            dsRpt.Tables.Add(dtbQry);

            return dsRpt;
        }

        /// <summary>
        /// Lists the FIELDIDs of a report's live REPORTDETAIL rows on one side of
        /// DetailObj.FieldId, nearest first. "TOP" returns the lower ids in descending order; any
        /// other value returns the higher ids ascending. With ids 1, 3, 5, 8 and FieldId 5, TOP
        /// gives 3, 1 and any other value gives 8. The first row, if any, is the adjacent field
        /// that AdjustColumnID can swap with.
        /// </summary>
        public DataTable GetNearID(ReportDetail DetailObj, string sType, DbConnect dbconn)
        {
            string strSQL = string.Empty;

            DataTable dtbResult = new DataTable();
            try
            {
                param = new Dictionary<string, object>();
                param.Add("@REPORTID", DetailObj.ReportMain.ID);
                param.Add("@FIELDID", DetailObj.FieldId);
                // DELFLAG is compared with the number 0 here, not the text '0' used elsewhere.
                if(sType =="TOP")
                    strSQL = "SELECT FIELDID FROM REPORTDETAIL WHERE REPORTID=@REPORTID AND DELFLAG=0 AND FIELDID<@FIELDID ORDER BY FIELDID DESC ";
                else
                    strSQL = "SELECT FIELDID FROM REPORTDETAIL WHERE REPORTID=@REPORTID AND DELFLAG=0 AND FIELDID>@FIELDID ORDER BY FIELDID ";
                
                dbconn.FillTable(strSQL, dbconn.dbTrans, dtbResult, param);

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
                param = null;
            }

            return dtbResult;
        }

        /// <summary>
        /// Live REPORTDTL rows of the report (DELFLAG '0') in FIELDID order.
        /// </summary>
        public DataTable GetQueryExpertDetailReportID(ReportMain ReportObj, DbConnect dbconn)
        {
            string strSQL = string.Empty;

            DataTable dtbResult = new DataTable();
            try
            {
                param = new Dictionary<string, object>();
                param.Add("@REPORTID", ReportObj.ID);
               
                strSQL = "SELECT * FROM REPORTDTL WHERE REPORTID=@REPORTID AND DELFLAG='0' ORDER BY FIELDID ";
                
                dbconn.FillTable(strSQL, dbconn.dbTrans, dtbResult, param);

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
                param = null;
            }

            return dtbResult;
        }
        
        /// <summary>
        /// Same two-step lookup as GetDescriptionFromCode, used by GetQueryReport. The column name
        /// is matched as given, and only the company test trims and uppercases it. DetailObj is not
        /// modified. COMPANY and OLD_COMPANY read COMPANIES.CompanyName; anything else reads
        /// CODE.DESC for the category found; no match gives an empty string.
        /// </summary>
        private string GetDescriptionFromCodeDetail(ReportDetail DetailObj, DbConnect DbConn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@COLUMNNAME", DetailObj.ColumnName);
            param.Add("@FIELDVALUE", DetailObj.FieldValue);
            string strCategory = string.Empty;

            DataTable dtbCompany = new DataTable();
            DataTable dtbCode = new DataTable();

            try
            {
                // TOP 1 without ORDER BY: when several CODE rows match, any one of them supplies
                // the category.
                string strSQL = "SELECT TOP 1 CATEGORY FROM CODE WHERE [CODE_COMPLETE1]=@COLUMNNAME OR [CODE_COMPLETE2]=@COLUMNNAME ";
                DbConn.ExecuteScalar(strSQL, DbConn.dbTrans, ref strCategory, param);

                // The branch test normalises the name, so " company " still counts as a company
                // column.
                if (DetailObj.ColumnName.Trim().ToUpper() == "COMPANY" || DetailObj.ColumnName.Trim().ToUpper() == "OLD_COMPANY")
                {
                    strSQL = "SELECT COMPANYCODE, COMPANYNAME FROM COMPANIES WHERE COMPANYCODE=@FIELDVALUE";
                    bool bResult = DbConn.FillTable(strSQL, DbConn.dbTrans, dtbCompany, param);
                    if (dtbCompany.Rows.Count == 0) return "";
                    DataRow drwCompany = dtbCompany.Rows[0];
                    return drwCompany["CompanyName"].ToString().Trim();
                }
                else
                {
                    // The category is needed only in this branch, so it is added here.
                    param.Add("@CATEGORY", strCategory);
                    strSQL = "SELECT CODE, [DESC] FROM CODE WHERE CATEGORY=@CATEGORY AND CODE=@FIELDVALUE";
                    bool bResult = DbConn.FillTable(strSQL, DbConn.dbTrans, dtbCode, param);
                    if (dtbCode.Rows.Count == 0) return "";
                    DataRow drwCode = dtbCode.Rows[0];
                    return drwCode["DESC"].ToString().Trim();
                }
            }
            finally
            {
                param = null;
                dtbCompany = null;
                dtbCode = null;
            }
        }

        /// <summary>
        /// Returns the display layout of a report's REPORTDETAIL rows: sort position, trimmed
        /// heading and description, period range, width, cycle, data type, code flag and the
        /// report's ReportType. On a failed fill, the connection's ErrMsg is copied to DetailObj
        /// and null is returned, so callers must test for null.
        /// </summary>
        public DataTable GetReportDtl(ReportDetail DetailObj, DbConnect DbConn)
        {
            DataTable dtbResult = new DataTable();

            string strSQL = string.Empty;
            strSQL = "SELECT DISTINCT\r\n";
            strSQL += "    FieldId Sort,\r\n";
            strSQL += "    RTRIM(Header) Heading,\r\n";
            strSQL += "    RTRIM(ColumnDescr) [Description],\r\n";
            strSQL += "    PeriodFrom,\r\n";
            strSQL += "    PeriodTo,\r\n";
            // Yields '0' both when no CODE row matches (DESC is NULL) and when DESC is empty,
            // since NULL <> '' is not true.
            strSQL += "    'ShowFormat' = CASE WHEN CODE.[DESC] <> '' THEN '1' ELSE '0' END,\r\n";
            strSQL += "    RTRIM(ColumnName) ColumnName, RTRIM(TableName) TableName, Width,CYCLE, [FieldType] [DataType], [CodeFlag],\r\n";
            // A correlated lookup of the owning report's ReportType, evaluated per row.
            strSQL += "    (select ReportType from ReportMain where ReportId=ReportDetail.ReportId)ReportType\r\n";
            strSQL += "FROM\r\n";
            strSQL += "    ReportDetail\r\n";
            // A column can match several CODE rows; DISTINCT then collapses the copies that agree
            // on every selected value.
            strSQL += "    LEFT JOIN CODE ON ReportDetail.ColumnName = CODE.CODE_COMPLETE1 OR ReportDetail.ColumnName = CODE.CODE_COMPLETE2\r\n";
            strSQL += "WHERE\r\n";
            strSQL += "    ReportId = @ReportID";
       
            strSQL = strSQL.Replace("@", DbConn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {DbConn.ParamSyntax+"ReportId",DetailObj.ReportMain.ID}
            };
            try
            {

                // A false result from FillTable is handled here rather than through ErrMsg.
                if (!DbConn.FillTable(strSQL, DbConn.dbTrans, dtbResult, param))
                {
                    DetailObj.ErrMsg = DbConn.ErrMsg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dtbResult;
        }

        public void Insert(ReportDetail DetailObj, DbConnect dbconn)
        {
            string strSQL = "INSERT INTO ReportDTL (UserId,FieldType,"+
            "ColumnName,ColumnDescr,Header,CodeFlag,"+
            "Width,Cycle,PeriodFrom,PeriodTo,TableName,"+
            "FieldId,ReportId,UserSQL)" +
            "VALUES (@UserID,@DataType,"+
            "@ColumnName,@COLUMNDESCR,@HEADER,@CODEFLAG,"+
            "@WIDTH,@cycle,@PeriodFrom,@PeriodTo,@TableName,"+
            "@FIELDID,@REPORTID,@UserSQL)";
            // Rewrites '@' to ParamSyntax to match the prefixed keys below.
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax+"UserID",DetailObj.ReportMain.User.UserID},
                { dbconn.ParamSyntax+"DataType",DetailObj.FieldType},
                { dbconn.ParamSyntax+"ColumnName",DetailObj.ColumnName},
                { dbconn.ParamSyntax+"ColumnDescr",DetailObj.ColumnDescr},
                { dbconn.ParamSyntax+"Header",DetailObj.Header},
                { dbconn.ParamSyntax+"CodeFlag",DetailObj.CodeFlag},
                { dbconn.ParamSyntax+"Width",DetailObj.Width},
                { dbconn.ParamSyntax+"Cycle",DetailObj.Cycle.Code},
                { dbconn.ParamSyntax+"PeriodFrom",DetailObj.PeriodFrom.Value},
                { dbconn.ParamSyntax+"PeriodTo",DetailObj.PeriodTo.Value},
                { dbconn.ParamSyntax+"FieldId",DetailObj.FieldId},
                { dbconn.ParamSyntax+"ReportID",DetailObj.ReportMain.ID},
                { dbconn.ParamSyntax+"TableName",DetailObj.TableName },
                { dbconn.ParamSyntax +"UserSQL","" }
            };

            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Distinct table names used by a report's ReportDtl rows, with a reported error raised as
        /// an exception.
        /// </summary>
        public DataTable LoadDistinctTableNamebyReportId(ReportMain reportmain, DbConnect dbconn)
        {
            DataTable dtbResult = new DataTable();

            string strSQL = "SELECT DISTINCT TableName FROM ReportDTL WHERE ReportId = @ReportID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"ReportID",reportmain.ID}
            };

            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dtbResult, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dtbResult;
        }

        /// <summary>
        /// Inserts a criteria row into REPORTDETAIL from a ReportCodeM, including the criteria
        /// fields, CODETYPE and USERSQL. Width, cycle, periods and code flag are not written and
        /// take the column defaults.
        /// </summary>
        public void InsertReportDetailFromQueryExpert(ReportCodeM obj, DbConnect dbconn)
        {
            string strSQL = "INSERT INTO REPORTDETAIL (REPORTID,USERID,FIELDID,TABLENAME,LEFTFLAG, " +
                    "COLUMNNAME,COLUMNDESCR,HEADER,OPERATEFLAG, " +
                    "FIELDTYPE,FIELDVALUE,RIGHTFLAG,RELTYPE,COLUMNMFLAG,DELFLAG,CODETYPE,USERSQL) " +
                    "VALUES ( @REPORTID,@USERID,@FIELDID,@TABLENAME,@LEFTFLAG, " +
                    "@COLUMNNAME,@COLUMNDESCR,@HEADER,@OPERATEFLAG, " +
                    "@FIELDTYPE,@FIELDVALUE,@RIGHTFLAG,@RELTYPE,@COLUMNMFLAG,@DELFLAG,@CODETYPE,@USERSQL)";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"REPORTID",obj.REPORTID},
                {dbconn.ParamSyntax+"USERID",obj.USERID},
                {dbconn.ParamSyntax+"FIELDID",obj.FIELDID},
                {dbconn.ParamSyntax+"TABLENAME",obj.TABLENAME},
                {dbconn.ParamSyntax+"LEFTFLAG",obj.LEFTFLAG},
                {dbconn.ParamSyntax+"COLUMNNAME",obj.COLUMNNAME},
                {dbconn.ParamSyntax+"COLUMNDESCR",obj.COLUMNDESCR},
                {dbconn.ParamSyntax+"HEADER",obj.HEADER},
                {dbconn.ParamSyntax+"OPERATEFLAG",obj.OPERATEFLAG},
                {dbconn.ParamSyntax+"FIELDTYPE",obj.FIELDTYPE},
                {dbconn.ParamSyntax+"FIELDVALUE",obj.FIELDVALUE},
                {dbconn.ParamSyntax+"RIGHTFLAG",obj.RIGHTFLAG},
                {dbconn.ParamSyntax+"RELTYPE",obj.RELTYPE},
                {dbconn.ParamSyntax+"COLUMNMFLAG",obj.COLUMNMFLAG},
                {dbconn.ParamSyntax+"DELFLAG",obj.DELFLAG},
                {dbconn.ParamSyntax+"CODETYPE",obj.CODETYPE},
                {dbconn.ParamSyntax+"USERSQL",obj.USERSQL}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);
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
                param = null;
            }

        }

        /// <summary>
        /// Removes all REPORTDETAIL rows of the report in obj; same statement as Delete and
        /// DeleteByReportID, but without the ErrMsg check.
        /// </summary>
        public bool DeleteReportCodeDetailByReportID(ReportCodeM obj, DbConnect DbConn)
        {
            bool bResult = false;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@REPORTID", obj.REPORTID);
            
            try
            {
                string strsql = "DELETE FROM REPORTDETAIL WHERE REPORTID=@REPORTID";
                bResult = DbConn.ExecuteNonQuery(strsql, DbConn.dbTrans, param);
            }
            finally
            {
                param = null;
            }
            return bResult;
        }

        /// <summary>
        /// Ids of REPORTMAIN rows of type 'Q' with a non-empty USERID. ISNULL maps NULL to '', so
        /// both NULL and empty are excluded.
        /// </summary>
        public DataTable LoadAllReportMainByReportTypeQ(DbConnect dbconn)
        {
            DataTable dtbResult = new DataTable();

            string strSQL = " SELECT REPORTID FROM REPORTMAIN WHERE REPORTTYPE = 'Q' AND ISNULL(USERID,'')<>'' ";

            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dtbResult);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
            return dtbResult;
        }

        /// <summary>
        /// Distinct heading and FieldId pairs from every report of the given type, non-empty
        /// headings only, ordered by FieldId; the same heading at two positions yields two rows.
        /// </summary>
        public DataTable LoadTMSPayrollDistHeader(ReportUtility reportUtil,DbConnect dbconn)
        {
            string strSQL = string.Empty;
            DataTable dtbResult = new DataTable();
            strSQL = "SELECT distinct Header,FieldId FROM ReportDetail WHERE ReportId IN" +
            "(SELECT ReportId FROM ReportMain WHERE ReportType=@REPORTTYPE)\r\n" +
            "AND isnull(Header,'') <> ''\r\n" +
            "ORDER BY FieldId";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTTYPE",Convert.ToString(reportUtil.ReportType)}
            };
            try
            {
                
                dbconn.FillTable(strSQL, dbconn.dbTrans, dtbResult, param);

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
                param = null;
            }

            return dtbResult;
        }

        /// <summary>
        /// Column name and heading of every field that has a heading, across all reports of the
        /// type, in FieldId order and without DISTINCT.
        /// </summary>
        public DataTable LoadTMSReportHeader(ReportUtility reportUtil,DbConnect dbconn)
        {
            string strSQL = string.Empty;
            DataTable dtbResult = new DataTable();
            // The column name MSO is reported as ANLV_BAL; every other name passes through
            // unchanged.
            strSQL = "SELECT CASE WHEN ColumnName='MSO' THEN 'ANLV_BAL' ELSE ColumnName END ColumnName,Header FROM ReportDetail WHERE ReportId IN" +
            "(SELECT ReportId FROM ReportMain WHERE ReportType=@REPORTTYPE)\r\n" +
            "AND isnull(Header,'') <> ''\r\n" +
            "ORDER BY FieldId";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTTYPE",Convert.ToString(reportUtil.ReportType)}
            };
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dtbResult, param);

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
                param = null;
            }

            return dtbResult;
        }

        /// <summary>
        /// Field rows of every report whose type matches the first ReportCodeM in listObj, with
        /// report name, description and type, and the column name exposed as ALLOW_CODE. Ordered by
        /// FieldId, then ALLOW_CODE.
        /// </summary>
        public DataTable LoadGeneralTable(AccessToken accesstoken, DbConnect dbconn, List<ReportCodeM> listObj)
        {
            string strSQL = string.Empty;
            DataTable dtbResult = new DataTable();
            strSQL = "SELECT DISTINCT ColumnName AS ALLOW_CODE, RD.ReportId,FieldId,RD.UserId,HEADER "+
            ",RM.ReportName,RM.ReportDescr,RM.ReportType "+
            ", RD.ID "+
            "FROM REPORTDETAIL RD, ReportMain RM WHERE RD.ReportId=RM.ReportId AND" +
            " RD.ReportId in (select ReportId from ReportMain where ReportType=@REPORTTYPE) " +
            "AND RM.ReportType=@REPORTTYPE ORDER BY FieldId, ALLOW_CODE";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            // Only listObj[0] is read, so an empty list throws before any query runs.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTTYPE",Convert.ToString(listObj[0].REPORTYTPE)}
            };
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dtbResult, param);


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
                param = null;
            }
            return dtbResult;
        }

        /// <summary>
        /// Removes all REPORTDETAIL rows of the report given by listobj[0]; the rest of the list is
        /// ignored, and an empty list throws.
        /// </summary>
        public void Delete(DbConnect dbconn, List<ReportCodeM> listobj)
        {
            string strSQL = "DELETE FROM REPORTDETAIL WHERE REPORTID=@REPORTID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTID",listobj[0].REPORTID}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);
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
                param = null;
            }

        }

        /// <summary>
        /// Copies REPORTMAIN.QUERYSTRING into the HEADER of one REPORTDETAIL row. The same id
        /// selects both rows, each by its own ID column. When no REPORTMAIN row has that id, the
        /// subquery yields NULL and HEADER becomes NULL.
        /// </summary>
        public void UpdateGeneral(int id, DbConnect dbconn)
        {
            string strSQL = " UPDATE REPORTDETAIL SET HEADER= (SELECT QUERYSTRING FROM REPORTMAIN WHERE ID = @ID )" +
            "\r\n WHERE ID = @ID ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"ID",id}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Two statements in one batch. First, every REPORTDETAIL row in any report whose HEADER
        /// equals the QUERYSTRING of REPORTMAIN row id gets an empty HEADER. Then the REPORTDETAIL
        /// row with that ID is deleted. If no REPORTMAIN row has the id, the comparison with NULL
        /// matches nothing and only the delete has an effect.
        /// </summary>
        public void DeleteGeneral(int id, DbConnect dbconn)
        {
            string strSQL = "UPDATE REPORTDETAIL SET HEADER= ''\r\nWHERE HEADER=(SELECT QUERYSTRING FROM REPORTMAIN WHERE ID = @ID )" +
            "\r\nDELETE FROM REPORTDETAIL WHERE ID = @ID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"ID",id}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);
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
                param = null;
            }
        }

        /// <summary>
        /// Inserts a minimal REPORTDETAIL row holding only report id, FIELDID, user id, column name
        /// and heading; every other column takes its database default.
        /// </summary>
        public void InsertReportMainFromHeader(ReportCodeM obj, DbConnect dbconn)
        {

            string strSQL = "INSERT INTO REPORTDETAIL ([REPORTID], [FIELDID], [USERID], [COLUMNNAME], [HEADER]) VALUES (@REPORTID, @FIELDID, @USERID, @COLUMNNAME, @HEADER); ";

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.GetParamSyntax() + "REPORTID", obj.REPORTID);
            param.Add(dbconn.GetParamSyntax() + "FIELDID", obj.FIELDID);
            param.Add(dbconn.GetParamSyntax() + "USERID", obj.USERID);
            param.Add(dbconn.GetParamSyntax() + "COLUMNNAME", obj.COLUMNNAME);
            param.Add(dbconn.GetParamSyntax() + "HEADER", obj.HEADER);
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans,param);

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
                param = null;
            }
        }

        /// <summary>
        /// Live REPORTDETAIL rows of a report in FIELDID order, plus an empty CODE_ENABLED column
        /// and a FROMAT column naming the code flag: '0' Code, '1' Description, '2' Code &amp;
        /// Desc, and NULL for any other value.
        /// </summary>
        public DataTable GetReportDetailByID(ReportMain obj, DbConnect dbconn)
        {
            DataTable dtbResult = new DataTable();
            string strSQL = "SELECT *,''CODE_ENABLED, \r\n CASE WHEN CodeFlag='0' THEN 'Code' \r\n " +
            "\t WHEN CodeFlag ='1' THEN 'Description' \r\n \t WHEN CodeFlag = '2' THEN 'Code & Desc' \r\n END as FROMAT " +
            "FROM REPORTDETAIL " +
            " WHERE REPORTID = @REPORTID AND DELFLAG='0' " +
            " ORDER BY FIELDID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTID",obj.ID}
            };
            try
            {
                // The table is passed by ref, so dtbResult holds whatever instance the call leaves
                // in it.
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dtbResult, param);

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
                param = null;
            }
            return dtbResult;
        }

        /// <summary>
        /// Updates the REPORTDETAIL row with the given auto ID: code flag, UserSQL, cycle, period
        /// range, width, description and FIELDID. Criteria fields and headings are untouched.
        /// Cycle, PeriodTo and PeriodFrom must be set on obj.
        /// </summary>
        public void UpdateByID(ReportDetail obj, DbConnect dbconn)
        {
            string strSQL = "UPDATE REPORTDETAIL SET \r\n CODEFLAG=@CODEFLAG, \r\n USERSQL=@USERSQL, \r\n " +
            "Cycle=@Cycle, \r\n PERIODTO=@PERIODTO, \r\n PERIODFROM=@PERIODFROM, \r\n WIDTH=@WIDTH, \r\n COLUMNDESCR=@COLUMNDESCR, \r\n FIELDID=@FIELDID \r\n WHERE ID=@ID ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"ID",obj.Id},
                 {dbconn.ParamSyntax+"CODEFLAG",obj.CodeFlag},
                  {dbconn.ParamSyntax+"USERSQL",obj.UserSQL},
                   {dbconn.ParamSyntax+"Cycle",obj.Cycle.Code},
                   {dbconn.ParamSyntax+"PERIODTO",obj.PeriodTo.Value },
                  {dbconn.ParamSyntax+"PERIODFROM",obj.PeriodFrom.Value},
                  {dbconn.ParamSyntax+"WIDTH",obj.Width},
                  {dbconn.ParamSyntax+"COLUMNDESCR",obj.ColumnDescr},
                  {dbconn.ParamSyntax+"FIELDID",obj.FieldId}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Sets the FIELDID of the REPORTDETAIL row with the given auto ID; same statement as
        /// UpdateFieldNumber with the arguments in the other order.
        /// </summary>
        public void UpdateFieldIDByID(int FieldID, int ID, DbConnect dbconn)
        {
            string strSQL = "UPDATE REPORTDETAIL SET \r\n FIELDID=@FIELDID \r\n WHERE ID=@ID ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"ID",ID},
                  {dbconn.ParamSyntax+"FIELDID",FieldID}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Inserts a report-writer column into REPORTDETAIL with display settings, code type and
        /// both flags, but no criteria fields or UserSQL. ReportMain.User, Cycle and both periods
        /// must be set.
        /// </summary>
        public void InsertReportDetailFromReportWriter(ReportDetail obj, DbConnect dbconn)
        {
            string strSQL = "INSERT INTO REPORTDETAIL\r\n (REPORTID, \r\n USERID, \r\n FIELDID, \r\n TABLENAME, \r\n " +
            "COLUMNNAME, \r\n COLUMNDESCR, \r\n HEADER, \r\n FIELDTYPE, \r\n CODEFLAG, \r\n CODETYPE, \r\n WIDTH, \r\n CYCLE, " +
            "\r\n PERIODFROM, \r\n PERIODTO, \r\n COLUMNMFLAG, \r\n DELFLAG) VALUES \r\n (@REPORTID, \r\n @USERID, \r\n @FIELDID, \r\n @TABLENAME, " +
            "\r\n @COLUMNNAME, \r\n @COLUMNDESCR, \r\n @HEADER, \r\n @FIELDTYPE, \r\n @CODEFLAG, \r\n @CODETYPE, \r\n @WIDTH, \r\n @CYCLE, " +
            "\r\n @PERIODFROM, \r\n @PERIODTO, \r\n @COLUMNMFLAG, \r\n @DELFLAG) ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTID",obj.ReportMain.ID},
                {dbconn.ParamSyntax+"USERID",obj.ReportMain.User.UserID},
                {dbconn.ParamSyntax+"FIELDID",obj.FieldId}
                ,{dbconn.ParamSyntax+"TABLENAME",obj.TableName}
                ,{dbconn.ParamSyntax+"COLUMNNAME",obj.ColumnName},
                {dbconn.ParamSyntax+"COLUMNDESCR",obj.ColumnDescr}
                ,{dbconn.ParamSyntax+"HEADER",obj.Header}
                ,{dbconn.ParamSyntax+"FIELDTYPE",obj.FieldType}
                ,{dbconn.ParamSyntax+"CODEFLAG",obj.CodeFlag}
                ,{dbconn.ParamSyntax+"WIDTH",obj.Width},
                {dbconn.ParamSyntax+"CYCLE",obj.Cycle.Code},
                {dbconn.ParamSyntax+"PERIODFROM",obj.PeriodFrom.Value}
                ,{dbconn.ParamSyntax+"PERIODTO",obj.PeriodTo.Value}
                ,{dbconn.ParamSyntax+"COLUMNMFLAG",obj.ColumnMFlag}
                ,{dbconn.ParamSyntax+"DELFLAG",obj.DelFlag},
                {dbconn.ParamSyntax+"CODETYPE",obj.CodeType}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Deletes one REPORTDETAIL row by its auto ID; an unknown ID deletes nothing.
        /// </summary>
        public void DeleteByAutoID(int ID, DbConnect dbconn)
        {
            string strSQL = "DELETE FROM REPORTDETAIL\r\n WHERE ID=@ID ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"ID",ID}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Deletes every REPORTDETAIL row of a report, raising any reported error.
        /// </summary>
        public void DeleteByReportID(int REPORTID, DbConnect dbconn)
        {
            string strSQL = "DELETE FROM REPORTDETAIL\r\n WHERE REPORTID=@REPORTID ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTID",REPORTID}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Counts a report's REPORTDETAIL rows with the given column and table name.
        /// COUNT(COLUMNMFLAG) skips rows whose COLUMNMFLAG is NULL, so only rows with a flag value
        /// are counted; 0 means none.
        /// </summary>
        public int GetDuplicateColumnName(int ReportID, string ColumnName, string TableName, DbConnect dbconn)
        {
            int iResult = 0;
            string strSQL = "SELECT COUNT(COLUMNMFLAG) FROM REPORTDETAIL WHERE REPORTID=@REPORTID "+
            "AND COLUMNNAME=@COLUMNNAME AND TABLENAME=@TABLENAME";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"COLUMNNAME",ColumnName},
                {dbconn.ParamSyntax+"TABLENAME",TableName},
                {dbconn.ParamSyntax+"REPORTID",ReportID}
            };
            try
            {
                dbconn.ExecuteScalar(strSQL, dbconn.dbTrans, ref iResult, param);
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
                param = null;
            }
            return iResult;
        }

        /// <summary>
        /// Sort choices for a report: live rows in FIELDID order. The trimmed description comes
        /// back under the alias COLUMNNAME, and table plus column, such as "EMPLOYEE.AGE", under
        /// TABLENAME.
        /// </summary>
        public DataTable GetReportSortByReportId(int ReportID, DbConnect dbconn)
        {
            DataTable dtbResult = new DataTable();
            string strSQL = "SELECT RTRIM(COLUMNDESCR) AS COLUMNNAME,RTRIM(TABLENAME)+'.'+ RTRIM(COLUMNNAME) AS TABLENAME FROM REPORTDETAIL " +
            " WHERE REPORTID = @REPORTID AND DELFLAG='0' " +
            " ORDER BY FIELDID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTID",ReportID}
            };
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dtbResult, param);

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
                param = null;
            }
            return dtbResult;
        }

        /// <summary>
        /// Within one report, sets COLUMNMFLAG to '0' on the lowest-ID row of each column name; the
        /// other rows keep their value. For column AGE with rows 10, 12 and 15, only row 10 is set.
        /// The update goes through the derived table T, which SQL Server accepts because T reads a
        /// single table.
        /// </summary>
        public void UpdateColumnFlagM(int ReportID, DbConnect dbconn)
        {
            string strSQL = "UPDATE T SET T.COLUMNMFLAG = '0' \r\n FROM ( \r\n " +
            "    SELECT ID,COLUMNMFLAG, ROW_NUMBER() OVER(PARTITION BY COLUMNNAME ORDER BY (ID)) ROW_NUM   " +
            "\r\n    FROM REPORTDETAIL WHERE REPORTID=@REPORTID \r\n ) T  \r\n WHERE ROW_NUM = 1 ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTID",ReportID}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Renumbers a report's REPORTDETAIL rows 1, 2, 3, ... in order of auto ID, closing gaps
        /// left by deletes: IDs 40, 42 and 45 get FieldId 1, 2 and 3. Any order set earlier through
        /// FieldId is replaced by insertion order.
        /// </summary>
        public void SortFieldIDByReportID(int ReportID, DbConnect dbconn)
        {
            string strSQL = " UPDATE T SET T.FieldId = ROW_NUM \r\n FROM ( \r\n     " +
            "SELECT FIELDID, ID,COLUMNMFLAG, ROW_NUMBER() OVER(ORDER BY (ID)) ROW_NUM  " +
            "\r\n     FROM REPORTDETAIL WHERE REPORTID=@REPORTID \r\n ) T ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTID",ReportID}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// ReportDTL rows of a report with non-empty USERSQL text, returning table, column and that
        /// text.
        /// </summary>
        public DataTable GetUserDefinedQuery(int ReportID, DbConnect dbconn)
        {
            DataTable dtbResult = new DataTable();
            string strSQL = "SELECT TABLENAME,COLUMNNAME,USERSQL FROM ReportDTL WHERE REPORTID=@REPORTID AND USERSQL IS NOT NULL AND USERSQL<>'' ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTID",ReportID}
            };
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dtbResult,param);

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
                param = null;
            }
            return dtbResult;
        }

        /// <summary>
        /// Copies every REPORTDETAIL row of oldReportID to newReportID with the same FIELDIDs and
        /// criteria, replacing USERID with UserID and USERSQL with the SuperVisor value. Width,
        /// cycle, periods, COLUMNMFLAG and DELFLAG are not copied and take the column defaults.
        /// </summary>
        public void CopyAndInsert(int oldReportID, int newReportID, string UserID, string SuperVisor, DbConnect dbconn)
        {
            string strSQL = "INSERT INTO REPORTDETAIL (REPORTID, FIELDID, USERID, TABLENAME,LEFTFLAG,COLUMNNAME,COLUMNDESCR,HEADER,OPERATEFLAG,FIELDTYPE,FIELDVALUE, " +
            "\r\n RIGHTFLAG,CODEFLAG,RELTYPE,CODETYPE,USERSQL) " +
            "\r\n SELECT @NEWREPORTID,FIELDID, @USERID,TABLENAME,LEFTFLAG,COLUMNNAME,COLUMNDESCR,HEADER,OPERATEFLAG,FIELDTYPE,FIELDVALUE, " +
            "\r\n RIGHTFLAG,CODEFLAG,RELTYPE,CODETYPE,@USERSQL \r\n  FROM  REPORTDETAIL WHERE REPORTID = @REPORTID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.GetParamSyntax() + "REPORTID", oldReportID);
            param.Add(dbconn.GetParamSyntax() + "NEWREPORTID", newReportID);
            param.Add(dbconn.GetParamSyntax() + "USERID", UserID);
            param.Add(dbconn.GetParamSyntax() + "USERSQL", SuperVisor);
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Removes a user's unshared reports (ISSHARED '0') in one batch: rows of both field tables
        /// first, then the REPORTMAIN rows. The field deletes find their report ids through
        /// REPORTMAIN, so deleting REPORTMAIN first would leave those rows behind.
        /// </summary>
        public void DeleteQueryTableByUserID(string UserID, DbConnect dbconn)
        {
            string strSQL = "DELETE FROM ReportDtl WHERE ReportId IN(SELECT ReportId FROM ReportMain WHERE USERID= @USERID AND ISSHARED = '0');\r\n "+
            "DELETE FROM ReportDetail WHERE ReportId IN(SELECT ReportId FROM ReportMain WHERE USERID= @USERID AND ISSHARED = '0');\r\n "+
            "DELETE FROM ReportMain  WHERE USERID= @USERID AND ISSHARED = '0';";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"USERID",UserID}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// All REPORTDETAIL rows of the report whose id is passed as ID, ordered by USERSQL
        /// descending, then FIELDID.
        /// </summary>
        public DataTable GetDetailByID(int ID, DbConnect dbconn)
        {
            DataTable dtbResult = new DataTable();

            string strSQL = "SELECT * FROM REPORTDETAIL WHERE REPORTID=@REPORTID ORDER BY USERSQL DESC, FIELDID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"REPORTID",ID}
            };
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dtbResult, param);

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
                param = null;
            }
            return dtbResult;
        }

        /// <summary>
        /// Deletes REPORTDETAIL rows whose USERID is ChildID and whose USERSQL is Parent; returns
        /// the connection's result without an ErrMsg check.
        /// </summary>
        public bool DeleteReportCodeDetailBySuperVisourID(string Parent, string ChildID, DbConnect DbConn)
        {
            bool bResult = false;

            Dictionary<string, object> param = new Dictionary<string, object>();

            param.Add("@USERSQL", Parent);

            param.Add("@USERID", ChildID);
            try
            {
                string strsql = "DELETE FROM REPORTDETAIL WHERE USERID=@USERID AND USERSQL=@USERSQL";
                bResult = DbConn.ExecuteNonQuery(strsql, DbConn.dbTrans, param);

            }
            finally
            {
                param = null;
            }
            return bResult;
        }

        /// <summary>
        /// Sets the FIELDID of the row with the given auto ID; same statement as UpdateFieldIDByID.
        /// </summary>
        public void UpdateFieldNumber(int ID, int FieldID, DbConnect dbconn)
        {
            string strSQL = "UPDATE REPORTDETAIL SET FIELDID=@FIELDID WHERE ID=@ID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"ID",ID},
                {dbconn.ParamSyntax+"FIELDID",FieldID}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Reads the user's REPORTDETAIL rows whose USERSQL is ParentID, highest FIELDID first, and
        /// then all of the user's rows. When the user has rows outside that group and the group is
        /// not empty, the group's highest-FIELDID row gets RELTYPE 'AND'. Example: five rows for
        /// the user, three under ParentID at FIELDIDs 2, 4 and 6: the row at 6 is updated. When all
        /// the user's rows are in the group, nothing changes.
        /// </summary>
        public void GetTopOneByUserSQLAndUpdate(string ParentID, string ChildID, DbConnect dbconn)
        {
            DataTable dtbResult = new DataTable();
            DataTable dtbCount = new DataTable();
            // USERSQL is fixed by the WHERE clause, so the ordering comes down to FIELDID
            // descending.
            string strSQL = "SELECT * FROM REPORTDETAIL WHERE UserID=@UserID AND USERSQL = @USERSQL ORDER BY USERSQL DESC, FIELDID DESC";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"USERSQL",ParentID},
                {dbconn.ParamSyntax+"UserID",ChildID}
            };
            
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dtbResult, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                strSQL = "SELECT * FROM REPORTDETAIL WHERE UserID=@UserID";
                strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
                // Reuses the same dictionary; this statement refers only to UserID.
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dtbCount, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                // Equal counts mean every row of the user is in the group, so there is no later
                // row to connect to.
                if (dtbResult.Rows.Count != dtbCount.Rows.Count)
                {
                    if (dtbResult != null && dtbResult.Rows.Count > 0)
                    {
                        object rID = dtbResult.Rows[0]["ID"];
                        // The row's ID is written into the SQL text rather than passed as a
                        // parameter, so it must be a plain number.
                        strSQL = "UPDATE REPORTDETAIL SET RELTYPE='AND' WHERE ID=" + rID;
                        dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                        {
                            throw new Exception(dbconn.ErrMsg.Trim());
                        }
                    }
                }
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
        /// Deletes a report's REPORTDETAIL rows whose USERSQL differs from obj.USERSQL. Rows with
        /// NULL USERSQL are kept, because a comparison with NULL is never true.
        /// </summary>
        public bool DeleteReportCodeDetailByReportIDAndUserSQL(ReportCodeM obj, DbConnect DbConn)
        {
            bool bResult = false;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@REPORTID", obj.REPORTID);
            param.Add("@USERSQL", obj.USERSQL);

            try
            {
                string strsql = "DELETE FROM REPORTDETAIL WHERE REPORTID=@REPORTID AND USERSQL<>@USERSQL";
                bResult = DbConn.ExecuteNonQuery(strsql, DbConn.dbTrans, param);

            }
            finally
            {
                param = null;
            }
            return bResult;
        }

        /// <summary>
        /// Deletes every REPORTDETAIL row whose USERSQL equals the value, across all reports and
        /// users, without an ErrMsg check.
        /// </summary>
        public bool DeleteReportCodeDetailByUserSQL(string UserSQL, DbConnect DbConn)
        {
            bool bResult = false;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@USERSQL", UserSQL);
          
            try
            {
                string strsql = "DELETE FROM REPORTDETAIL WHERE USERSQL=@USERSQL";
                bResult = DbConn.ExecuteNonQuery(strsql, DbConn.dbTrans, param);

            }
            finally
            {
                param = null;
            }
            return bResult;
        }

        /// <summary>
        /// Sets the same RELTYPE on every REPORTDETAIL row of the report.
        /// </summary>
        public void UpdateRelType(int ReportID, string RelType, DbConnect dbconn)
        {
            string strSQL = "UPDATE REPORTDETAIL SET RELTYPE=@RELTYPE WHERE REPORTID=@REPORTID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"RELTYPE",RelType},
                {dbconn.ParamSyntax+"REPORTID",ReportID}
            }; 
            
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// All REPORTDETAIL rows of a user across reports, ordered by USERSQL descending, then
        /// FIELDID.
        /// </summary>
        public DataTable GetReportDetailByUserID(string UserID, DbConnect dbconn)
        {
            DataTable dtbResult = new DataTable();

            string strSQL = "SELECT * FROM REPORTDETAIL WHERE USERID=@USERID ORDER BY USERSQL DESC, FIELDID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
           
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"USERID",UserID}
            };
            try
            {
                dbconn.FillTable(strSQL,dbconn.dbTrans, ref dtbResult, param);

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
                param = null;
            }
            return dtbResult;
        }

        /// <summary>
        /// Same rows as DeleteReportCodeDetailByUserSQL, but a reported error is raised as an
        /// exception.
        /// </summary>
        public void DeleteByUserSQL(string UserSQl, DbConnect dbconn)
        {
            string strSQL = "DELETE FROM REPORTDETAIL\r\n WHERE USERSQL=@USERSQL ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"USERSQL",UserSQl}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Deletes the user's REPORTDETAIL rows whose USERSQL is non-empty. Rows with an empty or
        /// NULL USERSQL stay, since NULL &lt;&gt; '' is not true.
        /// </summary>
        public void DeleteByUserIdAndUserSQLIsEmpty(string UserID, DbConnect dbconn)
        {
            string strSQL = "DELETE FROM REPORTDETAIL\r\n WHERE USERID=@USERID AND USERSQL<>''";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax+"USERID",UserID}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Replaces the FIELDVALUE of the REPORTDETAIL row with the given auto ID.
        /// </summary>
        public void UpdateValueByID(string FieldValue, int ID, DbConnect dbconn)
        {
            string strSQL = "UPDATE REPORTDETAIL SET FIELDVALUE=@FIELDVALUE WHERE ID=@ID";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"FIELDVALUE",FieldValue},
                {dbconn.ParamSyntax+"ID",ID}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }

        /// <summary>
        /// Renames a P_HTRX column in every report. Rows in REPORTDETAIL and then ReportDTL whose
        /// column is OldColumn get ColumnName, with both COLUMNDESCR and HEADER set to HeadAndDesc.
        /// Both updates share the parameters and dbTrans; an error after the first leaves only
        /// REPORTDETAIL changed unless the caller rolls back.
        /// </summary>
        public void UpdateFromOTAndShiftChangeDesc(string ColumnName, string HeadAndDesc, string OldColumn, DbConnect dbconn)
        {
            DataTable dtbResult = new DataTable();

            string strSQL = "UPDATE REPORTDETAIL SET COLUMNNAME=@COLUMNNAME, COLUMNDESCR = @Header, HEADER=@Header WHERE TABLENAME = 'P_HTRX' AND COLUMNNAME = @OLDCOLUMNNAME ";
            string QuerySQL = "UPDATE ReportDTL SET COLUMNNAME=@COLUMNNAME, COLUMNDESCR = @Header, HEADER=@Header WHERE TABLENAME = 'P_HTRX' AND COLUMNNAME = @OLDCOLUMNNAME ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            QuerySQL = QuerySQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"COLUMNNAME",ColumnName},
                {dbconn.ParamSyntax+"Header",HeadAndDesc},
                {dbconn.ParamSyntax+"OLDCOLUMNNAME",OldColumn}
            };
          
            try
            {
                // REPORTDETAIL is updated first, and its error check runs before ReportDTL is
                // touched.
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // The same parameter set serves the ReportDTL statement, since both texts use
                // identical names.
                dbconn.ExecuteNonQuery(QuerySQL, dbconn.dbTrans, param);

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
                param = null;
            }
        }
        /// <summary>
        /// Throws "Invalid report criteria." unless every part of a criteria row is limited to
        /// these tokens. LeftFlag may hold only '(' and spaces, and RightFlag only ')' and spaces.
        /// The operator must be made only of =, &lt;, &gt; and ! (or be empty), or equal LIKE in
        /// any case. Table and column names may hold only letters, digits and underscores, and
        /// sNumber, when given, must parse as a decimal in the invariant culture. So "((" and
        /// "&lt;&gt;" pass, while "(x" fails, and "1,5" fails because the invariant culture uses
        /// '.' as its decimal separator.
        /// </summary>
        private static void CheckCriteria(string sLeftFlag, string sTableName, string sColumnName, string sOperateFlag, string sRightFlag, string sNumber)
        {
            bool bValid = sLeftFlag.Trim('(', ' ') == "" && sRightFlag.Trim(')', ' ') == "" &&
                (sOperateFlag.Trim('=', '<', '>', '!') == "" || sOperateFlag.ToUpper() == "LIKE");
            foreach (char c in sTableName + sColumnName)
                bValid = bValid && (char.IsLetterOrDigit(c) || c == '_');
            decimal dValue;
            if (!string.IsNullOrEmpty(sNumber) && !decimal.TryParse(sNumber, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
                bValid = false;
            if (!bValid)
                throw new Exception("Invalid report criteria.");
        }
        #endregion
    }
}
