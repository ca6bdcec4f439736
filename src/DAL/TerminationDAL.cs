/*
 * Stores termination records for employees in the TERMINATION table and reads them back, each
 * public method building one parameterized SQL statement and running it through the caller's
 * DbConnect. Every method takes the same path: it rewrites the '@' placeholders into
 * dbconn.ParamSyntax, fills the shared param dictionary from the Employee (turning
 * DateTime.MinValue dates into NULL), runs the statement inside dbconn.dbTrans, and turns a
 * non-empty dbconn.ErrMsg into an exception. Two of the inserts hand back the new row's identity
 * through a ref int, while updates, Delete and the ID lookup find a row by Employee.AutoID. The
 * LORREVEX variants write the same rows plus the WITHHELD and BLACKLIST columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Opens no connection or transaction of its own: every method needs a DbConnect whose dbTrans
    /// is the transaction the statement should join, and the caller decides whether to commit or
    /// roll back.
    /// </summary>
    public class TerminationDAL
    {
        /// <summary>
        /// Scratch map from parameter name to value. Each method builds a new one at its start and
        /// sets it to null in its finally block, so it holds values only while one call runs.
        /// </summary>
        private Dictionary<string, object> param;
        public const string tablename = "TERMINATION";

        public TerminationDAL()
        {
        }

        /// <summary>
        /// Inserts one termination row for obj and writes the new row's identity into AutoID. The
        /// batch ends with SELECT CAST(scope_identity() AS int), which in SQL Server yields the
        /// identity made by this INSERT in the same scope, and ExecuteScalar passes that single
        /// value back through the ref argument. REASON and IS_REEMPLOYMENT are written only by the
        /// insert methods; no update in this class changes them later.
        /// </summary>
        public void InsertTermination(Employee obj, ref int AutoID, DbConnect dbconn)
        {
            // Columns and VALUES placeholders pair by position, so a column added to one list must
            // go at the same place in the other. The dictionary is matched to placeholders by
            // name, so its order does not matter.
            string sql = @"INSERT INTO TERMINATION
 ([NOTICE_PRD], 
 [REMARK], 
 [IS_WITHDRAWN], 
 [IS_REEMPLOYMENT], 
 [REASON], 
 [WITHDRAWN_DATE], 
 [TENDER_TYPE], 
 [REASON_TERMINATE_CODE], 
 [TERMINATION_DATE], 
 [SERVICE_YEAR], 
 [AGE], 
 [TENDER_DATE],
 [LAST_DAY_WORK],
 [LAST_PAYMENT_DATE],
 [EMP_NO]) 
 VALUES  (@NOTICE_PRD, 
 @REMARK, 
 @IS_WITHDRAWN, 
 @IS_REEMPLOYMENT, 
 @REASON, 
 @WITHDRAWN_DATE, 
 @TENDER_TYPE, 
 @REASON_TERMINATE_CODE, 
 @TERMINATION_DATE, 
 @SERVICE_YEAR, 
 @AGE, 
 @TENDER_DATE, 
 @LAST_DAY_WORK, 
 @LAST_PAYMENT_DATE,
 @EMP_NO); ;SELECT CAST(scope_identity() AS int) ";

            // Every '@' in the text becomes the provider's parameter prefix, and every dictionary
            // key is built with the same prefix, so placeholder and key match; with a ParamSyntax
            // of "@" the text is unchanged. Any literal '@' later added to this SQL would be
            // rewritten too.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // Some columns take Employee members with other names: TENDER_TYPE comes from
            // Notice_by, REASON_TERMINATE_CODE from TerminationReason, AGE from Myage and EMP_NO
            // from No. A Dictionary throws on a duplicate key, so each name may appear only once
            // across this initializer and the Add calls below.
            param = new Dictionary<string, object>() {
                { dbconn.ParamSyntax + "NOTICE_PRD", obj.Notice_period },
                { dbconn.ParamSyntax + "REMARK", obj.Remark },
                { dbconn.ParamSyntax + "IS_WITHDRAWN", obj.IsWithDrawn },
                { dbconn.ParamSyntax + "IS_REEMPLOYMENT", obj.IsReEmploy },
                { dbconn.ParamSyntax + "REASON", obj.Reason },
                { dbconn.ParamSyntax + "TENDER_TYPE", obj.Notice_by },
                { dbconn.ParamSyntax + "REASON_TERMINATE_CODE", obj.TerminationReason },
                { dbconn.ParamSyntax + "SERVICE_YEAR", obj.ServiceYear },
                { dbconn.ParamSyntax + "AGE", obj.Myage },
                { dbconn.ParamSyntax + "EMP_NO", obj.No }
            };

            // DateTime.MinValue marks a date that was never set; it is sent as DBNull.Value so the
            // column stores NULL, not a year-0001 date. The same test runs for each of the five
            // date columns, and each adds exactly one key whichever branch is taken.
            if (obj.WithdrawnDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "WITHDRAWN_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "WITHDRAWN_DATE", obj.WithdrawnDate);
            }


            if (obj.TerminationDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TerminationDate);
            }

            if (obj.TenderDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TENDER_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TENDER_DATE", obj.TenderDate);
            }

            if (obj.LastDateOfWork == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", obj.LastDateOfWork);
            }

            if (obj.LastPaymentDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.LastPaymentDate);
            }
            // dbconn reports a failed statement through ErrMsg, not by throwing, so a non-empty
            // trimmed message is raised here. The write methods do no rollback of their own; the
            // exception goes to the caller, which owns dbTrans and decides what to undo.
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref AutoID, param);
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
                // Runs even when the statement fails, so the next method never starts with this
                // call's values.
                param = null;
            }
        }

        /// <summary>
        /// Rewrites the reason code, notice, remark, tender, termination, service, age, last-work
        /// and last-payment columns of the row whose ID equals obj.AutoID. The withdrawal columns,
        /// REASON, IS_REEMPLOYMENT and EMP_NO keep their stored values.
        /// </summary>
        public void UpdateTermination(Employee obj, DbConnect dbconn)
        {
            // WHERE [ID] = @ID limits the update to the row keyed by obj.AutoID; no affected-row
            // count is checked, so an ID that matches nothing is not reported here.
            string sql = @"UPDATE TERMINATION
 SET    [REASON_TERMINATE_CODE] = @REASON_TERMINATE_CODE,
 [NOTICE_PRD] = @NOTICE_PRD,
 [REMARK] = @REMARK,
 [TENDER_TYPE] = @TENDER_TYPE,
 [TENDER_DATE] = @TENDER_DATE,
 [TERMINATION_DATE] = @TERMINATION_DATE,
 [SERVICE_YEAR] = @SERVICE_YEAR,
 [LAST_DAY_WORK]=@LAST_DAY_WORK,
 [LAST_PAYMENT_DATE]=@LAST_PAYMENT_DATE,
 [AGE] = @AGE
 WHERE  [ID] = @ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // Only the non-date values go in here. The four date columns are added below once
            // their MinValue check has chosen between the date and NULL. ID comes from obj.AutoID,
            // the key an insert handed back.
            param = new Dictionary<string, object>() {
                { dbconn.ParamSyntax + "REASON_TERMINATE_CODE", obj.TerminationReason },
                { dbconn.ParamSyntax + "NOTICE_PRD", obj.Notice_period },
                { dbconn.ParamSyntax + "REMARK", obj.Remark },
                { dbconn.ParamSyntax + "TENDER_TYPE", obj.Notice_by },
                { dbconn.ParamSyntax + "SERVICE_YEAR", obj.ServiceYear },              
                { dbconn.ParamSyntax + "AGE", obj.Myage },
                { dbconn.ParamSyntax + "ID", obj.AutoID }
            };


            // The UPDATE always assigns every listed column, so a date set back to MinValue on the
            // Employee clears the stored date as well.
            if (obj.TerminationDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TerminationDate);
            }

            if (obj.TenderDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TENDER_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TENDER_DATE", obj.TenderDate);
            }

            if (obj.LastDateOfWork == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", obj.LastDateOfWork);
            }

            if (obj.LastPaymentDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.LastPaymentDate);
            }

            try
            {
                // ExecuteNonQuery is enough because an UPDATE returns nothing that has to be read
                // back.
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
        /// Records a withdrawal on an existing row. It sets IS_WITHDRAWN and WITHDRAWN_DATE and
        /// also rewrites remark, service year, age, termination date, last working and payment
        /// dates and the reason code. NOTICE_PRD, TENDER_TYPE and TENDER_DATE keep their stored
        /// values, which is what sets it apart from UpdateTermination.
        /// </summary>
        public void UpdateWithDrawDate(Employee obj, DbConnect dbconn)
        {
            string sql = @"UPDATE TERMINATION
 SET  [IS_WITHDRAWN] = @IS_WITHDRAWN,
 [SERVICE_YEAR]=@SERVICE_YEAR,
 [REMARK] = @REMARK,
 [AGE] = @AGE, 
 [WITHDRAWN_DATE] = @WITHDRAWN_DATE,
 [TERMINATION_DATE] = @TERMINATION_DATE, 
 [LAST_DAY_WORK]=@LAST_DAY_WORK,
 [LAST_PAYMENT_DATE]=@LAST_PAYMENT_DATE,
 [REASON_TERMINATE_CODE] = @REASON_TERMINATE_CODE 
 WHERE  [ID] = @ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() {
                    { dbconn.ParamSyntax + "IS_WITHDRAWN", obj.IsWithDrawn },
                    { dbconn.ParamSyntax + "SERVICE_YEAR", obj.ServiceYear },
                    { dbconn.ParamSyntax + "REMARK", obj.Remark },
                    { dbconn.ParamSyntax + "AGE", obj.Myage },
                    { dbconn.ParamSyntax + "ID", obj.AutoID },
                    { dbconn.ParamSyntax + "REASON_TERMINATE_CODE", obj.TerminationReason }
            };

            // An unset WithdrawnDate writes NULL, so calling this with an Employee that has no
            // withdrawal date erases any date already stored on the row.
            if (obj.WithdrawnDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "WITHDRAWN_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "WITHDRAWN_DATE", obj.WithdrawnDate);
            }


            if (obj.TerminationDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TerminationDate);
            }
            if (obj.LastDateOfWork == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", obj.LastDateOfWork);
            }

            if (obj.LastPaymentDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.LastPaymentDate);
            }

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
        /// Removes the row whose ID equals obj.AutoID; no other member of obj is used. It runs
        /// inside dbconn.dbTrans, so the delete is undone if the caller rolls that transaction
        /// back.
        /// </summary>
        public void Delete(Employee obj, DbConnect dbconn)
        {
            string sql = @"DELETE
FROM TERMINATION
WHERE
[ID] = @ID";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>(){
                {dbconn.ParamSyntax + "ID", obj.AutoID }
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
        /// Returns the termination rows for employee obj.No, highest ID first, in a DataTable that
        /// FillTable fills through the ref argument.
        /// </summary>
        public DataTable LoadTerminationRecord(Employee obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT * FROM TERMINATION WHERE EMP_NO= @EMP_NO ORDER BY ID DESC";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
                { dbconn.ParamSyntax + "EMP_NO", obj.No }
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // Unlike the write methods, the read methods call TransRollback before rethrowing,
                // so a failed lookup undoes all the caller's uncommitted work in the current
                // transaction, not just this query.
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Fetches the row whose ID equals obj.AutoID, the value the first two insert methods
        /// return, so a caller can reload a record it has just written.
        /// </summary>
        public DataTable LoadTerminationRecordByID(Employee obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT * FROM TERMINATION WHERE ID= @ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
                { dbconn.ParamSyntax + "ID", obj.AutoID }
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Uses the same filter as LoadTerminationRecord but orders by TERMINATION_DATE, newest
        /// first, with ID DESC breaking ties between rows on the same date. In SQL Server NULL
        /// sorts below any value, so rows whose termination date was stored as NULL come last.
        /// </summary>
        public DataTable LoadTerminationRecordByEmpNo(Employee obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = @"SELECT * FROM TERMINATION
 WHERE EMP_NO = @EMP_NO ORDER BY TERMINATION_DATE DESC,ID DESC";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
                {dbconn.ParamSyntax + "EMP_NO", obj.No }
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Same insert and identity return as InsertTermination, plus WITHHELD from obj.WithHeld
        /// and BLACKLIST from obj.IsBlackList. Rows written by InsertTermination leave those two
        /// columns to whatever the table supplies for omitted columns, and GetWithHeadByEmpNo reads
        /// them later.
        /// </summary>
        public void InsertTerminationLORREVEX(Employee obj,ref int AutoID, DbConnect dbconn)
        {
            // As in InsertTermination, the column list and VALUES list must stay in the same
            // order, because they pair by position.
            string sql = @"INSERT INTO TERMINATION
 ([NOTICE_PRD], 
 [TENDER_DATE], 
 [REMARK], 
 [IS_WITHDRAWN], 
 [IS_REEMPLOYMENT], 
 [REASON], 
 [WITHDRAWN_DATE], 
 [TENDER_TYPE], 
 [REASON_TERMINATE_CODE], 
 [TERMINATION_DATE], 
 [SERVICE_YEAR], 
 [AGE], 
 [WITHHELD],
 [BLACKLIST],
 [LAST_DAY_WORK],
 [LAST_PAYMENT_DATE],
 [EMP_NO]) 
 VALUES  (@NOTICE_PRD, 
 @TENDER_DATE, 
 @REMARK, 
 @IS_WITHDRAWN, 
 @IS_REEMPLOYMENT, 
 @REASON, 
 @WITHDRAWN_DATE, 
 @TENDER_TYPE, 
 @REASON_TERMINATE_CODE, 
 @TERMINATION_DATE, 
 @SERVICE_YEAR, 
 @AGE, 
 @WITHHELD,
 @BLACKLIST,
 @LAST_DAY_WORK,
 @LAST_PAYMENT_DATE,
 @EMP_NO);SELECT CAST(scope_identity() AS int) ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() {
                { dbconn.ParamSyntax + "NOTICE_PRD", obj.Notice_period },
                { dbconn.ParamSyntax + "REMARK", obj.Remark },
                { dbconn.ParamSyntax + "IS_WITHDRAWN", obj.IsWithDrawn },
                { dbconn.ParamSyntax + "IS_REEMPLOYMENT", obj.IsReEmploy },
                { dbconn.ParamSyntax + "REASON", obj.Reason },
                { dbconn.ParamSyntax + "TENDER_TYPE", obj.Notice_by },
                { dbconn.ParamSyntax + "REASON_TERMINATE_CODE", obj.TerminationReason },
                { dbconn.ParamSyntax + "SERVICE_YEAR", obj.ServiceYear },
                { dbconn.ParamSyntax + "AGE", obj.Myage },
                { dbconn.ParamSyntax + "EMP_NO", obj.No },
                { dbconn.ParamSyntax + "WITHHELD", obj.WithHeld},
                { dbconn.ParamSyntax + "BLACKLIST", obj.IsBlackList}
            };

            if (obj.WithdrawnDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "WITHDRAWN_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "WITHDRAWN_DATE", obj.WithdrawnDate);
            }


            if (obj.TerminationDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TerminationDate);
            }

            if (obj.TenderDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TENDER_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TENDER_DATE", obj.TenderDate);
            }

            if (obj.LastDateOfWork == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", obj.LastDateOfWork);
            }

            if (obj.LastPaymentDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.LastPaymentDate);
            }
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref AutoID, param);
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
        /// Updates the same columns as UpdateTermination plus WITHHELD and BLACKLIST, again keyed
        /// by obj.AutoID, so both flags can change after the record exists.
        /// </summary>
        public void UpdateTerminationLORREVEX(Employee obj, DbConnect dbconn)
        {
            string sql = @"UPDATE TERMINATION
 SET    [REASON_TERMINATE_CODE] = @REASON_TERMINATE_CODE,
 [NOTICE_PRD] = @NOTICE_PRD,
 [REMARK] = @REMARK,
 [TENDER_TYPE] = @TENDER_TYPE,
 [TENDER_DATE] = @TENDER_DATE,
 [TERMINATION_DATE] = @TERMINATION_DATE,
 [SERVICE_YEAR] = @SERVICE_YEAR,
 [AGE] = @AGE,
 [LAST_DAY_WORK] =@LAST_DAY_WORK,
 [LAST_PAYMENT_DATE]=@LAST_PAYMENT_DATE,
 [WITHHELD] = @WITHHELD,
 [BLACKLIST] = @BLACKLIST 
 WHERE  [ID] = @ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() {
                { dbconn.ParamSyntax + "REASON_TERMINATE_CODE", obj.TerminationReason },
                { dbconn.ParamSyntax + "NOTICE_PRD", obj.Notice_period },
                { dbconn.ParamSyntax + "REMARK", obj.Remark },
                { dbconn.ParamSyntax + "TENDER_TYPE", obj.Notice_by },
                { dbconn.ParamSyntax + "SERVICE_YEAR", obj.ServiceYear },              
                { dbconn.ParamSyntax + "AGE", obj.Myage },
                { dbconn.ParamSyntax + "ID", obj.AutoID },
                { dbconn.ParamSyntax + "WITHHELD", obj.WithHeld},
                { dbconn.ParamSyntax + "BLACKLIST", obj.IsBlackList}
            };

            if (obj.TerminationDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TerminationDate);
            }

            if (obj.TenderDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TENDER_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TENDER_DATE", obj.TenderDate);
            }

            if (obj.LastDateOfWork == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", obj.LastDateOfWork);
            }

            if (obj.LastPaymentDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.LastPaymentDate);
            }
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
        /// Withdrawal update like UpdateWithDrawDate, plus WITHHELD and BLACKLIST; NOTICE_PRD,
        /// TENDER_TYPE and TENDER_DATE again keep their stored values.
        /// </summary>
        public void UpdateWithDrawDateLORREVEX(Employee obj, DbConnect dbconn)
        {
            string sql = @"UPDATE TERMINATION
 SET  [IS_WITHDRAWN] = @IS_WITHDRAWN,
 [SERVICE_YEAR]=@SERVICE_YEAR,
 [REMARK] = @REMARK,
 [AGE] = @AGE, 
 [WITHDRAWN_DATE] = @WITHDRAWN_DATE,
 [TERMINATION_DATE] = @TERMINATION_DATE, 
 [REASON_TERMINATE_CODE] = @REASON_TERMINATE_CODE, 
 [LAST_DAY_WORK]=@LAST_DAY_WORK,
 [LAST_PAYMENT_DATE]=@LAST_PAYMENT_DATE,
 [WITHHELD]= @WITHHELD,
 [BLACKLIST] = @BLACKLIST 
 WHERE  [ID] = @ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() {
                    { dbconn.ParamSyntax + "IS_WITHDRAWN", obj.IsWithDrawn },
                    { dbconn.ParamSyntax + "SERVICE_YEAR", obj.ServiceYear },
                    { dbconn.ParamSyntax + "REMARK", obj.Remark },
                    { dbconn.ParamSyntax + "AGE", obj.Myage },
                    { dbconn.ParamSyntax + "ID", obj.AutoID },
                    { dbconn.ParamSyntax + "REASON_TERMINATE_CODE", obj.TerminationReason },
                    { dbconn.ParamSyntax + "WITHHELD", obj.WithHeld},
                    { dbconn.ParamSyntax + "BLACKLIST", obj.IsBlackList}
            };

            if (obj.WithdrawnDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "WITHDRAWN_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "WITHDRAWN_DATE", obj.WithdrawnDate);
            }


            if (obj.TerminationDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TerminationDate);
            }

            if (obj.LastDateOfWork == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_DAY_WORK", obj.LastDateOfWork);
            }

            if (obj.LastPaymentDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.LastPaymentDate);
            }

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
        /// Inserts a shorter row: tender and termination dates, remark, withdrawal and
        /// re-employment flags, reason, age, service year, reason code, WITHHELD, BLACKLIST and
        /// EMP_NO. NOTICE_PRD, TENDER_TYPE, WITHDRAWN_DATE, LAST_DAY_WORK and LAST_PAYMENT_DATE are
        /// left out of the column list, so they take what the table supplies.
        /// </summary>
        public void InsertTerminationToisLORREVEX(Employee obj, DbConnect dbconn)
        {
            // The batch has no scope_identity query and runs through ExecuteNonQuery, so the
            // caller gets no new ID and must find the row afterwards, for example with
            // LoadTerminationRecordByEmpNo.
            string sql = @"INSERT INTO TERMINATION
 ( [TENDER_DATE], 
 [REMARK], 
 [IS_WITHDRAWN], 
 [IS_REEMPLOYMENT], 
 [REASON], 
 [AGE],
 [SERVICE_YEAR],
 [REASON_TERMINATE_CODE], 
 [TERMINATION_DATE], 
 [WITHHELD],
 [BLACKLIST],
 [EMP_NO]) 
 VALUES  ( @TENDER_DATE, 
 @REMARK, 
 @IS_WITHDRAWN, 
 @IS_REEMPLOYMENT, 
 @REASON, 
 @AGE,
 @SERVICE_YEAR,
 @REASON_TERMINATE_CODE, 
 @TERMINATION_DATE, 
 @WITHHELD,
 @BLACKLIST,
 @EMP_NO); ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() {
                { dbconn.ParamSyntax + "NOTICE_PRD", obj.Notice_period },
                { dbconn.ParamSyntax + "REMARK", obj.Remark },
                { dbconn.ParamSyntax + "IS_WITHDRAWN", obj.IsWithDrawn },
                { dbconn.ParamSyntax + "IS_REEMPLOYMENT", obj.IsReEmploy },
                { dbconn.ParamSyntax + "REASON", obj.Reason },
                { dbconn.ParamSyntax + "TENDER_TYPE", obj.Notice_by },
                { dbconn.ParamSyntax + "REASON_TERMINATE_CODE", obj.TerminationReason },
                { dbconn.ParamSyntax + "SERVICE_YEAR", obj.ServiceYear },
                { dbconn.ParamSyntax + "AGE", obj.Myage },
                { dbconn.ParamSyntax + "EMP_NO", obj.No },
                { dbconn.ParamSyntax + "WITHHELD", obj.WithHeld},
                { dbconn.ParamSyntax + "BLACKLIST", obj.IsBlackList}
            };

            if (obj.WithdrawnDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "WITHDRAWN_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "WITHDRAWN_DATE", obj.WithdrawnDate);
            }


            // A termination date left at MinValue is stored as NULL, which puts the row last in
            // the descending date orders used by LoadTerminationRecordByEmpNo and
            // GetWithHeadByEmpNo.
            if (obj.TerminationDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TerminationDate);
            }

            if (obj.TenderDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TENDER_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TENDER_DATE", obj.TenderDate);
            }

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
        /// Queries WITHHELD and BLACKLIST for the employee's latest termination and returns the
        /// string that ExecuteScalar writes into WithHead. WithHead starts as "F" and is passed by
        /// ref, so "F" is returned whenever ExecuteScalar leaves the value alone. The employee
        /// number comes in as a plain string, not an Employee.
        /// </summary>
        public string GetWithHeadByEmpNo(string EmpNo, DbConnect dbconn)
        {
            string WithHead = "F";
            // TOP 1 with TERMINATION_DATE DESC picks the most recent termination. NULL dates sort
            // lowest in SQL Server, so an undated row is read only when the employee has no dated
            // row. With no ID tie-breaker, when two rows share the latest date the server picks
            // which one is read.
            string sql = @"SELECT TOP 1 WITHHELD,BLACKLIST FROM TERMINATION WHERE EMP_NO =@EMP_NO 
 ORDER BY TERMINATION_DATE DESC ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
                {dbconn.ParamSyntax + "EMP_NO", EmpNo }
            };
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref WithHead, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // A failed read rolls back the caller's transaction here, as the Load methods do.
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                param = null;
            }
            return WithHead;
        }
    }
}
