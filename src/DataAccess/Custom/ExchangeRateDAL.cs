/*
 * Keeps monthly exchange rates in EXRATE, where PERIOD is year-and-month text such as '202403'.
 * InitializeExchangeRate rebuilds a whole year by copying each month of the year before. The two
 * Get methods read the rates of one period, either all of them or a single EX_RATE for a currency
 * pair. Each method fills the shared param field, runs its SQL on dbconn with dbconn.dbTrans and
 * raises any text left in dbconn.ErrMsg as an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.CLS;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class ExchangeRateDAL
    {
       
        Dictionary<String, Object> param;
        public const string tablename = "EXRATE";

        public ExchangeRateDAL()
        {

        }

        /// <summary>
        /// Deletes the EXRATE rows of the year period.IniYear, then for each month copies the
        /// previous year's rows of that month with only PERIOD changed. Example: with IniYear 2025,
        /// the pass for month 3 reads PERIOD '202403' and inserts the same EX_RATE, CURR and EXCODE
        /// under '202503'.
        /// </summary>
        public int InitializeExchangeRate(Period period, DbConnect dbconn)
        {
            int rt = 0;


            param = new Dictionary<String, Object>
            {
                {dbconn.ParamSyntax + "Year",period.IniYear}
            };
            String strSql = "DECLARE @LOOPCOUNT INT; ";
            strSql += "\r\n DECLARE @PERIODCNT VARCHAR(6); ";
            strSql += "\r\n DECLARE @PERIOD VARCHAR(6); ";
            strSql += "\r\n DECLARE @EX_RATE DOUBLE PRECISION; ";
            strSql += "\r\n DECLARE @CURR NVARCHAR(8); ";
            strSql += "\r\n DECLARE @EXCODE NVARCHAR(8); ";
            strSql += "\r\n BEGIN ";
            strSql += "\r\n DELETE FROM " + tablename + " ";
            // The range is a text comparison, so it covers exactly the year's months only while
            // PERIOD values are written as four year digits followed by two month digits.
            strSql += "\r\n WHERE PERIOD BETWEEN (SELECT CONVERT(NVARCHAR(4), @YEAR)+'01') AND (SELECT CONVERT(VARCHAR(4), @YEAR)+'12'); ";
            strSql += "\r\n SET @LOOPCOUNT                = 1; ";
            strSql += "\r\n WHILE @LOOPCOUNT <= 12 ";
            strSql += "\r\n BEGIN ";
            // Months 1 to 9 get a leading '0', so month 3 gives '202503' rather than '20253';
            // months 10 to 12 already have two digits.
            strSql += "\r\n       IF @LOOPCOUNT < 10 ";
            strSql += "\r\n       BEGIN ";
            strSql += "\r\n             SET @PERIODCNT    = (SELECT CONVERT(VARCHAR(4), @YEAR-1))         + '0' + (SELECT CONVERT(VARCHAR(1), @LOOPCOUNT)); ";
            strSql += "\r\n             SET @PERIOD       = (SELECT CONVERT(VARCHAR(4), @YEAR))           + '0' + (SELECT CONVERT(VARCHAR(1), @LOOPCOUNT)); ";
            strSql += "\r\n       END ";
            strSql += "\r\n       ELSE ";
            strSql += "\r\n       BEGIN ";
            strSql += "\r\n             SET @PERIODCNT    = (SELECT CONVERT(VARCHAR(4), @YEAR-1))         + (SELECT CONVERT(VARCHAR(2), @LOOPCOUNT)); ";
            strSql += "\r\n             SET @PERIOD       = (SELECT CONVERT(VARCHAR(4), @YEAR))           + (SELECT CONVERT(VARCHAR(2), @LOOPCOUNT)); ";
            strSql += "\r\n       END ";
            strSql += "\r\n       PRINT 'PERIOD FROM: ' + @PERIODCNT + ' PERIOD TO: ' + @PERIOD; ";
            // The cursor is declared, opened, closed and deallocated within each pass of the loop,
            // which lets the same name be declared again in the next month's pass.
            strSql += "\r\n       DECLARE EXRATE_CURSOR CURSOR FOR ";
            strSql += "\r\n       SELECT EX_RATE, CURR, EXCODE FROM " + tablename + " ";
            strSql += "\r\n       WHERE PERIOD = @PERIODCNT; ";
            strSql += "\r\n       OPEN        EXRATE_CURSOR; ";
            strSql += "\r\n       FETCH NEXT FROM EXRATE_CURSOR INTO ";
            strSql += "\r\n       @EX_RATE, @CURR, @EXCODE; ";
            // @@FETCH_STATUS is 0 only while a row was fetched, so a month with no rows in the
            // previous year inserts nothing and stays empty after the delete.
            strSql += "\r\n       WHILE @@FETCH_STATUS = 0 ";
            strSql += "\r\n       BEGIN ";
            strSql += "\r\n             INSERT INTO " + tablename + " (PERIOD, EX_RATE, CURR, EXCODE) VALUES (@PERIOD, @EX_RATE, @CURR, @EXCODE); ";
            strSql += "\r\n             FETCH NEXT FROM EXRATE_CURSOR INTO @EX_RATE, @CURR, @EXCODE; ";
            strSql += "\r\n       END ";
            strSql += "\r\n       CLOSE       EXRATE_CURSOR; ";
            strSql += "\r\n       DEALLOCATE  EXRATE_CURSOR; ";
            strSql += "\r\n       SET @LOOPCOUNT = @LOOPCOUNT + 1; ";
            strSql += "\r\n END ";
            strSql += "\r\n END ";
            // This batch does not go through the ParamSyntax Replace, so its local variables and
            // @@FETCH_STATUS reach the server with '@' unchanged.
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
        /// Returns EX_RATE, CURR and EXCODE for every row whose PERIOD equals obj.PERIOD, for
        /// example all currency rows of '202503'.
        /// </summary>
        public DataTable GetRateByPeriod(ExRateData obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            String strSql = "SELECT EX_RATE,CURR,EXCODE FROM " + tablename + "";
            strSql += "\r\n WHERE PERIOD=@PERIOD;";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>
             {
             {dbconn.ParamSyntax + "PERIOD", obj.PERIOD}
            };

            try
            {

               dbconn.FillTable(strSql, dbconn.dbTrans, ref dt, param);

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
            return dt;
        }


        /// <summary>
        /// Returns the EX_RATE for one period and currency pair. obj.CONTRACT_CURR is bound to the
        /// EXCODE column and obj.TRANSACT_CURR to the CURR column, so swapping the two fields looks
        /// up a different row. toret starts at 0 and is returned unchanged if ExecuteScalar does
        /// not set it.
        /// </summary>
        public double GetRateByPeriodAndCurrencyCode(ExRateData obj, DbConnect dbconn)
        {
            double toret = 0;
            String strSql = "SELECT EX_RATE FROM " + tablename + "";
            strSql += "\r\n WHERE PERIOD=@PERIOD AND CURR=@CURR AND EXCODE=@EXCODE;";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>
             {
             {dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
             {dbconn.ParamSyntax + "EXCODE", obj.CONTRACT_CURR},
             {dbconn.ParamSyntax + "CURR", obj.TRANSACT_CURR}
             
            };

            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref toret,param);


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
            return toret;
        }

    }
}
