/*
 * Reads and writes rows of the PAY_MESSAGE table, which holds two remark texts per employee code
 * and period, through a DbConnect passed in by the caller. Each method writes its SQL with @
 * placeholders and swaps them for the connection's ParamSyntax prefix. It then fills the shared
 * param dictionary with keys built from that same prefix. The statement runs on dbconn.dbTrans, so
 * it joins whatever transaction the connection holds. After each call, a non-blank ErrMsg on the
 * connection is raised as an exception. LoadByKey, UpdateByKey and ChekDuplicate all match rows on
 * the same EMPCODE and PERIOD pair.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PayMessageDAL
    {
        /// <summary>
        /// Holds the named parameters for the statement in progress. Each method rebuilds it and
        /// nulls it in finally, so no values carry over from one call to the next.
        /// </summary>
        Dictionary<string, object> param;
        /// <summary>
        /// tablename
        /// </summary>
        public const string tablename = "PAY_MESSAGE";

        public PayMessageDAL()
        {
        }


        /// <summary>
        /// Returns every column of every row in PAY_MESSAGE with no filter. The DataTable is
        /// created up front and returned as is, so an empty table gives an empty DataTable, never
        /// null.
        /// </summary>
        public DataTable Load(Lorrerex.DbUtil.DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string SQLString = "Select\r\n" +
                                "*\r\n" +
                                "From PAY_MESSAGE";
            try
            {
                // The read runs on dbconn.dbTrans, so it sees rows written earlier in the same
                // transaction.
                dbconn.FillTable(SQLString, dbconn.dbTrans, dt);
                // A blank or whitespace-only ErrMsg counts as success. Any other text becomes the
                // exception message, so callers see the connection's own error text.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// For Store for Main Program (Load by PrimaryKey column)
        /// </summary>
        /// <param name="obj">PayMessage</param>
        /// <param name="dbconn">Database connection</param>
        /// <returns>DataTable with the remarks of the PayMessage</returns>
        public DataTable LoadByKey(PayMessage obj, Lorrerex.DbUtil.DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string SQLString = "SELECT REMARK1,REMARK2 FROM PAY_MESSAGE WHERE EMPCODE=@EMPCODE " +
                              " AND PERIOD=@PERIOD";

            // Every @ becomes the provider's prefix. For example, with ParamSyntax ":" the text
            // @EMPCODE turns into :EMPCODE, which matches the dictionary key built below from the
            // same prefix. Any other @ in the SQL text would be rewritten too.
            SQLString = SQLString.Replace("@", dbconn.ParamSyntax);
            // PERIOD is bound from obj.Period.Value, the same expression every method here uses,
            // so all of them match on the same period value.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMPCODE" , obj.EMPCODE },
                {dbconn.ParamSyntax+"PERIOD" , obj.Period.Value }
            };
            DataTable dtt = new DataTable();
            try
            {
                // The result has only the REMARK1 and REMARK2 columns. With no matching pair it is
                // an empty table, and it holds several rows if the table has more than one row for
                // the pair.
                dbconn.FillTable(SQLString, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Insert to database
        /// </summary>
        /// <param name="obj">PayMessage</param>
        /// <param name="dbconn">Database connection</param>
        public void Insert(PayMessage obj, Lorrerex.DbUtil.DbConnect dbconn)
        {
            Employee em = new Employee();
            string SQLString = "INSERT INTO PAY_MESSAGE\r\n" +
                   " (   EMPCODE, \r\n" +
                   "     PERIOD, \r\n" +
                   "     REMARK1, \r\n" +
                   "     REMARK2\r\n" +
                   " ) \r\n" +
                   " VALUES  ( @EMPCODE, \r\n" +
                   "           @PERIOD, \r\n" +
                   "           @REMARK1, \r\n" +
                   "           @REMARK2\r\n" +
                   "         ) ";

            // Same placeholder rewrite as in LoadByKey; the four keys below must carry the same
            // prefix to bind.
            SQLString = SQLString.Replace("@", dbconn.ParamSyntax);

            // Only these four columns are written; any other column of PAY_MESSAGE takes whatever
            // the database supplies.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMPCODE"  , obj.EMPCODE },
                {dbconn.ParamSyntax+"PERIOD"   , obj.Period.Value},
                {dbconn.ParamSyntax+"REMARK1"  , obj.REMARK1 },
                {dbconn.ParamSyntax+"REMARK2"  , obj.REMARK2 }
            };
            try
            {
                // Nothing here checks for an existing row with the same EMPCODE and PERIOD;
                // ChekDuplicate gives that count when a caller needs it.
                dbconn.ExecuteNonQuery(SQLString, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Update to database
        /// </summary>
        /// <param name="obj">PayMessage</param>
        /// <param name="dbconn">Database connection</param>
        public void UpdateByKey(PayMessage obj, Lorrerex.DbUtil.DbConnect dbconn)
        {
            // Only the two remarks change, with EMPCODE and PERIOD as the match key. The
            // affected-row count isn't examined, so a pair with no row updates nothing and raises
            // no error unless ErrMsg is set.
            string SQLString = "UPDATE PAY_MESSAGE\r\n" +
                                     "   SET [REMARK1] = @REMARK1\r\n" +
                                     "      ,[REMARK2]= @REMARK2 \r\n" +
                                     " WHERE [EMPCODE] = @EMPCODE \r\n" +
                                     "      AND [PERIOD] = @PERIOD ";
            SQLString = SQLString.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMPCODE" , obj.EMPCODE },
                {dbconn.ParamSyntax+"PERIOD" , obj.Period.Value},
                {dbconn.ParamSyntax+"REMARK1" , obj.REMARK1 },
                {dbconn.ParamSyntax+"REMARK2" , obj.REMARK2 } 
            };

            try
            {
                dbconn.ExecuteNonQuery(SQLString, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Count the messages with the same employee code and period
        /// </summary>
        /// <param name="obj">PayMessage</param>
        /// <param name="dbconn">Database connection</param>
        /// <returns>Number of matching rows</returns>
        public int ChekDuplicate(PayMessage obj, Lorrerex.DbUtil.DbConnect dbconn)
        {
            int ret = 0;
            // COUNT yields 0 when nothing matches. For example, a new employee and period gives 0,
            // and one stored message gives 1, so any value above 0 means the pair is already
            // present.
            string SQLString = "SELECT COUNT(EMPCODE) FROM PAY_MESSAGE WHERE EMPCODE=@EMPCODE " +
                              " AND PERIOD=@PERIOD";

            SQLString = SQLString.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMPCODE" , obj.EMPCODE },
                {dbconn.ParamSyntax+"PERIOD" , obj.Period.Value }
            };
            DataTable dtt = new DataTable();
            try
            {
                // The scalar result is written into ret through the ref argument, and ret starts
                // at 0 before the call. The method returns that value unchanged.
                dbconn.ExecuteScalar(SQLString, dbconn.dbTrans, ref ret, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }

            return ret;
        }
    }
}
