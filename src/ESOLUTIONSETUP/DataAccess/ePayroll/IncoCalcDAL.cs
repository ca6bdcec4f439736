/*
 * Stores and reads per-employee calculation text in INCO_CALC, one row per period, cycle and
 * employee. The TEXT_FILE column passes through Query.EncryptStringMax on insert and
 * Query.DecryptStringMax on select, both driven by dbconn.IsEncrypt, so reads must use the same
 * setting as writes. Each method fills the private param dictionary, runs inside dbconn.dbTrans,
 * raises a non-empty dbconn.ErrMsg as an exception and clears param in finally.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Collections.Generic;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class IncoCalcDAL
    {
        private Dictionary<string, object> param;

        public IncoCalcDAL()
        {
        }
        public const string tablename = "INCO_CALC";

        /// <summary>
        /// Deletes every INCO_CALC row whose PERIOD differs from obj.Period, for all employees and
        /// cycles.
        /// </summary>
        public void DeleteDataNotInCurrentPeriod(IncoCalc obj, DbConnect dbconn)
        {
            string sSQL = @"DELETE FROM INCO_CALC WHERE PERIOD <> @PERIOD";
          
           sSQL = sSQL.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
                    {
                            {  dbconn.ParamSyntax + "PERIOD", obj.Period}
                    };
            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, this.param);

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
                this.param = null;
            }

        }

        /// <summary>
        /// Deletes the employee's rows for one cycle in every period. Calling this before Insert
        /// keeps a single current row for that employee and cycle.
        /// </summary>
        public void DeleteDataByEmpNoAndCycle(IncoCalc obj, DbConnect dbconn)
        {
            string sSQL = @"DELETE FROM  INCO_CALC  WHERE EMP_NO=@EMP_NO AND CYCLE=@CYCLE";
            
            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
                    {
                            {  dbconn.ParamSyntax + "EMP_NO", obj.Emp_No},
                            {  dbconn.ParamSyntax + "CYCLE", obj.Cycle}
                    };
            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, this.param);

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
                this.param = null;
            }
        }

        public void Insert(IncoCalc obj,DbConnect dbconn)
        {
            // TEXT_FILE goes into the SQL text as whatever expression EncryptStringMax builds, not
            // as a parameter. The Replace on the whole string runs over that expression as well,
            // so any '@' in it is rewritten too.
            string sSQL = @"INSERT INTO
INCO_CALC
(
[TEXT_FILE],
[PERIOD],
[CYCLE],
[EMP_NO],
[USER_ID]
)
Values
(
" + Query.EncryptStringMax(obj.TextFile,dbconn.IsEncrypt) + @",
@PERIOD,
@CYCLE,
@EMP_NO,
@USER_ID
)".Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
                    {
                            {  dbconn.ParamSyntax + "PERIOD", obj.Period},
                            {  dbconn.ParamSyntax + "CYCLE", obj.Cycle},
                            {  dbconn.ParamSyntax + "EMP_NO", obj.Emp_No},
                            {  dbconn.ParamSyntax + "USER_ID", obj.UserID}
                    };
            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, this.param);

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
                this.param = null;
            }
        }

        public DataTable GetCalcText(IncoCalc obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();

            // The decrypt expression is aliased back to TEXT_FILE, so callers read the same column
            // name whether or not encryption is on.
            string sSelect = "SELECT " + Query.DecryptStringMax("TEXT_FILE",dbconn.IsEncrypt) + " TEXT_FILE FROM INCO_CALC WHERE EMP_NO=@EMP_NO " +
             "AND PERIOD=@PERIOD AND CYCLE=@CYCLE";
            sSelect = sSelect.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
                    {
                            {  dbconn.ParamSyntax + "EMP_NO", obj.Emp_No},
                            {  dbconn.ParamSyntax + "PERIOD", obj.Period},
                            {  dbconn.ParamSyntax + "CYCLE", obj.Cycle}
                    };
            try
            {
                dbconn.FillTable(sSelect, dbconn.dbTrans, ref dt, param);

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
                this.param = null;
            }
            // The table name is set only after a successful fill, because a failure has already
            // thrown before this point.
            dt.TableName = "dt_INCOCALC";
            return dt;
        }
    }
}
