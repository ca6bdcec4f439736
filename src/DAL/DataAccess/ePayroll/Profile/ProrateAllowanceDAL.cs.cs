/*
 * Reads and writes PPARA_PR rows, each tying a prorate code to a profile code with a set of flags
 * and five OTH values. Every method follows the same path. It writes SQL with @ placeholders and
 * swaps each @ for dbconn.ParamSyntax. It then fills the shared param field with keys built from
 * that same prefix and passes both to DbConnect along with dbconn.dbTrans. A non-blank
 * dbconn.ErrMsg after the call is rethrown as an Exception, and param is reset to null in finally.
 * Because param is an instance field, two calls running at once on one instance would overwrite
 * each other's parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class ProrateAllowanceDAL
    {
        /// <summary>
        /// Holds only the parameters of the call in progress; each method assigns a fresh
        /// dictionary before executing and sets it back to null in finally.
        /// </summary>
        private Dictionary<string, object> param = null;
                
        public const string tablename = "PPARA_PR";

        public ProrateAllowanceDAL()
        { }
             /// <summary>
             /// Writes a full row, taking PRORATE_CODE from allowance.Prorate and PROFILECODE from
             /// allowance.Profile.Code, so allowance.Profile must be set or building the dictionary
             /// throws before any SQL runs.
             /// </summary>
             public void InsertPA(Allowance allowance, DbConnect dbconn)
        {
            string strSql = @"INSERT INTO PPARA_PR
 ([PRORATE_CODE],[IS_NPL],[IS_ABSENT],[IS_ANL],[IS_SIC],[IS_NSP],[OTH1],[OTH2],[OTH3],[OTH4],[OTH5],[PROFILECODE])
 Values( 
 @PRORATE_CODE,@IS_NPL,@IS_ABSENT,@IS_ANL,@IS_SIC,@IS_NSP,@OTH1,@OTH2,@OTH3,@OTH4,@OTH5,@PROFILECODE
 ) ";
            // Every @ becomes the connection's marker and the keys carry the same prefix, so with
            // a marker of ":" the text @IS_NPL becomes :IS_NPL and matches the key ":IS_NPL".
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "PRORATE_CODE",allowance.Prorate},
                {dbconn.ParamSyntax + "IS_NPL",allowance.NPL},
                {dbconn.ParamSyntax + "IS_ABSENT",allowance.Absent},
                {dbconn.ParamSyntax + "IS_ANL",allowance.ANL},
                {dbconn.ParamSyntax + "IS_SIC",allowance.Sic},
                {dbconn.ParamSyntax + "IS_NSP",allowance.NSP},
                {dbconn.ParamSyntax + "OTH1",allowance.Other1},
                {dbconn.ParamSyntax + "OTH2",allowance.Other2},
                {dbconn.ParamSyntax + "OTH3",allowance.Other3},
                {dbconn.ParamSyntax + "OTH4",allowance.Other4},
                {dbconn.ParamSyntax + "OTH5",allowance.Other5},
                {dbconn.ParamSyntax + "PROFILECODE",allowance.Profile.Code}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                // The return value of ExecuteNonQuery is not inspected; a non-blank ErrMsg is the
                // only failure signal checked here, and its trimmed text becomes the exception
                // message.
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
        /// Writes a minimal row from a profile, taking PRORATE_CODE from profile.Allowance.Code
        /// rather than a Prorate property as InsertPA does; IS_ANL, IS_SIC, IS_NSP and OTH1 to OTH5
        /// are omitted, so they get whatever the table supplies for omitted columns.
        /// </summary>
        public void Insert(Profile profile, DbConnect dbconn)
        {
            string strSql = @"INSERT INTO PPARA_PR
 ([PRORATE_CODE],[IS_NPL],[IS_ABSENT],[PROFILECODE])
 Values( 
 @PRORATE_CODE,@IS_NPL,@IS_ABSENT,@PROFILECODE
 ) ";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "PRORATE_CODE",profile.Allowance.Code},
                {dbconn.ParamSyntax + "IS_NPL",profile.Allowance.NPL},
                {dbconn.ParamSyntax + "IS_ABSENT",profile.Allowance.Absent},
                {dbconn.ParamSyntax + "PROFILECODE",profile.Code}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Finds the row by allowance.AutoID and overwrites its prorate code, flags and OTH values;
        /// PROFILECODE is not in the SET list, so the row stays with the profile it was inserted
        /// under, and an ID with no row changes nothing without raising an error here.
        /// </summary>
        public void UpdatePA(Allowance allowance, DbConnect dbconn)
        {
            string strSql = @"UPDATE PPARA_PR
 SET  [IS_NPL] = @IS_NPL,
      [PRORATE_CODE]  = @PRORATE_CODE,
      [IS_ABSENT] = @IS_ABSENT,
      [IS_ANL] = @IS_ANL,
      [IS_SIC] = @IS_SIC,
      [IS_NSP] = @IS_NSP,
      [OTH1] = @OTH1,
      [OTH2] = @OTH2,
      [OTH3] = @OTH3,
      [OTH4] = @OTH4,
      [OTH5] = @OTH5
 WHERE[ID]= @ID";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
                       
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "IS_NPL",allowance.NPL},
                {dbconn.ParamSyntax + "IS_ABSENT",allowance.Absent},
                {dbconn.ParamSyntax + "IS_ANL",allowance.ANL},
                {dbconn.ParamSyntax + "IS_SIC",allowance.Sic},
                {dbconn.ParamSyntax + "IS_NSP",allowance.NSP},
                {dbconn.ParamSyntax + "OTH1",allowance.Other1},
                {dbconn.ParamSyntax + "OTH2",allowance.Other2},
                {dbconn.ParamSyntax + "OTH3",allowance.Other3},
                {dbconn.ParamSyntax + "OTH4",allowance.Other4},
                {dbconn.ParamSyntax + "OTH5",allowance.Other5},
                {dbconn.ParamSyntax + "PRORATE_CODE",allowance.Prorate},
                {dbconn.ParamSyntax + "ID",allowance.AutoID}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Delete From PPARA_PR
        /// </summary>
        /// <returns>return true of false</returns>
        public void Delete(Allowance allowance, DbConnect dbconn)
        {
            // Matches on PRORATE_CODE alone, so every row carrying allowance.Code is removed
            // across all profiles; a code used by three profiles loses all three rows.
            string strSql = "DELETE FROM PPARA_PR WHERE PRORATE_CODE = @CODE";
                    strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                 {
                    {dbconn.ParamSyntax + "CODE",allowance.Code}
                };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Counts PPARA_PR rows for profile.Code that also have a PAYPARA1 row with the same
        /// PROFILECODE, because the inner join drops rows without one. With two PPARA_PR rows and
        /// the profile listed once in PAYPARA1 the count is 2; if it is missing from PAYPARA1 the
        /// count is 0; if it is listed twice the count is 4.
        /// </summary>
        public int GetRowCountByCode(Profile profile, DbConnect dbconn)
        {            
            DataTable Model = new DataTable();
            int count = 0;
            string strSql = @"SELECT COUNT(*) AS PCOUNT FROM (SELECT p.*,pp.PROFILEDESC  FROM PPARA_PR p 
 INNER JOIN PAYPARA1 pp ON p.PROFILECODE = pp.PROFILECODE 
 WHERE p.PROFILECODE= @PROFILECODE)C";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>                        
            {            
                {dbconn.ParamSyntax+"PROFILECODE",profile.Code}                               
            };
            try
            {
                // count is passed by reference and starts at 0, so 0 is returned if the call
                // leaves it unchanged.
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref count, param);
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
            return count;
        }

        /// <summary>
        /// Count By Code
        /// </summary>
        /// <returns></returns>
        public int CountByAllowanceCode(Allowance allowance, DbConnect dbconn)
        {
            int count = 0;
            DataTable Model = new DataTable();
            // Counts rows in every profile that use allowance.Code as their prorate code, which is
            // exactly the set Delete would remove for the same allowance.
            string strSql = "SELECT COUNT(*) FROM PPARA_PR WHERE PRORATE_CODE=@PRORATE_CODE";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
                        
            param = new Dictionary<string, object>
                  {
                    {dbconn.ParamSyntax + "PRORATE_CODE",allowance.Code}
                    };                        
          
            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref count, param);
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
            return count;
        }

        /// <summary>
        /// Load By Profile Code
        /// </summary>
        /// <returns></returns>
        public DataTable LoadByRowRange(Profile profile, DbConnect dbconn)
        {
            DataTable Model = new DataTable();
            param = new Dictionary<string, object>                       
                  {           
                    {dbconn.ParamSyntax + "PROFILECODE",profile.Code}                                                              
                    };
            // Returns all columns of every row for profile.Code with no range or paging applied;
            // param is built before the SQL text here, which works because the keys do not depend
            // on the string.
            string strSql = " SELECT * FROM PPARA_PR WHERE PROFILECODE = @PROFILECODE";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, Model, param);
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
            return Model;
        }



        public DataTable GetDataByID(Allowance obj, DbConnect dbconn)
        {
            DataTable Model = new DataTable();
            param = new Dictionary<string, object>{

                {dbconn.ParamSyntax+ "ID",obj.AutoID},
            };

            // Selects by ID, the same key UpdatePA writes to, so callers should check Rows.Count
            // rather than assume exactly one row.
            string strSql = "SELECT * FROM PPARA_PR WHERE ID=@ID";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, Model, param);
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
            return Model;
        }
    }
}
