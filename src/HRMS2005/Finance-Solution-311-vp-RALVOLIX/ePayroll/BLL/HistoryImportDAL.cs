/*
 * Reads and writes rows of HIS_IMPORT, grouped per user by USERID. DeleteByUserId clears a user's
 * rows, Insert adds one row per call, and GetByUserID and GetImportHistoryByUserId read the rows
 * back; the latter joins them to EMPLOYEE and EMP_PROS. Each method writes SQL with "@" markers,
 * swaps them for dbconn.ParamSyntax, and keys its parameter dictionary by ParamSyntax plus the
 * column name, so the keys match the rewritten markers. Every call passes dbconn.dbTrans, and a
 * non-blank dbconn.ErrMsg afterwards is raised as an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class HistoryImportDAL
    {
        /// <summary>
        /// Holds the parameters of the call in progress only; each method assigns it fresh and its
        /// finally block resets it to null.
        /// </summary>
        private Dictionary<String, Object> param;
        public const string tablename = "HIS_IMPORT";

        public HistoryImportDAL()
        {
        }

        /// <summary>
        /// Deletes every HIS_IMPORT row for obj.USERID, and finding no rows is not an error. The
        /// ExecuteNonQuery result is discarded, so only ErrMsg or a thrown exception signals
        /// failure.
        /// </summary>
        public void DeleteByUserId(HistoryImport obj,DbConnect dbconn)
        {
            string sqlStmt = "DELETE FROM HIS_IMPORT " + "" + "WHERE  USERID=@USERID";
            // Example: if ParamSyntax were ":", "@USERID" becomes ":USERID", and the dictionary
            // key below is also ":USERID", so the two line up.
            sqlStmt = sqlStmt.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>() 
                     { 
                                  {dbconn.ParamSyntax + "USERID",obj.USERID}};
            try
            {
                dbconn.ExecuteNonQuery(sqlStmt, dbconn.dbTrans,param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                // Clears the shared field whether the statement succeeded or threw.
                param = null;
            }
        }
        
        /// <summary>
        /// Inserts one row of seven columns; the column list and the value markers are in the same
        /// order, and each marker has a matching dictionary key below.
        /// </summary>
        public void Insert(HistoryImport obj, DbConnect dbconn)
        {
            string sqlStmt = "INSERT INTO" + "\r\n" +
                                "HIS_IMPORT" + "\r\n" +
                                "(" + "\r\n" +
                                "[EMP_NO]," + "\r\n" +
                                "[IMPORT_SALARY]," + "\r\n" +
                                "[CAPPED_SALARY]," + "\r\n" +
                                "[NEW_SALARY]," + "\r\n" +
                                "[CAREER_ID]," + "\r\n" +
                                "[IMPORT_DATE]," + "\r\n" +
                                "[USERID]" + "\r\n" +
                                ")" + "\r\n" +
                                "Values" + "\r\n" +
                                "(" + "\r\n" +
                                "@EMP_NO," + "\r\n" +
                                "@IMPORT_SALARY," + "\r\n" +
                                "@CAPPED_SALARY," + "\r\n" +
                                "@NEW_SALARY," + "\r\n" +
                                "@CAREER_ID," + "\r\n" +
                                "@IMPORT_DATE," + "\r\n" +
                                "@USERID" + "\r\n" +
                                ")";
            // The bracketed column names contain no "@", so the Replace touches only the value
            // markers.
            sqlStmt = sqlStmt.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<String, Object>()         
                         {
                                  {dbconn.ParamSyntax + "EMP_NO",obj.EMP_NO},
                                  {dbconn.ParamSyntax + "IMPORT_SALARY",obj.IMPORT_SALARY},
                                  {dbconn.ParamSyntax + "CAPPED_SALARY",obj.CAPPED_SALARY},
                                  {dbconn.ParamSyntax + "NEW_SALARY",obj.NEW_SALARY},
                                  {dbconn.ParamSyntax + "CAREER_ID",obj.CAREER_ID},
                                  {dbconn.ParamSyntax + "IMPORT_DATE",obj.IMPORT_DATE},
                                  {dbconn.ParamSyntax + "USERID",obj.USERID}
                         };
            try
            {
                dbconn.ExecuteNonQuery(sqlStmt, dbconn.dbTrans,param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exception) { throw exception; }
            finally { param = null; }
        }

        /// <summary>
        /// Returns every column of the user's HIS_IMPORT rows, reading through dbconn.dbTrans as
        /// the writes in this class do.
        /// </summary>
        public DataTable GetByUserID(HistoryImport obj,DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            StringBuilder sqlStmt = new StringBuilder();
            sqlStmt.Append("SELECT * FROM HIS_IMPORT");
            sqlStmt.Append(" ");
            // The space appended above keeps "HIS_IMPORT" and "WHERE" apart in the final text.
            sqlStmt.Append("WHERE " + "USERID=@USERID");

            string sqlQuery = sqlStmt.ToString().Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>() { 
                        {dbconn.ParamSyntax + "USERID",obj.USERID} };   

            try
            {
               
                    dbconn.FillTable(sqlQuery, dbconn.dbTrans,ref dt, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                param = null;
            }
            return (dt);
        }

        /// <summary>
        /// Joins each import row to the EMP_PROS row whose CAREERID matches, and that row to
        /// EMPLOYEE by EMP_NO. Because these are inner joins written in WHERE, import rows with no
        /// matching career or employee are left out.
        /// </summary>
        public DataTable GetImportHistoryByUserId(HistoryImport obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            StringBuilder sqlStmt = new StringBuilder();
            // RTRIM strips trailing padding from the text columns and keeps the original names as
            // aliases; the three salary figures come from HIS_IMPORT, while the scale and dates
            // come from EMP_PROS.
            sqlStmt.Append("SELECT RTRIM(E.EMP_NO)EMP_NO,RTRIM(E.EMP_NAME)EMP_NAME,E.SEX,EP.CODE,RTRIM(EP.SALARY_SCALE)SALARY_SCALE,H.IMPORT_SALARY,H.CAPPED_SALARY,H.NEW_SALARY,EP.PAY_EFFECTIVE_DATE,EP.PROGRESSION_DATE,E.NATIONAL_CODE \r\n");
            sqlStmt.Append(" FROM EMPLOYEE E, EMP_PROS EP,HIS_IMPORT H \r\n");
            sqlStmt.Append(" WHERE E.EMP_NO=EP.EMP_NO AND H.CAREER_ID = EP.CAREERID \r\n");
            // The only "@" in this query is the USERID marker, so the Replace below changes just
            // that one.
            sqlStmt.Append(" AND H.USERID = @USERID ");

            string sqlQuery = sqlStmt.ToString().Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>() { 
                        {dbconn.ParamSyntax + "USERID",obj.USERID} };

            try
            {

                dbconn.FillTable(sqlQuery, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                param = null;
            }
            return (dt);
        }
    }
}
