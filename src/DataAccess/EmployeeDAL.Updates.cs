/*
 * Reads and writes single rows of the EMPLOYEE table, each method taking an Employee or
 * LeaveBenefitScheme and an open DbConnect. Each SQL text is written with "@" placeholders that
 * are rewritten to dbconn.ParamSyntax. The matching values go into the instance field param, which
 * each method replaces on entry and sets to null in its finally block. Statements run on
 * dbconn.dbTrans, so they join whatever transaction the caller holds, and failure is caught both
 * as an exception and as a non-empty dbconn.ErrMsg. Just LoadDataForCasualPay and
 * LoadEmployeeInformationForExistRecord call TransRollback when they fail; the other methods
 * rethrow and leave rollback to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        #region Update Payroll - Employee & employment
        /// <summary>
        /// Writes probation, national service, retirement, confirmation, status and currency fields
        /// for the row whose EMP_NO is obj.No. obj.Employment must be set, since four values are
        /// read from it. No row count is checked, so an unknown EMP_NO changes nothing and raises
        /// no error.
        /// </summary>
        public void UpdateEmployeeByEmployment(Employee obj, DbConnect dbconn)
        {
            // The Replace turns every "@" in the text into dbconn.ParamSyntax, so the SQL must
            // hold no other "@" character. With a ParamSyntax of ":", for example, the clause
            // becomes "EMP_NO = :EMP_NO", which matches the key ParamSyntax + "EMP_NO" built
            // below.
            string strSQL = @"
 UPDATE EMPLOYEE
 SET  [PROBATION_PRD] = @PROBATION_PRD,
      [NS_SERVICE] = @NS_SERVICE,
      [RETIRE_AGE_DATE] = @RETIRE_AGE_DATE,
      [RETIRE_AGE] = @RETIRE_AGE,
      [IC_CHECK_NO] = @IC_CHECK_NO,
      [TERMINATION_STATUS] = @TERMINATION_STATUS,
      [FCURR_CODE] = @FCURR_CODE,
      [CONFIRM_DUE_DATE] = @CONFIRM_DUE_DATE,
      [CONFIRM_ON_DATE] = @CONFIRM_ON_DATE,
      [LASTUPDATEDATE] = @LASTUPDATEDATE
 WHERE  EMP_NO = @EMP_NO "; strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            // Keys must equal the rewritten placeholders exactly. The three date parameters are
            // missing here because each value is chosen by a check below.
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PROBATION_PRD", obj.Probation_period },
                { dbconn.ParamSyntax + "NS_SERVICE", obj.Employment.Nss_status },
                { dbconn.ParamSyntax + "RETIRE_AGE", obj.Retired_age },
                { dbconn.ParamSyntax + "IC_CHECK_NO", obj.Ic_check_no },
                { dbconn.ParamSyntax + "TERMINATION_STATUS", obj.Employment.Employment_status },
                { dbconn.ParamSyntax + "FCURR_CODE", obj.Employment.FcurrCode.Value },
                { dbconn.ParamSyntax + "LASTUPDATEDATE", obj.Employment.LastUpdateDate },
                { dbconn.ParamSyntax + "EMP_NO", obj.No }
            };
            // DateTime.MinValue marks "no date" and is sent as DBNull, so the column becomes NULL
            // rather than holding the minimum date; any other value is written as given.
            if (obj.Retired_age_date == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", obj.Retired_age_date); }
            if (obj.Confirm_due_date == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", obj.Confirm_due_date); }
            if (obj.Confirm_on_date == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", obj.Confirm_on_date); }
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

                // Failure can come back through ErrMsg instead of an exception, so a message that
                // is non-empty after trimming is turned into an exception here. ErrMsg must not be
                // null, because Trim is called on it.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
        /// <summary>
        /// Returns the semi-month flag, pay type, worker type, section and company for obj.No. A
        /// number with no row gives an empty table, not an error. On any failure it rolls back
        /// dbconn's transaction before rethrowing, so earlier work in that transaction is undone
        /// too.
        /// </summary>
        public DataTable LoadDataForCasualPay(Employee obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSQLTemp = " SELECT IS_SEMI_MTH,PAY_TYPE,WORKER_TYPE,SECTION_CODE,COMPANY_CODE FROM EMPLOYEE WHERE EMP_NO = @EMP_NO"; strSQLTemp = strSQLTemp.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMP_NO", obj.No } };
            try
            {
                // This FillTable overload takes dt by ref.
                dbconn.FillTable(strSQLTemp, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { dbconn.TransRollback(); throw ex; }
            finally { param = null; }
            return dt;
        }
        /// <summary>
        /// Updates voluntary-fund, category, fund-class, service, point and location fields for
        /// obj.No. obj.LocationCode must be non-null, since its Value is read.
        /// </summary>
        public void UpdateEmpMiscEmployeeData(Employee obj, DbConnect dbconn)
        {
            string strSQL = @" UPDATE EMPLOYEE 
 SET    [VOLNTRY_DESC] = @VOLNTRY_DESC, 
        [ER_VOLNTRY_FUND] = @ER_VOLNTRY_FUND, 
        [EE_VOLNTRY_FUND] = @EE_VOLNTRY_FUND, 
        [CATEGORY] = @CATEGORY, 
        [NK_NO] = @NK_NO,  
        [FUND_CLASS] = @FUND_CLASS,  
        [IS_SOCSO_OLD] = @IS_SOCSO_OLD,  
        [SERVICE_CODE] = @SERVICE_CODE,  
        [SVS_PERIOD] = @SVS_PERIOD,  
        [SVS_PERCENT] = @SVS_PERCENT,  
        [CVP_SCHEME] = @CVP_SCHEME,  
        [CORPID] = @CORPID,  
        [SERVICE_POINT] = @SERVICE_POINT,  
        [POINT_AMT] = @POINT_AMT,  
        [INC_DATE] = @INC_DATE, 
        [TOTAL_SERVAMT] = @TOTAL_SERVAMT,  
        [LOCATION_CODE] = @LOCATION_CODE 
  WHERE  [EMP_NO] = @EMP_NO  "; strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "VOLNTRY_DESC", obj.VOLNTRY_DESC },
                { dbconn.ParamSyntax + "ER_VOLNTRY_FUND", obj.ER_VOLNTRY_FUND },
                { dbconn.ParamSyntax + "EE_VOLNTRY_FUND", obj.EE_VOLNTRY_FUND },
                { dbconn.ParamSyntax + "CATEGORY", obj.CATEGORY },
                { dbconn.ParamSyntax + "NK_NO", obj.Nk_no },
                { dbconn.ParamSyntax + "FUND_CLASS", obj.Fund_class },
                { dbconn.ParamSyntax + "IS_SOCSO_OLD", obj.IS_SOCSO_OLD },
                { dbconn.ParamSyntax + "SERVICE_CODE", obj.SERVICE_CODE },
                { dbconn.ParamSyntax + "SVS_PERIOD", obj.SVS_PERIOD },
                { dbconn.ParamSyntax + "SVS_PERCENT", obj.SVS_PERCENT },
                { dbconn.ParamSyntax + "CVP_SCHEME", obj.CVP_SCHEME },
                { dbconn.ParamSyntax + "CORPID", obj.CORPID },
                { dbconn.ParamSyntax + "SERVICE_POINT", obj.SERVICE_POINT },
                { dbconn.ParamSyntax + "POINT_AMT", obj.POINT_AMT },
                { dbconn.ParamSyntax + "TOTAL_SERVAMT", obj.TOTAL_SERVAMT },
                { dbconn.ParamSyntax + "LOCATION_CODE", obj.LocationCode.Value },
                { dbconn.ParamSyntax + "EMP_NO", obj.No }
                };
            // INC_DATE follows the same MinValue-to-NULL rule as the other optional dates.
            if (obj.INC_DATE == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "INC_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "INC_DATE", obj.INC_DATE); }
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
        #endregion

        #region GL_FULLTIME    
        /// <summary>
        /// Runs the stored procedure GL_FULLTIME_SELECT_EMPLOYEE and returns its result set in dt.
        /// The filter values come from reportUtil, period, cycle and query, and the procedure
        /// decides how to apply them. Unlike the other methods, this call passes no dbTrans.
        /// </summary>
        public DataTable getGL_Employee(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // These keys name stored-procedure parameters rather than placeholders in SQL text, so
            // no Replace step is needed. The names must match the procedure's own parameter names.
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "FROMTOSQL", reportUtil.EmpNo },
                { dbconn.ParamSyntax + "Period", period.Value },
                { dbconn.ParamSyntax + "Cycle", cycle.sCycle },
                { dbconn.ParamSyntax + "XQUERY", query.XQuery },
                { dbconn.ParamSyntax + "UQUERY", query.UQuery },
                { dbconn.ParamSyntax + "COMPANY", reportUtil.Company },
                { dbconn.ParamSyntax + "DEPARTMENT", reportUtil.DepFrom }
            };
            try { dbconn.ExecuteStoredProcedure("GL_FULLTIME_SELECT_EMPLOYEE", dt, param); }
            catch (Exception ex) { throw ex; }
            // The ErrMsg check sits after the try because the catch only rethrows, so it is
            // reached only when the call did not throw.
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                throw new Exception(dbconn.ErrMsg.Trim());
            return dt;
        }
        #endregion
      
        /// <summary>
        /// Sets the new leave scheme, stores the previous one and sets CHANGE_DATE from
        /// LV_EFF_DATE, for the employee obj.Employee.No. obj.Employee must be set.
        /// </summary>
        public void UpdateLeaveScheme(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            // The one @OLD_LV_SCHEME placeholder appears twice, so the OLD_LV_SCHEME and
            // OLD_LVSCHEME columns both take the same value from a single dictionary entry.
            string strSQL = @"UPDATE EMPLOYEE
 SET    [LEAVE_SCHEME] = @LEAVE_SCHEME,
        [OLD_LV_SCHEME] = @OLD_LV_SCHEME,
        [CHANGE_DATE] = @CHANGE_DATE,
        [OLD_LVSCHEME] = @OLD_LV_SCHEME
 WHERE  [EMP_NO] = @EMP_NO"; strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "LEAVE_SCHEME", obj.LEAVE_SCHEME },
                { dbconn.ParamSyntax + "OLD_LV_SCHEME", obj.OLD_LV_SCHEME },
                { dbconn.ParamSyntax + "EMP_NO", obj.Employee.No }
            };
            // An LV_EFF_DATE of MinValue writes NULL to CHANGE_DATE and overwrites any stored
            // date. UpdateLeaveSchemeNoChangeDate keeps the stored date instead.
            if (obj.LV_EFF_DATE == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "CHANGE_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "CHANGE_DATE", obj.LV_EFF_DATE); }
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }         
        /// <summary>
        /// Same scheme update as UpdateLeaveScheme, but CHANGE_DATE is left untouched and
        /// LV_EFF_DATE is never read.
        /// </summary>
        public void UpdateLeaveSchemeNoChangeDate(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string strSQL = @"UPDATE EMPLOYEE
 SET    [LEAVE_SCHEME] = @LEAVE_SCHEME,
        [OLD_LV_SCHEME] = @OLD_LV_SCHEME,
        [OLD_LVSCHEME] = @OLD_LV_SCHEME
 WHERE  [EMP_NO] = @EMP_NO"; strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "LEAVE_SCHEME", obj.LEAVE_SCHEME },
                { dbconn.ParamSyntax + "OLD_LV_SCHEME", obj.OLD_LV_SCHEME },
                { dbconn.ParamSyntax + "EMP_NO", obj.Employee.No }
                };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }    
      
        /// <summary>
        /// Sets the new benefit scheme, the previous scheme and the effective date BF_EFF_DATE for
        /// obj.Employee.No.
        /// </summary>
        public void UpdateBenefitScheme(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string strSQL = @"UPDATE EMPLOYEE
 SET    [BENEFIT_SCHEME] = @BENEFIT_SCHEME,
        [OLD_BF_SCHEME] = @OLD_BF_SCHEME,
        [BF_EFF_DATE] = @BF_EFF_DATE
 WHERE  [EMP_NO] = @EMP_NO"; strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "BENEFIT_SCHEME", obj.BENEFIT_SCHEME },
                { dbconn.ParamSyntax + "OLD_BF_SCHEME", obj.OLD_BF_SCHEME },
                { dbconn.ParamSyntax + "EMP_NO", obj.Employee.No }
            };
            // A MinValue BF_EFF_DATE clears the stored effective date to NULL.
            if (obj.BF_EFF_DATE == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "BF_EFF_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "BF_EFF_DATE", obj.BF_EFF_DATE); }
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }  
        
        #region Import HR to Payroll - Validation for Employment
        /// <summary>
        /// Reads at most one row for obj.No by joining EMPLOYEE, EMP_PROS and Companies. ORDER BY
        /// CAREERID DESC with TOP 1 picks the EMP_PROS record with the highest CAREERID. When no
        /// EMP_PROS row has a COMPANYCODE found in Companies, the table is empty. Failure rolls
        /// back the transaction before rethrowing.
        /// </summary>
        public DataTable LoadEmployeeInformationForExistRecord(Employee obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The EMP_TYPE column appears only when Esetup0.Customize_Company equals the literal
            // shown, so readers of the table must test the same condition. Each CODE subquery
            // turns a code into its description within one category and yields a single value only
            // when that code has one distinct description. The salary-scale expression comes from
            // Query.Decrypt_Audit with dbconn.IsEncrypt, so that SQL text varies with the flag.
            string strSQL = @"SELECT TOP 1 E.EMP_NO,E.RETIRE_AGE,EP.CAREERID,E.LAST_PAYMENT_DATE,e.TERMINATION_DATE,e.[AGE ],e.RETIRE_AGE_DATE," + (obj.Esetup0.Customize_Company == "LORREVEX" ? "E.EMP_TYPE," : "") + @"
  (SELECT DISTINCT  [DESC] FROM CODE C WHERE C.CODE = E.CATEGORY_CODE AND C.CATEGORY='CAT') AS CATEGORY,
  (SELECT DISTINCT  [DESC] FROM CODE C WHERE C.CODE = E.DEPARTMENT_CODE AND C.CATEGORY='DEP') AS DEPARTMENT,
  (SELECT DISTINCT  [DESC] FROM CODE C WHERE C.CODE = E.OCCUPATION_CODE AND C.CATEGORY='OCU') AS OCUPATION,
  (SELECT DISTINCT  [DESC] FROM CODE C WHERE C.CODE = E.SECTION_CODE AND C.CATEGORY='SEC') AS SECTION,
  (SELECT DISTINCT  [DESC] FROM CODE C WHERE C.CODE = " + Query.Decrypt_Audit("EP.SALARY_SCALE", dbconn.IsEncrypt) + @" AND C.CATEGORY='SAL') AS SALARY_SCALE,
  HIRED_DATE,NOTICE_PRD,NOTICE_BY,DOB,CONFIRM_ON_DATE,TERMINATION_STATUS,E.NATIONAL_CODE 
  FROM EMPLOYEE E INNER JOIN EMP_PROS EP ON EP.EMP_NO=E.EMP_NO INNER JOIN Companies C ON EP.COMPANYCODE = C.COMPANYCODE
  WHERE E.EMP_NO= @EMP_NO ORDER BY EP.CAREERID DESC"; strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "EMP_NO", obj.No } };
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { dbconn.TransRollback(); throw ex; }
            finally { param = null; }
            return dt;
        }
        #endregion

        #region Import HR to Payroll - Validation for Termination 

        /// <summary>
        /// Writes the termination reason, notice, dates and AGE for obj.No. TERMINATION_STATUS is
        /// updated only when obj.Termination_status has non-blank text; blank text keeps the stored
        /// status. Termination_status must not be null, since Trim is called on it.
        /// </summary>
        public void UpdateTerminateEmployee(Employee obj, DbConnect dbconn)
        {
            string strSQL = @"UPDATE EMPLOYEE
 SET    [REASON_TERMINATE_CODE] = @REASON_TERMINATE_CODE, 
 [NOTICE_PRD] = @NOTICE_PRD, 
 [NOTICE_BY] = @NOTICE_BY, 
 [TERMINATION_DATE] = @TERMINATION_DATE, 
 [RETIRE_AGE_DATE] = @RETIRE_AGE_DATE, 
 [LAST_PAYMENT_DATE] = @LAST_PAYMENT_DATE, 
 [AGE] = @AGE " 
            + (obj.Termination_status.Trim() != string.Empty ? @"
 ,[TERMINATION_STATUS] = @TERMINATION_STATUS " : "") + @"
 WHERE  [EMP_NO] = @EMP_NO "; strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            // The TERMINATION_STATUS entry is added in both cases, including when the SET clause
            // leaves that column out.
            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "REASON_TERMINATE_CODE", obj.TerminationReason },
                { dbconn.ParamSyntax + "NOTICE_PRD", obj.Notice_period },
                { dbconn.ParamSyntax + "NOTICE_BY", obj.Notice_by },
                { dbconn.ParamSyntax + "AGE", obj.Myage },
                { dbconn.ParamSyntax + "TERMINATION_STATUS", obj.Termination_status },
                { dbconn.ParamSyntax + "EMP_NO", obj.No }};
            // Each of the three optional dates is written as NULL when it holds MinValue.
            if (obj.TerminationDate == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TerminationDate); }
            if (obj.LastPaymentDate == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.LastPaymentDate); }
            if (obj.Retired_age_date == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", obj.Retired_age_date); }

            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
        
      
        /// <summary>
        /// Writes the reason, status, termination date, last payment date and age. Unlike
        /// UpdateTerminateEmployee, it always sets TERMINATION_STATUS and leaves the notice and
        /// retirement columns as they are.
        /// </summary>
        public void UpdateTerminationFromWithdrawn(Employee obj, DbConnect dbconn)
        {
            string strSQL = @"UPDATE EMPLOYEE
 SET    [REASON_TERMINATE_CODE] = @REASON_TERMINATE_CODE, 
 [TERMINATION_STATUS] = @TERMINATION_STATUS, 
 [TERMINATION_DATE] =@TERMINATION_DATE, 
 [LAST_PAYMENT_DATE] = @LAST_PAYMENT_DATE, 
 [AGE] = @AGE 
 WHERE  [EMP_NO] = @EMP_NO "; strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "REASON_TERMINATE_CODE", obj.TerminationReason },
                { dbconn.ParamSyntax + "TERMINATION_STATUS", obj.Termination_status },
                { dbconn.ParamSyntax + "AGE", obj.Myage },
                { dbconn.ParamSyntax + "EMP_NO", obj.No }
                };
            // MinValue dates become NULL in TERMINATION_DATE and LAST_PAYMENT_DATE.
            if (obj.TerminationDate == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TerminationDate); }
            if (obj.LastPaymentDate == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.LastPaymentDate); }

            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }    
   
        /// <summary>
        /// Writes the last payment date, termination date, reason, status, notice period and
        /// notice-by fields, leaving AGE and RETIRE_AGE_DATE alone. When both dates are MinValue,
        /// both date columns become NULL.
        /// </summary>
        public void UpdateFromDeleteTermination(Employee obj, DbConnect dbconn)
        {
            string strSQL = @"UPDATE EMPLOYEE
 SET    [LAST_PAYMENT_DATE] = @LAST_PAYMENT_DATE, 
 [TERMINATION_DATE] = @TERMINATION_DATE, 
 [REASON_TERMINATE_CODE] =@REASON_TERMINATE_CODE, 
 [TERMINATION_STATUS] = @TERMINATION_STATUS, 
 [NOTICE_PRD] = @NOTICE_PRD, 
 [NOTICE_BY] = @NOTICE_BY 
 WHERE  [EMP_NO] = @EMP_NO "; strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "REASON_TERMINATE_CODE", obj.TerminationReason },
                { dbconn.ParamSyntax + "TERMINATION_STATUS", obj.Termination_status },
                { dbconn.ParamSyntax + "EMP_NO", obj.No },
                { dbconn.ParamSyntax + "NOTICE_PRD", obj.Notice_period },
                { dbconn.ParamSyntax + "NOTICE_BY", obj.Notice_by } };
            // Same MinValue-to-NULL rule for the two termination dates.
            if (obj.TerminationDate == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TerminationDate); }
            if (obj.LastPaymentDate == DateTime.MinValue) { param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", DBNull.Value); } else { param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.LastPaymentDate); }

            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }  
        #endregion
        
        /// <summary>
        /// Builds a SELECT of payroll settings for obj.No in three pieces: common columns,
        /// country-specific columns, then fields taken from related tables. The result is empty
        /// when no EMPLOYEE row matches.
        /// </summary>
        public DataTable LoadEPayRollDataByEmpNo(Employee obj, DbConnect dbconn)
        {
            string strSQL = "";
            DataTable dtPayRollData = new DataTable();

            #region SQL
            strSQL = @"SELECT PAY_GROUP, DAYRATE_FMLR_CODE,NPLRATE_FMLR_CODE,PAY_TYPE,MID_MTH_PERCENT,MID_MTH_AMT,BONUS_FACTOR,
 HRS_WORK_PERYEAR,DAY_WORK_PERWEEK,BATCH_GROUP,MESSAGE1,MESSAGE2,REMARK1,REMARK2,FUND_INITIAL,IS_CP22A_OLD,
 IS_CHG_FUND,IS_SEMI_MTH,WORKER_TYPE,CLASSIFICATION_CODE,";

            // The comparison is exact and case-sensitive, so only "MALAYSIA" adds
            // IS_MID_DEDUCT_EPF, IS_MID_DEDUCT_SOCSO, IS_HRD and PCB_STATUS; otherwise those
            // columns are missing from the table. The EMP_PAYITEM_MY subqueries give NULL when the
            // employee has no row there.
            if (obj.COUNTRY_NAME == "MALAYSIA")
                strSQL += @" (SELECT IS_MID_DEDUCT_EPF FROM dbo.EMP_PAYITEM_MY WHERE EMP_NO = dbo.EMPLOYEE.EMP_NO) AS IS_MID_DEDUCT_EPF, (SELECT IS_MID_DEDUCT_SOCSO FROM dbo.EMP_PAYITEM_MY WHERE EMP_NO = dbo.EMPLOYEE.EMP_NO) AS IS_MID_DEDUCT_SOCSO, IS_HRD,PCB_STATUS,";

            // FESTIVAL_ADVANCE and TENURE_SERV come from the EMPLOYMT row with the highest ID.
            // AWS_IND uses TOP 1 without ORDER BY, so if several EMPMISC rows exist, which one it
            // reads is not fixed.
            strSQL += @"
 (SELECT TOP 1 FESTIVAL_ADVANCE FROM EMPLOYMT WHERE EMP_NO = EMPLOYEE.EMP_NO ORDER BY ID DESC)FESTIVAL_ADVANCE, 
 (SELECT TOP 1 TENURE_SERV FROM EMPLOYMT WHERE EMP_NO = EMPLOYEE.EMP_NO ORDER BY ID DESC)TENURE_SERV, 
 (SELECT TOP 1 AWS_IND FROM EMPMISC WHERE EMP_NO = EMPLOYEE.EMP_NO)AWS_IND,
 IS_CP22A_OLD, FUND_INITIAL FROM EMPLOYEE WHERE EMP_NO = @EMP_NO"; strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            #endregion
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "EMP_NO", obj.No } };
            try
            {
                // No rollback is done here on failure; the exception goes back to the caller with
                // the transaction still open.
                dbconn.FillTable(strSQL, dbconn.dbTrans, dtPayRollData, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dtPayRollData;
        }

        /// <summary>
        /// Reads identity, pass, levy, fund and tax fields for obj.No. The comma join with EMPMISC
        /// returns a row only when both tables hold that EMP_NO. Race, nationality and religion
        /// codes are turned into descriptions through CODE subqueries.
        /// </summary>
        public DataTable LoadPayRollStatutoryByEmpNo(Employee obj, DbConnect dbconn)
        {
            DataTable dtStatutoryPayRollData = new DataTable();
            // LEVYDESC and FWL1TOFWL2_DESC look up the FW_LEVY descriptions of the employee's two
            // levy classes for one year. The single @YEAR placeholder used twice is fed by one
            // dictionary entry.
            string strSQL = @" SELECT E.NEW_IC,E.COMPANY_CODE,E.E_PASS, E.FUND_LEVY,E.EMP_PASS_AC_NO, E.WP_TYPE, E.EP_TYPE, E.EMP_PASS_ISSUE_DATE,E.FWL1TOFWL2,E.FWLCHGDATE,
 E.NTL_DATE, E.WORKPERMIT_DURATION, E.EMP_PASS_EXPIRY, E.EMP_PASS_CANCEL,
 E.RENEWAL, E.RFUND_CODE1, E.RFUND_CODE2, E.PR_APPROVE_DATE,
 (SELECT [DESC] FROM CODE C WHERE C.CODE = E.RACE_CODE AND C.CATEGORY='RAC') AS RACE_CODE,
 (SELECT [DESC] FROM CODE C WHERE C.CODE = E.NATIONAL_CODE AND C.CATEGORY='NAT') AS NATIONALCODE,
 (SELECT [DESC] FROM CODE C WHERE C.CODE = E.RELIGION_CODE AND C.CATEGORY='REL') AS RELIGION_CODE,
 E.FWL_TO_PR_DATE, E.NATIONAL_CODE, E.FWL_TO_EP_DATE, E.INCOME_TAX_AC_NO,E.FUND_AC_NO,
 E.IS_CP22A_OLD, E.FUND_INITIAL,EC.IR21,E.EMPLOYER_CPF_REF,E.PASSPORT_NO,E.DEPENDENT_CHILD, 
 (SELECT TOP 1 [DESCRIPTION] FROM FW_LEVY WHERE CLASS=E.FUND_LEVY AND [YEAR]=@YEAR) LEVYDESC, 
 (SELECT TOP 1 [DESCRIPTION] FROM FW_LEVY WHERE CLASS=E.FWL1TOFWL2 AND [YEAR]=@YEAR) FWL1TOFWL2_DESC 
 FROM EMPLOYEE AS E,EMPMISC AS EC 
 WHERE E.EMP_NO = EC.EMP_NO AND E.EMP_NO = @EMP_NO"; strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            // YEAR comes from obj.Period.Year, so obj.Period must be set before the call.
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "EMP_NO", obj.No }, { dbconn.ParamSyntax + "YEAR", obj.Period.Year } };

            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dtStatutoryPayRollData, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dtStatutoryPayRollData;
        }
    }
}
