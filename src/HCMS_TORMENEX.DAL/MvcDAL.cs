/*
 * Reads and writes TORMENEX_MVC rows for a profile and runs employee queries that filter or price
 * employees by the MVC_CODE values stored there, using CODETYPE 'T' rows against the latest tenure
 * code and CODETYPE 'C' rows against the category. Every method follows one pattern: write SQL
 * with @ placeholders, rewrite every @ into dbconn.ParamSyntax, fill the param field with keys
 * built from the same prefix, and run the statement on dbconn.dbTrans through DbConnect. The only
 * state kept between calls is param, which each method assigns afresh before use, so the methods
 * can be called in any order on one instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ClassLibrary;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class MvcDAL
    {
        /// <summary>
        /// Named parameters for the statement being run; each method assigns a new dictionary, so
        /// no value carries over from an earlier call, and most methods set it back to null in
        /// their finally block.
        /// </summary>
        Dictionary<string, Object> param; 
        public const string tablename = "TORMENEX_MVC";

        public MvcDAL()
        {
        }
        /// <summary>
        /// Insert Action
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="dbconn"></param>
        public void Insert(Profile profile, DbConnect dbconn)
        {
            // Inserts a row that sets only PROFILECODE; MVC_CODE, CODETYPE and MVC_AMT get
            // whatever the table supplies for columns left out of the insert.
            string SQL = @"INSERT INTO TORMENEX_MVC
 ([PROFILECODE])
 Values(@PROFILECODE) ";
            // Every @ in the text is rewritten, so if ParamSyntax were ':' then @PROFILECODE would
            // become :PROFILECODE; that is why the dictionary keys are built as ParamSyntax plus
            // the bare name instead of with a literal @.
            SQL = SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                      {
                          { dbconn.ParamSyntax + "PROFILECODE", profile.Code },
                      };
            try
            {
                // The statement runs on the transaction object the connection holds in dbTrans,
                // not on a new one opened here.
                dbconn.ExecuteNonQuery(SQL, dbconn.dbTrans, param);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Insert Action
        /// </summary>
        /// <param name="mvc"></param>
        /// <param name="dbconn"></param>
        public void Insert(MvcNew mvc, DbConnect dbconn)
        {
            string SQL = @"INSERT INTO TORMENEX_MVC
 ([PROFILECODE],[MVC_CODE],[CODETYPE],[MVC_AMT])
 Values(@PROFILECODE,@MVC_CODE,@CODETYPE,@MVC_AMT) ";
            SQL = SQL.Replace("@", dbconn.ParamSyntax);
            // mvc.Profile is dereferenced while building the dictionary, so a null Profile throws
            // before any SQL is sent.
            param = new Dictionary<string, object>
                      {
                          { dbconn.ParamSyntax + "PROFILECODE", mvc.Profile.Code },
                          { dbconn.ParamSyntax + "MVC_CODE", mvc.Code },
                          { dbconn.ParamSyntax + "CODETYPE", mvc.Type },
                          { dbconn.ParamSyntax + "MVC_AMT", mvc.Amount },
                      };
            try
            {
                dbconn.ExecuteNonQuery(SQL, dbconn.dbTrans, param);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Delete by profile code
        /// </summary>
        /// <param name="profile">Profile whose records are deleted.</param>
        /// <param name="dbconn">DataBase Connection.</param>
        public void DeleteByProfileCode(Profile profile, DbConnect dbconn)
        {
            // Removes every row for the profile whatever its CODETYPE, including rows written by
            // the Profile overload of Insert.
            string SQL = @"DELETE FROM TORMENEX_MVC WHERE PROFILECODE = @PROFILECODE";
            SQL = SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                      {
                          { dbconn.ParamSyntax + "PROFILECODE", profile.Code }
                      };
            try
            {
                dbconn.ExecuteNonQuery(SQL, dbconn.dbTrans, param);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Get record count From Table TORMENEX_MVC by PROFILECODE.
        /// </summary>
        /// <param name="profile">Profile to retrieve record count.</param>
        /// <param name="dbconn">DataBase Connection.</param>
        /// <returns>Record Count</returns>
        public int GetTormenexMvcCountByProfileCode(Profile profile, DbConnect dbconn)
        {
            int mvccount = 0;
            string SQL = @" SELECT COUNT(*) FROM TORMENEX_MVC  WHERE PROFILECODE = @PROFILECODE";
            SQL = SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                      {
                          { dbconn.ParamSyntax + "PROFILECODE", profile.Code }
                      };
            try
            {
                // ExecuteScalar writes the COUNT(*) result into mvccount through ref; because it
                // starts at 0, the method returns 0 if the call never assigns it.
                dbconn.ExecuteScalar(SQL, dbconn.dbTrans, ref mvccount, param);
                // Failures that DbConnect reports through ErrMsg instead of throwing are turned
                // into an exception here, so a non-empty message is never returned as a plain
                // count.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
            return mvccount;
        }
        /// <summary>
        /// Loads the records of Table TORMENEX_MVC by PROFILECODE.
        /// </summary>
        /// <param name="profile">Profile to load records for.</param>
        /// <param name="dbconn">DataBase Connection.</param>
        /// <returns>a table of TORMENEX_MVC records.</returns>
        public DataTable LoadTormenexMvcByProfileCode(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string SQL = @" SELECT * FROM TORMENEX_MVC  WHERE PROFILECODE = @PROFILECODE";
            SQL = SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                      {
                          { dbconn.ParamSyntax + "PROFILECODE", profile.Code}
                      };
            try
            {
                // Same ErrMsg check as the count method follows, so a reported failure throws
                // instead of returning an empty table.
                dbconn.FillTable(SQL, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns salary and NVC figures for the current career record of each active employee
        /// whose latest tenure code matches a 'T' row for the profile and whose category matches no
        /// 'C' row for it. Only companies that Companies_Countries links to both the profile and
        /// its country are included.
        /// </summary>
        public DataTable LoadEmployeeTORMENEXMvc(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // J picks, for each EMPLOYEE whose TERMINATION_STATUS is 'AC' or 'NH', the EMP_PROS
            // row with the latest PAY_EFFECTIVE_DATE, breaking ties by the higher CAREERID. For
            // example, two rows on the same latest date with careers 5 and 7 yield career 7.
            // TENURE_SERVICE comes from the EMPLOYMT row with the latest EFFECTIVE_DATE. Because l
            // is an inner join, two 'T' rows with one MVC_CODE return the employee twice. If any
            // 'C' row has a null MVC_CODE, NOT IN is never true and nothing is returned.
            string SQL = @"SELECT  EMP_NO, CAREERID, CATEGORY,
" + Query.Decrypt("OLD_SALARY",dbconn.IsEncrypt) + @" OLD_SALARY,
" + Query.Decrypt("NEW_SALARY",dbconn.IsEncrypt) + @" NEW_SALARY,
" + Query.Decrypt("NVCPERCENT",dbconn.IsEncrypt) + @" NVCPERCENT,
" + Query.Decrypt("NVC",dbconn.IsEncrypt) + @" NVC,
" + Query.Decrypt("NVCMAX",dbconn.IsEncrypt) + @" NVCMAX,
" + Query.Decrypt("NVCACCUM",dbconn.IsEncrypt) + @" NVCACCUM,
" + Query.Decrypt("AIPERCENT",dbconn.IsEncrypt) + @" AIPERCENT,
" + Query.Decrypt("ANNUALINC",dbconn.IsEncrypt) + @" ANNUALINC,
 K.COMPANYCODE
 FROM 
    (SELECT E.EMP_NO, P.CAREERID, P.CATEGORY, 
" + Query.Decrypt("P.OLD_SALARY",dbconn.IsEncrypt) + @" OLD_SALARY,
" + Query.Decrypt("P.NEW_SALARY",dbconn.IsEncrypt) + @" NEW_SALARY,
" + Query.Decrypt("P.NVCPERCENT",dbconn.IsEncrypt) + @" NVCPERCENT,
" + Query.Decrypt("P.NVC",dbconn.IsEncrypt) + @" NVC,
" + Query.Decrypt("P.NVCMAX",dbconn.IsEncrypt) + @" NVCMAX,
" + Query.Decrypt("P.NVCACCUM",dbconn.IsEncrypt) + @" NVCACCUM,
" + Query.Decrypt("P.AIPERCENT",dbconn.IsEncrypt) + @" AIPERCENT,
" + Query.Decrypt("P.ANNUALINC",dbconn.IsEncrypt) + @" ANNUALINC,
    P.COMPANYCODE,
         (SELECT TOP 1 M.TENURE_SERV 
          FROM EMPLOYMT M 
          WHERE M.EMP_NO=E.EMP_NO 
          ORDER BY M.EFFECTIVE_DATE DESC) 
     AS TENURE_SERVICE 
     FROM EMPLOYEE E 
     INNER JOIN EMP_PROS P ON P.EMP_NO = E.EMP_NO 
     WHERE P.CAREERID IN 
          (SELECT (SELECT TOP 1 CAREERID FROM EMP_PROS Y 
          WHERE X.EMP_NO=Y.EMP_NO 
          ORDER BY Y.PAY_EFFECTIVE_DATE DESC,Y.CAREERID DESC) 
     AS CAREERID 
     FROM  EMPLOYEE X 
     WHERE X.EMP_NO=E.EMP_NO  AND X.TERMINATION_STATUS IN ('AC', 'NH')))
 AS J INNER JOIN 
 (SELECT CompanyCode,PROFILECODE FROM Companies_Countries WHERE COUNTRY =@COUNTRY AND PROFILECODE =@PROFILECODE)
 AS K ON J.COMPANYCODE = K.COMPANYCODE INNER JOIN 
 (SELECT MVC_CODE FROM TORMENEX_MVC WHERE CODETYPE = 'T' AND PROFILECODE =@PROFILECODE)
 AS l on J.TENURE_SERVICE=l.MVC_CODE  WHERE J.CATEGORY NOT IN 
 (SELECT MVC_CODE FROM TORMENEX_MVC WHERE CODETYPE = 'C' AND PROFILECODE =@PROFILECODE)";
             // PROFILECODE appears three times in the text and COUNTRY once; after the rewrite,
             // each occurrence binds by name to one of the two dictionary entries.
             SQL = SQL.Replace("@", dbconn.ParamSyntax);
             param = new Dictionary<string, object>
                      {
                          { dbconn.ParamSyntax + "PROFILECODE",profile.Code},
                          { dbconn.ParamSyntax + "COUNTRY", profile.Country.Code}
                      };
            try
            {
                // Unlike the two profile-code readers above, ErrMsg is not inspected here, so the
                // caller receives whatever FillTable left in dt.
                dbconn.FillTable(SQL, dbconn.dbTrans, dt, param);
            }
            catch (Exception e)
            {
                throw e;
            }

            return dt;
        }

        /// <summary>
        /// Has the same salary and NVC columns as LoadEmployeeTORMENEXMvc but no COMPANYCODE, no
        /// termination-status filter and no TORMENEX_MVC filter. Every employee of a company linked
        /// to the profile and country is returned. The latest EMP_PROS row is chosen by
        /// PAY_EFFECTIVE_DATE alone, with no CAREERID tie-break.
        /// </summary>
        public DataTable LoadEmployeeGlobalMVC(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Query.Decrypt builds each column's select expression according to dbconn.IsEncrypt,
            // once inside J on the P. column and again in the outer select on J's alias. Each
            // expression is aliased back to the bare name, so callers find OLD_SALARY, NVC and the
            // rest under fixed column names.
            string SQL = @"SELECT EMP_NO, CAREERID, CATEGORY,
" + Query.Decrypt("OLD_SALARY",dbconn.IsEncrypt) + @" OLD_SALARY,
" + Query.Decrypt("NEW_SALARY",dbconn.IsEncrypt) + @" NEW_SALARY,
" + Query.Decrypt("NVCPERCENT",dbconn.IsEncrypt) + @" NVCPERCENT,
" + Query.Decrypt("NVC",dbconn.IsEncrypt) + @" NVC,
" + Query.Decrypt("NVCMAX",dbconn.IsEncrypt) + @" NVCMAX,
" + Query.Decrypt("NVCACCUM",dbconn.IsEncrypt) + @" NVCACCUM,
" + Query.Decrypt("AIPERCENT",dbconn.IsEncrypt) + @" AIPERCENT,
" + Query.Decrypt("ANNUALINC",dbconn.IsEncrypt) + @" ANNUALINC FROM      (SELECT E.EMP_NO, P.CAREERID, P.CATEGORY,
" + Query.Decrypt("P.OLD_SALARY",dbconn.IsEncrypt) + @" OLD_SALARY,
" + Query.Decrypt("P.NEW_SALARY",dbconn.IsEncrypt) + @" NEW_SALARY,
" + Query.Decrypt("P.NVCPERCENT",dbconn.IsEncrypt) + @" NVCPERCENT,
" + Query.Decrypt("P.NVC",dbconn.IsEncrypt) + @" NVC,
" + Query.Decrypt("P.NVCMAX",dbconn.IsEncrypt) + @" NVCMAX,
" + Query.Decrypt("P.NVCACCUM",dbconn.IsEncrypt) + @" NVCACCUM,
" + Query.Decrypt("P.AIPERCENT",dbconn.IsEncrypt) + @" AIPERCENT,
" + Query.Decrypt("P.ANNUALINC",dbconn.IsEncrypt) + @" ANNUALINC,      P.COMPANYCODE,         (SELECT TOP 1 M.TENURE_SERV FROM EMPLOYMT M WHERE M.EMP_NO=E.EMP_NO ORDER BY M.EFFECTIVE_DATE DESC) AS TENURE_SERVICE       FROM EMPLOYEE E INNER JOIN EMP_PROS P ON P.EMP_NO = E.EMP_NO WHERE P.CAREERID IN          (SELECT                (SELECT TOP 1 CAREERID FROM EMP_PROS Y WHERE X.EMP_NO=Y.EMP_NO ORDER BY Y.PAY_EFFECTIVE_DATE DESC)            AS CAREERID FROM EMPLOYEE X WHERE X.EMP_NO=E.EMP_NO)     ) AS J INNER JOIN  (SELECT CompanyCode,PROFILECODE FROM Companies_Countries WHERE COUNTRY = @COUNTRY AND PROFILECODE = @PROFILECODE)   AS K ON J.COMPANYCODE = K.COMPANYCODE ";
            // Here PROFILECODE and COUNTRY each appear once, both in the Companies_Countries
            // subquery.
            SQL = SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                      {
                          { dbconn.ParamSyntax + "PROFILECODE",profile.Code},
                          { dbconn.ParamSyntax + "COUNTRY", profile.Country.Code}
                      };
            try
            {
                dbconn.FillTable(SQL, dbconn.dbTrans, dt, param);
            }
            catch (Exception e)
            {
                throw e;
            }


            return dt;
        }

        /// <summary>
        /// Keeps an employee only if the latest tenure code is among the profile's 'T' codes and
        /// the category is among its 'C' codes, which is the reverse of the category test in
        /// LoadEmployeeTORMENEXMvc. It adds INCREMENT_AMT and an MVC_AMT looked up from the 'C' row
        /// whose MVC_CODE equals the category.
        /// </summary>
        public DataTable LoadEmployeeKFCMVC(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The tenure and category tests use IN against TORMENEX_MVC instead of joins, so
            // duplicate codes there do not duplicate employees. The MVC_AMT lookup is TOP 1
            // without ORDER BY, so when a category has several 'C' rows for the profile, the query
            // does not define which amount is used.
            string SQL = @"SELECT EMP_NO, CAREERID, CATEGORY, J.MVC_AMT,
" + Query.Decrypt("OLD_SALARY", dbconn.IsEncrypt) + @" OLD_SALARY,
" + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + @" NEW_SALARY,
" + Query.Decrypt("INCREMENT_AMT", dbconn.IsEncrypt) + @" INCREMENT_AMT,
" + Query.Decrypt("NVCPERCENT", dbconn.IsEncrypt) + @" NVCPERCENT,
" + Query.Decrypt("NVC", dbconn.IsEncrypt) + @" NVC,
" + Query.Decrypt("NVCMAX", dbconn.IsEncrypt) + @" NVCMAX,
" + Query.Decrypt("NVCACCUM", dbconn.IsEncrypt) + @" NVCACCUM,
" + Query.Decrypt("AIPERCENT", dbconn.IsEncrypt) + @" AIPERCENT,
" + Query.Decrypt("ANNUALINC", dbconn.IsEncrypt) + @" ANNUALINC
  FROM 
 (SELECT * FROM (SELECT E.EMP_NO, P.CAREERID, P.CATEGORY, 
" + Query.Decrypt("P.OLD_SALARY", dbconn.IsEncrypt) + @" OLD_SALARY,
" + Query.Decrypt("P.NEW_SALARY", dbconn.IsEncrypt) + @" NEW_SALARY,
" + Query.Decrypt("P.INCREMENT_AMT", dbconn.IsEncrypt) + @" INCREMENT_AMT,
" + Query.Decrypt("P.NVCPERCENT", dbconn.IsEncrypt) + @" NVCPERCENT,
" + Query.Decrypt("P.NVC", dbconn.IsEncrypt) + @" NVC,
" + Query.Decrypt("P.NVCMAX", dbconn.IsEncrypt) + @" NVCMAX,
" + Query.Decrypt("P.NVCACCUM", dbconn.IsEncrypt) + @" NVCACCUM,
" + Query.Decrypt("P.AIPERCENT", dbconn.IsEncrypt) + @" AIPERCENT,
" + Query.Decrypt("P.ANNUALINC", dbconn.IsEncrypt) + @" ANNUALINC,
 P.COMPANYCODE,
 (SELECT TOP 1 M.TENURE_SERV FROM EMPLOYMT M WHERE M.EMP_NO=E.EMP_NO ORDER BY M.EFFECTIVE_DATE DESC) AS TENURE_SERVICE,
         (SELECT TOP 1 MVC_AMT 
          FROM TORMENEX_MVC K WHERE K.MVC_CODE=P.CATEGORY AND K.CODETYPE = 'C' AND K.PROFILECODE =@PROFILECODE) MVC_AMT 
          FROM EMPLOYEE E 
 INNER JOIN EMP_PROS P ON P.EMP_NO = E.EMP_NO  WHERE P.CAREERID IN
 (SELECT 
      (SELECT TOP 1 CAREERID 
       FROM EMP_PROS Y WHERE X.EMP_NO=Y.EMP_NO ORDER BY Y.PAY_EFFECTIVE_DATE DESC,Y.CAREERID DESC) AS CAREERID 
       FROM EMPLOYEE X WHERE X.EMP_NO=E.EMP_NO  AND X.TERMINATION_STATUS IN ('AC', 'NH')))AS X WHERE X.TENURE_SERVICE IN
       (SELECT MVC_CODE FROM TORMENEX_MVC WHERE CODETYPE = 'T' AND PROFILECODE =@PROFILECODE)AND X.CATEGORY IN
       (SELECT MVC_CODE FROM TORMENEX_MVC WHERE CODETYPE = 'C' AND PROFILECODE =@PROFILECODE) ) AS J INNER JOIN
  (SELECT CompanyCode,PROFILECODE FROM Companies_Countries WHERE COUNTRY =@COUNTRY AND PROFILECODE =@PROFILECODE) 
   AS K ON J.COMPANYCODE = K.COMPANYCODE ";
            // PROFILECODE appears four times: in the amount lookup, the 'T' list, the 'C' list and
            // the company join. All four bind to the one dictionary entry.
            SQL = SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                      {
                          { dbconn.ParamSyntax + "PROFILECODE",profile.Code},
                          { dbconn.ParamSyntax + "COUNTRY", profile.Country.Code}
                      };
            try
            {
                dbconn.FillTable(SQL, dbconn.dbTrans, dt, param);
            }
            catch (Exception e)
            {
                throw e;
            }


            return dt;
        }

        /// <summary>
        /// Lists MVC_CODE and MVC_AMT for one profile and CODETYPE together with the profile's
        /// PROFILEDESC. Because of the inner join, nothing comes back when PAYPARA1 has no row for
        /// the profile, and each TORMENEX_MVC row repeats once per matching PAYPARA1 row.
        /// </summary>
        public DataTable LoadCodeandAmountandProfileDesc(MvcNew mvcnew, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string SQL = "SELECT P.MVC_CODE,P.MVC_AMT,pp.PROFILEDESC FROM TORMENEX_MVC p INNER JOIN PAYPARA1 pp ON p.PROFILECODE = pp.PROFILECODE WHERE p.PROFILECODE=@PROFILECODE AND p.CODETYPE=@CODETYPE";
            // Here the dictionary is built before the @ rewrite. The order makes no difference
            // because the keys are made from ParamSyntax directly and never pass through Replace.
            param = new Dictionary<string, Object>
                      {
                          { dbconn.ParamSyntax + "CODETYPE",mvcnew.Type},
                          { dbconn.ParamSyntax + "PROFILECODE", mvcnew.Profile.Code}
                      };
            SQL = SQL.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(SQL, dbconn.dbTrans, dt, param);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns every active CODE row in category 'TEN' with MVC_AMT from the profile's 'T' row
        /// for the same code. MVC_AMT is NULL when the profile has no such row, so codes without a
        /// stored amount still appear.
        /// </summary>
        public DataTable LoadIsMvc(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The correlated subquery is used as a single value: with no matching row it yields
            // NULL, and with two 'T' rows for one code and profile the database raises an error
            // instead of choosing one.
            string SQL = @" SELECT CODE,[DESC], 
 (SELECT MVC_AMT FROM TORMENEX_MVC WHERE CODE.CODE = TORMENEX_MVC.MVC_CODE AND TORMENEX_MVC.CODETYPE = 'T' AND PROFILECODE = @PROFILECODE )MVC_AMT 
 FROM CODE
 WHERE CATEGORY = 'TEN' AND ISACTIVE = 1 ";
            param = new Dictionary<string, object>
                      {
                          { dbconn.ParamSyntax +"PROFILECODE",profile.Code}
                      };
            SQL = SQL.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(SQL, dbconn.dbTrans, dt, param);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Has the same shape as LoadIsMvc, listing active category 'CAT' codes paired with the
        /// profile's CODETYPE 'C' amounts. These are the rows that LoadEmployeeKFCMVC reads its
        /// MVC_AMT from.
        /// </summary>
        public DataTable LoadMvcAmount(Profile profile, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string SQL = @" SELECT CODE,[DESC], 
 (SELECT MVC_AMT FROM TORMENEX_MVC WHERE CODE.CODE = TORMENEX_MVC.MVC_CODE AND TORMENEX_MVC.CODETYPE = 'C' AND PROFILECODE = @PROFILECODE )MVC_AMT 
 FROM CODE
 WHERE CATEGORY = 'CAT' AND ISACTIVE = 1 ";
            SQL = SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                      {
                          { dbconn.ParamSyntax + "PROFILECODE", profile.Code}
                      };
            try
            {
                // A code with no 'C' row for the profile still returns a row, with MVC_AMT NULL,
                // because the amount comes from a subquery and not from a join.
                dbconn.FillTable(SQL, dbconn.dbTrans, dt, param);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
            return dt;
        }
    }
}
