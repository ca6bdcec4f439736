/*
 * Reads and writes rows of the CASUALALLOWANCE table through a caller-supplied DbUtil connection.
 * LoadData fills a DataTable with every row, Insert adds a row from a CasualAllowance's five
 * allowance values and two flags, Update rewrites those columns on the row whose ID matches, and
 * Delete removes that row. The write methods build SQL with @ placeholders, swap them for the
 * connection's parameter prefix, and pass a dictionary keyed the same way. All four run inside the
 * connection's current dbTrans and turn a non-blank ErrMsg into an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class CasualAllowanceDAL
    {
        #region Public Constant strings
        public const string tablename = "CASUALALLOWANCE";
        #endregion

        #region Private Global variables
        /// <summary>
        /// Holds the statement and parameters of the call in progress; every method overwrites or
        /// clears them, so one instance serves one call at a time.
        /// </summary>
        Dictionary<string, object> param;
        string sql = "";
        #endregion

        public CasualAllowanceDAL()
        {
        }

        public DataTable LoadData(Lorrerex.DbUtil.DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            sql = "SELECT * FROM " + tablename;
             try
            {
                // Runs under the connection's current transaction, dbTrans, so this read belongs
                // to the same unit of work as the writes.
                dbconn.FillTable(sql, dbconn.dbTrans, ref tbl);
                // ErrMsg is trimmed before the check, so a whitespace-only message counts as
                // success and only real text raises an exception.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }
            return tbl;
        }
        public void Insert(CasualAllowance callow, Lorrerex.DbUtil.DbConnect dbconn)
        {
            sql = " INSERT INTO " + tablename + @"
 ([ALLOW1]
 ,[ALLOW2]
 ,[ALLOW3]
 ,[ALLOW4]
 ,[ALLOW5]
 ,[BORNED_BY_EMP],[CPF_DEDUCT])
 VALUES
 (@ALLOW1,
 @ALLOW2,
 @ALLOW3,
 @ALLOW4,
 @ALLOW5,
 @BORNED_BY_EMP,@CPF_DEDUCT)";
            // Every @ becomes the connection's prefix; with a prefix of ":", "@ALLOW1" turns into
            // ":ALLOW1", which matches the dictionary key ParamSyntax + "ALLOW1".
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // Keys must match the rewritten placeholders exactly; ID is neither a column nor a
            // parameter in this insert.
            param = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax + "ALLOW1",callow.Allow1},
                        {dbconn.ParamSyntax + "ALLOW2",callow.Allow2},
                        {dbconn.ParamSyntax + "ALLOW3",callow.Allow3},
                        {dbconn.ParamSyntax + "ALLOW4",callow.Allow4},
                        {dbconn.ParamSyntax + "ALLOW5",callow.Allow5},
                        {dbconn.ParamSyntax + "BORNED_BY_EMP",callow.Borned_By_Emp},
                        { dbconn.ParamSyntax + "CPF_DEDUCT",callow.Cpf_deduct}
                    };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                // Clears the dictionary whether execution succeeded or threw.
                param = null;
            }
        }
        public void Update(CasualAllowance obj, Lorrerex.DbUtil.DbConnect dbconn)
        {
            // Only the row whose ID equals obj.ID changes; if none matches, the statement affects
            // no rows and nothing here reports it.
            sql = " UPDATE " + tablename + @"
 SET [ALLOW1] =  @ALLOW1, 
 [ALLOW2] =  @ALLOW2, 
 [ALLOW3] = @ALLOW3, 
 [ALLOW4] = @ALLOW4, 
 [ALLOW5] = @ALLOW5, 
 [BORNED_BY_EMP] = @BORNED_BY_EMP, 
 [CPF_DEDUCT] =@CPF_DEDUCT 
 WHERE ID = @ID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax + "ALLOW1",obj.Allow1},
                        {dbconn.ParamSyntax + "ALLOW2",obj.Allow2},
                        {dbconn.ParamSyntax + "ALLOW3",obj.Allow3},
                        {dbconn.ParamSyntax + "ALLOW4",obj.Allow4},
                        {dbconn.ParamSyntax + "ALLOW5",obj.Allow5},
                        {dbconn.ParamSyntax + "BORNED_BY_EMP",obj.Borned_By_Emp},
                        { dbconn.ParamSyntax + "CPF_DEDUCT",obj.Cpf_deduct},
                        { dbconn.ParamSyntax + "ID", obj.ID}
                    };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }
        }
        public void Delete(CasualAllowance obj, Lorrerex.DbUtil.DbConnect dbconn)
        {
            // Uses a local string, so the shared sql field keeps whatever the previous call left
            // in it.
            string _sql = "DELETE FROM " + tablename + @"
WHERE
[ID] = @ID";
            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{
							{dbconn.ParamSyntax+"ID", obj.ID }
							};
            try
            {
                dbconn.ExecuteNonQuery(_sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }
        }

    }
}
