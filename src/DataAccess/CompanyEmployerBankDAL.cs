/*
 * Maintains employer bank account rows in COMPANY_EMPLOYER_BANK. It inserts, updates and deletes
 * rows by ID, loads them by ID or by company and country, and counts the employees linked to a
 * bank code. Each method writes @ placeholders, rewrites them to dbconn.ParamSyntax and builds a
 * parameter dictionary whose keys use the same prefix. Each statement runs on dbconn.dbTrans, so
 * it joins any transaction the caller has opened. Failures reported through dbconn.ErrMsg become
 * exceptions, and the shared param field is cleared in finally after each call.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class CompanyEmployerBankDAL
    {
        /// <summary>
        /// Holds only the parameters of the call in progress; each method replaces it and sets it
        /// back to null.
        /// </summary>
        Dictionary<string, object> param;

        public const string tablename = "COMPANY_EMPLOYER_BANK";

        public CompanyEmployerBankDAL()
        {
        }

        /// <summary>
        /// Returns 0 when the insert completes; a failure is raised as an exception, so callers
        /// never receive any other value.
        /// </summary>
        public int Insert(EmployerBankSetup obj, DbConnect dbconn)
        {
            int returnVal = 0;

            // ID is not supplied here; Update, Delete and LoadById find rows by it.
            string strSql = @"INSERT INTO COMPANY_EMPLOYER_BANK
 ([ER_BANK_CODE] 
 ,[BANK_ID] 
 ,[BANK_BRANCH] 
 ,[ACCOUNT_NO] 
 ,[COUNTRY] 
 ,[COMPANYCODE]) 
 VALUES 
 (@ER_BANK_CODE
 ,@BANK_ID
 ,@BANK_BRANCH
 ,@ACCOUNT_NO
 ,@COUNTRY
 ,@COMPANYCODE) ";

            // Placeholders are rewritten before execution so the same SQL text works with whatever
            // prefix the connection uses; for example, @ID becomes :ID if ParamSyntax is a colon.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{ 
                {dbconn.ParamSyntax + "ER_BANK_CODE", obj.ER_BANK_CODE},
                {dbconn.ParamSyntax + "BANK_ID", obj.BANK_ID},
                {dbconn.ParamSyntax + "BANK_BRANCH", obj.BANK_BRANCH},
                {dbconn.ParamSyntax + "ACCOUNT_NO", obj.ACCOUNT_NO},
                {dbconn.ParamSyntax + "COUNTRY", obj.COUNTRY},
                {dbconn.ParamSyntax + "COMPANYCODE", obj.COMPANYCODE}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                returnVal = 1;
                throw ex;
            }
            finally
            {
                param = null;
            }

            return returnVal;
        }

        public void Update(EmployerBankSetup obj, DbConnect dbconn)
        {
            // Country and company code are left unchanged; only the bank code, bank, branch and
            // account number of the row with this ID are rewritten.
            string strSql = @"
UPDATE COMPANY_EMPLOYER_BANK
SET
[ER_BANK_CODE] = @ER_BANK_CODE,
[BANK_ID] = @BANK_ID,
[BANK_BRANCH] = @BANK_BRANCH,
[ACCOUNT_NO] = @ACCOUNT_NO 
WHERE
ID = @ID";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{ 
                {dbconn.ParamSyntax + "ER_BANK_CODE", obj.ER_BANK_CODE},
                {dbconn.ParamSyntax + "BANK_ID", obj.BANK_ID},
                {dbconn.ParamSyntax + "BANK_BRANCH", obj.BANK_BRANCH},
                {dbconn.ParamSyntax + "BANK_NAME", obj.BANK_NAME},
                {dbconn.ParamSyntax + "ACCOUNT_NO", obj.ACCOUNT_NO},
                {dbconn.ParamSyntax + "ID", obj.ID}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

        public void Delete(EmployerBankSetup obj, DbConnect dbconn)
        {
            // Deletes by ID alone; the count of employees that refer to the bank code comes from a
            // separate call, IsUsedEmployee.
            string strSql = @"DELETE FROM COMPANY_EMPLOYER_BANK
WHERE
[ID] = @ID";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{ 
                {dbconn.ParamSyntax + "ID", obj.ID}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns how many EMPLOYEE rows carry this ER_BANK_CODE, so 0 means no employee refers to
        /// it; three employees paid from it give 3.
        /// </summary>
        public int IsUsedEmployee(EmployerBankSetup obj, DbConnect dbconn)
        {
            int ifUsed = 0;
            param = new Dictionary<string, object>{ 
                {dbconn.ParamSyntax + "ER_BANK_CODE", obj.ER_BANK_CODE}
            };
            string strSql = "SELECT COUNT(EMP_NO) FROM EMPLOYEE WHERE ER_BANK_CODE=@ER_BANK_CODE";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref ifUsed, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return ifUsed;
        }

        public DataTable LoadByCountryAndCompanyCodoe(string Country, string CompanyCode, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The comma join matches BANKMASTER on both BANK_ID and BANK_BRANCH, so a bank row
            // with no matching master bank and branch is left out. BANKNAME is returned under the
            // name BANK_NAME.
            string strSql = @"SELECT CEB.ER_BANK_CODE,CEB.BANK_ID,CEB.BANK_BRANCH,CEB.ACCOUNT_NO,CEB.COUNTRY,CEB.ID,CEB.COMPANYCODE,BM.BANKNAME BANK_NAME  
 FROM COMPANY_EMPLOYER_BANK CEB,BANKMASTER BM WHERE CEB.COMPANYCODE =@COMPANYCODE AND CEB.COUNTRY=@COUNTRY AND  CEB.BANK_ID = BM.BANK_ID AND CEB.BANK_BRANCH = BM.BANK_BRANCH";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{ 
                {dbconn.ParamSyntax + "COMPANYCODE", CompanyCode},
                {dbconn.ParamSyntax + "COUNTRY", Country}
            };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

        public DataTable LoadById(int ID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Returns an empty table, not null, when no row has this ID.
            string strSql = "SELECT * FROM COMPANY_EMPLOYER_BANK WHERE ID=@ID";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{ 
                {dbconn.ParamSyntax + "ID", ID}
            };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

    }
}
