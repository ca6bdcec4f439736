/*
 * Maintains the PPARA_DR rows that hold a daily hour value per day description for each profile
 * code. The insert, delete, count and load methods all select rows by PROFILECODE, while Update
 * alone targets a single row by its ID. Each method replaces the '@' placeholders with
 * dbconn.ParamSyntax, fills the shared param dictionary with matching keys and runs the statement
 * inside dbconn.dbTrans. A non-empty dbconn.ErrMsg is raised as an exception, and param is reset
 * to null in finally.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PayparaDayRateDAL
    {
        #region "Variables"
        #region "Query"
        public const string tablename = "PPARA_DR";

        /// <summary>
        /// Rebuilt by each method and nulled in finally. Because it is a single instance field,
        /// calls on one instance must not overlap.
        /// </summary>
        private Dictionary<string, object> param;
        #endregion
        #endregion

        #region "Function"
        #region "Insert"
        /// <summary>
        /// Adds one row for a day description under the given profile. payparadayrate.Profile must
        /// be set, since its Code becomes PROFILECODE. No ID is supplied here, so the ID that
        /// Update later matches on is not set by this method.
        /// </summary>
        public void Insert(PayparaDayRate payparadayrate, DbConnect dbconn)
        {
            string strSql = "INSERT INTO PPARA_DR\r\n " +
                             "([DAY_DESC],[DAILY_HOUR],[PROFILECODE])\r\n " +
                             "Values(@DAY_DESC,@DAILY_HOUR,@PROFILECODE) ";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "DAY_DESC", payparadayrate.daydesc},
                { dbconn.ParamSyntax + "DAILY_HOUR", payparadayrate.dailyhour},
                { dbconn.ParamSyntax + "PROFILECODE", payparadayrate.Profile.Code}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        #endregion

        #region "Update"
        /// <summary>
        /// Changes only DAILY_HOUR of the row whose ID equals AutoID. The day description and
        /// profile code stay as they are. An AutoID that matches no row updates nothing and raises
        /// no error from the statement itself.
        /// </summary>
        public void Update(PayparaDayRate payparadayrate, DbConnect dbconn)
        {
            string strSql = "\r\n UPDATE PPARA_DR\r\n " +
                            "SET    [DAILY_HOUR] = @DAILY_HOUR\r\n " +
                            "WHERE  ID = @ID ";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "DAILY_HOUR", payparadayrate.dailyhour},
                { dbconn.ParamSyntax + "ID", payparadayrate.AutoID}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        #endregion

        #region "DeleteByProfileCode"
        /// <summary>
        /// Deletes every row of the profile, across all day descriptions. Only Profile.Code is read
        /// from the argument.
        /// </summary>
        public void DeleteByProfileCode(PayparaDayRate payparadayrate, DbConnect dbconn)
        {
            string strSql = "DELETE FROM PPARA_DR WHERE PROFILECODE = @PROFILECODE";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>{{dbconn.ParamSyntax + "PROFILECODE", payparadayrate.Profile.Code}};
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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

        #endregion

        #region "GetPayparaDRByProfileCode"
        /// <summary>
        /// COUNT(*) always yields one value, which is 0 when the profile has no rows. count starts
        /// at 0 and is filled by ExecuteScalar through ref.
        /// </summary>
        public int GetPayparaDRByProfileCode(PayparaDayRate payparadr, DbConnect dbconn)
        {
            int count = 0;
            string strSql = " SELECT COUNT(*) FROM PPARA_DR " + 
                            " WHERE PROFILECODE = @PROFILECODE";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PROFILECODE", payparadr.Profile.Code }
            };
            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref count, param);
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
            return count;
        }

        #endregion

        #region "LoadPayparaDayRateByProfileCode"
        /// <summary>
        /// Returns all rows of the profile. SELECT * means the returned columns follow the table's
        /// schema rather than a fixed list.
        /// </summary>
        public DataTable LoadPayparaDayRateByProfileCode(PayparaDayRate payparadayrate, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            string strSql = " SELECT * FROM PPARA_DR " +
                            " WHERE PROFILECODE = @PROFILECODE";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PROFILECODE", payparadayrate.Profile.Code }
            };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dtb, param);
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
            return dtb;
        }

        #endregion

        #region "LoadPayparaDayRateByDefaultProfileCode"
        /// <summary>
        /// Same query as LoadPayparaDayRateByProfileCode, but the profile code is fixed to the
        /// literal "DEFAULT". It loads the rows stored under that code without needing a
        /// PayparaDayRate argument.
        /// </summary>
        public DataTable LoadPayparaDayRateByDefaultProfileCode(DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            string strSql = " SELECT * FROM PPARA_DR " +
                            " WHERE PROFILECODE = @PROFILECODE";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PROFILECODE", "DEFAULT" }
            };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dtb, param);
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
            return dtb;
        }
        #endregion

        #region "LoadDataByProfileCodeAndDayDesc"
        /// <summary>
        /// Looks up a profile's rows for one day description, binding the Computation's PROFILECODE
        /// and PAY_TYPE. PAY_TYPE is compared against DAY_DESC, so it must carry the same text that
        /// Insert stored from daydesc.
        /// </summary>
        public DataTable LoadDataByProfileCodeAndDayDesc(Computation obj, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            string strSql = "SELECT * FROM PPARA_DR WHERE PROFILECODE = @PROFILECODE AND DAY_DESC = @DAY_DESC;";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            {
                { dbconn.ParamSyntax + "PROFILECODE", obj.PROFILECODE }, 
                { dbconn.ParamSyntax + "DAY_DESC", obj.PAY_TYPE } 
            };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dtb, param);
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

            return dtb;
        }
        #endregion
        #endregion
    }
}
