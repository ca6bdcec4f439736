/*
 * Reads employee rows and payroll report data from the database through a DbConnect and returns
 * each result as a DataTable. Every method writes its SQL with '@' placeholders, replaces each '@'
 * with dbconn.ParamSyntax, binds values under keys built with that same prefix, and fills the
 * table with dbconn.FillTable inside dbconn.dbTrans. Failure is read from dbconn.ErrMsg after the
 * call, and a non-blank message is thrown as an Exception. Several methods keep their bindings in
 * the instance's param member instead of a local, so they share that state. The report methods
 * also paste filter fragments from Query directly into the SQL text.
 */
using System.Collections.Generic;
using Lorrerex.DbUtil;
using System;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// Returns at most two employees, numbered from 0 in SRNO by EMP_NO (ROW_NUMBER() starts at
        /// 1, so 1 is subtracted). An employee qualifies if LAST_PAYMENT_DATE falls within period's
        /// year, is NULL, equals the fixed date literal, or falls in a later year than period.Year.
        /// </summary>
        public DataTable LoadTop1EmployeeCodeAndNameAndSRNObyQueryandYear(Query query, Period period, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try
            {
                // XQuery and UQuery are concatenated straight after EMP_NO<>'' and before the next
                // AND. Each must therefore be empty or start with a connective such as AND, or the
                // statement will not parse.
                string sql = @"SELECT TOP(2) ROW_NUMBER() OVER (ORDER BY EMP_NO)-1 SRNO, RTRIM(EMP_NO)EMP_NO, RTRIM(EMP_NAME) EMP_NAME, TERMINATION_DATE,TERMINATION_STATUS,HIRED_DATE,PAY_GROUP FROM EMPLOYEE
 WHERE EMP_NO<>'' " + query.XQuery + query.UQuery + @"
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <YEAR(LAST_PAYMENT_DATE))";
                // This replaces every '@' in the whole string, including any inside the pasted
                // Query fragments, so the placeholders match the prefixed keys bound below.
                sql = sql.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object> { { dbconn.ParamSyntax + "Year", period.Year }, { dbconn.ParamSyntax + "StartDate", period.FirstDateOfYear }, { dbconn.ParamSyntax + "EndDate", period.LastDateOfYear } };
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                // The trimmed ErrMsg becomes the exception text. An empty or whitespace-only
                // ErrMsg counts as success.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }
            return dt;
        }
        
        /// <summary>
        /// Fetches the personal-profile columns for one EMP_NO. The DataTable is empty when the
        /// number matches no row.
        /// </summary>
        public DataTable LoadEmployeeByEmpNo(Employee employee, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try
            {
                // LOCAL_INDICATOR is selected only when Esetup0.LoginCountry is exactly "MALAYSIA"
                // (a case-sensitive string comparison). For any other value that column is absent
                // from the result, so callers must check for it before reading.
                string sql = "SELECT HIRED_DATE, ORI_HIRED_DATE, EMP_NAME, SURNAME, MIDDLENAME, FIRSTNAME, EMP_ALIAS, EMP_NATIVE_NAME, BATCH_NO, IS_EPF_OLD, SEX, SEX_TITLE, MARITAL_STATUS, DOB, PHOTOGRAPH, DOBCTRY, EDUCATION_CODE, BLOOD_TYPE, RACE_CODE, RELIGION_CODE, CITIZEN_CODE, NATIONAL_CODE, NEW_IC, OLD_IC, PASSPORT_NO, PASSPORT_PLACE_ISSUE, PASSPORT_ISSUE_DATE, PASSPORT_EXPIRE_DATE, ISLANG_SHOW, SPOKEN_1, SPOKEN_2, SPOKEN_3, WRITTEN_1, WRITTEN_2, WRITTEN_3, HOBBY_1, HOBBY_2, HOBBY_3, WIN_ID,MAIDEN_NAME,NEW_IC_EXPIRED_DATE, PAY_GROUP,TERMINATION_DATE " + (employee.Esetup0.LoginCountry == "MALAYSIA" ? ",[LOCAL_INDICATOR]" : "") + " FROM EMPLOYEE WHERE EMP_NO = @EMP_NO";
                sql = sql.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMP_NO", employee.No } };
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim()); 
                }
            }
            catch (Exception ex) {
                throw ex;
            }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Looks up an employee by EMP_NO for a duplicate check, returning the name, NEW_IC,
        /// company code, hire date and the department description.
        /// </summary>
        public DataTable LoadEmployeeByEmpNoForCheckDuplicate(Employee employee, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try
            {
                // The department description comes from a scalar subquery on CODE with CATEGORY
                // 'DEP'. The subquery yields NULL when no code matches and raises an SQL error if
                // more than one CODE row matches. The column has no alias in the SQL.
                string sql = @"SELECT E.EMP_NO,E.EMP_NAME,E.NEW_IC,(SELECT [DESC] FROM CODE C  WHERE C.CODE = E.DEPARTMENT_CODE AND C.CATEGORY='DEP'),COMPANYCODE,HIRED_DATE  FROM EMPLOYEE E WHERE EMP_NO=@EMP_NO";
                sql = sql.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMP_NO", employee.No } };
                bool sucess = dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Finds every employee whose NEW_IC equals employee.Nric. More than one row in the result
        /// means the identity number is shared.
        /// </summary>
        public DataTable LoadEmployeeByNricForCheckDuplicate(Employee employee, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try
            {
                string sql = @"SELECT EMP_NO,EMP_NAME,NEW_IC,FUND_AC_NO  FROM EMPLOYEE WHERE NEW_IC=@NEW_IC";
                sql = sql.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object> { { dbconn.ParamSyntax + "NEW_IC", employee.Nric } };
                bool sucess = dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Returns the DOB column for employee.No. It uses the instance's param member, which the
        /// finally block resets to null after the fill.
        /// </summary>
        public DataTable GetDOBByEmpNo(Employee employee, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string returnValue = "SELECT DOB FROM EMPLOYEE WHERE EMP_NO = @EMP_NO";
            returnValue = returnValue.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMP_NO", employee.No } };
            try
            {
                dbconn.FillTable(returnValue, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Does the same lookup as the Employee overload but takes the employee number as a plain
        /// string, bound as given without trimming.
        /// </summary>
        public DataTable GetDOBByEmpNo(string EmpNo, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string returnValue = "SELECT DOB FROM EMPLOYEE WHERE EMP_NO = @EMP_NO";
            returnValue = returnValue.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMP_NO", EmpNo } };
            try
            {
                dbconn.FillTable(returnValue, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Returns IS_EPF_OLD for the row whose EMPID equals employee.No.
        /// </summary>
        public DataTable IsEmployeeSuper(Employee employee, DbConnect dbconn)
        {
            // The placeholder is named EMP_NO but is compared with the EMPID column. The binding
            // key below uses that placeholder name.
            string Sql = "SELECT IS_EPF_OLD FROM EMPLOYEE WHERE EMPID=@EMP_NO";
            Sql = Sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMP_NO", employee.No } };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(Sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }
            return dt;
        }
        /// <summary>
        /// Maps a short grouping code to an EMPLOYEE column name, ignoring case. For example, "dep"
        /// becomes "DEPARTMENT_Code" and "PayGroup" becomes "PAY_GROUP".
        /// </summary>
        private string GetFieldNamebyCode(string code)
        {
            string datafield = "";
            // The checks are independent ifs without else. Because every literal differs, at most
            // one of them assigns datafield.
            if (code.ToUpper() == "DEP")
            {
                datafield = "DEPARTMENT_Code";
            }
            if (code.ToUpper() == "CAT")
            {
                datafield = "CATEGORY_CODE";
            }
            if (code.ToUpper() == "CST")
            {
                datafield = "COST_CENTRE_CODE";
            }
            if (code.ToUpper() == "OCU")
            {
                datafield = "OCCUPATION_CODE";
            }
            if (code.ToUpper() == "JOB")
            {
                datafield = "JOB_GRADE_CODE";
            }
            if (code.ToUpper() == "SEC")
            {
                datafield = "SECTION_CODE";
            }
            if (code.ToUpper() == "REL")
            {
                datafield = "RELIGION_CODE";
            }
            if (code.ToUpper() == "RAC")
            {
                datafield = "RACE_CODE";
            }
            if (code.ToUpper() == "GEN")
            {
                datafield = "SEX";
            }
            if (code.ToUpper() == "NAT")
            {
                datafield = "NATIONAL_CODE";
            }
            if (code.ToUpper() == "MAS")
            {
                datafield = "MARITAL_Status";
            }
            if (code.ToUpper() == "PAT")
            {
                datafield = "PAY_TYPE";
            }
            if (code.ToUpper() == "DIV")
            {
                datafield = "DIVISION_CODE";
            }
            if (code.ToUpper() == "SALARY")
            {
                datafield = "SALARY";
            }
            if (code.ToUpper() == "CLS")
            {
                datafield = "CLASSIFICATION_CODE";
            }
            if (code.ToUpper() == "LSC")
            {
                datafield = "LEAVE_SCHEME";
            }
            if (code.ToUpper() == "BEN")
            {
                datafield = "BENEFIT_SCHEME";
            }
            if (code.ToUpper() == "SVS")
            {
                datafield = "GRADE";
            }
            if (code.ToUpper() == "ENO")
            {
                datafield = "EMP_NO";
            }
            if (code.ToUpper() == "PAYGROUP")
            {
                datafield = "PAY_GROUP";
            }
            if (code.ToUpper() == "NRIC")
            {
                datafield = "NEW_IC";
            }
            // An unrecognised code returns the empty string. A null code throws
            // NullReferenceException at the first ToUpper call.
            return datafield;
        }

        /// <summary>
        /// Lists payroll transactions from P_HTRX joined to EMPLOYEE for one period and cycle,
        /// within an employee-number range. Only the transaction types selected on reportUtil are
        /// included. Department, category, cost centre and company codes are replaced by their
        /// descriptions.
        /// </summary>
        public DataTable LoadData_NPL_Shift_OT_Absent(Period period, Cycle cycle, ReportUtility reportUtil, List<Period> periodlst, List<Employee> emplst, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable("NPLSHIFTABS");

            // The CASE only relabels TRANSTYPE in the output. The later "TRANSTYPE in (...)"
            // filter tests the raw column, because a SELECT alias is not visible in WHERE. Rows
            // are kept when any of AMT_EE, RATE or FREQUENCY is nonzero. Trial-run rows are
            // excluded, and NULL is allowed explicitly because NULL <> 'T' is not true in SQL.
            string sql = @"SELECT
EMP_NO,EMP_NAME,PAYCODE,(SELECT CASE rtrim(TRANSTYPE) when '' then 'Absent'
   when 'NPL_DAY' then 'NO PAY DAY'
   when 'NPL_HOUR' then 'NO PAY HOUR'
   else TRANSTYPE end) TRANSTYPE,AMT_EE,RATE,FREQUENCY,
(select RTRIM([DESC]) from CODE where CODE=RTRIM(P_HTRX.DEPARTMENT) and CATEGORY='DEP') DEPARTMENT,
(select RTRIM([DESC]) from CODE where CODE=RTRIM(P_HTRX.CATEGORY) and CATEGORY='CAT') CATEGORY,
(select RTRIM([DESC]) from CODE where CODE=RTRIM(P_HTRX.COSTCENTER) and CATEGORY='CST') COSTCENTER,
(select RTRIM(COMPANYNAME) from Companies where COMPANYCODE=RTRIM(P_HTRX.COMPANY) ) COMPANY 
FROM EMPLOYEE,P_HTRX
WHERE EMPLOYEE.EMP_NO = P_HTRX.EMPCODE
AND PERIOD=@period and CYCLE in (@cycle)
AND (AMT_EE<>0 OR RATE<>0 OR FREQUENCY<>0) and EMPCODE between @EMP_FROM and @EMP_TO
AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL)
";

            // Each fragment is followed by a line break, so the next appended condition starts on
            // its own line.
            sql += query.UQuery + "\r\n";
            sql += query.XQuery + "\r\n";
            // A WageQuery of "Y" limits the rows to employees with an empty EMP_NO. "Q" removes
            // every employee that WQuery selects. Any other value adds no condition.
            if (query.WageQuery == "Y")
                sql += " and EMPLOYEE.EMP_NO=''\r\n";
            else if (query.WageQuery == "Q")
                sql += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")\r\n";
            // Each flag that is set appends one quoted type plus a trailing comma. For example,
            // NPL and OT give "'NPL_DAY','NPL_HOUR','OVERTIME',".
            string transtypes = "";
            if (reportUtil.CheckNPL) transtypes = transtypes + "'NPL_DAY','NPL_HOUR'," ;
            if (reportUtil.CheckOT) transtypes = transtypes + "'OVERTIME'," ;
            if (reportUtil.CheckAbsent) transtypes = transtypes + "'ABSENT'," ;
            if (reportUtil.CheckShift) transtypes = transtypes + "'SHIFT'," ;
            
            // This drops the trailing comma. At least one flag must be set: with none, the length
            // is 0 and Substring(0, -1) throws ArgumentOutOfRangeException.
            transtypes = transtypes.Substring(0, transtypes.Length-1); 
           
            sql += "and TRANSTYPE in (" + transtypes + ")";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // The period comes from periodlst[0], and emplst[0] and emplst[1] give the inclusive
            // EMPCODE range. emplst must therefore hold at least two entries. cycle.sCycle is
            // bound as a single value inside IN (...), so it matches only one CYCLE value.
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "period",  periodlst[0].Value.Trim() }, { dbconn.ParamSyntax + "cycle", cycle.sCycle },
            { dbconn.ParamSyntax + "EMP_FROM", emplst[0].Value.Trim() }, { dbconn.ParamSyntax + "EMP_TO", emplst[1].Value.Trim() } };
            dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                throw new Exception(dbconn.ErrMsg.Trim());
            return dt;
        }

        /// <summary>
        /// Builds one row per employee and period from YTDEMPL for the listed employees, joined to
        /// the CPFMAX table for period.Year. It adds year-to-date wage sums, a projected
        /// ordinary-wage limit (YTDOWLIMIT), the remaining CPFMAX, and a variance that is nonzero
        /// only in month 12.
        /// </summary>
        public DataTable GetCPFMaxSummaryReport(Period period, ReportUtility reportutil, Query query, List<Employee> emplst, List<Period> periodlst, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // emplst[0].Value is a comma-separated list of employee numbers, which may be
            // single-quoted. Splitting on ',' means an employee number containing a comma would be
            // cut in two.
            string[] empNos = emplst[0].Value.Split(',');
            string empParams = string.Empty;
            // This builds one placeholder per number. For three numbers it gives
            // "@EMP_NO0,@EMP_NO1,@EMP_NO2", which the later '@' replacement turns into provider
            // syntax.
            for (int i = 0; i < empNos.Length; i++)
                empParams += (i > 0 ? "," : "") + "@EMP_NO" + i;
            // PERIOD is used as a six-character year-month string. RIGHT(PERIOD,2) is the month,
            // and dateadd(mm, datediff(mm,0,PERIOD+'01')+1, -1) is the last day of that month.
            // NEW_SALARY is the latest EMP_PROS salary effective by that day, with ties broken by
            // the higher CAREERID. YTDOWLIMIT is chosen in order. In month 12 it is the row's
            // CPFOWWAGE. If the company's SINGAPORE flag is 'T', it is the capped wages so far
            // plus the remaining months times the salary capped at 5000. If the flag is 'F' and
            // the termination date equals the literal, it is the first month's OW. Otherwise it is
            // CPFOWWAGE. Example: month 04, 4 periods at 5000 and salary 4500 give
            // 20000+8×4500=56000, so CPFMAX=85000−56000=29000.
            string sql = @"SELECT EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,YTDEMPL.PERIOD, CONVERT(VARCHAR(20),ISNULL(EMPLOYEE.HIRED_DATE,''),103) HIRED_DATE,
SUM(YTDEMPL.CPFAWWAGE) AS CPFAWWAGE, SUM(YTDEMPL.CPFOWWAGE) AS CPFOWWAGE,SUM(YTDEMPL.EMPLOYEECPF) AS EMPLOYEECPF, 
SUM(YTDEMPL.EMPLOYERCPF) AS EMPLOYERCPF, SUM(YTDEMPL.ACTUAL_AW_PAID) AS ACTUAL_AW_PAID, CONVERT(VARCHAR(20), 
ISNULL(EMPLOYEE.TERMINATION_DATE,''),103) TERMINATION_DATE, CONVERT(VARCHAR(20), ISNULL(EMPLOYEE.LAST_PAYMENT_DATE,''),103) LAST_PAYMENT_DATE, 
COALESCE((SELECT P.IS_MALAYSIA_PAYROLL FROM PAYPARA1 P INNER JOIN COMPANIES_COUNTRIES C ON P.PROFILECODE=C.PROFILECODE 
          WHERE C.COUNTRY=@Country AND C.COMPANYCODE=EMPLOYEE.COMPANYCODE), 'F') IS_MALAYSIA_PAYROLL,
(SELECT TOP 1 NEW_SALARY FROM EMP_PROS WHERE PAY_EFFECTIVE_DATE <=dateadd(mm, datediff(mm, 0, PERIOD+'01') + 1, -1) 
 AND EMP_NO=EMPLOYEE.EMP_NO  ORDER BY EMP_NO, PAY_EFFECTIVE_DATE DESC, CAREERID DESC) NEW_SALARY,
(select sum(CPFOWWAGE) from (SELECT CPFOWWAGE FROM YTDEMPL WHERE EMP_CODE = EMPLOYEE.EMP_NO and PERIOD>=@Startperiod and PERIOD<=@Toperiod )a ) YTDOW,
(select sum(CPFAWWAGE) from (SELECT CPFAWWAGE FROM YTDEMPL WHERE EMP_CODE = EMPLOYEE.EMP_NO and PERIOD>=@Startperiod and PERIOD<=@Toperiod )a ) YTDAW, 
(select sum(ACTUAL_AW_PAID) from (SELECT ACTUAL_AW_PAID FROM YTDEMPL WHERE EMP_CODE = EMPLOYEE.EMP_NO and PERIOD>=@Startperiod and PERIOD<=@Toperiod  )a ) ACCUMAW, 
(SELECT CASE WHEN RIGHT(PERIOD,2)='12' THEN CPFOWWAGE 
             WHEN (COALESCE((SELECT P.IS_MALAYSIA_PAYROLL FROM PAYPARA1 P INNER JOIN COMPANIES_COUNTRIES C ON P.PROFILECODE=C.PROFILECODE 
                             WHERE C.COUNTRY='SINGAPORE' AND C.COMPANYCODE=EMPLOYEE.COMPANYCODE), 'F') 
                  )='T' 
             THEN ((SELECT CASE WHEN CPFOWWAGE> 5000 THEN (SELECT  MAX(row) * 5000 FROM(select ROW_NUMBER() OVER(order by (period))row FROM YTDEMPL WHERE EMP_CODE=EMPLOYEE.EMP_NO and PERIOD between @StartPeriod and @Toperiod group by PERIOD)a) 
             ELSE (SELECT SUM(CPFOWWAGE)  FROM (SELECT CASE WHEN CPFOWWAGE >5000 THEN 5000 ELSE CPFOWWAGE END CPFOWWAGE FROM YTDEMPL WHERE EMP_CODE=EMP_NO and PERIOD>=@Startperiod and PERIOD<=@Toperiod)A) END)+((12-RIGHT(PERIOD,2))* 
                   (SELECT CASE WHEN(SELECT TOP 1 NEW_SALARY FROM EMP_PROS WHERE PAY_EFFECTIVE_DATE <=dateadd(mm, datediff(mm, 0, PERIOD+'01') + 1, -1) AND EMP_NO=EMPLOYEE.EMP_NO  ORDER BY EMP_NO, PAY_EFFECTIVE_DATE DESC, CAREERID DESC) >5000 
                                THEN 5000 ELSE (SELECT TOP 1 NEW_SALARY FROM EMP_PROS WHERE PAY_EFFECTIVE_DATE <=dateadd(mm, datediff(mm, 0, PERIOD+'01') + 1, -1) AND EMP_NO=EMPLOYEE.EMP_NO  ORDER BY EMP_NO, PAY_EFFECTIVE_DATE DESC, CAREERID DESC) end) )) 
             WHEN (COALESCE((SELECT P.IS_MALAYSIA_PAYROLL FROM PAYPARA1 P INNER JOIN COMPANIES_COUNTRIES C ON P.PROFILECODE=C.PROFILECODE 
                             WHERE C.COUNTRY='SINGAPORE' AND C.COMPANYCODE=EMPLOYEE.COMPANYCODE), 'F') 
                  )='F' AND TERMINATION_DATE='1900-01-01'
            THEN (SELECT YTD1.CPFOWWAGE FROM YTDEMPL YTD1 WHERE YTD1.EMP_CODE=EMPLOYEE.EMP_NO AND  YTD1.PERIOD=LEFT(YTDEMPL.PERIOD,4)+'01' ) 
            ELSE  CPFOWWAGE END) YTDOWLIMIT, (ADJCPFWAGE) ADVCPFWAGE, (ADJCPFWAGE+CPFAWWAGE+CPFOWWAGE) CPFWAGE, 
(85000-(SELECT CASE WHEN RIGHT(PERIOD,2)='12' THEN CPFOWWAGE 
             WHEN (COALESCE((SELECT P.IS_MALAYSIA_PAYROLL FROM PAYPARA1 P INNER JOIN COMPANIES_COUNTRIES C ON P.PROFILECODE=C.PROFILECODE 
                             WHERE C.COUNTRY='SINGAPORE' AND C.COMPANYCODE=EMPLOYEE.COMPANYCODE), 'F') 
                  )='T' 
             THEN ((SELECT CASE WHEN CPFOWWAGE> 5000 THEN (SELECT  MAX(row) * 5000 FROM(select ROW_NUMBER() OVER(order by (period))row FROM YTDEMPL WHERE EMP_CODE=EMPLOYEE.EMP_NO and PERIOD between @StartPeriod and @Toperiod group by PERIOD)a) 
             ELSE (SELECT SUM(CPFOWWAGE)  FROM (SELECT CASE WHEN CPFOWWAGE >5000 THEN 5000 ELSE CPFOWWAGE END CPFOWWAGE FROM YTDEMPL WHERE EMP_CODE=EMP_NO and PERIOD>=@Startperiod and PERIOD<=@Toperiod)A) END)+((12-RIGHT(PERIOD,2))* 
                   (SELECT CASE WHEN(SELECT TOP 1 NEW_SALARY FROM EMP_PROS WHERE PAY_EFFECTIVE_DATE <=dateadd(mm, datediff(mm, 0, PERIOD+'01') + 1, -1) AND EMP_NO=EMPLOYEE.EMP_NO  ORDER BY EMP_NO, PAY_EFFECTIVE_DATE DESC, CAREERID DESC) >5000 
                                THEN 5000 ELSE (SELECT TOP 1 NEW_SALARY FROM EMP_PROS WHERE PAY_EFFECTIVE_DATE <=dateadd(mm, datediff(mm, 0, PERIOD+'01') + 1, -1) AND EMP_NO=EMPLOYEE.EMP_NO  ORDER BY EMP_NO, PAY_EFFECTIVE_DATE DESC, CAREERID DESC) end) )) 
             WHEN (COALESCE((SELECT P.IS_MALAYSIA_PAYROLL FROM PAYPARA1 P INNER JOIN COMPANIES_COUNTRIES C ON P.PROFILECODE=C.PROFILECODE 
                             WHERE C.COUNTRY='SINGAPORE' AND C.COMPANYCODE=EMPLOYEE.COMPANYCODE), 'F') 
                  )='F' AND TERMINATION_DATE='1900-01-01'
            THEN (SELECT YTD1.CPFOWWAGE FROM YTDEMPL YTD1 WHERE YTD1.EMP_CODE=EMPLOYEE.EMP_NO AND  YTD1.PERIOD=LEFT(YTDEMPL.PERIOD,4)+'01' ) 
            ELSE  CPFOWWAGE END))CPFMAX, 
(SELECT CASE WHEN RIGHT(PERIOD,2)='12' AND TERMINATION_DATE='1900-01-01' THEN (SELECT CASE WHEN ACTUAL_AW_PAID <> CPFMAX THEN ACTUAL_AW_PAID-CPFMAX ELSE 0.00 END) 
        ELSE 0.00 END) VARIANCE 
FROM EMPLOYEE, YTDEMPL, CPFMAX 
WHERE EMPLOYEE.EMP_NO IN (" + empParams + @") 
AND EMPLOYEE.EMP_NO = YTDEMPL.EMP_CODE AND YTDEMPL.PERIOD >= @Fromperiod AND YTDEMPL.PERIOD  <= @Toperiod 
AND CPFMAX.EMPCODE = EMPLOYEE.EMP_NO AND CPFMAX.[YEAR] = @Year " + "\r\n";
            // This removes from the result every employee that the WQuery fragment selects.
            if (query.WageQuery == "Q")
                sql += "AND YTDEMPL.EMP_CODE NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO<>'' " + query.WQuery + ") \r\n";
            // This repeats the VARIANCE expression as a filter, so only rows with a nonzero
            // month-12 difference remain. In both places CPFMAX names the joined table's column,
            // not the computed alias, because SQL Server does not allow a select-list alias to be
            // used in WHERE or elsewhere in the same select list.
            if (reportutil.IsOnlyCPFValriance)
                sql += "AND (SELECT CASE WHEN RIGHT(PERIOD,2)='12' AND TERMINATION_DATE='1900-01-01' \r\nTHEN (SELECT CASE WHEN ACTUAL_AW_PAID <> CPFMAX THEN ACTUAL_AW_PAID-CPFMAX ELSE 0.00 END) \r\nELSE 0.00 END)<>0\r\n";
            // The GROUP BY includes the per-row wage columns and CPFMAX, so each group normally
            // holds a single YTDEMPL row and the SUMs mostly equal the raw values.
            sql += @"GROUP BY EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,YTDEMPL.PERIOD,EMPLOYEE.TERMINATION_DATE,EMPLOYEE.HIRED_DATE, EMPLOYEE.COMPANYCODE, EMPLOYEE.LAST_PAYMENT_DATE,CPFOWWAGE,CPFAWWAGE,ACTUAL_AW_PAID,ADJCPFWAGE,CPFMAX 
ORDER BY EMPLOYEE.EMP_NAME,YTDEMPL.PERIOD;";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // Fromperiod and Toperiod are both bound to periodlst[1], so the main rows cover that
            // one period. Startperiod is periodlst[0], so the year-to-date subqueries span
            // periodlst[0] through periodlst[1].
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "Country", reportutil.Country }, { dbconn.ParamSyntax + "Startperiod", periodlst[0].Value }, { dbconn.ParamSyntax + "Fromperiod", periodlst[1].Value},{ dbconn.ParamSyntax + "Toperiod", periodlst[1].Value}, {dbconn.ParamSyntax + "Year", period.Year }};
            // Each number is trimmed, stripped of outer quotes and has doubled quotes collapsed.
            // For example, 'O''B' becomes O'B and is bound as EMP_NO1 or whichever index it has.
            for (int i = 0; i < empNos.Length; i++)
                param.Add(dbconn.ParamSyntax + "EMP_NO" + i, empNos[i].Trim().Trim('\'').Replace("''", "'"));
            dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                throw new Exception(dbconn.ErrMsg.Trim());
            return dt;
        }

        /// <summary>
        /// Returns the same columns in the same order as the summary report, but with YTDOW, YTDAW,
        /// ACCUMAW, YTDOWLIMIT, ADVCPFWAGE, CPFWAGE, CPFMAX and VARIANCE fixed at 0.00. It also
        /// covers every period from periodlst[0] to periodlst[1].
        /// </summary>
        public DataTable GetCPFMaxDetailReport(Period period, ReportUtility reportutil, Query query, List<Employee> emplst, List<Period> periodlst, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string[] empNos = emplst[0].Value.Split(',');
            string empParams = string.Empty;
            for (int i = 0; i < empNos.Length; i++)
                empParams += (i > 0 ? "," : "") + "@EMP_NO" + i;
            // The WHERE uses Startperiod and Toperiod. The Fromperiod value bound below is not
            // referenced in this SQL text.
            string sql = @"SELECT EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,YTDEMPL.PERIOD, CONVERT(VARCHAR(20),ISNULL(EMPLOYEE.HIRED_DATE,''),103) HIRED_DATE, 
SUM(YTDEMPL.CPFAWWAGE) AS CPFAWWAGE, SUM(YTDEMPL.CPFOWWAGE) AS CPFOWWAGE, 
SUM(YTDEMPL.EMPLOYEECPF) AS EMPLOYEECPF, SUM(YTDEMPL.EMPLOYERCPF) AS EMPLOYERCPF, 
SUM(YTDEMPL.ACTUAL_AW_PAID) AS ACTUAL_AW_PAID, CONVERT(VARCHAR(20), ISNULL(EMPLOYEE.TERMINATION_DATE,''),103) TERMINATION_DATE, 
CONVERT(VARCHAR(20), ISNULL(EMPLOYEE.LAST_PAYMENT_DATE,''),103) LAST_PAYMENT_DATE, 
COALESCE((SELECT P.IS_MALAYSIA_PAYROLL FROM PAYPARA1 P INNER JOIN COMPANIES_COUNTRIES C ON P.PROFILECODE=C.PROFILECODE 
WHERE C.COUNTRY=@Country AND C.COMPANYCODE=EMPLOYEE.COMPANYCODE), 'F') IS_MALAYSIA_PAYROLL, 
(SELECT TOP 1 NEW_SALARY FROM EMP_PROS WHERE PAY_EFFECTIVE_DATE <=dateadd(mm, datediff(mm, 0, PERIOD+'01') + 1, -1) 
AND EMP_NO=EMPLOYEE.EMP_NO  ORDER BY EMP_NO, PAY_EFFECTIVE_DATE DESC, CAREERID DESC)  NEW_SALARY, 0.00 YTDOW, 
0.00 YTDAW, 0.00 ACCUMAW, 0.00 YTDOWLIMIT, 0.00 ADVCPFWAGE, 0.00 CPFWAGE, 0.00 CPFMAX, 0.00 VARIANCE 
FROM EMPLOYEE, YTDEMPL, CPFMAX 
WHERE EMPLOYEE.EMP_NO IN (" + empParams + @") 
AND EMPLOYEE.EMP_NO = YTDEMPL.EMP_CODE 
AND YTDEMPL.PERIOD >= @Startperiod AND YTDEMPL.PERIOD  <= @Toperiod 
AND CPFMAX.EMPCODE = EMPLOYEE.EMP_NO 
AND CPFMAX.[YEAR] = @Year " + "\r\n";
            if (query.WageQuery == "Q")
                sql += " AND YTDEMPL.EMP_CODE NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO<>'' " + query.WQuery + ") \r\n";
            if (reportutil.IsOnlyCPFValriance)
                sql += "AND (SELECT CASE WHEN RIGHT(PERIOD,2)='12' AND TERMINATION_DATE='1900-01-01' \r\nTHEN (SELECT CASE WHEN ACTUAL_AW_PAID <> CPFMAX THEN ACTUAL_AW_PAID-CPFMAX ELSE 0.00 END) \r\nELSE 0.00 END)<>0\r\n";
            // Unlike the summary, the GROUP BY leaves out the wage columns, so the SUMs total
            // every matching YTDEMPL and CPFMAX join row for each employee and period.
            sql += @"
 GROUP BY EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,YTDEMPL.PERIOD,EMPLOYEE.TERMINATION_DATE,EMPLOYEE.HIRED_DATE, EMPLOYEE.COMPANYCODE, EMPLOYEE.LAST_PAYMENT_DATE 

 ORDER BY EMPLOYEE.EMP_NAME,YTDEMPL.PERIOD; 
";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // Startperiod and Fromperiod both take periodlst[0] and Toperiod takes periodlst[1],
            // giving an inclusive string range over PERIOD.
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "Country", reportutil.Country }, { dbconn.ParamSyntax + "Startperiod", periodlst[0].Value }, { dbconn.ParamSyntax + "Fromperiod", periodlst[0].Value }, { dbconn.ParamSyntax + "Toperiod", periodlst[1].Value }, {dbconn.ParamSyntax + "Year", period.Year }};
            for (int i = 0; i < empNos.Length; i++)
                param.Add(dbconn.ParamSyntax + "EMP_NO" + i, empNos[i].Trim().Trim('\'').Replace("''", "'"));
            dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                throw new Exception(dbconn.ErrMsg.Trim());
            return dt;
        }

    }
}
