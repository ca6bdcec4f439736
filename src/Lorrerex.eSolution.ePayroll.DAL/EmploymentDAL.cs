/*
 * Maps employment records onto the EMPLOYMT table with inserts, updates, deletes and lookups, each
 * running one SQL statement on a caller-supplied DbConnect. Every method follows the same path. It
 * writes T-SQL with @ placeholders, rewrites every @ into the connection's ParamSyntax and fills
 * the shared param dictionary with keys carrying that same prefix. It then runs the statement
 * under dbconn.dbTrans and turns a non-blank dbconn.ErrMsg into an exception. DateTime fields left
 * at default(DateTime) are sent as DBNull in most writers. Several lookups and updates take an
 * employee's current row to be the one with the latest EFFECTIVE_DATE, ties going to the highest
 * ID.
 */
using System; 
using System.Collections.Generic;
using System.Data; 
using Lorrerex.DbUtil; 
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Reads all of its input from the objects and connection passed to each method, so one
    /// instance can serve many employees; the only state it keeps is the param dictionary, which
    /// lives only for the length of one call.
    /// </summary>
    public class EmploymentDAL
    {
        /// <summary>
        /// Parameter set of the statement being run. Each method replaces it, hands it to dbconn
        /// and sets it back to null in finally, so calls on one instance must not overlap or one
        /// call would replace the other's parameters before they are used.
        /// </summary>
        private Dictionary<string, object> param;

        #region "Table Name"

        public const string tablename = "EMPLOYMT";
        #endregion

        /// <summary>
        /// Nothing to set up here: SQL text and parameters are built fresh inside every method.
        /// </summary>
        public EmploymentDAL()
        {
        }

        /// <summary>
        /// To insert default employment record
        /// </summary>
        /// <param name="employment"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public int InsertDefaultEmployment(Employment employment, DbConnect dbconn)
        {
            // Stays 0 when the insert succeeds; on failure the catch rethrows, so a caller
            // receives either 0 or an exception and never a returned 1.
            int OPID = 0;  

            #region "SQL Syntax"
            // Seeds a new employment row with a fixed set of columns; placement columns such as
            // SUBTOCCP, JOBLEVEL, SERVICE_GRADE and UNIT and the reappoint, reemploy and expiry
            // dates get no values from this insert.
            string strSql = @"INSERT INTO EMPLOYMT
        ([EMP_NO],[FESTIVAL_ADVANCE],[IS_DELETE],[RESTRAINT],[EMPLOYMENT_STATUS],
         [TENURE_SERV],[SHIFT_WORKER],[EFFECTIVE_DATE],[PROBATION_PRD],
         [NS_SERVICE],[CONFIRM_DUE_DATE],[CONFIRM_ON_DATE],[IC_CHECK_NO],[FCURR_CODE],CURR_CODE,
         [DEMERIT_INDICATOR],[LASTUPDATEDATE])
  VALUES(@EMP_NO,@FESTIVAL_ADVANCE,@IS_DELETE,@RESTRAINT, @EMPLOYMENT_STATUS, 
         @TENURE_SERV,@SHIFT_WORKER,@EFFECTIVE_DATE,@PROBATION_PRD,
         @NS_SERVICE,@CONFIRM_DUE_DATE,@CONFIRM_ON_DATE,@IC_CHECK_NO,@FCURR_CODE,@CURR_CODE,@DEMERIT_INDICATOR,@LASTUPDATEDATE)";

            // Replaces every @ in the text with the provider's parameter marker, so if ParamSyntax
            // were a colon, @EMP_NO would become :EMP_NO. The dictionary keys below are built with
            // the same prefix, so placeholder and key still match after the rewrite. The SQL text
            // must contain no @ except the placeholders.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            // Non-date values go straight into the initializer; FcurrCode is read through its
            // Value member, so it must hold a value before this call.
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "EMP_NO",employment.Employee.No},
             {dbconn.ParamSyntax + "FESTIVAL_ADVANCE", employment.Festival_advance},
             {dbconn.ParamSyntax + "IS_DELETE",  employment.Isdelete},
             {dbconn.ParamSyntax + "RESTRAINT", employment.Restraint},  
             {dbconn.ParamSyntax + "EMPLOYMENT_STATUS",  employment.Employment_status},
             {dbconn.ParamSyntax + "TENURE_SERV",   employment.Tenure_serv},
             {dbconn.ParamSyntax + "SHIFT_WORKER",  employment.Shift_worker},              
             {dbconn.ParamSyntax + "PROBATION_PRD", employment.Probation_prd},
             {dbconn.ParamSyntax + "NSS_STATUS",   employment.Nss_status},
             {dbconn.ParamSyntax + "IC_CHECK_NO",   employment.Ic_check_no},
             {dbconn.ParamSyntax + "FCURR_CODE",   employment.FcurrCode.Value},             
             {dbconn.ParamSyntax + "CURR_CODE",  employment.Curr_code},             
             {dbconn.ParamSyntax + "DEMERIT_INDICATOR",employment.Demerit_indicator},
             {dbconn.ParamSyntax + "LASTUPDATEDATE",employment.LastUpdateDate},
             {dbconn.ParamSyntax + "NS_SERVICE",   employment.Nss_status}};


            // DateTime cannot be null, so an unset date arrives as default(DateTime), which is
            // DateTime.MinValue; that case is sent as DBNull so the column stores NULL, and any
            // other date is stored as given.
            if (employment.Effective_Date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", employment.Effective_Date);
            }
           
            // Same MinValue-to-NULL rule; these keys are added after the initializer, and
            // Dictionary.Add throws if a key is already present, so a date must not also appear
            // there.
            if (employment.Confirm_due_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", employment.Confirm_due_date);
            }
            
            if (employment.Confirm_on_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", employment.Confirm_on_date);
            }
            #endregion
 
            // Success is judged by ErrMsg rather than by a return value. After trimming, any
            // remaining text becomes the message of a new Exception, while empty or
            // whitespace-only text counts as success.
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                OPID = 1;
                throw ex;
            }
            finally
            {
                // Cleared whether the statement succeeded or threw, so no parameter values stay on
                // the instance after the call.
                param = null;
            }
            return OPID;
        }

        /// <summary>
        /// To insert the employment data
        /// </summary>
        /// <param name="emptObj"></param>
        /// <param name="dbconn"></param>
        public void InsertEmployment(Employment emptObj, DbConnect dbconn)
        {
            #region "SQL Syntax"
            // Full insert of one employment row with 23 columns, adding the placement columns and
            // the reappoint, reemploy and expiry dates that the default insert leaves out;
            // SHIFT_WORKER and NS_SERVICE are not written here.
            string strSql = @"INSERT INTO EMPLOYMT( 
 [EMP_NO],
 [EMPLOYMENT_STATUS], 
 [EFFECTIVE_DATE], 
 [SUBTOCCP], 
 [JOBLEVEL], 
 [SERVICE_GRADE], 
 [UNIT], 
 [CURR_CODE], 
 [TENURE_SERV], 
 [NSS_STATUS], 
 [REAPPOINT_DATE], 
 [REEMPLOY_DATE], 
 [RESTRAINT], 
 [EXPIRY_DATE], 
 [IS_DELETE], 
 [PROBATION_PRD], 
 [CONFIRM_DUE_DATE], 
 [CONFIRM_ON_DATE], 
 [IC_CHECK_NO], 
 [FCURR_CODE], 
 [DEMERIT_INDICATOR], 
 [FESTIVAL_ADVANCE],
 [LASTUPDATEDATE])  
 VALUES ( 
@EMP_NO,
@EMPLOYMENT_STATUS, 
@EFFECTIVE_DATE, 
@SUBTOCCP, 
@JOBLEVEL, 
@SERVICE_GRADE, 
@UNIT, 
@CURR_CODE, 
@TENURE_SERV, 
@NSS_STATUS, 
@REAPPOINT_DATE, 
@REEMPLOY_DATE, 
@RESTRAINT, 
@EXPIRY_DATE, 
@IS_DELETE, 
@PROBATION_PRD, 
@CONFIRM_DUE_DATE, 
@CONFIRM_ON_DATE, 
@IC_CHECK_NO, 
@FCURR_CODE, 
@DEMERIT_INDICATOR, 
@FESTIVAL_ADVANCE,
@LASTUPDATEDATE) "
            ;
            // Same placeholder rewrite as every other method; each of the 23 rewritten
            // placeholders needs a key of the same name in the dictionary.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            // Seventeen non-date values go in the initializer and the six date columns are added
            // below, giving 23 keys for 23 placeholders; adding a column means changing the column
            // list, the VALUES list and this dictionary together.
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "EMP_NO",emptObj.Employee.No},            
             {dbconn.ParamSyntax + "IS_DELETE", emptObj.Isdelete},
             {dbconn.ParamSyntax + "RESTRAINT", emptObj.Restraint},
             {dbconn.ParamSyntax + "EMPLOYMENT_STATUS", emptObj.Employment_status},
             {dbconn.ParamSyntax + "TENURE_SERV", emptObj.Tenure_serv},             
             {dbconn.ParamSyntax + "PROBATION_PRD",emptObj.Probation_prd},
             {dbconn.ParamSyntax + "IC_CHECK_NO", emptObj.Ic_check_no},
             {dbconn.ParamSyntax + "DEMERIT_INDICATOR",emptObj.Demerit_indicator},
             {dbconn.ParamSyntax + "SUBTOCCP",   emptObj.Subtoccp},
             {dbconn.ParamSyntax + "JOBLEVEL",   emptObj.Joblevel},
             {dbconn.ParamSyntax + "SERVICE_GRADE",  emptObj.Service_grade},
             {dbconn.ParamSyntax + "UNIT",emptObj.Unit},
             {dbconn.ParamSyntax + "CURR_CODE",emptObj.Curr_code},
             {dbconn.ParamSyntax + "FCURR_CODE",   emptObj.FcurrCode.Value},
             {dbconn.ParamSyntax + "NSS_STATUS", emptObj.Nss_status},
             {dbconn.ParamSyntax + "LASTUPDATEDATE",emptObj.LastUpdateDate},
             {dbconn.ParamSyntax + "FESTIVAL_ADVANCE",emptObj.Festival_advance}};

            // All six dates follow one rule: DateTime.MinValue means not set and is stored as
            // NULL. For example, an employment with no reappointment is inserted with
            // REAPPOINT_DATE NULL, while its other dates keep their values.
            if (emptObj.Reappoint_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "REAPPOINT_DATE", DBNull.Value);
            }
            else 
            {
                param.Add(dbconn.ParamSyntax + "REAPPOINT_DATE", emptObj.Reappoint_date);
            }

            if (emptObj.Reemploy_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "REEMPLOY_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "REEMPLOY_DATE", emptObj.Reemploy_date);
            }
            
            if (emptObj.Expiry_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EXPIRY_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EXPIRY_DATE", emptObj.Expiry_date);
            }
            
            if (emptObj.Effective_Date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", emptObj.Effective_Date);
            }
            
            if (emptObj.Confirm_due_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", emptObj.Confirm_due_date);
            }
            
            if (emptObj.Confirm_on_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", emptObj.Confirm_on_date);
            }
            #endregion

            // An error reported only through ErrMsg is raised as an exception, so the caller sees
            // a failure the same way whether the provider threw or merely set the message.
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Reset in finally so the dictionary from this insert is not left on the instance
                // for the next call.
                param = null;
            }
        }

        /// <summary>
        /// Same insert as InsertEmployment with SHIFT_WORKER added, giving 24 columns, so the new
        /// row also carries emptObj.Shift_worker.
        /// </summary>
        public void InsertEmploymentFromTermination(Employment emptObj, DbConnect dbconn)
        {
            #region "SQL Syntax"
            string strSql = @"INSERT INTO EMPLOYMT( 
 [EMP_NO],
 [EMPLOYMENT_STATUS], 
 [EFFECTIVE_DATE], 
 [SUBTOCCP], 
 [JOBLEVEL], 
 [SERVICE_GRADE], 
 [UNIT], 
 [CURR_CODE], 
 [TENURE_SERV], 
 [NSS_STATUS], 
 [REAPPOINT_DATE], 
 [REEMPLOY_DATE], 
 [RESTRAINT], 
 [EXPIRY_DATE], 
 [IS_DELETE], 
 [PROBATION_PRD], 
 [CONFIRM_DUE_DATE], 
 [CONFIRM_ON_DATE], 
 [IC_CHECK_NO], 
 [FCURR_CODE], 
 [DEMERIT_INDICATOR], 
 [SHIFT_WORKER], 
 [FESTIVAL_ADVANCE], 
 [LASTUPDATEDATE])  
 VALUES ( 
@EMP_NO,
@EMPLOYMENT_STATUS, 
@EFFECTIVE_DATE, 
@SUBTOCCP, 
@JOBLEVEL, 
@SERVICE_GRADE, 
@UNIT, 
@CURR_CODE, 
@TENURE_SERV, 
@NSS_STATUS, 
@REAPPOINT_DATE, 
@REEMPLOY_DATE, 
@RESTRAINT, 
@EXPIRY_DATE, 
@IS_DELETE, 
@PROBATION_PRD, 
@CONFIRM_DUE_DATE, 
@CONFIRM_ON_DATE, 
@IC_CHECK_NO, 
@FCURR_CODE, 
@DEMERIT_INDICATOR, 
@SHIFT_WORKER, 
@FESTIVAL_ADVANCE, 
@LASTUPDATEDATE) "
            
            ;
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            // Eighteen values here plus the six dates added below fill all 24 placeholders; any
            // column added to the INSERT needs a matching key or the statement will lack a
            // parameter.
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "EMP_NO",emptObj.Employee.No},            
             {dbconn.ParamSyntax + "IS_DELETE", emptObj.Isdelete},
             {dbconn.ParamSyntax + "RESTRAINT", emptObj.Restraint},
             {dbconn.ParamSyntax + "EMPLOYMENT_STATUS", emptObj.Employment_status},
             {dbconn.ParamSyntax + "TENURE_SERV", emptObj.Tenure_serv},             
             {dbconn.ParamSyntax + "PROBATION_PRD",emptObj.Probation_prd},
             {dbconn.ParamSyntax + "IC_CHECK_NO", emptObj.Ic_check_no},
             {dbconn.ParamSyntax + "DEMERIT_INDICATOR",emptObj.Demerit_indicator},
             {dbconn.ParamSyntax + "SUBTOCCP",   emptObj.Subtoccp},
             {dbconn.ParamSyntax + "JOBLEVEL",   emptObj.Joblevel},
             {dbconn.ParamSyntax + "SERVICE_GRADE",  emptObj.Service_grade},
             {dbconn.ParamSyntax + "UNIT",emptObj.Unit},
             {dbconn.ParamSyntax + "CURR_CODE",emptObj.Curr_code},
             {dbconn.ParamSyntax + "FCURR_CODE",   emptObj.FcurrCode.Value},
             {dbconn.ParamSyntax + "NSS_STATUS", emptObj.Nss_status},
             {dbconn.ParamSyntax + "LASTUPDATEDATE",emptObj.LastUpdateDate},
             {dbconn.ParamSyntax + "SHIFT_WORKER",  emptObj.Shift_worker},
             {dbconn.ParamSyntax + "FESTIVAL_ADVANCE",emptObj.Festival_advance}};

            // Unset dates become NULL exactly as in InsertEmployment, checked one date at a time.
            if (emptObj.Reappoint_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "REAPPOINT_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "REAPPOINT_DATE", emptObj.Reappoint_date);
            }

            if (emptObj.Reemploy_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "REEMPLOY_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "REEMPLOY_DATE", emptObj.Reemploy_date);
            }

            if (emptObj.Expiry_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EXPIRY_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EXPIRY_DATE", emptObj.Expiry_date);
            }

            if (emptObj.Effective_Date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", emptObj.Effective_Date);
            }

            if (emptObj.Confirm_due_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", emptObj.Confirm_due_date);
            }

            if (emptObj.Confirm_on_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", emptObj.Confirm_on_date);
            }
            #endregion

            // Failure is detected through ErrMsg and rethrown, as in the other writers.
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// To update employment data
        /// </summary>
        /// <param name="emptObj"></param>
        /// <param name="dbconn"></param>
        public void UpdateEmployment(Employment emptObj, DbConnect dbconn)
        {
            #region "SQL Syntax"
            // Rewrites every editable column of the single row picked by ID. EMP_NO, IS_DELETE and
            // SHIFT_WORKER are not in the SET list, so this update never moves a row to another
            // employee or changes its delete flag.
            string strSql = @"UPDATE EMPLOYMT
 SET [EMPLOYMENT_STATUS] = @EMPLOYMENT_STATUS,
 [EFFECTIVE_DATE] = @EFFECTIVE_DATE,
 [SUBTOCCP] = @SUBTOCCP, 
 [JOBLEVEL] = @JOBLEVEL, 
 [SERVICE_GRADE] = @SERVICE_GRADE, 
 [UNIT] = @UNIT, 
 [CURR_CODE] = @CURR_CODE, 
 [TENURE_SERV] = @TENURE_SERV, 
 [NSS_STATUS] = @NSS_STATUS, 
 [REAPPOINT_DATE] = @REAPPOINT_DATE, 
 [REEMPLOY_DATE] = @REEMPLOY_DATE, 
 [RESTRAINT] = @RESTRAINT, 
 [EXPIRY_DATE] = @EXPIRY_DATE, 
 [PROBATION_PRD] = @PROBATION_PRD, 
 [NS_SERVICE] = @NS_SERVICE, 
 [CONFIRM_DUE_DATE] = @CONFIRM_DUE_DATE, 
 [CONFIRM_ON_DATE] = @CONFIRM_ON_DATE, 
 [IC_CHECK_NO] = @IC_CHECK_NO, 
 [FCURR_CODE] = @FCURR_CODE, 
 [DEMERIT_INDICATOR] = @DEMERIT_INDICATOR, 
 [FESTIVAL_ADVANCE] = @FESTIVAL_ADVANCE, 
 [LASTUPDATEDATE] = @LASTUPDATEDATE WHERE [ID] = @ID";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            // ID comes from emptObj.ID and is the only row filter; if it matches no row the
            // statement changes nothing and no exception is raised unless ErrMsg is set.
            param = new Dictionary<string, object>()
            {   
             {dbconn.ParamSyntax + "EMPLOYMENT_STATUS", emptObj.Employment_status},             
             {dbconn.ParamSyntax + "SUBTOCCP",          emptObj.Subtoccp},
             {dbconn.ParamSyntax + "JOBLEVEL",          emptObj.Joblevel},
             {dbconn.ParamSyntax + "SERVICE_GRADE",     emptObj.Service_grade},
             {dbconn.ParamSyntax + "UNIT",              emptObj.Unit},
             {dbconn.ParamSyntax + "CURR_CODE",         emptObj.Curr_code}, 
             {dbconn.ParamSyntax + "TENURE_SERV",       emptObj.Tenure_serv},             
             {dbconn.ParamSyntax + "NSS_STATUS",        emptObj.Nss_status},
             {dbconn.ParamSyntax + "RESTRAINT",         emptObj.Restraint},
             {dbconn.ParamSyntax + "PROBATION_PRD",     emptObj.Probation_prd},
             {dbconn.ParamSyntax + "NS_SERVICE",        emptObj.Nss_status},          
             {dbconn.ParamSyntax + "IC_CHECK_NO",       emptObj.Ic_check_no},
             {dbconn.ParamSyntax + "FCURR_CODE",        emptObj.FcurrCode.Value},
             {dbconn.ParamSyntax + "DEMERIT_INDICATOR", emptObj.Demerit_indicator},
             {dbconn.ParamSyntax + "LASTUPDATEDATE",    emptObj.LastUpdateDate},
             {dbconn.ParamSyntax + "FESTIVAL_ADVANCE",  emptObj.Festival_advance},
             {dbconn.ParamSyntax + "ID",                emptObj.ID}}; 
                 

            // Dates unset in the object are written as NULL, so this update erases a stored date
            // rather than keeping it; callers must load the existing dates into emptObj first if
            // they are to survive.
            if (emptObj.Reappoint_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "REAPPOINT_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "REAPPOINT_DATE", emptObj.Reappoint_date);
            }

            if (emptObj.Reemploy_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "REEMPLOY_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "REEMPLOY_DATE", emptObj.Reemploy_date);
            }

            if (emptObj.Expiry_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EXPIRY_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EXPIRY_DATE", emptObj.Expiry_date);
            }
            
            if (emptObj.Effective_Date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", emptObj.Effective_Date);
            }
            
            if (emptObj.Confirm_due_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", emptObj.Confirm_due_date);
            }

            if (emptObj.Confirm_on_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", emptObj.Confirm_on_date);
            }
            #endregion

            // Runs under the connection's transaction like every other statement in this class.
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// To update default employment settings
        /// </summary>
        /// <param name="empt"></param>
        /// <param name="dbconn"></param>
        public void UpdateDefaultSetting(Employment empt, DbConnect dbconn)
        {
            #region "SQL Syntax"
            // Touches only the default-setting columns; the WHERE clause is appended next
            // according to the employment status.
            string strSql = @"UPDATE EMPLOYMT
 SET [IS_DELETE] = @IS_DELETE,
  [PROBATION_PRD] = @PROBATION_PRD,
  [CONFIRM_DUE_DATE] = @CONFIRM_DUE_DATE,
  [CONFIRM_ON_DATE]= @CONFIRM_ON_DATE,
  [EFFECTIVE_DATE] = @EFFECTIVE_DATE,
  [IC_CHECK_NO] = @IC_CHECK_NO,
  [LASTUPDATEDATE] = @LASTUPDATEDATE";

            // With status 'AC', every row of the employee with status 'AC' is updated, however
            // many there are. Any other status, null included, updates only the employee's latest
            // row: highest EFFECTIVE_DATE, ties broken by highest ID. For example, rows with IDs 5
            // and 7 on the same date resolve to 7. The C# comparison is exact, so 'ac' takes the
            // second path.
            if (empt.Employment_status == "AC")
                strSql += @" WHERE  [EMP_NO] = @EMP_NO AND EMPLOYMENT_STATUS = 'AC' ";
            else
                strSql += @" WHERE ID =(SELECT TOP 1 (ID) FROM EMPLOYMT WHERE EMP_NO = @EMP_NO ORDER BY EFFECTIVE_DATE DESC, ID DESC)";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            // EMP_NO serves both WHERE forms; the status is not a parameter here because the 'AC'
            // branch compares against a literal.
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "IS_DELETE", empt.Isdelete},
             {dbconn.ParamSyntax + "PROBATION_PRD", empt.Probation_prd},             
             {dbconn.ParamSyntax + "IC_CHECK_NO", empt.Ic_check_no},
             {dbconn.ParamSyntax + "LASTUPDATEDATE", empt.LastUpdateDate},
             {dbconn.ParamSyntax + "EMP_NO", empt.Employee.No}};

            // Dates follow the MinValue-to-NULL rule, so clearing a date in empt clears it on
            // every row the WHERE clause selects.
            if (empt.Confirm_due_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE",DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", empt.Confirm_due_date);
            }
            
            if (empt.Confirm_on_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE",DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", empt.Confirm_on_date);
            }
            
            if (empt.Effective_Date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", empt.Effective_Date);
            }
            #endregion

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// To update effective date and confirm on date
        /// </summary>
        /// <param name="empt"></param>
        /// <param name="dbconn"></param>
        public void UpdateEffectiveDateAndConfirmOnDate(Employment empt, DbConnect dbconn)
        {
            #region "SQL Syntax"
            // Updates every row of the employee whose status equals empt.Employment_status, not
            // only the latest one; with no matching row nothing changes.
            string strSql = @"UPDATE EMPLOYMT
  SET [EFFECTIVE_DATE] = @EFFECTIVE_DATE,[CONFIRM_ON_DATE]=@CONFIRM_ON_DATE
   WHERE  [EMP_NO] = @EMP_NO AND EMPLOYMENT_STATUS = @EMPLOYMENTSTATUS";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            // EFFECTIVE_DATE is bound as given, without the DBNull substitution used for
            // CONFIRM_ON_DATE below, so callers supply a set date. The key EMPLOYMENTSTATUS has no
            // underscore, matching its placeholder; the two must stay spelled alike.
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "EFFECTIVE_DATE", empt.Effective_Date},
             {dbconn.ParamSyntax + "EMPLOYMENTSTATUS", empt.Employment_status},
             {dbconn.ParamSyntax + "EMP_NO", empt.Employee.No}};
            
            if (empt.Confirm_on_date == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE",DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", empt.Confirm_on_date);
            }
            #endregion

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// To update effective date
        /// </summary>
        /// <param name="empt"></param>
        /// <param name="dbconn"></param>
        public void UpdateEffectiveDate(Employment empt, DbConnect dbconn)
        {
            #region "SQL Syntax"
            // Same row selection as UpdateEffectiveDateAndConfirmOnDate, by employee and status,
            // but only the effective date changes.
            string strSql = @"UPDATE EMPLOYMT
  SET [EFFECTIVE_DATE] = @EFFECTIVE_DATE
   WHERE  [EMP_NO] = @EMP_NO AND EMPLOYMENT_STATUS = @EMPLOYMENTSTATUS";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            // The date goes in as given, so an unset value is sent as DateTime.MinValue rather
            // than NULL; callers pass a set date.
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "EFFECTIVE_DATE", empt.Effective_Date},
             {dbconn.ParamSyntax + "EMPLOYMENTSTATUS", empt.Employment_status},
             {dbconn.ParamSyntax + "EMP_NO", empt.Employee.No}};
            #endregion

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Sets FESTIVAL_ADVANCE on every EMPLOYMT row of the employee, older rows included, since
        /// EMP_NO is the only filter.
        /// </summary>
        public void UpdateFestivalAdvancedByEmpNo(Employment empt, DbConnect dbconn)
        {
            #region "SQL Syntax"
            string strSql = @"UPDATE EMPLOYMT
  SET [FESTIVAL_ADVANCE] = @FESTIVAL_ADVANCE
   WHERE  [EMP_NO] = @EMP_NO ";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "FESTIVAL_ADVANCE", empt.Festival_advance},
             {dbconn.ParamSyntax + "EMP_NO", empt.Employee.No}};
            #endregion

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Deletes by status and effective date alone; no EMP_NO condition is applied, so matching
        /// rows of every employee are removed. An equality test never matches NULL, so rows with a
        /// NULL EFFECTIVE_DATE are not deleted here.
        /// </summary>
        public void DeleteEmploymentByEffectiveDateAndCode(Employment empt, DbConnect dbconn)
        {
            #region "SQL Syntax"
            // DELETE without FROM is the T-SQL short form of DELETE FROM [EMPLOYMT].
            string strSql = @"DELETE [EMPLOYMT] WHERE [EMPLOYMENT_STATUS] = @EMPLOYMENT_STATUS AND [EFFECTIVE_DATE]=@EFFECTIVE_DATE";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "EMPLOYMENT_STATUS", empt.Employment_status},
             {dbconn.ParamSyntax + "EFFECTIVE_DATE", empt.Effective_Date}};
            #endregion

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Removes only the row whose ID equals empobj.ID; an unmatched ID deletes nothing and
        /// raises no error unless ErrMsg is set.
        /// </summary>
        public void DeleteByID(Employment empobj, DbConnect dbconn)
        {
            #region "SQL Syntax"
            string strSql = @"DELETE
FROM EMPLOYMT
WHERE
[ID] = @ID";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            param = new Dictionary<string, object>(){{dbconn.ParamSyntax + "ID", empobj.ID}};
            #endregion

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Removes the employee's most recent row whose status is 'TD' or 'RE', chosen by
        /// EFFECTIVE_DATE and then ID, both descending.
        /// </summary>
        public void DeleteFromTermination(Employment emptobj, DbConnect dbconn)
        {
            #region "SQL Syntax"
            // Deleting through the TOP 1 CTE deletes the underlying EMPLOYMT row, so exactly one
            // row goes. Older 'TD' or 'RE' rows and rows with other statuses stay, and if the
            // employee has no such row nothing is deleted.
            string strSql = @"WITH EMPT AS 
 ( 
 SELECT TOP 1 * 
 FROM  EMPLOYMT WHERE EMP_NO = @EMP_NO AND (EMPLOYMENT_STATUS = @EMPLOYMENT_STATUS1 OR EMPLOYMENT_STATUS = @EMPLOYMENT_STATUS2) ORDER BY EFFECTIVE_DATE DESC, ID DESC
 )
 DELETE 
 FROM EMPT ";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            // Both statuses are fixed here rather than taken from emptobj, so only
            // emptobj.Employee.No decides which row is removed.
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "EMP_NO",emptobj.Employee.No},
             {dbconn.ParamSyntax + "EMPLOYMENT_STATUS1","TD"},
             {dbconn.ParamSyntax + "EMPLOYMENT_STATUS2","RE"}};
            #endregion

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// To Get Tenure Service By employee No.
        /// </summary>
        /// <param name="empno"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable GetTenureServiceByEmpNo(Employee empno, DbConnect dbconn)
        {
            // Filled by FillTable below and returned as is; an employee with no EMPLOYMT rows
            // gives a table with zero rows.
            DataTable dt = new DataTable();

            #region "SQL Syntax"
            // Reads TENURE_SERV from the latest row only, using the same EFFECTIVE_DATE-then-ID
            // ordering that defines the current record elsewhere in this class.
            string strQuery = @" SELECT 
TOP 1 TENURE_SERV
FROM EMPLOYMT
WHERE EMP_NO=@EMP_NO ORDER BY EFFECTIVE_DATE DESC, ID DESC";

            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            // Takes an Employee directly, so its No is read without going through an Employment's
            // Employee property.
            param = new Dictionary<string, object>(){{dbconn.ParamSyntax + "EMP_NO", empno.No}};
            #endregion

            try
            {
                dbconn.FillTable(strQuery, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch(Exception ex)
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
        /// Counts the employee's rows matching both status and effective date; a result above 0
        /// means a row with this combination already exists.
        /// </summary>
        public int GetCountByEmpNo(Employment empt, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            #region "SQL Syntax"
            // MY_ROWCOUNT names the COUNT(*) column so it can be read by name below.
            string strQuery = "SELECT COUNT(*)MY_ROWCOUNT FROM EMPLOYMT WHERE EMP_NO = @EMP_NO AND [EMPLOYMENT_STATUS] = @EMPLOYMENT_STATUS AND [EFFECTIVE_DATE]=@EFFECTIVE_DATE";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            param = new Dictionary<string, object>()
            {{dbconn.ParamSyntax + "EMP_NO", empt.Employee.No},
             {dbconn.ParamSyntax + "EMPLOYMENT_STATUS", empt.Employment_status},
             {dbconn.ParamSyntax + "EFFECTIVE_DATE", empt.Effective_Date}};
            #endregion

            try
            {
                dbconn.FillTable(strQuery, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                // COUNT(*) without GROUP BY yields exactly one row, so the fallback to 0 applies
                // only when FillTable leaves the table empty; otherwise Convert.ToInt32 turns the
                // count, for example 2, into the int 2.
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        return Convert.ToInt32(dt.Rows[0]["MY_ROWCOUNT"]);
                    }
                }
                return 0;
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Maps a short code to an EMPLOYMT column name. The code is upper-cased first, so 'ten',
        /// 'Ten' and 'TEN' all give TENURE_SERV, and any other code gives an empty string. The code
        /// must not be null, since ToUpper is called on it.
        /// </summary>
        public static string GetFieldNamebyCode(string code)
        {
            string fld = "";

            if (code.ToUpper() == "TEN")
            {
                fld = "TENURE_SERV";
            }

            return fld;
        }

        public int LoadLatestRecordByEffectiveDate(Employment empt, DbConnect dbconn)
        {
            // Starts at 0 and is filled through ExecuteScalar's ref argument with the ID of the
            // employee's latest row, the same row that UpdateDefaultSetting targets for non-'AC'
            // statuses; 0 comes back whenever ExecuteScalar writes nothing into it.
            int id = 0;

            #region "SQL Syntax"
            string strQuery = "SELECT TOP 1 ID FROM EMPLOYMT WHERE EMP_NO=@EMP_NO ORDER BY EFFECTIVE_DATE DESC, ID DESC";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            param = new Dictionary<string, object>() {{dbconn.ParamSyntax + "EMP_NO", empt.Employee.No}};
            #endregion

            try
            {
                dbconn.ExecuteScalar(strQuery, dbconn.dbTrans, ref id, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return id;
        }

        /// <summary>
        /// Returns the same count as GetCountByEmpNo, read as a scalar instead of through a
        /// DataTable; the variable named id holds that count, not a row ID.
        /// </summary>
        public int LoadByEmpStatusAndEffDate(Employment empt, DbConnect dbconn)
        {
            int id = 0;

            #region "SQL Syntax"
            string strQuery = "SELECT COUNT(*) FROM [EMPLOYMT] WHERE [EMPLOYMENT_STATUS] = @EMPLOYMENT_STATUS AND [EFFECTIVE_DATE]=@EFFECTIVE_DATE AND EMP_NO=@EMP_NO";
            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "EMPLOYMENT_STATUS", empt.Employment_status},
             {dbconn.ParamSyntax + "EFFECTIVE_DATE", empt.Effective_Date},
             {dbconn.ParamSyntax + "EMP_NO", empt.Employee.No}};
            #endregion

            try
            {
                // The count lands in id through the ref argument, so the result is an int even
                // though the SQL returns a single COUNT(*) value.
                dbconn.ExecuteScalar(strQuery, dbconn.dbTrans, ref id, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return id;
        }

        /// <summary>
        /// Returns every employment row of one employee joined with EMPLOYEE fields such as DOB,
        /// HIRED_DATE and PAY_TYPE, newest first.
        /// </summary>
        public IDataReader LoadEmploymentByEmpNo(Employment empt,DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            #region "SQL Syntax"
            // The comma join with E.EMP_NO = ET.EMP_NO works as an inner join, so rows come back
            // only when a matching EMPLOYEE row exists. An employee with several EMPLOYMT rows
            // gets one result row for each of them, with the EMPLOYEE columns repeated.
            string strQuery = @"SELECT ET.IC_CHECK_NO,E.DOB, E.HIRED_DATE,E.RETIRE_AGE,ET.EMPLOYMENT_STATUS, ET.FCURR_CODE,E.RETIRE_AGE_DATE,
 E.NOTICE_PRD, ET.PROBATION_PRD, ET.NS_SERVICE,ET.CONFIRM_ON_DATE, ET.CONFIRM_DUE_DATE,
 ET.ID, ET.SUBTOCCP, ET.JOBLEVEL, ET.SERVICE_GRADE, ET.UNIT, ET.CURR_CODE, ET.TENURE_SERV,
 ET.EXPIRY_DATE, ET.REAPPOINT_DATE, ET.REEMPLOY_DATE, ET.FESTIVAL_ADVANCE, ET.RESTRAINT,
 ET.NSS_STATUS, ET.EMP_NO,ET.EMPLOYMENT_STATUS, ET.EFFECTIVE_DATE,  ET.DEMERIT_INDICATOR, E.PAY_TYPE
 FROM EMPLOYMT ET, EMPLOYEE E
 WHERE E.EMP_NO = ET.EMP_NO AND ET.EMP_NO = @EMP_NO ORDER BY ET.EFFECTIVE_DATE DESC, ET.ID DESC";

            strQuery = strQuery.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            param = new Dictionary<string, object>() {{dbconn.ParamSyntax + "EMP_NO", empt.Employee.No}};
            #endregion

            try
            {
                dbconn.FillTable(strQuery, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            // The reader runs over the in-memory DataTable through CreateDataReader, so the query
            // has already finished before the caller reads; the first row read is the latest
            // record.
            return dt.CreateDataReader();
        }

        /// <summary>
        /// To update employment misc data 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dbconn"></param>
        public void UpdateEmpMiscEmploymentData(Employment obj, DbConnect dbconn)
        {
            #region "SQL Syntax"
            // Writes UNION_JOIN and UNION_LEFT onto every EMPLOYMT row of the employee, since
            // EMP_NO is the only filter.
            string strSql =  @" UPDATE EMPLOYMT 
 SET    [UNION_JOIN] = @UNION_JOIN, 
        [UNION_LEFT] = @UNION_LEFT 
  WHERE  [EMP_NO] = @EMP_NO  ";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
                    param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "EMP_NO", obj.Employee.No}};
            
            // Unset dates become NULL, so an object with both dates unset clears both columns on
            // all of the employee's rows.
            if (obj.UNION_JOIN == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "UNION_JOIN", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "UNION_JOIN", obj.UNION_JOIN);
            }
            
            if (obj.UNION_LEFT == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "UNION_LEFT", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "UNION_LEFT", obj.UNION_LEFT);
            }
            #endregion

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Copies SHIFTWORKER and STATE from a LeaveBenefitScheme onto every EMPLOYMT row of the
        /// employee, filtered only by EMP_NO.
        /// </summary>
        public void UpdateLeaveScheme(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            #region "SQL Syntax"
            string strSql =  @"UPDATE EMPLOYMT
 SET    [SHIFT_WORKER] = @SHIFT_WORKER,
        [STATE] = @STATE
 WHERE  [EMP_NO] = @EMP_NO";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "SHIFT_WORKER", obj.SHIFTWORKER},
             {dbconn.ParamSyntax + "STATE", obj.STATE},
             {dbconn.ParamSyntax + "EMP_NO", obj.Employee.No}};

            if (obj.LV_EFF_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CHANGE_DATE", DBNull.Value);
            }
            else 
            {
                param.Add(dbconn.ParamSyntax + "CHANGE_DATE", obj.LV_EFF_DATE);
            }
            #endregion

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Returns the whole current row, all columns, in a DataTable, using the latest
        /// EFFECTIVE_DATE and then the highest ID; the table has zero rows if the employee has
        /// none.
        /// </summary>
        public DataTable LoadLatestRecordByEmpNoOrderByEffDateAndID(Employment obj, DbConnect dbconn)
        {
            String strSql = "";
            DataTable dt = new DataTable();

            #region "SQL Syntax"
            strSql = "SELECT TOP 1 * FROM EMPLOYMT WHERE EMP_NO = @EMP_NO ORDER BY EFFECTIVE_DATE DESC, ID DESC";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            param = new Dictionary<string, object>(){{dbconn.ParamSyntax + "EMP_NO", obj.Employee.No}};
            #endregion

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);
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
        /// To get the latest confirm on date for Active status
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable GetLatestActiveConfirmOnDate(Employment obj, DbConnect dbconn)
        {
            String strSql = "";
            DataTable dt = new DataTable();

            #region "SQL Syntax"
            // Orders by CONFIRM_ON_DATE rather than EFFECTIVE_DATE, so among 'AC' rows it picks
            // the latest confirmation date. SQL Server sorts NULL last in descending order, so a
            // NULL comes back only when every 'AC' row lacks a confirmation date.
            strSql = "SELECT top 1 CONFIRM_ON_DATE FROM EMPLOYMT WHERE EMP_NO = @EMP_NO  AND EMPLOYMENT_STATUS ='AC' ORDER BY EMPLOYMT.CONFIRM_ON_DATE DESC, ID DESC ";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            param = new Dictionary<string, object>(){{dbconn.ParamSyntax + "EMP_NO", obj.Employee.No}};
            #endregion

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);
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

        #region External Employment

        /// <summary>
        /// Seeds a default employment row from an EmsDetailsEmploymentItem in the same way as
        /// InsertDefaultEmployment but with 16 columns and no CURR_CODE; it returns 0 on success
        /// and otherwise rethrows.
        /// </summary>
        public int InsertDefaultEmploymentDB(EmsDetailsEmploymentItem employment, DbConnect dbconn)
        {
            int OPID = 0;

            #region "SQL Syntax"
            string strSql = @"INSERT INTO EMPLOYMT
        ([EMP_NO],[FESTIVAL_ADVANCE],[IS_DELETE],[RESTRAINT],[EMPLOYMENT_STATUS],
         [TENURE_SERV],[SHIFT_WORKER],[EFFECTIVE_DATE],[PROBATION_PRD],
         [NS_SERVICE],[CONFIRM_DUE_DATE],[CONFIRM_ON_DATE],[IC_CHECK_NO],[FCURR_CODE],
         [DEMERIT_INDICATOR],[LASTUPDATEDATE] )
  VALUES(@EMP_NO,@FESTIVAL_ADVANCE,@IS_DELETE,@RESTRAINT, @EMPLOYMENT_STATUS, 
         @TENURE_SERV,@SHIFT_WORKER,@EFFECTIVE_DATE,@PROBATION_PRD,
         @NS_SERVICE,@CONFIRM_DUE_DATE,@CONFIRM_ON_DATE,@IC_CHECK_NO,@FCURR_CODE,@DEMERIT_INDICATOR,@LASTUPDATEDATE)";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            #endregion

            #region "Parameters"
            // FESTIVAL_ADVANCE is bound to a constant rather than an item field, and FcurrCode is
            // passed as it stands instead of through a Value member as in InsertDefaultEmployment.
            param = new Dictionary<string, object>()
            {
             {dbconn.ParamSyntax + "EMP_NO",           employment.EmpNo},
             {dbconn.ParamSyntax + "FESTIVAL_ADVANCE", ""},
             {dbconn.ParamSyntax + "IS_DELETE",        employment.IsDelete},
             {dbconn.ParamSyntax + "RESTRAINT",        employment.Restraint},
             {dbconn.ParamSyntax + "EMPLOYMENT_STATUS",employment.EmploymentStatus},
             {dbconn.ParamSyntax + "TENURE_SERV",      employment.TenureServ},
             {dbconn.ParamSyntax + "SHIFT_WORKER",     employment.ShiftWorker},
             {dbconn.ParamSyntax + "PROBATION_PRD",    employment.ProbationPeriod},
             {dbconn.ParamSyntax + "NSS_STATUS",       employment.NssStatus},
             {dbconn.ParamSyntax + "IC_CHECK_NO",      employment.IcCheckNo},
             {dbconn.ParamSyntax + "FCURR_CODE",       employment.FcurrCode},
             {dbconn.ParamSyntax + "DEMERIT_INDICATOR",employment.DemeritIndicator},
             {dbconn.ParamSyntax + "LASTUPDATEDATE",   employment.LastUpdateDate},
             {dbconn.ParamSyntax + "NS_SERVICE",       employment.NationalService}                                     
            };


            // The three dates follow the MinValue-to-NULL rule used throughout this class.
            if (employment.EffectiveDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", employment.EffectiveDate);
            }

            if (employment.ConfirmDueDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", employment.ConfirmDueDate);
            }

            if (employment.ConfirmOnDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", employment.ConfirmOnDate);
            }
            #endregion

            // A non-blank ErrMsg becomes an exception and is rethrown, so a returned value is
            // always 0.
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                OPID = 1;
                throw ex;
            }
            finally
            {
                param = null;
            }
            return OPID;
        }

        #endregion
    }
}
