/*
 * Data access for the FW_LEVY table, with one row per year, class and period part holding a
 * category, description, daily rate and monthly maximum. Each method builds SQL with "@"
 * placeholders, swaps every "@" for the connection's ParamSyntax, and fills the shared param field
 * with keys built the same way. It then runs the SQL through DbConnect inside the caller's dbTrans
 * and throws when DbConnect reports an error in ErrMsg. Reads come back as DataTables, or as
 * readers over a filled table for the paged searches, and a search count pairs with each paged
 * loader. InitializeFWLLevy copies one year's rows forward to the next.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Data;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no connection of its own, so every call works inside whatever transaction the passed
    /// DbConnect carries in dbTrans.
    /// </summary>
    public class FWLevyDAL
    {
        /// <summary>
        /// Assigned at the start of each method and set to null in its finally block, so it only
        /// holds parameters while a call is running.
        /// </summary>
        Dictionary<string, object> param;
        public const string tablename = "FW_LEVY";

        /// <summary>
        /// Initializes a new instance of the <see cref="FWLevyDAL"/> class.
        /// </summary>
        public FWLevyDAL()
        {
        }

        /// <summary>
        /// Loads the class and description by year.
        /// </summary>
        /// <param name="period">The period.</param>
        /// <param name="dbconn">The dbconn.</param>
        /// <returns></returns>
        public DataTable LoadClassandDescriptionbyYear(Period period, DbConnect dbconn)
        {
            // CODESHOW becomes "DESCRIPTION - $amount". Str gives a right-justified text of width
            // 10 rounded to a whole number, and LTRIM removes the padding, so 450.00 becomes
            // "450". GROUP BY folds rows that share description, amount and class into one entry.
            string sql = @"Select (RTRIM(DESCRIPTION) + ' - $' +  LTRIM(Str(MAX_PER_MTH)))  AS CODESHOW, rtrim(class) as Code from FW_LEVY where year=@year GROUP BY [DESCRIPTION],MAX_PER_MTH,CLASS";
            // Swaps every "@" for the provider's marker, so the SQL text and the dictionary key
            // below must spell the parameter name the same way.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "year", period.Year } };
            DataTable dt = new DataTable();
            try
            {
                
                // DbConnect reports failure through ErrMsg rather than throwing, so the check
                // below turns a non-empty message into an exception.
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                // Clears the shared field whether or not the query failed.
                param = null;
            }
            return dt;
        }

        public DataTable LoadPeriodPartClassandDescriptionbyYear(string YEAR , DbConnect dbconn)
        {
            // CODE_DESC reads "[ part ]   class - description". A class with several period parts
            // produces one row per part, so CODE can repeat in the result.
            string sql = @" SELECT RTRIM(CLASS) AS CODE, (+'[ '+RTRIM(PERIOD_PART)+' ]   '+ RTRIM(CLASS) + ' - ' + RTRIM(DESCRIPTION))  AS CODE_DESC FROM FW_LEVY WHERE YEAR=@YEAR";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // The year arrives as a string here rather than from a Period, and is bound as given.
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "YEAR", YEAR } };
            DataTable dt = new DataTable();
            try
            {

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

 

        /// <summary>
        /// Returns one page of the rows for a year whose class matches a LIKE pattern. The pattern
        /// is bound unchanged, so the caller must add any % wildcards, and a pattern without them
        /// matches only exact class values.
        /// </summary>
        public IDataReader LoadByYearAndCodeAndRange(FundLevy obj, Period period, RowRange range, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "CLASS", obj.CLASS },
                {dbconn.ParamSyntax + "Year", period.Year },
                {dbconn.ParamSyntax + "Start", range.Start },
                {dbconn.ParamSyntax + "End", range.End }
            };

            // ROW_NUMBER numbers the filtered rows from 1 in class order, and BETWEEN includes
            // both ends. With Start 11 and End 20 the caller gets rows 11 to 20, the second page
            // of ten, and the extra RANK column comes along in the result.
            string sql = @"SELECT
*
FROM
(
SELECT
*,
ROW_NUMBER()
OVER
(ORDER BY [CLASS]) 
AS RANK
FROM FW_LEVY
WHERE
[YEAR] = @Year
AND
[CLASS] LIKE @CLASS
) AS FW_LEVY
WHERE
RANK BETWEEN @Start AND @End";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            // The reader walks the table that was already filled in memory, so the database work
            // is finished before the caller reads.
            return dt.CreateDataReader();
        }

        /// <summary>
        /// Same paging as LoadByYearAndCodeAndRange, filtered by a LIKE match on the description,
        /// still ranked by class.
        /// </summary>
        public IDataReader LoadByYearAndDescAndRange(FundLevy obj, Period period, RowRange range, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "DESCRIPTION", obj.DESCRIPTION},
                {dbconn.ParamSyntax + "Year", period.Year },
                {dbconn.ParamSyntax + "Start", range.Start },
                {dbconn.ParamSyntax + "End", range.End }
            };

            string sql = @"SELECT
*
FROM
(
SELECT
*,
ROW_NUMBER()
OVER
(ORDER BY [CLASS]) 
AS RANK
FROM FW_LEVY
WHERE
[YEAR] = @Year
AND
[DESCRIPTION] LIKE @DESCRIPTION
) AS FW_LEVY
WHERE
RANK BETWEEN @Start AND @End";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return dt.CreateDataReader();
        }

        /// <summary>
        /// Counts the rows that LoadByYearAndCodeAndRange can page through for the same pattern and
        /// year, so a caller can work out how many pages there are.
        /// </summary>
        public int GetRowCountByCodeAndYearSearch(FundLevy obj, Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            int nReturn = 0;
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "CLASS", obj.CLASS },
                {dbconn.ParamSyntax + "Year", period.Year }
            };

            string sql = @"SELECT
Count(*)
FROM FW_LEVY
WHERE
[CLASS] LIKE @CLASS
AND
[YEAR] = @Year";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {

                // ExecuteScalar writes the first column of the first row into nReturn, which stays
                // 0 if nothing is written.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref nReturn, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return nReturn;
        }

        /// <summary>
        /// Exact match on class, year and period part, unlike the LIKE search above. A result above
        /// zero means a row with that combination already exists.
        /// </summary>
        public int GetRowCountByCodeAndYear(FundLevy obj, Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            int nReturn = 0;
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "CLASS", obj.CLASS },
                {dbconn.ParamSyntax + "Year", period.Year },
                {dbconn.ParamSyntax + "PERIOD_PART", obj.PERIOD_PART }
            };

            // PERIOD_PART is compared with "=", so a null PERIOD_PART matches no rows and the
            // count is 0.
            string sql = @"SELECT
 Count(*)
 FROM FW_LEVY
 WHERE
 [CLASS] = @CLASS
 AND
 [YEAR] = @Year AND 
 PERIOD_PART = @PERIOD_PART";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {

                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref nReturn, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return nReturn;
        }

        /// <summary>
        /// Total for LoadByYearAndDescAndRange: the same LIKE description filter and the same year.
        /// </summary>
        public int GetRowCountByDescAndYearSearch(FundLevy obj, Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            int nReturn = 0;
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "DESCRIPTION", obj.DESCRIPTION},
                {dbconn.ParamSyntax + "Year", period.Year }
            };

            string sql = @"SELECT
Count(*)
FROM FW_LEVY
WHERE
[DESCRIPTION] LIKE @DESCRIPTION
AND
[YEAR] = @Year";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {

                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref nReturn, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return nReturn;
        }

        /// <summary>
        /// Exact description match for the year. Period part is not part of the filter, so every
        /// period part of a description is counted.
        /// </summary>
        public int GetRowCountByDescAndYear(FundLevy obj, Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            int nReturn = 0;
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "DESCRIPTION", obj.DESCRIPTION},
                {dbconn.ParamSyntax + "Year", period.Year }
            };

            string sql = @"SELECT
Count(*)
FROM FW_LEVY
WHERE
[DESCRIPTION] = @DESCRIPTION
AND
[YEAR] = @Year";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {

                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref nReturn, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return nReturn;
        }

        /// <summary>
        /// Initializes the FWLLevy.
        /// </summary>
        /// <param name="period">The period.</param>
        /// <param name="dbconn">The dbconn.</param>
        /// <returns></returns>
        public int InitializeFWLLevy(Period period, DbConnect dbconn)
        {
            int Result = 0;
            // Only the target year is bound. The source year is worked out in SQL as that year
            // minus one.
            param = new Dictionary<string, object>() { 
                {dbconn.ParamSyntax + "Year", period.IniYear }
            };

            // For target year Y, all rows of Y are deleted first and the rows of Y-1 are copied
            // with YEAR+1, which equals Y. Running it twice gives the same result. If Y-1 has 12
            // rows, Y ends with 12 and 12 is returned. If Y-1 has none, Y is left empty and 0 is
            // returned.
            string sqlnew = "BEGIN " + 
                            "   SET NOCOUNT ON; " +
                            "   BEGIN " +
                            " DELETE FROM FW_LEVY WHERE [YEAR]=@YEAR " +
                           " INSERT INTO  FW_LEVY([YEAR],CLASS,CATEGORY,[DESCRIPTION],DAILY_RATE,MAX_PER_MTH,PERIOD_PART) " +
                           " SELECT " +
                           "  Convert(INT,[YEAR])+1 AS [YEAR]," +
                           " CLASS, " +
                           " CATEGORY, " +
                           " [DESCRIPTION], " +
                           " DAILY_RATE, " +
                           " MAX_PER_MTH, " +
                           " PERIOD_PART " +
                           " FROM  FW_LEVY " +
                           " WHERE [Year] = @YEAR - 1 " + 
                           " END " +
                           " SELECT COUNT(*) AS[ROWCOUNT] FROM  FW_LEVY WHERE [YEAR]=@YEAR; " + 
                           " END ";
            sqlnew = sqlnew.Replace("@", dbconn.ParamSyntax);
                
            try
            {
                // The whole batch runs as one command inside dbTrans, so the delete and the copy
                // commit or roll back with that transaction.
                dbconn.ExecuteScalar(sqlnew, dbconn.dbTrans, ref Result, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return Result;
        }

       
        /// <summary>
        /// Deletes the specified obj.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="dbconn">The dbconn.</param>
        public void Delete(FundLevy obj, DbConnect dbconn)
        {
            string sql = @"DELETE FROM FW_LEVY
WHERE
[ID] = @ID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "ID", obj.ID }
            };

            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// YEAR comes from the period argument, not from obj, so the row is filed under the
        /// period's year. The ID is not supplied here.
        /// </summary>
        public void Insert(FundLevy obj,Period period, DbConnect dbconn)
        {
            string sql = @"
 INSERT INTO 
 FW_LEVY( 
 YEAR, 
 CLASS, 
 CATEGORY, 
 DESCRIPTION, 
 DAILY_RATE, 
 MAX_PER_MTH, 
 PERIOD_PART 
 ) 
 VALUES ( 
 @YEAR, 
 @CLASS, 
 @CATEGORY, 
 @DESCRIPTION, 
 @DAILY_RATE, 
 @MAX_PER_MTH, 
 @PERIOD_PART 
 ) ";

            // Replace runs before the dictionary is built. Both the SQL text and the keys use
            // ParamSyntax, so the names line up.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>() {
                        {dbconn.ParamSyntax + "YEAR", period.Year},
                        {dbconn.ParamSyntax + "CLASS", obj.CLASS},
                        {dbconn.ParamSyntax + "CATEGORY", obj.CATEGORY},
                        {dbconn.ParamSyntax + "DESCRIPTION", obj.DESCRIPTION},
                        {dbconn.ParamSyntax + "DAILY_RATE", obj.DAILY_RATE},
                        {dbconn.ParamSyntax + "MAX_PER_MTH", obj.MAX_PER_MTH},
                        {dbconn.ParamSyntax + "PERIOD_PART", obj.PERIOD_PART}
            };

            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Overwrites every column except YEAR and ID for the row with obj.ID, so a row can't be
        /// moved to another year through this method. The period argument is not used.
        /// </summary>
        public void Update(FundLevy obj, Period period, DbConnect dbconn)
        {
            string sql = @"
 UPDATE 
 FW_LEVY
 SET 
 CLASS = @CLASS, 
 CATEGORY = @CATEGORY, 
 DESCRIPTION = @DESCRIPTION, 
 DAILY_RATE = @DAILY_RATE, 
 MAX_PER_MTH = @MAX_PER_MTH, 
 PERIOD_PART = @PERIOD_PART 
 WHERE Id = @id ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Each SET column is bound from obj, so fields left empty on obj are written as empty
            // too.
            param = new Dictionary<string, object>() {
                {dbconn.ParamSyntax + "Id", obj.ID},
                {dbconn.ParamSyntax + "CLASS", obj.CLASS},
                {dbconn.ParamSyntax + "CATEGORY", obj.CATEGORY},
                {dbconn.ParamSyntax + "DESCRIPTION", obj.DESCRIPTION},
                {dbconn.ParamSyntax + "DAILY_RATE", obj.DAILY_RATE},
                {dbconn.ParamSyntax + "MAX_PER_MTH", obj.MAX_PER_MTH},
                {dbconn.ParamSyntax + "PERIOD_PART", obj.PERIOD_PART}
            };

            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
        }



        /// <summary>
        /// Loads the description and code by year.
        /// </summary>
        /// <param name="period">The period.</param>
        /// <param name="dbconn">The dbconn.</param>
        /// <returns></returns>
        public DataTable LoadDescAndCodeByYear(Period period, DbConnect dbconn)
        {

            // CODESHOW is the upper-cased "DESCRIPTION  [ CLASS ]". Rows with several period parts
            // show up as repeated entries with the same CODE.
            string sql = @"SELECT UPPER(RTRIM(DESCRIPTION) + '  [ ' + RTRIM(CLASS) + ' ]')AS CODESHOW,RTRIM(CLASS) AS CODE FROM FW_LEVY WHERE YEAR=@YEAR";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
                    {dbconn.ParamSyntax + "YEAR", period.Year}
            
                };
            DataTable dt = new DataTable();
            try
            {

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Gets the data by ID.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="dbconn">The dbconn.</param>
        /// <returns></returns>
        public DataTable GetDataByID(FundLevy obj, DbConnect dbconn)
        {
            // Returns an empty table when no row has the given ID. Otherwise the table has every
            // column of the matching rows.
            string sql = @"SELECT * FROM FW_LEVY WHERE ID=@ID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "ID", obj.ID }
            };
            DataTable dt = new DataTable();

            try
            {

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        public DataTable LoabyYearForLocal(Period period, DbConnect dbconn)
        {
            // Limits rows to the listed classes and gives one row per class, description and
            // category. TIER1 and TIER2 are the lowest and highest MAX_PER_MTH in that group, so a
            // group with one rate shows the same value in both columns.
            string sql = @"SELECT CATEGORY,rtrim(class) as Code,(RTRIM(DESCRIPTION))  AS CODESHOW,MIN(MAX_PER_MTH) AS TIER1 ,
 MAX(MAX_PER_MTH) AS  TIER2 
 from fw_LEVY 
 WHERE year=@year
 AND  CLASS IN ('CLASS1','PR','STUDENT','PR_ER','NONE')  
 GROUP BY CLASS,[DESCRIPTION],CATEGORY 
 ORDER BY CLASS ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "year", period.Year } };
            DataTable dt = new DataTable();
            try
            {

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        public DataTable LoabyYearForLocalLORREVEX(Period period, DbConnect dbconn)
        {
            // Same query as LoabyYearForLocal, but PR_ER is not in the class list, so rows of that
            // class are left out here.
            string sql = @"SELECT CATEGORY,rtrim(class) as Code,(RTRIM(DESCRIPTION))  AS CODESHOW,MIN(MAX_PER_MTH) AS TIER1 ,
 MAX(MAX_PER_MTH) AS  TIER2 
 FROM FW_LEVY
 WHERE [YEAR]= @year
 AND  CLASS IN ('CLASS1','PR','STUDENT','NONE') 
 GROUP BY CLASS,[DESCRIPTION],CATEGORY
 ORDER BY CLASS";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "year", period.Year } };
            DataTable dt = new DataTable();
            try
            {

                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        public DataTable LoabyYearForNonLocal(Period period, DbConnect dbconn)
        {
            // Everything outside the four listed classes. NONE is not excluded, so its rows appear
            // both here and in the local lists. Rows with a null CLASS fail NOT IN and are never
            // returned.
            string sql = @"SELECT CATEGORY,rtrim(class) as Code,(RTRIM(DESCRIPTION))  AS CODESHOW,MIN(MAX_PER_MTH) AS TIER1 ,
 MAX(MAX_PER_MTH) AS  TIER2 
 FROM FW_LEVY
 WHERE year=@year
 AND   CLASS NOT IN ('CLASS1','PR','STUDENT','PR_ER') 
 GROUP BY CLASS,[DESCRIPTION],CATEGORY 
 ORDER BY CLASS ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "year", period.Year } };
            DataTable dt = new DataTable();
            try
            {

                // Ordered by class like the local lists, with TIER1 and TIER2 worked out in the
                // same way.
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

    }
}
