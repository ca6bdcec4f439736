/*
 * Moves overtime rows in OT_TRANS on and off a pay period and cycle. The load methods return rows
 * in a CDATE range whose STATUS or STATUS_HR matches and which are either unassigned or already on
 * the given period and cycle. The update methods set PAYPERIOD and PAYCYCLE for one employee's
 * date range or for one ID, or clear both for rows of a status still on a period. Each method
 * fills the shared param field, sends DateTime.MinValue dates as DBNull, runs in dbconn.dbTrans,
 * throws on a non-empty dbconn.ErrMsg, and clears param in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using ObjectLayer;
using Lorrerex.Tools;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class OT_TransDAL
    {
        /// <summary>
        ///  Table name = OT_TRANS
        /// </summary>
        public const string tablename = "OT_TRANS";
        Dictionary<string, object> param;

        #region constructor

        public OT_TransDAL()
        {
        }

        #endregion

        /// <summary>
        /// Clears PAYPERIOD and PAYCYCLE on rows in the date range that have the given STATUS and
        /// currently carry obj.PAYPERIOD.
        /// </summary>
        public void UpdateByStatus(OverTimeTrx obj, DbConnect dbconn)
        {
            string strComm = @"UPDATE OT_TRANS SET PAYPERIOD=NULL, PAYCYCLE=NULL
 WHERE CDATE BETWEEN @CDATE AND @CDATE2 AND STATUS = @STATUS AND PAYPERIOD=@PAYPERIOD";

            strComm = strComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PAYPERIOD", obj.PAYPERIOD}
            };

            // An unset date (DateTime.MinValue) is sent as NULL. BETWEEN with a NULL bound matches
            // no row, so a missing FROMDATE or TODATE makes the update change nothing.
            if (obj.FROMDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
            }

            // The upper bound follows the same rule. Both bounds are inclusive in BETWEEN.
            if (obj.TODATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
            }

            #region error infrm
            try
            {
                // A failure here is rethrown without a rollback in this method.
                dbconn.ExecuteNonQuery(strComm, dbconn.dbTrans, param);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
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
            #endregion
        }

        /// <summary>
        /// Works like UpdateByStatus but filters on STATUS_HR and binds obj.PERIOD, rather than
        /// obj.PAYPERIOD, as the PAYPERIOD value.
        /// </summary>
        public void UpdateByStatusHR(OverTimeTrx obj, DbConnect dbconn)
        {
            string strComm = @"UPDATE OT_TRANS SET PAYPERIOD=NULL, PAYCYCLE=NULL
 WHERE CDATE BETWEEN @CDATE AND @CDATE2 AND STATUS_HR = @STATUS AND PAYPERIOD=@PAYPERIOD";

            strComm = strComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PAYPERIOD", obj.PERIOD}
            };

            if (obj.FROMDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
            }

            if (obj.TODATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
            }

            #region error infrm
            try
            {
                dbconn.ExecuteNonQuery(strComm, dbconn.dbTrans, param);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // On failure this method rolls back the connection's transaction before
                // rethrowing, so earlier work in that transaction is undone too.
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                param = null;
            }
            #endregion
        }

        /// <summary>
        /// Assigns obj.PAYPERIOD and obj.PAYCYCLE to every row of one employee with CDATE in the
        /// inclusive range. No row is updated when either bound is unset.
        /// </summary>
        public void UpdatePayPeriodAndPayCycle(OverTimeTrx obj, DbConnect dbconn)
        {
            string strComm = @"UPDATE OT_TRANS SET PAYPERIOD=@PAYPERIOD, PAYCYCLE=@PAYCYCLE
 WHERE EMP_NO=@EMP_NO AND CDATE BETWEEN @CDATE AND @CDATE2";

            strComm = strComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PAYPERIOD", obj.PAYPERIOD},
                { dbconn.ParamSyntax + "PAYCYCLE", obj.PAYCYCLE},
                { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO}
            };

            if (obj.FROMDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
            }

            if (obj.TODATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
            }

            #region error infrm
            try
            {
                dbconn.ExecuteNonQuery(strComm, dbconn.dbTrans, param);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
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
            #endregion
        }

        /// <summary>
        /// Assigns period and cycle to the single row with obj.ID; no date or status filter
        /// applies.
        /// </summary>
        public void UpdatePayByID(OverTimeTrx obj, DbConnect dbconn)
        {
            string strComm = @"UPDATE OT_TRANS SET PAYPERIOD=@PAYPERIOD, PAYCYCLE=@PAYCYCLE
 WHERE ID=@ID";

            strComm = strComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PAYPERIOD", obj.PAYPERIOD},
                { dbconn.ParamSyntax + "PAYCYCLE", obj.PAYCYCLE},
                { dbconn.ParamSyntax + "ID", obj.ID}
            };

            #region error infrm
            try
            {
                dbconn.ExecuteNonQuery(strComm, dbconn.dbTrans, param);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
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
            #endregion
        }

        /// <summary>
        /// Returns candidate rows with CDATE in range, STATUS equal to obj.STATUS, and PAYPERIOD
        /// either NULL or matching both obj.PERIOD and obj.CYCLE, ordered by employee and then
        /// date. A row on the same period but another cycle is excluded.
        /// </summary>
        public DataTable LoadDataForStatus(OverTimeTrx obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strComm = @" SELECT ID,EMP_NO,DEPT,STATUS,CDATE,EMP_NO,NORMAL_AMT,NORMAL_HRS,DEDUCT_HRS,PAYPERIOD,PAYCYCLE,MEAL_ALLW,SHIFT_ALW,
 TPT_ALW,MISC_ALW,OTHER_ALW,OT1_RATE 
 FROM  OT_TRANS WHERE CDATE BETWEEN @CDATE AND @CDATE2 AND [STATUS]=@STATUS
 AND  ((PAYPERIOD=@PERIOD AND PAYCYCLE=@CYCLE) OR (PAYPERIOD IS NULL )) ORDER BY OT_TRANS.EMP_NO, CDATE";

            strComm = strComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                { dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };

            // Missing dates become NULL, so the BETWEEN test fails for every row and the table
            // comes back empty.
            if (obj.FROMDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
            }

            if (obj.TODATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
            }

            #region error infrm
            try
            {

                // Uses the by-reference FillTable overload; errors are read from ErrMsg
                // afterwards.
                dbconn.FillTable(strComm, dbconn.dbTrans, ref dt, param);
                
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // A read failure also rolls back dbconn's transaction before rethrowing, so any
                // pending changes in it are discarded.
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {                
                param = null;
            }
            #endregion
            return dt;
        }

        /// <summary>
        /// Same selection as LoadDataForStatus, except the status is matched against STATUS_HR and
        /// returned in that column.
        /// </summary>
        public DataTable LoadDataForStatusHR(OverTimeTrx obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strComm = @" SELECT ID,EMP_NO,DEPT,STATUS_HR,CDATE,EMP_NO,NORMAL_AMT,NORMAL_HRS,DEDUCT_HRS,PAYPERIOD,PAYCYCLE,MEAL_ALLW,SHIFT_ALW,
 TPT_ALW,MISC_ALW,OTHER_ALW,OT1_RATE 
 FROM  OT_TRANS WHERE CDATE BETWEEN @CDATE AND @CDATE2 AND STATUS_HR=@STATUS
 AND  ((PAYPERIOD=@PERIOD AND PAYCYCLE=@CYCLE) OR (PAYPERIOD IS NULL )) ORDER BY OT_TRANS.EMP_NO, CDATE";

            strComm = strComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                { dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };

            if (obj.FROMDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
            }

            if (obj.TODATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
            }

            #region error infrm
            try
            {

                dbconn.FillTable(strComm, dbconn.dbTrans, ref dt, param);
                
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // Rolls back the shared transaction on failure, as UpdateByStatusHR and
                // LoadDataForStatus do.
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {            
                param = null;
            }
            #endregion
            return dt;
        }
    }
}
