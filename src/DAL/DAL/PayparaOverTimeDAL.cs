/*
 * Reads and writes rows of the PPARA_OT table, which holds overtime settings keyed by profile code
 * and overtime type. Every method follows the same path: write SQL with @ placeholders, swap @ for
 * dbconn.ParamSyntax, fill the shared param dictionary with keys that carry the same prefix, run
 * the statement under dbconn.dbTrans, and turn a non-empty dbconn.ErrMsg into an exception. No
 * method here begins, commits or rolls back a transaction; each statement runs under whatever
 * dbconn.dbTrans holds. Because param is an instance field that every method overwrites, one
 * instance should not serve concurrent calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using ObjectLayer;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PayparaOverTimeDAL
    {
        /// <summary>
        /// Holds the bound values for the statement being run. Each method replaces it, and all but
        /// LoadDescription set it back to null in their finally blocks.
        /// </summary>
        private Dictionary<string, object> param;
        public const string tablename = "PPARA_OT";

        /// <summary>
        /// Adds one row with 19 columns, taking the key from Profile.Code. OT_DESC is filled from
        /// otname here, while both update methods fill it from otdesc. No ID value is sent, and
        /// IS_PCB, IS_PCB_FREQ and IS_SDF are not written.
        /// </summary>
        public void Insert(PayparaOverTime payparaovertime,DbConnect dbconn)
        {
            string sql = @"INSERT INTO PPARA_OT
 ([PROFILECODE],[OTTYPE],[OT_DESC],[OT_RATE],[IS_OT_CURR],[OT_STATUS],[IS_FUND],[IS_VOLUNTARY],
 [IS_SOCSO],[IS_NPL],[IS_TAX],[IS_SAL],[IS_GRP],[SHF_AVG_MTH],[OT_ORD_ADD_WAGE],[IS_PRORATE_HIRE_TERMINATE],[SDF_PERCENT],[SDF_MAX],[SDF_MIN])
 Values(@PROFILECODE,@OTTYPE,@OT_DESC,@OT_RATE,@IS_OT_CURR,@OT_STATUS,@IS_FUND,@IS_VOLUNTARY,
 @IS_SOCSO,@IS_NPL,@IS_TAX,@IS_SAL,@IS_GRP,@SHF_AVG_MTH,@OT_ORD_ADD_WAGE,@IS_PRORATE_HIRE_TERMINATE,@SDF_PERCENT,@SDF_MAX,@SDF_MIN) ";
            // Every '@' in the text is swapped for the driver's prefix. For example, with ":" as
            // the prefix, @OT_RATE becomes :OT_RATE, which matches the dictionary key built below.
            // Any literal '@' added to this SQL would be swapped too.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PROFILECODE", payparaovertime.Profile.Code },
                { dbconn.ParamSyntax + "OTTYPE", payparaovertime.ottype },
                { dbconn.ParamSyntax + "OT_DESC", payparaovertime.otname },
                { dbconn.ParamSyntax + "OT_RATE", payparaovertime.otrate },
                { dbconn.ParamSyntax + "IS_OT_CURR", payparaovertime.otcurrency },
                { dbconn.ParamSyntax + "OT_STATUS", payparaovertime.otstatus },
                { dbconn.ParamSyntax + "IS_FUND", payparaovertime.fund },
                { dbconn.ParamSyntax + "IS_VOLUNTARY", payparaovertime.voluntary },
                { dbconn.ParamSyntax + "IS_SOCSO", payparaovertime.socso },
                { dbconn.ParamSyntax + "IS_NPL", payparaovertime.npl },
                { dbconn.ParamSyntax + "IS_TAX", payparaovertime.tax },
                { dbconn.ParamSyntax + "IS_SAL", payparaovertime.sal },
                { dbconn.ParamSyntax + "IS_GRP", payparaovertime.grp },
                { dbconn.ParamSyntax + "SHF_AVG_MTH", payparaovertime.shiftaveragemonth },
                { dbconn.ParamSyntax + "OT_ORD_ADD_WAGE", payparaovertime.otordaddwage },
                { dbconn.ParamSyntax + "IS_PRORATE_HIRE_TERMINATE", payparaovertime.proratehiredterminate },
                { dbconn.ParamSyntax + "SDF_PERCENT", payparaovertime.sdfpercent },
                { dbconn.ParamSyntax + "SDF_MAX", payparaovertime.sdfmax },
                { dbconn.ParamSyntax + "SDF_MIN", payparaovertime.sdfmin }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql,dbconn.dbTrans, param);
                // DbConnect reports failures through ErrMsg rather than by throwing, so the
                // message must be checked after each call. Trim assumes ErrMsg is never null.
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
                // Drops the dictionary even when the statement fails, so no values are held on to
                // between calls.
                param = null;
            }
        }

        /// <summary>
        /// Changes nine columns of the row whose ID equals AutoID. PROFILECODE, OTTYPE,
        /// IS_VOLUNTARY and the remaining insert-time columns are left as they are. The affected
        /// row count is not examined, so an ID that matches nothing does not stop the call.
        /// </summary>
        public void Update(PayparaOverTime payparaovertime, DbConnect dbconn)
        {
            string sql = @"
 UPDATE PPARA_OT
 SET    [OT_DESC] = @OT_DESC,
        [OT_RATE] = @OT_RATE,
        [OT_STATUS] = @OT_STATUS,
        [IS_FUND] = @IS_FUND,
        [IS_TAX] = @IS_TAX,
        [IS_GRP] = @IS_GRP,
        [IS_NPL] = @IS_NPL,
        [IS_SOCSO] = @IS_SOCSO,
        [SDF_MIN] = @SDF_MIN
 WHERE  ID = @ID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "OT_DESC", payparaovertime.otdesc },
                { dbconn.ParamSyntax + "OT_RATE", payparaovertime.otrate },
                { dbconn.ParamSyntax + "OT_STATUS", payparaovertime.otstatus },
                { dbconn.ParamSyntax + "IS_FUND", payparaovertime.fund },
                { dbconn.ParamSyntax + "IS_TAX", payparaovertime.tax },
                { dbconn.ParamSyntax + "IS_GRP", payparaovertime.grp },
                { dbconn.ParamSyntax + "IS_NPL", payparaovertime.npl },
                { dbconn.ParamSyntax + "IS_SOCSO", payparaovertime.socso },
                { dbconn.ParamSyntax + "SDF_MIN", payparaovertime.sdfmin },
                { dbconn.ParamSyntax + "ID", payparaovertime.AutoID }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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

        /// <summary>
        /// Works like Update but sets 12 columns. It adds IS_VOLUNTARY, IS_PCB, IS_PCB_FREQ and
        /// IS_SDF, and leaves out IS_GRP. It is the only method here that writes the PCB and SDF
        /// flag columns; Insert leaves them to the table's own handling.
        /// </summary>
        public void Update_My(PayparaOverTime payparaovertime, DbConnect dbconn)
        {
            string sql = @"
 UPDATE PPARA_OT
 SET    [OT_DESC] = @OT_DESC,
        [OT_RATE] = @OT_RATE,
        [OT_STATUS] = @OT_STATUS,
        [IS_FUND] = @IS_FUND,
        [IS_TAX] = @IS_TAX,
        [IS_VOLUNTARY] = @IS_VOLUNTARY,
        [IS_SOCSO] = @IS_SOCSO,
        [IS_PCB] = @IS_PCB,
        [IS_PCB_FREQ] = @IS_PCB_FREQ,
        [IS_SDF] = @IS_SDF,
        [IS_NPL] = @IS_NPL,
        [SDF_MIN] = @SDF_MIN
 WHERE  ID = @ID ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "OT_DESC", payparaovertime.otdesc },
                { dbconn.ParamSyntax + "OT_RATE", payparaovertime.otrate },
                { dbconn.ParamSyntax + "OT_STATUS", payparaovertime.otstatus },
                { dbconn.ParamSyntax + "IS_FUND", payparaovertime.fund },
                { dbconn.ParamSyntax + "IS_TAX", payparaovertime.tax },
                { dbconn.ParamSyntax + "IS_VOLUNTARY", payparaovertime.voluntary },
                { dbconn.ParamSyntax + "IS_SOCSO", payparaovertime.socso },
                { dbconn.ParamSyntax + "IS_PCB", payparaovertime.pcb },
                { dbconn.ParamSyntax + "IS_PCB_FREQ", payparaovertime.pcbfreq },
                { dbconn.ParamSyntax + "IS_SDF", payparaovertime.sdf },
                { dbconn.ParamSyntax + "IS_NPL", payparaovertime.npl },
                { dbconn.ParamSyntax + "SDF_MIN", payparaovertime.sdfmin },
                { dbconn.ParamSyntax + "ID", payparaovertime.AutoID }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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

        /// <summary>
        /// Removes every overtime row of the profile, whatever its OTTYPE. Only Profile.Code is
        /// read from the argument.
        /// </summary>
        public void DeleteByProfileCode(PayparaOverTime payparot, DbConnect dbconn)
        {
            string sql = @"DELETE FROM PPARA_OT WHERE PROFILECODE = @PROFILECODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PROFILECODE", payparot.Profile.Code }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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

        /// <summary>
        /// Despite the name, returns only the number of rows stored for the profile. The result is
        /// 0 when the profile has none.
        /// </summary>
        public int GetPayparaOTByProfileCode(PayparaOverTime payparot, DbConnect dbconn)
        {
            int cnt = 0;
            string sql = " SELECT COUNT(*) FROM PPARA_OT " +
                            " WHERE PROFILECODE = @PROFILECODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PROFILECODE", payparot.Profile.Code }
            };
            try
            {
                // The scalar result is written straight into cnt through the ref argument.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref cnt, param);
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
            return cnt;
        }

        /// <summary>
        /// Returns all columns for the profile, sorted by OTTYPE. If the profile has no rows, the
        /// DataTable comes back empty but is never null.
        /// </summary>
        public DataTable LoadPayparaOverTimeByProfileCode(PayparaOverTime payparot, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = " SELECT * FROM PPARA_OT " +
                            " WHERE PROFILECODE = @PROFILECODE ORDER BY OTTYPE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PROFILECODE", payparot.Profile.Code }
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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
            return dt;
        }

        /// <summary>
        /// Does the same as LoadPayparaOverTimeByProfileCode, but with the profile code fixed to
        /// the literal "DEFAULT".
        /// </summary>
        public DataTable LoadPayparaOverTimeByDefaultProfileCode(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = " SELECT * FROM PPARA_OT " +
                            " WHERE PROFILECODE = @PROFILECODE " +
                            " ORDER BY OTTYPE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // "DEFAULT" is bound as a parameter value instead of being written into the SQL text,
            // so it follows the same prefix swap as the other queries.
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PROFILECODE", "DEFAULT" }
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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
            return dt;
        }

        /// <summary>
        /// Returns a single column, OT_desc, with trailing spaces removed by rtrim. The alias keeps
        /// the column name OT_desc. With no ORDER BY, the database decides the row order.
        /// </summary>
        public DataTable LoadDescription(DbConnect dbconn, string profilecode)
        {
            string sql = "Select rtrim(OT_desc)OT_desc from PPARA_OT where profilecode=@profilecode";
            // The placeholder is lowercase here, so the dictionary key below must use the same
            // lowercase name to match after the swap.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "profilecode", profilecode }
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
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }

            return dt;
        }
    }
}
