/*
 * Reads and writes the GROUP_PROFILE table, which links profile IDs to group IDs, and the
 * GROUP_PROFILE_MASTER table of group IDs and descriptions, plus one user lookup that joins
 * USER_PROFILE, USER_ACCESS_PROFILE and GROUP_USER_PROFILE. Each method writes its SQL with '@'
 * markers, rewrites them to the connection's ParamSyntax, and fills the shared param field with
 * keys built the same way. It then runs the statement on dbconn.dbTrans, so several calls can
 * share whatever transaction the caller holds on that connection. A non-blank ErrMsg after any
 * call becomes an Exception. LoadRole and LoadRoleMaster split the master groups into those linked
 * to a profile and those not, and InsertGroupProfile and DeleteByGroupID add or remove one link at
 * a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Every method except LoadProfileIDandProfileName overwrites the single param field before
    /// running, so two calls running at once on one instance would replace each other's parameters.
    /// </summary>
    public class GroupProfileDAL
    {

        #region --Standard--

        /// <summary>
        /// The queries below name their tables as literals and do not read this constant.
        /// </summary>
        public const string tablename = "GROUP_PROFILE";
        private Dictionary<string, object> param;

        public GroupProfileDAL()
        {


        }

        #endregion

        #region --LoadProfileIDandProfileName--

        /// <summary>
        /// Returns one row per distinct profile ID in GROUP_PROFILE, with trailing spaces trimmed,
        /// plus its display name. If no CODE row matches, PROFILENAME comes back as NULL.
        /// </summary>
        public DataTable LoadProfileIDandProfileName(DbConnect dbconn)
        {

            DataTable results = new DataTable();

            // The name comes from a correlated subquery on CODE rows in category 'UPF' whose CODE
            // equals the profile ID. Because it is a scalar subquery, the database raises an error
            // if more than one CODE row matches one profile.
            string query =

                " SELECT DISTINCT RTRIM(GP.PROFILE_ID)PROFILE_ID,(SELECT [DESC] FROM CODE C WHERE C.CODE = GP.PROFILE_ID AND C.CATEGORY='UPF') AS PROFILENAME FROM GROUP_PROFILE GP";

            try
            {
                // The query has no markers, so the overload without a parameter dictionary is used
                // and param is left untouched.
                dbconn.FillTable(query, dbconn.dbTrans, results);
                // DbConnect reports failures through ErrMsg, so this check is what turns a failed
                // fill into an exception. The text is trimmed first, so an ErrMsg of only spaces
                // counts as no error.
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

            return results;
        }
        #endregion

        #region --Delete--
        /// <summary>
        /// Removes every GROUP_PROFILE row whose PROFILE_ID equals obj.CODE, that is, all group
        /// links of that profile at once. This does the same as DeleteGroupProfileByProfile, but
        /// takes a Code object instead of a string.
        /// </summary>
        public void Delete(Code obj, DbConnect dbconn)
        {
            string query =

                "DELETE FROM GROUP_PROFILE\r\n" +
                "WHERE\r\n" +
                "[PROFILE_ID] = @PROFILE_ID";

            // Every '@' in the text is rewritten, and each key below is built with the same
            // prefix. For example, if ParamSyntax were ':', the query would contain ':PROFILE_ID'
            // and the dictionary key would also be ':PROFILE_ID', so they still match.
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "PROFILE_ID", obj.CODE}
                };
            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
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
                // The dictionary is cleared whether the statement succeeded or threw.
                param = null;
            }
        }
        #endregion

        #region --LoadGroupByProfileID--

        /// <summary>
        /// Returns the groups linked to one profile, taken from the join of the master table with
        /// the link table. Each row has the master row's ID, the trimmed group ID as CODE and the
        /// trimmed description as CODE_DESC. If a profile is linked to the same group twice, that
        /// group appears twice, because there is no DISTINCT.
        /// </summary>
        public DataTable LoadGroupByProfileID(string ProfileID, DbConnect dbconn)
        {

            // The rows are sorted by the untrimmed DESCRIPTION column, but the trimmed value is
            // what gets returned.
            string query =

                "SELECT GPM.ID, RTRIM(GPM.GROUP_ID) CODE, RTRIM([DESCRIPTION]) CODE_DESC FROM GROUP_PROFILE_MASTER GPM, GROUP_PROFILE GP \r\n" +
                " WHERE GPM.GROUP_ID = GP.GROUP_ID \r\n" +
                " AND GP.PROFILE_ID =@PROFILE_ID \r\n" +
                " ORDER BY [DESCRIPTION] ";

            DataTable results = new DataTable();

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "PROFILE_ID", ProfileID}
                };
            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, results, param);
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

            return results;
        }

        #endregion

        #region --LoadRole--

        /// <summary>
        /// Returns the same linked groups as LoadGroupByProfileID, but without the master ID column
        /// and without trimming CODE or CODE_DESC.
        /// </summary>
        public DataTable LoadRole(string ProfileID, DbConnect dbconn)
        {
            // The FROM line has no trailing line break, so the WHERE clause relies on its leading
            // space to stay separate from the alias GPM.
            string query =

                " SELECT GP.GROUP_ID CODE,GPM.[DESCRIPTION] CODE_DESC \r\n" +
                " FROM GROUP_PROFILE GP,GROUP_PROFILE_MASTER GPM" +
                " WHERE GP.PROFILE_ID = @PROFILE_ID \r\n" +
                " AND GP.GROUP_ID=GPM.GROUP_ID \r\n" +
                " ORDER BY [DESCRIPTION] ";

            DataTable results = new DataTable();

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "PROFILE_ID", ProfileID}
                };
            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, results, param);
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

            return results;

        }
        #endregion

        #region --GetUserData--

        /// <summary>
        /// Returns every column of the three-way join for one user ID. That is one row for each
        /// pair of an access profile and a GROUP_USER_PROFILE row that share both the user and the
        /// profile ID. If the user has no access profile, the table is empty.
        /// </summary>
        public DataTable GetUserData(string UserID, DbConnect dbconn)
        {
            string query =

                "SELECT * FROM USER_PROFILE UP, USER_ACCESS_PROFILE UAP,GROUP_USER_PROFILE GUP \r\n" +
                " WHERE UP.USERID = UAP.USERID \r\n" +
                " AND UAP.PROFILE_ID = GUP.PROFILE_ID \r\n" +
                " AND UAP.USERID = GUP.USERID \r\n" +
                " AND UP.USERID = @USERID ";

            DataTable dt = new DataTable();
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "USERID", UserID}
                };
            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, dt, param);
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

        #endregion

        #region --DeleteByGroupID--
        /// <summary>
        /// Removes one profile-to-group link. The profile comes first here, while
        /// InsertGroupProfile takes the group first.
        /// </summary>
        public void DeleteByGroupID(string ProfileID,string GroupId, DbConnect dbconn)
        {
            string query =

                "DELETE FROM GROUP_PROFILE\r\n" +
                "WHERE\r\n" +
                "[PROFILE_ID] = @PROFILE_ID AND \r\n" +
                "[GROUP_ID]=@GROUP_ID ";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "PROFILE_ID", ProfileID},
                    {dbconn.ParamSyntax + "GROUP_ID",GroupId}
                };
            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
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
        #endregion

        #region --LoadRoleMaster--

        /// <summary>
        /// Returns the master groups that are not linked to the given profile, so this list and
        /// LoadRole's list together cover the whole master table.
        /// </summary>
        public DataTable LoadRoleMaster(string ProfileID, DbConnect dbconn)
        {
            // The subquery is correlated on gpm.GROUP_ID, so for each master row it only asks
            // whether that group has a link to this profile. The rows are returned unsorted.
            string query =

                "SELECT RTRIM(gpm.GROUP_ID)CODE, RTRIM(gpm.[DESCRIPTION])CODE_DESC \r\n" +
                " FROM GROUP_PROFILE_MASTER gpm \r\n" +
                " WHERE GROUP_ID NOT IN  \r\n" +
                " (SELECT GROUP_ID FROM GROUP_PROFILE WHERE GROUP_ID = gpm.GROUP_ID AND PROFILE_ID = @PROFILE_ID) ";

            DataTable results = new DataTable();

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "PROFILE_ID", ProfileID}
                };
            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, results, param);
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

            return results;

        }
        #endregion

        #region --HasCode--

        /// <summary>
        /// Counts GROUP_PROFILE_MASTER rows with this group ID, so any value above 0 means the code
        /// is already in use.
        /// </summary>
        public int HasCode(string GroupID, DbConnect dbconn)
        {
            string query =

                "SELECT COUNT(*) FROM GROUP_PROFILE_MASTER WHERE GROUP_ID = @GROUP_ID";

            int HasCode = 0;

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "GROUP_ID", GroupID}
                };
            try
            {
                // HasCode starts at 0 and is passed by ref, so the count arrives through that
                // variable rather than as a return value.
                dbconn.ExecuteScalar(query, dbconn.dbTrans, ref HasCode, param);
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

            return HasCode;
        }
        #endregion

        #region --HasDesc--
        /// <summary>
        /// Counts master rows whose description equals the given text exactly, as the database
        /// compares strings. Any value above 0 means the description is taken.
        /// </summary>
        public int HasDesc(string GroupDesc, DbConnect dbconn)
        {

            string query =

                "SELECT COUNT(*) FROM GROUP_PROFILE_MASTER WHERE [DESCRIPTION] = @DESCRIPTION";

            int HasDesc = 0;

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "DESCRIPTION", GroupDesc}
                };
            try
            {
                dbconn.ExecuteScalar(query, dbconn.dbTrans, ref HasDesc, param);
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

            return HasDesc;

        }

        #endregion

        #region --InsertGroupMaster--

        /// <summary>
        /// Adds one master group, with obj.Code as GROUP_ID and obj.Description as DESCRIPTION. No
        /// existence check is made here; HasCode and HasDesc are the separate lookups for that.
        /// </summary>
        public void InsertGroupMaster(GroupProfileMaster obj, DbConnect dbconn)
        {
            string query =

                "INSERT INTO GROUP_PROFILE_MASTER\r\n" +
                " (GROUP_ID,DESCRIPTION)\r\n" +
                " Values(@GROUP_ID,@DESCRIPTION)";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "GROUP_ID", obj.Code},
                    {dbconn.ParamSyntax + "DESCRIPTION", obj.Description}
                };
            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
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
        #endregion

        #region --UpdateGroupMaster--

        /// <summary>
        /// Changes only the description of the master row whose GROUP_ID is obj.Code. The group ID
        /// itself is never updated.
        /// </summary>
        public void UpdateGroupMaster(GroupProfileMaster obj, DbConnect dbconn)
        {
            string query =

                "UPDATE GROUP_PROFILE_MASTER SET \r\n" +
                " [DESCRIPTION] = @DESCRIPTION \r\n" +
                " WHERE \r\n" +
                " [GROUP_ID] = @GROUP_ID";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "GROUP_ID", obj.Code},
                    {dbconn.ParamSyntax + "DESCRIPTION", obj.Description}
                };
            try
            {
                // The affected-row count is not read, so an unknown group ID updates nothing and
                // raises no error.
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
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
        #endregion

        #region --DeleteByGroupProfile--
        /// <summary>
        /// Deletes all group links of one profile, given its ID as a string.
        /// </summary>
        public void DeleteGroupProfileByProfile(string ProfileID, DbConnect dbconn)
        {
            string query =

                "DELETE FROM GROUP_PROFILE\r\n" +
                "WHERE\r\n" +
                "[PROFILE_ID] = @PROFILE_ID ";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "PROFILE_ID", ProfileID}                   
                };
            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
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
        #endregion

        #region --InsertGroupProfile--

        /// <summary>
        /// Adds one link row. The group ID is the first argument and the profile ID the second.
        /// </summary>
        public void InsertGroupProfile(string Group, string Profile, DbConnect dbconn)
        {
            string query =

                "INSERT INTO GROUP_PROFILE\r\n" +
                " (GROUP_ID,PROFILE_ID)\r\n" +
                " Values(@GROUP_ID,@PROFILE_ID)";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "GROUP_ID", Group},
                    {dbconn.ParamSyntax + "PROFILE_ID", Profile}
                };
            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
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
        #endregion

        #region --GetByProfileIDAndGroupID--

        /// <summary>
        /// Looks up the link row for one profile and group pair. The query selects whole
        /// GROUP_PROFILE rows rather than COUNT(*), and the int returned is whatever ExecuteScalar
        /// writes into result, which starts at 0.
        /// </summary>
        public int GetByProfileIDAndGroupID(string ProfileID, string GroupID, DbConnect dbconn)
        {
            string query =

                "SELECT * FROM GROUP_PROFILE WHERE GROUP_ID=@GROUP_ID AND PROFILE_ID=@PROFILE_ID";

            int result = 0;
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "PROFILE_ID", ProfileID},
                    {dbconn.ParamSyntax + "GROUP_ID", GroupID}
                };
            try
            {
                dbconn.ExecuteScalar(query, dbconn.dbTrans, ref result, param);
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

            return result;
        }
        #endregion


    }
}
