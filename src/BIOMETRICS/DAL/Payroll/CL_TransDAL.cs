/*
 * Reads and updates rows of the CL_TRANS table for payroll processing. Filter values come from an
 * OverTimeTrx, and every statement runs on the caller's DbConnect inside its current transaction
 * (dbTrans). The Update methods either clear PAYPERIOD and PAYCYCLE for rows of a date range and
 * status, or set them for one employee's date range or for one row ID. The Load methods return the
 * rows of a date range that belong to a given period and cycle or to none yet. Variants ending in
 * HR test STATUS_HR instead of STATUS, and ByQuery variants narrow the employees with extra filter
 * text from obj.Query.cQuery. IsNewCLTrans checks whether CL_TRANS has the COST_CENTRE_CODE
 * column, and several methods pass their SQL through ReplaceNewColumn when the OverTimeTrx has
 * IsNewCLTrans set.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// ====================================================================================
    /// This class is DAL class of CL_Trans table
    /// ====================================================================================
    /// </summary>    
    public class CL_TransDAL
    {
        /// <summary>
        /// Parameter map shared by all methods of this instance; each method builds a new one,
        /// hands it to the DbConnect call, and sets it back to null in its finally block, so
        /// nothing carries over from one call to the next.
        /// </summary>
        private Dictionary<string, Object> param;
        public const string tablename = "CL_TRANS";

        public CL_TransDAL()
        {
        }

        /// <summary>
        /// Clears PAYPERIOD and PAYCYCLE on rows dated from obj.FROMDATE to obj.TODATE, both ends
        /// included as BETWEEN does, whose STATUS equals obj.STATUS and whose PAYPERIOD equals
        /// obj.PAYPERIOD. A failure is rethrown without rolling back the transaction, unlike the HR
        /// variants.
        /// </summary>
        public void UpdateByStatus(OverTimeTrx obj, DbConnect dbconn)
        {
            string sql = @"UPDATE CL_TRANS SET PAYPERIOD=NULL, PAYCYCLE=NULL
 WHERE [DATE] BETWEEN @CDATE AND @CDATE2 AND STATUS = @STATUS AND PAYPERIOD=@PAYPERIOD";

            if(obj.IsNewCLTrans)
                sql = ReplaceNewColumn(sql);

            // Every @ marker is swapped for the connection's parameter prefix, and the dictionary
            // keys below are built with the same prefix, so a name such as STATUS matches on both
            // sides whatever prefix the provider uses.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PAYPERIOD", obj.PAYPERIOD}
            };

            try
            {
                // A DateTime left at its default value (1 January of year 1) counts as no start
                // date and is sent as database NULL; a BETWEEN comparison against NULL is never
                // true, so the statement then matches no rows rather than an open range.
                if (obj.FROMDATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
                }

                // The end date follows the same rule: a default TODATE binds NULL and the date
                // test fails for every row.
                if (obj.TODATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
                }

                // Runs inside dbconn.dbTrans, so the change is kept only if the caller later
                // commits that transaction.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                // DbConnect reports a failed statement through ErrMsg; a non-blank message is
                // raised as an exception so the caller does not carry on as if the update worked.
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
                // Clearing the map here, whether the call succeeded or threw, keeps the next call
                // on this instance from seeing old parameters.
                param = null;
            }
        }

        /// <summary>
        /// Does the same clearing as UpdateByStatus, further limited to employees returned by a
        /// subquery on EMPLOYEE that is extended with the raw filter text obj.Query.cQuery. This
        /// variant does not check IsNewCLTrans.
        /// </summary>
        public void UpdateByStatusByQuery(OverTimeTrx obj, DbConnect dbconn)
        {
            // The filter text is appended right after EMPLOYEE.EMP_NO<>'' inside the parentheses,
            // so it must be empty or begin with a connector, as in a filter of the form AND
            // <condition>, for the statement to parse.
            string sql = @"UPDATE CL_TRANS SET PAYPERIOD=NULL, PAYCYCLE=NULL
 WHERE [DATE] BETWEEN @CDATE AND @CDATE2 AND STATUS = @STATUS AND PAYPERIOD=@PAYPERIOD
 AND EMP_NO IN (SELECT EMPLOYEE.EMP_NO FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO<>'' " + obj.Query.cQuery + ")";

            // The @ replacement runs after the filter text is joined in, so any @ inside that text
            // is also turned into the parameter prefix.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PAYPERIOD", obj.PAYPERIOD}
            };

            try
            {
                if (obj.FROMDATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
                }

                if (obj.TODATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
                }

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
        /// HR counterpart of UpdateByStatus. It matches STATUS_HR instead of STATUS, binds the
        /// period from obj.PERIOD rather than obj.PAYPERIOD, and calls dbconn.TransRollback before
        /// rethrowing on failure.
        /// </summary>
        public void UpdateByStatusHR(OverTimeTrx obj, DbConnect dbconn)
        {
            string sql = @"UPDATE CL_TRANS SET PAYPERIOD=NULL, PAYCYCLE=NULL
 WHERE [DATE] BETWEEN @CDATE AND @CDATE2 AND STATUS_HR = @STATUS AND PAYPERIOD=@PAYPERIOD";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PAYPERIOD", obj.PERIOD}
            };

            try
            {
                if (obj.FROMDATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
                }

                if (obj.TODATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
                }

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // The rollback is issued here on the shared connection before the exception
                // leaves, whereas UpdateByStatus leaves failure handling entirely to the caller.
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Combines the STATUS_HR test and obj.PERIOD binding of UpdateByStatusHR with the employee
        /// subquery and raw filter text of UpdateByStatusByQuery, including the rollback on
        /// failure.
        /// </summary>
        public void UpdateByStatusHRByQuery(OverTimeTrx obj, DbConnect dbconn)
        {
            string sql = @"UPDATE CL_TRANS SET PAYPERIOD=NULL, PAYCYCLE=NULL
 WHERE [DATE] BETWEEN @CDATE AND @CDATE2 AND STATUS_HR = @STATUS AND PAYPERIOD=@PAYPERIOD
 AND EMP_NO IN (SELECT EMPLOYEE.EMP_NO FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO<>'' " + obj.Query.cQuery + ")";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PAYPERIOD", obj.PERIOD}
            };

            try
            {
                if (obj.FROMDATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
                }

                if (obj.TODATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
                }

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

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
        }

        /// <summary>
        /// Writes obj.PAYPERIOD and obj.PAYCYCLE onto every CL_TRANS row of employee obj.EMP_NO
        /// dated from obj.FROMDATE to obj.TODATE. Status and current period are not checked, so
        /// rows already assigned to another period are overwritten.
        /// </summary>
        public void UpdatePayPeriodAndPayCycle(OverTimeTrx obj, DbConnect dbconn)
        {
            string sql = @"UPDATE CL_TRANS SET PAYPERIOD=@PAYPERIOD, PAYCYCLE=@PAYCYCLE
 WHERE EMP_NO=@EMP_NO AND [DATE] BETWEEN @CDATE AND @CDATE2";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "PAYPERIOD", obj.PAYPERIOD},
                { dbconn.ParamSyntax + "PAYCYCLE", obj.PAYCYCLE},
                { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO}
            };

            try
            {
                // Default dates bind NULL here too, so leaving either end unset updates no rows.
                if (obj.FROMDATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
                }

                if (obj.TODATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
                }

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
        /// Sets the period and cycle on the row whose ID equals obj.ID, with no date or status
        /// test; an ID that matches no row leaves the UPDATE affecting no rows.
        /// </summary>
        public void UpdatePayByID(OverTimeTrx obj, DbConnect dbconn)
        {
            string sql = @"UPDATE CL_TRANS SET PAYPERIOD=@PAYPERIOD, PAYCYCLE=@PAYCYCLE
 WHERE ID=@ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "PAYPERIOD", obj.PAYPERIOD},
                { dbconn.ParamSyntax + "PAYCYCLE", obj.PAYCYCLE},
                { dbconn.ParamSyntax + "ID", obj.ID}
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
        /// Returns the rows of the date range with the given STATUS that either already belong to
        /// period obj.PERIOD and cycle obj.CYCLE or have no PAYPERIOD yet. Rows are sorted by
        /// employee number and then date, so each employee's days come together and in order. With
        /// IsNewCLTrans set, the selected columns are rewritten to the other names and aliased
        /// back, so the result columns keep the same names either way.
        /// </summary>
        public DataTable LoadDataForStatus(OverTimeTrx obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // A row whose PAYPERIOD is NULL is returned whatever its PAYCYCLE, while an assigned
            // row must match both values; for example, with PERIOD 05 and CYCLE 1, a row at 05/2
            // is left out but an unassigned row is kept.
            string sql = @" SELECT ID,EMP_NO,DEPARTMENT,STATUS,[DATE],EMP_NO,NORMAL_AMT,NORMAL_HRS,DEDUCT_HRS,PAYPERIOD,PAYCYCLE,MEAL_ALW,SHIFT_ALW,
 TPT_ALW,MISC_ALW,OTHER_ALW,RATE,COMPANY_CODE 
 FROM  CL_TRANS WHERE [DATE] BETWEEN @CDATE AND @CDATE2 AND [STATUS]=@STATUS
 AND  ((PAYPERIOD=@PERIOD AND PAYCYCLE=@CYCLE) OR (PAYPERIOD IS NULL )) ORDER BY CL_TRANS.EMP_NO, [DATE]";

            if(obj.IsNewCLTrans)
                sql = ReplaceNewColumn(sql);

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, Object>()
            {                
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                { dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };

            try
            {
                if (obj.FROMDATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
                }

                if (obj.TODATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
                }
                // FillTable loads dt by reference inside the caller's transaction; on any failure
                // the catch below rolls back before rethrowing.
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
        /// Makes the same selection as LoadDataForStatus but tests STATUS_HR, and STATUS_HR is
        /// returned in place of the STATUS column.
        /// </summary>
        public DataTable LoadDataForStatusHR(OverTimeTrx obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = @" SELECT ID,EMP_NO,DEPARTMENT,STATUS_HR,[DATE],EMP_NO,NORMAL_AMT,NORMAL_HRS,DEDUCT_HRS,PAYPERIOD,PAYCYCLE,MEAL_ALW,SHIFT_ALW,
 TPT_ALW,MISC_ALW,OTHER_ALW,RATE,COMPANY_CODE 
 FROM  CL_TRANS WHERE [DATE] BETWEEN @CDATE AND @CDATE2 AND STATUS_HR=@STATUS
 AND  ((PAYPERIOD=@PERIOD AND PAYCYCLE=@CYCLE) OR (PAYPERIOD IS NULL )) ORDER BY CL_TRANS.EMP_NO, [DATE]";

            if(obj.IsNewCLTrans)
                sql = ReplaceNewColumn(sql);

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, Object>()
            {                
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                { dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };

            try
            {
                if (obj.FROMDATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
                }

                if (obj.TODATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
                }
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
        /// ByQuery form of LoadDataForStatus. The employee subquery is left open at the end of the
        /// literal so that the filter text can be appended before the closing parenthesis and ORDER
        /// BY.
        /// </summary>
        public DataTable LoadDataForStatusByQuery(OverTimeTrx obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = @" SELECT ID,EMP_NO,DEPARTMENT,STATUS,[DATE],EMP_NO,NORMAL_AMT,NORMAL_HRS,DEDUCT_HRS,PAYPERIOD,PAYCYCLE,MEAL_ALW,SHIFT_ALW,
 TPT_ALW,MISC_ALW,OTHER_ALW,RATE,COMPANY_CODE 
 FROM  CL_TRANS WHERE [DATE] BETWEEN @CDATE AND @CDATE2 AND [STATUS]=@STATUS
 AND  ((PAYPERIOD=@PERIOD AND PAYCYCLE=@CYCLE) OR (PAYPERIOD IS NULL )) 
 AND EMP_NO IN (SELECT EMPLOYEE.EMP_NO FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO<>''";

            // The column rewrite runs before obj.Query.cQuery is appended, so ReplaceNewColumn
            // never alters the caller's filter text, while the later @ replacement does reach it.
            if (obj.IsNewCLTrans)
                sql = ReplaceNewColumn(sql);

            // The closing parenthesis completes the IN subquery opened in the literal, and the
            // sort comes after it so that it applies to the outer select.
            sql += obj.Query.cQuery + ")  ORDER BY CL_TRANS.EMP_NO, [DATE]";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, Object>()
            {                
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                { dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };

            try
            {
                if (obj.FROMDATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
                }

                if (obj.TODATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
                }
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
        /// HR form of LoadDataForStatusByQuery, testing STATUS_HR with the same appended employee
        /// filter and the same order of rewrite, append and @ replacement.
        /// </summary>
        public DataTable LoadDataForStatusHRByQuery(OverTimeTrx obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = @" SELECT ID,EMP_NO,DEPARTMENT,STATUS_HR,[DATE],EMP_NO,NORMAL_AMT,NORMAL_HRS,DEDUCT_HRS,PAYPERIOD,PAYCYCLE,MEAL_ALW,SHIFT_ALW,
 TPT_ALW,MISC_ALW,OTHER_ALW,RATE,COMPANY_CODE 
 FROM  CL_TRANS WHERE [DATE] BETWEEN @CDATE AND @CDATE2 AND STATUS_HR=@STATUS
 AND  ((PAYPERIOD=@PERIOD AND PAYCYCLE=@CYCLE) OR (PAYPERIOD IS NULL )) 
 AND EMP_NO IN (SELECT EMPLOYEE.EMP_NO FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO<>''";

            if (obj.IsNewCLTrans)
                sql = ReplaceNewColumn(sql);

            sql += obj.Query.cQuery + ") ORDER BY CL_TRANS.EMP_NO, [DATE]";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, Object>()
            {                
                { dbconn.ParamSyntax + "STATUS", obj.STATUS},
                { dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                { dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
            };

            try
            {
                if (obj.FROMDATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE", obj.FROMDATE);
                }

                if (obj.TODATE == new DateTime())
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", DBNull.Value);
                }
                else
                {
                    param.Add(dbconn.ParamSyntax + "CDATE2", obj.TODATE);
                }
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
        /// Reports whether CL_TRANS has a COST_CENTRE_CODE column by querying the SQL Server
        /// catalog view sys.columns. COST_CENTRE_CODE is one of the names that ReplaceNewColumn
        /// substitutes in.
        /// </summary>
        public bool IsNewCLTrans(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            bool retval = false;

            // The IF EXISTS ... ELSE form returns one single-cell row in both branches, which is
            // why Rows[0][0] is read below without a row-count check.
            string sql = @"  IF EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'COST_CENTRE_CODE' AND Object_ID = Object_ID(N'CL_TRANS')) 
    SELECT 1 
 ELSE 
    SELECT 0";

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // The cell is compared as text, so the result is true only when the value prints
                // as 1.
                if (dt.Rows[0][0].ToString() == "1")
                    retval = true;
            }
            catch (Exception ex)
            {
                // This read-only check also rolls back through dbconn if it fails.
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                param = null;
            }

            return retval;
        }

        /// <summary>
        /// Rewrites column names by plain substring replacement over the whole statement, turning
        /// each name into NEWNAME OLDNAME so that, in a select list, the stored column is read
        /// under the old name as its alias; for example, NORMAL_HRS becomes NM_HRS NORMAL_HRS. The
        /// replacements run in sequence on the full text, including WHERE and ORDER BY, and also
        /// match a name inside a longer identifier, so COMPANY_CODE becomes COMPANY_CODE
        /// COMPANY_CODE through the COMPANY rule.
        /// </summary>
        private string ReplaceNewColumn(string sql)
        {
            sql = sql.Replace("RATE_ID", "RATE_CODE RATE_ID");
            sql = sql.Replace("RATE_TYPE", "SKILL_TYPE RATE_TYPE");
            sql = sql.Replace("OTIMEIN", "STIMEIN OTIMEIN");
            sql = sql.Replace("OTIMEOUT", "STIMEOUT OTIMEOUT");
            sql = sql.Replace("NORMAL_AMT", "NM_AMT NORMAL_AMT");
            sql = sql.Replace("NORMAL_HRS", "NM_HRS NORMAL_HRS");
            sql = sql.Replace("DEDUCT_HRS", "BK_HRS DEDUCT_HRS");
            // The five allowance names map to numbered stored columns, and the aliases keep
            // MEAL_ALW through OTHER_ALW as the result column names.
            sql = sql.Replace("MEAL_ALW", "_AMT1 MEAL_ALW");
            sql = sql.Replace("SHIFT_ALW", "_AMT2 SHIFT_ALW");
            sql = sql.Replace("TPT_ALW", "_AMT3 TPT_ALW");
            sql = sql.Replace("MISC_ALW", "_AMT4 MISC_ALW");
            sql = sql.Replace("OTHER_ALW", "_AMT5 OTHER_ALW");
            sql = sql.Replace("LOCATION", "LOCATION_CODE LOCATION");
            sql = sql.Replace("COST_CENTER", "COST_CENTRE_CODE COST_CENTER");
            sql = sql.Replace("DEPARTMENT", "DEPARTMENT_CODE DEPARTMENT");
            sql = sql.Replace("COMPANY", "COMPANY_CODE COMPANY");
            sql = sql.Replace("RATE_TITLE", "RATE_DTL_CODE RATE_TITLE");
            sql = sql.Replace("PCARD", "CARD_NO PCARD");
            return sql;
        }
    }
}
