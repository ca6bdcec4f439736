/*
 * Reads and rolls forward the weekly rows of the PayGroupDetails table, each holding ten day
 * columns keyed by pay group, year and week number. Both methods fill the shared param field and
 * rewrite each @ placeholder with the connection's ParamSyntax. They run on the caller's open
 * transaction dbconn.dbTrans and clear param in finally.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PayGroupDetailDAL
    {
        public const string tablename = "PayGroupDetails";
        /// <summary>
        /// Holds the parameters of the call in progress. Its keys carry the ParamSyntax prefix so
        /// they match the rewritten placeholders.
        /// </summary>
        private Dictionary <string, object> param;

        public PayGroupDetailDAL()
        {
        }

        public DataTable LoadPayGroupDetailsByPayGroupAndYear(PayGroup paygroup, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>()
            {
                {
                    dbconn.ParamSyntax + "PAYGROUP",paygroup.Code
                },
                {
                    dbconn.ParamSyntax + "YEAR",paygroup.Period.Year
                }
            };
            // Returns every week row of the pay group for the year of its Period. The table comes
            // back empty when no such rows exist.
            string sql = "SELECT DAY1,DAY2,DAY3,DAY4,DAY5,DAY6,DAY7,DAY8,DAY9,DAY10,WEEKNUMBER,YEAR,PAYGROUP "
                        + " FROM PayGroupDetails "
                        + " WHERE PAYGROUP=@PAYGROUP AND [YEAR]=@YEAR";
            // Turns @PAYGROUP and @YEAR into the provider's prefix so they match the dictionary
            // keys built above.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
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

        public int InitializePayGroupDetails(Period period, DbConnect dbconn)
        {
            int rowCount = 0;
            param = new Dictionary<string, object>()
            {
                {
                    dbconn.ParamSyntax + "Year",period.IniYear
                }
            };
            // Deletes the target year first, so a rerun replaces the rows rather than doubling
            // them. It then copies each row of the year before with [YEAR]+1: for IniYear Y, the
            // rows of Y-1 become rows of Y. SET NOCOUNT ON suppresses the row-count messages of
            // the delete and insert, leaving the final COUNT(*) as the result read by
            // ExecuteScalar.
            string sql = " BEGIN\r\n "
                        + " SET NOCOUNT ON;\r\n "
                        + " BEGIN\r\n "
                        + " DELETE FROM PayGroupDetails WHERE [YEAR]=@Year\r\n "
                        + " INSERT INTO PayGroupDetails(PayGroup,[Year],WeekNumber,DAY1,DAY2,DAY3,DAY4,DAY5,DAY6,DAY7,DAY8,DAY9,DAY10)\r\n "
                        + " SELECT PayGroup,\r\n "
                        + " [YEAR]+1 As [Year],\r\n "
                        + " WeekNumber,\r\n "
                        + " DAY1,\r\n "
                        + " DAY2,\r\n "
                        + " DAY3,\r\n "
                        + " DAY4,\r\n "
                        + " DAY5,\r\n "
                        + " DAY6,\r\n "
                        + " DAY7,\r\n "
                        + " DAY8,\r\n "
                        + " DAY9,\r\n "
                        + " DAY10\r\n "
                        + " FROM PayGroupDetails\r\n "
                        + " WHERE [Year] = @Year - 1 \r\n "
                        + " END \r\n "
                        + " SELECT COUNT(*) AS[ROWCOUNT] FROM PayGroupDetails WHERE [YEAR]=@YEAR;\r\n "
                        + " END";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref rowCount, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            // After the delete, the count equals the number of rows copied, so zero means year Y-1
            // had no rows.
            return rowCount;
        }

    }
}
