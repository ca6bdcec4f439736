/*
 * Stores and reads wage-matrix detail rows (minimum, middle and maximum amounts, wage and tier) in
 * WAGE_MATRIX_D through a DbConnect supplied by the caller. Each method writes its SQL with '@'
 * placeholders and swaps them for the connection's parameter prefix. It then runs the SQL on the
 * connection's current transaction and raises any non-empty ErrMsg as an exception. Callers own
 * the connection and its transaction, since no method here opens, commits or rolls back. The
 * shared param field is rebuilt on each call and cleared afterwards, so one instance should not
 * serve two calls at the same time.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class WageDetailsDAL
    {
        /// <summary>
        /// Holds the parameters of the call in progress only; every method sets it first and nulls
        /// it in its finally block.
        /// </summary>
        private Dictionary<string, object> param;
        public const string tablename = "WAGE_MATRIX_D";

        public WageDetailsDAL() { }

        /// <summary>
        /// The parent id comes from the WageID argument, not from obj, so obj.WAGE_ID plays no part
        /// in the insert.
        /// </summary>
        public void Insert(WageDetails obj, int WageID, DbConnect dbconn)
        {
            string sql = "INSERT INTO WAGE_MATRIX_D ([WAGE_ID]\r\n ,[MIN_AMT] \r\n ,[MID_AMT] \r\n ,[MAX_AMT] \r\n ,[WAGE]\r\n ,[TIER])\r\n VALUES(@WAGE_ID,@MIN_AMT,@MID_AMT,@MAX_AMT,@WAGE,@TIER)";

            sql += ";SELECT CAST(scope_identity() AS int)";
            // Only the placeholders contain '@', so with a prefix of ":" the text @WAGE_ID becomes
            // :WAGE_ID, which matches the dictionary keys built with the same prefix.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { {dbconn.ParamSyntax + "WAGE_ID", WageID}, {dbconn.ParamSyntax + "MIN_AMT",obj.MIN_AMT},
                        {dbconn.ParamSyntax + "MID_AMT",obj.MID_AMT},{dbconn.ParamSyntax + "MAX_AMT",obj.MAX_AMT},
                        {dbconn.ParamSyntax + "WAGE",obj.WAGE},{dbconn.ParamSyntax + "TIER",obj.TIER}};

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                // A failure is reported through ErrMsg rather than thrown by ExecuteNonQuery, and
                // a message of only whitespace counts as success.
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
        }

        /// <summary>
        /// Rewrites every column, WAGE_ID included, of the row whose ID matches obj.ID; if no row
        /// matches, nothing changes and no error is raised.
        /// </summary>
        public void Update(WageDetails obj, DbConnect dbconn)
        {
            string sql = "\r\n UPDATE WAGE_MATRIX_D\r\n SET  [WAGE_ID]=@WAGE_ID,\r\n      [MIN_AMT]=@MIN_AMT,\r\n      [MID_AMT]=@MID_AMT,\r\n      [MAX_AMT]=@MAX_AMT,\r\n      [WAGE]=@WAGE,\r\n      [TIER]=@TIER\r\n WHERE  [ID] = @ID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { {dbconn.ParamSyntax + "WAGE_ID", obj.WAGE_ID}, {dbconn.ParamSyntax + "MIN_AMT",obj.MIN_AMT},
                        {dbconn.ParamSyntax + "MID_AMT",obj.MID_AMT},{dbconn.ParamSyntax + "MAX_AMT",obj.MAX_AMT},
                        {dbconn.ParamSyntax + "WAGE",obj.WAGE},{dbconn.ParamSyntax + "TIER",obj.TIER}, {dbconn.ParamSyntax + "ID",obj.ID} };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        }

        /// <summary>
        /// Removes all detail rows of the given header in one statement; a header with no rows is
        /// not an error.
        /// </summary>
        public void DeleteByWageID(WageHeader obj, DbConnect dbconn)
        {
            string sql = "DELETE\r\nFROM WAGE_MATRIX_D\r\nWHERE\r\n[WAGE_ID] = @WAGE_ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { {dbconn.ParamSyntax + "WAGE_ID", obj.WAGE_ID}};

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        }

        /// <summary>
        /// Deletes one row by its key ID, taken from obj.
        /// </summary>
        public void DeleteByID(WageDetails obj, DbConnect dbconn)
        {
            string sql = "DELETE\r\nFROM WAGE_MATRIX_D\r\nWHERE\r\n[ID] = @ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { {dbconn.ParamSyntax + "ID", obj.ID}};

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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

        }


        public System.Data.DataTable DataTable(FilterLORREVEX obj, DbConnect dbconn)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            // Each scalar subquery must yield at most one row. One selects the header by
            // employment type, scheme, occupation and wage type, and the other maps category and
            // code to a tier through CODE.MAPCODE. If either finds nothing, the comparison is with
            // NULL and no rows come back.
            string sql = "SELECT * FROM WAGE_MATRIX_D\r\n WHERE WAGE_ID = (SELECT WAGE_ID FROM WAGE_MATRIX_H WHERE EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE\r\n AND SCHEME=@SCHEME AND OCCUPATION_CODE = @OCCUPATION_CODE AND WAGE_TYPE = @WAGE_TYPE) \r\n AND TIER =(SELECT MAPCODE FROM CODE WHERE CATEGORY = @CATEGORY AND CODE =@CODE) ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
                {dbconn.ParamSyntax + "EMPLOYMENT_TYPE",obj.EmploymentType},
                {dbconn.ParamSyntax + "SCHEME",obj.Scheme},
                {dbconn.ParamSyntax + "OCCUPATION_CODE",obj.OccupationCode},
                {dbconn.ParamSyntax + "WAGE_TYPE",obj.WageType},
                {dbconn.ParamSyntax + "CATEGORY",obj.Category},
                {dbconn.ParamSyntax + "CODE",obj.Code}
            };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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

            // Returns an empty table, not null, when no header or tier matches.
            return dt;
        }
    }
}
