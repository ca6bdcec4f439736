/*
 * Maintains GROUP_User_Profile, which links a user to a group and a profile together with an
 * active flag, a hierarchy value and a parent id. Rows are inserted, updated or deleted by user,
 * by profile, or by group and profile pair, and a user's hierarchy or parent id can be read back.
 * Each method writes SQL with '@' placeholders and swaps them for dbconn.ParamSyntax. It passes
 * values through the shared param field within dbconn.dbTrans and throws when dbconn.ErrMsg is
 * non-blank. The write methods clear param in finally, while GetHierarchy and GetParentID leave it
 * set until the next call replaces it.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using Lorrerex.DbUtil;
using ObjectLayer;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class GroupUserProfileDAL
    {
        #region ====Variables ======
        public const string tablename = "GROUP_User_Profile";
        private Dictionary<string, object> param;
        #endregion

        /// <summary>
        /// Removes the link of every user and group to the profile whose code is obj.CODE.
        /// </summary>
        public void Delete(Code obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM GROUP_User_Profile
WHERE
[PROFILE_ID] = @PROFILE_ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "PROFILE_ID", obj.CODE}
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
        /// Removes every link row of the user, whatever its group or profile.
        /// </summary>
        public void DeleteUser(string UserID, DbConnect dbconn)
        {
            string sql = @"DELETE FROM GROUP_User_Profile WHERE USERID =@USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "USERID", UserID}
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
        /// Runs the same statement as DeleteUser: the filter is USERID alone, so every profile link
        /// of the user is removed, not just one.
        /// </summary>
        public void DeleteUserAndProfile(string UserID, DbConnect dbconn)
        {
            string sql = @"DELETE FROM GROUP_User_Profile WHERE USERID =@USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "USERID", UserID}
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
        /// Adds one link row with IS_ACTIVE written as given; GetParentID only finds rows whose
        /// IS_ACTIVE is '1', so a row stored with another value is not seen there.
        /// </summary>
        public void Insert(GroupUserProfile obj, DbConnect dbconn)
        {
            string sql = @"INSERT INTO GROUP_User_Profile([GROUP_ID],[PROFILE_ID],[IS_ACTIVE],[USERID],[HIERARCHY],[PARENT_ID]) VALUES (@GROUP_ID,@PROFILE_ID,@IS_ACTIVE,@USERID,@HIERARCHY,@PARENT_ID)";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "GROUP_ID", obj.GROUP_ID},
                {dbconn.ParamSyntax + "PROFILE_ID", obj.PROFILE_ID},
                {dbconn.ParamSyntax + "IS_ACTIVE", obj.IS_ACTIVE},
                {dbconn.ParamSyntax + "USERID", obj.USERID},
                {dbconn.ParamSyntax + "HIERARCHY", obj.Hierarchy},
                {dbconn.ParamSyntax + "PARENT_ID", obj.ParentID}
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
        /// Matches on the USERID and PROFILE_ID pair and rewrites GROUP_ID, HIERARCHY and
        /// PARENT_ID, leaving IS_ACTIVE as it was. When no row matches, the statement affects zero
        /// rows, and the code does not check for that.
        /// </summary>
        public void Update(GroupUserProfile obj, DbConnect dbconn)
        {
            string sql = "UPDATE GROUP_User_Profile SET GROUP_ID=@GROUP_ID,HIERARCHY=@HIERARCHY,PARENT_ID=@PARENT_ID WHERE USERID=@USERID AND PROFILE_ID=@PROFILE_ID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "GROUP_ID", obj.GROUP_ID},
                {dbconn.ParamSyntax + "PROFILE_ID", obj.PROFILE_ID},
                {dbconn.ParamSyntax + "USERID", obj.USERID},
                {dbconn.ParamSyntax + "HIERARCHY", obj.Hierarchy},
                {dbconn.ParamSyntax + "PARENT_ID", obj.ParentID}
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
        /// Deletes the links of all users for one group and profile pair.
        /// </summary>
        public void DeleteProfileAndGroup(string Group, string Profile, DbConnect dbconn)
        {
            string sql = "DELETE FROM GROUP_User_Profile WHERE GROUP_ID =@GROUP_ID AND PROFILE_ID=@PROFILE_ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "GROUP_ID", Group},
                {dbconn.ParamSyntax + "PROFILE_ID", Profile}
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
        /// Returns one HIERARCHY row per link the user has, so a user linked under two profiles
        /// yields two rows and the caller must choose between them; an empty table means no link.
        /// </summary>
        public DataTable GetHierarchy(string UserID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT HIERARCHY FROM GROUP_User_Profile WHERE USERID=@USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "USERID", UserID}
                };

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
            return dt;
        }
        /// <summary>
        /// Filters on USERID alone, so every link row of the user gets the same HIERARCHY and
        /// PROFILE_ID; a user with links under profiles A and B ends up with both rows set to
        /// ProfileID.
        /// </summary>
        public void UpdateHieararchy(string UserID,int Hierarchy,string ProfileID, DbConnect dbconn)
        {
            string sql = "UPDATE GROUP_User_Profile SET HIERARCHY=@HIERARCHY,PROFILE_ID=@PROFILE_ID WHERE USERID=@USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "USERID", UserID},
                {dbconn.ParamSyntax + "HIERARCHY", Hierarchy},
                {dbconn.ParamSyntax + "PROFILE_ID", ProfileID}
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
        /// Returns PARENT_ID for the user's links under ProfileID whose IS_ACTIVE equals the string
        /// '1', so any other value excludes the row; an empty table means no active link.
        /// </summary>
        public DataTable GetParentID(string UserID, string ProfileID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT PARENT_ID FROM GROUP_User_Profile WHERE USERID = @USERID AND IS_ACTIVE ='1' AND PROFILE_ID=@PROFILE_ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "USERID", UserID},
                    {dbconn.ParamSyntax + "PROFILE_ID", ProfileID}
                };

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
            return dt;
        }

    }
}
