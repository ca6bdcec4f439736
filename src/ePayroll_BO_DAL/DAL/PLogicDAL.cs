/*
 * Stores and reads PLogic rows, each a PLID with a PLName, through a caller-supplied DbConnect and
 * its current dbTrans. Every method rewrites '@' placeholders to dbconn.ParamSyntax, runs one
 * statement, and raises a non-empty dbconn.ErrMsg as an exception. Insert copies the generated
 * identity back onto the object, and loads return fresh DataTables.
 */
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PLogicDAL
    {
        /// <summary>
        /// Parameter map shared by the instance's methods. Insert and Update clear it in finally,
        /// while Delete and LoadSingle leave their last values in place after returning.
        /// </summary>
        Dictionary<string, object> param;
        public const string tablename = "PLogic";
        public PLogicDAL()
        { }


        public void Insert(PLogic plogic, DbConnect dbconn)
        {
            // SELECT SCOPE_IDENTITY() returns the identity created by this insert, read back as
            // the new PLID.
            string sql = "INSERT INTO PLogic (PLName) Values (@PLName) ";
            sql += " Select SCOPE_IDENTITY();";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PLName",plogic.PLName}
            };
            int result = 0;
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref result, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                // PLID is set only after the ErrMsg check passes, so a failed insert leaves the
                // object unchanged.
                plogic.PLID = result;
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

        public void Update(PLogic plogic, DbConnect dbconn)
        {
            // Renames the logic identified by PLID; the affected row count is not checked.
            string sql = "Update PLogic Set PLName=@PLName where PLID=@PLID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PLID",plogic.PLID},
                {dbconn.ParamSyntax+"PLName",plogic.PLName},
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

        public void Delete(PLogic plogic, DbConnect dbconn)
        {
            // Only this table is touched. PHeaderDAL.Delete(PLogic, ...) is the separate call that
            // removes headers carrying this PLID.
            string sql = "Delete From PLogic WHERE PLID=@PLID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PLID",plogic.PLID}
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
            }
        }



        public DataTable Load(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // No placeholders, so neither the ParamSyntax rewrite nor a parameter map is needed.
            string sql = "Select * From PLogic";
            try
            {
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
            return dt;
        }
        public DataTable LoadSingle(PLogic plogic, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Returns zero or one row, depending on whether the PLID exists.
            string sql = "Select * From PLogic where PLID=@PLID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PLID",plogic.PLID}
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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
            return dt;
        }
    }
}
