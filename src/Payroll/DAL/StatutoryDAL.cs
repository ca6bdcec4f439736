/*
 * Reads and writes per-company statutory values held in the Statutory table, along with the EPF,
 * SDF, PAYPARA1 and SOCSO rate tables, through a DbConnect passed to each method, returning
 * DataTables, counts or a single DataRow. Most methods follow one pattern: the SQL is written with
 * '@' placeholders, every '@' is rewritten to dbconn.ParamSyntax, a dictionary keyed with the same
 * prefix is built, the statement runs on dbconn.dbTrans, and a non-empty dbconn.ErrMsg afterwards
 * is raised as an Exception. The dropdown and pivot queries near the end instead call a FillTable
 * overload that takes false and a ref table, and they do not check ErrMsg. The param field is
 * instance state that each call overwrites and clears in finally, so calls on one instance share
 * it. Committing or rolling back dbconn.dbTrans is left to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using ObjectLayer;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no connection of its own: every method receives the DbConnect to use, so the caller
    /// decides which connection and transaction the SQL runs on.
    /// </summary>
    public class StatutoryDAL
    {      
        /// <summary>
        /// Scratch parameter dictionary shared by most methods; each assigns a fresh dictionary
        /// before executing and sets it back to null in finally, so it holds nothing between calls.
        /// </summary>
        Dictionary<string, object> param;
        public const string tablename = "Statutory";

        public StatutoryDAL()
        {
        }

        #region Insert

        /// <summary>
        /// Adds one Statutory row. The company code comes from statutory.Company, while TransType,
        /// Country and LabelName come from statutory.StatutoryCode (its Code, Country.Name and
        /// Description), so the country stored is the code's country, not the company's.
        /// </summary>
        public void Insert(Statutory statutory, DbConnect dbconn)
        {
            string sqlInsert = "Insert Into Statutory ([CompanyCode],[TransType],[TransValue],[Country],[ControlName],[LabelName]) " +
                              "values (@CompanyCode,@TransType,@TransValue,@Country,@ControlName,@LabelName)";
            // Every '@' in the text becomes the provider prefix: if ParamSyntax were ':',
            // '@CompanyCode' would become ':CompanyCode', which is exactly the key built below
            // from ParamSyntax + "CompanyCode". Placeholder names and dictionary keys must stay in
            // step when either is edited.
            sqlInsert = sqlInsert.Replace("@", dbconn.ParamSyntax);

            // All six values are read from the object graph here, before any database work starts,
            // and each key is ParamSyntax followed by a placeholder name used in sqlInsert.
            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "CompanyCode", statutory.Company.Code },
                            {dbconn.ParamSyntax + "TransType", statutory.StatutoryCode.Code },
                            {dbconn.ParamSyntax + "TransValue", statutory.TransValue },
                            {dbconn.ParamSyntax + "Country", statutory.StatutoryCode.Country.Name },
                            {dbconn.ParamSyntax + "ControlName", statutory.ControlName },
                            {dbconn.ParamSyntax + "LabelName", statutory.StatutoryCode.Description },
            };

            try
            {
                // Runs on whatever transaction dbconn.dbTrans holds, so committing the insert is
                // the caller's job.
                dbconn.ExecuteNonQuery(sqlInsert, dbconn.dbTrans, param);

                // DbConnect signals failure through ErrMsg rather than by throwing, so this check
                // turns a non-empty trimmed message into an exception; a message of only
                // whitespace counts as success.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clears the shared field even when the statement fails, so the next call starts
                // without leftover parameters.
                param = null;
            }
        }

        #endregion

        #region Update
        /// <summary>
        /// Refreshes LabelName from statutory.StatutoryCode.Description on rows matching the code's
        /// country, its TransType code and the company. The affected-row count is not checked, so
        /// zero matching rows passes silently.
        /// </summary>
        public void UpdateLabelNamebyTransTypeandCountry(Statutory statutory, DbConnect dbconn)
        {
            string sqlUpdate = "Update Statutory Set [LabelName]=@LabelName where [Country]=@Country and [TransType]=@TransType and companycode=@companycode";
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "TransType", statutory.StatutoryCode.Code },
                            {dbconn.ParamSyntax + "Country", statutory.StatutoryCode.Country.Name },
                            {dbconn.ParamSyntax + "LabelName", statutory.StatutoryCode.Description },
                            {dbconn.ParamSyntax + "Companycode", statutory.Company.Code },

            };

            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, param);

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
        /// Sets TransValue for one company's rows of a given TransType. Unlike Insert, the Country
        /// filter comes from statutory.Company.CompanyCountry.Country.Name, so a row only matches
        /// when that name equals the country stored at insert time from the StatutoryCode.
        /// </summary>
        public void UpdateTransValuebyTransTypeandCompanyandCountry(Statutory statutory, DbConnect dbconn)
        {
            string sqlUpdate = "Update Statutory Set [TransValue]=@TransValue where [Country]=@Country and [TransType]=@TransType and [CompanyCode]=@CompanyCode";
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "TransType", statutory.StatutoryCode.Code },
                            {dbconn.ParamSyntax + "Country", statutory.Company.CompanyCountry.Country.Name },
                            {dbconn.ParamSyntax + "CompanyCode", statutory.Company.Code },
                            {dbconn.ParamSyntax + "TransValue", statutory.TransValue },

            };

            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, param);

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

        #endregion

        #region Delete
        /// <summary>
        /// Removes every Statutory row of the company, across all countries and transaction types.
        /// </summary>
        public void DeletebyCompany(Company company, DbConnect dbconn)
        {
            string sqlDelete = "Delete From Statutory where CompanyCode=@CompanyCode";
            sqlDelete = sqlDelete.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "CompanyCode", company.Code }, 

            };
            try
            {
                dbconn.ExecuteNonQuery(sqlDelete, dbconn.dbTrans, param);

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
        /// Removes rows for one TransType code in one country with no company condition, so that
        /// code's value is deleted for every company in that country.
        /// </summary>
        public void DeletebyStatutoryCodeandCountry(StatutoryCode staturycode, DbConnect dbconn)
        {
            string sqlDelete = "Delete From Statutory where TransType=@TransType and Country=@Country";
            sqlDelete = sqlDelete.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "TransType", staturycode.Code }, 
                            {dbconn.ParamSyntax + "Country", staturycode.Country.Name }
            };

            try
            {
                dbconn.ExecuteNonQuery(sqlDelete, dbconn.dbTrans, param);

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
        #endregion

        #region Get Ids
        /// <summary>
        /// Counts Statutory rows stored under the country's Name across all companies and types.
        /// int_result starts at 0 and ExecuteScalar fills it through ref; Count(*) yields a single
        /// number, 0 when nothing matches.
        /// </summary>
        public int CountryCount(Country country, DbConnect dbconn)
        {
            DataTable result = new DataTable();
            int int_result = 0;
            string sqlSelect = "Select Count(*) From Statutory where Country=@Country";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "Country", country.Name }

            };
            try
            {
               
                dbconn.ExecuteScalar(sqlSelect, dbconn.dbTrans, ref int_result, param);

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

            return int_result;

        }

        /// <summary>
        /// Counts rows with the code's country and TransType. The SQL has no company condition, so
        /// two companies holding the same code in one country give 2.
        /// </summary>
        public int CountryandStatutoryCodeCount(Statutory satutory, DbConnect dbconn)
        {
            DataTable result = new DataTable();
            int int_result = 0;
            string sqlSelect = "SELECT Count(*) FROM Statutory WHERE Country=@Country AND TransType=@TransType";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "Country", satutory.StatutoryCode.Country.Name },
                            {dbconn.ParamSyntax + "TransType", satutory.StatutoryCode.Code },
                            {dbconn.ParamSyntax + "CompanyCode", satutory.Company.Code },

            };
            try
            {

                dbconn.ExecuteScalar(sqlSelect, dbconn.dbTrans, ref int_result, param);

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

            return int_result;

        }
        #endregion

        #region Load All
        /// <summary>
        /// Loads the company's Statutory rows joined to their Statutory_Codes entries for the
        /// company's own country. Because the WHERE clause tests Statutory_Codes.COUNTRY, a
        /// Statutory row with no matching code row would carry NULL there and is not returned.
        /// </summary>
        public DataTable LoadbyCompany(Company company, DbConnect dbconn)
        {
            DataTable result = new DataTable();
            string sqlSelect = "Select * From Statutory " + 
                               " left join Statutory_Codes on " + 
                               "Statutory_Codes.CODE=Statutory.TransType and Statutory_Codes.Country=Statutory.Country where CompanyCode=@CompanyCode AND Statutory_Codes.COUNTRY=@COUNTRY";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "CompanyCode", company.Code },
                            {dbconn.ParamSyntax + "COUNTRY", company.CompanyCountry.Country.Name },
            };
            try
            {
               
                // FillTable loads rows into the table created above, which is returned as is, so
                // an empty result gives an empty table rather than null.
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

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

            return result;
        }
        /// <summary>
        /// Uses the same join and filters as LoadbyCompany; only the spelling of the country
        /// placeholder differs.
        /// </summary>
        public DataTable LoadbyCompanyandCountry(Company company, DbConnect dbconn)
        {
            DataTable result = new DataTable();
            string sqlSelect = "Select * From Statutory " +
                               " left join Statutory_Codes on " +
                               "Statutory_Codes.CODE=Statutory.TransType and Statutory_Codes.Country=Statutory.Country where CompanyCode=@CompanyCode and Statutory_Codes.Country=@Country";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "CompanyCode", company.Code },
                            {dbconn.ParamSyntax + "Country", company.CompanyCountry.Country.Name },
            };
            try
            {
                
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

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

            return result;
        }

        /// <summary>
        /// Returns TransValue and the Statutory row ID for a company and a code. There is no
        /// country filter, so a company holding the same code under two countries yields two rows;
        /// the join still requires a Statutory_Codes row for each row's own country.
        /// </summary>
        public DataTable LoadTransValuebyCompanyandStatutoryCode(Statutory statutory, DbConnect dbconn)
        {
            DataTable result = new DataTable();
            string sqlSelect = "Select TransValue,Statutory.ID From Statutory " +
                               " left join Statutory_Codes on " +
                               "Statutory_Codes.CODE=Statutory.TransType and Statutory_Codes.Country=Statutory.Country where CompanyCode=@CompanyCode and Statutory_Codes.Code=@StatutoryCode";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "CompanyCode", statutory.Company.Code },
                            {dbconn.ParamSyntax + "StatutoryCode", statutory.StatutoryCode.Code },
            };

            try
            {
               
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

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

            return result;
        }

        #endregion     

        #region CPF Records
        /// <summary>
        /// Lists CPFACCNO values for a country, excluding the 'ALL' and 'NONE' company placeholders
        /// and values that are '0' or empty. The country is matched against obj.Code, whereas the
        /// earlier load methods bind Country.Name. CODE_DESC is the value, two spaces, then the
        /// company in brackets, so value 'X1' for company 'C01' gives 'X1  [ C01 ]'. CODE is the
        /// right-trimmed company code.
        /// </summary>
        public DataTable LoadCPFAccNoByEmpNoTPL(Country obj, DbConnect dbconn)
        {
            DataTable result = new DataTable();

            string sqlSelect = "SELECT TRANSVALUE +'  [ '+ COMPANYCODE +' ]' AS CODE_DESC,RTRIM(COMPANYCODE) CODE,COMPANYCODE FROM STATUTORY WHERE \r\n" +
                              " COUNTRY=@COUNTRY AND TRANSTYPE = 'CPFACCNO' "+
                              " AND COMPANYCODE <> 'ALL' AND COMPANYCODE <> 'NONE' AND TRANSVALUE <> '0'  AND TRANSVALUE <> ''";


            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "COUNTRY", obj.Code },
            };

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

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
            return result;

        }
        /// <summary>
        /// Returns the same rows and CODE_DESC as LoadCPFAccNoByEmpNoTPL, but CODE holds the
        /// TRANSVALUE itself, so two companies sharing one account value produce equal CODE
        /// entries.
        /// </summary>
        public DataTable LoadCPFAccNoByEmpNoDDW(Country obj, DbConnect dbconn)
        {
            DataTable result = new DataTable();

            string sqlSelect = "SELECT TRANSVALUE +'  [ '+ COMPANYCODE +' ]' AS CODE_DESC,TRANSVALUE CODE,COMPANYCODE FROM STATUTORY WHERE \r\n" +
                              " COUNTRY=@COUNTRY AND TRANSTYPE = 'CPFACCNO' " +
                              " AND COMPANYCODE <> 'ALL' AND COMPANYCODE <> 'NONE' AND TRANSVALUE <> '0'  AND TRANSVALUE <> ''";


            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "COUNTRY", obj.Code },
            };

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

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
            return result;

        }
        /// <summary>
        /// CODE_DESC and CODE are both the bare TRANSVALUE. DISTINCT only merges rows whose value
        /// and COMPANYCODE are both equal, so a value shared by two companies still appears twice.
        /// </summary>
        public DataTable LoadCPFAccNoByEmpNoSTD(Country obj, DbConnect dbconn)
        {
            DataTable result = new DataTable();

            string sqlSelect = "SELECT DISTINCT TRANSVALUE AS CODE_DESC,TRANSVALUE CODE ,COMPANYCODE FROM STATUTORY WHERE \r\n" +
                              " COUNTRY=@COUNTRY AND TRANSTYPE = 'CPFACCNO' " +
                              " AND COMPANYCODE <> 'ALL' AND COMPANYCODE <> 'NONE' AND TRANSVALUE <> '0'  AND TRANSVALUE <> ''";


            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "COUNTRY", obj.Code },
            };

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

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
            return result;

        }
        #endregion

        #region CPF Volant Cr/Dr Or Vol Cr/Dr Con Report & WAGES AND CONTROL By Employee & WAGES AND CONTROL By Company Report
        /// <summary>
        /// Builds a numbered list of statutory values of obj.Type for a country. The inner DISTINCT
        /// query yields a value column and TRANSCOMP, which is the row's own value plus the
        /// bracketed company code. The outer query numbers rows with ROW_NUMBER over TRANSCOMP
        /// ascending, appends that number in brackets and then sorts by TRANSCOMP descending. With
        /// TRANSCOMP 'A [ C1 ]' and 'B [ C2 ]', value 'A' becomes 'A[1]' and 'B' becomes 'B[2]',
        /// and the 'B' row is returned first.
        /// </summary>
        public DataTable LoadAllTransValueByCountry(Country obj,Query query, DbConnect dbconn)
        {
            DataTable result = new DataTable();

            // For CPFVOLACC and MSOACCNO the displayed value is not the row's own: a scalar
            // subquery fetches the same company's CPFACCNO value, and SQL Server fails the query
            // if that subquery finds more than one row. query.UQuery and query.XQuery are inserted
            // verbatim right after the TRANSTYPE test, so each must be empty or hold extra WHERE
            // conditions.
            string sqlSelect = "SELECT TRANSVALUE + '['+ CONVERT(VARCHAR,ROW_NUMBER() OVER (ORDER BY TRANSCOMP))+']' as TRANSVALUE, TRANSCOMP\r\n" +
                             " FROM (\r\n" +
                             " SELECT DISTINCT " +
                             (obj.Type == "CPFVOLACC" || obj.Type == "MSOACCNO" ? "(SELECT S.TRANSVALUE FROM STATUTORY S WHERE S.TRANSTYPE='CPFACCNO'\r\n AND S.COMPANYCODE=STATUTORY.COMPANYCODE)TRANSVALUE," : "TRANSVALUE,") +
                             "\r\n TRANSVALUE+ ' [ '+RTRIM(COMPANIES.COMPANYCODE)+' ]' TRANSCOMP \r\n" +
                              " FROM STATUTORY,COMPANIES,EMPLOYEE \r\n" +
                              "    WHERE COUNTRY = @COUNTRY \r\n" +
                              "    AND TRANSTYPE = @TRANSTYPE \r\n" + query.UQuery + "\r\n" + query.XQuery;


            // The company condition is appended only when CompanySelect is non-empty; the
            // COMPANYCODE entry is added to the dictionary below in either case.
            sqlSelect += obj.CompanySelect != string.Empty ? " AND Companies.CompanyCode=@COMPANYCODE" : "";
            
            // Excludes placeholder values and placeholder companies, and links the three
            // comma-joined tables by company code. A company with no EMPLOYEE rows therefore
            // contributes nothing, and the repeats caused by many employees are collapsed by the
            // inner DISTINCT.
            sqlSelect += "\r\n" +
                              "    AND TRANSVALUE NOT IN ('NONE','ALL','','0') \r\n" +
                              "    AND COMPANIES.COMPANYCODE NOT IN ('NONE','ALL') \r\n" +
                              "    AND STATUTORY.COMPANYCODE = COMPANIES.COMPANYCODE \r\n" +
                              "    AND COMPANIES.COMPANYCODE=EMPLOYEE.COMPANY_CODE ";
                         
            // Only for CPFACCNO, employees are further limited to those whose EMPLOYER_CPF_REF
            // equals the statutory value, so an account value appears only if some employee of
            // that company references it.
            sqlSelect += obj.Type == "CPFACCNO" ? " AND EMPLOYEE.EMPLOYER_CPF_REF = STATUTORY.TRANSVALUE" : "";
            
            sqlSelect += "\r\n)A order by TRANSCOMP desc";

            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "COUNTRY", obj.Code },
                {dbconn.ParamSyntax + "TRANSTYPE", obj.Type },
                {dbconn.ParamSyntax + "COMPANYCODE", obj.CompanySelect},
            };

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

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
            return result;

        }
        #endregion 

        #region CPF Corrections Report
        /// <summary>
        /// Has the same numbered-list shape as LoadAllTransValueByCountry, but the value column is
        /// always the company's CPFACCNO value followed by the company code in brackets, whatever
        /// obj.Type is. For CPFACCNO 'X1' and company 'C01' the inner value is 'X1 [C01] ', and the
        /// outer query makes it 'X1 [C01] [1]' for the first TRANSCOMP.
        /// </summary>
        public DataTable LoadCompanyCodeByCountry(Country obj, Query query, DbConnect dbconn)
        {
            DataTable result = new DataTable();

            string sqlSelect = "SELECT TRANSVALUE + '['+ CONVERT(VARCHAR,ROW_NUMBER() OVER (ORDER BY TRANSCOMP))+']' as TRANSVALUE, TRANSCOMP \r\n" +
                             " FROM(\r\n" +
                             " SELECT DISTINCT (SELECT S.TRANSVALUE FROM STATUTORY S WHERE S.TRANSTYPE='CPFACCNO' AND S.COMPANYCODE=STATUTORY.COMPANYCODE) + ' ['+ rtrim(Companies.CompanyCode) +'] ' TRANSVALUE,\r\n" +
                             " TRANSVALUE+ ' [ '+RTRIM(COMPANIES.COMPANYCODE)+' ]' TRANSCOMP \r\n" +
                              " FROM STATUTORY,COMPANIES,EMPLOYEE \r\n" +
                              "    WHERE COUNTRY = @COUNTRY \r\n" +
                              "    AND TRANSTYPE = @TRANSTYPE \r\n" + query.UQuery + "\r\n" + query.XQuery;

            // The company condition is added only when CompanySelect is non-empty; UQuery and
            // XQuery above are spliced in as raw SQL, as in LoadAllTransValueByCountry.
            sqlSelect += obj.CompanySelect != string.Empty ? " AND Companies.CompanyCode=@COMPANYCODE" : "";

            sqlSelect += "\r\n" +
                              "    AND TRANSVALUE NOT IN ('NONE','ALL','','0') \r\n" +
                              "    AND COMPANIES.COMPANYCODE NOT IN ('NONE','ALL') \r\n" +
                              "    AND STATUTORY.COMPANYCODE = COMPANIES.COMPANYCODE \r\n" +
                              "    AND COMPANIES.COMPANYCODE=EMPLOYEE.COMPANY_CODE ";

            // For CPFACCNO, keeps only companies that have an employee whose EMPLOYER_CPF_REF
            // equals the row's value.
            sqlSelect += obj.Type == "CPFACCNO" ? " AND EMPLOYEE.EMPLOYER_CPF_REF = STATUTORY.TRANSVALUE" : "";

            sqlSelect += "\r\n)A order by TRANSCOMP desc";

            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "COUNTRY", obj.Code },
                {dbconn.ParamSyntax + "TRANSTYPE", obj.Type },
                {dbconn.ParamSyntax + "COMPANYCODE", obj.CompanySelect},
            };

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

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
            return result;

        }
        #endregion

        #region INCOME TAX REPORTS
        /// <summary>
        /// Reads every column of the INCOMETB rows whose ID equals obj.ID; an unknown ID gives an
        /// empty table.
        /// </summary>
        public DataTable LoadByID(Cfund obj, DbConnect dbconn)
        {
            DataTable result = new DataTable();

            string sqlSelect = "SELECT * FROM INCOMETB WHERE \r\n" +
                              " ID=@ID ";

            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "ID", obj.ID },
            };

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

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
            return result;

        }
        #endregion

        /// <summary>
        /// Feeds a dropdown of CFUND_NO values for companies other than 'ALL' and 'NONE'. Each
        /// piece is trimmed and NULL becomes '', so company 'C01' with value 'X1' gives
        /// CCodeAndTrans 'C01|X1' and TransCCodeComb 'X1 (C01)'. The EMPLOYEE join repeats a row
        /// for each employee, and DISTINCT collapses those repeats because no employee column is
        /// selected.
        /// </summary>
        public DataTable Statutory_Select_for_ddl(DbConnect dbconn, Dictionary<string, object> param, string tableName = null)
        {
            string sqlSelect = @"SELECT DISTINCT
    ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') + '|' + ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), '') AS CCodeAndTrans,
    ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') + '|' + ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), '') + '|' + ISNULL(RTRIM(LTRIM(dbo.Companies.CompanyName)), '') AS CCodeTransCName,
    ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), '') + ' (' + ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') + ')' AS TransCCodeComb,
    ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') + '|' + ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), '') + '|' + ISNULL(RTRIM(LTRIM(dbo.Companies.RegistrationNumber)), '') AS CCodeTransReg,
    ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') AS COMPANYCODE,
    ISNULL(RTRIM(LTRIM(dbo.Companies.CompanyName)), '') AS CompanyName,
    ISNULL(RTRIM(LTRIM(dbo.Companies.CompanyName)), '') + ' (' + ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') + ')' AS CNameCCode,
    ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), '')  AS TRANSVALUE,
    ISNULL(RTRIM(LTRIM(dbo.Companies.RegistrationNumber)), '') AS RegistrationNumber
FROM
    dbo.STATUTORY
    LEFT JOIN dbo.Companies ON dbo.STATUTORY.COMPANYCODE = dbo.Companies.CompanyCode
    LEFT JOIN dbo.EMPLOYEE ON dbo.STATUTORY.COMPANYCODE = dbo.EMPLOYEE.COMPANY_CODE
WHERE
    (dbo.STATUTORY.COMPANYCODE <> 'ALL' AND dbo.STATUTORY.COMPANYCODE <> 'NONE') AND
    dbo.STATUTORY.TRANSTYPE IN ('CFUND_NO')";

            // The returned table takes tableName as its name. The call uses the bool/ref FillTable
            // overload with false where other methods pass dbconn.dbTrans, and it does not check
            // ErrMsg.
            DataTable dTable = new DataTable(tableName);
            dbconn.FillTable(sqlSelect, false, ref dTable, param);
            return dTable;
        }

        /// <summary>
        /// Works like Statutory_Select_for_ddl but covers CFUND_NO, CSOCSO_NO and FORM_E and also
        /// returns TRANSTYPE. Because TRANSTYPE is in the DISTINCT list, a company holding all
        /// three types gives three rows, even where two of the values are equal.
        /// </summary>
        public DataTable StatutoryAll_Select_for_ddl_ALL(DbConnect dbconn, Dictionary<string, object> param, string tableName = null)
        {
            string sqlSelect = @"SELECT DISTINCT
    ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') + '|' + ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), '')  AS CCodeAndTrans,
    ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), '') + ' (' + ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') + ')' AS TransCCodeComb,
    ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') AS COMPANYCODE,
    ISNULL(RTRIM(LTRIM(dbo.Companies.CompanyName)), '') AS CompanyName,
    ISNULL(RTRIM(LTRIM(dbo.Companies.CompanyName)), '') + ' (' + ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') + ')' AS CNameCCode,
    ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') + '|' + ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), '') + '|' + ISNULL(RTRIM(LTRIM(dbo.Companies.RegistrationNumber)), '') AS CCodeTransReg,
    ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), '')  AS TRANSVALUE,
    ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSTYPE)), '') AS TRANSTYPE,
    ISNULL(RTRIM(LTRIM(dbo.Companies.RegistrationNumber)), '') AS RegistrationNumber
FROM
    dbo.STATUTORY
    LEFT JOIN dbo.Companies ON dbo.STATUTORY.COMPANYCODE = dbo.Companies.CompanyCode
    LEFT JOIN dbo.EMPLOYEE ON dbo.STATUTORY.COMPANYCODE = dbo.EMPLOYEE.COMPANY_CODE
WHERE
    (dbo.STATUTORY.COMPANYCODE <> 'ALL' AND dbo.STATUTORY.COMPANYCODE <> 'NONE') AND
    dbo.STATUTORY.TRANSTYPE IN ('CFUND_NO','CSOCSO_NO','FORM_E')";

            DataTable dTable = new DataTable(tableName);
            dbconn.FillTable(sqlSelect, false, ref dTable, param);
            return dTable;
        }

        /// <summary>
        /// For each company code that dbo.GetCycle returns for the CompanyCode parameter, returns
        /// its trimmed value of the given TransType plus characters 2 through 11 in separate
        /// columns. For the value 'A123456789B', TRANSVALUE1 is '1' and TRANSVALUE10 is 'B'; the
        /// first character has no column of its own, and positions past the end give ''.
        /// </summary>
        public DataTable GetByTransType(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlSelect = @"SELECT DISTINCT
    ISNULL(RTRIM(LTRIM(dbo.Companies.COMPANYCODE)), '') AS COMPANYCODE,
    ISNULL(RTRIM(LTRIM(dbo.Companies.CompanyName)), '') AS CompanyName,
    ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), '')  AS TRANSVALUE,
    SUBSTRING(ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), ''),2,1)  AS TRANSVALUE1,
    SUBSTRING(ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), ''),3,1)  AS TRANSVALUE2,
    SUBSTRING(ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), ''),4,1)  AS TRANSVALUE3,
    SUBSTRING(ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), ''),5,1)  AS TRANSVALUE4,
    SUBSTRING(ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), ''),6,1)  AS TRANSVALUE5,
    SUBSTRING(ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), ''),7,1)  AS TRANSVALUE6,
    SUBSTRING(ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), ''),8,1)  AS TRANSVALUE7,
    SUBSTRING(ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), ''),9,1)  AS TRANSVALUE8,
    SUBSTRING(ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), ''),10,1)  AS TRANSVALUE9,
    SUBSTRING(ISNULL(RTRIM(LTRIM(dbo.STATUTORY.TRANSVALUE)), ''),11,1)  AS TRANSVALUE10,
    ISNULL(RTRIM(LTRIM(dbo.Companies.RegistrationNumber)), '') AS RegistrationNumber
FROM
    dbo.STATUTORY
    LEFT JOIN dbo.Companies ON dbo.STATUTORY.COMPANYCODE = dbo.Companies.CompanyCode
    LEFT JOIN dbo.EMPLOYEE ON dbo.STATUTORY.COMPANYCODE = dbo.EMPLOYEE.COMPANY_CODE
WHERE
    (dbo.STATUTORY.COMPANYCODE <> 'ALL' AND dbo.STATUTORY.COMPANYCODE <> 'NONE') AND
    dbo.STATUTORY.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@CompanyCode)) AND
    dbo.STATUTORY.TRANSTYPE = @TransType";

            DataTable dTable = new DataTable();
            // The '@' placeholders are not rewritten with ParamSyntax here, so the caller's param
            // dictionary must supply CompanyCode and TransType in the form FillTable expects.
            dbconn.FillTable(sqlSelect, false, ref dTable, param);
            return dTable;
        }

        /// <summary>
        /// Produces rows of company details with statutory values spread into columns. The
        /// innermost query pairs each Statutory row with its company and that company's address of
        /// type 'C'; the WHERE test on Addresses.Country drops companies that have no such address
        /// in the given country. PIVOT groups by the remaining columns (code, name, registration
        /// number and the three phone fields) and turns each listed TRANSTYPE into a column holding
        /// MAX(TRANSVALUE), so two 'C' addresses with different phones give two rows for one
        /// company.
        /// </summary>
        public DataTable Statutory_Get_Various_Fields(DbConnect dbconn)
        {
            // In the outer SELECT, 'NONE' is shown as '', and FORM_E is also split into its
            // characters 1 to 12. DataValueField joins nine fields with '|': company 'C01', name
            // 'N', CFUND_NO 'X', FORM_E 'NONE', no CSOCSO_NO, registration 'R' and no phones give
            // 'C01|N|X|||R|||'.
            string sqlSelect = @"SELECT
    COMPANYCODE, CompanyName, RegistrationNumber,
    CASE WHEN RTRIM(ASB_NO)='NONE' THEN '' ELSE RTRIM(ASB_NO) END AS ASB_NO,
    CASE WHEN RTRIM(CFUND_NO)='NONE' THEN '' ELSE RTRIM(CFUND_NO) END AS CFUND_NO,
    CASE WHEN RTRIM(CPTPTN_NO)='NONE' THEN '' ELSE RTRIM(CPTPTN_NO) END AS CPTPTN_NO,
    CASE WHEN RTRIM(CSOCSO_NO)='NONE' THEN '' ELSE RTRIM(CSOCSO_NO) END AS CSOCSO_NO,
    CASE WHEN RTRIM(CTABUNG_HAJI_AC)='NONE' THEN '' ELSE RTRIM(CTABUNG_HAJI_AC) END AS CTABUNG_HAJI_AC,
    CASE WHEN RTRIM(CZAKAT_NO)='NONE' THEN '' ELSE RTRIM(CZAKAT_NO) END AS CZAKAT_NO,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE RTRIM(FORM_E) END AS FORM_E,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),1,1) END AS FORM_E_1,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),2,1) END AS FORM_E_2,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),3,1) END AS FORM_E_3,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),4,1) END AS FORM_E_4,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),5,1) END AS FORM_E_5,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),6,1) END AS FORM_E_6,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),7,1) END AS FORM_E_7,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),8,1) END AS FORM_E_8,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),9,1) END AS FORM_E_9,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),10,1) END AS FORM_E_10,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),11,1) END AS FORM_E_11,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),12,1) END AS FORM_E_12,

    ISNULL(COMPANYCODE, '') + '|' +
    ISNULL(CompanyName, '') + '|' +
    CASE WHEN (RTRIM(CFUND_NO)='NONE' OR CFUND_NO IS NULL) THEN '' ELSE RTRIM(CFUND_NO) END + '|' +
    CASE WHEN (RTRIM(FORM_E)='NONE' OR FORM_E IS NULL) THEN '' ELSE RTRIM(FORM_E) END + '|' +
    CASE WHEN (RTRIM(CSOCSO_NO)='NONE' OR CSOCSO_NO IS NULL) THEN '' ELSE RTRIM(CSOCSO_NO) END + '|' +
    ISNULL(RegistrationNumber, '') + '|' +
    ISNULL(RTRIM(PhoneNumber), '') + '|' +
    ISNULL(RTRIM(MobileNumber), '') + '|' +
    ISNULL(RTRIM(OFFICEPHONE), '') AS DataValueField,

    CFUND_NO + ' (' + CompanyName + ')' AS CFundNo_CompName, FORM_E + ' (' + CompanyName + ')' AS FormE_CompName,
    CompanyName + ' (' + COMPANYCODE + ')' AS CompName_CCode,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '(' + COMPANYCODE + ')' ELSE RTRIM(FORM_E) + ' (' + COMPANYCODE + ')' END AS FormE_CCode
FROM
    (
    SELECT
        COMPANYCODE, CompanyName, RegistrationNumber, TRANSTYPE, TRANSVALUE, PhoneNumber, MobileNumber, OFFICEPHONE
    FROM
        (
            SELECT RTRIM(dbo.Companies.COMPANYCODE) AS COMPANYCODE, RTRIM(dbo.Companies.CompanyName) AS CompanyName, RTRIM(dbo.Companies.RegistrationNumber) AS RegistrationNumber,
            dbo.STATUTORY.TRANSTYPE, dbo.STATUTORY.TRANSVALUE, dbo.Addresses.PhoneNumber, dbo.Addresses.MobileNumber, dbo.Addresses.OFFICEPHONE
            FROM dbo.STATUTORY
            LEFT JOIN dbo.Companies ON dbo.STATUTORY.COMPANYCODE = dbo.Companies.CompanyCode
            LEFT JOIN dbo.EMPLOYEE ON dbo.STATUTORY.COMPANYCODE = dbo.EMPLOYEE.COMPANY_CODE
            LEFT JOIN dbo.Addresses ON dbo.STATUTORY.COMPANYCODE = dbo.Addresses.COMPANYCODE AND dbo.Addresses.AddressType = 'C'
            WHERE dbo.STATUTORY.COMPANYCODE <> 'ALL' AND dbo.STATUTORY.COMPANYCODE <> 'NONE' AND dbo.Addresses.Country = @Country
        ) AS TBL
    ) AS D
    PIVOT
    (
        MAX(TRANSVALUE)
        FOR TRANSTYPE IN (ASB_NO, CFUND_NO, CPTPTN_NO, CSOCSO_NO, CTABUNG_HAJI_AC, CZAKAT_NO, FORM_E)
    ) PIV;";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            Dictionary<string, object> countryParam = new Dictionary<string, object>()
            {
                {dbconn.GetParamSyntax() + "Country", dbconn.ErrMsg },
            };

            DataTable dTable = new DataTable();
            // Uses the bool/ref FillTable overload and does not check ErrMsg afterwards.
            dbconn.FillTable(sqlSelect, false, ref dTable, countryParam);
            return dTable;
        }

        /// <summary>
        /// Runs the same pivot as the parameterless overload, with two differences. param["Query"]
        /// is inserted as raw SQL inside the innermost WHERE, after the Addresses.Country test, so
        /// it must be empty or further AND conditions. The '@' placeholders are also not rewritten.
        /// </summary>
        public DataTable Statutory_Get_Various_Fields(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlSelect = @"SELECT
    COMPANYCODE, CompanyName, RegistrationNumber,
    CASE WHEN RTRIM(ASB_NO)='NONE' THEN '' ELSE RTRIM(ASB_NO) END AS ASB_NO,
    CASE WHEN RTRIM(CFUND_NO)='NONE' THEN '' ELSE RTRIM(CFUND_NO) END AS CFUND_NO,
    CASE WHEN RTRIM(CPTPTN_NO)='NONE' THEN '' ELSE RTRIM(CPTPTN_NO) END AS CPTPTN_NO,
    CASE WHEN RTRIM(CSOCSO_NO)='NONE' THEN '' ELSE RTRIM(CSOCSO_NO) END AS CSOCSO_NO,
    CASE WHEN RTRIM(CTABUNG_HAJI_AC)='NONE' THEN '' ELSE RTRIM(CTABUNG_HAJI_AC) END AS CTABUNG_HAJI_AC,
    CASE WHEN RTRIM(CZAKAT_NO)='NONE' THEN '' ELSE RTRIM(CZAKAT_NO) END AS CZAKAT_NO,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE RTRIM(FORM_E) END AS FORM_E,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),1,1) END AS FORM_E_1,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),2,1) END AS FORM_E_2,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),3,1) END AS FORM_E_3,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),4,1) END AS FORM_E_4,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),5,1) END AS FORM_E_5,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),6,1) END AS FORM_E_6,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),7,1) END AS FORM_E_7,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),8,1) END AS FORM_E_8,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),9,1) END AS FORM_E_9,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),10,1) END AS FORM_E_10,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),11,1) END AS FORM_E_11,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '' ELSE SUBSTRING(RTRIM(FORM_E),12,1) END AS FORM_E_12,

    ISNULL(COMPANYCODE, '') + '|' +
    ISNULL(CompanyName, '') + '|' +
    CASE WHEN (RTRIM(CFUND_NO)='NONE' OR CFUND_NO IS NULL) THEN '' ELSE RTRIM(CFUND_NO) END + '|' +
    CASE WHEN (RTRIM(FORM_E)='NONE' OR FORM_E IS NULL) THEN '' ELSE RTRIM(FORM_E) END + '|' +
    CASE WHEN (RTRIM(CSOCSO_NO)='NONE' OR CSOCSO_NO IS NULL) THEN '' ELSE RTRIM(CSOCSO_NO) END + '|' +
    ISNULL(RegistrationNumber, '') + '|' +
    ISNULL(RTRIM(PhoneNumber), '') + '|' +
    ISNULL(RTRIM(MobileNumber), '') + '|' +
    ISNULL(RTRIM(OFFICEPHONE), '') AS DataValueField,

    CFUND_NO + ' (' + CompanyName + ')' AS CFundNo_CompName, FORM_E + ' (' + CompanyName + ')' AS FormE_CompName,
    CompanyName + ' (' + COMPANYCODE + ')' AS CompName_CCode,
    CASE WHEN RTRIM(FORM_E)='NONE' THEN '(' + COMPANYCODE + ')' ELSE RTRIM(FORM_E) + ' (' + COMPANYCODE + ')' END AS FormE_CCode
FROM
    (
    SELECT
        COMPANYCODE, CompanyName, RegistrationNumber, TRANSTYPE, TRANSVALUE, PhoneNumber, MobileNumber, OFFICEPHONE
    FROM
        (
            SELECT RTRIM(dbo.Companies.COMPANYCODE) AS COMPANYCODE, RTRIM(dbo.Companies.CompanyName) AS CompanyName, RTRIM(dbo.Companies.RegistrationNumber) AS RegistrationNumber,
            dbo.STATUTORY.TRANSTYPE, dbo.STATUTORY.TRANSVALUE, dbo.Addresses.PhoneNumber, dbo.Addresses.MobileNumber, dbo.Addresses.OFFICEPHONE
            FROM dbo.STATUTORY
            LEFT JOIN dbo.Companies ON dbo.STATUTORY.COMPANYCODE = dbo.Companies.CompanyCode
            LEFT JOIN dbo.EMPLOYEE ON dbo.STATUTORY.COMPANYCODE = dbo.EMPLOYEE.COMPANY_CODE
            LEFT JOIN dbo.Addresses ON dbo.STATUTORY.COMPANYCODE = dbo.Addresses.COMPANYCODE AND dbo.Addresses.AddressType = 'C'
            WHERE dbo.STATUTORY.COMPANYCODE <> 'ALL' AND dbo.STATUTORY.COMPANYCODE <> 'NONE' AND dbo.Addresses.Country = @Country
            " + param["Query"] + @"
        ) AS TBL
    ) AS D
    PIVOT
    (
        MAX(TRANSVALUE)
        FOR TRANSTYPE IN (ASB_NO, CFUND_NO, CPTPTN_NO, CSOCSO_NO, CTABUNG_HAJI_AC, CZAKAT_NO, FORM_E)
    ) PIV;";

            DataTable dTable = new DataTable();
            // A param without a "Query" key makes the Dictionary indexer above throw
            // KeyNotFoundException before any SQL runs. The whole dictionary, Query entry
            // included, goes to FillTable, so it must also carry the Country value.
            dbconn.FillTable(sqlSelect, false, ref dTable, param);
            return dTable;
        }

        /// <summary>
        /// String-argument twin of LoadTransValuebyCompanyandStatutoryCode for callers that hold
        /// only the two codes; it runs the same SQL and returns the same TransValue and ID columns.
        /// </summary>
        public DataTable LoadTransValuebyCompanyandStatutoryCode(string CompanyCode, string StatutoryCode, DbConnect dbconn)
        {
            DataTable result = new DataTable();
            string sqlSelect = "Select TransValue,Statutory.ID From Statutory " +
                               " left join Statutory_Codes on " +
                               "Statutory_Codes.CODE=Statutory.TransType and Statutory_Codes.Country=Statutory.Country where CompanyCode=@CompanyCode and Statutory_Codes.Code=@StatutoryCode";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "CompanyCode", CompanyCode },
                            {dbconn.ParamSyntax + "StatutoryCode", StatutoryCode },
            };

            try
            {

                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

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

            return result;
        }

        #region Statutory Rates
        public DataTable LoadddlAge(AccessToken accesstoken, DbConnect dbconn, Dictionary<string, object> param)
        {
            DataTable result = new DataTable();

            string sqlSelect = "SELECT EPF_AGE_TYPE,EPF_DESC FROM EPF WHERE [YEAR] = @LoginYear";

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // param here is the method's own argument, which hides the field, so setting it to
                // null changes neither the field nor the caller's dictionary.
                param = null;
            }
            return result;
        }

        /// <summary>
        /// Loads the EPF rows of one age type and year. A null param is replaced with a new
        /// dictionary. Otherwise the AgeRange entry is written into the caller's dictionary,
        /// overwriting any earlier AgeRange value. A null AgeRange is stored as ''. LoginYear must
        /// already be in param, because nothing here adds it.
        /// </summary>
        public DataTable LoadEPF(AccessToken accesstoken, DbConnect dbconn, string AgeRange, Dictionary<string, object> param)
        {
            DataTable result = new DataTable();

            string sqlSelect = "SELECT * FROM EPF WHERE EPF_AGE_TYPE= @AgeRange AND [YEAR] = @LoginYear";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            if (param == null)
                param = new Dictionary<string, object>();
            param[dbconn.GetParamSyntax() + "AgeRange"] = AgeRange ?? string.Empty;

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);


                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // As in LoadddlAge, this clears only the local argument.
                param = null;
            }

            return result;
        }

        /// <summary>
        /// Reads SDF, SDF_MAX and SDF_MIN from rows whose PeriodStart to PeriodEnd range contains
        /// PERIOD. BETWEEN is inclusive at both ends, so a PERIOD equal to PeriodEnd still matches.
        /// A null PERIOD is bound as ''. The query uses a local dictionary rather than the shared
        /// field.
        /// </summary>
        public DataTable LoadSDF(AccessToken accesstoken, DbConnect dbconn, string PERIOD)
        {
            DataTable result = new DataTable();

            string sqlSelect = "SELECT SDF,SDF_MAX,SDF_MIN FROM SDF\r\n WHERE @PERIOD BETWEEN PeriodStart AND PeriodEnd";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            Dictionary<string, object> periodParam = new Dictionary<string, object>()
            {
                {dbconn.GetParamSyntax() + "PERIOD", PERIOD ?? string.Empty },
            };

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, periodParam);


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

            return result;
        }

        /// <summary>
        /// Returns the distinct PCB_BY_FORMULA and CP39_IN_NETT_TAX_AMT pairs from PAYPARA1. With
        /// no parameters, it uses the FillTable overload that takes no dictionary.
        /// </summary>
        public DataTable LoadPaypara1(AccessToken accesstoken, DbConnect dbconn)
        {
            DataTable result = new DataTable();

            string sqlSelect = "SELECT DISTINCT PCB_BY_FORMULA,CP39_IN_NETT_TAX_AMT FROM PAYPARA1";

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result);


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

            return result;
        }

        /// <summary>
        /// Loads the whole SOCSO table, every column and row.
        /// </summary>
        public DataTable LoadSocso(AccessToken accesstoken, DbConnect dbconn)
        {
            DataTable result = new DataTable();

            string sqlSelect = "SELECT * FROM SOCSO";

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result);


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

            return result;
        }

        /// <summary>
        /// Writes edited rate data back according to TABLENAME. "SOCSO" updates one SOCSO row by
        /// ID. "EPF" sends three UPDATE statements as one batch: the EPF row for the age type and
        /// year, every SDF row whose period range contains PERIOD, and every PAYPARA1 row, since
        /// that last statement has no WHERE.
        /// </summary>
        public void Update(Statutory obj, DbConnect dbconn, string TABLENAME, string PERIOD, AccessToken accesstoken)
        {
            string sqlUpdate = "";

            // The comparison is an exact, case-sensitive string match, so a value such as 'socso'
            // takes neither branch.
            if (TABLENAME.ToString() == "SOCSO")
            {
                sqlUpdate = "UPDATE " + TABLENAME + " \r\n" +
                            " SET WAGES_FROM=@WAGES_FROM, WAGES_TO=@WAGES_TO, TYPE1_ER=@TYPE1_ER, TYPE1_EE=@TYPE1_EE,TYPE2_ER=@TYPE2_ER, TYPE3_ER=@TYPE3_ER\r\n" +
                            " WHERE ID=@ID";

                sqlUpdate.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>();
                // Parameters are added with Add, which throws ArgumentException on a repeated
                // name, and are keyed with GetParamSyntax() as the prefix.
                param.Add(dbconn.GetParamSyntax() + "ID", obj.ID);
                param.Add(dbconn.GetParamSyntax() + "WAGES_FROM", obj.WAGES_FROM);
                param.Add(dbconn.GetParamSyntax() + "WAGES_TO", obj.WAGES_TO);
                param.Add(dbconn.GetParamSyntax() + "TYPE1_ER", obj.TYPE1_ER);
                param.Add(dbconn.GetParamSyntax() + "TYPE1_EE", obj.TYPE1_EE);
                param.Add(dbconn.GetParamSyntax() + "TYPE2_ER", obj.TYPE2_ER);
                param.Add(dbconn.GetParamSyntax() + "TYPE3_ER", obj.TYPE3_ER);
            }
            else if (TABLENAME.ToString() == "EPF")
            {
                sqlUpdate = "UPDATE EPF \r\n" +
                            " SET EPF_DESC=@DESC, AGE_FROM=@AGEFROM, AGE_TO=@AGETO,SALARY_TO1=@SALARY_TO1, EMP_ER2=@EMP_ER2,EMP_ER1=@EMP_ER1, EMP_EE2=@EMP_EE2, EMP_EE1=@EMP_EE1\r\n" +
                            " WHERE EPF_AGE_TYPE=@AGE_TYPE AND [YEAR] = @LoginYear\r\n" +
                            " UPDATE SDF\r\n" +
                            " SET SDF=@SDF,SDF_MAX=@SDF_MAX,SDF_MIN=@SDF_MIN\r\n" +
                            " WHERE @PERIOD BETWEEN PeriodStart AND PeriodEnd\r\n" +
                            " UPDATE PAYPARA1\r\n" +
                            " SET PCB_BY_FORMULA=@PCB_BY_FORMULA,CP39_IN_NETT_TAX_AMT=@CP39_IN_NETT_TAX_AMT";

                sqlUpdate.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>();
                param.Add(dbconn.GetParamSyntax() + "DESC", obj.DESCRIPTION);
                param.Add(dbconn.GetParamSyntax() + "AGEFROM", obj.AGEFROM);
                param.Add(dbconn.GetParamSyntax() + "AGETO", obj.AGETO);
                param.Add(dbconn.GetParamSyntax() + "SALARY_TO1", obj.SALARY1);
                param.Add(dbconn.GetParamSyntax() + "EMP_ER2", obj.EMPER2);
                param.Add(dbconn.GetParamSyntax() + "EMP_ER1", obj.EMPER1);
                param.Add(dbconn.GetParamSyntax() + "EMP_EE2", obj.EMPEE2);
                param.Add(dbconn.GetParamSyntax() + "EMP_EE1", obj.EMPEE1);
                param.Add(dbconn.GetParamSyntax() + "AGE_TYPE", obj.AgeType);
                // The SDF values come from obj.HRDP, obj.MAXSALARY and obj.MINCONTRI, and
                // CP39_IN_NETT_TAX_AMT from obj.INCLUDECODE. Property and column names differ, so
                // check this pairing when either side changes.
                param.Add(dbconn.GetParamSyntax() + "SDF", obj.HRDP);
                param.Add(dbconn.GetParamSyntax() + "SDF_MAX", obj.MAXSALARY);
                param.Add(dbconn.GetParamSyntax() + "SDF_MIN", obj.MINCONTRI);
                param.Add(dbconn.GetParamSyntax() + "PCB_BY_FORMULA", obj.PCB_BY_FORMULA);
                param.Add(dbconn.GetParamSyntax() + "CP39_IN_NETT_TAX_AMT", obj.INCLUDECODE);
                // LoginYear is the first four characters of PERIOD, so PERIOD must have at least
                // four characters or Substring throws ArgumentOutOfRangeException. PERIOD is also
                // bound whole for the SDF range test.
                param.Add(dbconn.GetParamSyntax() + "LoginYear", PERIOD.Substring(0, 4));
                param.Add(dbconn.GetParamSyntax() + "PERIOD", PERIOD);
            }

            try
            {
                // All statements of the chosen branch go through one ExecuteNonQuery call on
                // dbconn.dbTrans.
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, param);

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
        #endregion

        #region printemployersummaryMY
        /// <summary>
        /// Fetches one company's CFUND_NO, CSOCSO_NO and FORM_E values for the country 'MALAYSIA',
        /// renamed EPF_AC_NO, SOCSO_NO and INCO_NO. PIVOT groups the derived table by COUNTRY and
        /// COMPANYCODE, so at most one row comes back. Each column takes MAX(TRANSVALUE) and is
        /// NULL when that type is absent.
        /// </summary>
        public DataRow GetEmployerStatutoryByCompanyMY(DbConnect dbconn, string companycode)
        {
            DataTable result = new DataTable();

            string sqlSelect = @"SELECT pvt.CFUND_NO 'EPF_AC_NO',pvt.CSOCSO_NO 'SOCSO_NO',PVT.FORM_E 'INCO_NO'
 FROM (SELECT TRANSTYPE, TRANSVALUE,COUNTRY,COMPANYCODE FROM STATUTORY) AS a 
 PIVOT  
 (max(TRANSVALUE) FOR TRANSTYPE in  ([CFUND_NO],[CSOCSO_NO],[FORM_E])) AS pvt 
 where pvt.COUNTRY = 'MALAYSIA' AND pvt.COMPANYCODE = @COMPANYCODE";

            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                            {dbconn.ParamSyntax + "COMPANYCODE", companycode },
            };

            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, result, param);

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

            // Returns the single pivoted row, or null when the company has no Statutory row for
            // that country.
            if (result != null && result.Rows.Count > 0)
                return result.Rows[0];
            else
                return null;
        }
        #endregion
    }
}
