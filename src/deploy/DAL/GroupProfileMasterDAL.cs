/*
 * Reads and deletes rows of GROUP_PROFILE_MASTER with the same pattern as the other DAL classes
 * here: '@' placeholders are swapped for dbconn.ParamSyntax, values go through the shared param
 * field, and a non-blank dbconn.ErrMsg after the call is raised as an exception. Load needs no
 * parameters, so it never sets or clears param.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using Lorrerex.DbUtil;
using ObjectLayer;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class GroupProfileMasterDAL
    {
        #region ====variables======

        public const string tablename = "GROUP_PROFILE_MASTER";
        private Dictionary<string, object> param;
        #endregion

        /// <summary>
        /// Returns every row of the table with no filter; because of SELECT * the columns follow
        /// the table definition.
        /// </summary>
        public DataTable Load(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = @"Select * From GROUP_PROFILE_MASTER";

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
            return dt;
        }

        /// <summary>
        /// Deletes the master rows of one group only; this statement does not touch
        /// GROUP_PROFILE_DETAILS or GROUP_User_Profile.
        /// </summary>
        public void DeleteByGroupID(string GroupId, DbConnect dbconn)
        {
            string sql = @"DELETE FROM GROUP_PROFILE_MASTER
WHERE 
[GROUP_ID]=@GROUP_ID ";
            
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "GROUP_ID", GroupId}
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

        /// <summary>
        /// Filters on GROUP_ID using the GroupId argument; an empty table means no group with that
        /// id.
        /// </summary>
        public DataTable LoadByGroupCode(string GroupId, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = @"Select * From GROUP_PROFILE_MASTER where GROUP_ID=@GROUP_ID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "GROUP_ID",GroupId}
            };

            try
            {
                // dt is passed by ref here, so FillTable may replace the table object, and the
                // method returns whatever dt refers to once the call ends.
                dbconn.FillTable(sql, dbconn.dbTrans,ref dt, param);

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
