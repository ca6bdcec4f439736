/*
 * Reads and writes rows of the ReportMain table, which holds saved report definitions keyed by
 * REPORTID, plus one header update in REPORTDETAIL and one period lookup in PGRP_TRX. Nearly every
 * method writes SQL with '@' placeholders and replaces each '@' with the connection's parameter
 * prefix. It then fills the shared param dictionary with prefixed names and passes both to a
 * DbConnect call, usually with dbTrans so the statement joins the caller's transaction. Most
 * methods detect failure by reading DbConnect.ErrMsg afterwards and throw it as an exception;
 * GetReportMain, GetReportMainByReportID and CheckReportMainTable report failure through their
 * return value instead. New IDs come either from the database inside the INSERT (MAX(REPORTID)+1)
 * or from the caller, for whom GetNewReportID offers a next value.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;

using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class ReportMainDAL
    {
        /// <summary>
        /// Name of the table these statements work on; the SQL texts below spell the name out
        /// directly rather than reading this constant.
        /// </summary>
        public const string tablename = "ReportMain";
        /// <summary>
        /// Holds the parameters of the statement in progress. Methods assign a fresh dictionary
        /// here before each call, and most set it back to null in finally. Because the field is
        /// shared by all calls on one instance, two calls running at the same time on different
        /// threads would overwrite each other's parameters.
        /// </summary>
        private Dictionary<string, object> param;

        public ReportMainDAL()
        {
        }

        /// <summary>
        /// Inserts one row using the REPORTID the caller put in ReportObj.ID; no ID is generated
        /// here. Whether a duplicate ID is rejected depends on the table's keys. The row has no
        /// QUERYSTRING, SEQUENCE or period columns, so those take whatever the table supplies for
        /// omitted columns.
        /// </summary>
        public void Insert(ReportMain ReportObj, DbConnect dbconn)
        {
            string query = "INSERT INTO ReportMain ([REPORTID], [REPORTNAME], [REPORTDESCR], [REPORTTYPE], [SELECTION], [USERID], [ISSHARED]) VALUES (@REPORTID, @REPORTNAME, @REPORTDESCR, @REPORTTYPE, @SELECTION, @USERID, @ISSHARED); ";
            // Each '@' becomes dbconn.ParamSyntax, so the placeholders carry the same prefix that
            // GetParamSyntax() puts on the dictionary keys below.
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.GetParamSyntax() + "REPORTID", ReportObj.ID);
            param.Add(dbconn.GetParamSyntax() + "REPORTNAME", ReportObj.Name);
            param.Add(dbconn.GetParamSyntax() + "REPORTDESCR", ReportObj.Description);
            param.Add(dbconn.GetParamSyntax() + "REPORTTYPE", ReportObj.Type);
            param.Add(dbconn.GetParamSyntax() + "SELECTION", ReportObj.Selection);
            // ReportObj.User must be set; a null User throws here, before any SQL runs.
            param.Add(dbconn.GetParamSyntax() + "USERID", ReportObj.User.UserID);
            // The shared flag is stored as an integer. The read queries compare ISSHARED with '1'
            // for shared and 0 for private.
            param.Add(dbconn.GetParamSyntax() + "ISSHARED", Convert.ToInt32(ReportObj.IsShared));
            try
            {
                // The wrapper signals failure through ErrMsg rather than by throwing, so the check
                // after the call is what turns a failed insert into an exception. ErrMsg must not
                // be null for Trim to work.
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on both the success and the failure path, so no parameters from this call
                // remain in the field.
                param = null;
            }
        }

        /// <summary>
        /// Finds the type 'B' row whose USERID equals sBatchID and copies its ID, name and
        /// description into a new ReportMain with Selection "QUERY". It then asks
        /// ReportDetailDAL.GetQueryCondition for the condition text for that report and PeriodObj.
        /// If no row matches, objRep keeps the values of a freshly constructed ReportMain and is
        /// still passed on whenever iReportID leads to the lookup.
        /// </summary>
        public string GetBQueryString(string sBatchID, int iReportID,Period PeriodObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sQuery = string.Empty;
            ReportMain objRep = new ReportMain();
            ReportDetailDAL objRepDet = new ReportDetailDAL();

            param = new Dictionary<string, object>();
            // The batch ID is bound under the USERID name because type 'B' rows are matched on
            // their USERID column.
            param.Add(dbconn.GetParamSyntax() + "USERID", sBatchID);
            try
            {
                // The placeholder is built with GetParamSyntax() directly, so this text needs no
                // '@' replacement.
                String strCmd = "SELECT * FROM REPORTMAIN WHERE REPORTTYPE='B' AND USERID = " + dbconn.GetParamSyntax() + "USERID ";
                DataTable dtReportMain = new DataTable();
                dbconn.FillTable(strCmd, dbconn.dbTrans, dtReportMain, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());

                DataTable dt3 = dtReportMain;

                // Only the first returned row is used; any further 'B' rows for the same batch are
                // ignored.
                if (dt3.Rows.Count > 0)
                {
                    objRep.Selection = "QUERY";
                    objRep.ID = Convert.ToInt32(dt3.Rows[0]["REPORTID"]);
                    objRep.Name = dt3.Rows[0]["REPORTNAME"].ToString();
                    objRep.Description = dt3.Rows[0]["REPORTDESCR"].ToString();
                    objRep.Type = "B";
                }

                // The test is true for every value except -1. For example, -5, 0 and 7 all build a
                // condition through GetQueryCondition, while -1 returns a single space.
                if (iReportID < -1 || iReportID >= 0)
                {
                    sQuery = objRepDet.GetQueryCondition(objRep,PeriodObj, dbconn);
                }
                else
                {
                    // A single space is returned rather than an empty string, so the caller always
                    // gets a non-empty string.
                    sQuery = " ";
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
            return sQuery;
        }
        /// <summary>
        /// Removes the row whose REPORTID equals ReportObj.ID. If no row matches, the DELETE
        /// affects nothing and no error is raised.
        /// </summary>
        public void Delete(ReportMain ReportObj, DbConnect dbconn)
        {
            string strScript = "DELETE FROM ReportMain WHERE REPORTID = @REPORTID";
            strScript = strScript.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "REPORTID", ReportObj.ID);
            try
            {
                dbconn.ExecuteNonQuery(strScript, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Lists the XQUERY entries a user may see: every shared one (IsShared '1') plus the user's
        /// own private ones (IsShared 0 with a matching USERID). Rows with an empty name or with ID
        /// 0 are always excluded.
        /// </summary>
        public DataTable LoadIDandNameandDescriptionByUserID(User user, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "UserID", user.UserID);
            String strCmd = "SELECT REPORTID,REPORTNAME,REPORTDESCR,USERID FROM ReportMain WHERE Selection='XQUERY' AND (IsShared='1' OR (IsShared=0 AND USERID=@UserID)) AND ReportName <> '' AND ReportId <> 0";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Uses the same visibility filter as the method above, narrowed by REPORTNAME LIKE the
        /// given name. The name is passed unchanged, so the caller must add wildcards such as '%'
        /// to get partial matches. Without them the test behaves like equality, except that '_' and
        /// other pattern characters still act as patterns.
        /// </summary>
        public DataTable LoadByNameandUserID(ReportMain reportmain, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "UserID", reportmain.User.UserID);
            param.Add(dbconn.ParamSyntax + "ReportName", reportmain.Name);

            String strCmd = " SELECT * FROM ReportMain WHERE Selection='XQUERY' AND (IsShared='1' OR (IsShared=0 AND USERID=@USERID)) AND ReportName <> '' AND ReportId <> 0  AND REPORTNAME LIKE @ReportName";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Same visibility filter and LIKE behaviour as LoadByNameandUserID, but matched against
        /// ReportDescr using reportmain.Description.
        /// </summary>
        public DataTable LoadByDescriptionandUserID(ReportMain reportmain, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "UserID", reportmain.User.UserID);
            param.Add(dbconn.ParamSyntax + "ReportDescr", reportmain.Description);

            String strCmd = " SELECT * FROM ReportMain WHERE Selection='XQUERY' AND (IsShared='1' OR (IsShared=0 AND USERID=@USERID)) AND ReportName <> '' AND ReportId <> 0  AND ReportDescr LIKE @ReportDescr";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns ID and name for rows with the given type and selection. REPORTID &gt;= 0 keeps
        /// ID 0 and drops only negative IDs.
        /// </summary>
        public DataTable LoadIDandNamebySelectionandTypeandIDmorethan0(ReportMain reportmain, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Type", reportmain.Type);
            param.Add(dbconn.ParamSyntax + "Selection", reportmain.Selection);
            String strCmd = " SELECT REPORTID,REPORTNAME FROM ReportMain WHERE REPORTTYPE=@Type AND SELECTION=@Selection AND REPORTID >= 0 ";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns ID and name of non-XQUERY rows of the given type that either belong to the user
        /// or have an ISSHARED value equal to reportmain.IsShared. For example, passing a shared
        /// flag of 1 yields the user's own rows plus every shared row of that type.
        /// </summary>
        public DataTable LoadIDandNamebyTypeandUserIDandIsSharedandSelectionNotEqualXquery(ReportMain reportmain, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Type", reportmain.Type);
            param.Add(dbconn.ParamSyntax + "UserID", reportmain.User.UserID);
            param.Add(dbconn.ParamSyntax + "IsShared", reportmain.IsShared);
            String strCmd = " SELECT REPORTID,REPORTNAME FROM ReportMain WHERE REPORTTYPE=@Type AND (USERID=@UserID OR ISSHARED=@IsShared) AND SELECTION<>'XQUERY' ";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns true only when the lookup succeeds and finds no row with the same name, type and
        /// user, so true means this user may still use that name for that type. It returns false
        /// both when such a row exists and when FillTable fails, so false alone does not tell the
        /// two apart. Unlike most methods, ErrMsg is not read here.
        /// </summary>
        public bool CheckReportMainTable(ReportMain ReportObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // IN (@ReportType) holds one parameter, so it matches exactly one type value; a
            // comma-separated string would be compared as a single literal, not as a list.
            String strCmd = "select * from ReportMain where ReportName=@ReportName and ReportType in (@ReportType) and UserId=@UserID";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "ReportName", ReportObj.Name);
            param.Add(dbconn.ParamSyntax + "ReportType", ReportObj.Type);
            param.Add(dbconn.ParamSyntax + "UserId", ReportObj.User.UserID);
            try
            {
                if (!dbconn.FillTable(strCmd, dbconn.dbTrans, ref dt, param))
                    return false;
                if (dt.Rows.Count > 0)
                    return false;
                return true;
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
        /// Inserts a row whose REPORTID the database picks, then writes that ID back into
        /// ReportObj.ID so the caller can use it right after the call.
        /// </summary>
        public void ReportMain_Insert(ReportMain ReportObj, DbConnect dbconn)
        {
            // On an empty table MAX(REPORTID) is NULL and NULL+1 stays NULL, so ISNULL gives the
            // first row ID 1; with a current maximum of 41 the new row gets 42. The trailing
            // SELECT MAX(reportid) is the value ExecuteScalar reads back as the new ID.
            string query = "INSERT INTO ReportMain ([REPORTID], [REPORTNAME], [REPORTDESCR], [REPORTTYPE], [SELECTION], [USERID], [ISSHARED], [FPERIODFROM], [FPERIODTO], [FCYCLE]) VALUES ((Select ISNULL(MAX(REPORTID)+1,1) from ReportMain), @REPORTNAME, @REPORTDESCR, @REPORTTYPE, @SELECTION, @USERID, @ISSHARED, @FPERIODFROM, @FPERIODTO, @FCYCLE);  Select MAX(reportid)from ReportMain;";
            int iReportID = 0;
            
            query = query.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "UserID", ReportObj.User.UserID);
            param.Add(dbconn.ParamSyntax + "ReportName", ReportObj.Name);
            param.Add(dbconn.ParamSyntax + "ReportDescr", ReportObj.Description);
            param.Add(dbconn.ParamSyntax + "ReportType", ReportObj.Type);
            param.Add(dbconn.ParamSyntax + "IsShared", ReportObj.IsShared);
            param.Add(dbconn.ParamSyntax + "Selection", ReportObj.Selection);
            param.Add(dbconn.ParamSyntax + "FPERIODFROM", ReportObj.FPERIODFROM);
            param.Add(dbconn.ParamSyntax + "FPERIODTO", ReportObj.FPERIODTO);
            param.Add(dbconn.ParamSyntax + "FCYCLE", ReportObj.FCYCLE);
            try
            {
                // The text's placeholders are upper case while the keys here are in mixed case, so
                // the match between them relies on how DbConnect and the database compare names.
                dbconn.ExecuteScalar(query, dbconn.dbTrans, ref iReportID, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                // Set only after the error check, so a failed insert leaves the object's previous
                // ID in place.
                ReportObj.ID = iReportID;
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
        /// Lists report-writer definitions (types 'T' and 'F', not XQUERY) that the user owns or
        /// that are shared, sorted by name. On failure it copies ErrMsg into ReportObj.ErrMsg and
        /// returns null instead of throwing, so callers must check for null. OpenTable is called
        /// without dbTrans.
        /// </summary>
        public DataTable GetReportMain(ReportMain ReportObj, DbConnect dbconn)
        {
            string strScript = string.Empty;
            strScript = "SELECT * FROM ReportMain WHERE REPORTTYPE IN ('T','F')\r\n";
            strScript += "AND (USERID = @UserId OR ISSHARED='1')\r\n";
            strScript += "AND SELECTION <> 'XQUERY' ORDER BY ReportName";

            strScript = strScript.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "UserID", ReportObj.User.UserID);

            DataTable dt = new DataTable();
            if (!dbconn.OpenTable(strScript, ref dt, param))
            {
                ReportObj.ErrMsg = dbconn.ErrMsg;
                return null;
            }
            return dt;
        }

        /// <summary>
        /// Loads the full row for ReportObj.ID. As in GetReportMain, a failed OpenTable leaves the
        /// message in ReportObj.ErrMsg and returns null, while an exception thrown by OpenTable is
        /// passed on to the caller.
        /// </summary>
        public DataTable GetReportMainByReportID(ReportMain ReportObj, DbConnect dbconn)
        {
            string strScript = string.Empty;
            strScript = "SELECT * FROM ReportMain WHERE ReportId = @ReportId";

            strScript = strScript.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "ReportId", ReportObj.ID);

            DataTable dt = new DataTable();
            try
            {
                if (!dbconn.OpenTable(strScript, ref dt, param))
                {
                    ReportObj.ErrMsg = dbconn.ErrMsg;
                    return null;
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
        /// Inserts a row from a ReportCodeM with a caller-supplied REPORTID. ISSHARED is converted
        /// to Int16, whereas Insert uses Int32.
        /// </summary>
        public void InsertReportMainFromQueryExpert(ReportCodeM obj, DbConnect dbconn)
        {
            string sSQL = "INSERT INTO ReportMain ([REPORTID], [REPORTNAME], [REPORTDESCR], [REPORTTYPE], [SELECTION], [USERID], [ISSHARED]) VALUES (@REPORTID, @REPORTNAME, @REPORTDESCR, @REPORTTYPE, @SELECTION, @USERID, @ISSHARED); ";


            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.GetParamSyntax() + "REPORTID", obj.REPORTID);
            param.Add(dbconn.GetParamSyntax() + "REPORTNAME", obj.REPORTNAME);
            param.Add(dbconn.GetParamSyntax() + "REPORTDESCR", obj.REPORTDESCR);
            param.Add(dbconn.GetParamSyntax() + "REPORTTYPE", obj.REPORTYTPE);
            param.Add(dbconn.GetParamSyntax() + "SELECTION", obj.SELECTION);
            param.Add(dbconn.GetParamSyntax() + "USERID", obj.USERID);
            param.Add(dbconn.GetParamSyntax() + "ISSHARED", Convert.ToInt16(obj.ISSHARED));
            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Changes the description, shared flag, name and selection of one row. REPORTTYPE, USERID
        /// and QUERYSTRING are left as they are. If the ID matches no row, nothing is updated and
        /// no error is raised.
        /// </summary>
        public void UpdateReportMainFromQueryExpert(ReportCodeM obj, DbConnect dbconn)
        {
            String strCmd = "UPDATE ReportMain\r\n SET REPORTDESCR = @REPORTDESCR,ISSHARED=@ISSHARED,REPORTNAME=@REPORTNAME, SELECTION=@SELECTION WHERE REPORTID=@REPORTID";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "REPORTID", obj.REPORTID);
            param.Add(dbconn.ParamSyntax + "REPORTDESCR", obj.REPORTDESCR);
            param.Add(dbconn.ParamSyntax + "ISSHARED", obj.ISSHARED);
            param.Add(dbconn.ParamSyntax + "REPORTNAME", obj.REPORTNAME);
            param.Add(dbconn.ParamSyntax + "SELECTION", obj.SELECTION);
            try
            {
                dbconn.ExecuteNonQuery(strCmd, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Removes the row with obj.REPORTID, the same as Delete but taking a ReportCodeM.
        /// </summary>
        public void DeleteQueryByReportID(ReportCodeM obj, DbConnect dbconn)
        {
            string strScript = "DELETE FROM ReportMain WHERE REPORTID = @REPORTID";
            strScript = strScript.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "REPORTID", obj.REPORTID);
            try
            {
                dbconn.ExecuteNonQuery(strScript, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Overwrites QUERYSTRING for one report ID.
        /// </summary>
        public void UpdateQueryString(ReportCodeM obj, DbConnect dbconn)
        {
            String strCmd = "UPDATE ReportMain\r\n SET QUERYSTRING = @QUERYSTRING WHERE REPORTID=@REPORTID";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "REPORTID", obj.REPORTID);
            // When IsUpdateEmptyString is true, an empty string is stored whatever obj.QUERYSTRING
            // holds, so a caller can clear the text on purpose.
            param.Add(dbconn.ParamSyntax + "QUERYSTRING", (obj.IsUpdateEmptyString) ? "" : obj.QUERYSTRING);
            try
            {
                dbconn.ExecuteNonQuery(strCmd, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Reads QUERYSTRING for one report ID through ExecuteScalar. strScript starts as an empty
        /// string and is what the ref call fills in.
        /// </summary>
        public string GetQueryStringByReportID(ReportCodeM obj, DbConnect dbconn)
        {
            string strScript = "";
            string ssql = "SELECT QUERYSTRING FROM ReportMain WHERE REPORTID=@REPORTID";
            ssql = ssql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "REPORTID", obj.REPORTID);
            try
            {
                dbconn.ExecuteScalar(ssql, dbconn.dbTrans, ref strScript, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return strScript;

        }

        /// <summary>
        /// Returns the rows of one report type that have a SEQUENCE, in SEQUENCE order. Rows whose
        /// SEQUENCE is NULL are left out, so only sequenced entries appear as headings.
        /// </summary>
        public DataTable LoadHeadingTable(ReportUtility reportUtil, AccessToken accesstoken, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            String strCmd = "SELECT ReportID, UserId, ReportName, ReportDescr, ReportType,QUERYSTRING,SEQUENCE FROM ReportMain WHERE reportType=@REPORTTYPE" +
                            "\r\nAND SEQUENCE IS NOT NULL ORDER BY SEQUENCE";

            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "REPORTTYPE", reportUtil.ReportType);
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Deletes every row of the given report type in a single statement, within the caller's
        /// transaction if dbTrans is set.
        /// </summary>
        public void DeleteByReportType(DbConnect dbconn, ReportUtility reportUtilObj)
        {
            String strCmd = "DELETE FROM ReportMain WHERE REPORTTYPE = @REPORTTYPE";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "REPORTTYPE", reportUtilObj.ReportType);
            try
            {
                dbconn.ExecuteNonQuery(strCmd, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Works out a next free report ID. The query takes the highest REPORTID and adds one, so a
        /// maximum of 1203 gives 1204.
        /// </summary>
        public int GetNewReportID(DbConnect dbconn)
        {
            int newReportID = 0;

            string sScript = "SELECT TOP 1 (REPORTID)+1 FROM ReportMain ORDER BY REPORTID DESC";
            sScript = sScript.Replace("@", dbconn.ParamSyntax);

            DataTable dt = new DataTable();
            try
            {
                dbconn.ExecuteScalar(sScript, dbconn.dbTrans, ref newReportID);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            // If newReportID is still 0 after the call, or the query gives a value of zero or
            // less, the method returns 1000 instead. For example, a maximum of -1 gives 0, which
            // becomes 1000.
            if (newReportID <= 0)
                newReportID = 1000;

            return newReportID;
        }

        /// <summary>
        /// Inserts a row with a caller-supplied ID, query text and SEQUENCE. SELECTION, ISSHARED
        /// and the period columns are not listed, so they take whatever the table supplies for
        /// omitted columns.
        /// </summary>
        public void InsertReportMainFromFixedAll(ReportCodeM obj, DbConnect dbconn)
        {

            string sSQL = "INSERT INTO ReportMain ([REPORTID], [REPORTNAME], [REPORTDESCR], [REPORTTYPE], [USERID], [QUERYSTRING],[SEQUENCE]) VALUES (@REPORTID, @REPORTNAME, @REPORTDESCR, @REPORTTYPE, @USERID,@QUERYSTRING,@SEQUENCE); ";


            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.GetParamSyntax() + "REPORTID", obj.REPORTID);
            param.Add(dbconn.GetParamSyntax() + "REPORTNAME", obj.REPORTNAME);
            param.Add(dbconn.GetParamSyntax() + "REPORTDESCR", obj.REPORTDESCR);
            param.Add(dbconn.GetParamSyntax() + "REPORTTYPE", obj.REPORTYTPE);
            param.Add(dbconn.GetParamSyntax() + "USERID", obj.USERID);
            param.Add(dbconn.GetParamSyntax() + "QUERYSTRING", obj.QUERYSTRING);
            param.Add(dbconn.GetParamSyntax() + "SEQUENCE", obj.SEQUENCE);
            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Writes to REPORTDETAIL, not ReportMain. The ReportCodeM fields are reused: QUERYSTRING
        /// supplies the HEADER value and SEQUENCE supplies the FIELDID that selects the detail row
        /// within obj.REPORTID.
        /// </summary>
        public void UpdateReportDetail(ReportCodeM obj, DbConnect dbconn)
        {
            String strCmd = "UPDATE REPORTDETAIL  SET HEADER= @HEADER\r\n WHERE FIELDID = @FIELDID AND REPORTID=@REPORTID";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "HEADER", obj.QUERYSTRING);
            param.Add(dbconn.ParamSyntax + "FIELDID", obj.SEQUENCE);
            param.Add(dbconn.ParamSyntax + "REPORTID", obj.REPORTID);
            
            try
            {
                dbconn.ExecuteNonQuery(strCmd, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Deletes every row of the given report type whose QUERYSTRING equals obj.QUERYSTRING
        /// exactly, so several rows can go at once if they share that text.
        /// </summary>
        public void DeleteTitle(ReportCodeM obj, DbConnect dbconn,ReportUtility reportUtilObj)
        {
            String strCmd = "DELETE FROM ReportMain WHERE QUERYSTRING = @QUERYSTRING AND ReportType=@REPORTTYPE";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "QUERYSTRING", obj.QUERYSTRING);
            param.Add(dbconn.ParamSyntax + "REPORTTYPE", reportUtilObj.ReportType);

            try
            {
                dbconn.ExecuteNonQuery(strCmd, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Lists visible type 'Q' XQUERY entries: shared ones plus the user's private ones, with
        /// blank names excluded. ReportDescr is returned under the alias ReportDescription, and
        /// rows are grouped by owner and then sorted by name.
        /// </summary>
        public DataTable GetQueryList(string UserID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            String strCmd = "SELECT  ReportId, ReportDescr ReportDescription \r\n FROM ReportMain WHERE Selection='XQUERY' \r\n AND (IsShared='1' OR (IsShared=0 AND USERID= @USERID)) AND ReportType = 'Q' AND ReportName <> ''\r\n ORDER BY USERID, ReportName ";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "USERID", UserID);
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns the REPORTID stored for the given user and report type as one integer through
        /// ExecuteScalar. iReportID starts at 0.
        /// </summary>
        public int GetReportIDByUserID(string UserID, string ReportType, DbConnect dbconn)
        {
            int iReportID = 0;
            String strCmd = "SELECT REPORTID FROM ReportMain WHERE USERID=@USERID AND REPORTTYPE=@REPORTTYPE ";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "USERID", UserID);
            param.Add(dbconn.ParamSyntax + "REPORTTYPE", ReportType);
            try
            {
                dbconn.ExecuteScalar(strCmd, dbconn.dbTrans, ref iReportID, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return iReportID;
        }

        /// <summary>
        /// Uses the same filter and order as GetReportMain, but runs through FillTable inside the
        /// caller's transaction and throws on failure instead of returning null.
        /// </summary>
        public DataTable LoadReportWriterList(ReportCodeM obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            String strCmd = "\r\n SELECT * FROM REPORTMAIN WHERE REPORTTYPE IN('T','F') \r\n AND (USERID=@USERID OR ISSHARED='1') \r\n AND SELECTION<>'XQUERY' ORDER BY ReportName ";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "USERID", obj.USERID);
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns the distinct PGRP_TRX periods whose first four characters equal the first four
        /// characters of obj.PERIOD, in ascending order.
        /// </summary>
        public DataTable GetPeriodByYear(ReportCodeM obj, DbConnect dbconn)
        {

            DataTable dt = new DataTable();
            String strCmd = "SELECT DISTINCT(PERIOD) PERIOD FROM PGRP_TRX\r\n WHERE LEFT(PERIOD,4)= @YEAR ORDER BY PERIOD ";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            // obj.PERIOD must be at least four characters long. A shorter string makes Substring
            // throw ArgumentOutOfRangeException, and a null one throws NullReferenceException.
            param.Add(dbconn.ParamSyntax + "YEAR", obj.PERIOD.Substring(0, 4));
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns the full row for obj.ID. If no row matches, the table comes back empty rather
        /// than null.
        /// </summary>
        public DataTable GetReportMainByID(ReportMain obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            String strCmd = "SELECT * FROM REPORTMAIN  WHERE REPORTID = @REPORTID ";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "REPORTID", obj.ID);
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Inserts a row from the ReportMain held in a ReportDetail, with a caller-supplied ID, the
        /// shared flag as Int16, and the period-from, period-to and cycle values.
        /// </summary>
        public void InsertReportMainFromReportWriter(ReportDetail obj, DbConnect dbconn)
        {
            string sSQL = "INSERT INTO ReportMain ([REPORTID], [REPORTNAME], [REPORTDESCR], [REPORTTYPE], [SELECTION], [USERID], [ISSHARED],FPERIODFROM,FPERIODTO,FCYCLE) VALUES (@REPORTID, @REPORTNAME, @REPORTDESCR, @REPORTTYPE, @SELECTION, @USERID, @ISSHARED,@FPERIODFROM,@FPERIODTO,@FCYCLE); ";


            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.GetParamSyntax() + "REPORTID", obj.ReportMain.ID);
            param.Add(dbconn.GetParamSyntax() + "REPORTNAME", obj.ReportMain.Name);
            param.Add(dbconn.GetParamSyntax() + "REPORTDESCR", obj.ReportMain.Description);
            param.Add(dbconn.GetParamSyntax() + "REPORTTYPE", obj.ReportMain.Type);
            param.Add(dbconn.GetParamSyntax() + "SELECTION", obj.ReportMain.Selection);
            param.Add(dbconn.GetParamSyntax() + "USERID", obj.ReportMain.User.UserID);
            param.Add(dbconn.GetParamSyntax() + "ISSHARED", Convert.ToInt16(obj.ReportMain.IsShared));
            param.Add(dbconn.GetParamSyntax() + "FPERIODFROM", obj.ReportMain.FPERIODFROM);
            param.Add(dbconn.GetParamSyntax() + "FPERIODTO", obj.ReportMain.FPERIODTO);
            param.Add(dbconn.GetParamSyntax() + "FCYCLE", obj.ReportMain.FCYCLE);
            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Rewrites every column of the nested ReportMain except REPORTNAME and REPORTID, matched
        /// on obj.ReportMain.ID. The name set at insert time stays unchanged.
        /// </summary>
        public void UpdateReportMainFromReportWriter(ReportDetail obj, DbConnect dbconn)
        {
            String strCmd = "UPDATE ReportMain\r\n SET REPORTDESCR = @REPORTDESCR,ISSHARED=@ISSHARED, \r\n REPORTTYPE=@REPORTTYPE,SELECTION=@SELECTION, \r\n USERID=@USERID,FPERIODFROM=@FPERIODFROM, \r\n FPERIODTO=@FPERIODTO,FCYCLE=@FCYCLE \r\n WHERE REPORTID=@REPORTID";

            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.GetParamSyntax() + "REPORTID", obj.ReportMain.ID);
            param.Add(dbconn.GetParamSyntax() + "REPORTDESCR", obj.ReportMain.Description);
            param.Add(dbconn.GetParamSyntax() + "REPORTTYPE", obj.ReportMain.Type);
            param.Add(dbconn.GetParamSyntax() + "SELECTION", obj.ReportMain.Selection);
            param.Add(dbconn.GetParamSyntax() + "USERID", obj.ReportMain.User.UserID);
            param.Add(dbconn.GetParamSyntax() + "ISSHARED", Convert.ToInt16(obj.ReportMain.IsShared));
            param.Add(dbconn.GetParamSyntax() + "FPERIODFROM", obj.ReportMain.FPERIODFROM);
            param.Add(dbconn.GetParamSyntax() + "FPERIODTO", obj.ReportMain.FPERIODTO);
            param.Add(dbconn.GetParamSyntax() + "FCYCLE", obj.ReportMain.FCYCLE);
            try
            {
                dbconn.ExecuteNonQuery(strCmd, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Saves the preview grouping and sorting choices (four group-by values, three sort-by
        /// values and rdo), matched on obj.ReportID rather than obj.ID. ForthSortBy is read by
        /// GetReportWriterFilter but not written here, so its stored value stays as it was.
        /// </summary>
        public void UpdateReportWriterPreviewFilter(ReportMain obj, DbConnect dbconn)
        {
            string strScript = "Update ReportMain SET FirstGroupBy=@FirstGroupBy,SecondGroupBy=@SecondGroupBy,ThirdGroupBy=@ThirdGroupBy,ForthGroupBy=@ForthGroupBy,FirstSortBy=@FirstSortBy,SecondSortBy=@SecondSortBy,ThirdSortBy=@ThirdSortBy,rdo=@rdo Where ReportId=@ReportId";
            strScript = strScript.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.GetParamSyntax() + "FirstGroupBy", obj.FirstGroupBy);
            param.Add(dbconn.GetParamSyntax() + "SecondGroupBy", obj.SecondGroupBy);
            param.Add(dbconn.GetParamSyntax() + "ThirdGroupBy", obj.ThirdGroupBy);
            param.Add(dbconn.GetParamSyntax() + "ForthGroupBy", obj.ForthGroupBy);
            param.Add(dbconn.GetParamSyntax() + "FirstSortBy", obj.FirstSortBy);
            param.Add(dbconn.GetParamSyntax() + "SecondSortBy", obj.SecondSortBy);
            param.Add(dbconn.GetParamSyntax() + "ThirdSortBy", obj.ThirdSortBy);
            param.Add(dbconn.GetParamSyntax() + "rdo", obj.Rdo);
            param.Add(dbconn.GetParamSyntax() + "ReportId", obj.ReportID);
            try
            {
                dbconn.ExecuteNonQuery(strScript, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Reads back the group-by, sort-by and rdo columns for obj.ReportID. If no row matches,
        /// the table is empty.
        /// </summary>
        public DataTable GetReportWriterFilter(ReportMain obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            String strCmd = "Select FirstGroupBy,SecondGroupBy,ThirdGroupBy,ForthGroupBy,FirstSortBy,SecondSortBy,ThirdSortBy,ForthSortBy,rdo FROM ReportMain Where ReportId=@REPORTID";

            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "REPORTID", obj.ReportID);
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Copies the QUERYSTRING of report ReportID into a new row owned by UserID with the given
        /// type and ISSHARED '0'. It returns the new ID taken from the OUTPUT clause. If ReportID
        /// matches no row, the SELECT yields nothing and nothing is inserted.
        /// </summary>
        public int CopyAndInsertAndReturnReportID(int ReportID, string UserID, string ReportType, bool IsMultiLevel, DbConnect dbconn)
        {
            int newReportID = 0;

            string sScript = string.Empty;

            // In the multi-level copy, UserID is also written into REPORTNAME, REPORTDESCR and
            // SELECTION. The other branch keeps the source row's name, description and selection.
            if (IsMultiLevel)
            {
                // The new ID is MAX(REPORTID)+1 with no ISNULL. A row is only inserted when the
                // source row exists, so the table is never empty at that point: a maximum of 57
                // gives the copy ID 58.
                sScript = "INSERT INTO  ReportMain (REPORTID,USERID,REPORTNAME,REPORTDESCR,REPORTTYPE,ISSHARED,SELECTION,QUERYSTRING) output inserted.ReportId \r\n SELECT (SELECT MAX(REPORTID)+1 FROM REPORTMAIN),@USERID,@USERID,@USERID,@REPORTTYPE,'0',@USERID,QUERYSTRING FROM  ReportMain\r\n WHERE REPORTID = @REPORTID ";
            }
            else
            {
                sScript = "INSERT INTO  ReportMain (REPORTID,USERID,REPORTNAME,REPORTDESCR,REPORTTYPE,ISSHARED,SELECTION,QUERYSTRING) output inserted.ReportId \r\n SELECT (SELECT MAX(REPORTID)+1 FROM REPORTMAIN),@USERID,REPORTNAME,REPORTDESCR,@REPORTTYPE,'0',SELECTION,QUERYSTRING FROM  ReportMain\r\n WHERE REPORTID = @REPORTID ";
            }

            sScript = sScript.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.GetParamSyntax() + "REPORTID", ReportID);
            param.Add(dbconn.GetParamSyntax() + "USERID", UserID);
            param.Add(dbconn.GetParamSyntax() + "REPORTTYPE", ReportType);

            try
            {
                // The OUTPUT inserted.ReportId result is what ExecuteScalar reads into
                // newReportID. newReportID starts at 0, which is what the ref call replaces.
                dbconn.ExecuteScalar(sScript, dbconn.dbTrans, ref newReportID, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return newReportID;
        }

        /// <summary>
        /// Reads the name of one report through ExecuteScalar. The key is "REPORTID" while the
        /// placeholder is spelled ReportId, so the match relies on how DbConnect and the database
        /// compare names.
        /// </summary>
        public string GetReportNameByID(int reportid, DbConnect dbconn)
        {
            string reportname = string.Empty;

            string sScript = "SELECT ReportName FROM REPORTMAIN WHERE ReportId = @ReportId";
            sScript = sScript.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.GetParamSyntax() + "REPORTID", reportid);
            try
            {
                dbconn.ExecuteScalar(sScript, dbconn.dbTrans, ref reportname, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return reportname;
        }

        /// <summary>
        /// Despite the variable name, this returns the number of rows with exactly this REPORTNAME,
        /// counted by COUNT(ID): 0 means the name is unused and 2 means two rows share it.
        /// </summary>
        public int GetReportByReportName(string ReportName, DbConnect dbconn)
        {
            int iReportID = 0;
            String strCmd = "SELECT COUNT(ID) FROM REPORTMAIN WHERE REPORTNAME=@REPORTNAME ";
            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "REPORTNAME", ReportName);
            try
            {
                dbconn.ExecuteScalar(strCmd, dbconn.dbTrans, ref iReportID, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return iReportID;
        }
    }
}
