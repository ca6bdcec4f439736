using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using System.Data.SqlClient;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Data access for the Companies_Countries table, which links a company to a country and a
    /// profile. All methods share the param field, so one instance should not run two calls at the
    /// same time.
    /// </summary>
    public class CompanyCountryDAL
    {
        //Declare global variable
        Dictionary<string, dynamic> param;
        public const string tablename = "Companies_Countries";

        public CompanyCountryDAL()
        {
        }

        /// <summary>
        /// This method is used to insert data in database when the company setup is added.
        /// </summary>
        /// <param name="companycountry">Pass CompanyCountry type of object parameter from Business Object to add the data.</param>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        public void Insert(CompanyCountry companycountry, DbConnect dbconn)
        {
            String sqlCommText = "INSERT INTO Companies_Countries\r\n(\r\n[CompanyCode],\r\n[Country],\r\n[ProfileCode]\r\n)\r\nValues\r\n(\r\n@CompanyCode,\r\n@Country,\r\n@ProfileCode\r\n)";
            // Every '@' in the text is swapped for the connection's parameter prefix, and the
            // dictionary keys are built with the same prefix, so markers and keys always match.
            // Any '@' put in this text becomes a parameter marker.
            sqlCommText = sqlCommText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "Country", companycountry.Country.Name},
                        {dbconn.ParamSyntax + "ProfileCode",companycountry.Profile.Code},
                        {dbconn.ParamSyntax + "CompanyCode",companycountry.Company.Code},
                    };

            try
            {
                // DbConnect reports failure through ErrMsg instead of throwing, so every call is
                // followed by this check.
                dbconn.ExecuteNonQuery(sqlCommText, dbconn.dbTrans, param);

                // Trimming means a message made only of whitespace is treated as no error.
                if (String.IsNullOrEmpty(dbconn.ErrMsg.Trim()) != true)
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
                // Cleared so the shared field does not keep this call's values into the next call.
                param = null;
            }
        }

        /// <summary>
        /// This method is used to update data in database.
        /// </summary>
        /// <param name="companycountry">Pass CompanyCountry type of object parameter from Business Object to update the data.</param>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        public void Update(CompanyCountry companycountry, DbConnect dbconn)
        {
            // Only ProfileCode changes, and the row is found by CompanyCode plus Country. If no
            // row matches, nothing is updated and no error is raised here.
            String sqlCommText ="Update Companies_Countries\r\nSET\r\n[ProfileCode]=@ProfileCode\r\nwhere\r\n[CompanyCode]=@CompanyCode\r\nand\r\n[Country]=@Country";
            sqlCommText = sqlCommText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "Country", companycountry.Country.Name},
                        {dbconn.ParamSyntax + "ProfileCode",companycountry.Profile.Code},
                        {dbconn.ParamSyntax + "CompanyCode",companycountry.Company.Code},
                    };

            try
            {
                dbconn.ExecuteNonQuery(sqlCommText, dbconn.dbTrans, param);

                if (String.IsNullOrEmpty(dbconn.ErrMsg.Trim()) != true)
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
        /// This method is used to delete data in database.
        /// </summary>
        /// <param name="company">Pass Company type of object parameter from Business Object to delete the data.</param>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        public void DeletebyCompany(Company company, DbConnect dbconn)
        {
            // Removes every country link for the company in one statement, whatever the country or
            // profile.
            String sqlCommText = "Delete From Companies_Countries\r\nwhere\r\nCompanyCode=@CompanyCode";
            sqlCommText = sqlCommText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "CompanyCode",company.Code},
                    };
            try
            {
                dbconn.ExecuteNonQuery(sqlCommText, dbconn.dbTrans, param);

                if (String.IsNullOrEmpty(dbconn.ErrMsg.Trim()) != true)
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
        /// This method is used to get unique country code and name list from database.
        /// </summary>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        /// <returns>Returns list of Country.</returns>
        public DataTable LoadUniqueCountry(DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();
            // RTRIM makes padded values collapse into one DISTINCT row. The same trimmed value is
            // returned twice, as COUNTRY and as CountryCode, so a caller can bind one column for
            // display and the other as the value. The query has no parameters, so FillTable is
            // called without the dictionary.
            String sqlCommText = "SELECT \r\n DISTINCT RTRIM(COUNTRY)COUNTRY, RTRIM(COUNTRY) as CountryCode\r\n FROM  Companies_Countries";

            try
            {
                dbconn.FillTable(sqlCommText, dbconn.dbTrans, dbtable);

                if (String.IsNullOrEmpty(dbconn.ErrMsg.Trim()) != true)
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
            return dbtable;
        }

        /// <summary>
        /// This method is used to get code and name list by profile detail from database.
        /// </summary>
        /// <param name="profile">Pass Profile type of object parameter from Business Object to search the data from database.</param>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        /// <returns>Returns list of all data associated with profile.</returns>
        public DataTable LoadCodeandNamebyProfileCodeandCountryCode(Profile profile, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();
            // The inner joins drop any link whose country is missing from COUNTRIES or whose
            // company is missing from Companies. Both filters must match, so a profile with no
            // link in the given country gives an empty table.
            String sqlCommText = "SELECT\r\nRTRIM(Companies_Countries.CompanyCode) CompanyCode,\r\nRTRIM(Companies.CompanyName) as CompanyName  \r\nFROM Companies_Countries\r\nINNER JOIN COUNTRIES AS c\r\nON Companies_Countries.Country = c.Country \r\nINNER JOIN Companies\r\nON Companies_Countries.CompanyCode = Companies.CompanyCode\r\nWHERE\r\nCompanies_Countries.COUNTRY=@Country\r\nAND\r\nCompanies_Countries.PROFILECODE=@ProfileCode";
            sqlCommText = sqlCommText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "Country", profile.Country.Code},
                        {dbconn.ParamSyntax + "ProfileCode",profile.Code},
                    };
            try
            {
                dbconn.FillTable(sqlCommText, dbconn.dbTrans, dbtable, param);

                if (String.IsNullOrEmpty(dbconn.ErrMsg.Trim()) != true)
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
            return dbtable;
        }

        public DataTable GetMVCParam(CompanyCountry ccobj, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();
            // The query is built in pieces, and each piece starts with a line break so the clauses
            // stay separated.
            String sqlCommText = "SELECT p.PROFILECODE, p.MVC,p.CODE9,p.NVCCAP,p.NVCROUND,p.DEF_MVCP";
            sqlCommText += "\r\n FROM Companies_Countries AS cc ";
            sqlCommText += "\r\n INNER JOIN PAYPARA1 AS p ON cc.PROFILECODE = p.PROFILECODE";
            sqlCommText += "\r\n WHERE cc.CompanyCode = @CompanyCode AND cc.Country= @Country";
            sqlCommText = sqlCommText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "CompanyCode", ccobj.Company.Code},
                        {dbconn.ParamSyntax + "Country", ccobj.Country.Code},
                    };
            try
            {
                dbconn.FillTable(sqlCommText, dbconn.dbTrans, dbtable, param);

                if (String.IsNullOrEmpty(dbconn.ErrMsg.Trim()) != true)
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
            return dbtable;
        }

        public String LoadProfileCode(ReportUtility reportUtil, DbConnect dbconn)
        {
            String ProfileCode = string.Empty;
            // Prepending "" turns a null EmpFrom or Country into an empty string. Doubling each
            // single quote keeps the value inside its quoted literal. EmpFrom is used as a single
            // employee number.
            String sqlCommText = "SELECT p.PROFILECODE FROM Companies_Countries cc INNER JOIN EMPLOYEE AS e ON cc.CompanyCode = e.COMPANYCODE INNER JOIN PAYPARA1 AS p ON cc.PROFILECODE = p.PROFILECODE WHERE e.EMP_NO = '" + ("" + reportUtil.EmpFrom).Replace("'", "''") + "' AND cc.Country = '" + ("" + reportUtil.Country).Replace("'", "''") + "'";
            try
            {
                dbconn.ExecuteScalar(sqlCommText, true, ref ProfileCode);
                if (String.IsNullOrEmpty(dbconn.ErrMsg.Trim()) != true)
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return ProfileCode;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
