/*
 * Reads and writes rows of the GLCODE table through the DbConnect passed into every call. It also
 * checks whether a code already exists, or is used as a debit or credit account in GLHEADER_NEW.
 * Each method writes SQL with '@' placeholders and swaps '@' for the connection's ParamSyntax. It
 * then fills the shared param dictionary with keys built from the same ParamSyntax, so placeholder
 * and key names match. When the report's GLID or the GL object's CODE is "BS", the list, save and
 * update also carry TAX_CODE and POSTING_KEY. List filters arrive as raw SQL text in
 * ReportUtility.SearchBy and OrderBy, while lookups by code, updates and deletes take the code
 * from ReportUtility.Condition or, in one overload, from the GL object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class GLCodeDAL
    {
        #region table name
        public const string tablename = "GLCODE"; 
        #endregion

        /// <summary>
        /// Each method assigns a new dictionary before use, so an instance only holds the
        /// parameters of its most recent call.
        /// </summary>
        Dictionary<string, object> param;

        public GLCodeDAL()
        {
        }

        /// <summary>
        /// Lists GL codes with a SEQ of 0 shown as NULL and the created and changed dates turned
        /// into text with SQL Server style 103 (dd/mm/yyyy). When GLID is "BS", the TAX_CODE and
        /// POSTING_KEY columns are added. SearchBy is appended straight after the table name with
        /// nothing between, so it has to start with a space: " WHERE GLTYPE = 'X'" gives "FROM
        /// GLCODE WHERE GLTYPE = 'X'".
        /// </summary>
        public DataTable Load_GL_CODE(ReportUtility reportUtil, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string query = "";

            if (reportUtil != null && reportUtil.GLID != string.Empty && reportUtil.GLID == "BS")
            {
                query = @"SELECT GLCODE, [DESC], GLTYPE, 
'SEQ' = CASE 
WHEN SEQ = 0 THEN NULL ELSE SEQ 
END, 
[CONTROL], CREATEDUSERID, CONVERT(VARCHAR(30),CREATEDDATE,103) CREATEDDATE, CHANGESUSERID, CONVERT(VARCHAR(30),CHANGESDATE,103) CHANGESDATE, TAX_CODE, POSTING_KEY FROM " + tablename + "" + reportUtil.SearchBy + reportUtil.OrderBy;
            }
            else
            {

            query = @"SELECT GLCODE, [DESC], GLTYPE, 
'SEQ' = CASE 
WHEN SEQ = 0 THEN NULL ELSE SEQ 
END, 
[CONTROL], CREATEDUSERID, CONVERT(VARCHAR(30),CREATEDDATE,103) CREATEDDATE, CHANGESUSERID, CONVERT(VARCHAR(30),CHANGESDATE,103) CHANGESDATE FROM " + tablename + "" + reportUtil.SearchBy + reportUtil.OrderBy;
            }

            #region execute
            try
            {
                dbconn.FillTable(query, false, ref dt);
            }
            catch (Exception ex)
            {
                throw ex;
            } 
            #endregion

            return dt;
        }

        /// <summary>
        /// Fetches every column of the row whose GLCODE equals reportUtil.Condition. After the
        /// Replace, the placeholder and the key ParamSyntax+"GLCODE" read the same; with
        /// ParamSyntax ":" both become ":GLCODE".
        /// </summary>
        public DataTable Load_GL_CODE_ByID(ReportUtility reportUtil, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string query = "SELECT * FROM " + tablename + " WHERE GLCODE = @" + tablename + " ORDER BY GLCODE";
            query = query.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + tablename, reportUtil.Condition}
            };
            #region execute
            try
            {
                bool status = dbconn.FillTable(query, false, ref dt, param);
            }
            catch (Exception ex)
            {
                throw ex;
            } 
            #endregion

            return dt;
        }

        /// <summary>
        /// Runs a batch that raises a severity-16 error, 'Duplicate.  Check it again.', when a row
        /// with GLObj.GLCODE already exists. Both branches return dbconn.ErrMsg, so callers tell a
        /// duplicate from a free code by the message text, not by a flag.
        /// </summary>
        public string Check_GL_CODE(GL GLObj, DbConnect dbconn)
        {
            string query = @"IF EXISTS (SELECT NULL FROM " + tablename + " WHERE " + tablename + " = @" + tablename + ") BEGIN " +
                  "RAISERROR ('Duplicate.  Check it again.',16,1,100) END";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + tablename, GLObj.GLCODE}
            };
            if (!dbconn.ExecuteNonQuery(query, true, param))
                return dbconn.ErrMsg.ToString();

            return dbconn.ErrMsg.ToString();
        }

        /// <summary>
        /// Looks for GLHEADER_NEW rows that use the code in reportUtil.Condition as DR_ACCOUNT or
        /// CR_ACCOUNT. If one exists, RAISERROR puts the code into '%s', so code 1001 gives 'GLCODE
        /// = 1001 is already used.'. The method returns dbconn.ErrMsg as text, in the same way as
        /// Check_GL_CODE.
        /// </summary>
        public string Check_GL_CODE_Relation(ReportUtility reportUtil, DbConnect dbconn)
        {
            string query = @"IF EXISTS(SELECT NULL FROM GLHEADER_NEW WHERE @Condition IN (DR_ACCOUNT, CR_ACCOUNT)) BEGIN " +
                           "RAISERROR('GLCODE = %s is already used.',16,1,@Condition) RETURN END";

            // Both occurrences of @Condition are swapped here, and both bind to the single
            // Condition entry below.
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "Condition", reportUtil.Condition}
            };
            if (!dbconn.ExecuteNonQuery(query, true, param))
                return dbconn.ErrMsg.ToString();

            return dbconn.ErrMsg.ToString();
        }

        public bool Save_GL_CODE(User userObj, GL GLObj, DbConnect dbconn)
        {
            string query = "INSERT INTO " + tablename + " (GLCODE, [DESC], GLTYPE, SEQ, [CONTROL], CREATEDUSERID, CREATEDDATE) VALUES " +
                    "(@" + tablename + ", @DESC, @GLTYPE, @SEQ, @CONTROL, @CREATEDUSERID, @CHANGEDATE)";

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + tablename, GLObj.GLCODE},
                {dbconn.ParamSyntax + "DESC", GLObj.GLDESC},
                {dbconn.ParamSyntax + "GLTYPE", GLObj.GLTYPE},
                {dbconn.ParamSyntax + "SEQ", GLObj.SEQ},
                {dbconn.ParamSyntax + "CONTROL", GLObj.CONTROL},
                {dbconn.ParamSyntax + "CREATEDUSERID", userObj.UserID},
                {dbconn.ParamSyntax + "CHANGEDATE", GLObj.CHANGEDATE}
            };

            if (GLObj != null && GLObj.CODE == "BS")
            {
                query = @"INSERT INTO "+ tablename + @" (GLCODE, [DESC], GLTYPE, SEQ, [CONTROL], CREATEDUSERID, CREATEDDATE, TAX_CODE, POSTING_KEY) VALUES (@GLCODE, @DESC, @GLTYPE, @SEQ, @CONTROL, @CREATEDUSERID, @CHANGEDATE, @TAXCODE, @POSTINGKEY)";

                query = query.Replace("@", dbconn.ParamSyntax);

                param.Add(dbconn.ParamSyntax + "TAXCODE", GLObj.TAXCODE);
                param.Add(dbconn.ParamSyntax + "POSTINGKEY", GLObj.POSTINGKEY);
            }

            query = query.Replace("@", dbconn.ParamSyntax);

            #region exec
            try
            {
                return dbconn.ExecuteNonQuery(query, true, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            #endregion
        }

        /// <summary>
        /// Updates the row found by reportUtil.Condition and also sets GLCODE itself to
        /// GLObj.GLCODE. Passing the old code as Condition and a new one in GLObj therefore renames
        /// the code. Only the CHANGES columns record the user and date; the CREATED columns keep
        /// their values.
        /// </summary>
        public bool UPDATE_GL_CODE(User userObj, GL GLObj, ReportUtility reportUtil, DbConnect dbconn)
        {
            string query = @"UPDATE " + tablename + @" SET " + tablename + @" = @" + tablename + @", [DESC] = @DESC, GLTYPE = @GLTYPE, SEQ = @SEQ, [CONTROL] = @CONTROL, 
CHANGESUSERID = @CHANGESUSERID, CHANGESDATE = @CHANGEDATE 
WHERE " + tablename + " = @condition";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + tablename, GLObj.GLCODE},
                {dbconn.ParamSyntax + "DESC", GLObj.GLDESC},
                {dbconn.ParamSyntax + "GLTYPE", GLObj.GLTYPE},
                {dbconn.ParamSyntax + "SEQ", GLObj.SEQ},
                {dbconn.ParamSyntax + "CONTROL", GLObj.CONTROL},
                {dbconn.ParamSyntax + "CHANGESUSERID", userObj.UserID},
                {dbconn.ParamSyntax + "CHANGEDATE", GLObj.CHANGEDATE},
                {dbconn.ParamSyntax + "condition", reportUtil.Condition}
            };

            // For CODE "BS" the query is swapped for one that also sets TAX_CODE and POSTING_KEY,
            // and the two matching values join the dictionary built above.
            if (GLObj.CODE == "BS")
            {
                query = @"UPDATE " + tablename + @" SET " + tablename + @" = @" + tablename + @", [DESC] = @DESC, GLTYPE = @GLTYPE, SEQ = @SEQ, [CONTROL] = @CONTROL, 
CHANGESUSERID = @CHANGESUSERID, CHANGESDATE = @CHANGEDATE, TAX_CODE = @TAXCODE, POSTING_KEY = @POSTINGKEY  
WHERE " + tablename + " = @condition";

                param.Add(dbconn.ParamSyntax + "TAXCODE", GLObj.TAXCODE);
                param.Add(dbconn.ParamSyntax + "POSTINGKEY", GLObj.POSTINGKEY);
            }

            #region exec
            try
            {
                return dbconn.ExecuteNonQuery(query, true, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            #endregion
        }

        /// <summary>
        /// Removes the row whose GLCODE equals reportUtil.Condition and returns the ExecuteNonQuery
        /// result.
        /// </summary>
        public bool DELETE_GL_CODE(ReportUtility reportUtil, DbConnect dbconn)
        {
            string query = @"DELETE FROM " + tablename + @" 
WHERE " + tablename + " = @condition";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "condition", reportUtil.Condition}
            };

            #region exec
            try
            {
                return dbconn.ExecuteNonQuery(query, true, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            #endregion
        }

        /// <summary>
        /// Uses the same columns as the non-"BS" list in Load_GL_CODE, but inserts a space before
        /// SearchBy and passes true rather than false as FillTable's second argument.
        /// </summary>
        public DataTable Load_GL_CODE_Report(ReportUtility reportUtil, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string query = @"SELECT GLCODE, [DESC], GLTYPE, 
'SEQ' = CASE 
WHEN SEQ = 0 THEN NULL ELSE SEQ 
END, 
[CONTROL], CREATEDUSERID, CONVERT(VARCHAR(30),CREATEDDATE,103) CREATEDDATE, CHANGESUSERID, CONVERT(VARCHAR(30),CHANGESDATE,103) CHANGESDATE FROM " + tablename + " " + reportUtil.SearchBy + reportUtil.OrderBy;

            #region execute
            try
            {
                dbconn.FillTable(query, true, ref dt);
            }
            catch (Exception ex)
            {
                throw ex;
            } 
            #endregion

            return dt;
        }
        
        /// <summary>
        /// Returns each GLCODE once, renamed ACC_CODE. The table name is written into the text
        /// rather than taken from tablename.
        /// </summary>
        public DataTable GetAllCode(DbConnect DbConn)
        {
            DataTable dt = new DataTable();
            string query = "SELECT Distinct GLCODE AS ACC_CODE FROM GLCODE";
            
            #region execute
            try
            {
                DbConn.FillTable(query, true, ref dt);
            }
            catch (Exception ex)
            {
                throw (ex);
            } 
            #endregion
            return dt;
        }

        /// <summary>
        /// Same lookup as the ReportUtility overload, except that the code comes from glObj.GLCODE.
        /// </summary>
        public DataTable Load_GL_CODE_ByID(GL glObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string query = "SELECT * FROM " + tablename + " WHERE GLCODE = @" + tablename + " ORDER BY GLCODE";
            query = query.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + tablename, glObj.GLCODE}
            };
            #region execute
            try
            {
                bool status = dbconn.FillTable(query, false, ref dt, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            #endregion

            return dt;
        }

    }
}
