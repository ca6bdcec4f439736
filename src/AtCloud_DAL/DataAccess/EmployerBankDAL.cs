/*
 * Maintains EMPLOYER_BANK rows and reads them back, with one DbConnect call per method on
 * dbconn.dbTrans. Each method fills the param field with ParamSyntax-prefixed values and rewrites
 * @ in its SQL to ParamSyntax. It then raises a non-empty ErrMsg as an exception and clears param
 * in finally. Insert, Update and the country-filtered read add CompanyName only when COUNTRY
 * equals "MALAYSIA" exactly, a case-sensitive comparison, so rows for other countries are written
 * and read without that column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class EmployerBankDAL
    {

        #region Variable
        public const string tablename = "EMPLOYER_BANK";
        /// <summary>
        /// Holds the current call's parameter values; each method sets it on entry and resets it to
        /// null in its finally block.
        /// </summary>
        Dictionary<string, object> param = null;
        #endregion

        #region Method

        /// <summary>
        /// The column list and the VALUES list both gain CompanyName under the same country test,
        /// so the two lists stay in matching order.
        /// </summary>
        public void Insert(EmployerBankSetup obj, DbConnect dbconn)
        {

            string sql = @"INSERT INTO EMPLOYER_BANK
(
[ER_BANK_CODE],
[BANK_ID],
[BANK_BRANCH],
[BANK_NAME],";

            if (obj.COUNTRY == "MALAYSIA")
                sql += @"
[CompanyName],";

            sql += @"
[ACCOUNT_NO], 
[COUNTRY] 
)
Values( 
@ER_BANK_CODE,
@BANK_ID,
@BANK_BRANCH,
@BANK_NAME,";

            if (obj.COUNTRY == "MALAYSIA")
                sql += @"
@CompanyName,";

            sql += @"
@ACCOUNT_NO, 
@COUNTRY 
)";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            // CompanyName is always put in the dictionary, even when the statement has no
            // placeholder for it.
            param = new Dictionary<string, object>
                            {
                              {dbconn.ParamSyntax+"ER_BANK_CODE",obj.ER_BANK_CODE},
                              {dbconn.ParamSyntax+"BANK_ID",obj.BANK_ID},
                              {dbconn.ParamSyntax+"BANK_BRANCH",obj.BANK_BRANCH},
                              {dbconn.ParamSyntax+"BANK_NAME",obj.BANK_NAME},
                              {dbconn.ParamSyntax+"CompanyName",obj.CompanyName},
                              {dbconn.ParamSyntax+"ACCOUNT_NO",obj.ACCOUNT_NO},
                              {dbconn.ParamSyntax+"COUNTRY",obj.COUNTRY}
                            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans,param );
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Counts the EMPLOYEE rows whose ER_BANK_CODE equals obj.ER_BANK_CODE, counting non-null
        /// EMP_NO values only. A result of 0 means no employee refers to the code.
        /// </summary>
        public int IsUsedEmployee(EmployerBankSetup obj, DbConnect dbconn)
        {
            int RecordCount = 0;

            param = new Dictionary<string, object>
                            {
                              {dbconn.ParamSyntax+"ER_BANK_CODE",obj.ER_BANK_CODE}
                            };

            string sql = @"SELECT COUNT(EMP_NO) FROM EMPLOYEE WHERE ER_BANK_CODE=@ER_BANK_CODE";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.ExecuteScalar(sql,dbconn.dbTrans,ref RecordCount,param );
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }

            return RecordCount;
        }

        /// <summary>
        /// Rewrites the row identified by obj.ID, including ER_BANK_CODE itself. EMPLOYEE rows that
        /// refer to the old code are not changed by this statement.
        /// </summary>
        public void Update(EmployerBankSetup obj, DbConnect dbconn)
        {
            string sql = @"
UPDATE EMPLOYER_BANK
SET
[ER_BANK_CODE] = @ER_BANK_CODE,
[BANK_ID] = @BANK_ID,
[BANK_BRANCH] = @BANK_BRANCH,
[BANK_NAME] = @BANK_NAME,";

            if (obj.COUNTRY == "MALAYSIA")
                sql += @"
[CompanyName] = @CompanyName,";

            sql += @"
[ACCOUNT_NO] = @ACCOUNT_NO, 
[COUNTRY] = @COUNTRY 
WHERE
ID = @ID";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                            {
                              {dbconn.ParamSyntax+"ER_BANK_CODE",obj.ER_BANK_CODE},
                              {dbconn.ParamSyntax+"BANK_ID",obj.BANK_ID},
                              {dbconn.ParamSyntax+"BANK_BRANCH",obj.BANK_BRANCH},
                              {dbconn.ParamSyntax+"BANK_NAME",obj.BANK_NAME},
                              {dbconn.ParamSyntax+"CompanyName",obj.CompanyName},
                              {dbconn.ParamSyntax+"ACCOUNT_NO",obj.ACCOUNT_NO},
                              {dbconn.ParamSyntax+"COUNTRY",obj.COUNTRY},
                              {dbconn.ParamSyntax+"ID",obj.ID}
                            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Removes the row whose ID is obj.ID; no rows are affected when none matches.
        /// </summary>
        public void Delete(EmployerBankSetup obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM EMPLOYER_BANK
WHERE
[ID] = @ID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
                            {
                              {dbconn.ParamSyntax+"ID",obj.ID}
                            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans,param );
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Lists every bank row for obj.COUNTRY, with nulls turned into empty strings. For MALAYSIA
        /// it also returns CompanyName and DataValueField, which joins account, company and bank ID
        /// with '|': account 123, a null company and bank B1 give 123||B1.
        /// </summary>
        public DataTable LoadDataForEmployerBank(EmployerBankSetup obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>
                            {
                              {dbconn.ParamSyntax+"COUNTRY",obj.COUNTRY }
                            };

            string sql = @"SELECT
 ID,ISNULL(RTRIM(ER_BANK_CODE),'')ER_BANK_CODE,
 ISNULL(RTRIM([BANK_ID]),'')[BANK_ID],
 ISNULL(BANK_BRANCH,'')BANK_BRANCH,
 ISNULL(BANK_NAME,'')BANK_NAME,";

            if (obj.COUNTRY == "MALAYSIA")
                sql += @"
RTRIM(CompanyName) AS CompanyName,
ISNULL(RTRIM(ACCOUNT_NO),'') + '|' + ISNULL(RTRIM(CompanyName),'') + '|' + ISNULL(RTRIM([BANK_ID]),'') AS DataValueField,";

            // This text has no leading comma because both possible preceding lines, BANK_NAME or
            // DataValueField, already end with one.
            sql += @"
 ISNULL(ACCOUNT_NO,'')ACCOUNT_NO 
 FROM EMPLOYER_BANK
     WHERE
 [COUNTRY] = @COUNTRY";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(sql,dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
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
        /// Lists, for obj.COUNTRY, only the banks that at least one employee is linked to through
        /// ER_BANK_CODE. ACCOUNT_NO is tagged with the bank row ID, so account 123 on ID 7 comes
        /// back as 123[7].
        /// </summary>
        public DataTable LoadDataForEmployerBank(EmployerBankSetup obj,Query queryObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>
                            {
                              {dbconn.ParamSyntax+"COUNTRY",obj.COUNTRY }
                            };

            // XQuery, UQuery and WQuery are appended in that order after the WHERE, each on its
            // own line, and the @ rewrite applies to them too. DISTINCT collapses the duplicates
            // produced when several employees share one bank.
            string sql = @"SELECT DISTINCT
 ISNULL(RTRIM(EMPLOYEE.ER_BANK_CODE),'')ER_BANK_CODE,
 ISNULL(ACCOUNT_NO,'') + '['+ CONVERT(VARCHAR,EMPLOYER_BANK.ID)+']' ACCOUNT_NO 
 FROM EMPLOYEE,EMPLOYER_BANK
 WHERE EMPLOYEE.ER_BANK_CODE=EMPLOYER_BANK.ER_BANK_CODE AND [COUNTRY] = @COUNTRY
" + queryObj.XQuery + "\r\n" + queryObj.UQuery + "\r\n" + queryObj.WQuery;


            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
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
        /// Returns the row with obj.ID, without CompanyName whatever the country, or an empty table
        /// when no row has that ID.
        /// </summary>
        public DataTable LoadDataForEmployerBankByID(EmployerBankSetup obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>
                            {
                              {dbconn.ParamSyntax+"ID",obj.ID }
                            };

            string sql = @"SELECT
 ID,ISNULL(RTRIM(ER_BANK_CODE),'')ER_BANK_CODE,
 ISNULL(RTRIM([BANK_ID]),'')[BANK_ID],
 ISNULL(BANK_BRANCH,'')BANK_BRANCH,
 ISNULL(BANK_NAME,'')BANK_NAME,
 ISNULL(ACCOUNT_NO,'')ACCOUNT_NO 
 FROM EMPLOYER_BANK
     WHERE
 [ID] = @ID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }

            return dt;
        }
        #endregion
    }

}
