/*
 * Reads and writes company data, mainly in the Companies table, joined as needed to
 * Companies_Countries, COUNTRIES, Addresses, EMPLOYEE, PAYPARA1, EMPSERV and P_HTRX, always
 * through the DbConnect the caller passes in. Most methods write SQL with '@' placeholders,
 * replace every '@' with dbconn.ParamSyntax, put matching keys into the shared param field, run
 * the statement on dbconn.dbTrans, and turn a non-empty dbconn.ErrMsg into an Exception. Changes
 * go through ExecuteNonQuery, counts and single values come back through ExecuteScalar with a ref
 * variable, and row sets come from FillTable into a new DataTable. The param field is rebuilt at
 * the start of each such call and cleared in finally, so no values carry over between calls.
 * GetCompanyNameByCompanyCode, GetByCompanyCode, GetAll and GetCompanyCodeAndNameJoinEmp work
 * differently: they call a FillTable overload taking false and a ref table, skip the ErrMsg check,
 * and the first two use the caller's parameter dictionary as given.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no connection of its own: every method works through the DbConnect it is given, so the
    /// caller decides which connection and transaction the work runs in.
    /// </summary>
    public class CompanyDAL
    {
        /// <summary>
        /// Parameter dictionary shared by most methods; each of them replaces it with a new
        /// dictionary before running and sets it back to null in finally, so the instance keeps no
        /// parameter values after a call returns or throws.
        /// </summary>
        private Dictionary<string, object> param;

        /// <summary>
        /// The SQL text in this class spells out Companies directly rather than reading this
        /// constant.
        /// </summary>
        public const string tablename = "Companies";

        public CompanyDAL()
        {
        }

        public void Insert(Company company, DbConnect dbconn)
        {
            // The column list and the VALUES list are built in step, so they always have the same
            // number of entries: Photograph appears in both only when company.Photograph is
            // non-null.
            string sql = "INSERT INTO Companies\r\n(\r\n[CompanyCode],\r\n[CompanyName],\r\n[RegistrationNumber],\r\n[WebsiteAddress],\r\n[Description]";
            sql += company.Photograph != null ? "\r\n,[Photograph]" : "";
            sql += "\r\n)\r\nValues\r\n(\r\n@CompanyCode,\r\n@CompanyName,\r\n@RegistrationNumber,\r\n@WebsiteAddress,\r\n@Description";
            sql += company.Photograph != null ? "\r\n,@Photograph" : "";
            sql += "\r\n) ";

            // Every '@' in the text becomes dbconn.ParamSyntax, and the dictionary keys are built
            // with the same prefix, so placeholders and keys match whatever marker the provider
            // uses; for example, a ':' syntax turns @CompanyCode into :CompanyCode and the key
            // into :CompanyCode as well.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CompanyCode",  company.Code},
                    {dbconn.ParamSyntax +"CompanyName",  company.Name},
                    {dbconn.ParamSyntax +"RegistrationNumber",  company.RegistrationNumber},
                    {dbconn.ParamSyntax +"WebsiteAddress",  company.WebsiteAddress},
                    {dbconn.ParamSyntax +"Description",  company.Description},
                };
            // Kept in step with the conditional Photograph column above, so the dictionary holds a
            // value exactly when the statement has the placeholder.
            if (company.Photograph != null)
            {
                param.Add(dbconn.ParamSyntax + "Photograph", company.Photograph);
            }
            try
            {
                // DbConnect reports failures through ErrMsg, so a non-empty trimmed message after
                // the call is raised as an Exception for the caller.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
                // Runs on success and on failure alike, clearing the shared field.
                param = null;
            }
        }

        public void Update(Company company, DbConnect dbconn)
        {
            // CompanyCode serves only as the row key in WHERE and is never in the SET list, so
            // this method cannot change a company's code.
            string sql = "Update Companies\r\nSET\r\n[CompanyName]=@CompanyName,\r\n[RegistrationNumber]=@RegistrationNumber,\r\n[WebsiteAddress]=@WebsiteAddress,\r\n[Description]=@Description";

            // When Photograph is null, the column is left out of SET and the stored picture stays
            // as it was; UpdatePhotoNull is the method that sets it to NULL.
            if (company.Photograph != null)
            {
                sql += "\r\n,[Photograph]=@Photograph";
            }

            sql += "\r\n where\r\n CompanyCode=@CompanyCode ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            // CompanyCode binds the WHERE clause; the other four values bind SET.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CompanyCode",  company.Code},
                    {dbconn.ParamSyntax +"CompanyName",  company.Name},
                    {dbconn.ParamSyntax +"RegistrationNumber",  company.RegistrationNumber},
                    {dbconn.ParamSyntax +"WebsiteAddress",  company.WebsiteAddress},
                    {dbconn.ParamSyntax +"Description",  company.Description},
                };
            if (company.Photograph != null)
            {
                param.Add(dbconn.ParamSyntax + "Photograph", company.Photograph);
            }
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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

        public void Delete(Company company, DbConnect dbconn)
        {
            // Removes rows whose CompanyCode matches; only company.Code is read from the object,
            // and rows in other tables are not touched by this statement.
            string sql = "Delete From Companies\r\nwhere\r\nCompanyCode=@CompanyCode";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CompanyCode",  company.Code}
                };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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

        public int CodeCount(Company company, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // Starts at 0 and is overwritten through ref by ExecuteScalar.
            int iCount = 0;
            // A result of 0 means no row holds this code, and 1 or more means the code is already
            // stored.
            string sql = "Select\r\nCount(*)\r\nFrom Companies\r\nwhere\r\nCompanyCode=@CompanyCode";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CompanyCode",  company.Code}
                };
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref iCount, param);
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
            return iCount;


        }

        public int NameCount(Company company, DbConnect dbconn)
        {
            int iCount = 0;
            // Counts every row with this exact name, including the company's own row if it is
            // already stored.
            string sql = "Select\r\nCount(*)\r\nFrom Companies\r\nwhere\r\nCompanyName=@CompanyName";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CompanyName",  company.Name}
                };
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref iCount, param);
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
            return iCount;


        }

        public int NameSameCodeDifferentCount(Company company, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            int iCount = 0;
            // Counts rows that share the name but have another code, so the company's own row is
            // left out. With stored rows (A1, Acme) and (B2, Acme), a company A1/Acme gives 1, and
            // a new company C3/Acme gives 2.
            string sql = "Select\r\nCount(*)\r\nFrom Companies\r\nwhere\r\nCompanyName=@CompanyName\r\nand\r\nCompanyCode<>@CompanyCode";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CompanyCode",  company.Code},
                    {dbconn.ParamSyntax +"CompanyName",  company.Name}
                };
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref iCount, param);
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
            return iCount;
        }

        public string LoadNamebyCode(Company company, DbConnect dbconn)
        {
            // Starts empty and is filled through ref by ExecuteScalar.
            string _Data = "";
            // RTRIM strips trailing spaces from the stored name, so a fixed-width value such as
            // 'Acme   ' comes back as 'Acme'.
            string _SQL = "Select\r\nRTRIM(CompanyName) as CompanyName\r\nFrom Companies\r\nwhere\r\nCompanyCode=@CompanyCode";

            _SQL = _SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CompanyCode", company.Code}
                };
            try
            {
                dbconn.ExecuteScalar(_SQL, dbconn.dbTrans, ref _Data, param);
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
            return _Data;
        }
        public string LoadRegistrationNumberbyCode(Company company, DbConnect dbconn)
        {
            string _Data = "";
            // Same shape as LoadNamebyCode, but reads RegistrationNumber instead of CompanyName.
            string _SQL = "Select\r\nRTRIM([RegistrationNumber]) as RegistrationNumber\r\nFrom Companies\r\nwhere\r\nCompanyCode=@CompanyCode";

            _SQL = _SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CompanyCode", company.Code}
                };
            try
            {
                dbconn.ExecuteScalar(_SQL, dbconn.dbTrans, ref _Data, param);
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
            return _Data;
        }


        public DataTable Load(DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // Returns every column of every company and binds no parameters, so there is no '@'
            // rewrite.
            string sql = "Select\r\n*\r\nFrom Companies";
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dataTable);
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

            }
            return dataTable;

        }

        public DataTable LoadCode(DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // Returns only the code column, trimmed; there is no finally here because this method
            // never sets param.
            string _SQL = "Select\r\nRTRIM(CompanyCode) CompanyCode\r\nFrom Companies";
            try
            {
                dbconn.FillTable(_SQL, dbconn.dbTrans, dataTable);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataTable;
        }

        public DataTable LoadCodeandName(DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // Returns code and name, both trimmed, for every company, with no filter.
            string _SQL = "Select\r\nRTRIM(CompanyCode) as CompanyCode,\r\nRTRIM(CompanyName) as CompanyName\r\nFrom Companies";
            try
            {
                dbconn.FillTable(_SQL, dbconn.dbTrans, dataTable);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataTable;
        }

        public DataTable LoadCodeandNamebyCountryCode(Company company, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // Because of the inner joins, a company appears only if it has a Companies_Countries
            // row for this country whose Country also exists in COUNTRIES, and it appears once for
            // each such link row.
            string _SQL = "SELECT\r\nRTRIM(Companies_Countries.CompanyCode) CompanyCode,\r\nRTRIM(Companies.CompanyName) AS COMPANYNAME\r\nFROM Companies_Countries\r\nINNER JOIN COUNTRIES AS c\r\nON Companies_Countries.Country = c.Country\r\nINNER JOIN Companies\r\nON Companies_Countries.CompanyCode = Companies.CompanyCode\r\nWHERE\r\nc.Country=@CountryCode";

            _SQL = _SQL.Replace("@", dbconn.ParamSyntax);
            // The country code is read from company.CompanyCountry.Country.Code, so that whole
            // chain must be populated.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CountryCode", company.CompanyCountry.Country.Code}
                };
            try
            {
                dbconn.FillTable(_SQL, dbconn.dbTrans, dataTable, param);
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
            return dataTable;
        }
        /// <summary>
        /// This overload takes the country code directly; its SQL and result columns are the same
        /// as the Company overload.
        /// </summary>
        public DataTable LoadCodeandNamebyCountryCode(string country, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            string _SQL = "SELECT\r\nRTRIM(Companies_Countries.CompanyCode) CompanyCode,\r\nRTRIM(Companies.CompanyName) AS COMPANYNAME\r\nFROM Companies_Countries\r\nINNER JOIN COUNTRIES AS c\r\nON Companies_Countries.Country = c.Country\r\nINNER JOIN Companies\r\nON Companies_Countries.CompanyCode = Companies.CompanyCode\r\nWHERE\r\nc.Country=@CountryCode";

            _SQL = _SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CountryCode", country}
                };
            try
            {
                dbconn.FillTable(_SQL, dbconn.dbTrans, dataTable, param);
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
            return dataTable;
        }

        public DataTable LoadCodeandNamebyCountryCodeNotInAllNone(string country, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // Drops the codes 'NONE' and 'ALL', and formats the display column as the code
            // followed by the bracketed name: code 'C01' with name 'Acme' gives 'C01 [ Acme ] ',
            // trailing space included.
            string _SQL = "\r\nSELECT RTRIM(Companies_Countries.CompanyCode) CompanyCode,\r\nRTRIM(Companies.CompanyCode)+' [ '+ RTRIM(Companies.CompanyName)+' ] ' AS COMPANYNAME \r\nFROM Companies_Countries\r\nINNER JOIN COUNTRIES AS c\r\nON Companies_Countries.Country = c.Country\r\nINNER JOIN Companies\r\nON Companies_Countries.CompanyCode = Companies.CompanyCode\r\nWHERE\r\nc.Country=@CountryCode AND Companies.CompanyCode NOT IN ('NONE','ALL')";

            _SQL = _SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CountryCode", country}
                };
            try
            {
                dbconn.FillTable(_SQL, dbconn.dbTrans, dataTable, param);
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
            return dataTable;
        }

 

        public DataTable LoadCodebyCountry(Country country, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // The comma join keeps only companies that have a link row, and DISTINCT merges a code
            // that has several link rows for the same country into a single row.
            string _SQL = "Select distinct\r\n RTRIM(Companies.CompanyCode) as CompanyCode\r\n From Companies,Companies_Countries\r\n where\r\n Companies.CompanyCode=Companies_Countries.CompanyCode and [Country]=@Country";

            _SQL = _SQL.Replace("@", dbconn.ParamSyntax);
            // The bound value is country.Name, compared against the [Country] column.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"Country",  country.Name}
                };
            try
            {
                dbconn.FillTable(_SQL, dbconn.dbTrans, dataTable, param);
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
            return dataTable;
        }

        public DataTable LoadCompanyandAddressbyCompanyCodeandAddressType(Company company, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // Returns one row for each pairing of a matching address with a Companies_Countries
            // row for the company; each row carries the company fields, the address and contact
            // fields, and the PROFILECODE of the link row.
            string _SQL = "SELECT\r\nC.CompanyCode,\r\nC.CompanyName,\r\nC.RegistrationNumber,\r\nC.WebsiteAddress,\r\nC.Description,\r\nC.Photograph,\r\nA.Address1,\r\nA.Country,\r\nA.Address2,\r\nA.Address3,\r\nA.Postal,\r\nA.EmergencyContact,\r\nA.PhoneNumber,\r\nA.FaxNumber,\r\nA.Email,\r\nA.DESIGNATION,\r\nA.OFFICEPHONE,\r\nA.OFFICEEXT,\r\nA.OFFICEMAIL,\r\nA.OFFICEFAX,\r\nA.PagerNumber,\r\ncc.PROFILECODE\r\nFROM Companies AS C\r\nLEFT JOIN Addresses AS A\r\nON A.COMPANYCODE = C.CompanyCode\r\nINNER JOIN Companies_Countries AS cc\r\nON A.COMPANYCODE = cc.CompanyCode\r\nWHERE\r\nC.CompanyCode=@COMPANYCODE\r\nAND\r\nA.AddressType=@AddressType";

            _SQL = _SQL.Replace("@", dbconn.ParamSyntax);
            // The address type is read from company.Address.Type, so company.Address must be set.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"COMPANYCODE",  company.Code},
                    {dbconn.ParamSyntax +"AddressType",  company.Address.Type}
                };
            try
            {
                dbconn.FillTable(_SQL, dbconn.dbTrans, dataTable, param);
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
            return dataTable;
        }

        public DataTable LoadNameandAddress123andPostalCodebyCompanyandAddressType(Company company, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            string _SQL = "SELECT\r\nRTRIM(C.CompanyName) as CompanyName,\r\nRTRIM(A.Address1) as Address1,\r\nRTRIM(A.Address2) as Address2,\r\nRTRIM(A.Address3) as Address3,\r\nRTRIM(A.Postal) as Postal\r\nFROM  Companies AS C\r\ninner JOIN Addresses AS A\r\nON A.COMPANYCODE = C.CompanyCode\r\nWHERE\r\nC.CompanyCode=@COMPANYCODE\r\nAND\r\nA.AddressType=@AddressType";

            _SQL = _SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"COMPANYCODE",  company.Code},
                    {dbconn.ParamSyntax +"AddressType",  company.Address.Type}
                };
            try
            {
                dbconn.FillTable(_SQL, dbconn.dbTrans, dataTable, param);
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
            return dataTable;
        }

        public DataTable LoadNameandWebsitebyEmployeeCode(Employee employee, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // The constant '' Logo adds a Logo column whose values are empty strings; the employee
            // is matched on EMP_NO and linked to the company through EMPLOYEE.CompanyCode.
            string _SQL = "SELECT\r\nC.CompanyName,\r\nC.WebsiteAddress,\r\n'' Logo\r\nFROM Companies AS C\r\ninner join EMPLOYEE as E\r\non E.CompanyCode=C.CompanyCode\r\nWHERE\r\nE.EMP_NO=@Emp_No";

            _SQL = _SQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"Emp_No",  employee.No}
                };
            try
            {
                dbconn.FillTable(_SQL, dbconn.dbTrans, dataTable, param);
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
            return dataTable;
        }

        public DataTable LoadCodeAndNameByCountryAndProfile(Profile profile, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // REPLACE doubles each single quote in the returned code, so a stored code A'B comes
            // back as A''B, while the name is only trimmed.
            string _SQL = "SELECT\r\nRTRIM(REPLACE(CC.COMPANYCODE,'''','''''')) COMPANYCODE,\r\nRTRIM(C.COMPANYNAME) AS COMPANYNAME \r\nFROM Companies_Countries CC,\r\nCompanies C,\r\nCOUNTRIES CT \r\nWHERE\r\nCC.COUNTRY=CT.COUNTRY\r\nAND\r\nCC.COMPANYCODE=C.COMPANYCODE\r\nAND\r\nCC.COUNTRY=@COUNTRY\r\nAND\r\nCC.PROFILECODE=@PROFILECODE";

            _SQL = _SQL.Replace("@", dbconn.ParamSyntax);
            // Both the country name and the profile code come from the Profile, so profile.Country
            // must be set.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"COUNTRY",  profile.Country.Name},
                    {dbconn.ParamSyntax +"PROFILECODE",  profile.Code}
                };
            try
            {
                dbconn.FillTable(_SQL, dbconn.dbTrans, dataTable, param);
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
            return dataTable;
        }

        public DataTable LoadCompanyDefaultSetting(Company company, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // Links a company to its PAYPARA1 settings through the PROFILECODE in
            // Companies_Countries; a company with several link rows gets one row for each profile
            // found.
            string sql = "SELECT P.PROFILECODE, C.CompanyCode, P.RETIRE_AGE,P.PROBATION_PRD,P.HIRED_AGE \r\n FROM PAYPARA1 P, Companies C, Companies_Countries CC WHERE P.PROFILECODE = CC.PROFILECODE \r\n AND CC.CompanyCode = C.CompanyCode AND C.CompanyCode = @CompanyCode";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"CompanyCode",  company.Code}
                };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dataTable, param);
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

            return dataTable;
        }




        public DataTable GetDistinctCompanyCodeFromEmployeeByQuery(Query query, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // The caller's UQuery and XQuery are appended directly after EMP_NO<>'', so each must
            // be empty or begin with a connector such as AND. The CODE_DESC subquery looks up the
            // trimmed company name for each distinct code.
            string sql = "SELECT DISTINCT RTRIM(COMPANY_CODE) CODE, \r\n (SELECT RTRIM(CompanyName) FROM Companies WHERE CompanyCode = COMPANY_CODE)CODE_DESC \r\n FROM EMPLOYEE WHERE EMP_NO<>'' " + query.UQuery + query.XQuery;
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dataTable);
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
                // param is never assigned in this method; the finally only clears it.
                param = null;
            }
            return dataTable;

        }


        public DataTable LoadCommonLawReport(Period period, Company company, Query query, DbConnect dbconn)
        {
            // The dictionary must exist before BindList is called, because BindList receives it
            // together with company.Code; the text BindList returns is placed inside the IN (...)
            // list for C.CompanyCode.
            param = new Dictionary<string, object>();
            string companyCodes = MultiCurrencyDAL.BindList(param, company.Code, "COMPANY_CODE", dbconn);
            // The inner query yields one row per employee with a positive BASIC amount in P_HTRX
            // for the period. Three correlated subqueries read NEW_SALARY from EMPSERV for that
            // employee, company and period: Large when the value is at least '1600' and CATEGORY
            // is not IND, small when it is below '1600' and not IND, and IND_EMP when CATEGORY is
            // IND. Query.Decrypt supplies the column expression text, chosen by dbconn.IsEncrypt.
            string sql = "select CompanyName,SUM(ISNULL(Large,0))Large,SUM(ISNULL(small,0))small,SUM(ISNULL(IND_EMP,0))IND_EMP,(SUM(isnull(Large,0))+SUM(ISNULL(small,0))+SUM(ISNULL(IND_EMP,0))) Total from \r\n(select CompanyName, \r\n(select " + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + " from EMPSERV where empserv.emp_no=Employee.emp_no and empserv.company=C.companycode and period=@period \r\n        and " + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + ">='1600' and CATEGORY <> 'IND') Large,\r\n(select " + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + " from EMPSERV where empserv.emp_no=Employee.emp_no and empserv.company=C.companycode and period=@period \r\n        and " + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + "<'1600' and CATEGORY <> 'IND')small,\r\n(select " + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + " from EMPSERV where empserv.emp_no=Employee.emp_no and empserv.company=C.companycode and period=@period \r\nand CATEGORY='IND')IND_EMP \r\nfrom Employee,Companies C,P_HTRX P \r\nwhere COMPANY_CODE=C.CompanyCode \r\nAND Employee.EMP_NO=P.EMPCODE \r\nAND P.PERIOD=@Period\r\nand P.COMPANY=C.CompanyCode\r\nand Employee.COMPANY_CODE=P.COMPANY\r\nAND (P.PAYCODE='BASIC' and " + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + " >0 )\r\nAND C.CompanyCode in (" + companyCodes + ")\r\n" + query.XQuery + query.UQuery;


            // WageQuery 'Y' adds EMP_NO = '' to the inner WHERE, 'Q' excludes the employees
            // matched by WQuery, and any other value adds nothing.
            if (query.WageQuery == "Y")
            {
                sql = sql + " and EMPLOYEE.EMP_NO='' \r\n";
            }
            else if (query.WageQuery == "Q")
            {
                sql = sql + " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \r\n";
            }

            // Closes the inner query and sums each bucket per CompanyName, with ISNULL turning
            // empty buckets into 0 and Total adding the three. For example, Large values 2000 and
            // 1800 plus one small value 900 give Large 3800, small 900, IND_EMP 0 and Total 4700.
            // This step must follow the WageQuery conditions, because those belong inside the
            // inner query.
            sql += ")A Group by CompanyName";
            // The '@' rewrite runs after all caller text has been appended, so any '@' inside
            // XQuery, UQuery or WQuery is rewritten too.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            DataTable dataTable = new DataTable();
            // Period is added after BindList has already placed its own entries in the same
            // dictionary.
            param.Add(dbconn.ParamSyntax + "Period", period.Value);
            try
            {
                bool status = dbconn.FillTable(sql, dbconn.dbTrans, dataTable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                // Returning inside try still runs finally, which clears param.
                return dataTable;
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
        /// The param argument is the caller's dictionary and hides the field of the same name. The
        /// '@' here is not rewritten, so the caller's keys must match the placeholder as written,
        /// and ErrMsg is not checked. OpenTable runs first with the same SQL and tableName, and
        /// then FillTable fills a table named tableName, which may be null.
        /// </summary>
        public DataTable GetCompanyNameByCompanyCode(DbConnect dbconn, Dictionary<String, Object> param, String tableName = null)
        {
            String sql = "select COMPANYNAME from COMPANIES where COMPANYCODE=@COMPANYCODE";
            dbconn.OpenTable(sql, tableName, param);
            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }

        public DataTable GetByCompanyCode(DbConnect dbconn, Dictionary<String, Object> param)
        {
            // The inner DISTINCT query keeps the company only if at least one EMPLOYEE row with a
            // non-empty EMP_NO points to it, and it builds two display strings: code 'C01', name
            // 'Acme' and a NULL registration give CCodeCNameReg 'C01|Acme|' and CNameCCode 'Acme
            // (C01)'. Photograph is joined on outside the DISTINCT.
            String sql = "" +
"SELECT TBL.*, dbo.Companies.Photograph FROM\n" +
"(\n" +
"    SELECT DISTINCT\n" +
"        dbo.Companies.CompanyCode, dbo.Companies.CompanyName, ISNULL(RTRIM(dbo.Companies.RegistrationNumber), '') AS RegistrationNumber,\n" +
"        ISNULL(RTRIM(dbo.Companies.CompanyCode), '') + '|' + ISNULL(RTRIM(dbo.Companies.CompanyName), '') + '|' + ISNULL(RTRIM(dbo.Companies.RegistrationNumber), '') AS CCodeCNameReg,\n" +
"        ISNULL(RTRIM(dbo.Companies.CompanyName), '') + ' (' + ISNULL(RTRIM(dbo.Companies.CompanyCode), '') + ')' AS CNameCCode\n" +
"    FROM\n" +
"        dbo.Companies\n" +
"        INNER JOIN dbo.EMPLOYEE ON dbo.Companies.CompanyCode = dbo.EMPLOYEE.COMPANY_CODE\n" +
"    WHERE\n" +
"        dbo.Companies.CompanyCode=@CompanyCode AND\n" +
"        (dbo.EMPLOYEE.EMP_NO IS NOT NULL AND dbo.EMPLOYEE.EMP_NO <> '')\n" +
") AS TBL\n" +
"LEFT JOIN dbo.Companies ON TBL.CompanyCode = dbo.Companies.CompanyCode";

            DataTable dt = new DataTable();
            // Uses the caller's dictionary unchanged, with no '@' rewrite and no ErrMsg check.
            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }

        public DataTable GetAll(DbConnect dbconn, String tableName = null)
        {
            // Returns every column of every company; the table takes the caller's name, which may
            // be null.
            String sql = "SELECT * FROM dbo.Companies;";
            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(sql, false, ref dt);
            return dt;
        }

        public DataTable GetCompanyCodeAndNameJoinEmp(DbConnect dbconn, String tableName = null)
        {
            // DISTINCT gives one row per code and name pair, limited to companies with at least
            // one employee whose EMP_NO is not empty.
            String sql = "" +
"SELECT DISTINCT\n" +
"    dbo.EMPLOYEE.COMPANY_CODE, dbo.Companies.CompanyName\n" +
"FROM\n" +
"    dbo.EMPLOYEE\n" +
"    INNER JOIN dbo.Companies ON dbo.EMPLOYEE.COMPANY_CODE = dbo.Companies.CompanyCode\n" +
"WHERE\n" +
"    dbo.EMPLOYEE.EMP_NO <> '';";
            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(sql, false, ref dt);
            return dt;
        }

        public Int32 UpdatePhotoNull(String CompanyCode, DbConnect dbconn)
        {
            // Stays 0 when the statement completes without an ErrMsg.
            Int32 iRes = 0;
            // Clears the picture for one company; this is the path for setting Photograph to NULL,
            // since Update leaves the column out when Photograph is null.
            String sql = "" +
"UPDATE Companies SET \r\n" +
" [PHOTOGRAPH]= NULL\r\n" +
" WHERE [COMPANYCODE] = @COMPANYCODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>()
            {
                {dbconn.ParamSyntax + "COMPANYCODE", CompanyCode}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                iRes = 1;
                throw ex;
            }
            finally
            {
                param = null;
            }
            return iRes;
        }

        public DataTable LoadCodeAndNameByCountryAndProfileAndUQuery(String profile, String country, Query query, DbConnect dbconn)
        {
            DataTable dataTable = new DataTable();
            // The join to EMPLOYEE keeps only companies with at least one employee whose EMP_NO is
            // not empty, and DISTINCT folds the resulting one-row-per-employee join back to one
            // row per code and name. query.UQuery is appended last and must be empty or begin with
            // a connector such as AND.
            string _SQL = "SELECT DISTINCT \r\n" +
"RTRIM(REPLACE(CC.COMPANYCODE,'''','''''')) COMPANYCODE,\r\n" +
"RTRIM(C.COMPANYNAME) AS COMPANYNAME \r\n" +
"FROM Companies_Countries CC,\r\n" +
"Companies C,\r\n" +
"COUNTRIES CT, EMPLOYEE\r\n" +
"WHERE\r\nCC.COUNTRY=CT.COUNTRY\r\n" +
"AND\r\n" +
"CC.COMPANYCODE=C.COMPANYCODE\r\n" +
"AND\r\n" +
"CC.COUNTRY=@COUNTRY\r\n" +
"AND\r\n" +
"CC.PROFILECODE=@PROFILECODE\r\n" +
"AND EMPLOYEE.COMPANY_CODE = C.COMPANYCODE AND EMPLOYEE.EMP_NO<>'' " + query.UQuery + "";

            // Runs after UQuery is appended, so any '@' in that text is rewritten as well.
            _SQL = _SQL.Replace("@", dbconn.ParamSyntax);
            // Unlike LoadCodeAndNameByCountryAndProfile, the country and profile arrive here as
            // plain strings, bound to CC.COUNTRY and CC.PROFILECODE.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax +"COUNTRY", country},
                    {dbconn.ParamSyntax +"PROFILECODE", profile}
                };
            try
            {
                dbconn.FillTable(_SQL, dbconn.dbTrans, dataTable, param);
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
            return dataTable;
        }
    }
}
