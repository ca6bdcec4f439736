/*
 * Reads and writes rows of the YRCODE table (ID, YRCODE, CODE, DESCR, VALUE) through a DbConnect
 * that the caller opens and passes in. Each method writes its SQL with @ placeholders and replaces
 * every @ with the connection's ParamSyntax. Values are bound from a WorkCode object, keyed by the
 * same prefix, and each statement runs with dbconn.dbTrans. After each database call, any
 * non-blank dbconn.ErrMsg is raised as an exception. The sql and param fields are instance state
 * that later calls overwrite, and each method that fills param clears it in its finally block.
 */
using BusinessObject;
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Linq;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Every public method expects the DbConnect to be open already and passes the connection's
    /// dbTrans along, so statements run inside whatever transaction the caller has started.
    /// </summary>
    public class WorkCodeDAL
    {
        #region variable

        public const string tablename = "YRCODE";

        #endregion
        #region Fields
        private Dictionary<string, object> param;
        private string sql = "";
        #endregion

        public WorkCodeDAL()
        {
        }

        /// <summary>
        /// Load all record from table
        /// </summary>
        /// <param name="dbconn">Make sure you dbconn is open, dbconn.isOpen() = true</param>
        public IDataReader LoadAllYRCODE(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // ROWID numbers rows by CODE, while the result is sorted by YRCODE. ROWID therefore
            // follows code order and need not increase down the returned rows.
            sql = @"SELECT
*, ROW_NUMBER() OVER (ORDER BY CODE) AS ROWID 
 FROM YRCODE
 ORDER BY YRCODE";
            // This query has no placeholders, so the replacement leaves it unchanged.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                // The table is filled in memory first, so the reader returned below reads from the
                // DataTable rather than from an open command.
                dbconn.FillTable(sql, dbconn.dbTrans, dt);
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

            }
            return dt.CreateDataReader();
        }

		/// <param name="dbconn">Make sure you dbconn is open, dbconn.isOpen() = true</param>
        public int LoadByCode(WorkCode obj, DbConnect dbconn)
        {
            // i starts at 0 and receives COUNT(*) through the ref argument. Callers get the number
            // of rows with this year and code, which is 0 when none exist.
            int i = 0;
            sql = "SELECT COUNT(*) FROM YRCODE WHERE YRCODE = @YRCODE AND CODE = @CODE";
            // Every @ in the text becomes the provider prefix; with a ':' prefix, for example,
            // @CODE turns into :CODE. Any literal @ character in the SQL would be rewritten as
            // well.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // Each key uses the same prefix as the rewritten placeholders, so prefix + "CODE"
            // pairs with the rewritten @CODE.
            param = new Dictionary<string, object>(){
				{dbconn.ParamSyntax + WorkCodeDAL.tablename, obj.YRCODE}, 
				{dbconn.ParamSyntax + "CODE", obj.CODE}, 
			};
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref i, param);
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
                // Runs whether the query succeeded or threw, so the bound values are not kept
                // between calls.
                param = null;
            }
            return i;	
        }

        public void Insert(WorkCode obj, DbConnect dbconn)
        {
            // The column list omits ID, and the VALUES list must stay in the same order as YRCODE,
            // CODE, DESCR, VALUE.
            sql = @" INSERT INTO YRCODE
 ([YRCODE]
 ,[CODE]
 ,[DESCR]
 ,[VALUE])
 VALUES
 (@YRCODE,
 @CODE,
 @DESCR,
 @VALUE)";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>(){
				{dbconn.ParamSyntax + WorkCodeDAL.tablename, obj.YRCODE}, 
				{dbconn.ParamSyntax + "CODE", obj.CODE}, 
				{dbconn.ParamSyntax + "DESCR", obj.DESCR}, 
				{dbconn.ParamSyntax + "VALUE", obj.VALUE}, 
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

        public void Update(WorkCode obj, DbConnect dbconn)
        {
            // Rows are matched by ID alone, so this call can change YRCODE and CODE themselves.
            sql = @" UPDATE YRCODE
 SET [YRCODE] =  @YRCODE, 
 [CODE] =  @CODE, 
 [DESCR] = @DESCR, 
 [VALUE] = @VALUE 
 WHERE ID = @ID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>(){
				{dbconn.ParamSyntax + "ID", obj.ID}, 
				{dbconn.ParamSyntax + WorkCodeDAL.tablename, obj.YRCODE}, 
				{dbconn.ParamSyntax + "CODE", obj.CODE}, 
				{dbconn.ParamSyntax + "DESCR", obj.DESCR}, 
				{dbconn.ParamSyntax + "VALUE", obj.VALUE}, 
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

        public void Delete(WorkCode obj, DbConnect dbconn)
        {
            // Uses a local string instead of the shared sql field and needs only obj.ID from the
            // object.
            string sqlDel = @"DELETE FROM YRCODE
WHERE
[ID] = @ID";
            sqlDel = sqlDel.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>(){
			    {dbconn.ParamSyntax + "ID", obj.ID}, 
			};

            try
            {
                dbconn.ExecuteNonQuery(sqlDel, dbconn.dbTrans, param);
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

		/// <param name="dbconn">Make sure you dbconn is open, dbconn.isOpen() = true</param>
		public DataTable LoadValueByCode(WorkCode obj, DbConnect dbconn)
		{
			DataTable dt = new DataTable();
			// Returns whole rows for one year and code. LoadByCode applies the same filter but
			// returns only the count.
			sql = "SELECT * FROM YRCODE WHERE YRCODE = @YRCODE AND CODE = @CODE";
			sql = sql.Replace("@", dbconn.ParamSyntax);
			param = new Dictionary<string, object>(){
				{dbconn.ParamSyntax + WorkCodeDAL.tablename, obj.YRCODE}, 
				{dbconn.ParamSyntax + "CODE", obj.CODE}, 
			};
			try
			{
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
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

        public DataTable LoadCodeByYear(WorkCode obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Selects only the CODE column for every row of the given year, with no ORDER BY, so
            // row order is not fixed.
            sql = "SELECT CODE FROM YRCODE WHERE YRCODE = @YRCODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>(){
				{dbconn.ParamSyntax + WorkCodeDAL.tablename, obj.YRCODE}, 
			};
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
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
