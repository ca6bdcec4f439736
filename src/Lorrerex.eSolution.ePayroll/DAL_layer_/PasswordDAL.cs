/*
 * Reads and writes user password data. Insert adds a USER_PASSWORD history row, and one query
 * returns a user's most recent history rows. Two lookups return a single stored value from
 * USER_PROFILE or PAYPARA1 as a string. Each method rewrites @ markers to dbconn.ParamSyntax, runs
 * with dbconn.dbTrans and raises a non-empty dbconn.ErrMsg as an exception.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PasswordDAL
    {

        #region Private Field
        /// <summary>
        /// Used by Insert and the history query, and reset to null in their finally blocks. The two
        /// lookup methods use a local dictionary of the same name instead.
        /// </summary>
        private Dictionary<string, object> param;
        #endregion

        #region Public
        public const string tablename = "USER_PASSWORD";
        #endregion

        #region Constructor
        public PasswordDAL()
        {
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Adds one history row holding the user's ID, password.Value and the LastChange value
        /// stored in PW_LAST_CHANGE.
        /// </summary>
        public void Insert(Password password, DbConnect dbconn)
        {

             string strSQL =
                  "INSERT INTO USER_PASSWORD (USERID,USER_PW,PW_LAST_CHANGE) "
                  + "VALUES(@UserID,@User_Pw,@Last_Change)";

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            
            this.param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "UserID", password.User.UserID},
                {dbconn.ParamSyntax + "User_Pw", password.Value},
                {dbconn.ParamSyntax + "Last_Change", password.LastChange}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);
                
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.param = null; 
            }
        }
        

        /// <summary>
        /// Returns the history rows themselves, not a count. These are the newest
        /// ReusePasswordCycle entries for the user, ordered by PW_LAST_CHANGE descending. With a
        /// cycle of 3 and five history rows, the three latest come back.
        /// </summary>
        public DataTable GetRowCountbyReuseCycleandUserIDandPassword(User user, DbConnect dbconn)
        {
            int ReusePasswordCycle = user.Profile.PasswordSetting.ReusePasswordCycle;
            DataTable dt = new DataTable();
            // The cycle is an int, so it is concatenated into the TOP clause as a number rather
            // than passed as a parameter.
            string strSQL = "SELECT TOP " + ReusePasswordCycle + " * FROM USER_PASSWORD WHERE USERID = @UserID" + " ORDER BY PW_LAST_CHANGE DESC ";

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "UserID", user.UserID}
            };

            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.param = null;
            }

            return dt;
        }

        /// <summary>
        /// Returns USER_PW from the first matching USER_PROFILE row, or an empty string when no row
        /// matches. A database null also becomes an empty string through ToString.
        /// </summary>
        public string GetUserPassword(User userobj, DbConnect dbconn)
        {
            string str = string.Empty;
            // This local dictionary hides the param field, so the lookup leaves the field
            // untouched. The empty instance made here is replaced inside try.
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dt = new DataTable();
            try
            {
                string ssql =
                "SELECT USER_PW FROM USER_PROFILE WHERE USERID=@USERID";

                ssql = ssql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "USERID", userobj.UserID}
                };

                dbconn.FillTable(ssql, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                if (dt.Rows.Count > 0)
                {
                    return str = dt.Rows[0]["USER_PW"].ToString();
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
            return str;
        }

        /// <summary>
        /// Follows the same steps as GetUserPassword, but is keyed by the user's profile code. It
        /// returns MASTEREL from the first PAYPARA1 row, or an empty string when none matches.
        /// </summary>
        public string GetPayparaUserPassword(User userobj, DbConnect dbconn)
        {
            string str = string.Empty;
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dt = new DataTable();
            try
            {
                string ssql =
                    "SELECT  MASTEREL FROM PAYPARA1  WHERE PROFILECODE=@PROFILECODE";

                ssql = ssql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "PROFILECODE", userobj.Profile.Code}
                };

                dbconn.FillTable(ssql, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());

                if (dt.Rows.Count > 0)
                {
                    return str = dt.Rows[0]["MASTEREL"].ToString();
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
            return str;
        }
        #endregion
    }
}
