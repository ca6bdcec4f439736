/*
 * Reads and writes user account rows in the User_Profile table, and the related group membership,
 * session and saved report rows, through a DbConnect that the caller passes into every call.
 * Methods that take values build SQL text with @ placeholders, swap every @ for the connection's
 * ParamSyntax, and fill the shared param dictionary with keys that carry the same prefix. Apart
 * from the two session methods, every statement runs on the connection's current transaction,
 * dbconn.dbTrans, and any non-blank dbconn.ErrMsg afterwards is turned into an exception carrying
 * that text. The two session methods work differently: they take the parameter dictionary from the
 * caller, skip the @ swap and the ErrMsg check, and pass false where the others pass the
 * transaction.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Apart from the constant, the only state is the param field, and each call overwrites it, so
    /// calls on one instance must not overlap.
    /// </summary>
    public class UserDAL
    {
        Dictionary<string, object> param;
        #region "Constants"
        public const string tablename = "User_Profile";
        #endregion "Constants"

        #region "Methods"

        public UserDAL()
        {

        }

        /// <summary>
        /// Stores the failed-login counter and the lock flag from user on the row whose USERID
        /// matches. Both values are written exactly as they stand, so the caller must already have
        /// changed the count or IsLock. An UPDATE that matches no row changes nothing.
        /// </summary>
        public void UpdatePWErrbyUserID(User user, DbConnect dbconn)
        {
            string sql = "UPDATE\r\n" +
                         "User_Profile\r\n" +
                         "SET\r\n" +
                         "PW_ERR_COUNT=@PW_ERR_COUNT,ISLOCK=@ISLOCK \r\n" +
                         "WHERE\r\n" +
                         "USERID = @UserID";
            // Rewrites every @ in the text to the connection's parameter marker, so the
            // placeholders match the keys built below. With ParamSyntax "@" the text is unchanged;
            // with ":" the placeholder "@UserID" becomes ":UserID".
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Each key uses the same ParamSyntax prefix as the rewritten text, so the names after
            // the prefix must match the placeholders exactly.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "UserID",user.UserID},
                {dbconn.ParamSyntax + "PW_ERR_COUNT",user.PasswordErrorCount},
                {dbconn.ParamSyntax + "ISLOCK",user.IsLock}
            };

            try
            {
                // Runs on dbconn.dbTrans, so the update joins whatever transaction the caller
                // holds open on this connection.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                // DbConnect reports statement failures through ErrMsg. Any text that is still
                // non-empty after trimming becomes an exception here, so the failure reaches the
                // caller. Text made only of whitespace counts as no error.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                // Clears the dictionary whether the update succeeded or threw, so the field does
                // not keep this user's values after the call.
                param = null;
            }
        }

        public void UpdateIsLockandPWErrbyUserID(User user, DbConnect dbconn)
        {
            string sql = "UPDATE\r\n" +
                         "User_Profile\r\n" +
                         "SET\r\n" +
                         "ISLOCK = @IsLock,\r\n" +
                         "PW_ERR_COUNT=@PW_ERR_COUNT\r\n" +
                         "WHERE\r\n" +
                         "USERID = @UserID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "UserID",user.UserID},
                {dbconn.ParamSyntax + "PW_ERR_COUNT",user.PasswordErrorCount},
                {dbconn.ParamSyntax + "IsLock",user.IsLock}
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Saves a new password value together with the user's access date and error count, reading
        /// the user fields through password.User. password.User must be set, or building the
        /// dictionary throws a NullReferenceException. PW_LAST_CHANGE and PW_EXPIRY_DATE are left
        /// unchanged.
        /// </summary>
        public void UpdatePasswordandAccessDateandErrorCount(Password password, DbConnect dbconn)
        {
            string sql = "UPDATE\r\n" +
                         "User_Profile\r\n" +
                         "SET\r\n" +
                         "USER_PW=@UserPw,\r\n" +
                         "ACCESS_DATE=@AccessDate,\r\n" +
                         "PW_ERR_COUNT=@PW_ERR_COUNT\r\n" +
                         "WHERE USERID=@UserID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "UserID",password.User.UserID},
                {dbconn.ParamSyntax + "UserPw",password.Value},
                {dbconn.ParamSyntax + "PW_ERR_COUNT",password.User.PasswordErrorCount},
                {dbconn.ParamSyntax +"AccessDate",password.User.AccessDate}
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Saves a new password together with its last-change and expiry dates from the Password
        /// object and the error count from password.User. Unlike
        /// UpdatePasswordandAccessDateandErrorCount, it leaves ACCESS_DATE unchanged.
        /// </summary>
        public void UpdatePasswordandLastChangeDateExpiryDateandErrorCount(Password password, DbConnect dbconn)
        {
            string sql = "UPDATE\r\n" +
                         "User_Profile\r\n" +
                         "SET USER_PW=@UserPw,\r\n" +
                         "PW_LAST_CHANGE=@lastchangeDate,\r\n" +
                         "PW_EXPIRY_DATE=@ExpiryDate,\r\n" +
                         "PW_ERR_COUNT=@PW_ERR_COUNT\r\n" +
                         "WHERE\r\n" +
                         "USERID =@UserID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "UserID",password.User.UserID},
                {dbconn.ParamSyntax + "UserPw",password.Value},
                { dbconn.ParamSyntax + "PW_ERR_COUNT",password.User.PasswordErrorCount},
                {dbconn.ParamSyntax + "lastchangeDate",password.LastChange},
                {dbconn.ParamSyntax + "ExpiryDate",password.Expiry}
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Counts the User_Profile rows that have the user's id. A result of 0 means no row has
        /// that id, and anything above 0 means the id exists. count starts at 0 and is filled
        /// through the ref argument of ExecuteScalar.
        /// </summary>
        public int UserIDCount(User user, DbConnect dbconn)
        {
            int count = 0;

            string sql = "Select\r\n" +
                         "Count(*)\r\n" +
                         "From User_Profile\r\n" +
                         "where\r\n" +
                         "UserID=@UserID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "UserID",user.UserID}
            };

            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref count, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

            return count;
        }

        /// <summary>
        /// Runs the same count as UserIDCount(User) but takes the id as a plain string.
        /// </summary>
        public int UserIDCountDB(string userID, DbConnect dbconn)
        {
            int count = 0;
            string sql = "Select\r\n" +
                         "Count(*)\r\n" +
                         "From User_Profile\r\n" +
                         "where\r\n" +
                         "UserID=@UserID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+ "UserID",userID}
            };

            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref count, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

            return count;
        }

        /// <summary>
        /// Returns USER_PW, PW_RENEW_COUNT and PW_ERR_COUNT for one user in a DataTable. The WHERE
        /// clause matches on USERID, so an unknown id gives a table with no rows, and callers
        /// should check Rows.Count before reading row 0.
        /// </summary>
        public DataTable LoadPWandRenewandErr(User user, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "Select\r\n" +
                         "USER_PW,\r\n" +
                         "PW_RENEW_COUNT,\r\n" +
                         "PW_ERR_COUNT\r\n" +
                         "From User_Profile\r\n" +
                         "where\r\n" +
                         "UserID=@UserID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+ "UserID",user.UserID}
            };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Lists every user id folded to upper case. DISTINCT applies after UPPER, so "admin" and
        /// "Admin" produce one row, "ADMIN". The alias keeps the column name USERID, so callers
        /// read it by the usual name.
        /// </summary>
        public DataTable LoadDistinctUsers(DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // This try has no catch, so an exception from FillTable or from the ErrMsg check
            // propagates unchanged after the finally block runs.
            try
            {
                string sql = "SELECT\r\n" +
                             "DISTINCT\r\n" +
                             "UPPER(USERID) AS 'USERID'\r\n" +
                             "FROM\r\n" +
                             "User_Profile";
                // The query has no placeholders, so the text is passed without the ParamSyntax
                // swap or a dictionary.
                dbconn.FillTable(sql, dbconn.dbTrans, dt);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Returns the id and name of users who belong to the profile, matched on profile.Code, in
        /// any group other than 'NON'. The query joins User_Profile to GROUP_User_Profile on
        /// USERID. There is no DISTINCT, so a user in two qualifying groups of the profile appears
        /// twice.
        /// </summary>
        public DataTable LoadIDandNamebyProfileandGroupnotNON(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = "SELECT\r\n" +
                         "UP.USERID,\r\n" +
                         "UP.[USER_NAME]\r\n" +
                         "From\r\n" +
                         "User_Profile UP,\r\n" +
                         "GROUP_User_Profile GUP\r\n" +
                         "WHERE\r\n" +
                         "UP.USERID = GUP.USERID\r\n" +
                         "AND\r\n" +
                         "PROFILE_ID =@Profile_ID\r\n" +
                         "AND\r\n" +
                         "GROUP_ID<>'NON'";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+ "Profile_ID",profile.Code}
            };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Reads the stored USER_PW for one user as a single value through ExecuteScalar, which
        /// writes it into Password by ref.
        /// </summary>
        public string GetUserPassword(User user, DbConnect dbconn)
        {
            string Password = "";

            string sql = "SELECT USER_PW FROM USER_PROFILE WHERE USERID=@USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+ "USERID",user.UserID}
            };

            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref Password, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

            return Password;
        }

        /// <summary>
        /// Same count query as the other UserIDCount overload and UserIDCountDB, taking the id as a
        /// string.
        /// </summary>
        public int UserIDCount(string user, DbConnect dbconn)
        {
            int count = 0;
            string sql = "Select\r\n" +
                         "Count(*)\r\n" +
                         "From User_Profile\r\n" +
                         "where\r\n" +
                         "UserID=@UserID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+ "UserID",user}
            };

            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref count, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

            return count;
        }

        /// <summary>
        /// Lists users with an active membership (GUP.IS_ACTIVE = '1') in the profile, with
        /// password expiry date and supervisor, sorted by user name. The join through GROUP_PROFILE
        /// keeps only memberships whose group and profile pair exists there. No group column is
        /// selected, so DISTINCT folds a user listed in several groups of the profile into one row.
        /// </summary>
        public DataTable GetUserIdNameAndPwdExpiryDate(string profileCode, DbConnect dbConn)
        {

            DataTable dt = new DataTable();

            string sql = @"SELECT DISTINCT UP.ID,UP.USERID,[USER_NAME], PW_EXPIRY_DATE,SUPERVISOR FROM dbo.USER_PROFILE UP,dbo.GROUP_USER_PROFILE GUP,GROUP_PROFILE GP 
                           WHERE UP.USERID = GUP.USERID  AND GP.GROUP_ID = GUP.GROUP_ID  AND GP.PROFILE_ID = GUP.PROFILE_ID AND GP.PROFILE_ID = @PROFILE_ID AND GUP.IS_ACTIVE ='1' 
                           ORDER BY UP.[USER_NAME] ";
            sql = sql.Replace("@", dbConn.ParamSyntax);
            try
            {

                param = new Dictionary<string, object>
                {
                    { dbConn.ParamSyntax + "PROFILE_ID",profileCode}
                };

                dbConn.FillTable(sql, dbConn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
            }

            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Applies the same filter as GetUserIdNameAndPwdExpiryDate but returns the group id and
        /// its description instead of the expiry date. GROUP_ID is selected, so a user in two
        /// groups of the profile gives two rows. The GROUP_DESC subquery must find at most one
        /// GROUP_PROFILE_MASTER row per group.
        /// </summary>
        public DataTable GetUserIdAndName(string ProfileCode, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = @"SELECT DISTINCT UP.ID,UP.USERID,[USER_NAME],SUPERVISOR,GUP.GROUP_ID,(SELECT [DESCRIPTION] FROM GROUP_PROFILE_MASTER WHERE GROUP_ID = GUP.GROUP_ID)GROUP_DESC FROM dbo.USER_PROFILE UP,dbo.GROUP_USER_PROFILE GUP,GROUP_PROFILE GP 
                           WHERE UP.USERID = GUP.USERID  AND GP.GROUP_ID = GUP.GROUP_ID  AND GP.PROFILE_ID = GUP.PROFILE_ID AND GP.PROFILE_ID = @PROFILE_ID AND GUP.IS_ACTIVE ='1' 
                           ORDER BY UP.[USER_NAME] ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {

                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "PROFILE_ID",ProfileCode}
                };

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns the active modules. RTRIM strips trailing blanks from MODULE_ID, so the ids
        /// compare equal to strings without padding.
        /// </summary>
        public DataTable GetModule(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT RTRIM(MODULE_ID)MODULE_ID,ISACTIVE FROM MODULE WHERE ISACTIVE = '1'";
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns the active module ids plus three columns, LOCAL_HR, GLOBAL_HR and ENTRY, each
        /// set to an empty string in every row, so the DataTable already has those columns for the
        /// caller to fill.
        /// </summary>
        public DataTable GetModuleLorrevex(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT RTRIM(MODULE_ID)MODULE_ID,''LOCAL_HR,''GLOBAL_HR,''[ENTRY] FROM MODULE WHERE ISACTIVE = '1'";
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Deletes only the User_Profile row for the id. Rows in other tables that refer to the
        /// user, such as GROUP_USER_PROFILE, are not touched by this statement.
        /// </summary>
        public void DeleteUser(string UserID, DbConnect dbconn)
        {
            string sql = "DELETE FROM User_Profile WHERE USERID =@USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+ "USERID",UserID}
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Removes the user's unshared saved reports in one batch: the rows in ReportMain with
        /// ISSHARED = '0' and their detail rows in ReportDtl and ReportDetail. The detail deletes
        /// must run first because they find their ReportIds by querying ReportMain; deleting
        /// ReportMain first would leave the detail rows with nothing to match. The user's shared
        /// reports remain.
        /// </summary>
        public void DeleteQueryByUserID(string UserID, DbConnect dbconn)
        {
            string sql = "DELETE FROM ReportDtl WHERE ReportId IN(SELECT ReportId FROM ReportMain WHERE USERID= @USERID AND ISSHARED = '0');\r\n" +
                        " DELETE FROM ReportDetail WHERE ReportId IN(SELECT ReportId FROM ReportMain WHERE USERID= @USERID AND ISSHARED = '0');\r\n" +
                        " DELETE FROM ReportMain  WHERE USERID= @USERID AND ISSHARED = '0';";

            // Every @USERID in the three statements becomes the same marker, so the single
            // dictionary entry serves all three.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+ "USERID",UserID}
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Inserts one User_Profile row from a UserProfile object, filling the ten listed columns.
        /// Columns not listed, such as ACCESS_DATE and PW_LAST_CHANGE, get their column default or
        /// NULL.
        /// </summary>
        public void Insert(UserProfile obj, DbConnect dbconn)
        {
            string sql = "INSERT INTO User_Profile\r\n" +
                         " ([USERID], \r\n" +
                         " [USER_NAME], \r\n" +
                         " [USER_PW], \r\n" +
                         " [PW_EXPIRY_DATE], \r\n" +
                         " [PW_EFF_DATE], \r\n" +
                         " [PW_RENEW_COUNT], \r\n" +
                         " [ISLOCK], \r\n" +
                         " [PW_ERR_COUNT], \r\n" +
                        " [SUPERVISOR],\r\n" +
						" [USER_CREATE_DATE])  \r\n" +
                         " VALUES (@USERID, \r\n" +
                         " @USER_NAME, \r\n" +
                         " @USER_PW, \r\n" +
                         " @PW_EXPIRY_DATE, \r\n" +
                         " @PW_EFF_DATE, \r\n" +
                         " @PW_RENEW_COUNT, \r\n" +
                         " @ISLOCK, \r\n" +
                         " @PW_ERR_COUNT, \r\n" +
                         " @SUPERVISOR,\r\n" +
						 " @USER_CREATE_DATE) ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "USERID",obj.USERID},
                {dbconn.ParamSyntax + "USER_PW",obj.USER_PW },
                {dbconn.ParamSyntax + "USER_NAME",obj.USER_NAME},
                {dbconn.ParamSyntax + "PW_EXPIRY_DATE",obj.PW_EXPIRY_DATE},
                {dbconn.ParamSyntax + "PW_EFF_DATE",obj.PW_EFF_DATE},
                {dbconn.ParamSyntax + "PW_RENEW_COUNT",obj.PW_RENEW_COUNT},
                {dbconn.ParamSyntax + "ISLOCK",obj.ISLOCK},
                {dbconn.ParamSyntax + "PW_ERR_COUNT",obj.PW_ERR_COUNT},
                {dbconn.ParamSyntax + "USER_CREATE_DATE",obj.USER_CREATE_DATE},
                {dbconn.ParamSyntax + "SUPERVISOR",obj.SUPERVISOR}
            };


            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Updates the editable profile fields for one user. USER_PW, USER_CREATE_DATE and
        /// ACCESS_DATE are not in the SET list, so password changes go through the password methods
        /// such as UpdatePassword.
        /// </summary>
        public void Update(UserProfile obj, DbConnect dbconn)
        {
            string sql = "UPDATE User_Profile SET USER_NAME=@USER_NAME,\r\n" +
                         " PW_RENEW_COUNT=@PW_RENEW_COUNT,\r\n" +
                         " ISLOCK=@ISLOCK,\r\n" +
                         " PW_ERR_COUNT = @PW_ERR_COUNT,\r\n" +
                         " PW_EXPIRY_DATE = @PW_EXPIRY_DATE,\r\n" +
                         " PW_EFF_DATE = @PW_EFF_DATE, \r\n" +
                         " SUPERVISOR = @SUPERVISOR \r\n" +
                         " WHERE USERID=@USERID ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "USERID",obj.USERID},
                {dbconn.ParamSyntax + "USER_NAME",obj.USER_NAME},
                {dbconn.ParamSyntax + "PW_EXPIRY_DATE",obj.PW_EXPIRY_DATE},
                {dbconn.ParamSyntax + "PW_EFF_DATE",obj.PW_EFF_DATE},
                {dbconn.ParamSyntax + "PW_RENEW_COUNT",obj.PW_RENEW_COUNT},
                {dbconn.ParamSyntax + "ISLOCK",obj.ISLOCK},
                {dbconn.ParamSyntax + "PW_ERR_COUNT",obj.PW_ERR_COUNT},
                {dbconn.ParamSyntax + "SUPERVISOR",obj.SUPERVISOR}
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Sets a new password and always clears ACCESS_DATE by binding DBNull.Value, whatever
        /// obj.ACCESS_DATE holds.
        /// </summary>
        public void UpdateResetPassword(UserProfile obj, DbConnect dbconn)
        {
            string sql = "UPDATE User_Profile SET USER_PW=@USER_PW,\r\n" +
                         " ACCESS_DATE=@ACCESS_DATE \r\n" +
                         " WHERE USERID=@USERID ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "USERID",obj.USERID},
                {dbconn.ParamSyntax + "USER_PW",obj.USER_PW},
                {dbconn.ParamSyntax + "ACCESS_DATE",DBNull.Value}
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Sets a new password and ACCESS_DATE from obj. DateTime.MinValue, the default of an unset
        /// DateTime, is turned into null, so the column is cleared instead of receiving the minimum
        /// date.
        /// </summary>
        public void UpdatePassword(UserProfile obj, DbConnect dbconn)
        {
            string sql = "UPDATE User_Profile SET USER_PW=@USER_PW,\r\n" +
                         " ACCESS_DATE=@ACCESS_DATE \r\n" +
                         " WHERE USERID=@USERID ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            // The (DateTime?) cast gives both branches of the conditional one type. Without it,
            // null and a DateTime could not be combined, so MinValue maps to null and any other
            // value passes through as that date.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "USERID",obj.USERID},
                {dbconn.ParamSyntax + "USER_PW",obj.USER_PW},                
                 {dbconn.ParamSyntax + "ACCESS_DATE",obj.ACCESS_DATE == DateTime.MinValue?(DateTime?)null:obj.ACCESS_DATE}
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Lists active users of the profile who rank below userID in the hierarchy: each row's
        /// GUP.HIERARCHY, with null read as 0, must be greater than userID's own level. For
        /// example, with userID at level 2, members at 3 and 5 are returned and those at 0, 1 or 2
        /// are not. Only the exact string "SUPPORT", with matching case and no spaces, drops the
        /// hierarchy condition and returns every active member.
        /// </summary>
        public DataTable GetUserIdNameAndPwdExpiryDateBySupervisor(string profileCode, string userID, DbConnect dbConn)
        {

            DataTable dt = new DataTable();

            string sql = @"SELECT DISTINCT UP.ID,UP.USERID,[USER_NAME], PW_EXPIRY_DATE,GUP.HIERARCHY,UP.SUPERVISOR  FROM dbo.USER_PROFILE UP,dbo.GROUP_USER_PROFILE GUP,GROUP_PROFILE GP 
                           WHERE UP.USERID = GUP.USERID  AND GP.GROUP_ID = GUP.GROUP_ID  AND GP.PROFILE_ID = GUP.PROFILE_ID 
                           AND GP.PROFILE_ID = @PROFILE_ID AND GUP.IS_ACTIVE ='1' " + (userID=="SUPPORT"? "" : " AND ISNULL(GUP.HIERARCHY,0) > (SELECT ISNULL(HIERARCHY,0)  FROM GROUP_USER_PROFILE WHERE USERID = @USERID) ");
            sql = sql.Replace("@", dbConn.ParamSyntax);
            try
            {

                // @USERID is bound even when the SUPPORT case leaves it out of the text. The
                // subquery must return one row: if userID has no GROUP_USER_PROFILE row, the
                // comparison is with NULL and nothing is returned; if it has several, SQL Server
                // raises an error, because a subquery after > may yield only one value.
                param = new Dictionary<string, object>
                {
                    { dbConn.ParamSyntax + "PROFILE_ID",profileCode},                    
                    {dbConn.ParamSyntax + "USERID",userID}
                };

                dbConn.FillTable(sql, dbConn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
            }

            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
           
        }

        public DataTable GetUserIdAndNameBySupervisor(string ProfileCode, string UserID, string ParentID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = @"SELECT DISTINCT UP.ID,UP.USERID,[USER_NAME],GUP.HIERARCHY,UP.SUPERVISOR,GUP.GROUP_ID,(SELECT [DESCRIPTION] FROM GROUP_PROFILE_MASTER WHERE GROUP_ID = GUP.GROUP_ID)GROUP_DESC  FROM dbo.USER_PROFILE UP,dbo.GROUP_USER_PROFILE GUP,GROUP_PROFILE GP 
                           WHERE UP.USERID = GUP.USERID  AND GP.GROUP_ID = GUP.GROUP_ID  AND GP.PROFILE_ID = GUP.PROFILE_ID 
                           AND GP.PROFILE_ID = @PROFILE_ID AND GUP.IS_ACTIVE ='1'"+ (UserID.Trim().ToUpper() == "SUPPORT" || UserID.Trim() == "LORREVEX_IS" ? "" : "AND GUP.PARENT_ID =@PARENT_ID") + (UserID.Trim().ToUpper() == "SUPPORT" || UserID.Trim() == "LORREVEX_IS" ? "" : " AND ISNULL(GUP.HIERARCHY,0) > (SELECT ISNULL(HIERARCHY,0)  FROM GROUP_USER_PROFILE WHERE USERID = @USERID) ");
            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {

                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "PROFILE_ID",ProfileCode},
                    {dbconn.ParamSyntax + "USERID",UserID},
                    {dbconn.ParamSyntax + "PARENT_ID",ParentID}
                };

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns the membership rows of one user (UseID) under one parent in the profile,
        /// skipping the 'HELPDESK' group. There is no IS_ACTIVE condition, so inactive memberships
        /// are included.
        /// </summary>
        public DataTable GetUserIdAndNameByUserAndParentID(string ProfileCode, string UseID, string ParentID, DbConnect dbconn)
        {

            DataTable dt = new DataTable();

            string sql = @"SELECT DISTINCT UP.ID,UP.USERID,[USER_NAME],GUP.HIERARCHY,UP.SUPERVISOR,GUP.GROUP_ID,(SELECT [DESCRIPTION] FROM GROUP_PROFILE_MASTER WHERE GROUP_ID = GUP.GROUP_ID)GROUP_DESC  FROM dbo.USER_PROFILE UP,dbo.GROUP_USER_PROFILE GUP,GROUP_PROFILE GP 
                           WHERE UP.USERID = GUP.USERID  AND GP.GROUP_ID = GUP.GROUP_ID  AND GP.PROFILE_ID = GUP.PROFILE_ID 
                           AND GP.PROFILE_ID = @PROFILE_ID AND GUP.GROUP_ID <> 'HELPDESK' AND GUP.USERID = @USERID AND GUP.PARENT_ID = @PARENT_ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {

                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "PROFILE_ID",ProfileCode},
                    {dbconn.ParamSyntax + "USERID",UseID},
                    {dbconn.ParamSyntax + "PARENT_ID",ParentID}
                };

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns active users whose hierarchy level, with null read as 0, is at least that of
        /// UseID. The user and peers at the same level are therefore included along with those
        /// below; with UseID at 2, levels 2, 3 and 5 qualify. Each row carries GUP.PROFILE_ID. As
        /// elsewhere, the subquery must yield a single value.
        /// </summary>
        public DataTable LoadUserHierachy(string ProfileCode, string UseID, DbConnect dbconn)
        {

            DataTable dt = new DataTable();

            string sql = @"SELECT DISTINCT UP.ID,UP.USERID,[USER_NAME],GUP.HIERARCHY,UP.SUPERVISOR,GUP.PROFILE_ID  FROM dbo.USER_PROFILE UP,dbo.GROUP_USER_PROFILE GUP,GROUP_PROFILE GP 
                           WHERE UP.USERID = GUP.USERID  AND GP.GROUP_ID = GUP.GROUP_ID 
                           AND GUP.IS_ACTIVE ='1' 
                           AND ISNULL(GUP.HIERARCHY,0) >= (SELECT ISNULL(HIERARCHY,0)  FROM GROUP_USER_PROFILE WHERE USERID = @USERID) ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {

                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "PROFILE_ID",ProfileCode},
                    {dbconn.ParamSyntax + "USERID",UseID}
                };

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns PARENT_ID for each active membership of the user in the profile. The table is
        /// empty when the user has no active membership there.
        /// </summary>
        public DataTable GetParentID(string ProfileCode, string UseID, DbConnect dbconn)
        {

            DataTable dt = new DataTable();

            string sql = @"SELECT PARENT_ID FROM GROUP_USER_PROFILE 
                           WHERE USERID = @USERID AND IS_ACTIVE ='1' AND PROFILE_ID=@PROFILE_ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {

                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "PROFILE_ID",ProfileCode},
                    {dbconn.ParamSyntax + "USERID",UseID}
                };

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

        public DataTable GetSessionIDByUserID(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sql = @"SET NOCOUNT ON;

                SELECT * FROM USER_SESSION WHERE USERID = @USERID AND ISACTIVE = 'Y' 

                SET NOCOUNT OFF;";

            DataTable dt = new DataTable();

            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// Stamps LASTACTIVEDATETIME with the server's GETDATE() for one session, found by user id,
        /// session id and database name. The database name comes from param["DefaultCompany"],
        /// which must be present or the indexer throws KeyNotFoundException. It is placed inside [
        /// ] to form a three-part name, and each ] in it is doubled so the value stays one
        /// bracketed identifier: "A]B" becomes [A]]B]. The caller's dictionary must also supply the
        /// UserId, SessionId and Company placeholders.
        /// </summary>
        public void UserSessionUpdateCurrentTime(DbConnect dbconn, Dictionary<string, object> param)
        {
            string company = Convert.ToString(param["DefaultCompany"]).Replace("]", "]]");
            string sql = @"SET NOCOUNT ON;

UPDATE
    ["+ company + @"].[dbo].[USER_SESSION]
SET
    ["+ company + @"].[dbo].[USER_SESSION].[LASTACTIVEDATETIME] = GETDATE()
WHERE
    ["+ company + @"].[dbo].[USER_SESSION].[USERID] = @UserId AND ["+ company + @"].[dbo].[USER_SESSION].[SESSIONID] = @SessionId AND [DATABASE] = @Company;

SET NOCOUNT OFF;";
            dbconn.ExecuteNonQuery(sql, false, param);
        }

        /// <summary>
        /// UserID holds one or more supervisor ids joined by the three characters quote, comma,
        /// quote, as in A','B','C. Each id becomes its own parameter instead of being pasted into
        /// the SQL.
        /// </summary>
        public DataTable GetUserIdBySupervisor(string UserID, DbConnect dbconn)
        {
            // Splitting on "','" turns "A','B','C" into A, B and C. A null input is treated as an
            // empty string and gives one empty piece, so the IN list always has at least one
            // entry. Outer quotes, as in 'A','B', are not removed and remain part of the first and
            // last ids.
            string[] ids = (UserID ?? string.Empty).Split(new string[] { "','" }, StringSplitOptions.None);
            List<string> names = new List<string>();
            param = new Dictionary<string, object>();
            for (int n = 0; n < ids.Length; n++)
            {
                // Placeholder names are built in step with the dictionary keys. For three ids the
                // SQL reads IN (@SUPERVISOR0,@SUPERVISOR1,@SUPERVISOR2) before the @ swap.
                names.Add("@SUPERVISOR" + n);
                param.Add(dbconn.ParamSyntax + "SUPERVISOR" + n, ids[n]);
            }
            string sql = "SELECT USERID FROM USER_PROFILE WHERE SUPERVISOR IN (" + string.Join(",", names) + ")";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns every user's id and name with trailing blanks trimmed. The aliases keep the
        /// column names USERID and USER_NAME.
        /// </summary>
        public DataTable GetUserAll(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT RTRIM(USERID)USERID,RTRIM([USER_NAME])[USER_NAME] FROM User_Profile";

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns one row per group membership of obj.USERID, with group, profile, hierarchy level
        /// and the user's supervisor. The supervisor value repeats on each row because it comes
        /// from User_Profile.
        /// </summary>
        public DataTable GetSupervisorByUser(UserProfile obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = @"SELECT GROUP_ID,UP.USERID,PROFILE_ID, UP.SUPERVISOR,GUP.HIERARCHY,GUP.PROFILE_ID FROM GROUP_USER_PROFILE GUP,USER_PROFILE UP 
                           WHERE 
                           UP.USERID = GUP.USERID 
                           AND UP.USERID = @USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "USERID", obj.USERID}
                };

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns the ids of users whose SUPERVISOR is UserID. These are direct reports only, one
        /// level down; the query does not recurse.
        /// </summary>
        public DataTable FindChildBySupervisorID(string UserID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT USERID FROM User_Profile WHERE SUPERVISOR = @USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax+"USERID",UserID}
                };
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Sets the SUPERVISOR column for the one user whose USERID matches.
        /// </summary>
        public void UpdateSupervisorByUserID(string UserID, string Supervisor, DbConnect dbconn)
        {
            string sql = "UPDATE User_Profile SET SUPERVISOR=@SUPERVISOR \r\n" +
                         " WHERE USERID=@USERID ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "USERID",UserID},
                {dbconn.ParamSyntax + "SUPERVISOR",Supervisor},              
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

        #region Impotation

        /// <summary>
        /// Returns every user joined with each group membership and its GROUP_PROFILE_MASTER row.
        /// SELECT * returns all columns of the three tables, so names such as USERID and GROUP_ID
        /// occur more than once in the SQL result.
        /// </summary>
        public DataTable LoadBasicData(DbConnect dbConn)
        {
            DataTable dt = new DataTable();
            string sql = @"SELECT * FROM USER_PROFILE UP, GROUP_USER_PROFILE GUP, GROUP_PROFILE_MASTER GPM 
                           WHERE UP.USERID = GUP.USERID 
                           AND GUP.GROUP_ID = GPM.GROUP_ID ";
            try
            {
                dbConn.FillTable(sql, dbConn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;

            }

            return dt;
        }

        /// <summary>
        /// Returns user and membership columns for members of one profile, one row per membership.
        /// </summary>
        public DataTable LoadBasicData(string profileId, DbConnect dbConn)
        {
            DataTable dt = new DataTable();
            string sql = @"SELECT * FROM USER_PROFILE UP,GROUP_USER_PROFILE GUP 
                           WHERE UP.USERID = GUP.USERID 
                           AND GUP.PROFILE_ID = @PROFILEID ";
            sql = sql.Replace("@", dbConn.ParamSyntax);
            param = new Dictionary<string, object>
            { {dbConn.ParamSyntax + "PROFILEID",profileId} };
            try
            {
                dbConn.FillTable(sql, dbConn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;

            }

            return dt;
        }

        /// <summary>
        /// Narrows LoadBasicData(profileId) to the members of one group in that profile.
        /// </summary>
        public DataTable LoadBasicData(string profileId, string userGroupCode, DbConnect dbConn)
        {
            DataTable dt = new DataTable();
            string sql = @"SELECT * FROM USER_PROFILE UP,GROUP_USER_PROFILE GUP 
                           WHERE UP.USERID = GUP.USERID 
                           AND GUP.PROFILE_ID = @PROFILEID 
                           AND GUP.GROUP_ID = @GROUPID";
            sql = sql.Replace("@", dbConn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbConn.ParamSyntax + "PROFILEID",profileId},
                {dbConn.ParamSyntax + "GROUPID",userGroupCode }
            };
            try
            {
                dbConn.FillTable(sql, dbConn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;

            }

            return dt;
        }

        /// <summary>
        /// Further filters by part of a user id: the SQL wraps searchUserId in % wildcards, so "AD"
        /// matches both ADMIN and HEAD. Any % or _ inside searchUserId also acts as a LIKE
        /// wildcard.
        /// </summary>
        public DataTable LoadBasicData(string profileId, string userGroupCode, string searchUserId, DbConnect dbConn)
        {
            DataTable dt = new DataTable();
            string sql = @"SELECT * FROM USER_PROFILE UP,GROUP_USER_PROFILE GUP 
                           WHERE UP.USERID = GUP.USERID 
                           AND GUP.PROFILE_ID = @PROFILEID 
                           AND GUP.GROUP_ID = @GROUPID 
                           AND UP.USERID LIKE '%' + @USERID + '%'";
            sql = sql.Replace("@", dbConn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbConn.ParamSyntax + "PROFILEID",profileId},
                {dbConn.ParamSyntax + "GROUPID",userGroupCode},
                {dbConn.ParamSyntax + "USERID",searchUserId }
            };
            try
            {
                dbConn.FillTable(sql, dbConn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;

            }

            return dt;
        }

        /// <summary>
        /// Lists active profile members below UserID in the hierarchy, but only those whose linked
        /// employee (through USER_ACCESS_PROFILE and EMPLOYEE) is in the same department as
        /// employee EmpNo. Users without a USER_ACCESS_PROFILE row drop out of the join, and there
        /// is no SUPPORT exception. If EmpNo or UserID has no row, the matching subquery compares
        /// with NULL and the table comes back empty.
        /// </summary>
        public DataTable GetUserIdAndNameByDepartment(string ProfileCode, string UserID,string EmpNo, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = @"SELECT DISTINCT UP.ID,UP.USERID,[USER_NAME],GUP.HIERARCHY,UP.SUPERVISOR,GUP.GROUP_ID, 
                           (SELECT [DESCRIPTION] FROM GROUP_PROFILE_MASTER WHERE GROUP_ID = GUP.GROUP_ID)GROUP_DESC 
                           FROM dbo.USER_PROFILE UP,dbo.GROUP_USER_PROFILE GUP,GROUP_PROFILE GP, USER_ACCESS_PROFILE UAP,EMPLOYEE E 
                           WHERE UP.USERID = GUP.USERID  AND GP.GROUP_ID = GUP.GROUP_ID  AND GP.PROFILE_ID = GUP.PROFILE_ID 
                           AND GP.PROFILE_ID = @PROFILE_ID AND GUP.IS_ACTIVE ='1' 
                           AND ISNULL(GUP.HIERARCHY,0) > (SELECT ISNULL(HIERARCHY,0)  FROM GROUP_USER_PROFILE WHERE USERID = @USERID)
                           AND UAP.USERID = UP.USERID AND E.EMP_NO = UAP.EMP_NO AND E.DEPARTMENT_CODE = (SELECT DEPARTMENT_CODE FROM EMPLOYEE WHERE EMP_NO = @EMP_NO)";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {

                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "PROFILE_ID",ProfileCode},
                    {dbconn.ParamSyntax + "USERID",UserID},
                    {dbconn.ParamSyntax + "EMP_NO",EmpNo}
                };

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Applies the same department filter without the hierarchy condition, orders by user name,
        /// and returns supervisor and group instead of hierarchy.
        /// </summary>
        public DataTable GetUserIdAndNameByDepartment(string ProfileCode, string EmpNo, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = @"SELECT DISTINCT UP.ID,UP.USERID,[USER_NAME],SUPERVISOR,GUP.GROUP_ID,(SELECT [DESCRIPTION]  
                           FROM GROUP_PROFILE_MASTER WHERE GROUP_ID = GUP.GROUP_ID)GROUP_DESC 
                           FROM dbo.USER_PROFILE UP,dbo.GROUP_USER_PROFILE GUP,GROUP_PROFILE GP,USER_ACCESS_PROFILE UAP,EMPLOYEE E 
                           WHERE UP.USERID = GUP.USERID  AND GP.GROUP_ID = GUP.GROUP_ID   
                           AND GP.PROFILE_ID = GUP.PROFILE_ID  
                           AND GP.PROFILE_ID = @PROFILE_ID AND GUP.IS_ACTIVE ='1'  
                           AND UAP.USERID = UP.USERID 
                           AND E.EMP_NO = UAP.EMP_NO 
                           AND E.DEPARTMENT_CODE = (SELECT DEPARTMENT_CODE FROM EMPLOYEE WHERE EMP_NO = @EMP_NO) 
						   ORDER BY UP.[USER_NAME] ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {

                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "PROFILE_ID",ProfileCode},
                    {dbconn.ParamSyntax + "EMP_NO",EmpNo}
                };

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Finds the employee number linked to UserID, and returns it only when the user holds a
        /// membership in the profile. Several memberships in that profile give repeated rows, from
        /// which ExecuteScalar reads a single value into EmpNo.
        /// </summary>
        public string GetEmpNoByUserIDAndProfileID(string ProfileCode, string UserID, DbConnect dbconn)
        {
            string EmpNo = string.Empty;

            string sql = @"SELECT EMP_NO FROM USER_ACCESS_PROFILE UAP,GROUP_USER_PROFILE GUP 
                           WHERE UAP.USERID = GUP.USERID 
                           AND GUP.PROFILE_ID = @PROFILE_ID 
                           AND UAP.USERID = @USERID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {

                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "PROFILE_ID",ProfileCode},
                    {dbconn.ParamSyntax + "USERID",UserID}
                };

                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref EmpNo, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }

            catch (Exception ex)
            {
                throw ex;
            }
            return EmpNo;
           
        }

        /// <summary>
        /// Sets ISLOCK, written as given, for the user linked to EmpNo in USER_ACCESS_PROFILE. The
        /// subquery follows =, so it must yield at most one USERID. If it finds none, no row
        /// changes; if it finds more than one, SQL Server raises an error.
        /// </summary>
        public void UpdateIsLockedByEmpNo(string IsLocked,string EmpNo, DbConnect dbconn)
        {
            string sql = "UPDATE\r\n" +
                        "User_Profile\r\n" +
                        "SET\r\n" +
                        "ISLOCK= @IsLocked \r\n" +
                        " WHERE USERID = ( \r\n" +
                        " SELECT USERID FROM USER_ACCESS_PROFILE  \r\n" +
                        " WHERE EMP_NO = @EmpNO) ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "IsLocked",IsLocked},
                {dbconn.ParamSyntax + "EmpNO",EmpNo}
              
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

        #endregion

        #endregion "Methods"
    }
}
