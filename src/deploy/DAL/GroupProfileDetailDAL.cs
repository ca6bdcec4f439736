/*
 * Reads and writes rows of GROUP_PROFILE_DETAILS, where each row holds add, edit, view and delete
 * flags for one WORD/NODE_ID of a profile within a group. Every method writes its SQL with '@'
 * placeholders and swaps them for dbconn.ParamSyntax. It then fills the shared param field with
 * keys built from the same prefix and runs the statement through DbConnect inside dbconn.dbTrans.
 * A failure reported only through dbconn.ErrMsg is raised as an exception, and param is set back
 * to null in finally. Because param is one instance field reused by every call, a single instance
 * cannot serve overlapping calls.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using Lorrerex.DbUtil;
using ObjectLayer;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class GroupProfileDetailDAL
    {
        #region ====variables======
        /// <summary>
        /// Public so other code can refer to the table by name; the SQL strings below spell the
        /// table name out directly rather than using this constant.
        /// </summary>
        public const string tablename = "GROUP_PROFILE_DETAILS";
        /// <summary>
        /// Parameters of the statement now running; each method replaces the dictionary and clears
        /// it in finally, so nothing carries over from one call to the next.
        /// </summary>
        private Dictionary<string, object> param;
        #endregion

        /// <summary>
        /// Returns the permission rows of every group the user is linked to under the user's
        /// current profile, joining GROUP_User_Profile on GROUP_ID and filtering by user.UserID and
        /// user.Profile.Code. Each flag is shown as 'Yes' only when it is exactly 'T'; any other
        /// value, NULL included, becomes 'No'. SrNo counts from 1, but since the filter fixes
        /// USERID for all rows, the order of that numbering is left to the database.
        /// </summary>
        public DataTable LoadbyUser(User user, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = " SELECT ROW_NUMBER() OVER(ORDER BY GUP.USERID) AS 'SrNo', GPD.WORD, CASE WHEN GPD.ALLOW_ADD = 'T' THEN 'Yes' ELSE 'No' END ALLOW_ADD, CASE WHEN GPD.ALLOW_EDIT = 'T' THEN 'Yes' ELSE 'No' END ALLOW_EDIT, CASE WHEN GPD.ALLOW_VIEW = 'T' THEN 'Yes' ELSE 'No' END ALLOW_VIEW,CASE WHEN GPD.ALLOW_DELETE = 'T' THEN 'Yes' ELSE 'No' END ALLOW_DELETE FROM GROUP_PROFILE_DETAILS GPD, GROUP_User_Profile GUP WHERE GUP.GROUP_ID=GPD.GROUP_ID AND GUP.USERID=@UserID AND GUP.PROFILE_ID=@Profile_ID";
            // Every '@' in the text is replaced, so any literal '@' in the SQL would change too;
            // the keys below use the same prefix so each one matches its placeholder, e.g.
            // '@UserID' pairs with ParamSyntax + "UserID".
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "UserID", user.UserID},
                {dbconn.ParamSyntax + "Profile_ID", user.Profile.Code}
            };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);

                // DbConnect reports errors through ErrMsg instead of throwing, so a non-blank
                // message is turned into an exception here; without this check a failed query
                // would return an empty table silently.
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

        /// <summary>
        /// Removes every detail row of the profile whose code is obj.CODE, across all groups; the
        /// overload taking a GroupProfileDetail narrows the delete to one group as well.
        /// </summary>
        public void Delete(Code obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM GROUP_PROFILE_DETAILS
WHERE
[PROFILE_ID] = @PROFILE_ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "PROFILE_ID", obj.CODE}
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans,param);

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
        /// Returns the raw flag values, not converted to Yes/No, plus PARENT_ID, NODE_ID and WORD,
        /// for one group and profile pair; an empty table means no row matched.
        /// </summary>
        public DataTable LoadByGroupIDAndProfileID(string GroupID, string ProfileID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The \r\n inside the string is only whitespace to the SQL parser and does not change
            // the query.
            string sql = " SELECT ALLOW_ADD,ALLOW_EDIT,ALLOW_VIEW,ALLOW_DELETE,PARENT_ID,NODE_ID,WORD \r\n FROM GROUP_PROFILE_DETAILS WHERE GROUP_ID = @GroupID AND PROFILE_ID = @ProfileID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "GroupID", GroupID},
                {dbconn.ParamSyntax + "ProfileID", ProfileID}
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
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Same columns as LoadByGroupIDAndProfileID, but for every profile of the group, so rows
        /// from several profiles come back mixed.
        /// </summary>
        public DataTable LoadByGroupID(string GroupID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = " SELECT ALLOW_ADD,ALLOW_EDIT,ALLOW_VIEW,ALLOW_DELETE,PARENT_ID,NODE_ID,WORD \r\n FROM GROUP_PROFILE_DETAILS WHERE GROUP_ID = @GroupID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "GroupID", GroupID}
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
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Adds one detail row with values taken from obj as they are; the flags must be stored as
        /// 'T' for LoadbyUser to show them as 'Yes'.
        /// </summary>
        public void Insert(GroupProfileDetail obj, DbConnect dbconn)
        {
            string sql = @" INSERT INTO GROUP_PROFILE_DETAILS
 ([ORDER_NO],[WORD],[PARENT_ID],[NODE_ID],[ALLOW_ADD],[ALLOW_EDIT],[ALLOW_VIEW],[ALLOW_DELETE],[PROFILE_ID],[GROUP_ID]) 
 VALUES (@ORDER_NO,@WORD,@PARENT_ID,@NODE_ID,@ALLOW_ADD,@ALLOW_EDIT,@ALLOW_VIEW,@ALLOW_DELETE,@PROFILE_ID,@GROUP_ID) ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Ten keys for the ten placeholders in VALUES; each key must equal its placeholder
            // after the prefix swap, e.g. '@ORDER_NO' needs ParamSyntax + "ORDER_NO".
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "ORDER_NO", obj.ORDER_NO},
                {dbconn.ParamSyntax + "WORD", obj.WORD},
                {dbconn.ParamSyntax + "PARENT_ID", obj.PARENT_ID},
                {dbconn.ParamSyntax + "NODE_ID", obj.NODE_ID},
                {dbconn.ParamSyntax + "ALLOW_ADD", obj.ALLOW_ADD},
                {dbconn.ParamSyntax + "ALLOW_EDIT", obj.ALLOW_EDIT},
                {dbconn.ParamSyntax + "ALLOW_VIEW", obj.ALLOW_VIEW},
                {dbconn.ParamSyntax + "ALLOW_DELETE", obj.ALLOW_DELETE},
                {dbconn.ParamSyntax + "PROFILE_ID", obj.PROFILE_ID},
                {dbconn.ParamSyntax + "GROUP_ID", obj.GROUP_ID}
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
        /// Removes the rows of one group and profile pair only, leaving the same profile's rows in
        /// other groups in place.
        /// </summary>
        public void Delete(GroupProfileDetail obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM GROUP_PROFILE_DETAILS
WHERE
[PROFILE_ID] = @PROFILE_ID AND GROUP_ID=@GROUP_ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "PROFILE_ID", obj.PROFILE_ID},
                {dbconn.ParamSyntax + "GROUP_ID", obj.GROUP_ID}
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

    }
}
