/*
 * Copies, reads and edits yearly rate rows kept in two tables with the same columns, CPFNEW and
 * CPFNEW2, through a DbConnect passed in by the caller. Each method builds a SQL string with '@'
 * placeholders and swaps every '@' for dbconn.ParamSyntax. It then puts the values in the shared
 * param field under keys carrying that same prefix, runs the statement with dbconn.dbTrans, and
 * turns any text left in dbconn.ErrMsg into an exception. The two Initialize methods roll the
 * previous year's rows forward into the year given by period.IniYear, the Load methods return rows
 * by year or ID, and the Update methods write one row's salary limits and rates back by ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.CLS;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class CpfDAL
    {

        /// <summary>
        /// Parameter map shared by every method of the instance: each call replaces it before
        /// running its statement, and the Initialize and Update methods set it to null in a finally
        /// block. Two calls running at once on one instance would therefore overwrite each other's
        /// values.
        /// </summary>
        Dictionary<String, Object> param;
        /// <summary>
        /// Used wherever the SQL is concatenated with tablename; the IF NOT EXISTS check in
        /// InitializeCPFNEW names CPFNEW literally, so renaming the table means changing both.
        /// </summary>
        public const string tablename = "CPFNEW";
        /// <summary>
        /// Second table with the same column set; InitializeCPFNEW2 writes CPFNEW2 literally in its
        /// SQL instead of using this constant.
        /// </summary>
        public const string tablename2 = "CPFNEW2";

        public CpfDAL()
        {

        }
        /// <summary>
        /// Creates the CPFNEW rows for period.IniYear by copying every row of the year before with
        /// YEAR raised by one, but only when that year has no rows yet. Returns 1 when the copy ran
        /// and 0 when rows for the year already existed, so a second call for the same year changes
        /// nothing. Example: IniYear 2025 with no 2025 rows copies each 2024 row as a 2025 row and
        /// returns 1; the result is still 1 if 2024 itself had no rows.
        /// </summary>
        public int InitializeCPFNEW(Period period, DbConnect dbconn)
        {
            int rt = 0;

            param = new Dictionary<String, Object>
            {
                {dbconn.ParamSyntax + "Year",period.IniYear}
            };
            String strSql = "";
            strSql += "BEGIN ";
            strSql += "\r\n IF NOT EXISTS (SELECT * FROM CPFNEW WHERE [YEAR]=@YEAR)";
            strSql += "\r\n BEGIN ";
            // The INSERT has no column list, so the SELECT list below must name the table's
            // columns in the table's own order and count; a column added to CPFNEW has to be added
            // here in the matching position.
            strSql += "\r\n INSERT INTO " + tablename + "  SELECT ";
            // YEAR is converted to INT before adding one, so source rows of @YEAR-1 come out
            // labelled @YEAR.
            strSql += "\r\n Convert(INT,[YEAR])+1 AS [YEAR], ";
            strSql += "\r\n CPF_CAT, ";
            strSql += "\r\n CPF_AGE_TYPE, ";
            strSql += "\r\n AGE_FROM, ";
            strSql += "\r\n AGE_TO, ";
            strSql += "\r\n AGE_CODE, ";
            strSql += "\r\n [DESCRIPTION], ";
            strSql += "\r\n SALARY_TO1, ";
            strSql += "\r\n SALARY_TO2, ";
            strSql += "\r\n SALARY_TO3, ";
            strSql += "\r\n SALARY_TO4, ";
            strSql += "\r\n SALARY_TO5, ";
            strSql += "\r\n S1_EE, ";
            strSql += "\r\n S1_ER, ";
            strSql += "\r\n S1_MINUS_EE, ";
            strSql += "\r\n S1_MINUS_ER, ";
            strSql += "\r\n S1_ADD_EE, ";
            strSql += "\r\n S1_ADD_ER, ";
            strSql += "\r\n S2_EE, ";
            strSql += "\r\n S2_ER, ";
            strSql += "\r\n S2_MINUS_EE, ";
            strSql += "\r\n S2_MINUS_ER, ";
            strSql += "\r\n S2_ADD_EE, ";
            strSql += "\r\n S2_ADD_ER, ";
            strSql += "\r\n S3_EE, ";
            strSql += "\r\n S3_ER, ";
            strSql += "\r\n S3_MINUS_EE, ";
            strSql += "\r\n S3_MINUS_ER, ";
            strSql += "\r\n S3_ADD_EE, ";
            strSql += "\r\n S3_ADD_ER, ";
            strSql += "\r\n S4_EE, ";
            strSql += "\r\n S4_ER, ";
            strSql += "\r\n S4_MINUS_EE, ";
            strSql += "\r\n S4_MINUS_ER, ";
            strSql += "\r\n S4_ADD_EE, ";
            strSql += "\r\n S4_ADD_ER, ";
            strSql += "\r\n S5_AW_EE, ";
            strSql += "\r\n S5_AW_ER, ";
            strSql += "\r\n S5_OW_EE, ";
            strSql += "\r\n S5_OW_ER, ";
            strSql += "\r\n S5_MAXWAGE_EE, ";
            strSql += "\r\n S5_MAXWAGE_ER, ";
            strSql += "\r\n EMP_R4, ";
            strSql += "\r\n EMP_E4 ";
            strSql += "\r\n FROM " + tablename + " ";
            // Only the previous year's rows are read; older years are never used, even when the
            // previous year is empty.
            strSql += "\r\n WHERE [YEAR]=@YEAR-1 ";
            // The SELECT 1 and SELECT 0 are the scalar that ends up in rt, telling the caller
            // which branch ran.
            strSql += "\r\n SELECT 1 END ";
            strSql += "\r\n ELSE SELECT 0 END ";
            // Every '@' in the batch is replaced, so the SQL may use '@' only for parameter
            // placeholders.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {

                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref rt, param);

                // DbConnect errors are read from ErrMsg after the call; a non-blank message is
                // raised as an Exception carrying the trimmed text.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // Rethrows, so the caller sees both ErrMsg failures and exceptions from the call
                // itself.
                throw ex;

            }
            finally
            {
                // Clears the shared parameter map whether the statement succeeded or failed.
                param = null;

            }
            return rt;
        }


        /// <summary>
        /// Rebuilds the CPFNEW2 rows for period.IniYear from the previous year's rows, replacing
        /// any rows already there, and returns how many rows the year holds afterwards. Unlike
        /// InitializeCPFNEW it always deletes first, so changes made to that year's CPFNEW2 rows
        /// through UpdateCPFNEW2 are lost on every call. Example: with 12 rows for 2024 and IniYear
        /// 2025, all 2025 rows are deleted, 12 copies are inserted and 12 is returned; if 2024 has
        /// no rows, the 2025 rows are still deleted and 0 is returned.
        /// </summary>
        public int InitializeCPFNEW2(Period period, DbConnect dbconn)
        {
            int rt = 0;

            param = new Dictionary<String, Object>
            {
                {dbconn.ParamSyntax + "Year",period.IniYear}
            };
            String strSql = "";
            strSql += "BEGIN ";
            // Suppresses the row-count messages of the DELETE and INSERT that follow.
            strSql += "\r\n SET NOCOUNT ON; ";
            strSql += "\r\n BEGIN ";
            strSql += "\r\n DELETE FROM CPFNEW2 WHERE [YEAR]=@YEAR ";
            // Unlike InitializeCPFNEW, this INSERT names its columns, so the SELECT list must
            // follow this list's order rather than the table's.
            strSql += "\r\n INSERT INTO CPFNEW2([YEAR],CPF_CAT,CPF_AGE_TYPE,AGE_FROM,AGE_TO,AGE_CODE,[DESCRIPTION],SALARY_TO1,SALARY_TO2,SALARY_TO3, ";
            strSql += "\r\n       SALARY_TO4,SALARY_TO5,S1_EE,S1_ER,S1_MINUS_EE,S1_MINUS_ER,S1_ADD_EE,S1_ADD_ER,S2_EE,S2_ER,S2_MINUS_EE,S2_MINUS_ER, ";
            strSql += "\r\n       S2_ADD_EE,S2_ADD_ER,S3_EE,S3_ER,S3_MINUS_EE,S3_MINUS_ER,S3_ADD_EE,S3_ADD_ER,S4_EE,S4_ER,S4_MINUS_EE,S4_MINUS_ER, ";
            strSql += "\r\n       S4_ADD_EE,S4_ADD_ER,S5_AW_EE,S5_AW_ER,S5_OW_EE,S5_OW_ER,S5_MAXWAGE_EE,S5_MAXWAGE_ER,EMP_R4,EMP_E4) ";
            strSql += "\r\n SELECT ";
            // Same year shift as in InitializeCPFNEW: each row of @YEAR - 1 is stored with YEAR =
            // @YEAR.
            strSql += "\r\n  Convert(INT,[YEAR])+1 AS [YEAR], ";
            strSql += "\r\n  CPF_CAT, ";
            strSql += "\r\n  CPF_AGE_TYPE, ";
            strSql += "\r\n  AGE_FROM, ";
            strSql += "\r\n  AGE_TO, ";
            strSql += "\r\n  AGE_CODE, ";
            strSql += "\r\n  [DESCRIPTION], ";
            strSql += "\r\n  SALARY_TO1, ";
            strSql += "\r\n  SALARY_TO2, ";
            strSql += "\r\n  SALARY_TO3, ";
            strSql += "\r\n  SALARY_TO4, ";
            strSql += "\r\n  SALARY_TO5, ";
            strSql += "\r\n  S1_EE, ";
            strSql += "\r\n  S1_ER, ";
            strSql += "\r\n  S1_MINUS_EE, ";
            strSql += "\r\n  S1_MINUS_ER, ";
            strSql += "\r\n  S1_ADD_EE, ";
            strSql += "\r\n  S1_ADD_ER, ";
            strSql += "\r\n  S2_EE, ";
            strSql += "\r\n  S2_ER, ";
            strSql += "\r\n  S2_MINUS_EE, ";
            strSql += "\r\n  S2_MINUS_ER, ";
            strSql += "\r\n  S2_ADD_EE, ";
            strSql += "\r\n  S2_ADD_ER, ";
            strSql += "\r\n  S3_EE,";
            strSql += "\r\n  S3_ER,";
            strSql += "\r\n  S3_MINUS_EE, ";
            strSql += "\r\n  S3_MINUS_ER, ";
            strSql += "\r\n  S3_ADD_EE, ";
            strSql += "\r\n  S3_ADD_ER, ";
            strSql += "\r\n  S4_EE, ";
            strSql += "\r\n  S4_ER, ";
            strSql += "\r\n  S4_MINUS_EE, ";
            strSql += "\r\n  S4_MINUS_ER, ";
            strSql += "\r\n  S4_ADD_EE, ";
            strSql += "\r\n  S4_ADD_ER, ";
            strSql += "\r\n  S5_AW_EE, ";
            strSql += "\r\n  S5_AW_ER, ";
            strSql += "\r\n  S5_OW_EE, ";
            strSql += "\r\n  S5_OW_ER, ";
            strSql += "\r\n  S5_MAXWAGE_EE, ";
            strSql += "\r\n  S5_MAXWAGE_ER, ";
            strSql += "\r\n  EMP_R4, ";
            strSql += "\r\n  EMP_E4  ";
            strSql += "\r\n  FROM CPFNEW2  ";
            strSql += "\r\n  WHERE [Year] = @YEAR - 1  ";
            strSql += "\r\n  END ";
            // The count is taken after the DELETE and INSERT, so it equals the number of rows
            // copied from the previous year.
            strSql += "\r\n  SELECT COUNT(*) AS[ROWCOUNT] FROM CPFNEW2 WHERE [YEAR]=@YEAR;      ";
            strSql += "\r\n END ";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {

                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref rt, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return rt;
        }

        /// <summary>
        /// Returns every CPFNEW row whose YEAR equals period.Year, with a ROWNO column added in
        /// front; this reads period.Year, while the Initialize methods use period.IniYear.
        /// </summary>
        public DataTable LoadCPFNewByYear(Period period, DbConnect dbconn)

        {
            // ROW_NUMBER() starts at 1, so subtracting 1 gives zero-based ROWNO values in CPF_CAT
            // order: three rows get 0, 1 and 2. Rows with equal CPF_CAT have no fixed order among
            // themselves.
            string strSql = "SELECT ROW_NUMBER() OVER (ORDER BY CPF_CAT)-1 ROWNO, * FROM " + tablename + " WHERE YEAR=@YEAR";
            DataTable dt = new DataTable();

            param = new Dictionary<String, Object>
                {
                      {dbconn.ParamSyntax+"YEAR",period.Year}                       
                };
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {
                // There is no finally block here, so param still holds the YEAR entry after the
                // call.
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;

            }
            return dt;

        }

        /// <summary>
        /// Same query as LoadCPFNewByYear run against CPFNEW2, keyed by period.Year, with the same
        /// zero-based ROWNO.
        /// </summary>
        public DataTable LoadCPFNewByYear2(Period period, DbConnect dbconn)

        {
            string strSql = "SELECT ROW_NUMBER() OVER (ORDER BY CPF_CAT)-1 ROWNO, * FROM " + tablename2 + " WHERE YEAR=@YEAR";
            DataTable dt = new DataTable();

            param = new Dictionary<String, Object>
                {
                      {dbconn.ParamSyntax+"YEAR",period.Year}                       
                };
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;

            }
            return dt;

        }

        /// <summary>
        /// Loads the CPFNEW rows with ID equal to obj.ID; the numbering runs over the filtered rows
        /// only, so a single match gets ROWNO 0.
        /// </summary>
        public DataTable LoadCPFNewByID(Cpf obj, DbConnect dbconn)

        {
            string strSql = "SELECT ROW_NUMBER() OVER (ORDER BY CPF_CAT)-1 ROWNO, * FROM " + tablename + " WHERE ID=@ID";
            DataTable dt = new DataTable();

            param = new Dictionary<String, Object>
                {
                      {dbconn.ParamSyntax+"ID",obj.ID}
                };
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;

            }
            return dt;

        }

        /// <summary>
        /// CPFNEW2 counterpart of LoadCPFNewByID, filtering on obj.ID with the same ROWNO
        /// numbering.
        /// </summary>
        public DataTable LoadCPFNewByID2(Cpf obj, DbConnect dbconn)

        {
            string strSql = "SELECT ROW_NUMBER() OVER (ORDER BY CPF_CAT)-1 ROWNO, * FROM " + tablename2 + " WHERE ID=@ID";
            DataTable dt = new DataTable();

            param = new Dictionary<String, Object>
                {
                      {dbconn.ParamSyntax+"ID",obj.ID}
                };
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                throw ex;

            }
            return dt;

        }


        /// <summary>
        /// Writes the five salary limits and the S1 to S5 rate columns of obj into the CPFNEW2 row
        /// whose ID equals obj.ID. YEAR, CPF_CAT, the age columns, DESCRIPTION, EMP_R4 and EMP_E4
        /// are left as they are. Nothing here checks how many rows were affected, so an ID that
        /// matches no row simply changes nothing.
        /// </summary>
        public void UpdateCPFNEW2(Cpf obj, DbConnect dbconn)
        {
            String strSql = "UPDATE " + tablename2;
            strSql += "\r\n SET ";
            strSql += "\r\n SALARY_TO1 = @SALARY_TO1, ";
            strSql += "\r\n SALARY_TO2 = @SALARY_TO2, ";
            strSql += "\r\n SALARY_TO3 = @SALARY_TO3, ";
            strSql += "\r\n SALARY_TO4 = @SALARY_TO4, ";
            strSql += "\r\n SALARY_TO5 = @SALARY_TO5, ";
            strSql += "\r\n S1_EE = @S1_EE, ";
            strSql += "\r\n S1_ER = @S1_ER, ";
            strSql += "\r\n S1_MINUS_EE = @S1_MINUS_EE, ";
            strSql += "\r\n S1_MINUS_ER = @S1_MINUS_ER, ";
            strSql += "\r\n S1_ADD_EE = @S1_ADD_EE, ";
            strSql += "\r\n S1_ADD_ER = @S1_ADD_ER, ";
            strSql += "\r\n S2_EE = @S2_EE, ";
            strSql += "\r\n S2_ER = @S2_ER, ";
            strSql += "\r\n S2_MINUS_EE = @S2_MINUS_EE, ";
            strSql += "\r\n S2_MINUS_ER = @S2_MINUS_ER, ";
            strSql += "\r\n S2_ADD_EE = @S2_ADD_EE, ";
            strSql += "\r\n S2_ADD_ER = @S2_ADD_ER, ";
            strSql += "\r\n S3_EE = @S3_EE, ";
            strSql += "\r\n S3_ER = @S3_ER, ";
            strSql += "\r\n S3_MINUS_EE = @S3_MINUS_EE, ";
            strSql += "\r\n S3_MINUS_ER = @S3_MINUS_ER, ";
            strSql += "\r\n S3_ADD_EE = @S3_ADD_EE, ";
            strSql += "\r\n S3_ADD_ER = @S3_ADD_ER, ";
            strSql += "\r\n S4_EE = @S4_EE, ";
            strSql += "\r\n S4_ER = @S4_ER, ";
            strSql += "\r\n S4_MINUS_EE = @S4_MINUS_EE, ";
            strSql += "\r\n S4_MINUS_ER = @S4_MINUS_ER, ";
            strSql += "\r\n S4_ADD_EE = @S4_ADD_EE, ";
            strSql += "\r\n S4_ADD_ER = @S4_ADD_ER, ";
            strSql += "\r\n S5_AW_EE = @S5_AW_EE, ";
            strSql += "\r\n S5_AW_ER = @S5_AW_ER, ";
            strSql += "\r\n S5_OW_EE = @S5_OW_EE, ";
            strSql += "\r\n S5_OW_ER = @S5_OW_ER, ";
            strSql += "\r\n S5_MAXWAGE_EE = @S5_MAXWAGE_EE, ";
            strSql += "\r\n S5_MAXWAGE_ER = @S5_MAXWAGE_ER ";
            strSql += "\r\n WHERE ";
            strSql += "\r\n ID = @ID ";

            // Each placeholder in the SET list needs a key here made of ParamSyntax plus the same
            // name; a column added to the UPDATE has to be added in both places.
            param = new Dictionary<String, Object>
                {
                      {dbconn.ParamSyntax + "SALARY_TO1",obj.SALARY_TO1},
                      {dbconn.ParamSyntax + "SALARY_TO2",obj.SALARY_TO2},
                      {dbconn.ParamSyntax + "SALARY_TO3",obj.SALARY_TO3},
                      {dbconn.ParamSyntax + "SALARY_TO4",obj.SALARY_TO4},
                      {dbconn.ParamSyntax + "SALARY_TO5",obj.SALARY_TO5},
                      {dbconn.ParamSyntax + "S1_EE",obj.S1_EE},
                      {dbconn.ParamSyntax + "S1_ER",obj.S1_ER},
                      {dbconn.ParamSyntax + "S1_MINUS_EE",obj.S1_MINUS_EE},
                      {dbconn.ParamSyntax + "S1_MINUS_ER",obj.S1_MINUS_ER},
                      {dbconn.ParamSyntax + "S1_ADD_EE",obj.S1_ADD_EE},
                      {dbconn.ParamSyntax + "S1_ADD_ER",obj.S1_ADD_ER},
                      {dbconn.ParamSyntax + "S2_EE",obj.S2_EE},
                      {dbconn.ParamSyntax + "S2_ER",obj.S2_ER},
                      {dbconn.ParamSyntax + "S2_MINUS_EE",obj.S2_MINUS_EE},
                      {dbconn.ParamSyntax + "S2_MINUS_ER",obj.S2_MINUS_ER},
                      {dbconn.ParamSyntax + "S2_ADD_EE",obj.S2_ADD_EE},
                      {dbconn.ParamSyntax + "S2_ADD_ER",obj.S2_ADD_ER},
                      {dbconn.ParamSyntax + "S3_EE",obj.S3_EE},
                      {dbconn.ParamSyntax + "S3_ER",obj.S3_ER},
                      {dbconn.ParamSyntax + "S3_MINUS_EE",obj.S3_MINUS_EE},
                      {dbconn.ParamSyntax + "S3_MINUS_ER",obj.S3_MINUS_ER},
                      {dbconn.ParamSyntax + "S3_ADD_EE",obj.S3_ADD_EE},
                      {dbconn.ParamSyntax + "S3_ADD_ER",obj.S3_ADD_ER},
                      {dbconn.ParamSyntax + "S4_EE",obj.S4_EE},
                      {dbconn.ParamSyntax + "S4_ER",obj.S4_ER},
                      {dbconn.ParamSyntax + "S4_MINUS_EE",obj.S4_MINUS_EE},
                      {dbconn.ParamSyntax + "S4_MINUS_ER",obj.S4_MINUS_ER},
                      {dbconn.ParamSyntax + "S4_ADD_EE",obj.S4_ADD_EE},
                      {dbconn.ParamSyntax + "S4_ADD_ER",obj.S4_ADD_ER},
                      {dbconn.ParamSyntax + "S5_AW_EE",obj.S5_AW_EE},
                      {dbconn.ParamSyntax + "S5_AW_ER",obj.S5_AW_ER},
                      {dbconn.ParamSyntax + "S5_OW_EE",obj.S5_OW_EE},
                      {dbconn.ParamSyntax + "S5_OW_ER",obj.S5_OW_ER},
                      {dbconn.ParamSyntax + "S5_MAXWAGE_EE",obj.S5_MAXWAGE_EE},
                      {dbconn.ParamSyntax + "S5_MAXWAGE_ER",obj.S5_MAXWAGE_ER},
                      {dbconn.ParamSyntax + "ID",obj.ID}
                };
            // Done once the SQL is complete, so the placeholders carry the same prefix as the keys
            // above.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {

                // Nothing is returned; failure is signalled only by the exception raised from a
                // non-blank ErrMsg.
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                // Clears the shared map even when the update fails.
                param = null;

            }

        }


        /// <summary>
        /// Same update as UpdateCPFNEW2 applied to CPFNEW: salary limits and S1 to S5 rates by ID,
        /// with the identifying and age columns and EMP_R4/EMP_E4 unchanged. Edits to a year's rows
        /// here are kept by InitializeCPFNEW, which never overwrites a year that already has rows.
        /// </summary>
        public void UpdateCPFNEW(Cpf obj, DbConnect dbconn)
        {
            String strSql = "UPDATE " + tablename;
            strSql += "\r\n SET ";
            strSql += "\r\n SALARY_TO1 = @SALARY_TO1, ";
            strSql += "\r\n SALARY_TO2 = @SALARY_TO2, ";
            strSql += "\r\n SALARY_TO3 = @SALARY_TO3, ";
            strSql += "\r\n SALARY_TO4 = @SALARY_TO4, ";
            strSql += "\r\n SALARY_TO5 = @SALARY_TO5, ";
            strSql += "\r\n S1_EE = @S1_EE, ";
            strSql += "\r\n S1_ER = @S1_ER, ";
            strSql += "\r\n S1_MINUS_EE = @S1_MINUS_EE, ";
            strSql += "\r\n S1_MINUS_ER = @S1_MINUS_ER, ";
            strSql += "\r\n S1_ADD_EE = @S1_ADD_EE, ";
            strSql += "\r\n S1_ADD_ER = @S1_ADD_ER, ";
            strSql += "\r\n S2_EE = @S2_EE, ";
            strSql += "\r\n S2_ER = @S2_ER, ";
            strSql += "\r\n S2_MINUS_EE = @S2_MINUS_EE, ";
            strSql += "\r\n S2_MINUS_ER = @S2_MINUS_ER, ";
            strSql += "\r\n S2_ADD_EE = @S2_ADD_EE, ";
            strSql += "\r\n S2_ADD_ER = @S2_ADD_ER, ";
            strSql += "\r\n S3_EE = @S3_EE, ";
            strSql += "\r\n S3_ER = @S3_ER, ";
            strSql += "\r\n S3_MINUS_EE = @S3_MINUS_EE, ";
            strSql += "\r\n S3_MINUS_ER = @S3_MINUS_ER, ";
            strSql += "\r\n S3_ADD_EE = @S3_ADD_EE, ";
            strSql += "\r\n S3_ADD_ER = @S3_ADD_ER, ";
            strSql += "\r\n S4_EE = @S4_EE, ";
            strSql += "\r\n S4_ER = @S4_ER, ";
            strSql += "\r\n S4_MINUS_EE = @S4_MINUS_EE, ";
            strSql += "\r\n S4_MINUS_ER = @S4_MINUS_ER, ";
            strSql += "\r\n S4_ADD_EE = @S4_ADD_EE, ";
            strSql += "\r\n S4_ADD_ER = @S4_ADD_ER, ";
            strSql += "\r\n S5_AW_EE = @S5_AW_EE, ";
            strSql += "\r\n S5_AW_ER = @S5_AW_ER, ";
            strSql += "\r\n S5_OW_EE = @S5_OW_EE, ";
            strSql += "\r\n S5_OW_ER = @S5_OW_ER, ";
            strSql += "\r\n S5_MAXWAGE_EE = @S5_MAXWAGE_EE, ";
            strSql += "\r\n S5_MAXWAGE_ER = @S5_MAXWAGE_ER ";
            strSql += "\r\n WHERE ";
            strSql += "\r\n ID = @ID ";

            // This key set mirrors UpdateCPFNEW2; both lists must stay in step with their SET
            // clauses.
            param = new Dictionary<String, Object>
                {
                      {dbconn.ParamSyntax + "SALARY_TO1",obj.SALARY_TO1},
                      {dbconn.ParamSyntax + "SALARY_TO2",obj.SALARY_TO2},
                      {dbconn.ParamSyntax + "SALARY_TO3",obj.SALARY_TO3},
                      {dbconn.ParamSyntax + "SALARY_TO4",obj.SALARY_TO4},
                      {dbconn.ParamSyntax + "SALARY_TO5",obj.SALARY_TO5},
                      {dbconn.ParamSyntax + "S1_EE",obj.S1_EE},
                      {dbconn.ParamSyntax + "S1_ER",obj.S1_ER},
                      {dbconn.ParamSyntax + "S1_MINUS_EE",obj.S1_MINUS_EE},
                      {dbconn.ParamSyntax + "S1_MINUS_ER",obj.S1_MINUS_ER},
                      {dbconn.ParamSyntax + "S1_ADD_EE",obj.S1_ADD_EE},
                      {dbconn.ParamSyntax + "S1_ADD_ER",obj.S1_ADD_ER},
                      {dbconn.ParamSyntax + "S2_EE",obj.S2_EE},
                      {dbconn.ParamSyntax + "S2_ER",obj.S2_ER},
                      {dbconn.ParamSyntax + "S2_MINUS_EE",obj.S2_MINUS_EE},
                      {dbconn.ParamSyntax + "S2_MINUS_ER",obj.S2_MINUS_ER},
                      {dbconn.ParamSyntax + "S2_ADD_EE",obj.S2_ADD_EE},
                      {dbconn.ParamSyntax + "S2_ADD_ER",obj.S2_ADD_ER},
                      {dbconn.ParamSyntax + "S3_EE",obj.S3_EE},
                      {dbconn.ParamSyntax + "S3_ER",obj.S3_ER},
                      {dbconn.ParamSyntax + "S3_MINUS_EE",obj.S3_MINUS_EE},
                      {dbconn.ParamSyntax + "S3_MINUS_ER",obj.S3_MINUS_ER},
                      {dbconn.ParamSyntax + "S3_ADD_EE",obj.S3_ADD_EE},
                      {dbconn.ParamSyntax + "S3_ADD_ER",obj.S3_ADD_ER},
                      {dbconn.ParamSyntax + "S4_EE",obj.S4_EE},
                      {dbconn.ParamSyntax + "S4_ER",obj.S4_ER},
                      {dbconn.ParamSyntax + "S4_MINUS_EE",obj.S4_MINUS_EE},
                      {dbconn.ParamSyntax + "S4_MINUS_ER",obj.S4_MINUS_ER},
                      {dbconn.ParamSyntax + "S4_ADD_EE",obj.S4_ADD_EE},
                      {dbconn.ParamSyntax + "S4_ADD_ER",obj.S4_ADD_ER},
                      {dbconn.ParamSyntax + "S5_AW_EE",obj.S5_AW_EE},
                      {dbconn.ParamSyntax + "S5_AW_ER",obj.S5_AW_ER},
                      {dbconn.ParamSyntax + "S5_OW_EE",obj.S5_OW_EE},
                      {dbconn.ParamSyntax + "S5_OW_ER",obj.S5_OW_ER},
                      {dbconn.ParamSyntax + "S5_MAXWAGE_EE",obj.S5_MAXWAGE_EE},
                      {dbconn.ParamSyntax + "S5_MAXWAGE_ER",obj.S5_MAXWAGE_ER},
                      {dbconn.ParamSyntax + "ID",obj.ID}
                };
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {

                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

    }
}
