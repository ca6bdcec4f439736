/*
 * Reads and writes an audit trail kept in AUDITMAIN, where each row records one field's old and
 * new value. It also maintains a per-employee review record in AUDITDTL_LORREVEX that carries
 * status, remarks and approval data. Each method builds a SQL string, replaces every "@" with the
 * connection's ParamSyntax, fills the shared param field, and runs the statement through the
 * supplied DbConnect under its dbTrans. Any non-blank ErrMsg left afterwards is turned into an
 * exception. The report queries return AUDITMAIN rows formatted for display, while
 * UpdateAndReturnID, InsertAudit_LORREVEX and the two update methods maintain the review records
 * that GetAuditDetail, GetAuditHeaderAll and GetAuditDetailByHeaderID read back.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using ObjectLayer;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class AuditDAL
    {
        /// <summary>
        /// Shared parameter dictionary: each method assigns a fresh one before executing and sets
        /// it back to null in finally, so no values carry over between calls. Because it is a
        /// field, two calls running at the same time on one instance would overwrite each other's
        /// parameters.
        /// </summary>
        private Dictionary<string, object> param = null;

        /// <summary>
        /// Names of the two tables this class works on. The SQL strings below spell the table names
        /// out literally, so renaming a table means editing those strings as well as these
        /// constants.
        /// </summary>
        public const string tablename = "AUDITMAIN";
        public const string tablename_header = "AUDITDTL_LORREVEX";

        public AuditDAL()
        {

        }

        /// <summary>
        /// Writes one AUDITMAIN row without an employee number or transaction id, storing TableName
        /// and FieldName upper-cased. The old and new values are not bound as parameters: each is
        /// converted with ToString and passed through Query.Encrypt_Audit with the connection's
        /// IsEncrypt flag. The returned text goes directly into the VALUES list, so it must already
        /// be a valid SQL expression.
        /// </summary>
        public void Insert(BO.Audit audit, DbConnect dbconn)
        {
            string sql = "INSERT INTO\r\nAUDITMAIN\r\n(\r\n"
                + "[TableName],\r\n[FieldName],\r\n[Old_Value],\r\n[New_Value],\r\n"
                + "[UserID],\r\n[Transtamp],\r\n[OP],\r\n[OP_DESC],\r\n[OTHER_DESC],\r\n[PERIOD],\r\n[CYCLE],\r\n[RowID]\r\n)\r\n"
                + "Values\r\n"
                + "(\r\n@TableName,\r\n@FieldName,\r\n" + BO.Query.Encrypt_Audit(audit.OldValue.ToString(), dbconn.IsEncrypt) + ",\r\n" + BO.Query.Encrypt_Audit(audit.NewValue.ToString(), dbconn.IsEncrypt) + ",\r\n@UserID,\r\n@Transtamp,\r\n@OP,\r\n@OP_DESC,\r\n@OTHER_DESC,\r\n@PERIOD,\r\n@CYCLE,\r\n@ROWID\r\n)";

            // The replacement covers the whole assembled statement, including the text returned by
            // Encrypt_Audit. The placeholders and the dictionary keys below must therefore both
            // use the same ParamSyntax prefix.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Period contributes its Value and Cycle its Code, so both objects, like User, must be
            // non-null before this dictionary is built.
            param = new Dictionary<string, object>()
                                    {
                                        {dbconn.ParamSyntax+"TableName",audit.TableName.ToUpper()},
                                        {dbconn.ParamSyntax+"FieldName",audit.FieldName.ToUpper()},
                                        {dbconn.ParamSyntax+"UserID",audit.User.UserID},
                                        {dbconn.ParamSyntax+"Transtamp",audit.TranStamp},
                                        {dbconn.ParamSyntax+"OP",audit.Operation},
                                        {dbconn.ParamSyntax+"OP_DESC",audit.Description},
                                        {dbconn.ParamSyntax+"OTHER_DESC",audit.Otherdesciption},
                                        {dbconn.ParamSyntax+"PERIOD",audit.Period.Value},
                                        {dbconn.ParamSyntax+"CYCLE",audit.Cycle.Code},
                                        {dbconn.ParamSyntax+"ROWID",audit.RowID}
                                    };

            try
            {

                // The insert runs inside the caller's dbconn.dbTrans; committing or rolling back
                // is left to whoever owns that transaction.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                // Failure is detected by reading ErrMsg after the call, not from a return value.
                // Any text that is non-blank after trimming is raised as a plain Exception
                // carrying that message.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) )
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                // The exception propagates to the caller after the finally block below has cleared
                // param.
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Same write as Insert, but it also stores EMP_NO and TRANS_ID. GetAuditDetailByHeaderID
        /// later matches TRANS_ID against a review record's ID. Unlike Insert, TableName and
        /// FieldName are stored in whatever case the caller supplied.
        /// </summary>
        public void InsertWithEmpNo(BO.Audit audit, DbConnect dbconn)
        {
            string sql = "INSERT INTO\r\nAUDITMAIN\r\n(\r\n"
                + "[TableName],\r\n[FieldName],\r\n[Old_Value],\r\n[New_Value],\r\n"
                + "[UserID],\r\n[Transtamp],\r\n[EMP_NO],\r\n[OP],\r\n[OP_DESC],\r\n[PERIOD],\r\n[CYCLE],\r\n[RowID],\r\n[TRANS_ID],\r\n[OTHER_DESC]\r\n)\r\n"
                + "Values\r\n"
                + "(\r\n@TableName,\r\n@FieldName,\r\n" + BO.Query.Encrypt_Audit(audit.OldValue.ToString(), dbconn.IsEncrypt) + ",\r\n" + BO.Query.Encrypt_Audit(audit.NewValue.ToString(), dbconn.IsEncrypt) + ",\r\n@UserID,\r\n@Transtamp,\r\n@EMP_NO,\r\n@OP,\r\n@OP_DESC,\r\n@PERIOD,\r\n@CYCLE,\r\n@ROWID,\r\n@TRANS_ID,\r\n@OTHER_DESC\r\n)";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                            {
                            {dbconn.ParamSyntax+"TableName",audit.TableName},
                            {dbconn.ParamSyntax+"FieldName",audit.FieldName},
                            {dbconn.ParamSyntax+"UserID",audit.User.UserID},
                            {dbconn.ParamSyntax+"Transtamp",audit.TranStamp},
                            {dbconn.ParamSyntax+"EMP_NO",audit.Empno},
                            {dbconn.ParamSyntax+"OP",audit.Operation},
                            {dbconn.ParamSyntax+"OP_DESC",audit.Description},
                            {dbconn.ParamSyntax+"PERIOD",audit.Period.Value},
                            {dbconn.ParamSyntax+"CYCLE",audit.Cycle.Code},
                            {dbconn.ParamSyntax+"ROWID",audit.RowID},
                            {dbconn.ParamSyntax+"OTHER_DESC",audit.Otherdesciption},
                            {dbconn.ParamSyntax+"TRANS_ID",audit.TransID}
                            };

            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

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
        /// Returns every column of the rows in the audited table whose key column equals Key_Value;
        /// an empty table means no row has that key. The table name and key column come from the
        /// Audit object and are concatenated into the SQL, and only the key value is bound as a
        /// parameter.
        /// </summary>
        public DataTable LoadOldValueByKey(BO.Audit audit, DbConnect dbconn)
        {
            string strSql = "SELECT * FROM " + audit.TableName + " WHERE " + audit.Key_Column + " = @KEYVALUE";
            // Replace runs after concatenation, so any "@" inside TableName or Key_Column is
            // rewritten as well.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "KEYVALUE", audit.Key_Value } };
            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);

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

            return dt;
        }

        /// <summary>
        /// this function is used to load the audit rows for the chosen audit option
        /// </summary>
        /// <param name="sOption">audit template name used to filter the audited fields</param>
        public DataSet GetAuditBank(BO.Query QueryObj, string sOption, DbConnect dbconn)
        {
            string strQuery = string.Empty;
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            try
            {
                // Each of the three named options keeps only fields that AUDITTEMPLATE lists for
                // the same table under that AUDITNAME. The comparison uses C# ==, so the option
                // text must match exactly, including case.
                if (sOption == "BASIC PAY/BANK ACT/CPF NO")
                {
                    // ADATE uses style 103, which is dd/mm/yyyy. ATIME takes the last 14
                    // characters of style 109, for example " 3:07:09:123PM", keeps the first 8 ("
                    // 3:07:09") and appends " PM". It then trims to "3:07:09 PM", prefixes "000"
                    // and keeps the right 11 characters, giving "03:07:09 PM". NEW_VALUE and
                    // OLD_VALUE are wrapped in single quotes, and only their first 11 characters
                    // are kept when the field name contains DATE.
                    strQuery = "SELECT CONVERT(VARCHAR(15), A.TRANSTAMP,103) AS ADATE, "
                    + "RIGHT('000' + LTRIM(LEFT(RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),14),8) + ' ' + RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),2)),11) AS ATIME,   "
                     + "UPPER(A.TABLENAME) AS TABLENAME, UPPER(A.FIELDNAME) AS FIELDNAME,"
                     + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.NEW_VALUE,11)+'''') ELSE ('''' + A.NEW_VALUE+'''') END) NEW_VALUE,"
                     + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.OLD_VALUE,11)+'''') ELSE ('''' + A.OLD_VALUE+'''') END) OLD_VALUE,  "
                     + "UPPER(A.USERID) AS USERID, A.TRANSTAMP,  "
                     + "UPPER(A.EMP_NO) AS EMP_NO,  A.OP, A.OP_DESC, A.PERIOD, A.CYCLE, UPPER(E.EMP_NAME) AS EMP_NAME   "
                     + "FROM AUDITMAIN A "
                     + "LEFT OUTER JOIN EMPLOYEE E ON A.EMP_NO = E.EMP_NO "
                     + "WHERE A.FIELDNAME IN (SELECT B.FIELDNAME FROM AUDITTEMPLATE B WHERE B.TABLENAME = A.TABLENAME AND B.AUDITNAME='BASIC PAY/BANK ACT/CPF NO')  "
                     + "@QUERY ";
                }
                else if (sOption == "LEAVE TRANSACTION")
                {
                    strQuery = "SELECT CONVERT(VARCHAR(15), A.TRANSTAMP,103) AS ADATE, "
                    + "RIGHT('000' + LTRIM(LEFT(RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),14),8) + ' ' + RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),2)),11) AS ATIME,   "
                     + "UPPER(A.TABLENAME) AS TABLENAME, UPPER(A.FIELDNAME) AS FIELDNAME,"
                     + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.NEW_VALUE,11)+'''') ELSE ('''' + A.NEW_VALUE+'''') END) NEW_VALUE,"
                     + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.OLD_VALUE,11)+'''') ELSE ('''' + A.OLD_VALUE+'''') END) OLD_VALUE,  "
                     + "UPPER(A.USERID) AS USERID, A.TRANSTAMP,  "
                     + "UPPER(A.EMP_NO) AS EMP_NO, A.OP, A.OP_DESC, A.PERIOD, A.CYCLE, UPPER(E.EMP_NAME) AS EMP_NAME "
                     + "FROM AUDITMAIN A "
                     + "LEFT OUTER JOIN EMPLOYEE E ON A.EMP_NO = E.EMP_NO "
                     + "WHERE A.FIELDNAME IN (SELECT B.FIELDNAME FROM AUDITTEMPLATE B WHERE B.TABLENAME = A.TABLENAME AND B.AUDITNAME='LEAVE TRANSACTION')  "
                     + "@QUERY";
                }
                else if (sOption == "ALLOWANCE SETUP")
                {
                    strQuery = "SELECT CONVERT(VARCHAR(15), A.TRANSTAMP,103) AS ADATE, "
                     + "RIGHT('000' + LTRIM(LEFT(RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),14),8) + ' ' + RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),2)),11) AS ATIME,   "
                     + "UPPER(A.TABLENAME) AS TABLENAME, UPPER(A.FIELDNAME) AS FIELDNAME,"
                     + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.NEW_VALUE,11)+'''') ELSE ('''' + A.NEW_VALUE+'''') END) NEW_VALUE,"
                     + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.OLD_VALUE,11)+'''') ELSE ('''' + A.OLD_VALUE+'''') END) OLD_VALUE,  "
                     + "UPPER(A.USERID) AS USERID, A.TRANSTAMP,  "
                     + "UPPER(A.EMP_NO) AS EMP_NO, A.OP, A.OP_DESC, A.PERIOD, A.CYCLE, UPPER(E.EMP_NAME) AS EMP_NAME "
                     + "FROM AUDITMAIN A "
                     + "LEFT OUTER JOIN EMPLOYEE E ON A.EMP_NO = E.EMP_NO "
                     + "WHERE FIELDNAME IN (SELECT B.FIELDNAME FROM AUDITTEMPLATE B WHERE B.TABLENAME = A.TABLENAME AND B.AUDITNAME='ALLOWANCE SETUP') "
                     + "@QUERY ";
                }
                else
                {
                    // Any other option, including an empty string, returns every AUDITMAIN row
                    // with a non-null ID. Only this branch adds A.ID to the result columns.
                    strQuery = "SELECT A.ID, CONVERT(VARCHAR(15), A.TRANSTAMP,103) AS ADATE, "
                    + "RIGHT('000' + LTRIM(LEFT(RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),14),8) + ' ' + RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),2)),11) AS ATIME,   "
                    + "UPPER(A.TABLENAME) AS TABLENAME, UPPER(A.FIELDNAME) AS FIELDNAME,"
                    + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.NEW_VALUE,11)+'''') ELSE ('''' + A.NEW_VALUE+'''') END) NEW_VALUE,"
                    + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.OLD_VALUE,11)+'''') ELSE ('''' + A.OLD_VALUE+'''') END) OLD_VALUE,  "
                    + "UPPER(A.USERID) AS USERID, A.TRANSTAMP,  "
                    + "UPPER(A.EMP_NO) AS EMP_NO, A.OP, A.OP_DESC, A.PERIOD, A.CYCLE, UPPER(E.EMP_NAME) AS EMP_NAME "
                    + "FROM AUDITMAIN A "
                    + "LEFT OUTER JOIN EMPLOYEE E ON A.EMP_NO = E.EMP_NO "
                    + "WHERE A.ID IS NOT NULL "
                    + "@QUERY ";
                }
                // UQuery is pasted in place of "@QUERY" as raw SQL, with no parameters and no
                // ParamSyntax replacement. It follows a complete WHERE condition, so it must
                // continue that condition (for example starting with AND) or be blank. A null
                // UQuery simply removes the token.
                strQuery = strQuery.Replace("@QUERY", QueryObj.UQuery);
                bool success = dbconn.FillTable(strQuery, dbconn.dbTrans, dt);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // The filled table becomes the only table of a new DataSet. There is no catch
                // block, so errors reach the caller right after finally runs.
                ds.Tables.Add(dt);
            }
            finally
            {
                param = null;
            }

            return ds;
        }

        /// <summary>
        /// Reports all AUDITMAIN rows, with shorter display values than GetAuditBank. Non-date
        /// NEW_VALUE is cut to 28 characters and OLD_VALUE to 21 before quoting. EMP_NAME is the
        /// first 18 characters of the employee's name, or the raw EMP_NO when no EMPLOYEE row
        /// matches.
        /// </summary>
        public DataSet GetAuditRegular(BO.Query QueryObj, DbConnect dbconn)
        {
            string strQuery = string.Empty;

            DataSet ds = new DataSet();
            DataTable dt = new DataTable();

            // An empty or null UQuery is replaced with a single space on the caller's own
            // QueryObj, so the object is changed as a side effect and the token becomes a blank.
            if (string.IsNullOrEmpty(QueryObj.UQuery)) QueryObj.UQuery = " ";
            strQuery = "SELECT CONVERT(VARCHAR(15),A.TRANSTAMP,103) AS ADATE, "
                + "RIGHT('000' + LTRIM(LEFT(RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),14),8) + ' ' + RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),2)),11) AS ATIME,   "
                + "UPPER(A.TABLENAME) AS TABLENAME, UPPER(A.FIELDNAME) AS FIELDNAME,"
                + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.NEW_VALUE,11)+'''') ELSE ('''' + LEFT(A.NEW_VALUE,28)+'''') END) NEW_VALUE,"
                + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.OLD_VALUE,11)+'''') ELSE ('''' + LEFT(A.OLD_VALUE,21)+'''') END) OLD_VALUE,  "
                + "UPPER(A.USERID) AS USERID, A.TRANSTAMP,  "
                + "UPPER(A.EMP_NO) AS EMP_NO, "
                + "COALESCE((SELECT LEFT(EMP.EMP_NAME,18) FROM EMPLOYEE EMP WHERE A.EMP_NO = EMP.EMP_NO), A.EMP_NO) AS EMP_NAME, A.OP, A.OP_DESC, A.PERIOD, A.CYCLE "
                + "FROM AUDITMAIN A WHERE A.ID IS NOT NULL  @QUERY ";
            strQuery = strQuery.Replace("@QUERY", QueryObj.UQuery);
            try
            {
                bool success = dbconn.FillTable(strQuery, dbconn.dbTrans, dt);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                ds.Tables.Add(dt);
            }
            finally
            {
                param = null;
            }

            return ds;
        }

        /// <summary>
        /// Limits the report to the six user and group profile tables named in the WHERE clause.
        /// EMP_NAME comes from a scalar subquery, so it is NULL when no employee matches. SQL
        /// Server raises an error if that subquery returns more than one row.
        /// </summary>
        public DataSet GetAuditUserPass(BO.Query QueryObj, DbConnect dbconn)
        {
            string strQuery = string.Empty;

            DataSet ds = new DataSet();
            DataTable dt = new DataTable();

            if (string.IsNullOrEmpty(QueryObj.UQuery)) QueryObj.UQuery = " ";
            strQuery = "SELECT CONVERT(VARCHAR(15),A.TRANSTAMP,103) AS ADATE, "
                + "RIGHT('000' + LTRIM(LEFT(RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),14),8) + ' ' + RIGHT(CONVERT(VARCHAR, A.TRANSTAMP, 109),2)),11) AS ATIME,   "
                + "UPPER(A.TABLENAME) AS TABLENAME, UPPER(A.FIELDNAME) AS FIELDNAME,"
                + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.NEW_VALUE,11)+'''') ELSE ('''' + A.NEW_VALUE+'''') END) NEW_VALUE,"
                + "(CASE WHEN A.FIELDNAME LIKE '%%DATE%%' THEN ('''' + LEFT(A.OLD_VALUE,11)+'''') ELSE ('''' + A.OLD_VALUE+'''') END) OLD_VALUE,  "
                + "UPPER(A.USERID) AS USERID, A.TRANSTAMP,  "
                + "UPPER(A.EMP_NO) AS EMP_NO, (SELECT EMP.EMP_NAME FROM EMPLOYEE EMP WHERE A.EMP_NO = EMP.EMP_NO) AS EMP_NAME, A.OP, A.OP_DESC, A.PERIOD, A.CYCLE "
                + "FROM AUDITMAIN A WHERE A.ID IS NOT NULL "
                + "AND (A.TABLENAME='USER_PROFILE' OR A.TABLENAME='USER_ACCESS_PROFILE' "
                + "OR A.TABLENAME='GROUP_PROFILE' OR A.TABLENAME='GROUP_PROFILE_DETAILS' "
                + "OR A.TABLENAME='GROUP_PROFILE_MASTER' OR A.TABLENAME='GROUP_USER_PROFILE')  @QUERY ";
            strQuery = strQuery.Replace("@QUERY", QueryObj.UQuery);
            try
            {
                bool success = dbconn.FillTable(strQuery, dbconn.dbTrans, dt);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                ds.Tables.Add(dt);
            }
            finally
            {
                param = null;
            }

            return ds;

        }

        /// <summary>
        /// Returns an empty DataTable whose nine columns mirror AUDITMAIN. WHERE 1=0 matches no
        /// row, so only the schema is loaded, and callers can add rows in that shape.
        /// </summary>
        public DataTable CreateAuditTable(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSQL = "SELECT TABLENAME,FIELDNAME,NEW_VALUE,USERID,TRANSTAMP,EMP_NO,OP,PERIOD,CYCLE"
                            + " FROM AUDITMAIN WHERE 1=0";

            try
            {
                bool success = dbconn.FillTable(strSQL, dbconn.dbTrans, dt);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            finally
            {
                param = null;
            }


            return dt;
        }

        /// <summary>
        /// Same schema-only approach with eleven columns, adding OLD_VALUE and OTHER_DESC.
        /// </summary>
        public DataTable CreateAuditTable2(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSQL = "SELECT [TABLENAME],[FIELDNAME],[OLD_VALUE],[NEW_VALUE],[USERID],[TRANSTAMP],[EMP_NO],[OP],[OTHER_DESC],[PERIOD],[CYCLE]"
                            + " FROM AUDITMAIN WHERE 1=0";

            try
            {
                bool success = dbconn.FillTable(strSQL, dbconn.dbTrans, dt);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Lists employee change events for review. AUDITMAIN rows from eleven employee-related
        /// tables are joined to V_REPORT for name, department and occupation. They are then
        /// left-joined to AUDITDTL_LORREVEX on employee and timestamp to pick up status and
        /// remarks, with 'P' shown when no record exists. DISTINCT folds field rows that share the
        /// same second, employee, OP_DESC and user into one line.
        /// </summary>
        public DataTable GetAuditDetail(BO.Query query, BO.ReportUtility reportUtil, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // DATEADD minus the millisecond part truncates TRANSTAMP to whole seconds, so
            // 10:15:30.457 becomes 10:15:30.000; the review-record join compares DATECREATED with
            // this value. The OP_DESC tests require EMS somewhere inside but not at the start or
            // end: 'PAY EMS CHANGE' passes, while 'EMS CHANGE' and 'CHANGE EMS' do not.
            string strSql =
                " SELECT DISTINCT DATEADD(ms, -DATEPART(ms, TRANSTAMP), TRANSTAMP)DATECREATED,\r\n"
                + " A.EMP_NO,V.EMP_NAME,V.DEPARTMENT_CODE,OP_DESC TYPE, V.OCCUPATION_CODE,\r\n"
                + " ISNULL(AM.[STATUS], 'P')[STATUS],'DETAILS' DETAILS, USERID AS UPDATEDBY, AM.REMARKS REMARKS\r\n"
                + " FROM AUDITMAIN A\r\n"
                + " INNER JOIN V_REPORT V\r\n"
                + " ON V.EMP_NO = A.EMP_NO\r\n"
                + " LEFT JOIN AuditDtl_LORREVEX AM\r\n"
                + " ON AM.DATECREATED = DATEADD(ms, -DATEPART(ms, TRANSTAMP), TRANSTAMP)AND AM.EMP_NO = A.EMP_NO\r\n"
                + " WHERE TABLENAME IN\r\n"
                + " ('EMPLOYEE', 'EMP_PROS', 'EMP_BNK', 'EMPLOYMT',\r\n"
                + " 'ADDRESSES', 'LEV_BEF_SCHEME', 'EMP_CLD', 'EMPMISC', 'FREEFIELD', 'TERMINATION', 'EMP_ALW')\r\n"
                + " AND A.OP_DESC IS NOT NULL\r\n"
                + " AND A.OP_DESC != '' AND A.OP_DESC NOT LIKE 'EMS%' AND OP_DESC LIKE '%EMS%' AND A.OP_DESC NOT LIKE '%EMS'\r\n"
                + " AND V.PERIOD = @PERIOD\r\n"
                + " AND CONVERT(DATE, TRANSTAMP) BETWEEN @DATEFROM AND @DATETO\r\n"
                + " AND A.EMP_NO BETWEEN @EMPFROM AND @EMPTO\r\n"
                + " AND V.DEPARTMENT_CODE BETWEEN @DEPFROM AND @DEPTO"
                + (reportUtil.Status == "ALL" ? "" : "\r\n AND (AM.[STATUS]=@STATUS" + (reportUtil.Status == "P" ? " OR AM.[STATUS] IS NULL )" : ")"))
                + "\r\n ORDER BY DATECREATED,A.EMP_NO,A.OP_DESC";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            // Status "ALL" adds no status clause. "P" matches STATUS P or no review record at all,
            // agreeing with the ISNULL default, and any other value must match exactly. STATUS is
            // bound even when the clause is absent, and DEPTO is filled from DEPFROMTO. The dates
            // are sent as yyyy-MM-dd and compared with the day part of TRANSTAMP, so both end days
            // are included in full.
            param = new Dictionary<string, object>()
                                    {
                                        {dbconn.ParamSyntax+"PERIOD",Convert.ToString(reportUtil.PeriodFrom)},
                                        {dbconn.ParamSyntax+"DATEFROM",reportUtil.startDate.ToString("yyyy-MM-dd")},
                                        {dbconn.ParamSyntax+"DATETO",reportUtil.endDate.ToString("yyyy-MM-dd")},
                                        {dbconn.ParamSyntax+"EMPFROM",Convert.ToString(reportUtil.EmpFrom)},
                                        {dbconn.ParamSyntax+"EMPTO",Convert.ToString(reportUtil.EmpTo)},
                                        {dbconn.ParamSyntax+"DEPFROM",Convert.ToString(reportUtil.DepFrom)},
                                        {dbconn.ParamSyntax+"DEPTO",Convert.ToString(reportUtil.DEPFROMTO)},
                                        {dbconn.ParamSyntax+"STATUS",Convert.ToString(reportUtil.Status).Trim()}
                                    };

            try
            {
                bool Success = dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Returns true when at least one review record matches both EMP_NO and the text form of
        /// SValueDate, and false for an empty result.
        /// </summary>
        public bool GetAuditLORREVEX(BO.ReportUtility obj,DbConnect dbconn)
        {
            bool ckHas = false;
            DataTable dt = new DataTable();

            string strSql="SELECT DATECREATED,EMP_NO FROM AUDITDTL_LORREVEX WHERE EMP_NO=@EMP_NO AND DATECREATED=@DATECREATED";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                                    {
                                        {dbconn.ParamSyntax+"EMP_NO",Convert.ToString(obj.EmpNo)},
                                        {dbconn.ParamSyntax+"DATECREATED",Convert.ToString(obj.SValueDate)}
                                    };

            try
            {
                bool success = dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                #region Check Has Emp 
                if (dt.Rows.Count > 0) ckHas = true;
                #endregion
            }
            finally
            {
                param = null;
            }

            return ckHas;
        }

        /// <summary>
        /// Inserts one review record and returns its identity through AutoID. The insert is batched
        /// with SELECT CAST(scope_identity() AS int), and ExecuteScalar writes that scalar into the
        /// ref argument. scope_identity reports the identity from this scope, so one generated by a
        /// trigger's insert does not replace it.
        /// </summary>
        public void InsertAudit_LORREVEX(BO.AuditMainHeader obj, ref int AutoID,DbConnect dbconn)
        {
            string strSql = string.Empty;

            strSql = "INSERT INTO AUDITDTL_LORREVEX ([STATUS],DATECREATED,EMP_NO,REMARKS)"
                     + " VALUES(@STATUS,@DATECREATED,@EMP_NO,@REMARKS);SELECT CAST(scope_identity() AS int)";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>() 
                                    {
                                        {dbconn.ParamSyntax+"STATUS",obj.STATUS},
                                        {dbconn.ParamSyntax+"DATECREATED",obj.DATECREATED},
                                        {dbconn.ParamSyntax+"EMP_NO",obj.EMP_NO},
                                        {dbconn.ParamSyntax+"REMARKS",obj.REMARKS}
                                    };

            try
            {

                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref AutoID, param);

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
        /// Sets status and remarks on every review record sharing the given EMP_NO and DATECREATED.
        /// The affected row count is not checked, so zero matching rows raises no error.
        /// </summary>
        public void UpdateAudit_LORREVEX(BO.AuditMainHeader obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSql = string.Empty;

            strSql = "UPDATE AUDITDTL_LORREVEX"
                     + " SET [STATUS]=@STATUS,REMARKS=@REMARKS"
                     + " WHERE EMP_NO=@EMP_NO AND DATECREATED=@DATECREATED";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>() 
                                    {
                                        {dbconn.ParamSyntax+"STATUS",obj.STATUS},
                                        {dbconn.ParamSyntax+"REMARKS",obj.REMARKS},
                                        {dbconn.ParamSyntax+"DATECREATED",obj.DATECREATED},
                                        {dbconn.ParamSyntax+"EMP_NO",obj.EMP_NO}
                                    };

            try
            {

                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);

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
        /// Updates one review record by ID, using the Audit object's RowID as that ID, and chooses
        /// the statement from Type. Type 1 sets only REMARKS, 2 sets approval date, approver and
        /// status, and 3 sets approver and status without a date. All five parameters are supplied
        /// whatever the Type. Any other Type leaves strSql empty, and that empty text is still
        /// passed to ExecuteNonQuery.
        /// </summary>
        public void UpdateAudit_LORREVEX2(BO.Audit obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSql = string.Empty;

            if (obj.Type == 1)
                strSql = "UPDATE AUDITDTL_LORREVEX"
                     + " SET REMARKS=@REMARKS"
                     + " WHERE ID=@ID";
            else if (obj.Type == 2)
                strSql = "UPDATE AUDITDTL_LORREVEX"
                     + " SET APPROVED_DATE=@APPROVEDDATE, APPROVED_BY=@USERID, STATUS=@STATUS"
                     + " WHERE ID=@ID";
            else if (obj.Type == 3)
                strSql = "UPDATE AUDITDTL_LORREVEX"
                     + " SET APPROVED_BY=@USERID, STATUS=@STATUS"
                     + " WHERE ID=@ID";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>() 
                                    {
                                        {dbconn.ParamSyntax+"ID",obj.RowID},
                                        {dbconn.ParamSyntax+"REMARKS",obj.Remarks},
                                        {dbconn.ParamSyntax+"APPROVEDDATE",obj.ApprovedDate},
                                        {dbconn.ParamSyntax+"USERID",obj.User.UserID},
                                        {dbconn.ParamSyntax+"STATUS",obj.Status}
                                    };

            try
            {

                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);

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
        /// Returns through intID the ID of the newest review record for the employee with the given
        /// status. If none exists, it stamps DATECREATED with the current local time and inserts a
        /// new record, returning the generated ID instead. intID starts at 0 because 0 is the
        /// not-found signal tested below.
        /// </summary>
        public void UpdateAndReturnID(BO.AuditMainHeader obj,ref int intID, DbConnect dbconn)
        {
            intID = 0;

            string strQuery = "SELECT TOP 1 ID FROM AUDITDTL_LORREVEX WHERE [STATUS]=@STATUS AND EMP_NO=@EMP_NO ORDER BY DATECREATED DESC";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() 
                {
                    {dbconn.ParamSyntax+"STATUS",obj.STATUS},                    
                    {dbconn.ParamSyntax+"EMP_NO",obj.EMP_NO}
                };

            try
            {

                bool success = dbconn.ExecuteScalar(strQuery, dbconn.dbTrans, ref intID, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // The nested InsertAudit_LORREVEX replaces and then clears param itself. This
                // method has already finished with its own dictionary by that point, so nothing
                // here reads param afterwards.
                if (intID == 0)
                {
                    obj.DATECREATED = System.DateTime.Now;
                    InsertAudit_LORREVEX(obj, ref intID, dbconn);
                }
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Lists review records joined to EMPLOYEE for an employee range, a department list and a
        /// DATECREATED day range. Results are optionally narrowed by status and by the job grades
        /// that Page selects.
        /// </summary>
        public DataTable GetAuditHeaderAll(BO.AuditMainHeader obj,DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strPQuery = string.Empty;

            if (obj.Page != "")
            {
                #region Check Page Condition
                // PM and RGM map to grades R1 to R3, BC to R4 and R5, BM to R6, and HRGA to the G
                // grades plus G4SC and OC. An empty or unrecognised Page leaves strPQuery empty,
                // so no grade filter is added.
                if (obj.Page == "PM" || obj.Page  == "RGM")
                    strPQuery = "'R1','R2','R3'";
                else if (obj.Page == "BC")
                    strPQuery = "'R4','R5'";
                else if (obj.Page == "BM")
                    strPQuery = "'R6'";
                else if (obj.Page == "HRGA")
                    strPQuery = "'G1','G2','G3','G4','G4SC','G5','G6','G7','G8','G9','G10','G11','G12','OC'";
                #endregion
            }

            // DEPFROMTO is placed inside IN('...') as text, so several departments must already
            // include the quote-comma-quote separators: A','B yields IN('A','B'). XQuery and
            // UQuery are appended raw after the status clause. The grade filter sits on the outer
            // SELECT, where the derived table exposes JOB_GRADE_CODE. Both dates come back as
            // dd/mm/yyyy text.
            string strSql = "SELECT * FROM ( SELECT A.ID,CONVERT(VARCHAR(50), A.DATECREATED, 103) AS DATECREATED,JOB_GRADE_CODE, \r\n"
            + " A.EMP_NO,EMPLOYEE.EMP_NAME,EMPLOYEE.DEPARTMENT_CODE,EMPLOYEE.OCCUPATION_CODE, \r\n"
            + " A.STATUS,A.REMARKS,A.APPROVED_BY,CONVERT(VARCHAR(50), A.APPROVED_DATE, 103) AS APPROVED_DATE\r\n"
            + " FROM AUDITDTL_LORREVEX A,EMPLOYEE \r\n"
            + " WHERE A.EMP_NO = EMPLOYEE.EMP_NO \r\n"
            + " AND EMPLOYEE.EMP_NO BETWEEN @EMPFROM AND @EMPTO AND EMPLOYEE.DEPARTMENT_CODE IN('" + obj.ReportUtil.DEPFROMTO + "' )\r\n"
            + " AND CONVERT(DATE, DATECREATED) BETWEEN @DATEFROM AND @DATETO " + (obj.ReportUtil.Status == "ALL" ? "" : " AND A.STATUS = @STATUS ") + obj.XQuery + obj.UQuery + "\r\n"
            + " )A" + (strPQuery == "" ? "" : " WHERE A.JOB_GRADE_CODE IN (" + strPQuery + ")");

            // This also rewrites any "@" inside DEPFROMTO, XQuery or UQuery, since they were
            // joined into the text first.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            // STATUS is bound even when Status is "ALL" and the status clause is absent.
            param = new Dictionary<string, object>() 
                                    {
                                        {dbconn.ParamSyntax+"EMPFROM",obj.ReportUtil.EmpFrom},
                                        {dbconn.ParamSyntax+"EMPTO",obj.ReportUtil.EmpTo},
                                        {dbconn.ParamSyntax+"DATEFROM",obj.ReportUtil.startDate.ToString("yyyy-MM-dd")},
                                        {dbconn.ParamSyntax+"DATETO",obj.ReportUtil.endDate.ToString("yyyy-MM-dd")},
                                        {dbconn.ParamSyntax+"STATUS",obj.ReportUtil.Status}
                                    };

            try
            {
                bool Success = dbconn.FillTable(strSql, dbconn.dbTrans, ref dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Returns the field-level AUDITMAIN rows behind one review record: those whose TRANS_ID
        /// equals the record's ID, for the same employee and calendar day, oldest first. FIELD
        /// shows the REPORTCODE_M description when the CASE join finds one; an EMP_PROS row, for
        /// example, looks up CodeType PROS with Code equal to FIELDNAME. Tables no branch covers,
        /// such as ADDRESSES, fall back to the raw FIELDNAME. DETAIL is an empty-string column.
        /// </summary>
        public DataTable GetAuditDetailByHeaderID(BO.AuditMainHeader obj, DbConnect dbconn)
        {

            DataTable dt = new DataTable();

            string strSql = "SELECT CONVERT(VARCHAR(50), A.TRANSTAMP, 120) AS [DATE], \r\n"
                + " A.OP_DESC AS [TYPE],A.OP AS [ACTION], ISNULL(R.[Description],FIELDNAME) AS FIELD,A.USERID,''DETAIL,A.EMP_NO \r\n"
                + " FROM AuditMain A \r\n"
                + " LEFT JOIN REPORTCODE_M R ON \r\n"
                + " CASE \r\n"
                + " \tWHEN A.TABLENAME = 'EMPLOYEE' AND R.CodeType = 'EMP' AND A.FIELDNAME = R.Code THEN 1 \r\n"
                + " \tWHEN A.TABLENAME = 'EMP_PROS' AND R.CodeType = 'PROS' AND A.FIELDNAME = R.Code THEN 1 \r\n"
                + " \tWHEN A.TABLENAME = 'EMPMISC' AND R.CodeType = 'MISC' AND A.FIELDNAME = R.Code THEN 1 \r\n"
                + " \tWHEN A.TABLENAME = 'EMPLOYMT' AND R.CodeType = 'EPMT' AND A.FIELDNAME = R.Code THEN 1 \r\n"
                + " \tWHEN A.TABLENAME = 'EMP_ALW' AND R.CodeType = 'ALW' AND A.FIELDNAME = R.Code THEN 1 \r\n"
                + " \tWHEN A.TABLENAME = 'TERMINATION' AND R.CodeType = 'TER' AND A.FIELDNAME = R.Code THEN 1 \r\n"
                + " ELSE 0 \r\n"
                + " END = 1 \r\n"
                + " WHERE A.TRANS_ID = @TRANS_ID AND A.EMP_NO = @EmpNo AND CONVERT(DATE,A.TRANSTAMP)= @DateCreate\r\n"
                + " ORDER By A.TRANSTAMP ";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>() 
                                    {
                                        {dbconn.ParamSyntax+"TRANS_ID",obj.ID},
                                        {dbconn.ParamSyntax+"EmpNo",obj.EMP_NO},
                                        {dbconn.ParamSyntax+"DateCreate",obj.DATECREATED.ToString("yyyy-MM-dd")}
                                    };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, ref dt, param);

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

            return dt;
        }

    }
}
