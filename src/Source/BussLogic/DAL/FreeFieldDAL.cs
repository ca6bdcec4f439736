/*
 * Reads and updates rows of the FREEFIELD table through a DbConnect supplied by the caller,
 * passing that connection's dbTrans on every call. Each method builds SQL with '@' placeholders
 * and swaps every '@' for dbconn.ParamSyntax. It then fills the shared param field with keys
 * carrying the same prefix and runs FillTable or ExecuteNonQuery. A non-empty ErrMsg on the
 * connection is turned into an exception. Because param is one instance field, set at the start of
 * each call and cleared in finally, a single instance must not run two calls at the same time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using ObjectLayer.EntityLayer;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data.SqlClient;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class FreeFieldDAL
    {
        /// <summary>
        /// Parameter map for the call in progress. Keys are ParamSyntax plus the name used in the
        /// SQL, so they match the placeholders once '@' has been replaced. It is set to null in
        /// every finally block, so it holds values only while a call runs.
        /// </summary>
        private Dictionary<string, object> param;
        public const string tablename = "FREEFIELD";

        public FreeFieldDAL()
        {			
        }

        #region list free field min for rpt code ST and TK
        /// <summary>
        /// Returns the FREEFIELD rows whose LINE equals obj[0].Line or obj[1].Line. The list must
        /// hold at least two items or indexing throws, and any items after the second are ignored.
        /// If both items carry the same Line, the OR simply matches the same rows once. If neither
        /// value matches, the result is an empty table with the five selected columns.
        /// </summary>
        public DataTable LoadFreeFieldMin(List<FreeField> obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // '<' and '>' are stripped from DESCRIPTION and CAPTION, so '<Cost Centre>' comes back
            // as 'Cost Centre'. The aliases keep the original column names for callers. Note that
            // obj[1] is bound to the placeholder named LINE3.
            string sqlstr = "SELECT ID,CTLFIELD,REPLACE(REPLACE([DESCRIPTION],'>',''),'<','')DESCRIPTION,REPLACE(REPLACE([CAPTION],'>',''),'<','')CAPTION,LINE FROM FREEFIELD WHERE LINE = @LINE1 OR LINE = @LINE3";
            // Every '@' is replaced, so with a ParamSyntax of ':' the placeholder '@LINE1' becomes
            // ':LINE1'. The string holds no other '@' that this could alter.
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

            // Each Line is converted with Convert.ToInt16, which throws if the value cannot be
            // read as, or does not fit in, a 16-bit integer (-32768 to 32767).
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "LINE1",Convert.ToInt16(obj[0].Line)},
                    {dbconn.ParamSyntax + "LINE3",Convert.ToInt16(obj[1].Line)},
               };

            try
            {
                // FillTable loads the result into dt through the ref argument, inside the
                // connection's current transaction.
                dbconn.FillTable(sqlstr, dbconn.dbTrans, ref dt, param);

                // DbConnect reports a failed command through ErrMsg, so this check raises the
                // message as an exception instead of returning a partial or empty table.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on success and on failure, so no stale parameters are left in the shared
                // field.
                param = null;
            }
            return dt;
        }
        #endregion

        #region list free field max for rpt code ST and TK
        /// <summary>
        /// Same query and error handling as LoadFreeFieldMin, but matches four LINE values, so the
        /// list needs at least four items. Indexes are bound out of name order: obj[1] goes to
        /// LINE3, obj[2] to LINE2 and obj[3] to LINE4. Since the WHERE clause ORs all four, the
        /// order has no effect on which rows come back.
        /// </summary>
        public DataTable LoadFreeFieldMax(List<FreeField> obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlstr = "SELECT ID,CTLFIELD,REPLACE(REPLACE([DESCRIPTION],'>',''),'<','')DESCRIPTION,REPLACE(REPLACE([CAPTION],'>',''),'<','')CAPTION,LINE FROM FREEFIELD WHERE LINE = @LINE1 OR LINE = @LINE3 OR LINE = @LINE2 OR LINE = @LINE4";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "LINE1",Convert.ToInt16(obj[0].Line)},
                    {dbconn.ParamSyntax + "LINE3",Convert.ToInt16(obj[1].Line)},
                    {dbconn.ParamSyntax + "LINE2",Convert.ToInt16(obj[2].Line)},
                    {dbconn.ParamSyntax + "LINE4",Convert.ToInt16(obj[3].Line)}
               };

            try
            {
                dbconn.FillTable(sqlstr, dbconn.dbTrans, ref dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        #endregion


        #region Get Free Field By Reportcode
        /// <summary>
        /// Finds one FREEFIELD row whose CTLFIELD matches the column mapped from a report code. The
        /// code must exist in REPORTCODE_M with CODETYPE 'MISC' and start with CHAR, NUM, BOOL or
        /// DATE.
        /// </summary>
        public DataTable GetFreeFieldByReportCode(string code, DbConnect dbConn)
        {
            DataTable dt = new DataTable();
            // The CASE reruns the same scalar subquery in every branch, and the subquery yields
            // the code itself when it qualifies. CHARn maps to FIELDn, NUMERICn to NUMn and
            // BOOLEANn to BOOLn, for n from 1 to 20. So 'CHAR3' gives 'FIELD3' and 'NUMERIC12'
            // gives 'NUM12'. Any other qualifying code, such as 'DATE1' or 'CHAR21', falls to ELSE
            // and is compared as-is. An unknown code makes the subquery NULL, CTLFIELD = NULL
            // never holds, and the table comes back empty. TOP 1 has no ORDER BY, so if several
            // rows share the CTLFIELD, which one is returned is not fixed.
            string sqlstr = "SELECT TOP 1 * FROM FREEFIELD WHERE CTLFIELD = "

                + " CASE WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR1' THEN 'FIELD1' "
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR2' THEN 'FIELD2'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR3' THEN 'FIELD3'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR4' THEN 'FIELD4'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR5' THEN 'FIELD5'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR6' THEN 'FIELD6'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR7' THEN 'FIELD7'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR8' THEN 'FIELD8'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR9' THEN 'FIELD9'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR10' THEN 'FIELD10'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR11' THEN 'FIELD11'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR12' THEN 'FIELD12'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR13' THEN 'FIELD13'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR14' THEN 'FIELD14'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR15' THEN 'FIELD15'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR16' THEN 'FIELD16'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR17' THEN 'FIELD17'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR18' THEN 'FIELD18'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR19' THEN 'FIELD19'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'CHAR20' THEN 'FIELD20'"
				+ "  WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC1' THEN 'NUM1'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC2' THEN 'NUM2'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC3' THEN 'NUM3'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC4' THEN 'NUM4'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC5' THEN 'NUM5'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC6' THEN 'NUM6'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC7' THEN 'NUM7'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC8' THEN 'NUM8'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC9' THEN 'NUM9'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC10' THEN 'NUM10'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC11' THEN 'NUM11'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC12' THEN 'NUM12'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC13' THEN 'NUM13'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC14' THEN 'NUM14'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC15' THEN 'NUM15'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC16' THEN 'NUM16'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC17' THEN 'NUM17'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC18' THEN 'NUM18'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC19' THEN 'NUM19'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'NUMERIC20' THEN 'NUM20'"
				+ "  WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN1' THEN 'BOOL1'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN2' THEN 'BOOL2'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN3' THEN 'BOOL3'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN4' THEN 'BOOL4'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN5' THEN 'BOOL5'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN6' THEN 'BOOL6'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN7' THEN 'BOOL7'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN8' THEN 'BOOL8'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN9' THEN 'BOOL9'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN10' THEN 'BOOL10'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN11' THEN 'BOOL11'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN12' THEN 'BOOL12'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN13' THEN 'BOOL13'"
                + " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN14' THEN 'BOOL14'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN15' THEN 'BOOL15'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN16' THEN 'BOOL16'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN17' THEN 'BOOL17'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN18' THEN 'BOOL18'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN19' THEN 'BOOL19'"
				+ " WHEN (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) = 'BOOLEAN20' THEN 'BOOL20'"
				+ "		ELSE " 
				+ " (SELECT CODE FROM REPORTCODE_M WHERE CODETYPE = 'MISC' AND (CODE LIKE 'CHAR%' OR CODE LIKE 'NUM%' OR CODE LIKE 'BOOL%' OR CODE LIKE 'DATE%') AND CODE = @CODE) "
				+ " END ";

            // Replaces every one of the many @CODE occurrences. All of them then refer to the
            // single parameter added below.
            sqlstr = sqlstr.Replace("@", dbConn.ParamSyntax);

            // A single entry serves every placeholder in the statement, because they all share the
            // name CODE.
            param = new Dictionary<string, object>
               {
					{dbConn.ParamSyntax + "CODE",code},
               };

            try
            {
                // If REPORTCODE_M holds more than one matching row for the code, the scalar
                // subquery returns several values and the statement fails. That failure then
                // surfaces through ErrMsg or the catch.
                dbConn.FillTable(sqlstr, dbConn.dbTrans, ref dt, param);

                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Cleared whether the query succeeded or failed.
                param = null;
            }
            // Holds at most one row, because of TOP 1.
            return dt;
        }
        #endregion

        #region Update 
        /// <summary>
        /// Overwrites only CAPTION on the FREEFIELD row with obj.ID; all other columns stay
        /// unchanged. If no row has that ID, nothing changes and no error is raised, since no
        /// affected-row count is inspected. The caption is stored exactly as given, including any
        /// '&lt;' or '&gt;'. Only the two load methods strip those characters, and they do so when
        /// reading.
        /// </summary>
        public void Update(FreeField obj, DbConnect dbconn)
        {
            string sqlstr;

            sqlstr = "UPDATE FREEFIELD SET [CAPTION]=@CAPTION WHERE ID=@ID";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
                {
                   {dbconn.ParamSyntax + "CAPTION",obj.Caption},
				   {dbconn.ParamSyntax + "ID",obj.ID},
               };

            try
            {
                // Runs inside dbconn.dbTrans, so the change commits or rolls back together with
                // the caller's transaction.
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);

                // As with the reads, a failure reported only through ErrMsg is raised here so the
                // caller sees it.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Cleared even when the update fails.
                param = null;
            }
        }
        #endregion

    }
}
