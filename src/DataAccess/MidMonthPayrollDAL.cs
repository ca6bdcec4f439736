/*
 * Keeps the MIDMTH_PAYROLL rules that set a mid-month amount per department and benefit within a
 * BS_MIN to BS_MAX range, with a CHECKED flag on each rule. Insert, UpdateByID and DeleteByID
 * write single rows through the caller's DbConnect and transaction. GetAll, GetByID and
 * GetAllByChecked read them back as DataTables. CheckData counts the rows that already use a
 * department and benefit pair, which callers can check before inserting. As in the other data
 * classes, queries are written with '@' markers rewritten to ParamSyntax, and a non-blank ErrMsg
 * after a call is rethrown as an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class MidMonthPayrollDAL
    {
        #region params
        /// <summary>
        /// Parameter map rebuilt by each call of this instance and reset to null in every finally
        /// block.
        /// </summary>
        Dictionary<string, object> param;
        public const string tablename = "MIDMTH_PAYROLL";
        #endregion

        public MidMonthPayrollDAL()
        { 
        }

        /// <summary>
        /// Adds one rule; ID is not in the column list, so its value comes from the table's default
        /// or identity.
        /// </summary>
        public void Insert(MidMonthPayroll obj, DbConnect dbconn)
        {
            string query = @"INSERT INTO
MIDMTH_PAYROLL
(
[DEPARTMENT_CODE],
[BENEFIT],
[BS_MIN],
[BS_MAX],
[MID_MONTH_AMT],
[CHECKED],
PERIOD,
CYCLE,
USERID
)
Values
(
@DEPARTMENT_CODE,
@BENEFIT,
@BS_MIN,
@BS_MAX,
@MID_MONTH_AMT,
@CHECKED,
@PERIOD,
@CYCLE,
@USERID 
)";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "DEPARTMENT_CODE" , obj.DEPARTMENT_CODE }
                ,{ dbconn.ParamSyntax + "BENEFIT", obj.BENEFIT }
                ,{ dbconn.ParamSyntax + "BS_MIN", obj.BS_MIN }
                ,{ dbconn.ParamSyntax + "BS_MAX", obj.BS_MAX }
                ,{ dbconn.ParamSyntax + "MID_MONTH_AMT", obj.MID_MONTH_AMT }
                ,{ dbconn.ParamSyntax + "CHECKED", obj.CHECKED }
                ,{ dbconn.ParamSyntax + "PERIOD", obj.PERIOD }
                ,{ dbconn.ParamSyntax + "CYCLE", obj.CYCLE }
                ,{ dbconn.ParamSyntax + "USERID", obj.USERID }
            };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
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
        /// Rewrites the department, benefit, range, amount and flag of the row with the given ID;
        /// PERIOD, CYCLE and USERID keep their stored values.
        /// </summary>
        public void UpdateByID(MidMonthPayroll obj, DbConnect dbconn)
        {
            string query = @"UPDATE MIDMTH_PAYROLL SET DEPARTMENT_CODE=@DEPARTMENT_CODE,BENEFIT=@BENEFIT, BS_MIN=@BS_MIN,BS_MAX=@BS_MAX,MID_MONTH_AMT=@MID_MONTH_AMT,CHECKED=@CHECKED
 WHERE ID=@ID";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "DEPARTMENT_CODE" , obj.DEPARTMENT_CODE }
                ,{ dbconn.ParamSyntax + "BENEFIT", obj.BENEFIT }
                ,{ dbconn.ParamSyntax + "BS_MIN", obj.BS_MIN }
                ,{ dbconn.ParamSyntax + "BS_MAX", obj.BS_MAX }
                ,{ dbconn.ParamSyntax + "MID_MONTH_AMT", obj.MID_MONTH_AMT }
                ,{ dbconn.ParamSyntax + "CHECKED", obj.CHECKED }
                ,{ dbconn.ParamSyntax + "ID", obj.ID }
            };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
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
        /// Deletes the row with the given ID and returns 0; any failure leaves by exception, so
        /// callers never receive another value.
        /// </summary>
        public int DeleteByID(MidMonthPayroll obj, DbConnect dbconn)
        {
            int value = 0;
            string query = @"DELETE MIDMTH_PAYROLL WHERE [ID] =  @ID ";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "ID" , obj.ID }
            };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                value = 1;
                throw ex;
            }
            finally
            {
                param = null;
            }

            return value;
        }

        /// <summary>
        /// Lists every rule ordered by ID, with the codes wrapped in brackets (e.g. 'HR  ' becomes
        /// '[HR]') and their descriptions from CODE under categories 'DEP' and 'BEN'.
        /// </summary>
        public DataTable GetAll(MidMonthPayroll obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();

            // Each description subquery gives NULL when no CODE row matches and raises a SQL error
            // when more than one matches.
            string query = @"SELECT '['+ RTRIM(DEPARTMENT_CODE)+']' CODE,BS_MIN,BS_MAX,MID_MONTH_AMT,ID,CHECKED,'['+ RTRIM(BENEFIT)+']' BENEFIT, 
 (SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY='DEP' AND CODE = DEPARTMENT_CODE) DESC_CODE, 
 (SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY='BEN' AND CODE = BENEFIT) DESC_BEN 
 FROM MIDMTH_PAYROLL ORDER BY ID;";

            // The query has no parameters, so the rewrite leaves it unchanged and FillTable is
            // called without a map.
            query = query.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, ref dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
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
        /// Returns all columns of the row with the given ID, or an empty table if none exists.
        /// </summary>
        public DataTable GetByID(MidMonthPayroll obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            string query = @"SELECT * FROM MIDMTH_PAYROLL WHERE ID=@ID";
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "ID" , obj.ID }
            };
            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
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
        /// Returns only rules flagged '1' that have an amount, across the whole table, since no
        /// user, period or cycle filter is applied.
        /// </summary>
        public DataTable GetAllByChecked(DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string query = @"SELECT DEPARTMENT_CODE,BENEFIT, BS_MIN, BS_MAX, MID_MONTH_AMT, CHECKED FROM MIDMTH_PAYROLL
 WHERE CHECKED IS NOT NULL AND CHECKED = '1' AND MID_MONTH_AMT IS NOT NULL ";

            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, ref dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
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
        /// Counts rows with the same department and benefit, so 0 means the pair is free; PERIOD,
        /// CYCLE and USERID are not part of the match.
        /// </summary>
        public int CheckData(MidMonthPayroll obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            int value = 0;
            string query = @"SELECT COUNT(*) FROM MIDMTH_PAYROLL
 WHERE DEPARTMENT_CODE=@DEPARTMENT_CODE AND BENEFIT=@BENEFIT ";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "DEPARTMENT_CODE" , obj.DEPARTMENT_CODE }
                ,{ dbconn.ParamSyntax + "BENEFIT", obj.BENEFIT }
            };

            try
            {
                // ExecuteScalar fills value through ref with the single COUNT(*) result.
                dbconn.ExecuteScalar(query, dbconn.dbTrans, ref value, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return value;
        }
    }
}
