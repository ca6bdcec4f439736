/*
 * Reads and writes rows of the Companies_Banks table, whose rows hold a company code, a country, a
 * bank ID, a branch and an account number. Every method follows the same path. It writes SQL with
 * @ placeholders and swaps each @ for the connection's ParamSyntax. It fills the shared param
 * field with keys built the same way and runs the statement through DbConnect on the connection's
 * current transaction. A non-empty ErrMsg then becomes an exception. The writes take a CompanyBank
 * or Company object. The reads return a DataTable joined with BANKMASTER for the bank name, or
 * copy one row's values into a CompanyBank passed by reference.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class CompanyBankDAL
    {
        /// <summary>
        /// Parameter dictionary shared by every method of the instance; each method replaces it
        /// with a new dictionary before running its statement and sets it to null in its finally
        /// block, so it holds nothing between calls.
        /// </summary>
        private Dictionary<string, Object> param;

        public CompanyBankDAL()
        {
        }
        /// <summary>
        /// Name of the table this class works on; the SQL strings below spell the name out rather
        /// than reading this constant.
        /// </summary>
        public const string tablename = "Companies_Banks";



        /// <summary>
        /// Inserts a CompanyBank
        /// </summary>
        public void Insert(Lorrerex.eSolution.ePayroll.BO.CompanyBank companybank, DbConnect dbconn)
        {
            // ID is not in the column list, so this statement does not set it; each placeholder
            // here has a param key with the same name after the @ swap below.
            string sql = @"INSERT INTO Companies_Banks
(
[Bank_ID],
[Bank_Branch],
[CompanyCode],
[AccountNumber],
[Country]
)
Values
(
@Bank_ID,
@Bank_Branch,
@CompanyCode,
@AccountNumber,
@Country
) ";
            // Replaces every @ in the text, not only placeholders: with a ParamSyntax of ':' the
            // placeholder @Bank_ID becomes :Bank_ID, which matches the key built below, so the SQL
            // text must hold no other @ character.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // Country is taken from the company's CompanyCountry, not from the bank, so Company,
            // its CompanyCountry and Country must all be set, as must Bank; a null anywhere in
            // that chain throws before the statement runs.
            param = new Dictionary<string, Object>{                
                {dbconn.ParamSyntax + "Bank_ID",companybank.Bank.ID},
                {dbconn.ParamSyntax + "Bank_Branch",companybank.Bank.Bank_Branch},
                {dbconn.ParamSyntax + "CompanyCode",companybank.Company.Code},
                {dbconn.ParamSyntax + "AccountNumber",companybank.AccountNo},
                {dbconn.ParamSyntax + "Country", companybank.Company.CompanyCountry.Country.Name}
            };            
            try
            {
                // Runs on the connection's current transaction, dbTrans, so the insert commits or
                // rolls back together with whatever else that transaction holds.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                // A failure reported through ErrMsg is turned into an exception here, so callers
                // only need to catch; the message is trimmed first, so a whitespace-only ErrMsg
                // counts as success.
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
        /// Updates a CompanyBank
        /// </summary>
        public void Update(Lorrerex.eSolution.ePayroll.BO.CompanyBank companybank, DbConnect dbconn)
        {
            // Overwrites all five data columns of the rows whose ID equals companybank.ID; if no
            // row has that ID nothing changes and the method returns normally unless ErrMsg is
            // set.
            string sql = @"Update Companies_Banks
SET
[Bank_ID]=@Bank_ID,
[Bank_Branch]=@Bank_Branch,
[CompanyCode]=@CompanyCode,
[AccountNumber]=@AccountNumber,
[Country]=@Country
where [ID]=@ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, Object>{                
                {dbconn.ParamSyntax + "Bank_ID",companybank.Bank.ID},
                {dbconn.ParamSyntax + "Bank_Branch",companybank.Bank.Bank_Branch},
                {dbconn.ParamSyntax + "CompanyCode",companybank.Company.Code},
                {dbconn.ParamSyntax + "AccountNumber",companybank.AccountNo},
                {dbconn.ParamSyntax + "Country",companybank.Company.CompanyCountry.Country.Name},
                {dbconn.ParamSyntax + "ID",companybank.ID}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if(!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Removes rows whose ID equals companybank.ID; no other property of companybank is read,
        /// so an object holding only its ID is enough.
        /// </summary>
        public void Delete(Lorrerex.eSolution.ePayroll.BO.CompanyBank companybank, DbConnect dbconn)
        {
            string sql = @"Delete From Companies_Banks
where
[ID]=@ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, Object>
            {
                {dbconn.ParamSyntax + "ID",companybank.ID}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        /// Deletes all CompanyBanks of a company
        /// </summary>
        public void DeletebyCompany(Lorrerex.eSolution.ePayroll.BO.Company company, DbConnect dbconn)
        {
            // Removes every bank row for the company code across all countries, since Country is
            // not part of the filter.
            string sql = @"Delete From Companies_Banks
where
[CompanyCode]=@CompanyCode";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, Object>
            {
                {dbconn.ParamSyntax + "CompanyCode",company.Code}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        /// Loads the bank information from a given company and country
        /// </summary>
        /// <param name="company">Company Object</param>
        /// <param name="dbconn">DbConnect</param>
        /// <returns>Datatable</returns>
        public DataTable LoadbyCompanyandCountry(Lorrerex.eSolution.ePayroll.BO.Company company,DbConnect dbconn)
        {
            // The LEFT OUTER JOIN keeps a company bank row even when no BANKMASTER entry has the
            // same bank ID and branch, and BankName is then null in that row; both ID and branch
            // must match, so a bank listed only under another branch supplies no name.
            string sql = @"SELECT CB.*,
BM.[BankName]
FROM Companies_Banks CB
LEFT OUTER JOIN
BANKMASTER BM
ON 
CB.[BANK_ID]= BM.[BANK_ID]
AND
CB.BANK_BRANCH=BM.BANK_BRANCH
WHERE
CB.COUNTRY=@Country
AND
CB.COMPANYCODE=@CompanyCode";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            DataTable dttable = new DataTable();
            param = new Dictionary<string, Object>
            {
                { dbconn.ParamSyntax + "CompanyCode", company.Code},
                {dbconn.ParamSyntax + "Country",company.CompanyCountry.Country.Name}

            };
            try
            {
                // dttable is created above and passed by value, so with no match the caller gets
                // an empty table, not null.
                dbconn.FillTable(sql, dbconn.dbTrans, dttable, param);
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

            return dttable;
        }
        public DataTable LoadbyID(Lorrerex.eSolution.ePayroll.BO.CompanyBank companybank, DbConnect dbconn)
        {
            // Unlike LoadbyCompanyandCountry this uses an INNER JOIN, so a Companies_Banks row
            // whose bank ID and branch have no BANKMASTER entry is not returned and the table
            // comes back empty.
            string sql = @"SELECT CB.*,
BM.[BankName]
FROM Companies_Banks CB
INNER JOIN  BANKMASTER BM
ON
CB.[BANK_ID]=BM.BANK_ID
AND
CB.[BANK_BRANCH]=BM.BANK_BRANCH
WHERE
CB.[ID]=@ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            DataTable dttable = new DataTable();
            param = new Dictionary<string, Object>
            {
                { dbconn.ParamSyntax + "ID", companybank.ID}
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dttable, param);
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

            return dttable;
        }

        /// <summary>
        /// Loads the company bank information from a given company and country
        /// </summary>        
        /// <param name="companybank">CompanyBank Class</param>
        /// <param name="dbconn">DbConnect</param>
        public bool LoadSinglebyCompanyCodeandCountry(ref Lorrerex.eSolution.ePayroll.BO.CompanyBank companybank, DbConnect dbconn)
        {
            // TOP 1 has no ORDER BY, so when a company has several banks in one country the query
            // does not fix which one is read; the column order here is relied on below, where
            // values are read by index 0, 1 and 2.
            string sql = @"SELECT Top 1 BANK_ID, BANK_BRANCH, AccountNumber FROM Companies_Banks WHERE CompanyCode=@CompanyCode AND Country=@Country";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            DataTable dttable = new DataTable();
            param = new Dictionary<string, Object>
            {
                { dbconn.ParamSyntax + "CompanyCode", companybank.Company.Code},
                {dbconn.ParamSyntax + "Country",companybank.Company.CompanyCountry.Country.Name}

            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dttable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                // On a match the values are copied into the caller's existing Bank object and
                // AccountNo, and true is returned; with no row the object is left as it was and
                // false is returned. ToString on a database null gives an empty string.
                if (dttable.Rows.Count > 0)
                {                                        
                        companybank.Bank.Bank_ID = dttable.Rows[0][0].ToString();
                        companybank.Bank.Bank_Branch = dttable.Rows[0][1].ToString();
                        companybank.AccountNo = dttable.Rows[0][2].ToString();
                        return true;
                }
                return false;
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
    }
}
