/*
 * Reads and updates the USER_SESSION and HEADCOUNT tables in the database named by
 * param["DefaultCompany"]. That name is placed inside bracketed three-part names after QuoteName
 * doubles its closing brackets. An active session is a row with ISACTIVE 'Y', and the HEADCOUNT
 * row with TYPE 'U' holds the subscribed user count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;

namespace DataAccess
{
    public class USER_SESSIONDAL
    {
        /// <summary>
        /// 获取所有活动的用户
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable GetAllActiveSessions(DbConnect dbconn, Dictionary<string, object> param)
        {
            // The database name is concatenated into the SQL rather than bound, because T-SQL
            // parameters cannot name a database. QuoteName turns "Co]X" into "Co]]X", so the
            // bracketed identifier stays closed.
            string sql = "SET NOCOUNT ON;\n\nSELECT * FROM [" + QuoteName(param["DefaultCompany"]) + "].[dbo].[USER_SESSION] WHERE ISACTIVE = 'Y';\n\nSET NOCOUNT OFF;";
            DataTable dt = new DataTable();
            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// 获取当前的活动用户数量
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable GetActiveUserCount(DbConnect dbconn, Dictionary<string, object> param)
        {
            // COUNT always returns one row, so ActiveUser is 0 when no session is active.
            string sql = "SET NOCOUNT ON;\n\nSELECT COUNT(1) AS ActiveUser FROM [" + QuoteName(param["DefaultCompany"]) + "].[dbo].[USER_SESSION] WHERE ISACTIVE='Y';\n\nSET NOCOUNT OFF;";
            DataTable dt = new DataTable();
            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// 获取已经公司订阅的用户数量
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable GetSubscribedUserCount(DbConnect dbconn, Dictionary<string, object> param)
        {
            // The result may have no rows when no TYPE 'U' row exists, or several rows if more
            // than one does.
            string sql = "SET NOCOUNT ON;\n\nSELECT [HEADCOUNT] FROM [" + QuoteName(param["DefaultCompany"]) + "].[dbo].[HEADCOUNT] WHERE [TYPE] = 'U';\n\nSET NOCOUNT OFF;";
            DataTable dt = new DataTable();
            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// 保存/更新公司订阅数
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="param"></param>
        public void HeadCount_SaveUpdate(DbConnect dbconn, Dictionary<string, object> param)
        {
            // The escaped name is computed once and reused in all four table references of the
            // batch.
            string company = QuoteName(param["DefaultCompany"]);
            // IF EXISTS picks UPDATE or INSERT, so the first save creates the TYPE 'U' row and
            // later saves overwrite it. If several such rows exist, all of them are updated. The
            // final UPDATE runs on both paths and marks every session in that database inactive.
            string sql = @"SET NOCOUNT ON;

IF EXISTS(SELECT 1 FROM [" + company + @"].[dbo].[HEADCOUNT] WHERE [TYPE] = 'U')
     UPDATE [" + company + @"].[dbo].[HEADCOUNT] SET HEADCOUNT = @Subscribe WHERE [TYPE] = 'U';
ELSE
    INSERT INTO [" + company + @"].[dbo].[HEADCOUNT] (HEADCOUNT, [TYPE]) VALUES (@Subscribe, 'U');

UPDATE [" + company + @"].[dbo].[USER_SESSION] SET ISACTIVE = 'N';

SET NOCOUNT OFF;";

            // The parameter dictionary supplies the value for @Subscribe, while the company name
            // is already built into the SQL text.
            dbconn.ExecuteNonQuery(sql, false, param);
        }

        /// <summary>
        /// Inside a bracket-delimited identifier, only ']' must be doubled; '[' may appear as it
        /// is.
        /// </summary>
        private static string QuoteName(object name)
        {
            return Convert.ToString(name).Replace("]", "]]");
        }

    }
}
