/*
 * Runs parameterized SQL against the EMPLOYMT, EMPLOYEE, EMP_PROS and EMPSERV tables through a
 * DbConnect supplied by the caller. The methods read the latest rows, update dates and status,
 * insert service-period rows and delete them by period. Every method writes its SQL with "@"
 * placeholders, rewrites each "@" to dbconn.ParamSyntax, and keys its parameter dictionary with
 * the same prefix so the names line up. All calls run on dbconn.dbTrans, so the caller owns the
 * connection and transaction and decides whether to commit. Failures that DbConnect reports
 * through ErrMsg are raised as exceptions. The methods share the class member param, assigning it
 * before each call, so calls on one instance need to run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using ObjectLayer.ObjectLayer;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class ImportModuleDAL
    {

        /// <summary>
        /// Returns a table with at most one EMPLOYMT row for obj.EMP_NO: the row with the latest
        /// EFFECTIVE_DATE, with the higher ID winning a tie. For example, two rows on the same date
        /// with IDs 5 and 7 give the row with ID 7. An employee with no rows gives an empty table,
        /// not null.
        /// </summary>
        public DataTable LOAD_TOP_EMPLOYMENT_BY_EMP_NO(EMPLOYMENT_OBJ obj, DbConnect dbconn)
        {
            string sqlstr = "";
            DataTable dt = new DataTable();
            sqlstr = @"SELECT TOP 1 EMPLOYMENT_STATUS,SUBTOCCP,JOBLEVEL,SERVICE_GRADE,CURR_CODE,
 UNIT,NSS_STATUS,RESTRAINT,TENURE_SERV,SHIFT_WORKER,FESTIVAL_ADVANCE,
 IC_CHECK_NO,FCURR_CODE,DEMERIT_INDICATOR,REAPPOINT_DATE,REEMPLOY_DATE,EXPIRY_DATE
 FROM EMPLOYMT WHERE EMP_NO = @EMP_NO ORDER BY EFFECTIVE_DATE DESC, ID DESC";
            // Every "@" in the text is rewritten, so "@EMP_NO" becomes ParamSyntax + "EMP_NO" and
            // matches the dictionary key below; a literal "@" added to this SQL would be rewritten
            // too.
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // Only EMP_NO is read from obj; its other properties play no part in the query.
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO } };
            DataTable dtResult = new DataTable();
            try
            {
                dbconn.FillTable(sqlstr, dbconn.dbTrans, dt, param);
                // DbConnect reports a failure in ErrMsg instead of throwing, so a message that is
                // not blank after trimming is raised here as an exception carrying that text.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                // The exception goes on to the caller unchanged in message; the finally block
                // below still runs first.
                throw exc;
            }
            finally
            {
                // Clearing the shared param member in finally happens on success and on failure
                // alike.
                param = null;
            }
            // dt comes back filled by FillTable, or empty when no row matched.
            return dt;
        }

        /// <summary>
        /// Sets EFFECTIVE_DATE on every EMPLOYMT row of the employee whose status is 'AC', not just
        /// the latest one; rows with any other status keep their dates. This date is sent as given,
        /// so a default DateTime is written as that value and not as NULL.
        /// </summary>
        public void UPDATE_EFFECTIVE_DATE(EMPLOYMENT_OBJ obj, DbConnect dbconn)
        {
            string sqlstr = @"UPDATE EMPLOYMT
  SET [EFFECTIVE_DATE] = @EFFECTIVE_DATE
   WHERE  [EMP_NO] = @EMP_NO AND EMPLOYMENT_STATUS = 'AC'";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
               {dbconn.ParamSyntax + "EFFECTIVE_DATE", obj.EFFECTIVE_DATE} 
              ,{dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO} 
            };
            try { dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param); if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim()); }
            catch (Exception exc) { throw exc; }
            finally { param = null; }
        }

        /// <summary>
        /// Updates all EMP_PROS rows that match both EMP_NO and CODE, setting their progression
        /// date, pay effective date and LASTUPDATEDATE.
        /// </summary>
        public void UPDATE_TERMINATE_EMP_PROS(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            string sqlstr = @"UPDATE EMP_PROS
 SET PROGRESSION_DATE=@PROGRESSION_DATE,
     PAY_EFFECTIVE_DATE = @PAY_EFFECTIVE_DATE,
     LASTUPDATEDATE = @LASTUPDATEDATE 
 WHERE EMP_NO=@EMP_NO AND CODE=@CODE";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
              {dbconn.ParamSyntax + "LASTUPDATEDATE" , obj.LASTUPDATEDATE} 
              ,{dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO} 
              ,{dbconn.ParamSyntax + "CODE", obj.CODE} 
            };

            // new DateTime() is 0001-01-01, the value of an unset DateTime; it is sent as DBNull
            // so the column becomes NULL instead of holding that date. The same test guards each
            // optional date in this class.
            if (obj.PROGRESSION_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "PROGRESSION_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "PROGRESSION_DATE", obj.PROGRESSION_DATE);

            if (obj.PAY_EFFECTIVE_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "PAY_EFFECTIVE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "PAY_EFFECTIVE_DATE", obj.PAY_EFFECTIVE_DATE);

            // A single-line form of the same execute, error check, rethrow and param reset used
            // throughout the class.
            try { dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param); if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim()); }
            catch (Exception exc) { throw exc; }
            finally { param = null; }
        }

        /// <summary>
        /// Stamps CODE, status and the resign creation date onto each EMPSERV row of the employee
        /// from obj.PERIOD onward. Because the test is &gt;=, a row at period p and every later row
        /// change, while earlier rows stay as they are.
        /// </summary>
        public void UPDATE_RESIGN_CREATE_EMPSERV(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            string sqlstr = @"UPDATE EMPSERV SET CODE=@CODE, EMP_STATUS=@EMP_STATUS, RESIGN_CREATION_DATE=@RESIGN_DATE 
 WHERE PERIOD >= @PERIOD AND EMP_NO = @EMP_NO";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
              {dbconn.ParamSyntax + "CODE", obj.CODE} 
              ,{dbconn.ParamSyntax + "EMP_STATUS", obj.EMPSTATUS} 
              ,{dbconn.ParamSyntax + "PERIOD", obj.PERIOD} 
              ,{dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO} 
            };

            // The SQL placeholder is named RESIGN_DATE but receives obj.RESIGN_CREATION_DATE, set
            // to NULL when that date is unset.
            if (obj.RESIGN_CREATION_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "RESIGN_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "RESIGN_DATE", obj.RESIGN_CREATION_DATE);

            try { dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param); if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim()); }
            catch (Exception exc) { throw exc; }
            finally { param = null; }
        }

        /// <summary>
        /// Rewrites the code, both dates and the organisational fields of the EMP_PROS row or rows
        /// with the given CAREERID. If no row has that CAREERID, the UPDATE matches nothing.
        /// </summary>
        public void UPDATE_EMPPROS_FROM_ELEAVE(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            string sqlstr = @"UPDATE EMP_PROS
 SET CODE=@CODE,PROGRESSION_DATE=@PROGRESSION_DATE,PAY_EFFECTIVE_DATE=@PAY_EFFECTIVE_DATE,
 COMPANYCODE=@COMPANYCODE,DIVISION=@DIVISION,DEPARTMENT=@DEPARTMENT,COST_CENTRE=@COST_CENTRE,
 SECTION=@SECTION,CATEGORY=@CATEGORY,LASTUPDATEDATE=@LASTUPDATEDATE WHERE CAREERID = @CAREERID";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

            // The COST_CENTRE placeholder is fed from obj.COSTCENTRE; the other keys match their
            // property names.
            param = new Dictionary<string, object>
            {
              {dbconn.ParamSyntax + "CODE", obj.CODE} 
              ,{dbconn.ParamSyntax + "COMPANYCODE", obj.COMPANYCODE} 
              ,{dbconn.ParamSyntax + "DIVISION", obj.DIVISION} 
              ,{dbconn.ParamSyntax + "DEPARTMENT", obj.DEPARTMENT} 
              ,{dbconn.ParamSyntax + "COST_CENTRE", obj.COSTCENTRE} 
              ,{dbconn.ParamSyntax + "SECTION", obj.SECTION} 
              ,{dbconn.ParamSyntax + "CATEGORY", obj.CATEGORY}
              ,{dbconn.ParamSyntax + "CAREERID" , obj.CAREERID}
              ,{dbconn.ParamSyntax + "LASTUPDATEDATE" , obj.LASTUPDATEDATE}
            };

            if (obj.PROGRESSION_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "PROGRESSION_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "PROGRESSION_DATE", obj.PROGRESSION_DATE);

            if (obj.PAY_EFFECTIVE_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "PAY_EFFECTIVE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "PAY_EFFECTIVE_DATE", obj.PAY_EFFECTIVE_DATE);

            try { dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param); if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim()); }
            catch (Exception exc) { throw exc; }
            finally { param = null; }
        }

        /// <summary>
        /// Deletes the employee's EMPSERV rows strictly after obj.PERIOD and keeps the row for that
        /// period itself. This differs from the &gt;= test in UPDATE_RESIGN_CREATE_EMPSERV.
        /// </summary>
        public void DELETE_EMPSERV_NEXT_BY_EMP_NO_AND_PERIOD(EMPLOYEE_OBJ obj, DbConnect dbconn)
        {
            string query = "DELETE FROM EMPSERV WHERE PERIOD > @PERIOD AND EMP_NO = @EMP_NO";
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO },
                { dbconn.ParamSyntax + "PERIOD", obj.PERIOD }
            };
            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// BETWEEN includes both bounds, so the rows at PERIOD1 and at PERIOD2 are deleted too. If
        /// PERIOD1 sorts after PERIOD2, nothing matches. Periods are compared by the database's
        /// ordering of the PERIOD column.
        /// </summary>
        public void DELETE_EMPSERV_BY_PERIOD_RANGE(string PERIOD1, string PERIOD2, string EMPCODE, DbConnect dbconn)
        {
            string query = "DELETE EMPSERV WHERE PERIOD BETWEEN @PERIOD1 AND @PERIOD2 AND EMP_NO = @EMPCODE";
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "EMPCODE", EMPCODE },
                { dbconn.ParamSyntax + "PERIOD1", PERIOD1 },
                { dbconn.ParamSyntax + "PERIOD2", PERIOD2 }
            };
            try
            {
                // Runs inside dbconn.dbTrans, so the delete only becomes permanent if the caller's
                // transaction commits.
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Inserts one EMPSERV row built from the progression object. The three salary values are
        /// not parameters: each is turned into text, passed through Query.Encrypt according to
        /// dbconn.IsEncrypt, and the result is spliced into the VALUES list as SQL text, so that
        /// result must form a valid SQL expression on its own.
        /// </summary>
        public void INSERT_EMPSERV_COMPLTE(EMPPROS_OBJ emp_pros_obj, DbConnect dbconn)
        {
            string query = @"INSERT INTO EMPSERV
 ( 
 [EMP_NO] 
 ,[NEW_SALARY] 
 ,[EMP_STATUS] 
 ,[PERIOD] 
 ,[AGE] 
 ,[LEN_OF_SVS_YRS] 
 ,[LEN_OF_SVS_MTH] 
 ,[OLD_SALARY] 
 ,[INCREMENT_SALARY] 
 ,[EFFECTIVE_DATE] 
 ,[PAYMENT_DATE] 
 ,[COST_CENTRE] 
 ,[SECTION] 
 ,[CATEGORY] 
 ,[DIVISION] 
 ,[DEPARTMENT] 
 ,[OCCUPATION] 
 ,[COMPANY] 
 ,[GROSS_WAGE] 
 ,[GRADE] 
 ,[JOB_GRADE] 
 ,[CODE] 
 ,[OLD_CATEGORY] 
 ,[OLD_DEPARTMENT] 
 ,[OLD_COMPANY] 
 ,[OLD_SECTION] 
 ,[OLD_COST_CENTRE] 
 ,[OLD_PROGRESSION] 
 ,[OLD_SCALE] 
 ,[OLD_OCCUPATION] 
 ,[OLD_GRADE] 
 ,[OLD_JOBGRADE] 
 ,[REJOIN_CREATION_DATE] 
 ,[NEWHIRE_CREATION_DATE] 
 ,[RESIGN_CREATION_DATE] 
 ) 
 values( 
 @EMP_NO 
," + Query.Encrypt(emp_pros_obj.NEW_SALARY.ToString(), dbconn.IsEncrypt) + @"
 ,@EMP_STATUS 
 ,@PERIOD 
 ,@AGE 
 ,@LEN_OF_SVS_YRS 
 ,@LEN_OF_SVS_MTH 
," + Query.Encrypt(emp_pros_obj.OLD_SALARY.ToString(), dbconn.IsEncrypt) + @"
," + Query.Encrypt(emp_pros_obj.INCREMENT_AMT.ToString(), dbconn.IsEncrypt) + @"
 ,@EFFECTIVE_DATE 
 ,@PAYMENT_DATE 
 ,@COST_CENTRE 
 ,@SECTION 
 ,@CATEGORY 
 ,@DIVISION 
 ,@DEPARTMENT 
 ,@OCCUPATION 
 ,@COMPANY 
 ,@GROSS_WAGE 
 ,@GRADE 
 ,@JOB_GRADE 
 ,@CODE 
 ,@OLD_CATEGORY 
 ,@OLD_DEPARTMENT 
 ,@OLD_COMPANY 
 ,@OLD_SECTION 
 ,@OLD_COST_CENTRE 
 ,@OLD_PROGRESSION 
 ,@OLD_SCALE 
 ,@OLD_OCCUPATION 
 ,@OLD_GRADE 
 ,@OLD_JOBGRADE 
 ,@REJOIN_CREATION_DATE 
 ,@NEWHIRE_CREATION_DATE 
 ,@RESIGN_CREATION_DATE)";
            // This rewrite runs after the salary text has been spliced in, so any "@" inside that
            // text is rewritten as well.
            query = query.Replace("@", dbconn.ParamSyntax);

            // Keys are matched to placeholders by name; COST_CENTRE, GROSS_WAGE, EMP_STATUS and
            // JOB_GRADE are filled from COSTCENTRE, GROSSWAGE, EMPSTATUS and JOBGRADE.
            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "EMP_NO", emp_pros_obj.EMP_NO },
                { dbconn.ParamSyntax + "PERIOD", emp_pros_obj.PERIOD },
                { dbconn.ParamSyntax + "CODE", emp_pros_obj.CODE }, 
                { dbconn.ParamSyntax + "COST_CENTRE", emp_pros_obj.COSTCENTRE }, 
                { dbconn.ParamSyntax + "CATEGORY", emp_pros_obj.CATEGORY },
                { dbconn.ParamSyntax + "DEPARTMENT", emp_pros_obj.DEPARTMENT }, 
                { dbconn.ParamSyntax + "OCCUPATION", emp_pros_obj.OCCUPATION }, 
                { dbconn.ParamSyntax + "SECTION", emp_pros_obj.SECTION }, 
                { dbconn.ParamSyntax + "DIVISION", emp_pros_obj.DIVISION }, 
                { dbconn.ParamSyntax + "GRADE", emp_pros_obj.GRADE },
                { dbconn.ParamSyntax + "GROSS_WAGE", emp_pros_obj.GROSSWAGE }, 
                { dbconn.ParamSyntax + "CREATION_DATE", emp_pros_obj.CREATION_DATE }, 
                { dbconn.ParamSyntax + "EMP_STATUS", emp_pros_obj.EMPSTATUS },
                { dbconn.ParamSyntax + "AGE", emp_pros_obj.AGE }, 
                { dbconn.ParamSyntax + "LEN_OF_SVS_YRS", emp_pros_obj.LEN_OF_SVS_YRS }, 
                { dbconn.ParamSyntax + "LEN_OF_SVS_MTH", emp_pros_obj.LEN_OF_SVS_MTH }, 
                { dbconn.ParamSyntax + "COMPANY", emp_pros_obj.COMPANY }, 
                { dbconn.ParamSyntax + "JOB_GRADE", emp_pros_obj.JOBGRADE }, 
                { dbconn.ParamSyntax + "OLD_CATEGORY", emp_pros_obj.OLD_CATEGORY }, 
                { dbconn.ParamSyntax + "OLD_DEPARTMENT", emp_pros_obj.OLD_DEPARTMENT }, 
                { dbconn.ParamSyntax + "OLD_COMPANY", emp_pros_obj.OLD_COMPANY }, 
                { dbconn.ParamSyntax + "OLD_SECTION", emp_pros_obj.OLD_SECTION }, 
                { dbconn.ParamSyntax + "OLD_COST_CENTRE", emp_pros_obj.OLD_COST_CENTRE }, 
                { dbconn.ParamSyntax + "OLD_PROGRESSION", emp_pros_obj.OLD_PROGRESSION }, 
                { dbconn.ParamSyntax + "OLD_SCALE", emp_pros_obj.OLD_SCALE }, 
                { dbconn.ParamSyntax + "OLD_OCCUPATION", emp_pros_obj.OLD_OCCUPATION }, 
                { dbconn.ParamSyntax + "OLD_JOBGRADE", emp_pros_obj.OLD_JOBGRADE }, 
                { dbconn.ParamSyntax + "OLD_GRADE", emp_pros_obj.OLD_GRADE }
            };

            // Each optional date below becomes NULL when left at its default value, and is
            // otherwise stored as given.
            if (emp_pros_obj.EFFECTIVE_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", emp_pros_obj.EFFECTIVE_DATE);

            if (emp_pros_obj.PAYMENT_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "PAYMENT_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "PAYMENT_DATE", emp_pros_obj.PAYMENT_DATE);

            //REJOIN_CREATION_DATE, NEWHIRE_CREATION_DATE, RESIGN_CREATION_DATE
            if (emp_pros_obj.REJOIN_CREATION_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "REJOIN_CREATION_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "REJOIN_CREATION_DATE", emp_pros_obj.REJOIN_CREATION_DATE);

            if (emp_pros_obj.NEWHIRE_CREATION_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "NEWHIRE_CREATION_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "NEWHIRE_CREATION_DATE", emp_pros_obj.NEWHIRE_CREATION_DATE);

            if (emp_pros_obj.RESIGN_CREATION_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "RESIGN_CREATION_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "RESIGN_CREATION_DATE", emp_pros_obj.RESIGN_CREATION_DATE);

            try
            {
                // Executes the INSERT on the caller's transaction; a failure surfaces through
                // ErrMsg and is raised just below.
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns at most one EMPSERV row for the employee, the one with the greatest PERIOD, or
        /// an empty table when there is none. The salary columns pass through Query.Decrypt and are
        /// aliased back to their own names, so callers read NEW_SALARY, OLD_SALARY and
        /// INCREMENT_SALARY the same way whether or not encryption is on.
        /// </summary>
        public DataTable LOAD_TOP_EMPSERV_BY_EMPNO(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            String query = @"SELECT TOP 1 [EMP_NO] 
," + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + @" NEW_SALARY
 ,[EMP_STATUS] 
 ,[PERIOD] 
 ,[AGE] 
 ,[LEN_OF_SVS_YRS] 
 ,[LEN_OF_SVS_MTH] 
," + Query.Decrypt("OLD_SALARY", dbconn.IsEncrypt) + @" OLD_SALARY
," + Query.Decrypt("INCREMENT_SALARY", dbconn.IsEncrypt) + @" INCREMENT_SALARY
 ,[EFFECTIVE_DATE] 
 ,[PAYMENT_DATE] 
 ,[COST_CENTRE] 
 ,[SECTION] 
 ,[CATEGORY] 
 ,[DIVISION] 
 ,[DEPARTMENT] 
 ,[OCCUPATION] 
 ,[NVCAMT] 
 ,[ANNUALINC] 
 ,[AIPERCENT] 
 ,[NVCPERCENT] 
 ,[NVCACCUM] 
 ,[NVCMAX] 
 ,[COMPANY] 
 ,[GROSS_WAGE] 
 ,[SVC] 
 ,[SVCTOTAL] 
 ,[GRADE] 
 ,[JOB_GRADE] 
 ,[LAST_SALARY] 
 ,[LAST_INCREMENT] 
 ,[CODE] 
 ,[OLD_DIVISION] 
 ,[OLD_CATEGORY] 
 ,[OLD_DEPARTMENT] 
 ,[OLD_COMPANY] 
 ,[OLD_SECTION] 
 ,[OLD_COST_CENTRE] 
 ,[OLD_PROGRESSION] 
 ,[OLD_SCALE] 
 ,[OLD_OCCUPATION] 
 ,[OLD_GRADE] 
 ,[OLD_JOBGRADE] 
 ,[USERID] 
 ,[REJOIN_CREATION_DATE] 
 ,[NEWHIRE_CREATION_DATE] 
 ,[RESIGN_CREATION_DATE] 
 ,[id] 
 FROM EMPSERV
 WHERE EMP_NO = @EMP_NO ORDER BY PERIOD DESC";
            // The Decrypt expressions are already in the text when this rewrite runs, so an "@"
            // inside them would be rewritten too.
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO } 
            };

            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Performs the same inclusive range delete as DELETE_EMPSERV_BY_PERIOD_RANGE, taking the
        /// lower bound from obj.PERIOD, the upper bound from obj.PERIOD2 and the employee from
        /// obj.EMP_NO.
        /// </summary>
        public void DELETE_EMPSERV_PERIOD_FROM_TO_EMP_NO(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            string query = "DELETE EMPSERV WHERE PERIOD BETWEEN @PERIOD1 AND @PERIOD2 AND EMP_NO = @EMPCODE";
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO },
                { dbconn.ParamSyntax + "PERIOD1", obj.PERIOD },
                { dbconn.ParamSyntax + "PERIOD2", obj.PERIOD2 }
            };
            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Writes the termination fields to the EMPLOYEE row for obj.EMP_NO. The AGE column is
        /// filled from obj.RETIRE_AGE, and each of the three dates becomes NULL when unset.
        /// </summary>
        public void UPDATE_EMPLOYEE_BY_TERMINATION(EMPLOYEE_OBJ obj, DbConnect dbconn)
        {
            string sqlstr = @"UPDATE EMPLOYEE
 SET 
 [TERMINATION_DATE] = @TERMINATION_DATE, 
 [RETIRE_AGE_DATE] = @RETIRE_AGE_DATE, 
 [LAST_PAYMENT_DATE] = @LAST_PAYMENT_DATE, 
 [AGE] = @AGE, 
 [TERMINATION_STATUS] = @TERMINATION_STATUS 
 WHERE  [EMP_NO] = @EMP_NO ";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
               {dbconn.ParamSyntax + "AGE", obj.RETIRE_AGE} 
              ,{dbconn.ParamSyntax + "TERMINATION_STATUS", obj.TERMINATION_STATUS} 
              ,{dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO} 
            };
            // The termination, last payment and retire-age dates each get their own
            // default-to-NULL test.
            if (obj.TERMINATION_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TERMINATION_DATE);

            if (obj.LAST_PAYMENT_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.LAST_PAYMENT_DATE);

            if (obj.RETIRE_AGE_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", obj.RETIRE_AGE_DATE);

            try { dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param); if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim()); }
            catch (Exception exc) { throw exc; }
            finally { param = null; }
        }

        /// <summary>
        /// Returns the ID of the EMPLOYMT row that matches the employee, the status and the exact
        /// effective date, or 0 when nothing matches. Because the filter fixes EFFECTIVE_DATE, ID
        /// DESC decides the order: matching rows with IDs 12 and 15 return 15.
        /// </summary>
        public int LoadIDEmploymentByEmpNoStatusAndDate(EMPLOYMENT_OBJ obj, DbConnect dbconn)
        {
            string sqlstr = "";
            int result = 0;
            DataTable dt = new DataTable();
            sqlstr = @"SELECT ID 
 FROM EMPLOYMT WHERE EMP_NO = @EMP_NO AND EMPLOYMENT_STATUS=@EMPLOYMENT_STATUS AND EFFECTIVE_DATE=@EFFECTIVE_DATE ORDER BY EFFECTIVE_DATE DESC, ID DESC";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO },
                { dbconn.ParamSyntax + "EMPLOYMENT_STATUS", obj.EMPLOYMENT_STATUS },
                { dbconn.ParamSyntax + "EFFECTIVE_DATE", obj.EFFECTIVE_DATE }
            };
            DataTable dtResult = new DataTable();
            try
            {
                dbconn.FillTable(sqlstr, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
                // Only the first row's ID is read, and any further matches are ignored; result
                // stays 0 when the table is empty.
                if (dt != null)
                    if (dt.Rows.Count > 0)
                        result = Convert.ToInt32(dt.Rows[0]["ID"]);
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                param = null;
            }
            return result;
        }

        /// <summary>
        /// Uses the same filter and order as LoadIDEmploymentByEmpNoStatusAndDate, but returns
        /// every column of the top row as a table, which is empty when nothing matches.
        /// </summary>
        public DataTable LoadTopEmploymentByEmpNoStatusAndDate(EMPLOYMENT_OBJ obj, DbConnect dbconn)
        {
            string sqlstr = "";
            DataTable dt = new DataTable();
            sqlstr = @"SELECT TOP 1 * 
 FROM EMPLOYMT WHERE EMP_NO = @EMP_NO AND EMPLOYMENT_STATUS=@EMPLOYMENT_STATUS AND EFFECTIVE_DATE=@EFFECTIVE_DATE ORDER BY EFFECTIVE_DATE DESC, ID DESC";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO },
                { dbconn.ParamSyntax + "EMPLOYMENT_STATUS", obj.EMPLOYMENT_STATUS },
                { dbconn.ParamSyntax + "EFFECTIVE_DATE", obj.EFFECTIVE_DATE }
            };
            DataTable dtResult = new DataTable();
            try
            {
                dbconn.FillTable(sqlstr, dbconn.dbTrans, dt, param);
                // An error message from FillTable is raised before dt is returned, so the caller
                // never receives a partly filled table along with a silent error.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Counts the EMP_PROS rows that match all four key values exactly, so a result of 0 means
        /// the key is absent. The dates are sent as given: a default DateTime is compared as that
        /// date, and rows whose date columns are NULL never satisfy the equality tests.
        /// </summary>
        public Int32 GET_EMPPROS_BY_KEY(EMPPROS_KEY obj, DbConnect dbconn)
        {
            string sqlstr ="SELECT COUNT(EMP_NO)FROM EMP_PROS \r\n WHERE EMP_NO=@EMP_NO AND CODE=@CODE AND PROGRESSION_DATE = @PROGRESSION_DATE AND PAY_EFFECTIVE_DATE = @PAY_EFFECTIVE_DATE"; Int32 count=0;
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
               {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO} 
              ,{dbconn.ParamSyntax + "CODE", obj.CODE}
              ,{dbconn.ParamSyntax + "PROGRESSION_DATE", obj.PROGRESSION_DATE}
              ,{dbconn.ParamSyntax + "PAY_EFFECTIVE_DATE", obj.PAY_EFFECTIVE_DATE} 
            };
            try
            {
                // ExecuteScalar writes the single count into count through the ref argument.
                dbconn.ExecuteScalar(sqlstr, dbconn.dbTrans, ref count, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            // param is not reset in this method, so it still holds this call's dictionary after
            // the method returns.
            return count;
        }
    }
}
