/*
 * Reads and writes employee records in the EMPLOYEE table and a few related code tables. It covers
 * a wide personal-details update, single-column updates for E_PASS and the photograph, filtered
 * lists for employee pickers, deletes, duplicate checks and reads for global change. Every method
 * follows the same pattern. It writes SQL with @ placeholders and replaces each @ with
 * dbconn.ParamSyntax. It builds a dictionary keyed with the same prefix and runs the statement
 * through DbConnect inside dbconn.dbTrans. A non-empty dbconn.ErrMsg afterwards is turned into an
 * exception. The update and delete methods assign the class-level param member rather than a local
 * and set it to null in their finally blocks, so calls on one instance share that member.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.Log;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        #region Employee Maintenance Insert

        /// <summary>
        /// Overwrites the personal-detail columns of the EMPLOYEE row whose EMP_NO is
        /// employee.EItem.EmpNo. The fixed column list is always written, and the photo, fund and
        /// NRIC-related columns are written only when their flags on employee are true.
        /// </summary>
        public void UpdateEmployeeDB(EmployeeInserItem employee, DbConnect dbconn)
        {
            // Each optional clause starts with a comma and is appended after NEW_IC_EXPIRED_DATE,
            // so that column must stay last in the fixed list. For example, with IsChangeNric true
            // and the other flags false, the SET list gains exactly NEW_IC, FUND_AC_NO,
            // INCOME_TAX_AC_NO and E_PASS. IsChgangeFund switches both RFUND_CODE columns
            // together.
            string sql = "UPDATE EMPLOYEE SET \r\n" +
               " [HIRED_DATE] = @HIRED_DATE,\r\n" +
               " [EMP_NAME] = @EMP_NAME,\r\n" +
               " [SURNAME] = @SURNAME,\r\n" +
               " [MIDDLENAME] = @MIDDLENAME,\r\n" +
               " [FIRSTNAME] = @FIRSTNAME,\r\n" +
               " [EMP_ALIAS] = @EMP_ALIAS,\r\n" +
               " [EMP_NATIVE_NAME] = @EMP_NATIVE_NAME,\r\n" +
               " [SEX_TITLE] = @SEX_TITLE,\r\n" +
               " [SEX] = @SEX,\r\n" +
               " [MARITAL_STATUS] = @MARITAL_STATUS,\r\n" +
               " [EDUCATION_CODE] = @EDUCATION_CODE,\r\n" +
               " [RACE_CODE] = @RACE_CODE,\r\n" +
               " [RELIGION_CODE] = @RELIGION_CODE,\r\n" +
               " [CITIZEN_CODE] = @CITIZEN_CODE,\r\n" +
               " [NATIONAL_CODE] = @NATIONAL_CODE,\r\n" +
               " [DOBCTRY] = @DOBCTRY,\r\n" +
               " [DOB] = @DOB,\r\n" +
               " [BLOOD_TYPE] = @BLOOD_TYPE,\r\n" +
               " [BATCH_NO] = @BATCH_NO,\r\n" +
               " [IS_EPF_OLD] = @IS_EPF_OLD,\r\n" +
               " [PASSPORT_NO] = @PASSPORT_NO,\r\n" +
               " [PASSPORT_PLACE_ISSUE] = @PASSPORT_PLACE_ISSUE,\r\n" +
               " [PASSPORT_ISSUE_DATE] = @PASSPORT_ISSUE_DATE,\r\n" +
               " [PASSPORT_EXPIRE_DATE] = @PASSPORT_EXPIRE_DATE,\r\n" +
               " [SPOKEN_1] = @SPOKEN_1,\r\n" +
               " [SPOKEN_2] = @SPOKEN_2,\r\n" +
               " [SPOKEN_3] = @SPOKEN_3,\r\n" +
               " [WRITTEN_1] = @WRITTEN_1,\r\n" +
               " [WRITTEN_2] = @WRITTEN_2,\r\n" +
               " [WRITTEN_3] = @WRITTEN_3,\r\n" +
               " [HOBBY_1] = @HOBBY_1,\r\n" +
               " [HOBBY_2] = @HOBBY_2,\r\n" +
               " [HOBBY_3] = @HOBBY_3,\r\n" +
               " [LASTUPDATEDATE] = @LASTUPDATEDATE,\r\n" +
               " [ISLANG_SHOW] = @ISLANG_SHOW, \r\n" +
               " [WIN_ID] = @WIN_ID, \r\n" +
               " [MAIDEN_NAME] = @MAIDEN_NAME, \r\n" +
                " [NEW_IC_EXPIRED_DATE] = @NEW_IC_EXPIRED_DATE" +
               (employee.IsChangePhoto ? ",[PHOTOGRAPH]=@PHOTOGRAPH" : "") +
               (employee.IsChgangeFund ? ",[RFUND_CODE1]=@RFUND_CODE1" : "") +
               (employee.IsChgangeFund ? ",[RFUND_CODE2]=@RFUND_CODE2" : "") +
               (employee.IsChangeNric ? ",[NEW_IC]=@NEW_IC" : "") +
               (employee.IsChangeNric ? ",[FUND_AC_NO]=@FUND_AC_NO" : "") +
               (employee.IsChangeNric ? ",[INCOME_TAX_AC_NO]=@INCOME_TAX_AC_NO" : "") +
               (employee.IsChangeNric ? ",[E_PASS]=@E_PASS" : "") +
               "\r\n WHERE [EMP_NO] = @EMP_NO";

            // Every @ in the statement, including those in the optional clauses, becomes the
            // connection's parameter prefix, so the dictionary keys below are built with that same
            // prefix to match.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Values for the optional columns are added whether or not their clauses were
            // appended, so the parameter set has the same keys on every call. LASTUPDATEDATE, the
            // fund codes and the account numbers come from the employee wrapper, not from EItem.
            // The three nullable dates are added separately below.
            param = new Dictionary<string, object>() { 
                { dbconn.ParamSyntax + "EMP_NO", employee.EItem.EmpNo }, 
                { dbconn.ParamSyntax + "HIRED_DATE", employee.EItem.Hireddate},
                { dbconn.ParamSyntax + "EMP_NAME", employee.EItem.EmpName}, 
                { dbconn.ParamSyntax + "SURNAME", employee.EItem.SurName},
                { dbconn.ParamSyntax + "MIDDLENAME", employee.EItem.MiddleName}, 
                { dbconn.ParamSyntax + "FIRSTNAME", employee.EItem.FirstName},
                { dbconn.ParamSyntax + "EMP_ALIAS", employee.EItem.EmpAlias}, 
                { dbconn.ParamSyntax + "EMP_NATIVE_NAME", employee.EItem.EmpNativeName},
                { dbconn.ParamSyntax + "SEX_TITLE", employee.EItem.SexTitle}, 
                { dbconn.ParamSyntax + "SEX", employee.EItem.Sex},
                { dbconn.ParamSyntax + "MARITAL_STATUS", employee.EItem.MaritalStatus}, 
                { dbconn.ParamSyntax + "EDUCATION_CODE", employee.EItem.Education},
                { dbconn.ParamSyntax + "RACE_CODE", employee.EItem.RaceCode}, 
                { dbconn.ParamSyntax + "RELIGION_CODE", employee.EItem.Religion},
                { dbconn.ParamSyntax + "CITIZEN_CODE", employee.EItem.Citizen}, 
                { dbconn.ParamSyntax + "NATIONAL_CODE", employee.EItem.Nationality},
                { dbconn.ParamSyntax + "DOBCTRY", employee.EItem.CountryOfBirth}, 
                { dbconn.ParamSyntax + "DOB", employee.EItem.DateOfBirth},
                { dbconn.ParamSyntax + "BLOOD_TYPE", employee.EItem.BloodType}, 
                { dbconn.ParamSyntax + "BATCH_NO", employee.EItem.BatchNo},
                { dbconn.ParamSyntax + "IS_EPF_OLD", employee.EItem.Is_epf_old}, 
                { dbconn.ParamSyntax + "PASSPORT_NO", employee.EItem.PassportNumber},
                { dbconn.ParamSyntax + "PASSPORT_PLACE_ISSUE", employee.EItem.PassportPlaceIssue}, 
                { dbconn.ParamSyntax + "SPOKEN_1", employee.EItem.Spoken1},
                { dbconn.ParamSyntax + "SPOKEN_2", employee.EItem.Spoken2}, 
                { dbconn.ParamSyntax + "SPOKEN_3", employee.EItem.Spoken3},
                { dbconn.ParamSyntax + "WRITTEN_1", employee.EItem.Written1}, 
                { dbconn.ParamSyntax + "WRITTEN_2", employee.EItem.Written2},
                { dbconn.ParamSyntax + "WRITTEN_3", employee.EItem.Written3},
                { dbconn.ParamSyntax + "HOBBY_1", employee.EItem.Hobby1}, 
                { dbconn.ParamSyntax + "HOBBY_2", employee.EItem.Hobby2},
                { dbconn.ParamSyntax + "HOBBY_3", employee.EItem.Hobby3},
                { dbconn.ParamSyntax + "ISLANG_SHOW", employee.EItem.IsShow},
                { dbconn.ParamSyntax + "WIN_ID", employee.EItem.Win_Id}, 
                {dbconn.ParamSyntax + "MAIDEN_NAME",employee.EItem.MAIDEN_NAME}, 
                { dbconn.ParamSyntax + "LASTUPDATEDATE", employee.LastupdateDate}, 
                {dbconn.ParamSyntax + "PHOTOGRAPH", employee.EItem.EmpPhoto}, 
                {dbconn.ParamSyntax + "RFUND_CODE1",employee.RfundCode1},
                {dbconn.ParamSyntax + "RFUND_CODE2",employee.RfundCode2}, 
                {dbconn.ParamSyntax + "NEW_IC",employee.EItem.Nric}, 
                {dbconn.ParamSyntax + "FUND_AC_NO",employee.FundAccNo}, 
                {dbconn.ParamSyntax + "INCOME_TAX_AC_NO",employee.IncomeTaxAccNo}, 
                {dbconn.ParamSyntax + "E_PASS",employee.EPass} };

            // A DateTime still at its default value (year 1) is treated as not entered and stored
            // as SQL NULL; any other value is stored as given. The two passport dates below follow
            // the same rule.
            if (employee.EItem.NEW_IC_EXPIRED_DATE == new DateTime())
            {
                param.Add(dbconn.ParamSyntax + "NEW_IC_EXPIRED_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "NEW_IC_EXPIRED_DATE", employee.EItem.NEW_IC_EXPIRED_DATE);
            }
            if (employee.EItem.PassportIssueDate == new DateTime())
            {
                param.Add(dbconn.ParamSyntax + "PASSPORT_ISSUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "PASSPORT_ISSUE_DATE", employee.EItem.PassportIssueDate);
            }
            if (employee.EItem.PassportExpiredDate == new DateTime())
            {
                param.Add(dbconn.ParamSyntax + "PASSPORT_EXPIRE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "PASSPORT_EXPIRE_DATE", employee.EItem.PassportExpiredDate);
            }

            // The finally block sets the shared param member to null on both success and failure,
            // so it keeps no values from this call once the method exits.
            try
            {
                // The statement joins whatever transaction dbconn currently holds. The code then
                // treats any ErrMsg that is non-empty after trimming as a failure and raises it as
                // an exception, so callers see one error path.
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
            finally { param = null; }
        }

        /// <summary>
        /// Writes only the E_PASS column of one EMPLOYEE row, matched on EMP_NO, using the same
        /// prefix substitution and error check as the full update.
        /// </summary>
        public void UpdateEpassDB(string Epass,string EmpNo, DbConnect dbconn)
        {
            string sql = @"
 UPDATE EMPLOYEE
 SET    [E_PASS] = @E_PASS
 WHERE  EMP_NO = @EMP_NO ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>() { {dbconn.ParamSyntax + "E_PASS", Epass },
                {dbconn.ParamSyntax + "EMP_NO", EmpNo} };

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
            finally { param = null; }
        }
        #endregion

        #region Load Grid With Search Criteria

        /// <summary>
        /// Returns trimmed employee number, name and pay group, termination date and status, and
        /// hired date for an autocomplete list. It also returns SRNO, a zero-based row index in
        /// EMP_NO order, so the first row has SRNO 0 and the second has 1.
        /// </summary>
        public DataTable LoadEmployeeForAutoComplete(EmployeeSearchParam obj, DbConnect dbconn)
        {
            // Here param is a local that hides the class member, so these lookups leave the shared
            // member untouched.
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try 
            {
                // obj.XQuery and obj.UQuery are spliced in as raw SQL between the EMP_NO check and
                // the date filter, so each must be empty or a complete condition that starts with
                // AND. Because the splice happens before the Replace below, any @ inside them is
                // also turned into the parameter prefix. The last group keeps an employee when
                // LAST_PAYMENT_DATE is between StartDate and EndDate, is NULL, equals the literal
                // date in the query, or falls in a year after Year. For example, Year 2023 with a
                // last payment in 2024 keeps the row even when that date is outside the range.
                string sql = @"SELECT ROW_NUMBER() OVER (ORDER BY EMP_NO)-1 SRNO, RTRIM(EMP_NO)EMP_NO, RTRIM(EMP_NAME) EMP_NAME, TERMINATION_DATE,RTRIM(TERMINATION_STATUS)TERMINATION_STATUS, HIRED_DATE, RTRIM(PAY_GROUP) PAY_GROUP  FROM EMPLOYEE
 WHERE EMP_NO<>'' " + obj.XQuery + obj.UQuery + @"
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <YEAR(LAST_PAYMENT_DATE))";

                {
                    sql = sql.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>() { {dbconn.ParamSyntax + "Year", obj.Year },
                        {dbconn.ParamSyntax + "StartDate", obj.StartDate},
                        {dbconn.ParamSyntax + "EndDate", obj.EndDate} };

                    // dt is created before the try, so the method returns a table object even when
                    // the fill adds no rows; only a non-empty ErrMsg stops the return.
                    dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }
                }                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }

            return dt;
        }

        /// <summary>
        /// Uses the same filter as LoadEmployeeForAutoComplete but returns two columns, and
        /// EMP_NAME holds the number and name joined. For example, EMP_NO "E01" and name "NAME"
        /// give "E01 - NAME".
        /// </summary>
        public DataTable LoadEmployeeForAutoCompleteWithDesc(EmployeeSearchParam obj, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try 
            {
                string sql = @"SELECT RTRIM(EMP_NO)EMP_NO, RTRIM(EMP_NO) + ' - ' + RTRIM(EMP_NAME) EMP_NAME FROM EMPLOYEE
 WHERE EMP_NO<>'' " + obj.XQuery + obj.UQuery + @"
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <YEAR(LAST_PAYMENT_DATE))";

                {

                    sql = sql.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>() { {dbconn.ParamSyntax + "Year", obj.Year },
                        {dbconn.ParamSyntax + "StartDate", obj.StartDate},
                        {dbconn.ParamSyntax + "EndDate", obj.EndDate} };

                    dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }
                }               
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }

            return dt;
        }

        /// <summary>
        /// Uses the same filter again, with columns aliased No and EmpName, so callers bind by
        /// those aliases rather than by the table's column names.
        /// </summary>
        public DataTable LoadEmployeeNoAndNameWithQuery(EmployeeSearchParam obj, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try 
            {
                string sql = @"SELECT RTRIM(EMP_NO)No, RTRIM(EMP_NAME) EmpName FROM EMPLOYEE
 WHERE EMP_NO<>'' " + obj.XQuery + obj.UQuery + @"
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <YEAR(LAST_PAYMENT_DATE))";

                {
                    sql = sql.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>() { {dbconn.ParamSyntax + "Year", obj.Year },
                        {dbconn.ParamSyntax + "StartDate", obj.StartDate},
                        {dbconn.ParamSyntax + "EndDate", obj.EndDate} };

                    dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }
                }                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }

            return dt;
        }

        #endregion

        #region Delete Employee
        /// <summary>
        /// Deletes every row of the named table whose named column equals EmpNo. One table is
        /// handled per call, so clearing an employee from several tables takes several calls on the
        /// same dbconn transaction.
        /// </summary>
        public void DeleteEmployeeDB(string EmpNo, string TableName, string TableColumn, DbConnect dbconn)
        {
            // Each name is wrapped in square brackets with any ] doubled, so it is read as one
            // identifier; for example, A]B becomes [A]]B]. A null name becomes empty brackets.
            string sql = @"DELETE [" + (TableName ?? string.Empty).Replace("]", "]]") + "] WHERE [" + (TableColumn ?? string.Empty).Replace("]", "]]") + "] = @EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>() { {dbconn.ParamSyntax + "EMP_NO", EmpNo }};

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
            finally { param = null; }

        }
        /// <summary>
        /// Removes the SL_CODE row whose CODE equals the employee number and whose CATEGORY is MEM.
        /// The IF EXISTS check skips the delete when the database has no SL_CODE table, so the call
        /// does not fail there.
        /// </summary>
        public void DeleteCategoryMEMDB(string EmpNo, DbConnect dbconn)
        {
            string sql = @"IF EXISTS (SELECT NULL FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'SL_CODE') " + "\r\n" +
                " DELETE SL_CODE WHERE CODE =  @EMP_NO AND CATEGORY = 'MEM'";

                sql = sql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "EMP_NO", EmpNo } };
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
            finally { param = null; }

        }

        /// <summary>
        /// Uses the same guarded pattern on the CODE table, but matches the employee number against
        /// the [DESC] column and limits the delete to CATEGORY ESO with CODE SOLUTION. DESC is
        /// bracketed because it is a reserved word in SQL.
        /// </summary>
        public void DeleteCategoryESODB(string EmpNo, DbConnect dbconn)
        {
            string sql = @"IF EXISTS (SELECT NULL FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'CODE') " + "\r\n" +
               " DELETE CODE WHERE [DESC] =  @EMP_NO  AND CATEGORY = 'ESO' AND CODE = 'SOLUTION' ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "EMP_NO", EmpNo } };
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
            finally { param = null; }
        }
        #endregion

        #region Set Employee Photo to NULL
        /// <summary>
        /// Sets the stored photograph of one employee to NULL. It returns 0 when the statement
        /// succeeds. On failure ret is set to 1, but the exception is rethrown, so the caller
        /// receives the exception rather than a return value.
        /// </summary>
        public int UpdatePhotoNullDB(string EmpNo, DbConnect dbconn)
        {
            int ret = 0;
            string sql = "UPDATE EMPLOYEE SET \r\n" +
               " [PHOTOGRAPH]= NULL\r\n" +
               " WHERE [EMP_NO] = @EMP_NO";

                sql = sql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "EMP_NO", EmpNo } };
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
                ret = 1;
                throw ex;
            }
            finally { param = null; }

            return ret;
        }
        #endregion

        #region Duplicate Employee
        /// <summary>
        /// Looks up the employee with exactly this number; an empty table means no employee has it.
        /// </summary>
        public DataTable GetDuplicateByEmpNo(string EmpNo, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try 
            {
                    // The department column is a scalar subquery on CODE with category DEP. It has
                    // no alias, so callers read it by position (index 3), and it is NULL when the
                    // department code has no matching entry.
                    string sql = @"SELECT E.EMP_NO,E.EMP_NAME,E.NEW_IC,(SELECT [DESC] FROM CODE C  WHERE C.CODE = E.DEPARTMENT_CODE AND C.CATEGORY='DEP'),COMPANYCODE,HIRED_DATE  FROM EMPLOYEE E WHERE EMP_NO=@EMP_NO";
                
                    sql = sql.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "EMP_NO", EmpNo } };
                
                    // This FillTable overload takes dt by reference. Success is judged from ErrMsg
                    // below.
                    bool ret = dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);                
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }

            return dt;
        }

        /// <summary>
        /// Returns every employee whose NEW_IC equals the given value, along with name and fund
        /// account number. Nothing here limits the result to one row, so several rows can come
        /// back.
        /// </summary>
        public DataTable GetDulicateByNric(string NewIC, DbConnect dbconn)
        {
             Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try 
            {
                    string sql = @"SELECT EMP_NO,EMP_NAME,NEW_IC,FUND_AC_NO  FROM EMPLOYEE WHERE NEW_IC=@NEW_IC";
                
                    sql = sql.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "NEW_IC", NewIC } };
                
                    bool ret = dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);                
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }

            return dt;
        }
        #endregion

        #region Global Change
        /// <summary>
        /// Reads the current value of one column from one table for one employee and returns a
        /// single-column table. The column and table are named by obj.COLUMN_NAME and
        /// obj.TABLE_NAME. The WHERE clause is fixed, so the table must have an EMP_NO column.
        /// </summary>
        public DataTable GetOldvalueFromGlobalChange(GlobalChangeSchema obj, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try 
            { 
                    // Both names are bracket-quoted with ] doubled, as in DeleteEmployeeDB. The
                    // employee number comes from obj.EMP_NO_VALUE and is bound as a parameter, not
                    // spliced into the text.
                    string sql = @"SELECT [" + (obj.COLUMN_NAME ?? string.Empty).Replace("]", "]]") + "] FROM [" + (obj.TABLE_NAME ?? string.Empty).Replace("]", "]]") + "] WHERE EMP_NO=@EMP_NO";
                
                    sql = sql.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO_VALUE } };
                
                    bool ret = dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);                
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbconn.ErrMsg.Trim());
                    }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }

            return dt;
        }

        /// <summary>
        /// Returns the pass issue date, passport issue date, IC check number, confirmation date and
        /// date of birth for one employee. The table has no rows when EmpNo matches no record.
        /// </summary>
        public DataTable GetEmployeeDataForGlobalChange(string EmpNo, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try 
            {
                string sql = @"SELECT EMP_PASS_ISSUE_DATE,PASSPORT_ISSUE_DATE,IC_CHECK_NO,CONFIRM_ON_DATE,DOB  FROM EMPLOYEE WHERE EMP_NO=@EMP_NO";
                
                sql = sql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "EMP_NO", EmpNo } };
                
                bool ret = dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);                
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }

            return dt;
        }
        #endregion

    }
}
