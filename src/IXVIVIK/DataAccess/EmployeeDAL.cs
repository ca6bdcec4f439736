/*
 * Reads and writes employee rows for payroll reports and screens. Each method builds SQL text,
 * turns its "@" markers into the connection's parameter prefix, and runs it through DbConnect.
 * Most methods fill the shared param field with named values, call FillTable or ExecuteNonQuery,
 * raise a non-empty dbconn.ErrMsg as an exception, and clear param in finally. Filters that arrive
 * as raw SQL fragments on Query or EmployeeQueryItem are appended after a complete predicate, so
 * any non-empty fragment has to begin with a connector such as AND. TMSThriftLoan joins EMPLOYEE,
 * THRIFTLOAN and EMPSERV for one period, and InsertEmployeeDB writes one EMPLOYEE row whose column
 * set depends on the photo and the country.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// Holds the parameter dictionary for whichever method is running. Every method that uses
        /// it assigns a new dictionary first and sets it to null in finally, so it carries nothing
        /// between calls. Two methods declare a local param that hides this field.
        /// </summary>
        private Dictionary<string, object> param;
        /// <summary>
        /// Returns one row per employee with thrift-loan figures for the given period, plus the
        /// grouping label columns GB1 and GB2. Rows are ordered by the column named in
        /// reportUtil.OrderBy. reportUtil is changed in place, so its GroupBy values stay
        /// normalised after the call.
        /// </summary>
        public DataTable TMSThriftLoan(Period period, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            // "COMPANY" is rewritten to "COM" before it is used both to look up the EMPSERV field
            // name and as the CATEGORY parameter for the description lookup. For example, GroupBy1
            // "COMPANY" becomes "COM" in both places. Any other value, including null or empty,
            // passes through unchanged.
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;
            // FieldName1 and FieldName2 are spliced into the SQL as ESVR column names, and each is
            // used only when the matching GroupBy value is non-empty.
            string FieldName1 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
            string FieldName2 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));

            // Filled by reference through FillTable and returned as is, with no rows if nothing
            // matches.
            DataTable Table = new DataTable();
            //parameter
            param = new Dictionary<string, object>()
            {                
                {dbconn.ParamSyntax + "Period", period.Value},
                {dbconn.ParamSyntax + "GroupBy1", reportUtil.GroupBy1},
                {dbconn.ParamSyntax + "GroupBy2", reportUtil.GroupBy2}
            };
            // Each grouping column is the trimmed EMPSERV code followed by its CODE description in
            // brackets; for example, code "A1" with description "Admin" gives "A1 (Admin)". With
            // no grouping the column is an empty string. Under SQL Server's usual
            // null-concatenation setting, a code with no description row yields NULL. The three IN
            // lists come from BindList, which is handed this same param dictionary, so the
            // dictionary must already exist here. XQuery and UQuery follow the IN lists.
            string strSQLExec = "select EMPLOYEE.EMP_NO,EMP_NAME,SUBSCRIPT,LOAN,INTEREST,DEPOSIT,[TOTAL],\r\n" +
                                (!String.IsNullOrEmpty(reportUtil.GroupBy1) ? "RTRIM(ESVR." + FieldName1 + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + FieldName1 + " and CATEGORY=@GroupBy1) +')' GB1,\r\n" : "'' GB1, \r\n") +
                                ( !String.IsNullOrEmpty(reportUtil.GroupBy2) ? "RTRIM(ESVR." + FieldName2 + ") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESVR." + FieldName2 + " and CATEGORY=@GroupBy2) +')' GB2\r\n" : "'' GB2 \r\n") +
                                "FROM EMPLOYEE,THRIFTLOAN,EMPSERV ESVR \r\nwhere EMPLOYEE.EMP_NO=THRIFTLOAN.EMP_NO \r\n" +
                                "AND EMPLOYEE.EMP_NO=ESVR.EMP_NO \r\nAND ESVR.EMP_NO=THRIFTLOAN.EMP_NO \r\nAND EMPLOYEE.COMPANY_CODE=ESVR.COMPANY \r\n" +
                                "AND EMPLOYEE.DEPARTMENT_CODE=ESVR.DEPARTMENT\r\nAND ESVR.PERIOD=@PERIOD\r\n"+
                                "AND EMPLOYEE.COMPANYCODE IN (" + MultiCurrencyDAL.BindList(param, reportUtil.Company, "COMPANY", dbconn) + ") \r\nAND EMPLOYEE.DEPARTMENT_CODE IN (" + MultiCurrencyDAL.BindList(param, reportUtil.DepFrom, "DEPARTMENT", dbconn) + ") \r\n" +
                                "AND EMPLOYEE.EMP_NO IN (" + MultiCurrencyDAL.BindList(param, reportUtil.EmpFrom, "EMP_NO", dbconn) + ") \r\n" + query.XQuery + "\r\n" + query.UQuery;
            // WageQuery "Y" adds EMP_NO='' to the filter, and "Q" removes every employee matched
            // by WQuery through a NOT IN subquery. Any other value adds nothing.
            if (query.WageQuery == "Y")
                strSQLExec += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                strSQLExec += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \r\n";

            // Keeps employees whose termination status is not RE or TD. It also keeps those whose
            // termination date is blank, null, the fixed literal, or later than the first day of
            // the period. @PERIOD with '01' appended is converted with style 103, so the period
            // value must form valid style-103 text once '01' is added.
            strSQLExec += @"
 AND (EMPLOYEE.TERMINATION_STATUS NOT IN('RE', 'TD')
 OR (EMPLOYEE.TERMINATION_DATE = '' OR EMPLOYEE.TERMINATION_DATE IS NULL OR EMPLOYEE.TERMINATION_DATE = '01/01/1900' OR EMPLOYEE.TERMINATION_DATE > CONVERT(datetime, @PERIOD + '01', 103)))";

            // OrderBy goes straight into the SQL after "EMPLOYEE.", so it must name an existing
            // EMPLOYEE column.
            strSQLExec += "ORDER BY EMPLOYEE." + reportUtil.OrderBy + "\r\n";
            // Runs after all fragments are appended, so every "@" in the text becomes
            // dbconn.ParamSyntax, including any inside XQuery, UQuery or WQuery. The dictionary
            // keys are built with the same prefix, so they match.
            strSQLExec = strSQLExec.Replace("@", dbconn.ParamSyntax);
            try
            {
                // Passes false where the other methods pass dbconn.dbTrans, and passes Table by
                // reference.
                dbconn.FillTable(strSQLExec, false, ref Table, param);
                // DbConnect reports failures through ErrMsg, so a non-empty message after the call
                // is raised as an exception. ErrMsg must not be null, because Trim is called on
                // it.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                // Passes the caught exception back to the caller, so database errors and ErrMsg
                // failures both leave this method as exceptions.
                throw exp;
            }
            finally
            {
                // Runs on success and failure alike, so param never keeps values from this call.
                param = null;
            }
            // Reached only when neither the call nor ErrMsg reported a failure. The table may be
            // empty.
            return Table;
        }

        /// <summary>
        /// Returns the EMPLOYEE row for obj.EmpNo, with category, cost centre, department and
        /// salary taken from that employee's EMPSERV row for obj.Period. An unknown EmpNo gives an
        /// empty table.
        /// </summary>
        public DataTable GetEmployeeInformationByEmpNo(EmployeeQueryItem obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Each bracketed EMPSERV lookup is a scalar subquery, so it gives NULL when no row
            // exists for the period and fails if more than one row matches. Query.Decrypt returns
            // the SQL expression used for NEW_SALARY, chosen by dbconn.IsEncrypt, and its result
            // is aliased BASIC_SALARY.
            String strSQLExec = @" SELECT EMP_NO,RTRIM(UPPER(EMP_NAME))EMP_NAME,DOB,PAY_GROUP,HIRED_DATE,TERMINATION_DATE, 
 LAST_PAYMENT_DATE,LOCAL_CURR_CODE,FCURR_CODE,EMPLOYER_CPF_REF, 
 CATEGORY_CODE = (SELECT CATEGORY FROM EMPSERV WHERE PERIOD = @PERIOD AND EMP_NO = @EMP_NO),
 COST_CENTRE_CODE = (SELECT COST_CENTRE FROM EMPSERV WHERE PERIOD = @PERIOD AND EMP_NO = @EMP_NO),
 DEPARTMENT_CODE = (SELECT DEPARTMENT FROM EMPSERV WHERE PERIOD = @PERIOD AND EMP_NO = @EMP_NO),
 RTRIM(RFUND_CODE1)RFUND_CODE1, RTRIM(RFUND_CODE2)RFUND_CODE2, 
 (SELECT " + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + " FROM EMPSERV WHERE EMP_NO = @EMP_NO AND PERIOD = @PERIOD)BASIC_SALARY,\r\n" +
 " COMPANYCODE,IS_SEMI_MTH,PAY_TYPE,FUND_LEVY,PR_APPROVE_DATE,IS_CHG_FUND FROM EMPLOYEE WHERE EMP_NO=@EMP_NO ";
            // Here the conversion happens before the dictionary is built, since nothing is
            // appended afterwards. The keys below use the same prefix, so they match the converted
            // markers.
            strSQLExec = strSQLExec.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {                
                {dbconn.ParamSyntax + "PERIOD", obj.Period},
                {dbconn.ParamSyntax + "EMP_NO", obj.EmpNo},
            };
            try
            {
                dbconn.FillTable(strSQLExec, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Lists each employee that has P_HTRX rows for obj.Period and obj.Cycle. It keeps either
        /// trial-run rows or non-trial rows, according to obj.TrialRun.
        /// </summary>
        public DataTable GetProcessEmployeeByPeriodAndCycle(EmployeeQueryItem obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // {QUERY} is a text placeholder, not a bound parameter; it is replaced further down by
            // Xquery followed by Uquery.
            string strSQLExec = @" SELECT RTRIM(EMP_NO)EMP_NO,RTRIM(EMP_NAME)EMP_NAME 
 FROM P_HTRX,EMPLOYEE 
 WHERE P_HTRX.EMPCODE = EMPLOYEE.EMP_NO AND EMPLOYEE.EMP_NO<> '' {QUERY}
 AND P_HTRX.PERIOD = @PERIOD AND CYCLE=@CYCLE ";
            // The two checks are exclusive. TrialRun "T" keeps only rows with TRIAL_RUN 'T'. Any
            // other value, null included, keeps rows whose TRIAL_RUN is not 'T' or is NULL.
            if (obj.TrialRun != "T")
            {
                strSQLExec += "\r\n AND(TRIAL_RUN<>'T' OR TRIAL_RUN IS NULL)";
            }
            if (obj.TrialRun == "T")
            {
                strSQLExec += "\r\n AND TRIAL_RUN='T' ";
            }
            // A non-empty Wquery drops the employees its filter matches, through a NOT IN
            // subquery.
            if (obj.Wquery != string.Empty)
                strSQLExec += " AND EMP_NO NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO<>'' " + obj.Wquery + ")";

            // Grouping collapses the many P_HTRX rows one employee can have in a period and cycle
            // into a single row per employee.
            strSQLExec += @"
 GROUP BY P_HTRX.EMPCODE,EMP_NAME,EMP_NO 
 ORDER BY EMP_NO ";
            // Runs before {QUERY} is filled in, so "@" inside Wquery is converted but "@" inside
            // Xquery or Uquery is not.
            strSQLExec = strSQLExec.Replace("@", dbconn.ParamSyntax);
            //Parameter
            param = new Dictionary<string, object>()
                    {
                        { dbconn.ParamSyntax + "PERIOD" , obj.Period},
                        { dbconn.ParamSyntax + "CYCLE" , obj.Cycle},
                        { dbconn.ParamSyntax + "QUERY" , obj.Xquery + obj.Uquery},
                    };
            // The fragment is read back from the QUERY entry and pasted into the SQL, while the
            // entry stays in the dictionary passed to FillTable. For example, Xquery " AND A=1"
            // and Uquery " AND B=2" give " AND A=1 AND B=2" in place of {QUERY}.
            strSQLExec = strSQLExec.Replace("{QUERY}", param[dbconn.ParamSyntax + "QUERY"].ToString());
            try
            {
                dbconn.FillTable(strSQLExec, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the distinct company codes of employees that match XQuery and UQuery. No values
        /// are bound.
        /// </summary>
        public DataTable LoadCompanyAccessNONE(Query query, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();

            try
            {
                // XQuery and UQuery are appended right after EMP_NO<>'', so a non-empty fragment
                // must start with a connector.
                string SQL = @"SELECT DISTINCT COMPANYCODE " +
                               " FROM EMPLOYEE\r\n WHERE EMP_NO<>'' " + query.XQuery + query.UQuery;
                
                // Only markers inside the appended fragments can change, since the fixed text has
                // no "@".
                SQL = SQL.Replace("@", dbconn.ParamSyntax);       
             
                // Called without a parameter dictionary, so any marker left in the fragments has
                // no value bound to it.
                dbconn.FillTable(SQL, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
            return dt;

        }

        /// <summary>
        /// Returns the organisational codes of the EMPLOYEE row for empNo, or an empty table if
        /// there is none.
        /// </summary>
        public DataTable LoadCareerDataForModifyPage(string empNo, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string strSQLExec = @" SELECT DEPARTMENT_CODE,COST_CENTRE_CODE,CATEGORY_CODE, 
 COMPANY_CODE,EMPLOYER_CPF_REF,SECTION_CODE,DIVISION_CODE,CLASSIFICATION_CODE 
 FROM EMPLOYEE WHERE EMP_NO=@EMP_NO ";

            strSQLExec = strSQLExec.Replace("@", dbconn.ParamSyntax);
            // Built after the conversion with the same prefix, so the key matches the converted
            // EMP_NO marker.
            param = new Dictionary<string, object>()
            {                
                {dbconn.ParamSyntax + "EMP_NO", empNo},
            };
            try
            {
                dbconn.FillTable(strSQLExec, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
            return dt;           
        }

        /// <summary>
        /// Returns the personal, passport and photograph fields of one EMPLOYEE row. Here the try
        /// block covers building the SQL as well as running it.
        /// </summary>
        public DataTable LoadEmployeeByEmpNo(string EmpNo, DbConnect dbconn)
        {
            // This local dictionary hides the param field and is replaced inside the try, so the
            // field is left untouched by this method.
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();

            try
            {
                string SQL = @"SELECT HIRED_DATE, ORI_HIRED_DATE, EMP_NAME, SURNAME, MIDDLENAME, FIRSTNAME, EMP_ALIAS, EMP_NATIVE_NAME, BATCH_NO, IS_EPF_OLD, SEX, " +
                                "SEX_TITLE, MARITAL_STATUS, DOB, PHOTOGRAPH, DOBCTRY, EDUCATION_CODE, BLOOD_TYPE, RACE_CODE, RELIGION_CODE, " +
                                "CITIZEN_CODE, NATIONAL_CODE, NEW_IC, PASSPORT_NO, PASSPORT_PLACE_ISSUE, PASSPORT_ISSUE_DATE, PASSPORT_EXPIRE_DATE, ISLANG_SHOW, " +
                                "SPOKEN_1, SPOKEN_2, SPOKEN_3,WRITTEN_1, WRITTEN_2, WRITTEN_3, HOBBY_1, HOBBY_2, HOBBY_3, WIN_ID,MAIDEN_NAME,NEW_IC_EXPIRED_DATE, " +
                                "PAY_GROUP,TERMINATION_DATE FROM EMPLOYEE WHERE EMP_NO = @EMP_NO";
                // Conversion comes before the dictionary is built, and the key uses the same
                // prefix as the converted marker.
                SQL = SQL.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>
				{
					{ dbconn.ParamSyntax + "EMP_NO"        , EmpNo}
				};
                dbconn.FillTable(SQL, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                param = null;
            }
            return dt;

        }

        /// <summary>
        /// Inserts one EMPLOYEE row from employee and its EItem. country decides whether TAX_STATUS
        /// is written, and EItem.EmpPhoto decides whether PHOTOGRAPH is written.
        /// </summary>
        public void InsertEmployeeDB( EmployeeInserItem employee, string country, DbConnect dbconn)
        {             
            // The column list and the VALUES list must stay the same length and order. The
            // optional PHOTOGRAPH and TAX_STATUS entries are appended to both under identical
            // conditions. The country test upper-cases the value, so "indonesia" matches too, and
            // country must not be null.
            string Insert = @"INSERT INTO EMPLOYEE
 ([EMP_NO],[HIRED_DATE],[ORI_HIRED_DATE],[EMP_NAME],[SURNAME],[MIDDLENAME],[FIRSTNAME],[EMP_ALIAS],[EMP_NATIVE_NAME],
 [SEX],[SEX_TITLE],[RETIRE_AGE_DATE],[RETIRE_AGE],[MARITAL_STATUS],[EDUCATION_CODE],[RACE_CODE],[RELIGION_CODE],
 [CITIZEN_CODE],[NATIONAL_CODE],[DOBCTRY],[PAY_TYPE],[DOB],[BLOOD_TYPE],[BATCH_NO],
 [IS_EPF_OLD],[NEW_IC],[E_PASS],[FUND_AC_NO],[WP_TYPE],[EP_TYPE],[INCOME_TAX_AC_NO],[FUND_LEVY],
 [RFUND_CODE1],[RFUND_CODE2],[PASSPORT_NO],[PASSPORT_PLACE_ISSUE],[TERMINATION_STATUS],[PASSPORT_ISSUE_DATE],[PASSPORT_EXPIRE_DATE],
 [SPOKEN_1],[SPOKEN_2],[SPOKEN_3],[WRITTEN_1],[WRITTEN_2],[WRITTEN_3],
 [HOBBY_1],[HOBBY_2],[HOBBY_3],[COMPANYCODE],[COMPANY_CODE],
 [PAY_GROUP],[DAYRATE_FMLR_CODE],[NPLRATE_FMLR_CODE],[HRS_WORK_PERYEAR],[DAY_WORK_PERWEEK],
 [BONUS_FACTOR],[IS_SEMI_MTH],[NOTICE_PRD],[NOTICE_BY],[NK_NO],
 [FUND_CLASS],[IS_CHG_FUND],[COST_CENTRE_CODE],[DEPARTMENT_CODE],[CATEGORY_CODE],
 [OCCUPATION_CODE],[DIVISION_CODE],[SECTION_CODE],[GRADE],[CLASSIFICATION_CODE],
 [BANK_ID],[BANK_BRANCH_CODE],[EMPLOYER_CPF_REF],[PROBATION_PRD],
 [CONFIRM_ON_DATE],[CONFIRM_DUE_DATE],[IC_CHECK_NO],[LASTUPDATEDATE],[WIN_ID],[NEW_IC_EXPIRED_DATE],[MAIDEN_NAME]
 " + (employee.EItem.EmpPhoto != null ? ",[PHOTOGRAPH]" : "") + @"
 " + (country.ToUpper() == "INDONESIA" ? ",[TAX_STATUS]" : "") + @")
 Values 
(@EMP_NO,@HIRED_DATE,@ORI_HIRED_DATE,@EMP_NAME,@SURNAME,@MIDDLENAME,@FIRSTNAME,@EMP_ALIAS,@EMP_NATIVE_NAME, 
 @SEX,@SEX_TITLE,@RETIRE_AGE_DATE,@RETIRE_AGE,@MARITAL_STATUS,@EDUCATION_CODE,@RACE_CODE,@RELIGION_CODE,
 @CITIZEN_CODE,@NATIONAL_CODE,@DOBCTRY,@PAY_TYPE,@DOB,@BLOOD_TYPE,@BATCH_NO,
 @IS_EPF_OLD,@NEW_IC,@E_PASS,@FUND_AC_NO,@WP_TYPE,@EP_TYPE,@INCOME_TAX_AC_NO,@FUND_LEVY,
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
 " + (employee.EItem.EmpPhoto != null ? ",@PHOTOGRAPH" : "") + @"
 " + (country.ToUpper() == "INDONESIA" ? ",@TAX_STATUS" : "") + ")";

            // Every "@" in the text is converted, and the dictionary keys below use the same
            // prefix so each placeholder finds its value.
            Insert = Insert.Replace("@", dbconn.ParamSyntax);
            // TAX_STATUS is filled from MaritalStatus and is in the dictionary for every country,
            // though its column and placeholder appear only for Indonesia. COMPANYCODE and
            // COMPANY_CODE both get employee.CompanyCode. NOTICE_PRD is always "0" and NOTICE_BY
            // is always empty. Keys added later must not repeat any key here, since Dictionary.Add
            // throws on a duplicate.
            param = new Dictionary<string, object>()
                    {
                        {dbconn.ParamSyntax + "EMP_NO"                  ,employee.EItem.EmpNo},
                        {dbconn.ParamSyntax + "HIRED_DATE"              ,employee.EItem.Hireddate},
                        {dbconn.ParamSyntax + "ORI_HIRED_DATE"          ,employee.EItem.OriginalHireddate},
                        {dbconn.ParamSyntax + "EMP_NAME"                ,employee.EItem.EmpName},
                        {dbconn.ParamSyntax + "SURNAME"                 ,employee.EItem.SurName},
                        {dbconn.ParamSyntax + "MIDDLENAME"              ,employee.EItem.MiddleName},
                        {dbconn.ParamSyntax + "FIRSTNAME"               ,employee.EItem.FirstName},
                        {dbconn.ParamSyntax + "EMP_ALIAS"               ,employee.EItem.EmpAlias},
                        {dbconn.ParamSyntax + "EMP_NATIVE_NAME"         ,employee.EItem.EmpNativeName},
                        {dbconn.ParamSyntax + "SEX"                     ,employee.EItem.Sex},
                        {dbconn.ParamSyntax + "SEX_TITLE"               ,employee.EItem.SexTitle},
                        {dbconn.ParamSyntax + "RETIRE_AGE"              ,employee.RetiredAge},
                        {dbconn.ParamSyntax + "MARITAL_STATUS"          ,employee.EItem.MaritalStatus},
                        {dbconn.ParamSyntax + "EDUCATION_CODE"          ,employee.EItem.Education},
                        {dbconn.ParamSyntax + "RACE_CODE"               ,employee.EItem.RaceCode},
                        {dbconn.ParamSyntax + "RELIGION_CODE"           ,employee.EItem.Religion},
                        {dbconn.ParamSyntax + "CITIZEN_CODE"            ,employee.EItem.Citizen},
                        {dbconn.ParamSyntax + "NATIONAL_CODE"           ,employee.EItem.Nationality},
                        {dbconn.ParamSyntax + "DOBCTRY"                 ,employee.EItem.CountryOfBirth},
                        {dbconn.ParamSyntax + "PAY_TYPE"                ,employee.PayType},
                        {dbconn.ParamSyntax + "DOB"                     ,employee.EItem.DateOfBirth},
                        {dbconn.ParamSyntax + "BLOOD_TYPE"              ,employee.EItem.BloodType},
                        {dbconn.ParamSyntax + "BATCH_NO"                ,employee.EItem.BatchNo},
                        {dbconn.ParamSyntax + "IS_EPF_OLD"              ,employee.EItem.Is_epf_old},

                        {dbconn.ParamSyntax + "NEW_IC"                  ,employee.EItem.Nric},
                        {dbconn.ParamSyntax + "E_PASS"                  ,employee.EPass},
                        {dbconn.ParamSyntax + "FUND_AC_NO"              ,employee.FundAccNo},
                        {dbconn.ParamSyntax + "WP_TYPE"                 ,employee.Wptype},
                        {dbconn.ParamSyntax + "EP_TYPE"                 ,employee.Eptype},
                        {dbconn.ParamSyntax + "INCOME_TAX_AC_NO"        ,employee.IncomeTaxAccNo},
                        {dbconn.ParamSyntax + "FUND_LEVY"               ,employee.FundLevy},
                        {dbconn.ParamSyntax + "RFUND_CODE1"             ,employee.RfundCode1},
                        {dbconn.ParamSyntax + "RFUND_CODE2"             ,employee.RfundCode2},
                        {dbconn.ParamSyntax + "PASSPORT_NO"             ,employee.EItem.PassportNumber},
                        {dbconn.ParamSyntax + "PASSPORT_PLACE_ISSUE"    ,employee.EItem.PassportPlaceIssue},
                        {dbconn.ParamSyntax + "TERMINATION_STATUS"      ,employee.TerminationStatus},
                        
                        {dbconn.ParamSyntax + "SPOKEN_1"                ,employee.EItem.Spoken1},
                        {dbconn.ParamSyntax + "SPOKEN_2"                ,employee.EItem.Spoken2},
                        {dbconn.ParamSyntax + "SPOKEN_3"                ,employee.EItem.Spoken3},
                        {dbconn.ParamSyntax + "WRITTEN_1"               ,employee.EItem.Written1},
                        {dbconn.ParamSyntax + "WRITTEN_2"               ,employee.EItem.Written2},
                        {dbconn.ParamSyntax + "WRITTEN_3"               ,employee.EItem.Written3},

                        {dbconn.ParamSyntax + "HOBBY_1"                 ,employee.EItem.Hobby1},
                        {dbconn.ParamSyntax + "HOBBY_2"                 ,employee.EItem.Hobby2},
                        {dbconn.ParamSyntax + "HOBBY_3"                 ,employee.EItem.Hobby3},
                        {dbconn.ParamSyntax + "COMPANYCODE"             ,employee.CompanyCode},
                        {dbconn.ParamSyntax + "COMPANY_CODE"            ,employee.CompanyCode},
                        
                        {dbconn.ParamSyntax + "PAY_GROUP"               ,employee.PayGroup},
                        {dbconn.ParamSyntax + "DAYRATE_FMLR_CODE"       ,employee.DailyRateFormula},
                        {dbconn.ParamSyntax + "NPLRATE_FMLR_CODE"       ,employee.NplFormula},
                        {dbconn.ParamSyntax + "HRS_WORK_PERYEAR"        ,employee.HourWorkPerYear},
                        {dbconn.ParamSyntax + "DAY_WORK_PERWEEK"        ,employee.DayWorkPerWeek},
                        {dbconn.ParamSyntax + "BONUS_FACTOR"            ,employee.BonusFactor},
                        {dbconn.ParamSyntax + "IS_SEMI_MTH"             ,employee.DefaultSemiMonth},
                        {dbconn.ParamSyntax + "NOTICE_PRD"              ,"0"},
                        {dbconn.ParamSyntax + "NOTICE_BY"               ,""},
                        {dbconn.ParamSyntax + "NK_NO"                   ,employee.NkNo},

                        {dbconn.ParamSyntax + "FUND_CLASS"              ,employee.FundClass},
                        {dbconn.ParamSyntax + "IS_CHG_FUND"             , employee.IsChgangeFund},
                        {dbconn.ParamSyntax + "COST_CENTRE_CODE"        , employee.CostCentre},
                        {dbconn.ParamSyntax + "DEPARTMENT_CODE"         , employee.Department},
                        {dbconn.ParamSyntax + "CATEGORY_CODE"           , employee.Category},
                        {dbconn.ParamSyntax + "OCCUPATION_CODE"         ,employee.Occupation},
                        {dbconn.ParamSyntax + "DIVISION_CODE"           ,employee.Division},
                        {dbconn.ParamSyntax + "SECTION_CODE"            ,employee.Section},
                        {dbconn.ParamSyntax + "GRADE"                   ,employee.Grade},
                        {dbconn.ParamSyntax + "CLASSIFICATION_CODE"     ,employee.Classification},

                        {dbconn.ParamSyntax + "BANK_ID"                 ,employee.BankID},
                        {dbconn.ParamSyntax + "BANK_BRANCH_CODE"        ,employee.BankBranch},
                        {dbconn.ParamSyntax + "EMPLOYER_CPF_REF"        ,employee.EItem.EmployerCpfReference},
                        {dbconn.ParamSyntax + "PROBATION_PRD"           ,employee.ProbationPeriod},
                        {dbconn.ParamSyntax + "IC_CHECK_NO"             ,employee.IcCheckNo},
                        {dbconn.ParamSyntax + "LASTUPDATEDATE"          ,employee.LastupdateDate},
                        {dbconn.ParamSyntax + "WIN_ID"                  ,employee.EItem.Win_Id},
                        {dbconn.ParamSyntax + "MAIDEN_NAME"             ,employee.EItem.MAIDEN_NAME},
                        {dbconn.ParamSyntax + "TAX_STATUS"              , employee.EItem.MaritalStatus}
                    };
            // Added only when a photo exists, matching the conditional PHOTOGRAPH column and
            // placeholder.
            if (employee.EItem.EmpPhoto != null)
            {
                param.Add(dbconn.ParamSyntax + "PHOTOGRAPH"             ,employee.EItem.EmpPhoto);
            }

            // An unset date, default(DateTime), is stored as DBNull, so the column gets NULL
            // rather than the minimum date. The same rule applies to every date check below.
            if (employee.EItem.NEW_IC_EXPIRED_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "NEW_IC_EXPIRED_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "NEW_IC_EXPIRED_DATE", employee.EItem.NEW_IC_EXPIRED_DATE);
            }

            // For example, an employee with no retirement date keeps RetiredAgeDate at
            // default(DateTime), so RETIRE_AGE_DATE is written as NULL.
            if (employee.RetiredAgeDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE"        ,DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE"        ,employee.RetiredAgeDate);
            }      
            
            if (employee.EItem.PassportIssueDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "PASSPORT_ISSUE_DATE"    ,DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "PASSPORT_ISSUE_DATE"    ,employee.EItem.PassportIssueDate);
            }

            if (employee.EItem.PassportExpiredDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "PASSPORT_EXPIRE_DATE"   ,DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "PASSPORT_EXPIRE_DATE"   ,employee.EItem.PassportExpiredDate);
            }

            // Confirmation dates follow the same unset-to-NULL rule as the dates above.
            if (employee.ConfirmOnDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE"        ,DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE"        ,employee.ConfirmOnDate);
            }

            if (employee.ConfirmDueDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE"       ,DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE"       ,employee.ConfirmDueDate);
            }

            try
            {
                // Sends the insert with all bound values. A failure surfaces either from the call
                // itself or from ErrMsg just after it.
                dbconn.ExecuteNonQuery(Insert, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                // Clearing the field in finally leaves no employee data in it after the insert,
                // whether the insert succeeded or not.
                param = null;
            }
        }

    }
}
