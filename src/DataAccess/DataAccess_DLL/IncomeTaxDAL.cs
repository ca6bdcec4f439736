/*
 * Reads and writes the tax bracket rows of INCOMETB, where each row holds a from amount, a to
 * amount and a percent keyed by year, FORWHAT category and company code, and builds a per-period
 * employee listing from EMPLOYEE, EMPLOYMT, P_HTRX and CODE. Each method turns its SQL
 * placeholders into the connection's ParamSyntax, builds a matching parameter dictionary and runs
 * the command inside dbconn.dbTrans. DbConnect reports failures through ErrMsg, so each method
 * checks that text after the call and throws when it is not blank. The parameter dictionary sits
 * in one instance field, so it is shared by every call made on the same object.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.BusinessLogics.Classes;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class IncomeTaxDAL
    {
        /// <summary>
        /// Replaced at the start of every call. Insert, Update, Delete, InitializeIncomeTax and
        /// InsertDefaultIncomeTax set it back to null in their finally blocks, while the Load
        /// methods leave the last dictionary in place.
        /// </summary>
        private Dictionary<string, object> param = null;
        public const string tablename = "INCOMETB";
        public IncomeTaxDAL()
        { }

        /// <summary>
        /// Load All Income Tax Data
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable LoadAll(Cfund fund, DbConnect dbconn)
        {
            string cmdText = ""
            + @"SELECT * FROM INCOMETB WHERE [YEAR]=@YEAR AND COMPANY_CODE=@COMPANY_CODE";

            DataTable dt = new DataTable();
            try
            {
                // Every '@' in the text is rewritten, so a ParamSyntax of ":" turns "@YEAR" into
                // ":YEAR". The dictionary keys below use the same prefix and must keep matching
                // these placeholders.
                cmdText = cmdText.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "YEAR", fund.Period.Year },
                    { dbconn.ParamSyntax + "COMPANY_CODE", fund.Companycode }
                };

                // FillTable fills dt through the ref argument. Errors come back in ErrMsg rather
                // than as an exception, which is why the next check is needed.
                dbconn.FillTable(cmdText, dbconn.dbTrans, ref dt, param);
                // Because the message is trimmed first, a message made only of whitespace counts
                // as success.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }  
            catch (Exception exc)
            {
                throw exc;
            }
            return dt;
        }

        /// <summary>
        /// Load All Income Tax Data By Key
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable LoadAllByKey(Cfund fund, DbConnect dbconn)
        {
            // The filter is year and category only, so matching rows from every company code are
            // returned together.
            string cmdText = ""
            + @"SELECT * FROM INCOMETB WHERE [YEAR]=@YEAR AND FORWHAT=@FORWHAT";

            DataTable dt = new DataTable();
            try
            {
                cmdText = cmdText.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "YEAR", fund.Period.Year },
                    { dbconn.ParamSyntax + "FORWHAT", fund.CAT }
                };

                dbconn.FillTable(cmdText, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return dt;
        }

        public DataTable LoadAllByYearCatCom(Cfund fund, DbConnect dbconn)
        {
            // This is the narrowest of the three year-based loads. The placeholder here is
            // COMPANYCODE, without the underscore, so the dictionary key must use that spelling.
            string cmdText = ""
            + @"SELECT * FROM INCOMETB WHERE [YEAR]=@YEAR AND FORWHAT=@FORWHAT and COMPANY_CODE = @COMPANYCODE";

            DataTable dt = new DataTable();
            try
            {
                cmdText = cmdText.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "YEAR", fund.Period.Year },
                    { dbconn.ParamSyntax + "FORWHAT", fund.CAT },
                    { dbconn.ParamSyntax + "COMPANYCODE", fund.Companycode }
                };

                dbconn.FillTable(cmdText, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return dt;
        }   

        /// <summary>
        /// Insert New Fund
        /// </summary>
        public void Insert(Cfund fund, DbConnect dbconn)
        {
            // ID is not in the column list, so the caller's fund.ID plays no part in an insert.
            string sqlCmd = ""
            + @"INSERT INTO INCOMETB
 ([FM_AMOUNT] 
 ,[TO_AMOUNT] 
 ,[_PERCENT] 
 ,[FORWHAT] 
 ,[YEAR],[COMPANY_CODE]) 
  VALUES 
 (@FM_AMOUNT, @TO_AMOUNT, @_PERCENT, @FORWHAT,@YEAR, @COMPANY_CODE ) ";

            // The placeholder rewrite and the dictionary are built outside the try. An exception
            // raised while reading fund's members therefore reaches the caller directly, and the
            // finally block does not run.
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);          
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "FM_AMOUNT", fund.FROM_SALARY },
                { dbconn.ParamSyntax + "TO_AMOUNT", fund.TO_SALARY },
                { dbconn.ParamSyntax + "_PERCENT", fund.RATE },
                { dbconn.ParamSyntax + "FORWHAT", fund.CAT },
                { dbconn.ParamSyntax + "YEAR", fund.Period.Year },
                {dbconn.ParamSyntax + "COMPANY_CODE",fund.Companycode}
            };

            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                param = null;
            }          
        }

        /// <summary>
        /// Update An Exsting Fund
        /// </summary>
        public void Update(Cfund fund, DbConnect dbconn)
        {
            // Only the amounts and the rate change. Year, category and company code stay as
            // stored. The affected row count is not examined, so an ID that matches no row passes
            // without error.
            string sqlCmd = @""
            + @"
 UPDATE INCOMETB
 SET  [FM_AMOUNT]=@FM_AMOUNT,
      [TO_AMOUNT]=@TO_AMOUNT,
      [_PERCENT]=@_PERCENT
 WHERE  [ID] = @ID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "FM_AMOUNT", fund.FROM_SALARY },
                { dbconn.ParamSyntax + "TO_AMOUNT", fund.TO_SALARY },
                { dbconn.ParamSyntax + "_PERCENT", fund.RATE },
                { dbconn.ParamSyntax + "ID", fund.ID }
            };

            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                param = null;
            }             
        }

        /// <summary>
        /// Delete An Exsting Fund 
        /// </summary>
        public void Delete(Cfund fund, DbConnect dbconn)
        {
            // The delete keys on ID alone, so no year or company check applies.
            string cmdText = ""
            + @"DELETE FROM INCOMETB WHERE ID = @ID";

            cmdText = cmdText.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "ID", fund.ID }
            };

            try
            {
                dbconn.ExecuteNonQuery(cmdText, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                param = null;
            } 
        }

        /// <summary>
        /// Rolls the previous year's brackets forward into period.IniYear for every company at
        /// once. For IniYear N, the command deletes all year-N rows, copies each row of year N−1
        /// with its YEAR converted to INT and incremented to N, and then counts the year-N rows.
        /// Any edits already made to year N are lost.
        /// </summary>
        public int InitializeIncomeTax(Period period, DbConnect dbconn)
        {
            int intNewYear = 0;
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "Year", period.IniYear }
            };

            // SET NOCOUNT ON stops the DELETE and INSERT from producing row-count messages. The
            // closing SELECT COUNT(*) is the only result set, and it is what ExecuteScalar reads.
            string cmdText = @"BEGIN 
 SET NOCOUNT ON 
 BEGIN 
 DELETE FROM INCOMETB WHERE [YEAR]= @YEAR 
 INSERT INTO  INCOMETB ([YEAR],FM_AMOUNT,TO_AMOUNT,_PERCENT,FORWHAT,COMPANY_CODE) 
 SELECT 
 Convert(INT,[YEAR])+1 AS [YEAR], 
 FM_AMOUNT,TO_AMOUNT,_PERCENT,FORWHAT,COMPANY_CODE 
 FROM  INCOMETB 
 WHERE [YEAR] = @YEAR - 1 
 END 
 SELECT COUNT(*) AS[ROWCOUNT] FROM  INCOMETB WHERE [YEAR]= @YEAR 
 END ";
            cmdText = cmdText.Replace("@", dbconn.ParamSyntax);

            try
            {
                // intNewYear receives the COUNT(*) of rows now stored for the year, not a year
                // value. The count is 0 when year N−1 had no rows.
                dbconn.ExecuteScalar(cmdText, dbconn.dbTrans, ref intNewYear, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                param = null;
            }
            return intNewYear;
        }

        /// <summary>
        /// Copies the year's template rows, those whose COMPANY_CODE is 'NONE', into new rows that
        /// carry obj.Companycode and keep the same year and brackets. Existing rows for that
        /// company are not removed, so a second call adds a second copy of every bracket.
        /// </summary>
        public void InsertDefaultIncomeTax(Cfund obj, DbConnect dbconn)
        {
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "Year", obj.Period.Year },
                { dbconn.ParamSyntax + "COMPANY_CODE", obj.Companycode }
            };
            string cmdText = @"BEGIN 
 INSERT INTO  INCOMETB ([YEAR],FM_AMOUNT,TO_AMOUNT,_PERCENT,FORWHAT,COMPANY_CODE) 
 SELECT 
 [YEAR], 
 FM_AMOUNT,TO_AMOUNT,_PERCENT,FORWHAT,@COMPANY_CODE 
 FROM  INCOMETB 
 WHERE [YEAR] = @YEAR AND COMPANY_CODE='NONE' 
 END ";
            cmdText = cmdText.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.ExecuteNonQuery(cmdText, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                param = null;
            }
        }
        public DataTable LoadIncomeTax(Cfund fund, DbConnect dbconn)
        {
            // Only the seven FORWHAT codes in the IN list are returned, for one company and year.
            string cmdText = @"SELECT * FROM INCOMETB WHERE COMPANY_CODE = @COMPANYCODE AND [YEAR]=@YEAR AND FORWHAT IN ('JHE','JHR','JIT','NEE','NER','JPE','JPR')";            
         
           DataTable dt = new DataTable();
           try
           {
               cmdText = cmdText.Replace("@", dbconn.ParamSyntax);
               param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "YEAR", fund.Period.Year },
                    { dbconn.ParamSyntax + "COMPANYCODE", fund.Companycode }
                };

               dbconn.FillTable(cmdText, dbconn.dbTrans, ref dt, param);
               if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                   throw new Exception(dbconn.ErrMsg.Trim());
           }
           catch (Exception exc)
           {
               throw exc;
           }
           return dt;
        }

        /// <summary>
        /// Builds one row per employee of the company, ordered by name. NOMOR2 pads ROW_NUMBER to
        /// six characters by taking the right six of '00000' plus the number, so 7 becomes "000007"
        /// and 123 becomes "000123". CODEPAJAK is the TENURE_SERV of the employee's latest EMPLOYMT
        /// row by LASTUPDATEDATE, with 'NONE' or no row mapped to ''. BRUTO and DIPOTONG sum AMT_EE
        /// over the period's GROSS_WAGE and INCO pay codes, with no rows giving 0. KODENEGARA is
        /// the MAPCODE of the employee's NATIONAL_CODE in category NAT.
        /// </summary>
        public DataTable Load_Daftar_Bukti_PPh_2126(string Period, string CompanyCode, DbConnect dbconn)
        {
            // The text contains no '@'. ParamSyntax is spliced in directly, and Query.Decrypt
            // wraps AMT_EE according to dbconn.IsEncrypt before the SUM.
            string cmdText = @"SELECT RIGHT('00000'+ CONVERT(VARCHAR,ROW_NUMBER() OVER(ORDER BY EMP_NAME)),6) AS NOMOR2,
 ''AS NOMOR,
 INCOME_TAX_AC_NO as NPWP,EMP_NAME,EMP_NO, 
 CASE(SELECT TOP 1 TENURE_SERV FROM EMPLOYMT WHERE EMPLOYMT.EMP_NO = EMPLOYEE.EMP_NO ORDER BY LASTUPDATEDATE DESC)
 WHEN 'NONE' THEN ''
 ELSE ISNULL((SELECT TOP 1 TENURE_SERV FROM EMPLOYMT WHERE EMPLOYMT.EMP_NO = EMPLOYEE.EMP_NO ORDER BY LASTUPDATEDATE DESC),'')
 END AS CODEPAJAK,
 ISNULL((SELECT SUM(" + Lorrerex.eSolution.ePayroll.BO.Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + ") FROM P_HTRX WHERE PERIOD = " + dbconn.ParamSyntax + @"PERIOD AND PAYCODE = 'GROSS_WAGE' AND P_HTRX.EMPCODE = EMPLOYEE.EMP_NO),0) AS BRUTO,
 ISNULL((SELECT SUM(" + Lorrerex.eSolution.ePayroll.BO.Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + ") FROM P_HTRX WHERE PERIOD = " + dbconn.ParamSyntax + @"PERIOD AND PAYCODE = 'INCO' AND P_HTRX.EMPCODE = EMPLOYEE.EMP_NO),0) AS DIPOTONG,
 (SELECT MAPCODE FROM CODE WHERE CODE = NATIONAL_CODE AND CATEGORY = 'NAT') AS KODENEGARA 
 FROM EMPLOYEE WHERE COMPANY_CODE = " + dbconn.ParamSyntax + "COMPANYCODE" +
 @"
 GROUP BY INCOME_TAX_AC_NO,EMP_NAME,EMPLOYEE.EMP_NO,NATIONAL_CODE ORDER BY EMP_NAME";

            DataTable dtErrors = new DataTable();
            try
            {
                // A null Period or CompanyCode is sent as an empty string instead of null.
                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "PERIOD", Period ?? string.Empty },
                    { dbconn.ParamSyntax + "COMPANYCODE", CompanyCode ?? string.Empty }
                };

                dbconn.FillTable(cmdText, dbconn.dbTrans, ref dtErrors, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return dtErrors;
        }

    }
}
