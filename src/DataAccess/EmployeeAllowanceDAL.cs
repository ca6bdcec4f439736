/*
 * Reads and writes employee allowance rows in EMP_ALW through a DbConnect, always on the
 * connection's current transaction (dbconn.dbTrans). Each method builds its SQL with "@"
 * placeholders, swaps them for the connection's parameter prefix, and fills the shared param
 * dictionary with keys that use the same prefix. It then runs one DbConnect call and turns a
 * non-empty ErrMsg into an exception. Amount columns pass through Query.Encrypt or Query.Decrypt,
 * chosen by dbconn.IsEncrypt, and param is cleared in every finally block so no values carry over
 * to the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class EmployeeAllowanceDAL
    {
        /// <summary>
        /// Shared by every method: each one assigns a fresh dictionary before running its command
        /// and sets it back to null in finally, whether the call succeeds or throws.
        /// </summary>
        private Dictionary<string, object> param;
        public const string tablename = "EMP_ALW";
        /// <summary>
        /// Returns how many EMP_ALW rows, across all employees, use the allowance's Code; 0 when no
        /// row matches.
        /// </summary>
        public int AllowanceCodeCount(Allowance allowance, DbConnect dbconn)
        {
            int CountValue = 0;
            string sqlStr = @"SELECT
COUNT(*)
FROM EMP_ALW
WHERE
ALLOW_CODE=@AllowCode";
            // Replaces every "@" in the text, so SQL literals here must not contain "@". If
            // ParamSyntax were ":", "@AllowCode" would become ":AllowCode", matching the key built
            // below.
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "AllowCode", allowance.Code }                    
                };
            try
            {
                dbconn.ExecuteScalar(sqlStr, dbconn.dbTrans, ref CountValue, param);
                // DbConnect reports failure through ErrMsg rather than by throwing, so a non-empty
                // message after trimming is raised as an exception here; ErrMsg must not be null
                // because Trim is called on it.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Err)
            {
                throw Err;
            }
            finally
            {
                param = null;
            }
            return CountValue;
        }

        /// <summary>
        /// Returns one row per allowance with a negative AMT for the listed employees, and
        /// OUTBALANCE is that amount times the whole months from TERMINATION_DATE to ENDDATE. For
        /// example, AMT -100 with termination in January and ENDDATE in April gives DATEDIFF 3, so
        /// OUTBALANCE is -300; OUTBALANCE is null when ENDDATE is null.
        /// </summary>
        public DataTable LoadData_EmployeeDeductionResignation(Period period, List<Employee> emplst, ReportUtility reportUtil,
            DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Each amount reference uses the fragment Query.Decrypt builds for AMT, so the filter
            // "< 0" and the OUTBALANCE product both act on the same expression as the returned AMT
            // column.
            string sqltxt = @"select EMPLOYEE.EMP_NO,ALLOW_CODE,[DESCRIPTION]," + Query.Decrypt("AMT", dbconn.IsEncrypt) + @" AMT, EFFDATE,ENDDATE, 
case when ENDDATE is null then null else " + Query.Decrypt("AMT", dbconn.IsEncrypt) + @"*DATEDIFF(MONTH,TERMINATION_DATE,ENDDATE) end OUTBALANCE 
from EMP_ALW,EMPLOYEE 
where EMPLOYEE.EMP_NO=EMP_ALW.EMP_NO
and " + Query.Decrypt("AMT", dbconn.IsEncrypt) + @" <0
AND EMPLOYEE.EMP_NO in (";
            param = new Dictionary<string, object>();
            // Only the first list element is read, and its Value holds all employee numbers joined
            // by commas; an empty list throws before any SQL runs.
            string[] empNos = emplst[0].Value.Split(',');
            // Builds one placeholder per number directly with ParamSyntax, since this text never
            // goes through the "@" replacement. Input "'A01', 'B''02'" gives EMP_NO0="A01" and
            // EMP_NO1="B'02", with each piece trimmed, its outer quotes stripped and its doubled
            // quotes collapsed.
            for (int i = 0; i < empNos.Length; i++)
            {
                string pname = dbconn.ParamSyntax + "EMP_NO" + i;
                sqltxt += (i > 0 ? "," : "") + pname;
                param.Add(pname, empNos[i].Trim().Trim('\'').Replace("''", "'"));
            }
            sqltxt += ")";
            try
            {
                dbconn.FillTable(sqltxt, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Err)
            {
                throw Err;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Lists every allowance of employee obj.No, newest ALLOWANCEID first, with per-year
        /// settings from ALLOWNCE for obj.Period.Year, so obj.Period must be set. The inner join on
        /// CODE means no rows come back when the employee's CATEGORY_CODE has no 'CAT' entry.
        /// </summary>
        public DataTable LoadEmployeeAllowanceByEmpNo(Employee obj, string Customize, DbConnect dbconn)
        {
              DataTable dt = new DataTable();
              // When Customize is "LORREVEX", EMP_TYPE and the yearly MIN_AMT and MAX_AMT are
              // added; otherwise MIN_AMT and MAX_AMT are the constant 0 and EMP_TYPE is absent, so
              // the result has one column fewer.
              string sqlStr = @" SELECT EMP_ALW.ALLOWANCEID, EMP_ALW.ALLOW_CODE," + (Customize == "LORREVEX"? "E.EMP_TYPE,": "") + @"
 (SELECT IS_PRORATE FROM ALLOWNCE WHERE ALLOW_CODE = EMP_ALW.ALLOW_CODE AND [YEAR] = @YEAR)IS_PRORATE,
 (SELECT IS_FORMULA FROM ALLOWNCE WHERE ALLOW_CODE = EMP_ALW.ALLOW_CODE AND [YEAR] = @YEAR)IS_FORMULA,
 (SELECT [DESC] FROM   ALLOWNCE WHERE  ALLOW_CODE = EMP_ALW.ALLOW_CODE AND [YEAR] = @YEAR)ALLOWDESC, " + (Customize == "LORREVEX" ? "(SELECT [MIN_AMT] FROM   ALLOWNCE WHERE  ALLOW_CODE = EMP_ALW.ALLOW_CODE AND [YEAR] = @YEAR)MIN_AMT, " : "0 MIN_AMT,") + (Customize == "LORREVEX" ? "(SELECT [MAX_AMT] FROM   ALLOWNCE WHERE  ALLOW_CODE = EMP_ALW.ALLOW_CODE AND [YEAR] = @YEAR)MAX_AMT, " : "0 MAX_AMT,") + @"
 (SELECT Rtrim([DESC]) + ' [ ' + Rtrim(CODE) + ' ]' 
  FROM   CODE 
  WHERE  CODE = E.CATEGORY_CODE 
  AND CODE.CATEGORY = 'CAT')CATEGORY_CODE, 
  CASE 
 WHEN C.IS_XMONTH = '1' THEN 'YES' 
 ELSE 'NO' 
  END IS_XMONTH, 
  IS_PCB, 
  CURR_CODE, 
  REPAYMENT_TIMES, 
  EFFDATE, 
  STARTDATE, 
  ENDDATE, 
  IS_PAY_MONTHLY, 
  CASE IS_PAY_MONTHLY 
  WHEN 'T' THEN 'END' 
  WHEN 'F' THEN 'MID' 
  WHEN 'S' THEN 'SPE' 
  WHEN 'W' THEN 'SEMI' 
  ELSE '' 
  END AS CYCLE, 
" + Query.Decrypt("AMT", dbconn.IsEncrypt) + @" AMT,
" + Query.Decrypt("TAMT", dbconn.IsEncrypt) + @" TAMT,
" + Query.Decrypt("INCREMENTAL", dbconn.IsEncrypt) + @" INCREMENTAL 
 FROM   EMPLOYEE E, 
 EMP_ALW, 
 CODE C 
 WHERE  EMP_ALW.EMP_NO = @EMP_NO 
  AND C.CATEGORY = 'CAT' 
  AND C.CODE = E.CATEGORY_CODE
  AND E.EMP_NO = EMP_ALW.EMP_NO ORDER BY ALLOWANCEID DESC";

                // The single @YEAR parameter serves all the correlated subqueries. Each subquery
                // must return at most one row per code and year, or the query fails.
                sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "EMP_NO", obj.No },	
                    { dbconn.ParamSyntax + "YEAR", obj.Period.Year }
                };

                try
                {
                    dbconn.FillTable(sqlStr, dbconn.dbTrans, ref dt, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }
                }
                catch (Exception Err)
                {
                    throw Err;
                }
                finally
                {
                    param = null;
                }
                return dt;
        }

        /// <summary>
        /// Adds one EMP_ALW row from the employee object. AMT, TAMT and INCREMENTAL are written
        /// into the SQL text through Query.Encrypt of their string form, not as parameters.
        /// </summary>
        public void InsertEmpAlw(Employee obj, DbConnect dbconn)
        {
            // The MATRIX_ID column and its value are added only when obj.MATRIX_ID is positive, so
            // the column list and VALUES list stay the same length. A MATRIX_ID of 0 or less
            // leaves the column to its database default.
            string sqlStr = @"INSERT INTO EMP_ALW
 ([EMP_NO], 
 [ALLOW_CODE], 
 [IS_PCB], 
 [CURR_CODE], 
 [REPAYMENT_TIMES], 
 [AMT], 
 [EFFDATE], 
 [STARTDATE], 
 [ENDDATE], 
 [IS_PAY_MONTHLY], 
 [TAMT], 
 [INCREMENTAL], " + (obj.MATRIX_ID > 0 ? "MATRIX_ID, " : "")+ @"
 [DESCRIPTION]) 
 VALUES      (@EMP_NO, 
 @ALLOW_CODE, 
 @IS_PCB, 
 @CURR_CODE, 
 @REPAYMENT_TIMES, 
" + Query.Encrypt(obj.Amt.ToString(), dbconn.IsEncrypt) + @",
 @EFFDATE, 
 @STARTDATE, 
 @ENDDATE, 
 @IS_PAY_MONTHLY, 
" + Query.Encrypt(obj.Total_amount.ToString(), dbconn.IsEncrypt) + @",
" + Query.Encrypt(obj.Incremental.ToString(), dbconn.IsEncrypt) +  "," + (obj.MATRIX_ID > 0 ? "@MATRIX_ID, " : "") + @"
 @DESCRIPTION) ";

            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {                    
                    { dbconn.ParamSyntax + "EMP_NO", obj.No},
                    { dbconn.ParamSyntax + "ALLOW_CODE", obj.Allow_code.ToUpper().Trim() },
                    { dbconn.ParamSyntax + "IS_PCB", obj.Is_pcb},
                    { dbconn.ParamSyntax + "CURR_CODE", obj.Curr_code},
                    { dbconn.ParamSyntax + "REPAYMENT_TIMES", obj.RepaymentTime },
                    { dbconn.ParamSyntax + "IS_PAY_MONTHLY", obj.Is_paymonthly},
                    { dbconn.ParamSyntax + "DESCRIPTION", obj.Allow_desc},
                    { dbconn.ParamSyntax + "MATRIX_ID", obj.MATRIX_ID}
                };
            // An unset date (DateTime.MinValue) is stored as NULL instead of as that date. The
            // same rule holds for STARTDATE and ENDDATE.
            if (obj.EffDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", DBNull.Value);                
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", obj.EffDate);               
            }
            if (obj.StartDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", DBNull.Value);                
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", obj.StartDate);                
            }
            if (obj.EndDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", DBNull.Value);                 
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", obj.EndDate);              
            }            
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }               
            }
            catch (Exception Err)
            {
                throw Err;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Rewrites every stored field of the row whose ALLOWANCEID equals obj.AutoID. EMP_NO and
        /// MATRIX_ID are left as they are, and the allowance code is written without the trim and
        /// upper-casing the insert applies.
        /// </summary>
        public void UpdateEmpAlw(Employee obj, DbConnect dbconn)
        {
            string sqlStr = @" UPDATE EMP_ALW
 SET    [ALLOW_CODE] = @ALLOW_CODE,
 [DESCRIPTION] = @DESCRIPTION,
 [IS_PCB] = @IS_PCB,
 [CURR_CODE] = @CURR_CODE,
 [REPAYMENT_TIMES] = @REPAYMENT_TIMES,
 [AMT] = " + Query.Encrypt(obj.Amt.ToString(), dbconn.IsEncrypt) +@",
 [EFFDATE] = @EFFDATE,
 [STARTDATE] = @STARTDATE,
 [ENDDATE] = @ENDDATE,
 [IS_PAY_MONTHLY] = @IS_PAY_MONTHLY,
 [TAMT] = " + Query.Encrypt(obj.Total_amount.ToString(), dbconn.IsEncrypt) + @",
 [INCREMENTAL] = " + Query.Encrypt(obj.Incremental.ToString(), dbconn.IsEncrypt) + @"
 WHERE  [ALLOWANCEID] = @ALLOWANCEID";
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {                    
                    { dbconn.ParamSyntax + "ALLOW_CODE", obj.Allow_code},
                    { dbconn.ParamSyntax + "IS_PCB", obj.Is_pcb},
                    { dbconn.ParamSyntax + "CURR_CODE", obj.Curr_code},
                    { dbconn.ParamSyntax + "REPAYMENT_TIMES", obj.RepaymentTime },
                    { dbconn.ParamSyntax + "IS_PAY_MONTHLY", obj.Is_paymonthly},
                    { dbconn.ParamSyntax + "DESCRIPTION", obj.Allow_desc},
                    { dbconn.ParamSyntax + "ALLOWANCEID", obj.AutoID }                    
                };
            // Unset dates become NULL, so an update can clear a previously stored date.
            if (obj.EffDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", DBNull.Value);                
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", obj.EffDate);               
            }
            if (obj.StartDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", DBNull.Value);                
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", obj.StartDate);                
            }
            if (obj.EndDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", DBNull.Value);                 
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", obj.EndDate);              
            }            
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }               
            }
            catch (Exception Err)
            {
                throw Err;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Deletes the rows whose ALLOWANCEID equals obj.AutoID; no row matching is not an error.
        /// </summary>
        public void DeleteEmpAlow(Employee obj, DbConnect dbconn)
        {
            string sqlStr = @"DELETE FROM EMP_ALW
WHERE
[ALLOWANCEID] = @ALLOWANCEID";
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "ALLOWANCEID", obj.AutoID }
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Err)
            {
                throw Err;
            }
            finally
            {
                param = null;
            }

        }

        /// <summary>
        /// Removes every allowance row of employee obj.No with exactly obj.Allow_code. The code is
        /// compared as given, so a code that was upper-cased on insert must be passed in that form.
        /// </summary>
        public void DeleteEmpAllowByEmpNoAndAllowCode(Employee obj, DbConnect dbconn)
        {
            string sqlStr = @"DELETE FROM EMP_ALW
WHERE
[EMP_NO] = @EMP_NO AND [ALLOW_CODE] = @ALLOW_CODE";
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "EMP_NO", obj.No },
                    { dbconn.ParamSyntax + "ALLOW_CODE", obj.Allow_code }
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Err)
            {
                throw Err;
            }
            finally
            {
                param = null;
            }

        }

        /// <summary>
        /// Same insert as InsertEmpAlw, but the values come from an EmsDetailsEmpAllowanceItem and
        /// MATRIX_ID is never written. DESCRIPTION is filled from the item's AllowCode as given,
        /// not from a description field.
        /// </summary>
        public void InsertEmpAlwDB(EmsDetailsEmpAllowanceItem obj, DbConnect dbconn)
        {
            string sqlStr = @"INSERT INTO EMP_ALW
 ([EMP_NO], 
 [ALLOW_CODE], 
 [IS_PCB], 
 [CURR_CODE], 
 [REPAYMENT_TIMES], 
 [AMT], 
 [EFFDATE], 
 [STARTDATE], 
 [ENDDATE], 
 [IS_PAY_MONTHLY], 
 [TAMT], 
 [INCREMENTAL], 
 [DESCRIPTION]) 
 VALUES      (@EMP_NO, 
 @ALLOW_CODE, 
 @IS_PCB, 
 @CURR_CODE, 
 @REPAYMENT_TIMES, 
" + Query.Encrypt(obj.Amount.ToString(), dbconn.IsEncrypt) + @",
 @EFFDATE, 
 @STARTDATE, 
 @ENDDATE, 
 @IS_PAY_MONTHLY, 
" + Query.Encrypt(obj.TotalAmount.ToString(), dbconn.IsEncrypt) + @",
" + Query.Encrypt(obj.Incremental.ToString(), dbconn.IsEncrypt) + @",
 @DESCRIPTION) ";

            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {                    
                    { dbconn.ParamSyntax + "EMP_NO", obj.EmpNo},
                    { dbconn.ParamSyntax + "ALLOW_CODE", obj.AllowCode.ToUpper().Trim() },
                    { dbconn.ParamSyntax + "IS_PCB", obj.IsPcb},
                    { dbconn.ParamSyntax + "CURR_CODE", obj.CurrCode},
                    { dbconn.ParamSyntax + "REPAYMENT_TIMES", obj.RepaymentTime },
                    { dbconn.ParamSyntax + "IS_PAY_MONTHLY", obj.IsPaymonthly},
                    { dbconn.ParamSyntax + "DESCRIPTION", obj.AllowCode},
                    
                };
            // An unset date (DateTime.MinValue) is stored as NULL, as in the other insert.
            if (obj.EffDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", obj.EffDate);
            }
            if (obj.StartDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", obj.StartDate);
            }
            if (obj.EndDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", obj.EndDate);
            }
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Err)
            {
                throw Err;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Removes the rows that the given matrix created for one employee, matched on both
        /// MATRIX_ID and EMP_NO.
        /// </summary>
        public void DeleteEmpAlowFromAllowanceMatrixByIDAndEmpNo(int MatrixID, string EmpNo, DbConnect dbconn)
        {
            string sqlStr = @" DELETE FROM EMP_ALW WHERE MATRIX_ID=@MATRIX_ID AND EMP_NO=@EMP_NO";
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "MATRIX_ID", MatrixID },
                    { dbconn.ParamSyntax + "EMP_NO", EmpNo }
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Err)
            {
                throw Err;
            }
            finally
            {
                param = null;
            }

        }
        /// <summary>
        /// Runs a SELECT followed by a DELETE in one batch, so the returned table holds the rows
        /// for this matrix as they were just before they were deleted. The SELECT reads AMT without
        /// Query.Decrypt, so callers get the stored form of the amount.
        /// </summary>
        public DataTable DeleteEmpAlowFromAllowanceMatrixByMatrixID(int MatrixID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Both statements share @MATRIX_ID, so the one parameter below serves both.
            string sqlStr = @"SELECT EMP_NO,ALLOW_CODE,AMT FROM EMP_ALW WHERE MATRIX_ID =  @MATRIX_ID
 DELETE FROM EMP_ALW
WHERE
[MATRIX_ID] = @MATRIX_ID ";
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "MATRIX_ID", MatrixID }
                };
            try
            {
                dbconn.FillTable(sqlStr, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Err)
            {
                throw Err;
            }
            finally
            {
                param = null;
            }
            return dt;

        }        

        /// <summary>
        /// Deletes every matrix-created row of the employee. Rows whose MATRIX_ID is 0 or NULL fail
        /// "&gt; 0" and are kept.
        /// </summary>
        public void DeleteEmpAlowFromAllowanceAndEmpNo(string EmpNo, DbConnect dbconn)
        {
            string sqlStr = @" DELETE FROM EMP_ALW WHERE MATRIX_ID > 0 AND EMP_NO=@EMP_NO";
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    
                    { dbconn.ParamSyntax + "EMP_NO", EmpNo }
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlStr, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Err)
            {
                throw Err;
            }
            finally
            {
                param = null;
            }

        }
        
        /// <summary>
        /// Returns EMPLOYEE.EMP_TYPE for one employee number. EmpType starts as an empty string and
        /// is passed by reference to ExecuteScalar, which fills it.
        /// </summary>
        public string GetEmpTypeByEmpNo(string EmpNo, DbConnect dbconn)
        {
            string EmpType = string.Empty;
            string sqlStr = @" SELECT EMP_TYPE FROM EMPLOYEE
 WHERE EMP_NO = @EMP_NO";
            sqlStr = sqlStr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {                    
                    { dbconn.ParamSyntax + "EMP_NO", EmpNo }
                };
            try
            {
                dbconn.ExecuteScalar(sqlStr, dbconn.dbTrans, ref EmpType, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception Err)
            {
                throw Err;
            }
            finally
            {
                param = null;
            }
            return EmpType;
        }
    }
}
