/*
 * Reads, deletes and inserts rows of the LORREVEX_PERIOD table, where each row pairs a PERIOD and
 * CYCLE with an EMPTYPE code. Every statement runs on the caller's DbConnect inside its current
 * transaction, and a non-blank dbconn.ErrMsg after a call is raised as an exception. The read
 * reduces employee types longer than one character to S or H before matching, while the delete and
 * insert bind EmpType exactly as given.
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
    /// This class is DAL class of PERIOD_LORREVEX table
    /// ====================================================================================
    /// Function Index
    /// 1)public DataTable GetPeriodLorrevexByEmpType(string EmpType, DbConnect dbconn)
    /// 2)public int DeleteByEmpType(string EmpType, DbConnect dbconn)
    /// 3)public void Insert(string Period, string Cycle, string EmpType, DbConnect dbconn)
    /// ====================================================================================
    /// </summary>
    public class PeriodLorrevexDAL
    {
        /// <summary>
        /// Parameter map shared by the methods of this instance; each call builds its own and sets
        /// it back to null in its finally block.
        /// </summary>
        private Dictionary<string, Object> param;

        public const string tablename = "LORREVEX_PERIOD";

        public PeriodLorrevexDAL()
        {
        }

        /// <summary>
        /// This function is get the PeriodLorrevex data from PeriodLorrevex table with "EmpType"
        /// </summary>
        /// <param name="EmpType"></param>
        /// <returns></returns>
        public DataTable GetPeriodLorrevexByEmpType(string EmpType,DbConnect dbconn)
        {
            // Codes longer than one character are reduced: SAEE, SATM and SAGA become S, any other
            // longer code becomes H, and a one-character code is kept. For example, SATM gives S
            // and SAXX gives H, and a padded value such as ' S' has length 2 and becomes H. A null
            // EmpType throws at the Length check.
            if (EmpType.Length > 1)
            {
                if (EmpType == "SAEE" || EmpType == "SATM" || EmpType=="SAGA")
                    EmpType = "S";
                else
                    EmpType = "H";
            }

            DataTable dt = new DataTable();            
            // The Trim applies only to the bound value, after the reduction above.
            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "EMPTYPE", EmpType.Trim()}
            };

            string sql = "SELECT * FROM LORREVEX_PERIOD WHERE EMPTYPE=@EMPTYPE";                
            sql = sql.Replace("@", dbconn.ParamSyntax);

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
        /// This function deletes the LORREVEX_PERIOD rows of the given employee type
        /// </summary>
        /// <param name="EmpType"></param>
        /// <returns></returns>
        public int DeleteByEmpType(string EmpType,DbConnect dbconn)
        {
            // Returns 0 after a delete that raised no error; any failure reaches the caller as the
            // rethrown exception rather than as a return value.
            int retVal = 0;
            // EmpType is bound as given, without the S or H reduction the read applies, so
            // deleting by a long code such as SATM removes only rows stored under that exact code.
            string sql = "DELETE FROM LORREVEX_PERIOD WHERE EMPTYPE=@EMPTYPE";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "EMPTYPE", EmpType}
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
                retVal = 1;
                throw ex;
            }
            finally
            {
                param = null;
            }
            return retVal;
        }

        /// <summary>
        /// Adds one LORREVEX_PERIOD row with the given values bound as parameters. Nothing here
        /// checks for an existing row of the same type, so repeated calls add further rows unless
        /// the table itself forbids it.
        /// </summary>
        public void Insert(string Period, string Cycle, string EmpType, DbConnect dbconn)
        {
            string sql = @"INSERT INTO LORREVEX_PERIOD (PERIOD,CYCLE,EMPTYPE) 
 Values 
(@PERIOD,@CYCLE,@EMPTYPE)";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "PERIOD", Period},
                { dbconn.ParamSyntax + "CYCLE", Cycle},
                { dbconn.ParamSyntax + "EMPTYPE", EmpType}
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
    }
}
