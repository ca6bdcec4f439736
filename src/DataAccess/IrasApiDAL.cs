/*
 * Stores and reads the records of IRAS API submissions: header rows in IRASAPI, one per user,
 * company, year, batch, document indicator and document, and employee detail rows in IRASAPI_DTL
 * tied to a header through RECORDID. Write methods insert, update or delete headers and details.
 * Report methods return DataTables that join those rows to EMPLOYEE, COMPANIES and IR8APARA. Every
 * call runs on the caller's DbConnect and its current dbTrans, so header and detail writes commit
 * or roll back together when the caller has opened a transaction. Failures are read from
 * dbConnect.ErrMsg and rethrown as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// All SQL here is written with '@' markers and rewritten to the connection's ParamSyntax
    /// before it runs, so a literal '@' must never appear in query text.
    /// </summary>
    public class IrasApiDAL
    {
        #region params
        /// <summary>
        /// Parameter map shared by all methods of one instance; it is rebuilt on each call, and the
        /// write methods reset it to null in their finally blocks.
        /// </summary>
        Dictionary<string, object> param;
        /// <summary>
        /// Names of the header table and the detail table; the queries below spell these names out
        /// instead of using the constants.
        /// </summary>
        public const string tablename_header = "IRASAPI";
        public const string tablename_detail = "IRASAPI_DTL";
        #endregion

        public IrasApiDAL()
        { 
        }

        /// <summary>
        /// Adds one header row and returns the identity value the database generated for it, read
        /// back in the same batch.
        /// </summary>
        public int InsertHeader(IrasApi obj, DbConnect dbconn)
        {
            int value = 0;

            string query = @"INSERT INTO IRASAPI
 ([COMPANY_CODE] 
 ,[YEAR] 
 ,[BATCH] 
 ,[DOCUMENT_IND] 
 ,[DOCUMENTID] 
 ,[DOCUMENTDATA] 
 ,[SUB_STATUS] 
 ,[IRAS_STATUSCODE] 
 ,[IRAS_MESSAGE] 
 ,[USERID] 
 ,[SUB_DATE] 
 ,[TOTAL] 
) 
  VALUES 
 (@COMPANY_CODE, @YEAR, @BATCH, @DOCUMENT_IND,@DOCUMENTID,@DOCUMENTDATA, @SUB_STATUS,@IRAS_STATUSCODE,@IRAS_MESSAGE,@USERID,@SUB_DATE,@TOTAL); 
 SELECT CAST(scope_identity() AS int);";
            // Rewrites every '@' in the SQL to the provider's parameter prefix so it matches the
            // dictionary keys built with the same prefix.
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "COMPANY_CODE" , obj.COMPANY_CODE }
                ,{ dbconn.ParamSyntax + "YEAR", obj.YEAR }
                ,{ dbconn.ParamSyntax + "BATCH", obj.BATCH }
                ,{ dbconn.ParamSyntax + "DOCUMENT_IND", obj.DOCUMENT_IND }
                ,{ dbconn.ParamSyntax + "DOCUMENTID", obj.DOCUMENTID }
                ,{ dbconn.ParamSyntax + "DOCUMENTDATA", obj.DOCUMENTDATA }
                ,{ dbconn.ParamSyntax + "SUB_STATUS", obj.SUB_STATUS }
                ,{ dbconn.ParamSyntax + "IRAS_STATUSCODE", obj.IRAS_STATUSCODE }
                ,{ dbconn.ParamSyntax + "IRAS_MESSAGE", obj.IRAS_MESSAGE }
                ,{ dbconn.ParamSyntax + "USERID", obj.USERID }
                ,{ dbconn.ParamSyntax + "SUB_DATE", obj.SUB_DATE }
                ,{ dbconn.ParamSyntax + "TOTAL", obj.TOTAL }
            };

            try
            {
                // scope_identity() limits the result to this statement's scope, so identities made
                // by triggers on IRASAPI do not leak into the returned value.
                dbconn.ExecuteScalar(query, dbconn.dbTrans, ref value, param);
                // DbConnect reports failure through ErrMsg rather than an exception, so a
                // non-blank message after the call is turned into an exception here.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return value;
        }

        /// <summary>
        /// Updates the status code, message and SUB_STATUS of the header rows that match user,
        /// year, company, batch and document indicator; several rows can change in one call.
        /// </summary>
        public void UpdateHeader(IrasApi obj, DbConnect dbconn)
        {
            // SUB_STATUS <> 'Y' keeps rows already marked 'Y' from being overwritten; SQL also
            // skips rows whose SUB_STATUS is NULL, because NULL <> 'Y' is not true.
            string query = @"
 UPDATE IRASAPI
 SET  [IRAS_STATUSCODE]=@IRAS_STATUSCODE,
      [IRAS_MESSAGE]=@IRAS_MESSAGE,
      [SUB_STATUS]= @SUB_STATUS
 WHERE  [USERID] = @USERID AND YEAR=@YEAR AND COMPANY_CODE=@COMPANY_CODE AND SUB_STATUS <> 'Y' AND BATCH=@BATCH AND DOCUMENT_IND=@DOCUMENT_IND";
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "COMPANY_CODE" , obj.COMPANY_CODE }
                ,{ dbconn.ParamSyntax + "YEAR", obj.YEAR }
                ,{ dbconn.ParamSyntax + "SUB_STATUS", obj.SUB_STATUS }
                ,{ dbconn.ParamSyntax + "IRAS_STATUSCODE", obj.IRAS_STATUSCODE }
                ,{ dbconn.ParamSyntax + "IRAS_MESSAGE", obj.IRAS_MESSAGE }
                ,{ dbconn.ParamSyntax + "USERID", obj.USERID }
                ,{ dbconn.ParamSyntax + "BATCH", obj.BATCH }
                ,{ dbconn.ParamSyntax + "DOCUMENT_IND", obj.DOCUMENT_IND }
            };
            
            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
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
        /// Deletes the header rows for one document in a batch whatever their SUB_STATUS; the
        /// detail rows under those headers are left in IRASAPI_DTL.
        /// </summary>
        public void DeleteHeader(IrasApi obj, DbConnect dbconn)
        {
            string query = @"DELETE FROM IRASAPI WHERE [USERID] = @USERID AND BATCH=@BATCH AND DOCUMENTID=@DOCUMENTID AND YEAR=@YEAR AND COMPANY_CODE=@COMPANY_CODE";
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "COMPANY_CODE" , obj.COMPANY_CODE }
                ,{ dbconn.ParamSyntax + "YEAR", obj.YEAR }
                ,{ dbconn.ParamSyntax + "BATCH", obj.BATCH }
                ,{ dbconn.ParamSyntax + "DOCUMENTID", obj.DOCUMENTID }
                ,{ dbconn.ParamSyntax + "USERID", obj.USERID }
            };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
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
        /// Removes every header for the user, year, company and document indicator that is not
        /// marked 'Y', together with their detail rows.
        /// </summary>
        public void DeleteAllIfNotSubmitted(IrasApi obj, DbConnect dbconn)
        {
            // RECORDIDs are read before anything is deleted, because after the header delete they
            // can no longer be found to clear the details.
            string query = @"SELECT RECORDID FROM IRASAPI WHERE [USERID] = @USERID AND YEAR=@YEAR AND COMPANY_CODE=@COMPANY_CODE AND SUB_STATUS <> 'Y' AND DOCUMENT_IND=@DOCUMENT_IND";
            DataTable dt = new DataTable();

            try
            {
                query = query.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "COMPANY_CODE" , obj.COMPANY_CODE }
                    ,{ dbconn.ParamSyntax + "YEAR", obj.YEAR }
                    ,{ dbconn.ParamSyntax + "USERID", obj.USERID }
                    ,{ dbconn.ParamSyntax + "DOCUMENT_IND", obj.DOCUMENT_IND }
                };

                dbconn.FillTable(query, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                // Reuses the same parameter map as the select, since this delete uses the same
                // filter.
                query = @"DELETE FROM IRASAPI WHERE [USERID] = @USERID AND YEAR=@YEAR AND COMPANY_CODE=@COMPANY_CODE AND SUB_STATUS <> 'Y'  AND DOCUMENT_IND=@DOCUMENT_IND";
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                // Joins the saved IDs into a comma list, e.g. RECORDIDs 12 and 15 give "12,15" and
                // the delete becomes IN (12,15); Field<int> throws if a RECORDID is NULL.
                string whereclause = string.Join(",", dt.AsEnumerable().Select(x => x.Field<int>("RECORDID").ToString().Trim()).ToArray());
                // No matching headers give an empty list, and IN () is not valid SQL, so the
                // detail delete is skipped.
                if (whereclause != string.Empty)
                {
                    query = @"DELETE FROM IRASAPI_DTL WHERE RECORDID IN (" + whereclause + ")";
                    dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                }
                dt.Dispose();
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

        /**********************************************************/
        /*************************DETAILS**************************/
        /**********************************************************/

        public void InsertHeader(IrasApiDetail obj, DbConnect dbconn)
        {
            // This overload adds one IRASAPI_DTL row linking an employee to the header given by
            // obj.RECORDID; it returns nothing.
            string query = @"INSERT INTO IRASAPI_DTL
 ([RECORDID] 
 ,[EMPCODE] 
 ,[ID] 
 ,[ACTIVE] 
) 
  VALUES 
 (@RECORDID, @EMPCODE, @ID, @ACTIVE);";
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "RECORDID" , obj.RECORDID }
                ,{ dbconn.ParamSyntax + "EMPCODE", obj.EMPCODE }
                ,{ dbconn.ParamSyntax + "ID", obj.ID }
                ,{ dbconn.ParamSyntax + "ACTIVE", obj.ACTIVE }
            };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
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

        /**********************************************************/
        /*********************FOR REPORTS**************************/
        /**********************************************************/

        public DataTable GetIrasApiHeaderByUserIDAndStatusAndCompanyCode(IrasApi obj, DbConnect dbconn)
        {
            // Returns the headers of one user, company, year and document indicator, filtered by a
            // status chosen from obj.SUB_STATUS.
            string query = @"SELECT * FROM IRASAPI WHERE DOCUMENT_IND=@DOCUMENT_IND AND USERID =@USERID AND COMPANY_CODE = @COMPANY_CODE AND [YEAR]=@YEAR";
            // A requested "S" returns rows stored as 'Y', a requested "Y" returns rows stored as
            // 'V', and any other value, null included, returns every row not marked 'Y'.
            if (obj.SUB_STATUS == "S") query += " AND SUB_STATUS = 'Y' ";
            else if (obj.SUB_STATUS == "Y") query += " AND SUB_STATUS = 'V' ";
            else
                query += " AND SUB_STATUS <> 'Y'";
            DataTable dt = new DataTable();
            try
            {
                query = query.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "USERID" , obj.USERID }
                    ,{ dbconn.ParamSyntax + "COMPANY_CODE", obj.COMPANY_CODE }
                    ,{ dbconn.ParamSyntax + "YEAR", obj.YEAR }
                    ,{ dbconn.ParamSyntax + "DOCUMENT_IND", obj.DOCUMENT_IND }
                };

                dbconn.FillTable(query, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Returns one row with TOTAL_COUNT, the number of distinct employees in the detail rows of
        /// the matching headers; no matches still give one row with 0.
        /// </summary>
        public DataTable GetEmpCount(IrasApi obj, DbConnect dbconn)
        {
            string query = @"SELECT COUNT(DISTINCT(EMPCODE))TOTAL_COUNT FROM IRASAPI,IRASAPI_DTL 
 WHERE IRASAPI.RECORDID = IRASAPI_DTL.RECORDID 
 AND IRASAPI.USERID = @USERID AND IRASAPI.COMPANY_CODE =@COMPANY_CODE AND [YEAR]=@YEAR AND DOCUMENT_IND=@DOCUMENT_IND";
            // Only the exact value "Y" selects rows marked 'Y'; anything else counts the rows not
            // marked 'Y'.
            if (obj.SUB_STATUS == "Y") query += " AND SUB_STATUS = 'Y' ";
            else
                query += " AND SUB_STATUS <> 'Y'";
            DataTable dt = new DataTable();
            try
            {
                query = query.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "USERID" , obj.USERID }
                    ,{ dbconn.ParamSyntax + "COMPANY_CODE", obj.COMPANY_CODE }
                    ,{ dbconn.ParamSyntax + "YEAR", obj.YEAR }
                    ,{ dbconn.ParamSyntax + "DOCUMENT_IND", obj.DOCUMENT_IND }
                };

                dbconn.FillTable(query, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Returns the EMPLOYEE rows whose EMP_NO appears in the details of headers for one
        /// document, so an employee listed under several matching headers still appears once.
        /// </summary>
        public DataTable GetEmpDetailByDocumentID(IrasApi obj, DbConnect dbconn)
        {
            string query = @"SELECT EMP_NO, EMP_NAME, NEW_IC, HIRED_DATE,TERMINATION_DATE, DEPARTMENT_CODE 
 FROM EMPLOYEE 
 WHERE EMP_NO IN ( 
 SELECT D.EMPCODE FROM IRASAPI H,IRASAPI_DTL D 
 WHERE H.RECORDID = D.RECORDID 
 AND DOCUMENTID = @DOCUMENTID 
 AND DOCUMENT_IND = @DOCUMENT_IND 
 AND H.COMPANY_CODE= @COMPANY_CODE 
 AND USERID = @USERID 
 AND [YEAR] = @YEAR ";
            // Both branches close the IN subquery opened above; a new branch must add the same
            // closing parenthesis.
            if (obj.SUB_STATUS == "Y") query += @"
 AND SUB_STATUS = 'Y')";
            else
                query += @"
 AND SUB_STATUS <> 'Y')";

            DataTable dt = new DataTable("dtEmp");
            try
            {
                query = query.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "USERID" , obj.USERID }
                    ,{ dbconn.ParamSyntax + "COMPANY_CODE", obj.COMPANY_CODE }
                    ,{ dbconn.ParamSyntax + "YEAR", obj.YEAR }
                    ,{ dbconn.ParamSyntax + "DOCUMENTID", obj.DOCUMENTID }
                    ,{ dbconn.ParamSyntax + "DOCUMENT_IND", obj.DOCUMENT_IND }
                };

                dbconn.FillTable(query, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Returns one row per employee and ID, with a column for each of the documents A8A, IR8A,
        /// IR8S and A8B showing whether that employee has it.
        /// </summary>
        public DataTable GetEmpDetailByPivot(IrasApi obj, DbConnect dbconn)
        {
            string query = @"SELECT EMP_NO,EMP_NAME,ID,DEPARTMENT_CODE,NEW_IC,HIRED_DATE,TERMINATION_DATE,RTRIM(A8A)A8A,RTRIM(A8B)A8B,RTRIM(IR8A)IR8A,RTRIM(IR8S)IR8S FROM 
 ( 
 SELECT E.EMP_NO, E.EMP_NAME, D.ID, H.DOCUMENTID, E.DEPARTMENT_CODE, E.NEW_IC,E.HIRED_DATE,E.TERMINATION_DATE 
 FROM EMPLOYEE E, IRASAPI H, IRASAPI_DTL D 
 WHERE H.RECORDID = D.RECORDID 
 AND D.EMPCODE = E.EMP_NO 
 AND H.COMPANY_CODE= @COMPANY_CODE 
 AND H.USERID = @USERID 
 AND H.[YEAR] = @YEAR 
 AND H.[DOCUMENT_IND]= @DOCUMENT_IND ";
            if (obj.SUB_STATUS == "Y") query += @"
 AND SUB_STATUS = 'Y'";
            else
                query += @"
 AND SUB_STATUS <> 'Y'";
            // PIVOT groups by every other column of the inner select and spreads DOCUMENTID into
            // four columns, each holding the document name or NULL; e.g. E1 with IR8A and IR8S
            // rows under the same ID gives one row with IR8A and IR8S set and A8A, A8B NULL. Other
            // DOCUMENTID values are dropped, and rows with a different ID or department split into
            // separate output rows.
            query += @"
 ) D 
 PIVOT 
 ( 
   MAX (DOCUMENTID) 
   FOR DOCUMENTID IN (A8A, IR8A, IR8S, A8B) 
 ) PIV";

            DataTable dt = new DataTable("dtEmp");
            try
            {
                query = query.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "USERID" , obj.USERID }
                    ,{ dbconn.ParamSyntax + "COMPANY_CODE", obj.COMPANY_CODE }
                    ,{ dbconn.ParamSyntax + "YEAR", obj.YEAR }
                    ,{ dbconn.ParamSyntax + "DOCUMENT_IND", obj.DOCUMENT_IND }
                };

                dbconn.FillTable(query, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        /// <summary>
        /// Returns the company's registration number from COMPANIES, trailing spaces removed; this
        /// query uses the key CompanyCode, so the dictionary key must stay spelled the same.
        /// </summary>
        public DataTable GetOrganizationID(IrasApi obj, DbConnect dbconn)
        {
            string query = @"SELECT rtrim(REGISTRATIONNUMBER)REGISTRATIONNUMBER FROM COMPANIES WHERE CompanyCode = @CompanyCode";

            DataTable dt = new DataTable();
            try
            {
                query = query.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "CompanyCode" , obj.COMPANY_CODE }
                };

                dbconn.FillTable(query, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Returns PAYER_ID and COMPANY_CODE rows from IR8APARA, filtered by year by default.
        /// </summary>
        public DataTable GetOrganizationType(IrasApi obj, DbConnect dbconn)
        {
            string query = @"SELECT PAYER_ID,COMPANY_CODE  FROM IR8APARA WHERE [YEAR] = @YEAR";

            // With ISMCO set, the year filter is replaced by a company filter; both parameters are
            // still passed, and only the one named in the chosen query is used.
            if (obj.ISMCO)
                query = @"SELECT PAYER_ID,COMPANY_CODE  FROM IR8APARA WHERE [COMPANY_CODE] = @COMPANY_CODE";

            DataTable dt = new DataTable();
            try
            {
                query = query.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "COMPANY_CODE" , obj.COMPANY_CODE }
                    ,{ dbconn.ParamSyntax + "YEAR", obj.YEAR }
                };

                dbconn.FillTable(query, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Returns at most one IRAS_MESSAGE from a header marked 'Y' for the user, company, year
        /// and document indicator; with no ORDER BY, which message comes back when several match is
        /// not fixed.
        /// </summary>
        public DataTable GetApiMessageSubmitted(IrasApi obj, DbConnect dbconn)
        {
            string query = @"SELECT TOP 1 IRAS_MESSAGE FROM IRASAPI WHERE DOCUMENT_IND=@DOCUMENT_IND AND SUB_STATUS='Y' AND USERID=@USERID AND COMPANY_CODE=@COMPANY_CODE AND [YEAR]=@YEAR ";
            DataTable dt = new DataTable();
            try
            {
                query = query.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "COMPANY_CODE" , obj.COMPANY_CODE }
                    ,{ dbconn.ParamSyntax + "USERID", obj.USERID }
                    ,{ dbconn.ParamSyntax + "YEAR", obj.YEAR }
                    ,{ dbconn.ParamSyntax + "DOCUMENT_IND", obj.DOCUMENT_IND }
                };

                dbconn.FillTable(query, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
    }
}
