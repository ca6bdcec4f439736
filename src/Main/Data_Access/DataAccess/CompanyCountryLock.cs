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
    /// Data access for COMPANIES_COUNTRIES_LOCK, which holds one LOCK flag per company, country and
    /// period. The param field is shared across calls here as well.
    /// </summary>
    public class CompanyCountryLockDAL
    {
        //Declare global variable
        Dictionary<string, dynamic> param;
        public const string tablename = "COMPANIES_COUNTRIES_LOCK";

        public CompanyCountryLockDAL()
        {
        }

        /// <summary>
        /// This method to insert data in database when the company country setup is added.
        /// </summary>
        /// <param name="companycountrylock">Pass CompanyCountryLock type of object parameter from Business Object to add the data.</param>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        public void Insert(CompanyCountryLock companycountrylock, DbConnect dbconn)
        {
            // Adds one lock row for a single period. InitializeLockPeriodCompany fills in all
            // twelve periods of a year instead.
            String sqlCommText = "INSERT INTO COMPANIES_COUNTRIES_LOCK\r\n(\r\nCOMPANY_CODE,\r\nCOUNTRY,\r\nLOCKPERIOD,\r\nLOCK\r\n)\r\nValues\r\n(\r\n@CompanyCode,\r\n@Country,\r\n@Period,\r\n@Lock\r\n)";
            sqlCommText = sqlCommText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "CompanyCode", companycountrylock.Company.Code},
                        {dbconn.ParamSyntax + "Country",companycountrylock.Country.Name},
                        {dbconn.ParamSyntax + "Period",companycountrylock.Period.Value},
                        {dbconn.ParamSyntax + "Lock",companycountrylock.Lock},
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
        /// This method is used to update lock detail in database.
        /// </summary>
        /// <param name="companycountrylock">Pass CompanyCountryLock type of object parameter from Business Object to update the data.</param>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        public void UpdateLockByCompanyandCountryandPeriod(CompanyCountryLock companycountrylock, DbConnect dbconn)
        {
            // Changes only the LOCK flag of the one row that matches company, country and period.
            String sqlCommText = "UPDATE COMPANIES_COUNTRIES_LOCK\r\nSET\r\nLOCK=@Lock\r\nWHERE\r\nCOMPANY_CODE=@CompanyCode\r\nAND\r\nCOUNTRY=@Country\r\nAND\r\nLOCKPERIOD=@Period";
            sqlCommText = sqlCommText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "CompanyCode", companycountrylock.Company.Code},
                        {dbconn.ParamSyntax + "Country",companycountrylock.Country.Name},
                        {dbconn.ParamSyntax + "Period",companycountrylock.Period.Value},
                        {dbconn.ParamSyntax + "Lock",companycountrylock.Lock},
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
        /// <param name="companycountrylock">Pass CompanyCountryLock type of object parameter from Business Object to delete the data.</param>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        public void Delete(CompanyCountryLock companycountrylock, DbConnect dbconn)
        {
            // With no period in the filter, this removes the lock rows for every period of the
            // company in that country.
            String sqlCommText = "Delete From COMPANIES_COUNTRIES_LOCK\r\nwhere\r\nCOMPANY_CODE=@CompanyCode\r\nand Country=@Country";
            sqlCommText = sqlCommText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "CompanyCode", companycountrylock.Company.Code},
                        {dbconn.ParamSyntax + "Country",companycountrylock.Country.Name},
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
        /// This method is used to get lock data from database by company code, country code, year and query uquery.
        /// </summary>
        /// <param name="companycountrylock">Pass CompanyCountryLock type of object parameter from Business Object to search the data from database.</param>
        /// <param name="query">Pass Query type of object parameter from Business Object to search the data from database.</param>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        /// <returns>Returns list of selected lock.</returns>
        public DataTable LoadbyCompanyandCountryandYearandUQuery(CompanyCountryLock companycountrylock, Query query, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();
            // UQuery is pasted in after the last WHERE condition and before ORDER BY. It must
            // therefore be empty or begin with AND/OR. Because the '@' replacement runs after this
            // concatenation, any '@' inside UQuery is rewritten too. The EMPLOYEE join lets UQuery
            // filter on employee columns. DISTINCT folds the one row per employee back into one
            // lock row, and a company with no employees returns nothing.
            String sqlCommText = "SELECT\r\ndistinct\r\n" + tablename + ".*\r\nFROM " + tablename + "\r\ninner join EMPLOYEE\r\non " + tablename + ".Company_Code=EMPLOYEE.Company_Code\r\nWHERE\r\nCOMPANIES_COUNTRIES_LOCK.COMPANY_CODE=@CompanyCode\r\nAND\r\nCOMPANIES_COUNTRIES_LOCK.COUNTRY=@COUNTRY\r\nAND\r\nCOMPANIES_COUNTRIES_LOCK.LockPeriod=@Year\r\n" + query.UQuery + "\r\n ORDER BY LOCKPERIOD";
            sqlCommText = sqlCommText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "CompanyCode", companycountrylock.Company.Code},
                        {dbconn.ParamSyntax + "Country",companycountrylock.Country.Name},
                        {dbconn.ParamSyntax + "Year",companycountrylock.Period.Value},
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

            }
            return dbtable;
        }

        /// <summary>
        /// This method is used to get lock, company code, year from database.
        /// </summary>
        /// <param name="companycountrylock">Pass CompanyCountryLock type of object parameter from Business Object to search the data from database.</param>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        /// <returns>Returns list of selected lock.</returns>
        public DataTable LoadLockByCompanyandCountryandPeriod(CompanyCountryLock companycountrylock, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();
            // Returns only the LOCK column. When no row exists for that period, the table is
            // empty.
            String sqlCommText = "SELECT\r\nLOCK\r\nFROM COMPANIES_COUNTRIES_LOCK\r\nWHERE\r\nCOMPANY_CODE=@CompanyCode\r\nAND\r\nCOUNTRY=@Country\r\nAND\r\nLOCKPERIOD=@Period";
            sqlCommText = sqlCommText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "CompanyCode", companycountrylock.Company.Code},
                        {dbconn.ParamSyntax + "Country",companycountrylock.Country.Name},
                        {dbconn.ParamSyntax + "Period",companycountrylock.Period.Value},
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

            }
            return dbtable;
        }

        /// <summary>
        /// This method is used to get lock data from database by country code, year and query uquery.
        /// </summary>
        /// <param name="companycountrylock">Pass CompanyCountryLock type of object parameter from Business Object to search the data from database.</param>
        /// <param name="query">Pass Query type of object parameter from Business Object to search the data from database.</param>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        /// <returns>Returns list of selected lock.</returns>
        public DataTable LoadbyCountryandYearandUQuery(CompanyCountryLock companycountrylock, Query query, DbConnect dbconn)
        {
            DataTable dbtable = new DataTable();
            // Same shape as LoadbyCompanyandCountryandYearandUQuery, but without the company
            // filter, so lock rows of every company in the country come back. UQuery follows the
            // same rules.
            String sqlCommText = "SELECT\r\ndistinct\r\n" + tablename + ".*\r\nFROM " + tablename + "\r\ninner join EMPLOYEE\r\non " + tablename + ".Company_Code=EMPLOYEE.Company_Code\r\nWHERE  COMPANIES_COUNTRIES_LOCK.COUNTRY=@COUNTRY\r\nAND\r\nCOMPANIES_COUNTRIES_LOCK.LOCKPERIOD= @Year\r\n" + query.UQuery + "\r\n order by LOCKPERIOD";
            sqlCommText = sqlCommText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "CompanyCode", companycountrylock.Company.Code},
                        {dbconn.ParamSyntax + "Country",companycountrylock.Country.Name},
                        {dbconn.ParamSyntax + "Year",companycountrylock.Period.Value},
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

            }
            return dbtable;
        }

        /// <summary>
        /// This method create lock period for every company.
        /// </summary>
        /// <param name="country">Pass Country type of object parameter from Business boject to extract its code to search from database.</param>
        /// <param name="period">Pass Period type of object parameter from Business boject to initialize payroll.</param>
        /// <param name="dbconn">Pass DbConnect type of object parameter from Db Util Library to get server connection.</param>
        /// <returns>Returns to the caller.</returns>
        public int InitializeLockPeriodCompany(Country country, Period period, DbConnect dbconn)
        {
            int result = 0;
            // The keys are the prefix plus sYear and sCountry, while the script names @sYear and
            // @sCountry. They match only when ParamSyntax is '@'.
            param =
                new Dictionary<string, dynamic>()
                    {
                        {dbconn.ParamSyntax + "sYear",period.IniYear},
                        {dbconn.ParamSyntax + "sCountry",country.Name},
                    };
            // This text is not passed through the '@' replacement, because its local variables and
            // @@FETCH_STATUS need the literal '@'. The cursor walks every company in Companies,
            // whether or not it is linked to this country in Companies_Countries. The codes 'ALL'
            // and 'NONE' are skipped. Each period is the year followed by a two-digit month: month
            // 3 gives the suffix "03" and month 11 gives "11". This fits NVARCHAR(6) only when
            // sYear is four characters; a longer value is cut off when it is assigned to @sPeriod.
            String sqlCommText = "DECLARE @iMonthStart    INT; \r\n DECLARE @iMonthEnd    INT; \r\n DECLARE @sPeriod      NVARCHAR(6); \r\n DECLARE @sCompanyCode NVARCHAR(12); \r\n DECLARE @iCheckLock   INT; \r\n BEGIN \r\n DECLARE COMPANY_CURSOR CURSOR FOR \r\n SELECT DISTINCT COMPANYCODE FROM Companies; \r\n OPEN COMPANY_CURSOR; \r\n FETCH NEXT FROM COMPANY_CURSOR INTO @sCompanyCode; \r\n WHILE @@FETCH_STATUS = 0 \r\n BEGIN \r\n  SET @iMonthStart  = 1; \r\n  SET @iMonthEnd    = 12; \r\n IF (@sCompanyCode <> 'ALL' AND @sCompanyCode <> 'NONE') \r\n BEGIN \r\n  WHILE (@iMonthStart <= @iMonthEnd) \r\n  BEGIN \r\n  SET @iCheckLock = 0; \r\n  IF (@iMonthStart < 10) \r\n        SET @sPeriod = @sYear + '0' + CAST(@iMonthStart AS NVARCHAR(1)); \r\n  ELSE \r\n        SET @sPeriod = @sYear + CAST(@iMonthStart AS NVARCHAR(2)); \r\n  SELECT @iCheckLock=COUNT(*) FROM COMPANIES_COUNTRIES_LOCK WHERE COMPANY_CODE=@sCompanyCode AND COUNTRY=@sCountry AND LOCKPERIOD=@sPeriod; \r\n  IF (@iCheckLock < 1) \r\n        INSERT INTO  COMPANIES_COUNTRIES_LOCK  (COMPANY_CODE, COUNTRY, LOCKPERIOD, LOCK) \r\n        VALUES (@sCompanyCode, @sCountry, @sPeriod, 0); \r\n  SET @iMonthStart = @iMonthStart + 1; \r\n  END \r\n  END \r\n FETCH NEXT FROM COMPANY_CURSOR INTO @sCompanyCode; \r\n  END \r\n  CLOSE COMPANY_CURSOR; \r\n  DEALLOCATE COMPANY_CURSOR; \r\n  END";

            try
            {
                // The script only assigns variables and inserts rows. It produces no result set of
                // its own for ExecuteScalar to read.
                dbconn.ExecuteScalar(sqlCommText, dbconn.dbTrans, ref result, param);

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
            return result;
        }
    }
}
