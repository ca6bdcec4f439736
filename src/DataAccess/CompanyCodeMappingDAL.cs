/*
 * Maintains the GL_COMPANYCODE_MAPPING table, whose rows pair a CODE with SAP_COMPANY_CODE and
 * SAP_OFFICE_CODE values and carry an ID. Reads go through two Open overloads: one returns every
 * row, and the other adds an equality filter for each non-empty field of a CompanyCodeMapping.
 * IsTsCompanyCodeExist is built on the second overload. Writes insert, update by ID, or delete by
 * CODE or by ID, each on the connection's current transaction. Each write returns
 * ExecuteNonQuery's result once ErrMsg is found empty. As in CompanyBankDAL, each statement swaps
 * @ for ParamSyntax and keeps its arguments in the shared param field.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class CompanyCodeMappingDAL
    {
        /// <summary>
        /// Name of the mapped table; the SQL in this class writes the name out directly rather than
        /// reading this constant.
        /// </summary>
        public const string tablename = "GL_COMPANYCODE_MAPPING";
        /// <summary>
        /// Shared parameter dictionary: each write method replaces it and resets it to null in
        /// finally, while the filtered Open fills it without clearing it afterwards.
        /// </summary>
        private Dictionary<string, Object> param;

        /// <summary>
        /// Returns every row of the table with no filter and no parameters, through the FillTable
        /// overload taking false and a ref table rather than dbTrans.
        /// </summary>
        public System.Data.DataTable Open(DbConnect dbConn)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            string sqlCommand = "SELECT * FROM GL_COMPANYCODE_MAPPING";
            try
            {
                dbConn.FillTable(sqlCommand, false, ref dt);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Get a record from GL_COMPANYCODE_MAPPING table by using the following filter data:
        /// 1) (Partial) TS Company Code
        /// 2) (Partial) SAP Comapny Code
        /// 3) (Partial) SAP Office Code
        /// if no info in this filter data, it will grab the ALL information from GL_COMPANYCODE_MAPPING table.
        /// </summary>
        /// <param name="condition">CompanyCodeMapping class which contains the (partial) information about TS Company Code, SAP Comapny Code, and/or SAP Office Code</param>
        /// <returns>DataTable object</returns>
        public System.Data.DataTable Open(DbConnect dbConn, CompanyCodeMapping condition)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            string sqlCommand = "SELECT * FROM GL_COMPANYCODE_MAPPING";
            // A null condition leaves the query unfiltered. Otherwise each field not equal to
            // string.Empty adds one exact equality test on its trimmed value, joined by AND. For
            // example Code 'A1', SAPCompanyCode '' and SAPOfficeCode 'B2' give WHERE
            // CODE=@TSCompanyCode AND SAP_OFFICE_CODE=@SAPOfficeCode. A value of only spaces still
            // adds a filter that compares the column with an empty string.
            if (condition != null)
            {
                param = new Dictionary<string, object>();
                if (condition.Code != string.Empty)
                {
                    // Contains("WHERE") tells whether an earlier filter already opened the clause;
                    // the base text has none, so the first filter added gets WHERE and later ones
                    // get AND.
                    sqlCommand += sqlCommand.Contains("WHERE") ? " AND CODE=@TSCompanyCode " : " WHERE CODE=@TSCompanyCode ";
                    param.Add(dbConn.ParamSyntax + "TSCompanyCode", condition.Code.Trim());
                }
                if (condition.SAPCompanyCode != string.Empty)
                {
                    sqlCommand += sqlCommand.Contains("WHERE") ? " AND SAP_COMPANY_CODE=@SAPCompanyCode " : " WHERE SAP_COMPANY_CODE=@SAPCompanyCode ";
                    param.Add(dbConn.ParamSyntax + "SAPCompanyCode", condition.SAPCompanyCode.Trim());
                }
                if (condition.SAPOfficeCode != string.Empty)
                {
                    sqlCommand += sqlCommand.Contains("WHERE") ? " AND SAP_OFFICE_CODE=@SAPOfficeCode " : " WHERE SAP_OFFICE_CODE=@SAPOfficeCode ";
                    param.Add(dbConn.ParamSyntax + "SAPOfficeCode", condition.SAPOfficeCode.Trim());
                }
                // The @ swap is needed only in this branch, since the unfiltered query has no
                // placeholders.
                sqlCommand = sqlCommand.Replace("@", dbConn.ParamSyntax);
            }
            try
            {
                // Same ref-table FillTable call as the plain overload, plus the collected
                // parameters.
                dbConn.FillTable(sqlCommand, false, ref dt, param);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// All three codes are trimmed before storing, so a null code throws before the insert
        /// runs; the returned bool is ExecuteNonQuery's own result, passed on only after the ErrMsg
        /// check.
        /// </summary>
        public bool Insert(DbConnect dbConn, CompanyCodeMapping companyCodeMapping)
        {
            string sqlCommand = "INSERT INTO GL_COMPANYCODE_MAPPING (CODE, SAP_COMPANY_CODE, SAP_OFFICE_CODE) VALUES (@TSCompanyCode, @SAPCompanyCode, @SAPOfficeCode)";
            bool isSuccess = false;

            // Define parameters
            param = new Dictionary<string, Object>
            {
                {dbConn.ParamSyntax + "TSCompanyCode", companyCodeMapping.Code.Trim()},
                {dbConn.ParamSyntax + "SAPCompanyCode", companyCodeMapping.SAPCompanyCode.Trim()},
                {dbConn.ParamSyntax + "SAPOfficeCode", companyCodeMapping.SAPOfficeCode.Trim()}
            };

            sqlCommand = sqlCommand.Replace("@", dbConn.ParamSyntax);
            try
            {
                isSuccess = dbConn.ExecuteNonQuery(sqlCommand, dbConn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
                return isSuccess;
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

        public bool Update(DbConnect dbConn, CompanyCodeMapping companyCodeMapping)
        {
            // Rewrites all three codes of the row with the given ID; unlike Insert, the values are
            // stored as given, without trimming.
            string sqlCommand = @"UPDATE GL_COMPANYCODE_MAPPING SET 
 SAP_COMPANY_CODE=@SAPCompanyCode,
 SAP_OFFICE_CODE=@SAPOfficeCode,
 CODE=@TSCompanyCode 
 WHERE ID=@ID";

            bool isSuccess = false;

            // Define parameters
            param = new Dictionary<string, Object>
            {
                {dbConn.ParamSyntax + "SAPCompanyCode", companyCodeMapping.SAPCompanyCode},
                {dbConn.ParamSyntax + "SAPOfficeCode", companyCodeMapping.SAPOfficeCode},
                {dbConn.ParamSyntax + "TSCompanyCode", companyCodeMapping.Code},
                {dbConn.ParamSyntax + "ID", companyCodeMapping.ID}
            };

            sqlCommand = sqlCommand.Replace("@", dbConn.ParamSyntax);
            try
            {
                isSuccess = dbConn.ExecuteNonQuery(sqlCommand, dbConn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
                return isSuccess;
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
        /// Delete all records based on the TS-Company Code
        /// </summary>
        /// <param name="dbConn">DbConnect object</param>
        /// <param name="tsCompanyCode">TS-Company Code</param>
        public bool Delete(DbConnect dbConn, string tsCompanyCode)
        {
            // Removes every row with this CODE, so all SAP mappings of one company code go at
            // once; tsCompanyCode is used as given, not trimmed.
            string sqlCommand = "DELETE GL_COMPANYCODE_MAPPING WHERE CODE=@TSCompanyCode";
            bool isSuccess = false;

            // Define parameters
            param = new Dictionary<string, Object>
            {
                {dbConn.ParamSyntax + "TSCompanyCode", tsCompanyCode}
            };

            sqlCommand = sqlCommand.Replace("@", dbConn.ParamSyntax);
            try
            {
                isSuccess = dbConn.ExecuteNonQuery(sqlCommand, dbConn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
                return isSuccess;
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
        /// Delete the record based on the table's ID
        /// </summary>
        /// <param name="dbConn">DbConnect object</param>
        /// <param name="id">Table's ID</param>
        public bool Delete(DbConnect dbConn, int id)
        {
            // Removes only the row with this ID, leaving other mappings of the same CODE in place.
            string sqlCommand = "DELETE GL_COMPANYCODE_MAPPING WHERE ID=@ID";
            bool isSuccess = false;

            // Define parameters
            param = new Dictionary<string, Object>
            {
                {dbConn.ParamSyntax + "ID", id}
            };

            sqlCommand = sqlCommand.Replace("@", dbConn.ParamSyntax);
            try
            {
                isSuccess = dbConn.ExecuteNonQuery(sqlCommand, dbConn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
                return isSuccess;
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
        /// Validate the existance of TS Company Code
        /// </summary>
        /// <param name="dbConn">DbConnect object</param>
        /// <param name="tsCompanyCode">TS Company Code</param>
        /// <returns>True if the TS Company Code has been found</returns>
        public Boolean IsTsCompanyCodeExist(DbConnect dbConn, String tsCompanyCode)
        {
            // Open filters only on fields not equal to string.Empty, so when every field of this
            // condition is empty it returns the whole table and the answer is true whenever the
            // table has any row; otherwise any matching row gives true.
            System.Data.DataTable dt = this.Open(dbConn, new CompanyCodeMapping(tsCompanyCode, "", ""));
            // Found
            if (dt != null && dt.Rows.Count > 0)
                return true;
            else // Not Found
                return false;
        }
    }
}
