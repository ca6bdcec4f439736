/*
 * Maintains SUNSET_SETUP rows, keyed by AUTOID, each pairing an allowance code with an employment
 * type, scheme, tier and amount. Load and LoadByID return raw rows, and LoadWithDesc adds readable
 * scheme and allowance text for a year. Insert, UpdateByID and DeleteByAutoID change rows.
 * ChekDuplicate counts rows that share the four descriptive keys, so a caller can test before
 * saving. Every method except Load rewrites '@' placeholders to dbconn.ParamSyntax and binds
 * prefixed keys. All of them run in dbconn.dbTrans and throw when DbConnect leaves a non-blank
 * ErrMsg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class SunsetPackageDAL
    {
        Dictionary<string, object> param;
        public const string tablename = "SUNSET_SETUP";
        public SunsetPackageDAL()
        { }
        /// <summary>
        /// Returns every row unfiltered. The query has no placeholders, so FillTable is called
        /// without parameters and the finally block only clears param.
        /// </summary>
        public DataTable Load(DbConnect dbconn)
        {
            DataTable dbvalue = new DataTable();
            string strQuery = @"Select
*
From SUNSET_SETUP";
            try
            {
                dbconn.FillTable(strQuery, dbconn.dbTrans, dbvalue);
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
            return dbvalue;
        }

        /// <summary>
        /// Years only chooses which ALLOWNCE row names each allowance. Rows whose code has no
        /// allowance for that year get a NULL ALLOW_DESC.
        /// </summary>
        public DataTable LoadWithDesc(string Years, DbConnect dbconn)
        {
            DataTable dbvalue = new DataTable();
            // SCHEME 'L' becomes 'Local', 'F' becomes 'Foreigner', and any other value becomes
            // NULL. ALLOW_DESC joins the description and the code: for example, description 'Meal'
            // with code 'M1' gives 'Meal [M1]'. RTRIM strips trailing spaces from the code and
            // from the whole result.
            string strQuery = @"SELECT *, 
 CASE WHEN SCHEME ='L' THEN 'Local' 
 	 WHEN SCHEME ='F' THEN 'Foreigner' 
 	 END SCHEME_DESC, 
 (SELECT RTRIM([DESC]+' ['+RTRIM(SUNSET_SETUP.ALLOW_CODE)+']')  FROM ALLOWNCE WHERE ALLOW_CODE=SUNSET_SETUP.ALLOW_CODE AND [YEAR]=@YEAR) ALLOW_DESC 
  FROM SUNSET_SETUP";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "YEAR", Years }
            };
            try
            {
                dbconn.FillTable(strQuery, dbconn.dbTrans, dbvalue, param);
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
            return dbvalue;
        }

        /// <summary>
        /// Adds one row without an AUTOID and without any duplicate check of its own. ChekDuplicate
        /// is the separate call for testing whether a combination already exists.
        /// </summary>
        public void Insert(Sunset obj, DbConnect dbconn)
        {
            Employee employee = new Employee();
            string strQuery = "INSERT INTO SUNSET_SETUP" +
                              @" (   ALLOW_CODE, 
                                     EMPLOYMENT_TYPE, 
                                     SCHEME, 
                                     TIER, 
                                     AMOUNT
                                 ) 
                               VALUES  ( @ALLOW_CODE, 
                                           @EMPLOYMENT_TYPE, 
                                           @SCHEME, 
                                           @TIER, 
                                           @AMOUNT
                                         ) ";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
               { dbconn.ParamSyntax + "ALLOW_CODE", obj.ALLOW_CODE },
               { dbconn.ParamSyntax + "EMPLOYMENT_TYPE", obj.EMPLOYMENT_TYPE },
               { dbconn.ParamSyntax + "SCHEME", obj.SCHEME },
               { dbconn.ParamSyntax + "TIER", obj.TIER },
               { dbconn.ParamSyntax + "AMOUNT", obj.AMOUNT }, };
            try
            {
                dbconn.ExecuteNonQuery(strQuery, dbconn.dbTrans, param);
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
        /// Overwrites all five data columns of the row with obj.AUTOID. An unknown AUTOID changes
        /// nothing and raises no error.
        /// </summary>
        public void UpdateByID(Sunset obj, DbConnect dbconn)
        {
            string strQuery = @"UPDATE [dbo].[SUNSET_SETUP] 
   SET [ALLOW_CODE] = @ALLOW_CODE
      ,[EMPLOYMENT_TYPE]= @EMPLOYMENT_TYPE 
      ,[SCHEME] = @SCHEME 
      ,[TIER] = @TIER 
      ,[AMOUNT] = @AMOUNT 
 WHERE AUTOID=@AUTOID ";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
                 { dbconn.ParamSyntax + "AUTOID", obj.AUTOID }, 
               { dbconn.ParamSyntax + "ALLOW_CODE", obj.ALLOW_CODE },
               { dbconn.ParamSyntax + "EMPLOYMENT_TYPE", obj.EMPLOYMENT_TYPE },
               { dbconn.ParamSyntax + "SCHEME", obj.SCHEME },
               { dbconn.ParamSyntax + "TIER", obj.TIER },
               { dbconn.ParamSyntax + "AMOUNT", obj.AMOUNT }, };
                         
            try
            {
                dbconn.ExecuteNonQuery(strQuery, dbconn.dbTrans, param);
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
        /// Deletes the row with the given AUTOID; a missing row is not treated as an error.
        /// </summary>
        public void DeleteByAutoID(int ID, DbConnect dbconn)
        {
            string strQuery = @"DELETE
FROM SUNSET_SETUP
WHERE
[AUTOID] = @AUTOID ";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
               { dbconn.ParamSyntax + "AUTOID", ID} };
            try
            {
                dbconn.ExecuteNonQuery(strQuery, dbconn.dbTrans, param);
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
        /// Counts rows matching ALLOW_CODE, EMPLOYMENT_TYPE, SCHEME and TIER while ignoring AMOUNT,
        /// so two rows that differ only in amount count as duplicates. The result is 0 when the
        /// combination is new. During an edit the row being edited is counted too, since AUTOID is
        /// not excluded.
        /// </summary>
        public int ChekDuplicate(Sunset obj, DbConnect dbconn)
        {
            int dbvalue = 0;
            string strQuery = @"SELECT COUNT(AUTOID) FROM SUNSET_SETUP WHERE ALLOW_CODE=@ALLOW_CODE  AND EMPLOYMENT_TYPE=@EMPLOYMENT_TYPE AND SCHEME=@SCHEME AND TIER=@TIER ";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{
               { dbconn.ParamSyntax + "ALLOW_CODE", obj.ALLOW_CODE },
               { dbconn.ParamSyntax + "EMPLOYMENT_TYPE", obj.EMPLOYMENT_TYPE },
               { dbconn.ParamSyntax + "SCHEME", obj.SCHEME },
               { dbconn.ParamSyntax + "TIER", obj.TIER },};
            DataTable dt = new DataTable();
            try
            {
                // The count arrives in dbvalue through the ref argument rather than as a return
                // value.
                dbconn.ExecuteScalar(strQuery, dbconn.dbTrans, ref dbvalue, param);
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
            return dbvalue;
        }
        /// <summary>
        /// Returns the row with this AUTOID, or an empty table if there is none. Here the
        /// placeholder rewrite and binding sit inside the try, which changes nothing because the
        /// catch only rethrows.
        /// </summary>
        public DataTable LoadByID(int ID, DbConnect dbconn)
        {
            DataTable dbvalue = new DataTable();
            string strQuery = @"Select
*
From SUNSET_SETUP where AUTOID=@AUTOID";
            try
            {

                strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "AUTOID", ID},

                };
                dbconn.FillTable(strQuery, dbconn.dbTrans, dbvalue, param);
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
            return dbvalue;
        }
    }

}
