/*
 * Reads and writes rows of the ALLOW_MAP table, which ties an employee type and a pay type to an
 * allowance code with an effective window, an allowance type and an amount. Every method writes
 * its SQL with '@' placeholders and rewrites them to the connection's ParamSyntax. It fills the
 * shared param dictionary with keys carrying the same prefix and runs the statement on the
 * caller's DbConnect inside its current dbTrans. DbConnect reports failure through ErrMsg, so each
 * method turns a non-blank ErrMsg into an exception and clears param in its finally block. The two
 * list queries attach the allowance description for a given year through a correlated subquery on
 * ALLOWNCE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class AllowMappingDAL
    {
        /// <summary>
        /// Scratch parameter set that every method rebuilds and sets back to null in its finally
        /// block, so it carries nothing from one call to the next.
        /// </summary>
        Dictionary<string, object> param;
        /// <summary>
        /// Table name exposed to callers; the queries below spell ALLOW_MAP out literally rather
        /// than reading this constant.
        /// </summary>
        public const string tablename = "ALLOW_MAP";
        public AllowMappingDAL()
        { }

        /// <summary>
        /// Inserts one mapping and returns 0. Any database failure is rethrown, so the value
        /// assigned in the catch block never reaches the caller. ID is not in the column list, so
        /// the caller does not supply it.
        /// </summary>
        public int Insert(AllowMapping obj, DbConnect dbconn)
        {
            int dbvalue = 0;
            string strQuery = "INSERT INTO ALLOW_MAP" +
                              @" ( EMPTYPE, 
                                     PAYTYPE, 
                                     ALLOW_CODE, 
                                     EFFDATE,
                                     ENDDATE,
                                     ALLOWTYPE,AMOUNT 
                                 ) 
                               VALUES  ( @EMPTYPE, 
                                           @PAYTYPE, 
                                           @ALLOW_CODE, 
                                           @EFFDATE,
                                           @ENDDATE, 
                                           @ALLOWTYPE, 
                                           @AMOUNT 
                                         ) ";
            // Swaps every '@' for the provider's prefix, so the statement text must not hold a
            // literal '@' of its own. For example, with a ParamSyntax of ':' the placeholder
            // @EMPTYPE becomes :EMPTYPE, which matches the key built below.
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
               { dbconn.ParamSyntax + "EMPTYPE", obj.EMPTYPE },
               { dbconn.ParamSyntax + "PAYTYPE", obj.PAYTYPE },
               { dbconn.ParamSyntax + "ALLOW_CODE", obj.ALLOW_CODE },
               { dbconn.ParamSyntax + "ALLOWTYPE", obj.ALLOWTYPE },
               { dbconn.ParamSyntax + "AMOUNT", obj.AMOUNT },
            };
            // An unset DateTime (default, which is DateTime.MinValue) is stored as NULL instead of
            // that value. EFFDATE and ENDDATE are checked separately, so either one can be null on
            // its own.
            if (obj.EFFDATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", obj.EFFDATE);
            }
            if (obj.ENDDATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", obj.ENDDATE);
            }
            try
            {
                dbconn.ExecuteNonQuery(strQuery, dbconn.dbTrans, param);
                // DbConnect signals errors by setting ErrMsg rather than throwing. After Trim, a
                // message made only of whitespace counts as success.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbvalue = 1;
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dbvalue;
        }

        /// <summary>
        /// Overwrites every column of the row whose ID matches obj.ID. An ID with no row changes
        /// nothing and raises no error, since only ErrMsg is checked.
        /// </summary>
        public void Update(AllowMapping obj, DbConnect dbconn)
        {
            string strQuery = "Update ALLOW_MAP Set EMPTYPE=@EMPTYPE,PAYTYPE=@PAYTYPE,ALLOW_CODE=@ALLOW_CODE,EFFDATE=@EFFDATE,ENDDATE=@ENDDATE,ALLOWTYPE=@ALLOWTYPE, AMOUNT=@AMOUNT where ID=@ID ";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
               { dbconn.ParamSyntax + "EMPTYPE", obj.EMPTYPE },
               { dbconn.ParamSyntax + "PAYTYPE", obj.PAYTYPE },
               { dbconn.ParamSyntax + "ALLOW_CODE", obj.ALLOW_CODE },
               { dbconn.ParamSyntax + "ALLOWTYPE", obj.ALLOWTYPE },
               { dbconn.ParamSyntax + "AMOUNT", obj.AMOUNT },
               { dbconn.ParamSyntax + "ID", obj.ID },
            };
            // Follows the same null-date rule as Insert, so passing default(DateTime) clears a
            // stored date.
            if (obj.EFFDATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", obj.EFFDATE);
            }
            if (obj.ENDDATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", obj.ENDDATE);
            }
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
        /// Deletes the rows whose ID equals the argument; a missing ID is not treated as an error.
        /// </summary>
        public void Delete(int ID, DbConnect dbconn)
        {
            string strQuery = @"
 DELETE FROM ALLOW_MAP WHERE ID=@ID";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
               { dbconn.ParamSyntax + "ID", ID }
            };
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
        /// Returns the mappings for one employee type and one pay type. Year filters no rows: it
        /// only picks which ALLOWNCE row supplies ALLOW_DESC, which is NULL when the allowance code
        /// has no entry for that year.
        /// </summary>
        public DataTable LoadByEmpTypeAndPayType(string EmpType, string PayType, string Year, DbConnect dbconn)
        {
            DataTable dbvalue = new DataTable();
            // The correlated subquery has to yield at most one row per code and year, otherwise
            // SQL Server raises an error for the whole query.
            string strQuery = @"SELECT A.EMPTYPE,A.PAYTYPE,A.ALLOW_CODE,A.EFFDATE,A.ENDDATE,A.ALLOWTYPE,A.AMOUNT,A.ID, 
 (SELECT UPPER(AC.[DESC]) FROM ALLOWNCE AC WHERE AC.ALLOW_CODE= A.ALLOW_CODE AND AC.[YEAR]=@YEAR) ALLOW_DESC 
 FROM ALLOW_MAP A WHERE EMPTYPE = @EMPTYPE AND PAYTYPE=@PAYTYPE";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PAYTYPE", PayType },
                { dbconn.ParamSyntax + "EMPTYPE", EmpType },
                { dbconn.ParamSyntax + "YEAR", Year },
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
        /// Returns all ALLOW_MAP columns for the given ID as a table, which is empty rather than
        /// null when no row matches.
        /// </summary>
        public DataTable LoadByID(int ID, DbConnect dbconn)
        {
            DataTable dbvalue = new DataTable();
            string strQuery = @"SELECT * FROM ALLOW_MAP WHERE ID=@ID";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "ID", ID },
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
        /// Lists every mapping regardless of type and adds display text. EMPTYPE and PAYTYPE are
        /// described from the CODE table under categories 'TEN' and 'PAT', and Year again only
        /// selects the allowance description.
        /// </summary>
        public DataTable LoadAll(string Year, DbConnect dbconn)
        {
            DataTable dbvalue = new DataTable();
            // ALLOWTYPE comes back translated: 'A' becomes 'AMT', 'R' becomes 'RATE', and any
            // other stored value becomes NULL because the CASE has no ELSE. Callers of LoadAll
            // therefore see these words in place of the raw codes.
            string strQuery = @"SELECT A.EMPTYPE,A.PAYTYPE, 
 (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=A.EMPTYPE AND CATEGORY = 'TEN')EMPTYPE_DESC, 
 (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=A.PAYTYPE AND CATEGORY = 'PAT')PAYTYPE_DESC, 
  A.ALLOW_CODE,A.EFFDATE,A.ENDDATE,A.AMOUNT,A.ID, 
 CASE WHEN A.ALLOWTYPE = 'A' THEN 'AMT' 
      WHEN A.ALLOWTYPE = 'R' THEN 'RATE' 
 END ALLOWTYPE,
 (SELECT UPPER(AC.[DESC]) FROM ALLOWNCE AC WHERE AC.ALLOW_CODE= A.ALLOW_CODE AND AC.[YEAR]=@YEAR) ALLOW_DESC  
 FROM ALLOW_MAP A ";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "YEAR", Year },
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
    }
}
