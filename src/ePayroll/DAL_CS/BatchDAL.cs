/*
 * Reads and writes rows of the BATCH table, each tying a batch group and description to a period,
 * a cycle code, a query text and a report id. Every method builds its SQL as a string, fills the
 * shared param field and runs it through the given DbConnect on dbconn.dbTrans. The write methods
 * and the two loaders turn a non-empty dbconn.ErrMsg into an exception, and every method clears
 * param in finally. InitializeBatch rebuilds a whole year by copying the previous year's rows
 * month by month and then adding DEFAULT rows for each cycle code.
 */
using System;
using System.Data;
using System.Web;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Microsoft.VisualBasic;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class BatchDAL
    {
        #region Property

        /// <summary>
        /// Shared by every method: each call replaces it with a fresh dictionary and sets it back
        /// to null in finally, so it carries nothing between calls.
        /// </summary>
        private Dictionary<string, object> param;
        /// <summary>
        /// Table name spliced into all SQL text built here.
        /// </summary>
        private string tablename = "BATCH";

        #endregion
        #region Method



        public void Insert(Batch batch, DbConnect dbconn)
        {
            // Placeholders are written with @ and rewritten on the next line, so the parameter
            // keys below must use the same names after ParamSyntax.
            string sqlSyntax = "INSERT INTO" + Constants.vbCrLf + tablename + Constants.vbCrLf + "(" + Constants.vbCrLf + "[BATCH_GROUP]," + Constants.vbCrLf + "[DESCRIPTION]," + Constants.vbCrLf + "[TRANSACTIONDATE]," + Constants.vbCrLf + "[PERIOD]," + Constants.vbCrLf + "[CYCLE]," + Constants.vbCrLf + "[QUERY_DATA]," + Constants.vbCrLf + "[REPORTID]" + Constants.vbCrLf + ")" + Constants.vbCrLf + "VALUES" + Constants.vbCrLf + "(" + Constants.vbCrLf + "@BATCH_GROUP," + Constants.vbCrLf + "@DESCRIPTION," + Constants.vbCrLf + "@TRANSACTIONDATE," + Constants.vbCrLf + "@PERIOD," + Constants.vbCrLf + "@CYCLE," + Constants.vbCrLf + "@QUERY_DATA," + Constants.vbCrLf + "@REPORTID" + Constants.vbCrLf + ") ";
            // Replaces every @ in the text, so any literal @ added to this SQL would be rewritten
            // too.
            sqlSyntax = sqlSyntax.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "BATCH_GROUP", batch.BATCH_GROUP);
            param.Add(dbconn.ParamSyntax + "DESCRIPTION", batch.DESCRIPTION);
            param.Add(dbconn.ParamSyntax + "TRANSACTIONDATE", batch.TRANSACTIONDATE);
            // PERIOD and CYCLE must be set: the stored values are PERIOD.Value and CYCLE.Code, and
            // a null object throws before the database is reached.
            param.Add(dbconn.ParamSyntax + "PERIOD", batch.PERIOD.Value);
            param.Add(dbconn.ParamSyntax + "CYCLE", batch.CYCLE.Code);
            param.Add(dbconn.ParamSyntax + "QUERY_DATA", batch.QUERY_DATA);
            param.Add(dbconn.ParamSyntax + "REPORTID", batch.REPORTID);
            try
            {
                // Runs on whatever transaction dbconn.dbTrans holds, so the insert shares it with
                // other calls made on this connection.
                dbconn.ExecuteNonQuery(sqlSyntax, dbconn.dbTrans, param);

                // Database errors are read from dbconn.ErrMsg after the call; a message that is
                // non-empty after trimming becomes an Exception carrying that text. ErrMsg must
                // not be null, since Trim is called on it.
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
                // Runs on success and failure alike, so param never keeps values from this call.
                param = null;
            }
        }

        public void UpdateByReportId(Batch batch, DbConnect dbconn)
        {
            // Matches on REPORTID only and leaves REPORTID unchanged; InitializeBatch copies
            // REPORTID into every month it creates and gives all DEFAULT rows 0, so one call can
            // update rows across many periods and cycles.
            string sqlSyntax = "UPDATE " + tablename + Constants.vbCrLf + "SET" + Constants.vbCrLf + "[BATCH_GROUP]=@BATCH_GROUP," + Constants.vbCrLf + "[DESCRIPTION]=@DESCRIPTION," + Constants.vbCrLf + "[TRANSACTIONDATE]=@TRANSACTIONDATE," + Constants.vbCrLf + "[PERIOD]=@PERIOD," + Constants.vbCrLf + "[CYCLE]=@CYCLE," + Constants.vbCrLf + "[QUERY_DATA]=@QUERY_DATA " + Constants.vbCrLf + "WHERE" + Constants.vbCrLf + "[REPORTID]=@REPORTID; ";
            sqlSyntax = sqlSyntax.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "BATCH_GROUP", batch.BATCH_GROUP);
            param.Add(dbconn.ParamSyntax + "DESCRIPTION", batch.DESCRIPTION);
            param.Add(dbconn.ParamSyntax + "TRANSACTIONDATE", batch.TRANSACTIONDATE);
            param.Add(dbconn.ParamSyntax + "PERIOD", batch.PERIOD.Value);
            param.Add(dbconn.ParamSyntax + "CYCLE", batch.CYCLE.Code);
            param.Add(dbconn.ParamSyntax + "QUERY_DATA", batch.QUERY_DATA);
            param.Add(dbconn.ParamSyntax + "REPORTID", batch.REPORTID);
            try
            {
                dbconn.ExecuteNonQuery(sqlSyntax, dbconn.dbTrans, param);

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

        public void Delete(Batch BatchObj, DbConnect dbconn)
        {

            // Removes every row with the batch's REPORTID, in all periods and cycles; only
            // REPORTID is read from BatchObj.
            string sqlSyntax = "DELETE" + Constants.vbCrLf + "FROM " + tablename + Constants.vbCrLf + "WHERE" + Constants.vbCrLf + "REPORTID=@REPORTID";
            sqlSyntax = sqlSyntax.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "REPORTID", BatchObj.REPORTID } };
            try
            {
                dbconn.ExecuteNonQuery(sqlSyntax, dbconn.dbTrans, param);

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
        /// Returns a DataSet holding one table of whole BATCH rows for the batch's period, cycle
        /// and group, newest TRANSACTIONDATE first; the table is added only when no error was
        /// reported.
        /// </summary>
        public DataSet LoadQuerybyBatchPeriodCycle(Batch BatchObj, DbConnect dbconn)
        {

            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            // Unlike the write methods, keys use a literal @ and the SQL below is not rewritten
            // with ParamSyntax; there is no catch, so errors pass straight to the caller after
            // finally.
            param.Add("@CYCLE", BatchObj.CYCLE.Code);
            param.Add("@PERIOD", BatchObj.PERIOD.Value);
            param.Add("@BATCH_GROUP", BatchObj.BATCH_GROUP);
            try
            {
                string sqlSyntax = "SELECT" + Constants.vbCrLf + "*" + Constants.vbCrLf + "FROM " + tablename + Constants.vbCrLf + "WHERE" + Constants.vbCrLf + "[PERIOD]=@PERIOD" + Constants.vbCrLf + "AND" + Constants.vbCrLf + "[CYCLE]=@CYCLE" + Constants.vbCrLf + "AND" + Constants.vbCrLf + "[BATCH_GROUP]=@BATCH_GROUP" + Constants.vbCrLf + "ORDER BY" + Constants.vbCrLf + "[TRANSACTIONDATE] DESC;";
                bool complete = dbconn.FillTable(sqlSyntax, dbconn.dbTrans, dt, param);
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
        /// Lists the BATCH_GROUP values stored for one period and cycle in descending order; there
        /// is no DISTINCT, so a group held by several rows appears once per row. The period is
        /// matched on period.sPeriod rather than the Value used by Insert.
        /// </summary>
        public DataTable LoadByPeriodCycle(Period period, Cycle cycle, DbConnect dbconn)
        {

            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add("@CYCLE", cycle.Code);
            param.Add("@PERIOD", period.sPeriod);
            try
            {
                string sqlSyntax = "SELECT" + Constants.vbCrLf + " BATCH_GROUP " + Constants.vbCrLf + "FROM " + tablename + Constants.vbCrLf + "WHERE" + Constants.vbCrLf + "[PERIOD]=@PERIOD" + Constants.vbCrLf + "AND" + Constants.vbCrLf + "[CYCLE]=@CYCLE ORDER BY BATCH_GROUP DESC;";
                bool complete = dbconn.FillTable(sqlSyntax, dbconn.dbTrans, dt, param);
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

            // The DataSet only wraps the filled table; index 0 always exists here because an error
            // throws before the table is added.
            return ds.Tables[0];
        }

        /// <summary>
        /// Rebuilds every BATCH row of the year period.IniYear from the previous year's rows in one
        /// SQL batch and returns the value ExecuteScalar writes into recAff.
        /// </summary>
        public int InitializeBatch(Period period, DbConnect dbconn)
        {
            int recAff = 0;
            // Only the year is passed; every other @ name in the script is a T-SQL local variable
            // declared inside it.
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "Year", period.IniYear} };
            // The script first deletes the year's periods, compared as strings from the year
            // followed by 01 to the year followed by 12, so a rerun replaces rather than
            // duplicates. Each month builds a six-character period, zero-padding months below 10
            // (month 3 gives year plus 03, month 11 year plus 11), copies each row of that month a
            // year earlier with TRANSACTIONDATE set to GETDATE(), then adds a DEFAULT/DEFAULT row
            // with REPORTID 0 for each of cycles M, E, B, S and 1 to 5 lacking one; only M gets an
            // empty QUERY_DATA, the rest NULL.
            string sqlSyntax = "DECLARE @LOOPCOUNT INT; " + Constants.vbCrLf + " DECLARE @PERIODCNT VARCHAR(6); " + Constants.vbCrLf + " DECLARE @PERIOD VARCHAR(6); " + Constants.vbCrLf + " DECLARE @BATCH_GROUP VARCHAR(25); " + Constants.vbCrLf + " DECLARE @DESCRIPTION VARCHAR(50); " + Constants.vbCrLf + " DECLARE @PERIOD2  VARCHAR(6); " + Constants.vbCrLf + " DECLARE @CYCLE          VARCHAR(1); " + Constants.vbCrLf + " DECLARE @QUERY_DATA  VARCHAR(250); " + Constants.vbCrLf + " DECLARE @REPORTID INT; " + Constants.vbCrLf + " DECLARE @DEFAULT_COUNT INT; " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + " DELETE FROM " + tablename + " WHERE PERIOD BETWEEN (SELECT CONVERT(NVARCHAR(4), @YEAR)+'01') AND (SELECT CONVERT(VARCHAR(4), @YEAR)+'12'); " + Constants.vbCrLf + " SET @LOOPCOUNT                = 1; " + Constants.vbCrLf + " WHILE @LOOPCOUNT <= 12 " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + " IF @LOOPCOUNT < 10 " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "       SET @PERIODCNT    = (SELECT CONVERT(VARCHAR(4), @YEAR-1))         + '0' + (SELECT CONVERT(VARCHAR(1), @LOOPCOUNT)); " + Constants.vbCrLf + "       SET @PERIOD       = (SELECT CONVERT(VARCHAR(4), @YEAR))           + '0' + (SELECT CONVERT(VARCHAR(1), @LOOPCOUNT)); " + Constants.vbCrLf + " END " + Constants.vbCrLf + " ELSE " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "       SET @PERIODCNT    = (SELECT CONVERT(VARCHAR(4), @YEAR-1))         + (SELECT CONVERT(VARCHAR(2), @LOOPCOUNT)); " + Constants.vbCrLf + "       SET @PERIOD       = (SELECT CONVERT(VARCHAR(4), @YEAR))           + (SELECT CONVERT(VARCHAR(2), @LOOPCOUNT)); " + Constants.vbCrLf + " END " + Constants.vbCrLf + " PRINT 'PERIOD FROM: ' + @PERIODCNT + ' PERIOD TO: ' + @PERIOD; " + Constants.vbCrLf + " DECLARE BATCH_CURSOR CURSOR FOR " + Constants.vbCrLf + " SELECT BATCH_GROUP, [DESCRIPTION], PERIOD, CYCLE, QUERY_DATA, REPORTID FROM " + tablename + " WHERE PERIOD = @PERIODCNT; " + Constants.vbCrLf + " OPEN BATCH_CURSOR; " + Constants.vbCrLf + " FETCH NEXT FROM BATCH_CURSOR INTO " + Constants.vbCrLf + " @BATCH_GROUP, @DESCRIPTION, @PERIOD2, @CYCLE, @QUERY_DATA, @REPORTID; " + Constants.vbCrLf + " WHILE @@FETCH_STATUS = 0 " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "       INSERT INTO " + tablename + " (BATCH_GROUP, [DESCRIPTION], PERIOD, CYCLE, QUERY_DATA, REPORTID, TRANSACTIONDATE)  " + Constants.vbCrLf + "       VALUES (@BATCH_GROUP, @DESCRIPTION, @PERIOD, @CYCLE, @QUERY_DATA, @REPORTID, GETDATE()); " + Constants.vbCrLf + "       FETCH NEXT FROM BATCH_CURSOR INTO @BATCH_GROUP, @DESCRIPTION, @PERIOD2, @CYCLE, @QUERY_DATA, @REPORTID; " + Constants.vbCrLf + " END " + Constants.vbCrLf + " CLOSE       BATCH_CURSOR; " + Constants.vbCrLf + " DEALLOCATE  BATCH_CURSOR; " + Constants.vbCrLf + " SELECT @DEFAULT_COUNT=COUNT(*) FROM " + tablename + " WHERE BATCH_GROUP='DEFAULT' AND [DESCRIPTION]='DEFAULT' AND PERIOD=@PERIOD AND CYCLE='M'; " + Constants.vbCrLf + " IF (@DEFAULT_COUNT <= 0) " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "             INSERT INTO " + tablename + " (BATCH_GROUP, [DESCRIPTION], PERIOD, CYCLE, QUERY_DATA, REPORTID)  " + Constants.vbCrLf + "             VALUES ('DEFAULT', 'DEFAULT', @PERIOD, 'M', '', 0); " + Constants.vbCrLf + "       END " + Constants.vbCrLf + " SELECT @DEFAULT_COUNT=COUNT(*) FROM " + tablename + " WHERE BATCH_GROUP='DEFAULT' AND [DESCRIPTION]='DEFAULT' AND PERIOD=@PERIOD AND CYCLE='E'; " + Constants.vbCrLf + " IF (@DEFAULT_COUNT <= 0) " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "             INSERT INTO " + tablename + " (BATCH_GROUP, [DESCRIPTION], PERIOD, CYCLE, QUERY_DATA, REPORTID)  " + Constants.vbCrLf + "             VALUES ('DEFAULT', 'DEFAULT', @PERIOD, 'E', NULL, 0); " + Constants.vbCrLf + "       END " + Constants.vbCrLf + " SELECT @DEFAULT_COUNT=COUNT(*) FROM " + tablename + " WHERE BATCH_GROUP='DEFAULT' AND [DESCRIPTION]='DEFAULT' AND PERIOD=@PERIOD AND CYCLE='B'; " + Constants.vbCrLf + " IF (@DEFAULT_COUNT <= 0) " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "             INSERT INTO " + tablename + " (BATCH_GROUP, [DESCRIPTION], PERIOD, CYCLE, QUERY_DATA, REPORTID)  " + Constants.vbCrLf + "             VALUES ('DEFAULT', 'DEFAULT', @PERIOD, 'B', NULL, 0); " + Constants.vbCrLf + "       END " + Constants.vbCrLf + " SELECT @DEFAULT_COUNT=COUNT(*) FROM " + tablename + " WHERE BATCH_GROUP='DEFAULT' AND [DESCRIPTION]='DEFAULT' AND PERIOD=@PERIOD AND CYCLE='S'; " + Constants.vbCrLf + " IF (@DEFAULT_COUNT <= 0) " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "             INSERT INTO " + tablename + " (BATCH_GROUP, [DESCRIPTION], PERIOD, CYCLE, QUERY_DATA, REPORTID)  " + Constants.vbCrLf + "             VALUES ('DEFAULT', 'DEFAULT', @PERIOD, 'S', NULL, 0); " + Constants.vbCrLf + "       END " + Constants.vbCrLf + " SELECT @DEFAULT_COUNT=COUNT(*) FROM " + tablename + " WHERE BATCH_GROUP='DEFAULT' AND [DESCRIPTION]='DEFAULT' AND PERIOD=@PERIOD AND CYCLE='1'; " + Constants.vbCrLf + " IF (@DEFAULT_COUNT <= 0) " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "             INSERT INTO " + tablename + " (BATCH_GROUP, [DESCRIPTION], PERIOD, CYCLE, QUERY_DATA, REPORTID)  " + Constants.vbCrLf + "             VALUES ('DEFAULT', 'DEFAULT', @PERIOD, '1', NULL, 0); " + Constants.vbCrLf + "       END " + Constants.vbCrLf + " SELECT @DEFAULT_COUNT=COUNT(*) FROM " + tablename + " WHERE BATCH_GROUP='DEFAULT' AND [DESCRIPTION]='DEFAULT' AND PERIOD=@PERIOD AND CYCLE='2'; " + Constants.vbCrLf + " IF (@DEFAULT_COUNT <= 0) " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "             INSERT INTO " + tablename + " (BATCH_GROUP, [DESCRIPTION], PERIOD, CYCLE, QUERY_DATA, REPORTID)  " + Constants.vbCrLf + "             VALUES ('DEFAULT', 'DEFAULT', @PERIOD, '2', NULL, 0); " + Constants.vbCrLf + "       END " + Constants.vbCrLf + " SELECT @DEFAULT_COUNT=COUNT(*) FROM " + tablename + " WHERE BATCH_GROUP='DEFAULT' AND [DESCRIPTION]='DEFAULT' AND PERIOD=@PERIOD AND CYCLE='3'; " + Constants.vbCrLf + " IF (@DEFAULT_COUNT <= 0) " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "             INSERT INTO " + tablename + " (BATCH_GROUP, [DESCRIPTION], PERIOD, CYCLE, QUERY_DATA, REPORTID)  " + Constants.vbCrLf + "             VALUES ('DEFAULT', 'DEFAULT', @PERIOD, '3', NULL, 0); " + Constants.vbCrLf + "       END " + Constants.vbCrLf + " SELECT @DEFAULT_COUNT=COUNT(*) FROM " + tablename + " WHERE BATCH_GROUP='DEFAULT' AND [DESCRIPTION]='DEFAULT' AND PERIOD=@PERIOD AND CYCLE='4'; " + Constants.vbCrLf + " IF (@DEFAULT_COUNT <= 0) " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "             INSERT INTO " + tablename + " (BATCH_GROUP, [DESCRIPTION], PERIOD, CYCLE, QUERY_DATA, REPORTID)  " + Constants.vbCrLf + "             VALUES ('DEFAULT', 'DEFAULT', @PERIOD, '4', NULL, 0); " + Constants.vbCrLf + "       END " + Constants.vbCrLf + " SELECT @DEFAULT_COUNT=COUNT(*) FROM " + tablename + " WHERE BATCH_GROUP='DEFAULT' AND [DESCRIPTION]='DEFAULT' AND PERIOD=@PERIOD AND CYCLE='5'; " + Constants.vbCrLf + " IF (@DEFAULT_COUNT <= 0) " + Constants.vbCrLf + " BEGIN " + Constants.vbCrLf + "             INSERT INTO " + tablename + " (BATCH_GROUP, [DESCRIPTION], PERIOD, CYCLE, QUERY_DATA, REPORTID)  " + Constants.vbCrLf + "             VALUES ('DEFAULT', 'DEFAULT', @PERIOD, '5', NULL, 0); " + Constants.vbCrLf + "       END " + Constants.vbCrLf + " SET @LOOPCOUNT = @LOOPCOUNT + 1; " + Constants.vbCrLf + " END " + Constants.vbCrLf + " END ";
            try
            {
                // The script's cursor is declared, closed and deallocated within each month's
                // pass; without the DEALLOCATE the next pass's DECLARE of the same name would
                // fail. DEFAULT rows copied from the previous year already count, so those cycles
                // get no second DEFAULT row.
                dbconn.ExecuteScalar(sqlSyntax, dbconn.dbTrans, ref recAff, param);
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

            // recAff starts at 0 and holds whatever ExecuteScalar stores; the script's SELECT
            // statements only assign variables and return no rows.
            return recAff;
        }

        #endregion
    }
}
