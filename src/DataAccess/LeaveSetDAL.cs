/*
 * Copies the leave setup rows in the LEAVESET table from one year into the next, and reads back
 * the list of periods. Each SQL statement runs through the passed DbConnect inside its current
 * transaction. Both methods treat a non-blank ErrMsg on the connection after the call as a failure
 * and raise it as an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Lorrerex.DbUtil;
using System.Data.Sql;
using System.Data.SqlClient;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class LeaveSetDAL
    {
        /// <summary>
        /// Shared by calls on this instance, so two calls running at once on one instance would
        /// overwrite each other's parameters.
        /// </summary>
        Dictionary<string, object> param;
        public  const string tablename = "LEAVESET";

        public LeaveSetDAL()
        {
        }

        /// <summary>
        /// Deletes the rows already stored for year Y (period.IniYear), then copies every row of
        /// year Y-1 with its start and end dates moved forward one year. A rerun for the same year
        /// therefore replaces rows instead of duplicating them. Null leave scheme and company code
        /// values become empty strings.
        /// </summary>
        public int InitializeLeaveSet(Period period, DbConnect dbconn)
        {
            int n = 0;
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "Year", period.IniYear } };
            string q = @"DECLARE @PERIOD_PREV VARCHAR(4);
 DECLARE @PERIOD_NEXT VARCHAR(4); 
 BEGIN
 SET @PERIOD_PREV = @YEAR-1; 
 SET @PERIOD_NEXT = @YEAR; 
 DELETE FROM LEAVESET WHERE PERIOD=@YEAR; 
 INSERT INTO  LEAVESET (PERIOD,SCHEME,START_DATE,END_DATE,METHOD_C_A,CUT_OFF_DATE,LEAVE_ENTITLEMENT, 
 PRORATE_METHOD,CURRENT_METHOD,CATEGORY,ALTERNATE,INIT_CF,INIT_ADJU,INIT_DAY,INIT_ROUND,LEAVE_CODE,LEAVE_SCHEME,COMPANY_CODE,CUT_OFF_QUERY) 
 SELECT 
 CONVERT(INT, @PERIOD_NEXT), 
 SCHEME, 
 DATEADD (YEAR,1,START_DATE) AS [START_DATE], 
 DATEADD (YEAR,1,END_DATE)     AS [END_DATE], 
 METHOD_C_A, 
 CUT_OFF_DATE, 
 LEAVE_ENTITLEMENT, 
 PRORATE_METHOD, 
 CURRENT_METHOD, 
 CATEGORY, 
 ALTERNATE, 
 INIT_CF, 
 INIT_ADJU, 
 INIT_DAY, 
 INIT_ROUND, 
 LEAVE_CODE, 
 (SELECT COALESCE(LEAVE_SCHEME, '')), 
 (SELECT COALESCE(COMPANY_CODE, '')), 
 CUT_OFF_QUERY 
 FROM  LEAVESET  
 WHERE PERIOD=@PERIOD_PREV; 
 SELECT COUNT(*) AS [ROWCOUNT] FROM  LEAVESET  WHERE PERIOD=@YEAR; 
 END";
            
            try
            {
                // The closing SELECT COUNT is the scalar written into n, so the method returns how
                // many rows year Y now holds.
                dbconn.ExecuteScalar(q, dbconn.dbTrans, ref n, param);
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
            return n;
        }

        public DataTable LoadPeriodByLeaveSet(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Lists periods only from rows with no company code and no leave scheme, in ascending
            // order.
            string sQuery = @"select PERIOD from LEAVESET where (COMPANY_CODE='' OR COMPANY_CODE IS NULL) AND (LEAVE_SCHEME='' OR LEAVE_SCHEME IS NULL)  order by PERIOD";
            try
            {
                dbconn.FillTable(sQuery, dbconn.dbTrans, dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

    }
}
