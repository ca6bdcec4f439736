/*
 * Maintains SDF rate rows, each covering a PeriodStart to PeriodEnd range with SDF, SDF_MIN and
 * SDF_MAX values. InitializeSDF rolls the previous year's rates into a new year, Update edits one
 * row by ID, and the two loaders read rows by period or by ID. Every method runs on
 * dbconn.dbTrans. After the database call, each method turns a non-blank dbconn.ErrMsg into an
 * exception, so a failure reported through that property still reaches the caller.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class SdfDAL
    {
        public const string tablename = "SDF";
        private Dictionary<string, object> param;

        public SdfDAL()
        {
        }

        public int InitializeSDF(Period period, DbConnect dbconn)
        {
            int rowCount = 0;
            param = new Dictionary<string, object>()
            {
                {
                    dbconn.ParamSyntax + "YEAR",period.IniYear
                }
            };
            // Periods are six-character year-month strings: for YEAR Y the new row spans Y+'01' to
            // Y+'12', and its source spans (Y-1)+'01' to (Y-1)+'12'. The existing target row is
            // deleted before the copy so a rerun leaves a single row, and the final COUNT(*) is
            // the value returned.
            string sql = " BEGIN DECLARE \r\n "
                    + " @PERIODSTART VARCHAR(6), \r\n "
                    + " @PERIODEND VARCHAR(6), \r\n "
                    + " @PERIODSTART2 VARCHAR(6), \r\n "
                    + " @PERIODEND2 VARCHAR(6) \r\n "
                    + " SET @PERIODSTART = CONVERT(VARCHAR(4), @YEAR) + '01' \r\n "
                    + " SET @PERIODEND = CONVERT(VARCHAR(4), @YEAR) + '12' \r\n "
                    + " SET @PERIODSTART2 = CONVERT(VARCHAR(4), @YEAR - 1) + '01' \r\n "
                    + " SET @PERIODEND2 = CONVERT(VARCHAR(4), @YEAR - 1) + '12' \r\n "
                    + " DELETE FROM SDF WHERE PERIODSTART = @PERIODSTART AND PERIODEND = @PERIODEND \r\n "
                    + " INSERT INTO SDF (PeriodStart,PeriodEnd,SDF,SDF_MIN,SDF_MAX) \r\n "
                    + " SELECT @PERIODSTART,@PERIODEND,SDF,SDF_MIN,SDF_MAX \r\n "
                    + " FROM SDF WHERE PeriodStart = @PERIODSTART2 AND PeriodEnd = @PERIODEND2 \r\n "
                    + " END \r\n "
                    + " SELECT COUNT(*) AS[ROWCOUNT] FROM SDF WHERE PERIODSTART = @PERIODSTART AND PERIODEND = @PERIODEND; ";
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref rowCount, param);

                // Raises the message DbConnect left in ErrMsg as an exception instead of returning
                // a count from a failed batch.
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
            return rowCount;
        }

        public void Update(FundLevy fund, DbConnect dbconn)
        {
            // Only the three rate columns change, and the row is matched by ID.
            string sql = @"
                UPDATE SDF
                SET  [SDF]=@SDF,
                     [SDF_MAX]=@SDF_MAX,
                     [SDF_MIN]=@SDF_MIN
                WHERE  [ID] = @ID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // The first key is built from tablename, whose value SDF gives it the same name as the
            // @SDF placeholder.
            param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax+tablename,fund.SDF
                },
                {
                    dbconn.ParamSyntax+"SDF_MAX", fund.SDF_MAX
                },
                {
                    dbconn.ParamSyntax+"SDF_MIN",fund.SDF_MIN
                },
                {
                    dbconn.ParamSyntax+"ID",fund.ID
                }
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

        public DataTable GetSDFbyPeriod(Period period, DbConnect dbconn)
        {   
            // Matches every row whose PERIODSTART and PERIODEND bracket the period value, ends
            // included. Overlapping ranges all come back, and no match gives an empty table.
            string sql = "SELECT * FROM SDF WHERE PERIODSTART <= @PERIOD AND PERIODEND >=  @PERIOD";
            param = new Dictionary<string, object>()
            {
                {
                    dbconn.ParamSyntax+"PERIOD",period.Value
                }
            };
            DataTable dt = new DataTable();
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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
            return dt;
        }

        public DataTable LoadByID(int ID, DbConnect dbconn)
        {
            // Returns the row with the given ID, or an empty table when that ID does not exist.
            string sql = "SELECT * FROM SDF WHERE ID=@ID";
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax+"ID",ID
                }
            };
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
    }
}
