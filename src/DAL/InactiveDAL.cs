/*
 * Reads and updates rows of the INACTIVE table through a DbConnect. Each method writes SQL with @
 * placeholders and replaces @ with dbconn.ParamSyntax. It builds its dictionary keys with that
 * same prefix so they match. It runs the SQL on dbconn.dbTrans and turns any non-empty
 * dbconn.ErrMsg into an Exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class InactiveDAL
    {
        /// <summary>
        /// Holds the parameters of the call in progress. Every method but Load sets it, and each
        /// clears it in finally, so it keeps nothing between calls.
        /// </summary>
        Dictionary<string, object> param = null;
        public const string tablename = "INACTIVE";

        public InactiveDAL()
        { }

        /// <summary>
        /// Returns every row and column of INACTIVE with no filter and no parameters.
        /// </summary>
        public DataTable Load(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = @"Select
*
From " + tablename;
            try
            {

                dbconn.FillTable(sql, dbconn.dbTrans, dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally { param = null; }
            return dt;
        }

        public DataTable LoadbyID(int ID, DbConnect dbconn)
        {
            string sql = @"Select
*
From " + tablename + @"
Where
ID=@ID ";
            // Replace changes every @ in the text, so the placeholder becomes ParamSyntax followed
            // by ID, the same string used as the key below.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{
                        { dbconn.ParamSyntax + "ID", ID }
            };

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Changes only PAY_PERIOD, in the row whose ID equals obj.ID; an ID with no row updates
        /// nothing.
        /// </summary>
        public void Update(Inactive obj, DbConnect dbconn)
        {
            string sql = @"
 UPDATE " + tablename + @"
 SET  [PAY_PERIOD] = @PAY_PERIOD WHERE ID=@ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{
                        { dbconn.ParamSyntax + "PAY_PERIOD", obj.PAY_PERIOD},
                        { dbconn.ParamSyntax + "ID", obj.ID}
                      
            };
            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally { param = null; }
        }

        /// <summary>
        /// Finds the row by CODE instead of ID. result starts at 0 and goes to ExecuteScalar by
        /// ref, so the method returns whatever ExecuteScalar leaves there, or 0 if it is left
        /// untouched.
        /// </summary>
        public int GetPayCycleByCode(string CODE, DbConnect dbconn)
        {
            int result = 0;
            string sql = @"Select
PAY_PERIOD
From " + tablename + @"
Where
CODE=@CODE ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{
                        { dbconn.ParamSyntax + "CODE", CODE }
            };
            DataTable dt = new DataTable();
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref result, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally { param = null; }
            return result;
        }
    }
}
