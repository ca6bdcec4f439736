/*
 * Reads and writes per-user rows of USER_ACCESS_PROFILE: access flags, stored access and wage
 * query texts, linked report IDs and an employee number. It also refreshes and reads active
 * sessions in USER_SESSION. Each method writes its SQL with @ markers and swaps them for
 * dbconn.ParamSyntax. It then builds the param dictionary with keys in the same prefixed form and
 * runs the statement through dbconn.FillTable or dbconn.ExecuteNonQuery. Errors come back through
 * dbconn.ErrMsg, which every method checks after the call and turns into an exception. Except for
 * the session lookup, statements run on dbconn.dbTrans, so commit and rollback belong to whoever
 * owns dbconn.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Data access for USER_ACCESS_PROFILE; holds no state beyond the parameter dictionary of the
    /// current call.
    /// </summary>
    public class UserAccessDAL
    {
        /// <summary>
        /// Parameter set for the statement being run; each method assigns a new dictionary before
        /// use, and the writers and LoadbyUser set it back to null in finally.
        /// </summary>
        private Dictionary<string, object> param;
        public UserAccessDAL()
        { }

        /// <summary>
        /// Returns one display row for the user, joining the access profile, user profile, group
        /// membership and group master, and filtering on both the user ID and user.Profile.Code.
        /// </summary>
        public DataTable LoadbyUser(User user, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Implicit inner joins drop the user if a row is absent from any of the four tables,
            // giving an empty table. Flags become YES/NO text. WAGE_QUERY maps 'Y' to YES, 'N' to
            // NO and anything else, NULL included, to QUERY. LOCK_BASIC, IS_LEAVE_ADMIN and ISLOCK
            // test for the "off" value, so a NULL there shows YES. An empty EMP_NO shows NIL, but
            // a NULL stays NULL. The query texts drop a leading AND: SUBSTRING(x,0,4) yields the
            // first three characters, so 'AND DEPT=1' becomes ' DEPT=1'.
            string SQL = "SELECT UP.USERID,"+
                                  " UP.[USER_NAME], "+
                                  " CASE WHEN UAP.WAGE_QUERY = 'Y' THEN 'YES' WHEN UAP.WAGE_QUERY='N' THEN 'NO' ELSE 'QUERY' END WAGE_QUERY,"+
                                  " CASE WHEN UAP.ACCESS_QUERY ='Y' THEN 'YES' ELSE 'NO' END ACCESS_QUERY,"+
                                  " CASE WHEN UAP.IS_AUDIT_TRAIL='Y' THEN 'YES' ELSE 'NO' END IS_AUDIT_TRAIL," +
                                  " CASE WHEN UAP.IS_RESTRICT_USRE='Y' THEN 'YES' ELSE 'NO' END IS_RESTRICT_USER, " +
                                  " CASE WHEN UAP.DISABLE_UPDATE_SALARY='Y' THEN 'YES' ELSE 'NO' END DISABLE_UPDATE_SALARY," +
                                  " CASE WHEN UAP.LOCK_BASIC='0' THEN 'NO' ELSE 'YES' END LOCK_BASIC," +
                                  " CASE WHEN UAP.IS_AUTOPROMT_RPT='Y' THEN 'YES' ELSE 'NO' END IS_AUTOPROMT_RPT," +
                                  " CASE WHEN UAP.IS_LEAVE_ADMIN='0' THEN 'NO' ELSE 'YES' END IS_LEAVE_ADMIN," +
                                  " CASE WHEN UP.ISLOCK='F' THEN 'NO' ELSE 'YES' END ISLOCK," +
                                  " CASE WHEN UAP.EMP_NO='' THEN 'NIL' ELSE UAP.EMP_NO END EMP_NO,"+
                                  " CASE WHEN UAP.IS_HIDE_WAGE_ENTRY='Y' THEN 'YES' ELSE 'NO' END IS_HIDE_WAGE_ENTRY, CASE WHEN UAP.IS_ALLOW_API='Y' THEN 'YES' ELSE 'NO' END IS_ALLOW_API,"+
                                  " CONVERT(VARCHAR(20),UP.USER_CREATE_DATE,103)AS USER_CREATE_DATE,CONVERT(VARCHAR(20),UP.ACCESS_DATE,103)AS ACCESS_DATE,"+
                                  " CONVERT(VARCHAR(20),UP.PW_EFF_DATE,103)AS PW_EFF_DATE,CONVERT(VARCHAR(20),UP.PW_EXPIRY_DATE,103)AS PW_EXPIRY_DATE,CONVERT(VARCHAR(20),UP.PW_LAST_CHANGE,103)AS PW_LAST_CHANGE,"+
                                  " GPM.[DESCRIPTION] AS USER_ROLE,UP.PW_RENEW_COUNT AS VALIDITY_MONTH,"+
                                  " CASE WHEN UPPER(SUBSTRING(UAP.ACCESS_QUERY_TEXT,0,4))='AND' THEN SUBSTRING(UAP.ACCESS_QUERY_TEXT,4,DATALENGTH(UAP.ACCESS_QUERY_TEXT))ELSE UAP.ACCESS_QUERY_TEXT END ACCESS_QUERY_TEXT," +
                                  " CASE WHEN UPPER(SUBSTRING(UAP.WAGE_QUERY_TEXT,0,4))='AND' THEN SUBSTRING(UAP.WAGE_QUERY_TEXT,4,DATALENGTH(UAP.WAGE_QUERY_TEXT)) ELSE UAP.WAGE_QUERY_TEXT END WAGE_QUERY_TEXT" +
                                  " FROM USER_ACCESS_PROFILE UAP,User_Profile UP,GROUP_User_Profile GUP,GROUP_PROFILE_MASTER GPM" +
                                  " WHERE UP.USERID=UAP.USERID AND GUP.USERID=UP.USERID" +
                                  " AND GUP.GROUP_ID=GPM.GROUP_ID " +
                                  " AND UP.USERID=@UserID AND GUP.PROFILE_ID=@Profile_ID";
            // Replaces every @ in the text, so the SQL must not hold a literal @ anywhere other
            // than a parameter marker.
            SQL = SQL.Replace("@",dbconn.ParamSyntax);
            // Keys carry the same prefix as the rewritten markers so that each dictionary entry
            // matches its marker in the SQL.
            param = new Dictionary<String, Object>();
            param.Add(dbconn.ParamSyntax + "UserID", user.UserID);
            // The profile filter comes from the user's Profile, so user.Profile must be set before
            // this call.
            param.Add(dbconn.ParamSyntax + "Profile_ID", user.Profile.Code);

            try
            {
                // FillTable reports failure through ErrMsg rather than by throwing, which is why
                // ErrMsg is checked straight after it.
                dbconn.FillTable(SQL, dbconn.dbTrans, dt, param);
                // Trim makes a whitespace-only ErrMsg count as success.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }
        public const string tablename = "USER_ACCESS_PROFILE";

        /// <summary>
        /// Saves a query built elsewhere into either the wage columns or the access columns, chosen
        /// by obj.REPORTYTPE.
        /// </summary>
        public void UpdateUserAccessProfileFromQueryExpert(ReportCodeM obj, DbConnect dbconn)
        {
            string sql = "";
            // "W" targets WAGE_QUERY_TEXT, REPORT_WAGEID and WAGE_QUERY; obj.REPORTID is stored in
            // REPORT_WAGEID here.
            if (obj.REPORTYTPE == "W")
            {
                sql = "UPDATE USER_ACCESS_PROFILE\r\n" +
                    " SET \r\n" +
                    " WAGE_QUERY_TEXT = @WAGE_QUERY_TEXT, \r\n" +
                    " REPORT_WAGEID=@REPORT_WAGEID,\r\n" +
                    " WAGE_QUERY=@WAGE_QUERY\r\n" +
                    " WHERE USERID=@USERID";
            }
            // "U" targets ACCESS_QUERY_TEXT, REPORTID and ACCESS_QUERY. Any other REPORTYTPE
            // leaves sql as an empty string.
            if (obj.REPORTYTPE == "U")
            {
                sql = "UPDATE USER_ACCESS_PROFILE\r\n" +
                   " SET \r\n" +
                   " ACCESS_QUERY_TEXT = @ACCESS_QUERY_TEXT, \r\n" +
                   " REPORTID=@REPORTID,\r\n" +
                   " ACCESS_QUERY=@ACCESS_QUERY\r\n" +
                   " WHERE USERID=@USERID";
            }
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // The parameter sets mirror the two SQL branches; obj.QUERYSTRING fills the text
            // column and obj.QUERY_TYPE fills the flag column in both.
            if (obj.REPORTYTPE == "W")
            {
                param = new Dictionary<String, Object>();
                param.Add(dbconn.ParamSyntax + "WAGE_QUERY_TEXT", obj.QUERYSTRING);
                param.Add(dbconn.ParamSyntax + "REPORT_WAGEID", obj.REPORTID);
                param.Add(dbconn.ParamSyntax + "WAGE_QUERY", obj.QUERY_TYPE);
                param.Add(dbconn.ParamSyntax + "USERID", obj.USERID);
            }
            if (obj.REPORTYTPE == "U")
            {
                param = new Dictionary<String, Object>();
                param.Add(dbconn.ParamSyntax + "ACCESS_QUERY_TEXT", obj.QUERYSTRING);
                param.Add(dbconn.ParamSyntax + "REPORTID", obj.REPORTID);
                param.Add(dbconn.ParamSyntax + "ACCESS_QUERY", obj.QUERY_TYPE);
                param.Add(dbconn.ParamSyntax + "USERID", obj.USERID);
            }
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }


        /// <summary>
        /// Returns WAGE_QUERY_TEXT and ACCESS_QUERY_TEXT as stored, leading AND included, unlike
        /// LoadbyUser, which strips it.
        /// </summary>
        public DataTable GetUserAccessQuery(ReportCodeM obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string SQL = "SELECT WAGE_QUERY_TEXT,ACCESS_QUERY_TEXT FROM USER_ACCESS_PROFILE WHERE USERID = @USERID";
            SQL = SQL.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<String, Object>();
                param.Add(dbconn.ParamSyntax + "USERID", obj.USERID);
                dbconn.FillTable(SQL, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            return dt;
        }

        /// <summary>
        /// Writes only IS_SHOW_AGAIN for the user and leaves the other columns untouched.
        /// </summary>
        public void UpdateIsShowAgainByUserID(UserSetupBO obj, DbConnect dbconn)
        {
            string sql = "UPDATE USER_ACCESS_PROFILE SET IS_SHOW_AGAIN=@IS_SHOW_AGAIN WHERE USERID=@USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>();
            param.Add(dbconn.ParamSyntax + "IS_SHOW_AGAIN", obj.IS_SHOW_AGAIN);
            param.Add(dbconn.ParamSyntax + "USERID", obj.USERID);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Removes the user's rows from USER_ACCESS_PROFILE only; rows in the user, group or
        /// session tables are not touched here.
        /// </summary>
        public void DeleteUser(String UserID, DbConnect dbconn)
        {
            string sql = "DELETE USER_ACCESS_PROFILE WHERE USERID =@USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>();
            param.Add(dbconn.ParamSyntax + "USERID", UserID);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Returns the IS_CLAIM_ADMIN column for the user; an empty table means the user has no
        /// access profile row.
        /// </summary>
        public DataTable GetEnabledAutoCreated(String UserID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT IS_CLAIM_ADMIN FROM USER_ACCESS_PROFILE WHERE USERID = @USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<String, Object>();
                param.Add(dbconn.ParamSyntax + "USERID", UserID);
                // Uses the ref overload of FillTable, as the later readers do.
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            return dt;
        }

        /// <summary>
        /// Adds one access-profile row from a UserAccessProfile. The EDIT_BLIST column is part of
        /// the insert only when CustomizeCompany matches the single customized value tested below.
        /// </summary>
        public void Insert(UserAccessProfile obj, DbConnect dbconn)
        {
            // Column list and VALUES list must stay in the same order, and the EDIT_BLIST pieces
            // are added to both from the same condition so the counts stay equal.
            String sql =
                "INSERT INTO USER_ACCESS_PROFILE\r\n" +
                " ([USERID], \r\n" +
                " [EMP_NO], \r\n" +
                " [WAGE_QUERY], \r\n" +
                " [REPORTID], \r\n" +
                " [REPORT_WAGEID], \r\n" +
                " [PROFILE_ID], \r\n" +
                " [ACCESS_QUERY], \r\n" +
                " [IS_RESTRICT_USRE], \r\n" +
                " [LOCK_BASIC], \r\n" +
                " [IS_AUTOPROMT_RPT], \r\n" +
                " [DISABLE_UPDATE_SALARY], \r\n" +
                " [SHOW_AUTOPROMT_BY], \r\n" +
                " [IS_SHOW_AGAIN], \r\n" +
                " [MODULE_ADMIN], \r\n" +
                " [IS_HIDE_WAGE_ENTRY], \r\n" +
                " [IS_ALLOW_API], " + ((obj.CustomizeCompany == "LORREVEX")?"[EDIT_BLIST],":"") + "\r\n" +
                " [IS_CLAIM_ADMIN])  \r\n" +
                " VALUES (@USERID, \r\n" +
                " @EMP_NO, \r\n" +
                " @WAGE_QUERY, \r\n" +
                " @REPORTID, \r\n" +
                " @REPORT_WAGEID, \r\n" +
                " @PROFILE_ID, \r\n" +
                " @ACCESS_QUERY, \r\n" +
                " @IS_RESTRICT_USRE, \r\n" +
                " @LOCK_BASIC, \r\n" +
                " @IS_AUTOPROMT_RPT, \r\n" +
                " @DISABLE_UPDATE_SALARY, \r\n" +
                " @SHOW_AUTOPROMT_BY, \r\n" +
                " @IS_SHOW_AGAIN, \r\n" +
                " @MODULE_ADMIN, \r\n" +
                " @IS_HIDE_WAGE_ENTRY,\r\n" +
                " @IS_ALLOW_API," + ((obj.CustomizeCompany == "LORREVEX") ? "@EDIT_BLIST," : "") + "\r\n" +
                " @IS_CLAIM_ADMIN) ";

            // Markers become provider-specific only after the whole text, including the optional
            // EDIT_BLIST piece, has been assembled.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>();
            param.Add(dbconn.ParamSyntax + "USERID", obj.USERID);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO);
            param.Add(dbconn.ParamSyntax + "WAGE_QUERY", obj.WAGE_QUERY);
            param.Add(dbconn.ParamSyntax + "REPORTID", obj.REPORTID);
            param.Add(dbconn.ParamSyntax + "REPORT_WAGEID", obj.REPORT_WAGEID);
            param.Add(dbconn.ParamSyntax + "PROFILE_ID", obj.PROFILE_ID);
            param.Add(dbconn.ParamSyntax + "ACCESS_QUERY", obj.ACCESS_QUERY);
            param.Add(dbconn.ParamSyntax + "IS_RESTRICT_USRE", obj.IS_RESTRICT_USRE);
            param.Add(dbconn.ParamSyntax + "LOCK_BASIC", obj.LOCK_BASIC);
            param.Add(dbconn.ParamSyntax + "IS_AUTOPROMT_RPT", obj.IS_AUTOPROMT_RPT);
            param.Add(dbconn.ParamSyntax + "DISABLE_UPDATE_SALARY", obj.DISABLE_UPDATE_SALARY);
            param.Add(dbconn.ParamSyntax + "SHOW_AUTOPROMT_BY", obj.SHOW_AUTOPROMT_BY);
            param.Add(dbconn.ParamSyntax + "MODULE_ADMIN", obj.MODULE_ADMIN);
            param.Add(dbconn.ParamSyntax + "IS_CLAIM_ADMIN", obj.IS_CLAIM_ADMIN);
            // The EDIT_BLIST entry is added whatever CustomizeCompany holds; only the SQL text
            // changes with the customization.
            param.Add(dbconn.ParamSyntax + "EDIT_BLIST", obj.EditBlackList);
            param.Add(dbconn.ParamSyntax + "IS_HIDE_WAGE_ENTRY", obj.IsEnabledDataEntryInModifyWithHideWage);
            param.Add(dbconn.ParamSyntax + "IS_ALLOW_API", obj.IsAllowApiSubmission);


            
            try
            {
                // An unset DateTime equals DateTime.MinValue, which lies below the SQL Server
                // datetime range, so it is stored as NULL instead.
                if (obj.IS_SHOW_AGAIN == default(DateTime))
                    param.Add(dbconn.ParamSyntax + "IS_SHOW_AGAIN", DBNull.Value);
                else
                    param.Add(dbconn.ParamSyntax + "IS_SHOW_AGAIN", obj.IS_SHOW_AGAIN);

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Overwrites the editable access settings of an existing row keyed by USERID. REPORTID,
        /// REPORT_WAGEID and both query texts are left as they are; those go through
        /// UpdateQueryAccessIDAndWageAccessID and UpdateUserAccessProfileFromQueryExpert.
        /// </summary>
        public void Update(UserAccessProfile obj, DbConnect dbconn)
        {
            // EDIT_BLIST is in the SET list only for the customized company, the same condition
            // Insert uses.
            String sql =
                "UPDATE USER_ACCESS_PROFILE SET EMP_NO=@EMP_NO, \r\n" +
                " WAGE_QUERY=@WAGE_QUERY, \r\n" +
                " ACCESS_QUERY=@ACCESS_QUERY, \r\n" +
                " PROFILE_ID=@PROFILE_ID, \r\n" +
                " IS_RESTRICT_USRE=@IS_RESTRICT_USRE, \r\n" +
                " LOCK_BASIC=@LOCK_BASIC, \r\n" +
                " IS_AUTOPROMT_RPT=@IS_AUTOPROMT_RPT, \r\n" +
                " DISABLE_UPDATE_SALARY=@DISABLE_UPDATE_SALARY, \r\n" +
                " SHOW_AUTOPROMT_BY=@SHOW_AUTOPROMT_BY, \r\n" +
                " IS_HIDE_WAGE_ENTRY=@IS_HIDE_WAGE_ENTRY,\r\n" +
                " IS_ALLOW_API=@IS_ALLOW_API,\r\n" +
                " IS_SHOW_AGAIN=@IS_SHOW_AGAIN, " + ((obj.CustomizeCompany == "LORREVEX") ? "EDIT_BLIST=@EDIT_BLIST," : "") + "\r\n" +
                " IS_CLAIM_ADMIN = @IS_CLAIM_ADMIN,\r\n" +
                " MODULE_ADMIN =@MODULE_ADMIN \r\n" +
                " WHERE USERID=@USERID";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>();
            param.Add(dbconn.ParamSyntax + "USERID", obj.USERID);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO);
            param.Add(dbconn.ParamSyntax + "WAGE_QUERY", obj.WAGE_QUERY);
            param.Add(dbconn.ParamSyntax + "MODULE_ADMIN", obj.MODULE_ADMIN);
            param.Add(dbconn.ParamSyntax + "IS_CLAIM_ADMIN", obj.IS_CLAIM_ADMIN);
            param.Add(dbconn.ParamSyntax + "PROFILE_ID", obj.PROFILE_ID);
            param.Add(dbconn.ParamSyntax + "ACCESS_QUERY", obj.ACCESS_QUERY);
            param.Add(dbconn.ParamSyntax + "IS_RESTRICT_USRE", obj.IS_RESTRICT_USRE);
            param.Add(dbconn.ParamSyntax + "LOCK_BASIC", obj.LOCK_BASIC);
            param.Add(dbconn.ParamSyntax + "IS_AUTOPROMT_RPT", obj.IS_AUTOPROMT_RPT);
            param.Add(dbconn.ParamSyntax + "DISABLE_UPDATE_SALARY", obj.DISABLE_UPDATE_SALARY);
            param.Add(dbconn.ParamSyntax + "SHOW_AUTOPROMT_BY", obj.SHOW_AUTOPROMT_BY);
            param.Add(dbconn.ParamSyntax + "EDIT_BLIST", obj.EditBlackList);
            param.Add(dbconn.ParamSyntax + "IS_HIDE_WAGE_ENTRY", obj.IsEnabledDataEntryInModifyWithHideWage);
            param.Add(dbconn.ParamSyntax + "IS_ALLOW_API", obj.IsAllowApiSubmission);
            try
            {
                // IS_SHOW_AGAIN is always written as NULL here; obj.IS_SHOW_AGAIN is not read, so
                // every full update clears that column.
                param.Add(dbconn.ParamSyntax + "IS_SHOW_AGAIN", DBNull.Value);
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
        /// <summary>
        /// Lists other users already linked to EmpNo, leaving out UserID itself. For example, if
        /// user A holds employee E1, asking for E1 with user B returns A, while asking for E1 with
        /// A returns an empty table.
        /// </summary>
        public DataTable LoadDataByEmpNo(String EmpNo, string UserID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT USERID FROM USER_ACCESS_PROFILE WHERE EMP_NO = @EMP_NO  AND USERID <>@USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<String, Object>();
                param.Add(dbconn.ParamSyntax + "EMP_NO", EmpNo);
                param.Add(dbconn.ParamSyntax + "USERID", UserID);
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            return dt;
        }
        /// <summary>
        /// Stamps the user's active sessions for one database with the current time, then returns
        /// those session rows. The caller's dictionary supplies the keys used here, so it must
        /// carry DefaultCompany besides the USERID and Company values.
        /// </summary>
        public DataTable GetSessionIDByUserID(DbConnect dbconn, Dictionary<string, Object> param)
        {
            // The database name goes into a bracketed identifier, so each ] is doubled; for
            // example a]b becomes [a]]b].
            string defaultCompany = Convert.ToString(param["DefaultCompany"]).Replace("]", "]]");
            // SET NOCOUNT ON stops the UPDATE from sending a row-count message, leaving the SELECT
            // as the result the fill reads. The markers are not rewritten with ParamSyntax, so
            // they stay as @USERID and @Company.
            string sql = "SET NOCOUNT ON;\n\n" +
                         "UPDATE [" + defaultCompany + "].[dbo].[USER_SESSION] SET LASTACTIVEDATETIME = GETDATE() WHERE USERID =  @USERID  AND ISACTIVE = 'Y' AND [DATABASE] = @Company;\n" +
                         "SELECT * FROM [" + defaultCompany + "].[dbo].[USER_SESSION] WHERE USERID = @USERID AND ISACTIVE = 'Y' AND [DATABASE] = @Company\n\n" +
                         "SET NOCOUNT OFF;";
            DataTable dt = new DataTable();
            // Passes false where the other methods pass dbconn.dbTrans. The method parameter named
            // param hides the field, so the field is left untouched and nothing is reset
            // afterwards.
            dbconn.FillTable(sql, false, ref dt, param);

            if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            return dt;
        }

        /// <summary>
        /// Stores both linked report IDs and both query texts for the user in one statement.
        /// </summary>
        public void UpdateQueryAccessIDAndWageAccessID(UserAccessProfile obj, DbConnect dbconn)
        {
            // The marker names AssessQueryID and WageQueryId differ from their columns; the
            // dictionary keys below must match these markers, not the column names.
            String sql =
                "UPDATE USER_ACCESS_PROFILE SET REPORTID =@AssessQueryID, \r\n" +
                " REPORT_WAGEID=@WageQueryId, \r\n" +
                " ACCESS_QUERY_TEXT = @ACCESS_QUERY_TEXT, \r\n" +
                " WAGE_QUERY_TEXT = @WAGE_QUERY_TEXT WHERE USERID=@USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>();
            param.Add(dbconn.ParamSyntax + "AssessQueryID", obj.REPORTID);
            param.Add(dbconn.ParamSyntax + "WageQueryId", obj.REPORT_WAGEID);
            param.Add(dbconn.ParamSyntax + "ACCESS_QUERY_TEXT", obj.ACCESS_QUERY_TEXT);
            param.Add(dbconn.ParamSyntax + "WAGE_QUERY_TEXT", obj.WAGE_QUERY_TEXT);
            param.Add(dbconn.ParamSyntax + "USERID", obj.USERID);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Returns the user ID, REPORTID and ACCESS_QUERY of every user whose
        /// USER_PROFILE.SUPERVISOR equals the given ID. Users without an access profile row drop
        /// out of the join.
        /// </summary>
        public DataTable LoadDataBySupervisour(String SuperVisour, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // REPORTID is not qualified by a table alias, so it resolves only while exactly one of
            // the joined tables has that column.
            string sql = "SELECT UP.USERID,REPORTID,UAP.ACCESS_QUERY FROM USER_PROFILE UP,USER_ACCESS_PROFILE UAP WHERE SUPERVISOR = @USERID \r\n" +
                " AND UP.USERID = UAP.USERID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<String, Object>();
                param.Add(dbconn.ParamSyntax + "USERID", SuperVisour);
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            return dt;
        }
        /// <summary>
        /// Same columns as LoadDataBySupervisour, but for one user chosen by ID.
        /// </summary>
        public DataTable LoadDataByUser(string UserID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT UP.USERID,REPORTID,UAP.ACCESS_QUERY FROM USER_PROFILE UP,USER_ACCESS_PROFILE UAP WHERE UP.USERID = @USERID \r\n" +
                " AND UP.USERID = UAP.USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<String, Object>();
                param.Add(dbconn.ParamSyntax + "USERID", UserID);
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            return dt;
        }

        /// <summary>
        /// Returns the EDIT_BLIST column for the user, the column that Insert and Update fill only
        /// for the customized company.
        /// </summary>
        public DataTable LoadIsBlackList(string UserID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT EDIT_BLIST FROM USER_ACCESS_PROFILE WHERE USERID = @USERID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<String, Object>();
                param.Add(dbconn.ParamSyntax + "USERID", UserID);
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            return dt;
        }

        /// <summary>
        /// Changes only the PROFILE_ID of the user's access row.
        /// </summary>
        public void UpdateProfileID(string ProfileId, String UserID, DbConnect dbconn)
        {
            String sql = "UPDATE USER_ACCESS_PROFILE SET PROFILE_ID=@PROFILE_ID WHERE USERID=@USERID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>();
            param.Add(dbconn.ParamSyntax + "PROFILE_ID", ProfileId);
            param.Add(dbconn.ParamSyntax + "USERID", UserID);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Finds the access-report detail rows that restrict EMPLOYEE.DEPARTMENT_CODE to
        /// OldDepartment. It searches the type 'U' reports owned by the user whose access profile
        /// holds EmpNo. The rows returned carry the detail ID, its REPORTID, the department value
        /// and the owner's ACCESS_QUERY flag.
        /// </summary>
        public DataTable GetUserAccess(String UserID, string EmpNo, string OldDepartment, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The report is tied to the profile through RM.USERID, not through UAP.REPORTID, so
            // every type 'U' report that user owns is searched.
            string sql = "SELECT RD.ID,RD.REPORTID,FIELDVALUE,ACCESS_QUERY FROM REPORTDETAIL RD,REPORTMAIN RM,USER_ACCESS_PROFILE UAP \r\n" +
              " WHERE UAP.USERID = RM.USERID \r\n" +
              " AND RD.REPORTID = RM.REPORTID  \r\n" +
              " AND RM.REPORTTYPE = 'U' \r\n" +
              " AND TABLENAME = 'EMPLOYEE' \r\n" +
              " AND COLUMNNAME ='DEPARTMENT_CODE' \r\n" +
              " AND UAP.EMP_NO =@EMP_NO \r\n" +
              " AND RD.FIELDVALUE = @FIELDVALUE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                param = new Dictionary<String, Object>();
                param.Add(dbconn.ParamSyntax + "EMP_NO", EmpNo);
                param.Add(dbconn.ParamSyntax + "FIELDVALUE", OldDepartment);
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            return dt;
        }

        /// <summary>
        /// Replaces ACCESS_QUERY_TEXT on every profile row whose REPORTID equals ReportID, so all
        /// users linked to that report get the same text.
        /// </summary>
        public void UpdateAccessQueryByReportID(string QueryString, int ReportID, DbConnect dbconn)
        {
            string sql = "";
            sql = "UPDATE USER_ACCESS_PROFILE\r\n" +
                " SET \r\n" +
                " ACCESS_QUERY_TEXT = @ACCESS_QUERY_TEXT WHERE \r\n" +
                " REPORTID=@REPORTID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<String, Object>();
            param.Add(dbconn.ParamSyntax + "ACCESS_QUERY_TEXT", QueryString);
            param.Add(dbconn.ParamSyntax + "REPORTID", ReportID);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
    }
}
