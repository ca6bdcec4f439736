/*
 * Reads and writes rows of the SUNSET_TRANS table, and runs the queries that find, list and clear
 * candidates for it, each method running on the DbConnect passed in and its dbTrans. Every method
 * writes SQL with "@" placeholders, swaps each "@" for dbconn.ParamSyntax, and keys a parameter
 * dictionary with the same prefix. It then calls FillTable, ExecuteNonQuery or ExecuteScalar and
 * checks ErrMsg afterwards. A non-blank ErrMsg is thrown as an exception, so errors reported that
 * way reach the caller. Payment-flag values 'P' and 'T' written or read here connect the
 * generation query with the transfer update.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class SunsetPackageTransDAL
    {
		/// <summary>
		/// Holds the parameters of the call in progress only; each method builds it just before
		/// running its SQL and sets it back to null in its finally block, whether the call succeeds
		/// or throws.
		/// </summary>
		private Dictionary<string, object> param = null;
        public const string tablename = "SUNSET_TRANS";
		public SunsetPackageTransDAL()
		{
		}

        /// <summary>
        /// Returns every SUNSET_TRANS row with no filter; there are no placeholders, so FillTable
        /// is called without a parameter dictionary.
        /// </summary>
        public DataTable Load(DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            string sql = "Select\r\n*\r\nFrom SUNSET_TRANS";

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, tbl);
                // ErrMsg is trimmed before the emptiness test, so it must be non-null here; any
                // non-blank text becomes an exception carrying the trimmed message.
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
            return tbl;
        }

        /// <summary>
        /// Returns the row whose AUTOID matches, or an empty table when none does.
        /// </summary>
        public DataTable LoadByAutoID(int AUTOID, DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            string sql = "SELECT * FROM SUNSET_TRANS WHERE AUTOID=@AUTOID";

            // Every "@" in the text is replaced, so the SQL here uses "@" only in placeholders;
            // with a ParamSyntax of ":" the text becomes "AUTOID=:AUTOID" and the dictionary key
            // below is ":AUTOID", so the two always agree.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { {dbconn.ParamSyntax + "AUTOID", AUTOID} };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, tbl, param);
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
            return tbl;
        }

        /// <summary>
        /// Adds one transaction row; AUTOID is not in the column list, so the caller does not
        /// supply it.
        /// </summary>
        public void Insert(Sunset obj, DbConnect dbconn)
        {
            Employee employee = new Employee();

            string sql = "INSERT INTO SUNSET_TRANS\r\n (   WORK_HOURS, \r\n     IS_PAYMENT, \r\n     PERIOD, \r\n     EMP_NO,\r\n     ALLOW_CODE,\r\n     AMT \r\n ) \r\n VALUES  ( @WORK_HOURS, \r\n           @IS_PAYMENT, \r\n           @PERIOD, \r\n           @EMP_NO,\r\n           @ALLOW_CODE,\r\n           @AMT \r\n         ) ";


            sql = sql.Replace("@", dbconn.ParamSyntax);
            // IS_PAYMENT is written from obj.IsCheck and PERIOD from obj.Period.Value, so Period
            // must hold a value before the call.
            param = new Dictionary<string, object>   {
                {dbconn.ParamSyntax + "WORK_HOURS", obj.WORK_HOURS},
                {dbconn.ParamSyntax + "IS_PAYMENT", obj.IsCheck},
                {dbconn.ParamSyntax + "PERIOD", obj.Period.Value},
                {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                {dbconn.ParamSyntax + "ALLOW_CODE", obj.ALLOW_CODE},
                {dbconn.ParamSyntax + "AMT", obj.AMOUNT}
                };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        /// Rewrites hours, payment flag, period and employee of the row with obj.AUTOID; ALLOW_CODE
        /// and AMT are left as they are and are changed only through UpdateStatusByID.
        /// </summary>
        public void UpdateByID(Sunset obj, DbConnect dbconn)
        {
            string sql = "UPDATE SUNSET_TRANS\r\n   SET  [WORK_HOURS]= @WORK_HOURS \r\n      ,[IS_PAYMENT] = @IS_PAYMENT \r\n      ,[PERIOD] = @PERIOD \r\n      ,[EMP_NO] = @EMP_NO \r\n WHERE AUTOID=@AUTOID ";


            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
                {dbconn.ParamSyntax + "AUTOID", obj.AUTOID},
                {dbconn.ParamSyntax + "WORK_HOURS", obj.WORK_HOURS},
                {dbconn.ParamSyntax + "IS_PAYMENT", obj.IsCheck},
                {dbconn.ParamSyntax + "PERIOD", obj.Period.Value},
                {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO}
                };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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

        public void DeleteByAutoID(int ID, DbConnect dbconn)
        {
            string sql = "DELETE\r\nFROM SUNSET_TRANS\r\nWHERE\r\n[AUTOID] = @AUTOID ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>   { {dbconn.ParamSyntax + "AUTOID", ID} };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        /// Deletes the rows of one period and payment flag, narrowed by employee type and
        /// department unless that field is exactly "ALL" (case-sensitive).
        /// </summary>
        public void DeleteByPeriodAndStatusAndEmpNo(Sunset obj, DbConnect dbconn)
        {
            string sql = string .Empty ;

            // Four branches cover the two "ALL" tests; for example EMPLOYMENT_TYPE "ALL" and
            // DEPARTMENT_CODE "D1" take the second branch and delete only rows whose EMP_NO
            // belongs to an EMPLOYEE in department D1.
            if (obj.EMPLOYMENT_TYPE == "ALL" && obj.DEPARTMENT_CODE == "ALL")
            {
                sql = "   DELETE FROM SUNSET_TRANS \r\n WHERE IS_PAYMENT = @IS_PAYMENT \r\n AND PERIOD = @PERIOD ";
            }
            else if (obj.EMPLOYMENT_TYPE == "ALL" && obj.DEPARTMENT_CODE != "ALL")
            {
                sql = "   DELETE FROM SUNSET_TRANS \r\n WHERE IS_PAYMENT = @IS_PAYMENT \r\n AND PERIOD = @PERIOD \r\n AND EMP_NO IN  \r\n (  \r\n SELECT EMP_NO  \r\n FROM EMPLOYEE WHERE DEPARTMENT_CODE = @DEPARTMENT_CODE  \r\n )  ";
            }
            else if (obj.EMPLOYMENT_TYPE != "ALL" && obj.DEPARTMENT_CODE == "ALL")
            {
                sql = "   DELETE FROM SUNSET_TRANS \r\n WHERE IS_PAYMENT = @IS_PAYMENT \r\n AND PERIOD = @PERIOD \r\n AND EMP_NO IN  \r\n (  \r\n SELECT EMP_NO  \r\n FROM EMPLOYEE WHERE EMP_TYPE = @EMP_TYPE \r\n )  ";
            }
            else
            {
                sql = "   DELETE FROM SUNSET_TRANS \r\n WHERE IS_PAYMENT = @IS_PAYMENT \r\n AND PERIOD = @PERIOD \r\n AND EMP_NO IN  \r\n (  \r\n SELECT EMP_NO  \r\n FROM EMPLOYEE WHERE EMP_TYPE = @EMP_TYPE  \r\n AND DEPARTMENT_CODE = @DEPARTMENT_CODE  \r\n )  ";
            }

            sql = sql.Replace("@", dbconn.ParamSyntax);
            // The dictionary always carries all four values, whichever statement was chosen, even
            // when that statement does not use DEPARTMENT_CODE or EMP_TYPE.
            param = new Dictionary<string, object> {
                {dbconn.ParamSyntax + "PERIOD", obj.Period.Value},
                {dbconn.ParamSyntax + "IS_PAYMENT", obj.IsCheck},
                {dbconn.ParamSyntax + "DEPARTMENT_CODE", obj.DEPARTMENT_CODE},
                {dbconn.ParamSyntax + "EMP_TYPE", obj.EMPLOYMENT_TYPE}
                };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        /// Counts SUNSET_SETUP rows, not SUNSET_TRANS rows, matching allowance code, employment
        /// type, scheme and tier; the count comes back through the ref argument, so 0 means no
        /// matching setup.
        /// </summary>
        public int ChekDuplicate(Sunset obj, DbConnect dbconn)
        {
            int flag = 0;
            string sql = "SELECT COUNT(*) FROM SUNSET_SETUP WHERE ALLOW_CODE=@ALLOW_CODE " +
                " AND EMPLOYMENT_TYPE=@EMPLOYMENT_TYPE AND SCHEME=@SCHEME AND TIER=@TIER ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>   {
                {dbconn.ParamSyntax + "ALLOW_CODE", obj.ALLOW_CODE},
                {dbconn.ParamSyntax + "EMPLOYMENT_TYPE", obj.EMPLOYMENT_TYPE},
                {dbconn.ParamSyntax + "SCHEME", obj.SCHEME},
                {dbconn.ParamSyntax + "TIER", obj.TIER}};

            DataTable tbl = new DataTable();
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref flag, param);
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
            return flag;
        }

        /// <summary>
        /// Lists the period's transaction rows with employee name, employment-type description
        /// (CODE category 'ETT') and the allowance from the matching setup row. The setup row is
        /// the one for the employee's type whose TIER equals the MAPFIELD of the employee's
        /// department in CODE category 'DEP'. AMOUNT here is read from SUNSET_SETUP, not from the
        /// row's own AMT.
        /// </summary>
        public DataTable GetSunsetPackageData(Sunset obj, DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            // XQuery and UQuery are pasted in as raw SQL after "EMP_NO <> ''", so each must be
            // empty or start with a connector such as AND. Any "@" inside them is also rewritten
            // by the Replace below. The type and department filters are added only when the field
            // is not "ALL".
            string sql = "  SELECT S.AUTOID, EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,EMPLOYEE.EMP_TYPE, \r\n"+
                        "  (SELECT RTRIM(C.[DESC]))EMP_TYPE_DESC,S.WORK_HOURS,S.IS_PAYMENT,SS.AMOUNT,SS.ALLOW_CODE,(SELECT RTRIM(A.[DESC]))ALLOW_CODE_DESC \r\n"+
                        "  FROM SUNSET_TRANS S,EMPLOYEE, CODE C ,SUNSET_SETUP SS, ALLOWNCE A\r\n"+
                        "  WHERE EMPLOYEE.EMP_NO = S.EMP_NO \r\n"+
                        "  AND C.CATEGORY = 'ETT' \r\n"+
                        "  AND C.CODE = EMPLOYEE.EMP_TYPE \r\n" +
                        "  AND PERIOD = @PERIOD \r\n"+
                        "  AND SS.ALLOW_CODE = A.ALLOW_CODE \r\n"+
                        "  AND A.YEAR = @YEAR \r\n"+
                        "  AND EMPLOYEE.EMP_TYPE = SS.EMPLOYMENT_TYPE \r\n"+
                        "  AND SS.TIER = (SELECT MAPFIELD FROM CODE WHERE CATEGORY='DEP' AND EMPLOYEE.DEPARTMENT_CODE = CODE.CODE) \r\n" +
                        " AND EMPLOYEE.EMP_NO <> '' "+ obj.Query.XQuery + obj.Query.UQuery + (obj.EMPLOYMENT_TYPE != "ALL" ? "  AND EMPLOYEE.EMP_TYPE = @EMPLOYMENT_TYPE " : " ") + (obj.DEPARTMENT_CODE != "ALL" ? "  AND EMPLOYEE.DEPARTMENT_CODE = @DEPARTMENT_CODE " : " ") + "\r\n"+
                        "  AND IS_PAYMENT = @IS_PAYMENT ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            // EMPLOYMENT_TYPE and DEPARTMENT_CODE are passed even when their filters were left out
            // of the text; YEAR comes from Period.Year so the allowance row is taken for the
            // period's year.
            param = new Dictionary<string, object> {
                {dbconn.ParamSyntax + "EMPLOYMENT_TYPE", obj.EMPLOYMENT_TYPE},
                {dbconn.ParamSyntax + "DEPARTMENT_CODE", obj.DEPARTMENT_CODE},
                {dbconn.ParamSyntax + "PERIOD", obj.Period.Value},
                {dbconn.ParamSyntax + "YEAR", obj.Period.Year},
                {dbconn.ParamSyntax + "IS_PAYMENT", obj.IsCheck}
                };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, tbl, param);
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
            return tbl;
        }

        /// <summary>
        /// Finds employees eligible for a new transaction: hours summed from TMS_TRANS between
        /// FromDate and ToDate must reach ALLOWNCE.RATE for the setup's allowance in the period's
        /// year. For example, 8 hours on 21 days gives 168, which qualifies against a rate of 160.
        /// </summary>
        public DataTable GenerateSunsetPackageData(Sunset obj, DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            // The LEFT JOIN keeps employees with no row for this period, and ISNULL reports them
            // as 'F'. The outer filter then drops anyone already marked 'P' or 'T'. B is any setup
            // row whose TIER appears as a 'DEP' MAPFIELD and which matches the employee's type.
            // Grouping by ALLOWNCE.RATE gives one result row per distinct rate an employee
            // matches.
            string sql = " SELECT * FROM(SELECT EMPLOYEE.EMP_NO,SUM(WK_HRS)WKS,ISNULL(IS_PAYMENT,'F') IS_PAYMENT \r\n"+
                        " FROM EMPLOYEE\r\n"+
                        " LEFT JOIN SUNSET_TRANS ON SUNSET_TRANS.EMP_NO=EMPLOYEE.EMP_NO AND SUNSET_TRANS.PERIOD = @PERIOD\r\n"+
                        " , (SELECT * FROM SUNSET_SETUP WHERE TIER IN (SELECT MAPFIELD FROM CODE WHERE CATEGORY='DEP'))B \r\n"+
                        " , TMS_TRANS,ALLOWNCE\r\n"+
                        " WHERE EMPLOYEE.EMP_TYPE=B.EMPLOYMENT_TYPE " + (obj.EMPLOYMENT_TYPE != "ALL" ? "  AND B.EMPLOYMENT_TYPE = @EMPLOYMENT_TYPE " : " ") + (obj.DEPARTMENT_CODE != "ALL" ? "  AND EMPLOYEE.DEPARTMENT_CODE = @DEPARTMENT_CODE " : " ") + "\r\n" +
                        " AND EMPLOYEE.EMP_NO <> '' "+ obj.Query.XQuery + obj.Query.UQuery + "\r\n"+
                        " AND EMPLOYEE.EMP_NO=TMS_TRANS.EMP_NO and [DATE] BETWEEN @FROMDATE AND @TODATE \r\n"+
                        " AND B.ALLOW_CODE = ALLOWNCE.ALLOW_CODE AND [YEAR] = @YEAR\r\n"+
                        " group by EMPLOYEE.EMP_NO,EMP_NAME,EMP_TYPE,IS_PAYMENT,ALLOWNCE.RATE \r\n"+
                        " having SUM(WK_HRS) >=  ALLOWNCE.RATE)A WHERE A.IS_PAYMENT NOT IN ('P','T') ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
                {dbconn.ParamSyntax + "EMPLOYMENT_TYPE", obj.EMPLOYMENT_TYPE},
                {dbconn.ParamSyntax + "DEPARTMENT_CODE", obj.DEPARTMENT_CODE},
                {dbconn.ParamSyntax + "FROMDATE", obj.FromDate},
                {dbconn.ParamSyntax + "TODATE", obj.ToDate},
                {dbconn.ParamSyntax + "PERIOD", obj.Period.Value},
                {dbconn.ParamSyntax + "YEAR", obj.Period.Year}
                };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, tbl, param);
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
            return tbl;
        }

        /// <summary>
        /// Returns one transaction row joined to its employee, with each coded field shown as its
        /// upper-cased description followed by the code in brackets. For example, description "Full
        /// time" with code "FT" gives "FULL TIME [FT]". A code with no CODE row yields NULL for
        /// that column.
        /// </summary>
        public DataTable LoadSunsetPacakgeByID(int ID, DbConnect dbconn)
        {
            string sql = "SELECT S.EMP_NO,S.PERIOD,S.AUTOID,S.WORK_HOURS , \r\n"+
                        " E.GRADE,(SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.EMP_TYPE)+']') FROM CODE WHERE CATEGORY = 'ETT' AND CODE = E.EMP_TYPE)EMPLOYMENT_TYPE,  \r\n"+
                        " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.OCCUPATION_CODE)+']') FROM CODE WHERE CATEGORY = 'OCU' AND CODE = E.OCCUPATION_CODE)OCCUPATION,  \r\n"+
                        " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.JOB_GRADE_CODE)+']') FROM CODE WHERE CATEGORY = 'JOB' AND CODE = E.JOB_GRADE_CODE)JOBGRADE,  \r\n"+
                        " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.EDUCATION_CODE)+']') FROM CODE WHERE CATEGORY = 'EDU' AND CODE = E.EDUCATION_CODE)EDUCATION_CODE,  \r\n"+
                        " (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.NATIONAL_CODE)+']') FROM CODE WHERE CATEGORY = 'NAT' AND CODE = E.NATIONAL_CODE)NATIONAL_CODE,  \r\n"+
                        " E.HIRED_DATE \r\n"+
                        " FROM SUNSET_TRANS S,EMPLOYEE E \r\n"+
                        " WHERE E.EMP_NO = S.EMP_NO  \r\n"+
                        " AND S.AUTOID = @AUTOID  ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { {dbconn.ParamSyntax + "AUTOID", ID} };
            DataTable tbl = new DataTable();

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, tbl, param);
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
            return tbl;
        }

        /// <summary>
        /// Sets payment flag, amount and allowance code on the row with obj.AUTOID, leaving hours,
        /// period and employee unchanged.
        /// </summary>
        public void UpdateStatusByID(Sunset obj, DbConnect dbconn)
        {
            string sql = "UPDATE SUNSET_TRANS\r\n   SET  [IS_PAYMENT]= @IS_PAYMENT,AMT=@AMT,ALLOW_CODE=@ALLOW_CODE \r\n WHERE AUTOID=@AUTOID ";


            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
                {dbconn.ParamSyntax + "AUTOID", obj.AUTOID},
                {dbconn.ParamSyntax + "IS_PAYMENT", obj.IsCheck},
                {dbconn.ParamSyntax + "AMT", obj.AMOUNT},
                {dbconn.ParamSyntax + "ALLOW_CODE", obj.ALLOW_CODE}                
                };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        /// Marks every row of the employee for the given period as 'T'. GenerateSunsetPackageData
        /// then excludes that employee for that period. Period is passed as a string here, not
        /// taken from a Sunset object.
        /// </summary>
        public void UpdateSunsetPackageFromProcessTransfer(string Period,string EmpNo, DbConnect dbconn)
        {
            string sql = "UPDATE SUNSET_TRANS SET IS_PAYMENT = 'T' WHERE EMP_NO=@EMP_NO AND PERIOD=@PERIOD";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
                {dbconn.ParamSyntax + "EMP_NO", EmpNo},
                {dbconn.ParamSyntax + "PERIOD", Period}
                };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        /// Returns only EMP_NO for rows of the period with the given payment flag; an employee with
        /// several such rows appears once per row.
        /// </summary>
        public DataTable GetByPeriod(Sunset obj,DbConnect dbconn)
        {
            string sql = " SELECT EMP_NO FROM SUNSET_TRANS WHERE PERIOD = @PERIOD AND IS_PAYMENT=@IS_PAYMENT ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>   {
                {dbconn.ParamSyntax + "PERIOD", obj.Period.Value},
                {dbconn.ParamSyntax + "IS_PAYMENT", obj.IsCheck}
                };

            DataTable tbl = new DataTable();

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, tbl, param);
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
            return tbl;
        }
    }
}
