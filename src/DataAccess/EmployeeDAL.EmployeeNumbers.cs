/*
 * Reads and writes EMPLOYEE rows through a DbConnect, which supplies the parameter prefix, the
 * current transaction and an error message. Every method that takes parameters writes its SQL with
 * "@" markers, swaps them for dbconn.ParamSyntax, and builds a dictionary keyed by that same
 * prefix plus the name. Each method runs its statement on dbconn.dbTrans and turns a non-empty
 * dbconn.ErrMsg into an exception. One method inserts a full employee row and hands back the new
 * identity. The others look employees up by IC or number, count them, fetch the neighbours of a
 * given number in a filtered ordering, or check which numbers in a list exist. The insert and
 * HasEmpNo use the class's param field and clear it afterwards, while the other methods declare a
 * local of the same name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        #region INSERT UPDATE DELETE
        #region INSERT
        /// <summary>
        /// Inserts one employee row using the caller-chosen employee.No and writes the row's new
        /// identity into Identity. Returns 0 on success; any error from the call or reported
        /// through dbconn.ErrMsg is rethrown, so the 1 set in the catch never reaches the caller.
        /// Requires employee.Esetup0 and every lookup object read through .Value or .Code to be
        /// non-null, and at least one entry in both EmployeeCostCentre and Bank, because only index
        /// 0 of each is read.
        /// </summary>
        public int InsertEmployeeLorrevexNoAutoGenerateEmpNo(Employee employee, ref int Identity, DbConnect dbconn)
        {
            // Stays 0 unless the catch runs, and the catch always rethrows.
            int iResult = 0;

            // The column list and the VALUES list are built from the same conditions in the same
            // order, so a column added to one must be added at the same position in the other.
            // PHOTOGRAPH is included only when a photo is present. The login country adds
            // TAX_STATUS for INDONESIA or LOCAL_INDICATOR for MALAYSIA; any other value adds
            // neither, and the comparisons are exact and case-sensitive.
            string sqlstat = @"INSERT INTO EMPLOYEE
 ([EMP_NO],[HIRED_DATE],[ORI_HIRED_DATE],[EMP_NAME],[SURNAME],[MIDDLENAME],[FIRSTNAME],[EMP_ALIAS],[EMP_NATIVE_NAME],
 [SEX],[SEX_TITLE],[RETIRE_AGE_DATE],[RETIRE_AGE],[MARITAL_STATUS],[EDUCATION_CODE],[RACE_CODE],[RELIGION_CODE],
 [CITIZEN_CODE],[NATIONAL_CODE],[DOBCTRY],[PAY_TYPE],[DOB],[BLOOD_TYPE],[BATCH_NO],
 [IS_EPF_OLD],[NEW_IC],[OLD_IC],[E_PASS],[FUND_AC_NO],[BATCH_GROUP],[WP_TYPE],[EP_TYPE],[INCOME_TAX_AC_NO],[FUND_LEVY],
 [RFUND_CODE1],[RFUND_CODE2],[PASSPORT_NO],[PASSPORT_PLACE_ISSUE],[TERMINATION_STATUS],[PASSPORT_ISSUE_DATE],[PASSPORT_EXPIRE_DATE],
 [SPOKEN_1],[SPOKEN_2],[SPOKEN_3],[WRITTEN_1],[WRITTEN_2],[WRITTEN_3],
 [HOBBY_1],[HOBBY_2],[HOBBY_3],[COMPANYCODE],[COMPANY_CODE],
 [PAY_GROUP],[DAYRATE_FMLR_CODE],[NPLRATE_FMLR_CODE],[HRS_WORK_PERYEAR],[DAY_WORK_PERWEEK],
 [BONUS_FACTOR],[IS_SEMI_MTH],[NOTICE_PRD],[NOTICE_BY],[NK_NO],
 [FUND_CLASS],[IS_CHG_FUND],[COST_CENTRE_CODE],[DEPARTMENT_CODE],[CATEGORY_CODE],
 [OCCUPATION_CODE],[DIVISION_CODE],[SECTION_CODE],[GRADE],[CLASSIFICATION_CODE],
 [BANK_ID],[BANK_BRANCH_CODE],[EMPLOYER_CPF_REF],[PROBATION_PRD],
 [CONFIRM_ON_DATE],[CONFIRM_DUE_DATE],[IC_CHECK_NO],[LASTUPDATEDATE],[WIN_ID],[NEW_IC_EXPIRED_DATE],[MAIDEN_NAME]
 " + (employee.EmpPhoto != null ? ",[PHOTOGRAPH]" : "") + @"
 " + (employee.Esetup0.LoginCountry == "INDONESIA" ? ",[TAX_STATUS]" : employee.Esetup0.LoginCountry == "MALAYSIA" ? ",[LOCAL_INDICATOR]" : "") + @")
 Values 
(@EMP_NO,@HIRED_DATE,@ORI_HIRED_DATE,@EMP_NAME,@SURNAME,@MIDDLENAME,@FIRSTNAME,@EMP_ALIAS,@EMP_NATIVE_NAME, 
 @SEX,@SEX_TITLE,@RETIRE_AGE_DATE,@RETIRE_AGE,@MARITAL_STATUS,@EDUCATION_CODE,@RACE_CODE,@RELIGION_CODE,
 @CITIZEN_CODE,@NATIONAL_CODE,@DOBCTRY,@PAY_TYPE,@DOB,@BLOOD_TYPE,@BATCH_NO,
 @IS_EPF_OLD,@NEW_IC,@OLD_IC,@E_PASS,@FUND_AC_NO,@BATCH_GROUP,@WP_TYPE,@EP_TYPE,@INCOME_TAX_AC_NO,@FUND_LEVY,
 @RFUND_CODE1,@RFUND_CODE2,@PASSPORT_NO,@PASSPORT_PLACE_ISSUE,@TERMINATION_STATUS,
 @PASSPORT_ISSUE_DATE,@PASSPORT_EXPIRE_DATE,
 @SPOKEN_1,@SPOKEN_2,@SPOKEN_3,@WRITTEN_1,@WRITTEN_2,@WRITTEN_3,
 @HOBBY_1,@HOBBY_2,@HOBBY_3,@COMPANYCODE,@COMPANY_CODE,
 @PAY_GROUP,@DAYRATE_FMLR_CODE,@NPLRATE_FMLR_CODE,@HRS_WORK_PERYEAR,@DAY_WORK_PERWEEK,
 @BONUS_FACTOR,@IS_SEMI_MTH,@NOTICE_PRD,@NOTICE_BY,@NK_NO,
 @FUND_CLASS,@IS_CHG_FUND,@COST_CENTRE_CODE,@DEPARTMENT_CODE,@CATEGORY_CODE,
 @OCCUPATION_CODE,@DIVISION_CODE,@SECTION_CODE,@GRADE,@CLASSIFICATION_CODE,
 @BANK_ID,@BANK_BRANCH_CODE,@EMPLOYER_CPF_REF,@PROBATION_PRD,
 @CONFIRM_ON_DATE,@CONFIRM_DUE_DATE,@IC_CHECK_NO,@LASTUPDATEDATE,@WIN_ID,@NEW_IC_EXPIRED_DATE,@MAIDEN_NAME
 " + (employee.EmpPhoto != null ? ",@PHOTOGRAPH" : "") + @"
 " + (employee.Esetup0.LoginCountry == "INDONESIA" ? ",@TAX_STATUS" : employee.Esetup0.LoginCountry == "MALAYSIA" ? ",@LOCAL_INDICATOR" : "") + ")";

            // Running the identity query in the same batch returns the identity generated by this
            // INSERT in this scope, not one produced by a trigger or another session.
            sqlstat += ";SELECT CAST(scope_identity() AS int)";

            // Replaces every "@" in the statement, so no literal text in this SQL may contain that
            // character. The dictionary keys below are already built with ParamSyntax, so they
            // match the rewritten markers.
            sqlstat = sqlstat.Replace("@", dbconn.ParamSyntax);

            // Assigns the class's param field, not a local. TAX_STATUS (filled from the marital
            // status value) and LOCAL_INDICATOR are always added, though only the one whose marker
            // the country test placed in the SQL is referenced. Photo and date parameters are
            // added afterwards because they depend on runtime checks; putting one of them in this
            // initializer as well would make the later Add throw on the duplicate key.
            param = new Dictionary<string, object>(){
            { dbconn.ParamSyntax + "EMP_NO", employee.No},
            { dbconn.ParamSyntax + "HIRED_DATE", employee.Hireddate},
            { dbconn.ParamSyntax + "ORI_HIRED_DATE", employee.OriginalHireddate },
            { dbconn.ParamSyntax + "EMP_NAME", employee.EmpName},
            { dbconn.ParamSyntax + "SURNAME", employee.SurName},
            { dbconn.ParamSyntax + "MIDDLENAME", employee.MiddleName},
            { dbconn.ParamSyntax + "FIRSTNAME", employee.FirstName},
            { dbconn.ParamSyntax + "EMP_ALIAS", employee.EmpAlias},
            { dbconn.ParamSyntax + "EMP_NATIVE_NAME", employee.EmpNativeName},
            { dbconn.ParamSyntax + "SEX", employee.Sex.Value},
            { dbconn.ParamSyntax + "SEX_TITLE", employee.SexTitle.Value},
            { dbconn.ParamSyntax + "RETIRE_AGE", employee.Retired_age},
            { dbconn.ParamSyntax + "MARITAL_STATUS", employee.MaritalStatus.Value},
            { dbconn.ParamSyntax + "EDUCATION_CODE", employee.Education.Value},
            { dbconn.ParamSyntax + "RACE_CODE", employee.RaceCode.Value},
            { dbconn.ParamSyntax + "RELIGION_CODE", employee.Religion.Value},
            { dbconn.ParamSyntax + "CITIZEN_CODE", employee.Citizen.Value},
            { dbconn.ParamSyntax + "NATIONAL_CODE", employee.Nationality.Value},
            { dbconn.ParamSyntax + "DOBCTRY", employee.CountryOfBirth.Value  },
            { dbconn.ParamSyntax + "PAY_TYPE", employee.PayType.Code},
            { dbconn.ParamSyntax + "DOB", employee.DateOfBirth},
            { dbconn.ParamSyntax + "BLOOD_TYPE", employee.BloodType .Value},
            { dbconn.ParamSyntax + "BATCH_NO", employee.BatchNo},
            { dbconn.ParamSyntax + "IS_EPF_OLD", employee.Is_epf_old},
            { dbconn.ParamSyntax + "NEW_IC", employee.Nric},
            { dbconn.ParamSyntax + "E_PASS", employee.EPass},
            { dbconn.ParamSyntax + "FUND_AC_NO", employee.Fund_acc_no},
            { dbconn.ParamSyntax + "BATCH_GROUP", employee.Batch_group},
            { dbconn.ParamSyntax + "WP_TYPE", employee.Wptype},
            { dbconn.ParamSyntax + "EP_TYPE", employee.Eptype},
            { dbconn.ParamSyntax + "INCOME_TAX_AC_NO", employee.Income_tax_ac_no},
            { dbconn.ParamSyntax + "FUND_LEVY", employee.Fund_levy},
            { dbconn.ParamSyntax + "RFUND_CODE1", employee.Refund_code1},
            { dbconn.ParamSyntax + "RFUND_CODE2", employee.Refund_code2},
            { dbconn.ParamSyntax + "PASSPORT_NO", employee.Passport_no},
            { dbconn.ParamSyntax + "PASSPORT_PLACE_ISSUE", employee.Passport_place_issue},
            { dbconn.ParamSyntax + "TERMINATION_STATUS", employee.Termination_status},
            { dbconn.ParamSyntax + "SPOKEN_1", employee.Spoken1.Value},
            { dbconn.ParamSyntax + "SPOKEN_2", employee.Spoken2.Value},
            { dbconn.ParamSyntax + "SPOKEN_3", employee.Spoken3.Value},
            { dbconn.ParamSyntax + "WRITTEN_1", employee.Written1.Value},
            { dbconn.ParamSyntax + "WRITTEN_2", employee.Written2.Value},
            { dbconn.ParamSyntax + "WRITTEN_3", employee.Written3.Value},
            { dbconn.ParamSyntax + "HOBBY_1", employee.Hobby1.Value},
            { dbconn.ParamSyntax + "HOBBY_2", employee.Hobby2.Value},
            { dbconn.ParamSyntax + "HOBBY_3", employee.Hobby3.Value},
            { dbconn.ParamSyntax + "COMPANYCODE", employee.Company.Code},
            { dbconn.ParamSyntax + "COMPANY_CODE", employee.Company.Code},
            { dbconn.ParamSyntax + "PAY_GROUP", employee.PayGroup.Code},
            { dbconn.ParamSyntax + "DAYRATE_FMLR_CODE", employee.PayGroup.DailyRateFormula},
            { dbconn.ParamSyntax + "NPLRATE_FMLR_CODE", employee.PayGroup.NplFormula},
            { dbconn.ParamSyntax + "HRS_WORK_PERYEAR", employee.PayGroup.HourWorkPerYear},
            { dbconn.ParamSyntax + "DAY_WORK_PERWEEK", employee.PayGroup.DayWorkPerWeek},
            { dbconn.ParamSyntax + "BONUS_FACTOR", employee.Bonus_factor},
            { dbconn.ParamSyntax + "IS_SEMI_MTH", employee.Is_semi_month},
            { dbconn.ParamSyntax + "NOTICE_PRD", employee.Notice_period},
            { dbconn.ParamSyntax + "NOTICE_BY", employee.Notice_by},
            { dbconn.ParamSyntax + "NK_NO", employee.Nk_no},
            { dbconn.ParamSyntax + "FUND_CLASS", employee.Fund_class},
            { dbconn.ParamSyntax + "IS_CHG_FUND", employee.Is_chg_fund},
            { dbconn.ParamSyntax + "COST_CENTRE_CODE", employee.EmployeeCostCentre[0].CostCentre.Value},
            { dbconn.ParamSyntax + "DEPARTMENT_CODE", employee.Department.Value},
            { dbconn.ParamSyntax + "CATEGORY_CODE", employee.Category.Value},
            { dbconn.ParamSyntax + "OCCUPATION_CODE", employee.Occupation.Value},
            { dbconn.ParamSyntax + "DIVISION_CODE", employee.Division.Value},
            { dbconn.ParamSyntax + "SECTION_CODE", employee.Section.Value},
            { dbconn.ParamSyntax + "GRADE", employee.Grade.Value},
            { dbconn.ParamSyntax + "CLASSIFICATION_CODE", employee.Classification.Value},
            { dbconn.ParamSyntax + "BANK_ID", employee.Bank[0].ID},
            { dbconn.ParamSyntax + "BANK_BRANCH_CODE", employee.Bank[0].Bank_Branch},
            { dbconn.ParamSyntax + "EMPLOYER_CPF_REF", employee.Employer_cpf_ref},
            { dbconn.ParamSyntax + "PROBATION_PRD", employee.Probation_period},
         
            { dbconn.ParamSyntax + "IC_CHECK_NO", employee.Ic_check_no},
            { dbconn.ParamSyntax + "LASTUPDATEDATE", employee.Lastupdate_date},
            { dbconn.ParamSyntax + "WIN_ID", employee.Win_Id },
            { dbconn.ParamSyntax + "MAIDEN_NAME", employee.MAIDEN_NAME},
            { dbconn.ParamSyntax + "TAX_STATUS", employee.MaritalStatus.Value },
            { dbconn.ParamSyntax + "LOCAL_INDICATOR", employee.LocalForeigner},
            { dbconn.ParamSyntax + "OLD_IC", employee.Old_IC}
        };

            #region (if-else)
            // Added under the same condition that put the PHOTOGRAPH marker into the SQL, keeping
            // markers and parameters in step.
            if (employee.EmpPhoto != null)
                param.Add(dbconn.ParamSyntax + "PHOTOGRAPH", employee.EmpPhoto);

            // An unset DateTime (its default, DateTime.MinValue) is stored as NULL instead of that
            // minimum date; the same rule repeats for each optional date below.
            if (employee.NEW_IC_EXPIRED_DATE == default(DateTime))
                param.Add(dbconn.ParamSyntax + "NEW_IC_EXPIRED_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "NEW_IC_EXPIRED_DATE", employee.NEW_IC_EXPIRED_DATE);

            if (employee.Retired_age_date == default(DateTime))
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", employee.Retired_age_date);


            if (employee.PassportIssueDate == default(DateTime))
                param.Add(dbconn.ParamSyntax + "PASSPORT_ISSUE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "PASSPORT_ISSUE_DATE", employee.PassportIssueDate);


            if (employee.PassportExpiredDate == default(DateTime))
                param.Add(dbconn.ParamSyntax + "PASSPORT_EXPIRE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "PASSPORT_EXPIRE_DATE", employee.PassportExpiredDate);


            if (employee.Confirm_on_date == default(DateTime))
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", employee.Confirm_on_date);


            if (employee.Confirm_due_date == default(DateTime))
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", employee.Confirm_due_date);
            #endregion

            
            try
            {
                // Identity is passed by reference so the scalar from the appended SELECT reaches
                // the caller.
                dbconn.ExecuteScalar(sqlstat,dbconn.dbTrans, ref Identity, param);

                // dbconn reports failures through ErrMsg, so a non-empty message is turned into an
                // exception here, which the catch then rethrows.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                iResult = 1;
                throw ex;
            }
            finally
            {
                // Clears the shared field whether the insert succeeded or threw, so this
                // employee's values are not kept on the DAL after the call.
                param = null;
            }
            
            return iResult;
        }
        #endregion

        #endregion
        
        #region SELECT METHOD

        #region TERMINATION
        /// <summary>
        /// Returns, for each employee row with the given NEW_IC, the termination record whose date
        /// equals that employee's current TERMINATION_DATE, together with the blacklist column.
        /// Rows come highest TERMINATION.ID first. The table is empty when no employee has that IC
        /// or none has a matching termination row.
        /// </summary>
        public DataTable GetReasonTerminationCodeAndDateByIC(string Nric, DbConnect dbconn)
        {
            // This local shadows the class's param field, so this method leaves the field
            // untouched; it is replaced below before use.
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dt = new DataTable();
            try
            {
                // Joining on both EMP_NO and TERMINATION_DATE drops older termination rows whose
                // date no longer matches the employee record. An employee whose TERMINATION_DATE
                // is NULL produces no row, because equality with NULL is never true.
                string sql = @"SELECT E.EMP_NO,E.EMP_NAME,E.HIRED_DATE,E.DEPARTMENT_CODE, T.REASON_TERMINATE_CODE,T.TERMINATION_DATE,BLACKLIST FROM TERMINATION T,EMPLOYEE E 
 WHERE T.EMP_NO = E.EMP_NO AND T.TERMINATION_DATE = E.TERMINATION_DATE AND NEW_IC =@NEW_IC ORDER BY T.ID DESC";

                sql = sql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "NEW_IC", Nric } };

                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
      
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns every EMP_NO whose NEW_IC equals Nric. The table can hold several rows when more
        /// than one employee record shares the IC, and none when no record matches.
        /// </summary>
        public DataTable GetEmpNoByIC(string Nric, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dt = new DataTable();
            try
            {
                string sql = "SELECT EMP_NO FROM EMPLOYEE WHERE NEW_IC =@NEW_IC";
                sql = sql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "NEW_IC", Nric } };

                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
             
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Lists every employee's number and name. There are no parameters, so the statement runs
        /// as written, without the "@" replacement.
        /// </summary>
        public DataTable GetAllEmployee(DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dt = new DataTable();
            try
            {
                // The alias keeps the trimmed value under the column name EMP_NO, so callers read
                // it by the usual name.
                string sql = "SELECT RTRIM(EMP_NO)EMP_NO,EMP_NAME FROM EMPLOYEE";

                dbconn.FillTable(sql, dbconn.dbTrans, ref dt);
              
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        #endregion

        /// <summary>
        /// Reads NEW_IC for one employee number through ExecuteScalar into NewIC, which starts as
        /// string.Empty; the method returns whatever the call left there.
        /// </summary>
        public string GetNewIcbyEmpNo(string EmpNo, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            string NewIC = string.Empty;

            try
            {
                string sql = "SELECT NEW_IC FROM EMPLOYEE WHERE EMP_NO=@EMP_NO";
                sql = sql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "EMP_NO", EmpNo } };

                bool success = dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref NewIC, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return NewIC;
        }

        /// <summary>
        /// Returns either any one employee, for autocomplete, or the specific one asked for, using
        /// the same filters as the count and previous/next queries. When obj.EmpNo is exactly
        /// string.Empty, any single employee with a non-empty number that passes the filters comes
        /// back. A null EmpNo fails that test and takes the second branch.
        /// </summary>
        public DataTable LoadTopOneEmployeeForAutoComplete(EmployeeSearchParam obj, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dt = new DataTable();

            try
            {
                string sql = string.Empty;
                if (obj.EmpNo == string.Empty)
                {
                    // obj.XQuery and obj.UQuery are spliced into the WHERE clause as raw text
                    // right after the first condition. Each must therefore be empty or start with
                    // a connector such as AND, and any "@" they contain is also rewritten by the
                    // replacement below.
                    sql = @"SELECT TOP 1 RTRIM(EMP_NO)EMP_NO, RTRIM(EMP_NAME) EMP_NAME, TERMINATION_DATE,RTRIM(TERMINATION_STATUS)TERMINATION_STATUS, HIRED_DATE, RTRIM(PAY_GROUP) PAY_GROUP  FROM EMPLOYEE
 WHERE EMP_NO<>'' " + obj.XQuery + obj.UQuery + @"
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <YEAR(LAST_PAYMENT_DATE))";
                }
                else
                {
                    // The last condition keeps an employee whose LAST_PAYMENT_DATE falls within
                    // StartDate to EndDate (inclusive), is NULL, equals the date literal in the
                    // SQL, or lies in a year after obj.Year. For example, with Year set to Y, an
                    // employee last paid in year Y+1 is kept even when that payment is outside the
                    // range.
                    sql = @"SELECT RTRIM(EMP_NO)EMP_NO, RTRIM(EMP_NAME) EMP_NAME, TERMINATION_DATE,RTRIM(TERMINATION_STATUS)TERMINATION_STATUS, HIRED_DATE, RTRIM(PAY_GROUP) PAY_GROUP  FROM EMPLOYEE
 WHERE EMP_NO=@EMPNO " + obj.XQuery + obj.UQuery + @"
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <YEAR(LAST_PAYMENT_DATE))";
                }

                sql = sql.Replace("@", dbconn.ParamSyntax);

                // EMPNO is always supplied, although the first branch's SQL has no marker for it.
                param = new Dictionary<string, object>() { 
                    {dbconn.ParamSyntax+"Year",obj.Year}, 
                    {dbconn.ParamSyntax+"StartDate",obj.StartDate},
                    {dbconn.ParamSyntax+"EndDate",obj.EndDate},
                    {dbconn.ParamSyntax+"EMPNO",obj.EmpNo}
                };

                // dt is passed without ref, unlike the other calls; the method returns the same
                // DataTable instance it hands over here.
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Counts employees with a non-null ID that pass the same search filters and payment-date
        /// condition as the autocomplete and navigation queries; no employee-number parameter is
        /// involved.
        /// </summary>
        public int GetEmpCoutForLORREVEX(EmployeeSearchParam obj, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            int count = 0;

            try
            {
                string sql = @"SELECT COUNT(ID) FROM EMPLOYEE
 WHERE EMP_NO<>'' " + obj.XQuery + obj.UQuery + @"
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <YEAR(LAST_PAYMENT_DATE))";
                sql = sql.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>() { 
                    {dbconn.ParamSyntax+"Year",obj.Year}, 
                    {dbconn.ParamSyntax+"StartDate",obj.StartDate},
                    {dbconn.ParamSyntax+"EndDate",obj.EndDate}
                };
                // count is passed by reference and stays 0 if the call leaves it unchanged.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref count, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return count;
        }

        /// <summary>
        /// Finds the employee just before obj.EmpNo in EMP_NO order among those passing the search
        /// filters. The CTE numbers the filtered rows 1, 2, 3 by EMP_NO, and the outer query takes
        /// the row numbered one less than obj.EmpNo's. For example, with filtered numbers A1, A2,
        /// A5 and EmpNo A2 (row 2), row 1 (A1) is returned. For A1 the target row 0 does not exist,
        /// so the table is empty.
        /// </summary>
        public DataTable GetPreviousEmpNo(EmployeeSearchParam obj, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dt = new DataTable();

            try
            {
                // If obj.EmpNo is not in the filtered set, the subquery yields NULL and nothing
                // matches. EMP_NO must be unique within that set, since a subquery returning
                // several row numbers makes the statement fail. This query spells the marker
                // @YEAR, matching the YEAR key below.
                string sql = @"WITH tbl AS( 
SELECT ROW_NUMBER() OVER (ORDER BY EMP_NO) AS [RowNo],EMP_NO,EMP_NAME,TERMINATION_DATE,RTRIM(TERMINATION_STATUS)TERMINATION_STATUS, 
 HIRED_DATE, RTRIM(PAY_GROUP) PAY_GROUP FROM dbo.EMPLOYEE 
WHERE EMP_NO<>'' " + obj.XQuery + obj.UQuery + @"
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @YEAR <YEAR(LAST_PAYMENT_DATE)) 
 ) 
 SELECT * FROM tbl 
 WHERE tbl.RowNo = (SELECT (tbl.RowNo) - 1 FROM tbl WHERE tbl.EMP_NO=@EMP_NO) ";

                sql = sql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>() { 
                    {dbconn.ParamSyntax+"YEAR",obj.Year},
                    {dbconn.ParamSyntax+"EMP_NO",obj.EmpNo}, 
                    {dbconn.ParamSyntax+"StartDate",obj.StartDate},
                    {dbconn.ParamSyntax+"EndDate",obj.EndDate}
                };

                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Mirror of the previous-number lookup: it takes the row numbered one higher than
        /// obj.EmpNo's within the same filtered EMP_NO ordering. The last employee, or a number
        /// outside the filtered set, yields an empty table.
        /// </summary>
        public DataTable GetNextEmpNo(EmployeeSearchParam obj, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dt = new DataTable();

            try
            {
                string sql = @"WITH tbl AS( 
SELECT ROW_NUMBER() OVER (ORDER BY EMP_NO) AS [RowNo],EMP_NO,EMP_NAME,TERMINATION_DATE,RTRIM(TERMINATION_STATUS)TERMINATION_STATUS, 
 HIRED_DATE, RTRIM(PAY_GROUP) PAY_GROUP FROM dbo.EMPLOYEE 
WHERE EMP_NO<>'' " + obj.XQuery + obj.UQuery + @"
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @YEAR <YEAR(LAST_PAYMENT_DATE)) 
 ) 
 SELECT * FROM tbl 
 WHERE tbl.RowNo = (SELECT (tbl.RowNo) + 1 FROM tbl WHERE tbl.EMP_NO=@EMP_NO) ";

                sql = sql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>() { 
                    {dbconn.ParamSyntax+"YEAR",obj.Year},
                    {dbconn.ParamSyntax+"EMP_NO",obj.EmpNo}, 
                    {dbconn.ParamSyntax+"StartDate",obj.StartDate},
                    {dbconn.ParamSyntax+"EndDate",obj.EndDate}
                };

                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns how many EMPLOYEE rows have the given EMP_NO. 0 means the number is unused, and
        /// a value above 1 is possible if the table holds duplicates. Uses the class's param field
        /// and clears it in the finally block.
        /// </summary>
        public int HasEmpNo(string EmpNo, DbConnect dbconn)
        {
            int flag = 0;

            string sqlstat = "SELECT COUNT(ID) FROM EMPLOYEE WHERE EMP_NO=@EMP_NO";

            sqlstat = sqlstat.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "EMP_NO", EmpNo } };
            try
            {
                dbconn.ExecuteScalar(sqlstat, dbconn.dbTrans, ref flag, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return flag;
        }

        public DataTable GetEmpNoForProcessReport(string EmpNo, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dt = new DataTable();
            try
            {
                // A null EmpNo becomes an empty string, which splits into one empty value, so the
                // IN list always has at least one parameter. Only the separator is split on, so
                // quotes wrapping the whole string stay on the first and last values.
                string[] empNos = (EmpNo ?? string.Empty).Split(new string[] { "','" }, StringSplitOptions.None);
                List<string> paramNames = new List<string>();
                for (int index = 0; index < empNos.Length; index++)
                {
                    // Names are collected with "@" so the Replace below converts them along with
                    // the rest of the SQL, while the dictionary keys use ParamSyntax directly.
                    // Both use the same index, so EMP_NO0 pairs with the first value.
                    paramNames.Add("@EMP_NO" + index);
                    param.Add(dbconn.ParamSyntax + "EMP_NO" + index, empNos[index]);
                }

                string sql = "SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO IN (" + string.Join(",", paramNames.ToArray()) + ")";
                sql = sql.Replace("@", dbconn.ParamSyntax);

                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

        #endregion

    }
}
