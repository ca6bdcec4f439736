/*
 * Maintains CFG_ROLE rows, each tying an EMP_NO to a module, role, profile, menu profile, query
 * and flow value. Insert adds one row, and LoadCfgRoleByEmpNo reads all rows for one employee.
 * Delete removes all rows sharing an EMP_NO, and DeleteByQuery removes all rows sharing a QUERY
 * value. Each method rewrites its '@' placeholders to dbconn.ParamSyntax, binds keys with the same
 * prefix, runs inside dbconn.dbTrans and throws when DbConnect leaves a non-blank ErrMsg. The
 * shared param field is rebuilt per call and nulled in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class RoleDAL
    {
        Dictionary<string, object> param;
        public const string tablename = "CFG_ROLE";
        public RoleDAL()
        {
            
        }

        /// <summary>
        /// Returns 0 when the insert succeeds. On failure the exception is rethrown, so 1 is never
        /// returned to the caller.
        /// </summary>
        public int Insert(Role obj, DbConnect dbconn)
        {
            int dbvalue = 0;
            string strQuery = " INSERT INTO CFG_ROLE" +
                              @" ( MODULE, 
                                     EMP_NO, 
                                     ROLE, 
                                     PROFILE,
                                     MENU_PROFILE,
                                     QUERY, 
                                     FLOW
                                 ) 
                               VALUES  ( @MODULE, 
                                           @EMP_NO, 
                                           @ROLE, 
                                           @PROFILE,
                                           @MENU_PROFILE, 
                                           @QUERY, 
                                           @FLOW 
                                         ) ";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
            {
               { dbconn.ParamSyntax + "MODULE", obj.MODULE },
               { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO },
               { dbconn.ParamSyntax + "ROLE", obj.ROLE },
               { dbconn.ParamSyntax + "MENU_PROFILE", obj.PROFILE },
               { dbconn.ParamSyntax + "QUERY", obj.QUERY },
               { dbconn.ParamSyntax + "FLOW", obj.FLOW },    
               { dbconn.ParamSyntax + "PROFILE", obj.PROFILE }, 
            };
            try
            {
                dbconn.ExecuteNonQuery(strQuery, dbconn.dbTrans, param);
                // DbConnect reports failure through ErrMsg instead of throwing, so this check
                // raises the exception that the catch block then rethrows.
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
        /// Removes every role row for the employee number, across all modules. An employee with no
        /// rows is not treated as an error.
        /// </summary>
        public void Delete(string EmpNo, DbConnect dbconn)
        {
            string strQuery = @"
 DELETE FROM CFG_ROLE WHERE EMP_NO=@EMP_NO";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
               { dbconn.ParamSyntax + "EMP_NO", EmpNo }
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
        /// The UserID argument is compared with the QUERY column, not with EMP_NO, so this removes
        /// every row whose QUERY equals it.
        /// </summary>
        public void DeleteByQuery(string UserID, DbConnect dbconn)
        {
            string strQuery = @"
 DELETE FROM CFG_ROLE WHERE QUERY=@QUERY";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
               { dbconn.ParamSyntax + "QUERY", UserID }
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
        /// Returns all CFG_ROLE columns for the rows whose EMP_NO equals UserID. The table is empty
        /// when there are none.
        /// </summary>
        public DataTable LoadCfgRoleByEmpNo(string UserID, DbConnect dbconn)
        {
            DataTable dbvalue = new DataTable();
            string strQuery = @"SELECT * FROM CFG_ROLE WHERE EMP_NO = @EMP_NO";

            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMP_NO", UserID },               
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
