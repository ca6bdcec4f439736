/*
 * Reads employee data for payroll screens and reports by building SQL text, running it through a
 * DbConnect, and returning a DataRow or DataTable. Most methods follow the same path. They compose
 * the query, turn each '@' into dbconn.ParamSyntax, and fill the shared param field with names
 * built from that same prefix. They then call FillTable on dbconn.dbTrans and treat a non-empty
 * dbconn.ErrMsg as failure. Filter fragments from Query, EmployeeData, EmployeeQueryItem and
 * ReportCodeM objects are appended to the SQL as text rather than bound. Because param is one
 * field reset to null after each query, concurrent calls on one instance would overwrite each
 * other's parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        #region GET DATAROW
        /// <summary>
        /// GetAllEmployeeByEmpNo
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataRow GetAllEmployeeByEmpNo(Employee obj, DbConnect dbconn)
        {
            // Looks up the employee whose EMP_NO equals obj.OldNo and returns the first matching
            // row. When nothing matches, dt.Rows[0] throws outside the try block, so that case
            // does no rollback.
            DataTable dt = new DataTable();
            string _strQry = @"SELECT * FROM EMPLOYEE WHERE EMP_NO=@EMP_NO";
            // Every '@' is swapped for the provider's parameter prefix, so the dictionary keys
            // below are built from the same ParamSyntax to match the converted placeholders.
            _strQry = _strQry.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.OldNo);

            try
            {
                dbconn.FillTable(_strQry, dbconn.dbTrans, ref dt, param);
                // A non-empty dbconn.ErrMsg after FillTable is treated as failure and rethrown
                // with that text. A message of only whitespace counts as success.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                // A failure here rolls back the whole transaction held by dbconn, including work
                // done earlier in it by other calls, before the exception reaches the caller.
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                // The shared field is reset whether the query succeeded or failed.
                param = null;//Clear
            }
            
            return dt.Rows[0];
        }

        #endregion
        #region Load DATATABLE
        /// <summary>
        /// LoadHideWageEmployee
        /// </summary>
        /// <param name="query"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadHideWageEmployee(Query query, DbConnect dbconn) { 
        // Returns only EMP_NO values. The whole filter comes from query.WageQuery appended to the
        // fixed EMP_NO<>'' condition, and since the '@' conversion runs after the append,
        // placeholders inside that fragment are converted too.
        DataTable dt = new DataTable();
        string strQry = @"SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO<>'' " + query.WageQuery;
        strQry = strQry.Replace("@", dbconn.ParamSyntax);
        try
        {
            // No parameter dictionary is passed, so the WageQuery fragment has to carry literal
            // values rather than placeholders needing bound values.
            dbconn.FillTable(strQry, dbconn.dbTrans, ref dt);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                throw new Exception(dbconn.ErrMsg.Trim());
        }
        catch (Exception ex)
        {
            dbconn.TransRollback();
            throw ex;
        }
        finally
        {
            // param is cleared even though this method never assigns it, so after the call the
            // shared field is null.
            param = null;//Clear
        }
        return dt;   
        }
        /// <summary>
        /// LoadHideWageEmployee by EMP_NO
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadHideWageEmployeeByEmpNo(EmployeeData obj, DbConnect dbconn)
        {
            // Checks one employee, obj.EMP_NO, against the extra filter in obj.WQUERY. An empty
            // table means that employee is not matched by the filter.
            DataTable dt = new DataTable();
            string strQry = @"SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO=@EMP_NO {QUERY}";
            strQry = strQry.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO);
            param.Add(dbconn.ParamSyntax + "QUERY", obj.WQUERY);
            // The WQUERY text is put in place of {QUERY} after the '@' conversion, so any '@'
            // inside it stays as written. The text also stays in the dictionary as a QUERY entry
            // handed to FillTable.
            strQry = strQry.Replace("{QUERY}", param["@QUERY"].ToString());
            try
            {
                dbconn.FillTable(strQry, dbconn.dbTrans, ref dt,param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                param = null;//Clear
            }
            return dt;      
        }
        /// <summary>
        /// LoadHideWageEmployee by EMP_NO
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadHideWageEmployeeByEmpNo(EmployeeQueryItem obj, DbConnect dbconn)
        {
            // Same query as the EmployeeData overload, reading EmpNo and Wquery from an
            // EmployeeQueryItem instead.
            DataTable dt = new DataTable();
            string strQry = @"SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO=@EMP_NO {QUERY}";
            strQry = strQry.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.EmpNo);
            param.Add(dbconn.ParamSyntax + "QUERY", obj.Wquery);
            strQry = strQry.Replace("{QUERY}", param["@QUERY"].ToString());
            try
            {
                dbconn.FillTable(strQry, dbconn.dbTrans, ref dt,param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                param = null;//Clear
            }
            return dt;
        }
        /// <summary>
        /// LoadEmpNoAndNameForEmailPayslip
        /// </summary>
        /// <param name="query"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadEmpNoAndNameForEmailPayslip(Category groupby, Category filterby,
            Company company, Period period, Query query, DbConnect dbconn)
        {
            // Builds the recipient list for emailed payslips: one row per employee holding a
            // TPAYSLIP row for the period and cycle, with CODE, DESC, EMAIL_AC_NO and E_PASS
            // columns.
            DataTable dt = new DataTable();
            // ROW_NUMBER()-1 makes ROWNO zero-based in EMP_NO order. With three employees, the
            // first gets 0 and the last gets 2.
            string strQry = @" SELECT ROW_NUMBER() OVER (ORDER BY EMP_NO)-1 ROWNO, RTRIM(EMP_NO) CODE, EMP_NAME [DESC],EMAIL_AC_NO,E_PASS
 FROM EMPLOYEE,TPAYSLIP
 WHERE EMP_NO<>'' ";
            // An empty company code widens the filter to any employee with a non-empty
            // COMPANYCODE. Otherwise the bound COMPANYCODE parameter must match.
            if (company.Code == "")
                strQry += " AND EMPLOYEE.COMPANYCODE<>'' ";
            else
                strQry += " AND EMPLOYEE.COMPANYCODE=@COMPANYCODE ";
            // Category filtering applies only when groupby has a code. filterby.Description is
            // inserted as an EMPLOYEE column name, and that column's value must be an active CODE
            // row whose CATEGORY is groupby.Code.
            if (groupby.Code != "")
            {
                // With filterby.Code set, the column must equal that single code. Without it, any
                // active code in the category passes.
                if (filterby.Code != "")
                {
                    strQry += " AND " + filterby.Description + " IN (SELECT CODE FROM CODE WHERE CATEGORY = @CATEGORY" +
                        " AND CODE=@CODE AND ISACTIVE = 1)";
                }
                else
                {
                    strQry += " AND " + filterby.Description + " IN (SELECT CODE FROM CODE WHERE CATEGORY = @CATEGORY AND ISACTIVE = 1)";
                }
            }
            // Keeps employees whose LAST_PAYMENT_DATE is on or after the first date of the
            // period's year, is NULL, or equals the fixed literal date. The join EMP_NO = EMPCODE
            // plus the GROUP BY collapse several payslip rows into one row per employee.
            strQry += @"
 AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
 OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
 AND EMPLOYEE.EMP_NO <>'' " + query.UQuery + @"
 AND EMP_NO = EMPCODE AND PERIOD = @PERIOD AND CYCLE = @CYCLE 
 GROUP BY EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME,
 EMPLOYEE.EMAIL_AC_NO, EMPLOYEE.E_PASS 
 ORDER BY EMPLOYEE.EMP_NO";
            strQry = strQry.Replace("@", dbconn.ParamSyntax);
            // All six parameters are added every time, including COMPANYCODE, CODE and CATEGORY
            // when the branches above left them out of the SQL.
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", period.FirstDateOfYear);
            param.Add(dbconn.ParamSyntax + "COMPANYCODE", company.Code);
            param.Add(dbconn.ParamSyntax + "CODE", filterby.Code);
            param.Add(dbconn.ParamSyntax + "CATEGORY", groupby.Code);
            param.Add(dbconn.ParamSyntax + "PERIOD", period.sPeriod);
            param.Add(dbconn.ParamSyntax + "CYCLE", period.sCycle);
            try
            {
                dbconn.FillTable(strQry, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                // Unlike the single-employee lookups above, a failure here does not roll back the
                // transaction.
                throw ex;
            }
            finally
            {
                param = null;//Clear
            }
            return dt;
        }      
        /// <summary>
        /// GetQueryResult
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable GetQueryResult(ReportCodeM obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            try
            {
                // Department codes are replaced by their CODE description from category 'DEP'. SEX
                // 'F' and 'M' become FEMALE and MALE, and any other value shows as an empty
                // string. obj.QUERYSTRING is appended to the WHERE clause verbatim.
                string strQry = @" SELECT EMP_NO,EMP_NAME,DOB,(SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY = 'DEP' AND CODE = DEPARTMENT_CODE)DEPARTMENT_CODE,
 CASE WHEN SEX = 'F' THEN 'FEMALE'
 WHEN SEX = 'M' THEN 'MALE' 
 ELSE '' END SEX, 
 HIRED_DATE,TERMINATION_DATE FROM EMPLOYEE WHERE EMP_NO <> '' " + obj.QUERYSTRING + "";
                // No '@' conversion or parameters are used here, so the appended text must be
                // complete SQL on its own.
                dbconn.FillTable(strQry, dbconn.dbTrans, dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception)
            {
                // Any failure, whether from the appended text or the database, surfaces only as
                // the fixed message 'Invalid Query'. The original message is not carried along.
                throw new Exception("Invalid Query");
            }
            return dt;
        }
        /// <summary>
        /// LoadEmpNoAndName
        /// </summary>
        /// <param name="period"></param>
        /// <param name="query"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadEmpNoAndNameByLastPaymentDate(Period period,Query query,DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Uses the same last-payment rule as the payslip list, plus query.UQuery. GROUP BY
            // leaves one row per trimmed EMP_NO and EMP_NAME pair, ordered by EMP_NO.
            string strQry = @" SELECT RTRIM(EMP_NO) EMP_NO, RTRIM(EMP_NAME) EMP_NAME
 FROM EMPLOYEE
 WHERE EMP_NO<>'' AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
 OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
 AND EMPLOYEE.EMP_NO <>'' " + query.UQuery + @"
 GROUP BY EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME
 ORDER BY EMPLOYEE.EMP_NO";
            strQry = strQry.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", period.FirstDateOfYear);
            try
            {
                dbconn.FillTable(strQry, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;//Clear
            }
            return dt;
        }
        /// <summary>
        /// LoadPayGroup
        /// </summary>
        /// <param name="period"></param>
        /// <param name="query"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadPayGroup(Period period,Query query,DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Lists each distinct PAY_GROUP among employees passing the last-payment rule and the
            // query.UQuery filter.
            string strQry = @" SELECT DISTINCT PAY_GROUP 
 FROM EMPLOYEE
 WHERE EMP_NO<>'' AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
 OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
 AND EMPLOYEE.EMP_NO <>'' " + query.UQuery;
            strQry = strQry.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", period.FirstDateOfYear);
            try
            {
                dbconn.FillTable(strQry, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;//Clear
            }
            return dt;
        }
        /// <summary>
        /// LoadCompany_Code
        /// </summary>
        /// <param name="period"></param>
        /// <param name="query"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadCompany_Code(Period period, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Lists distinct codes from the COMPANY_CODE column with the company name looked up in
            // Companies. LoadCompanyCode below does the same from the COMPANYCODE column.
            string strQry = @" SELECT DISTINCT RTRIM(COMPANY_CODE)COMPANY_CODE, 
 (SELECT RTRIM(CompanyName) FROM Companies WHERE COMPANY_CODE = CompanyCode) COMPANYNAME 
 FROM EMPLOYEE
 WHERE EMP_NO<>'' AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
 OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
 AND EMPLOYEE.EMP_NO <>'' " + query.UQuery;
            strQry = strQry.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", period.FirstDateOfYear);
            try
            {
                dbconn.FillTable(strQry, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;//Clear
            }
            return dt;
        }
        /// <summary>
        /// LoadCompanyCode
        /// </summary>
        /// <param name="period"></param>
        /// <param name="query"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadCompanyCode(Period period, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The name lookup compares the Companies code with EMPLOYEE.CompanyCode, qualified
            // with the table name.
            string strQry = @" SELECT DISTINCT RTRIM(COMPANYCODE)COMPANYCODE, 
 (SELECT RTRIM(CompanyName) FROM Companies WHERE COMPANYCODE = EMPLOYEE.CompanyCode) COMPANYNAME 
 FROM EMPLOYEE
 WHERE EMP_NO<>'' AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
 OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
 AND EMPLOYEE.EMP_NO <>'' " + query.UQuery;
            strQry = strQry.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", period.FirstDateOfYear);
            try
            {
                dbconn.FillTable(strQry, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;//Clear
            }
            return dt;
        }
        /// <summary>
        /// LoadFundLevy
        /// </summary>
        /// <param name="period"></param>
        /// <param name="query"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadFundLevy(Period period, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Pairs each distinct FUND_LEVY class with its upper-cased FW_LEVY description for the
            // bound year. DISTINCT inside the subquery lets several FW_LEVY rows carrying the same
            // description still yield one value.
            string strQry = @" SELECT DISTINCT RTRIM(FUND_LEVY)FUND_LEVY, 
 (SELECT DISTINCT RTRIM(UPPER([DESCRIPTION])) FROM FW_LEVY WHERE CLASS = FUND_LEVY AND [YEAR] = @YEAR) DESCRIPTION
 FROM EMPLOYEE
 WHERE EMP_NO<>'' AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
 OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
 AND EMPLOYEE.EMP_NO <>'' " + query.UQuery;
            strQry = strQry.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", period.FirstDateOfYear);
            // YEAR is bound alongside LAST_PAYMENT_DATE because the description lookup is per
            // year.
            param.Add(dbconn.ParamSyntax + "YEAR", period.Year);
            try
            {
                dbconn.FillTable(strQry, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;//Clear
            }
            return dt;
        }
        /// <summary>
        /// GetEmployeeStatusByPeriod
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable GetEmployeeStatusByPeriod(Casual obj, DbConnect dbconn)
        {
            // Returns a single row of four counts over the employees listed in obj.EMPCODE, for
            // the range BEGINDDATE to ENDDATE.
            DataTable dt = new DataTable();
            // The dictionary is created before BindList, which receives it with the EMPCODE list.
            // The returned text fills all four IN lists, and this same dictionary then goes to
            // FillTable.
            param = new Dictionary<string, object>();
            string empParams = MultiCurrencyDAL.BindList(param, obj.EMPCODE, "EMPCODE", dbconn);
            // ACTIVE counts people hired before the range and not terminated by its end. NEWHIRED
            // counts people hired inside the range with no termination date. LASTPAY counts people
            // terminated before the range but paid inside it. RESIGN counts people hired before
            // the range and terminated inside it. BETWEEN includes both ends: a hire on BEGINDATE
            // is new, and a termination on ENDDATE counts as a resignation. Someone hired and
            // terminated within the range appears in none of the counts.
            string strQry = @"SELECT  
 (SELECT COUNT(EMP_NO)MYCOUNT FROM EMPLOYEE 
 WHERE HIRED_DATE < @BEGINDATE AND (TERMINATION_DATE IS NULL OR TERMINATION_DATE > @ENDDATE) AND EMP_NO IN (" + empParams + ")) AS ACTIVE, \r\n"
 + @"(SELECT COUNT(EMP_NO)MYCOUNT FROM EMPLOYEE 
 WHERE HIRED_DATE IS NOT NULL AND HIRED_DATE BETWEEN @BEGINDATE AND @ENDDATE AND (TERMINATION_DATE IS NULL OR TERMINATION_DATE = '') AND EMP_NO IN (" + empParams + "))  AS NEWHIRED, \r\n"
 + @"(SELECT COUNT(EMP_NO)MYCOUNT FROM EMPLOYEE  
 WHERE (TERMINATION_DATE < @BEGINDATE) AND (LAST_PAYMENT_DATE BETWEEN @BEGINDATE AND @ENDDATE) AND EMP_NO IN (" + empParams + "))  AS LASTPAY, \r\n"
 + @" (SELECT COUNT(EMP_NO)MYCOUNT FROM EMPLOYEE 
 WHERE ((TERMINATION_DATE BETWEEN @BEGINDATE AND @ENDDATE)) AND (HIRED_DATE < @BEGINDATE) AND EMP_NO IN (" + empParams + "))  AS RESIGN ";
            strQry = strQry.Replace("@", dbconn.ParamSyntax);
            // These are added after the conversion but carry the ParamSyntax prefix, so their
            // names match the converted placeholders.
            param.Add(dbconn.ParamSyntax + "BEGINDATE", obj.BEGINDDATE);
            param.Add(dbconn.ParamSyntax + "ENDDATE", obj.ENDDATE);
            try
            {
                dbconn.FillTable(strQry, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;//Clear
            }
            return dt;
        }
        /// <summary>
        /// LoadUnionListingReport
        /// </summary>
        /// <param name="period"></param>
        /// <param name="query"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public DataTable LoadUnionListingReport(Period period, Cycle cycle, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            // A group-by of COMPANY is rewritten to COM on the passed ReportUtility itself, so the
            // caller sees the change. The rewritten value is both resolved to a column and bound
            // as the CODE category.
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;
            // col1 and col2 are column names derived from the group-by codes. They go into the
            // SELECT, the CODE lookups and the GROUP BY as plain text.
            string col1 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
            string col2 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));
            DataTable dt = new DataTable();
            // param exists before the SQL text because BindList receives it while each IN list is
            // built.
            param = new Dictionary<string, object>();
            // The inner query sums AMT_EE per employee, using the expression Query.Decrypt gives
            // for dbconn.IsEncrypt, across rows joined on employee, period, company and
            // department. Sex 'M' gives Male and every other value Female. UJoinDate comes from
            // the EMPLOYMT row with the latest or an empty EFFECTIVE_DATE. GB1/GB2 show a value
            // with its description: code D01 described as Sales becomes 'D01 (Sales)', and an
            // unused group gives ''.
            string strQry = @"select * from 
(select EMPLOYEE.EMP_NO,EMP_NAME,
(select [DESC] from CODE where CATEGORY='RAC' and CODE=RACE_CODE) RACE,
case when RTRIM(sex)='M' then 'Male' else 'Female' end Sex,
(SELECT DISTINCT UNION_JOIN
FROM EMPLOYMT WHERE EMPLOYMT.EMP_NO=EMPLOYEE.EMP_NO
AND (EFFECTIVE_DATE=(SELECT MAX(EFFECTIVE_DATE) FROM EMPLOYMT T1 WHERE T1.EMP_NO=EMPLOYMT.EMP_NO) OR ISNULL(EFFECTIVE_DATE,'') = '') ) UJoinDate,
SUM(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @") AMT_EE,
" + (!string.IsNullOrEmpty(reportUtil.GroupBy1) ? "RTRIM(ESERV." + col1 + @") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESERV." + col1 + @" and CATEGORY=@GroupBy1) +')' GB1,
" : "'' GB1, \r\n") +
(!string.IsNullOrEmpty(reportUtil.GroupBy2) ? "RTRIM(ESERV." + col2 + @") + ' ('+ (select RTRIM(C.[DESC]) from code C where CODE=ESERV." + col2 + " and CATEGORY=@GroupBy2) +')' GB2\r\n" : "'' GB2 \r\n") +
@"FROM EMPLOYEE,EMPSERV ESERV,P_HTRX P 
where EMPLOYEE.EMP_NO=ESERV.EMP_NO 
and EMPLOYEE.EMP_NO=P.EMPCODE 
and ESERV.EMP_NO=P.EMPCODE 
and ESERV.PERIOD=P.PERIOD 
and EMPLOYEE.COMPANYCODE=ESERV.COMPANY 
and EMPLOYEE.COMPANYCODE=P.COMPANY 
and EMPLOYEE.DEPARTMENT_CODE=ESERV.DEPARTMENT 
and EMPLOYEE.DEPARTMENT_CODE=P.DEPARTMENT 
and P.PERIOD=@Period 
and EMPLOYEE.COMPANYCODE IN (" + MultiCurrencyDAL.BindList(param, reportUtil.Company, "COMPANY", dbconn) + @") 
and EMPLOYEE.DEPARTMENT_CODE IN (" + MultiCurrencyDAL.BindList(param, reportUtil.DepFrom, "DEPARTMENT", dbconn) + @") 
and EMPLOYEE.EMP_NO IN (" + MultiCurrencyDAL.BindList(param, reportUtil.EmpFrom, "EMP_NO", dbconn) + @") 
and PAYCODE IN (" + MultiCurrencyDAL.BindList(param, reportUtil.Paycode, "PAYCODE", dbconn) + @") 
and CYCLE IN ('" + cycle.sCycle + @"') 
" + query.XQuery + query.UQuery;
            // WageQuery 'Y' adds a condition matching only blank EMP_NO values, and 'Q' drops
            // every employee matched by the WQuery fragment. Any other value adds nothing.
            if (query.WageQuery == "Y")
                strQry += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                strQry += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \r\n";
            // col1 and col2 join the GROUP BY whenever they feed GB1 or GB2. The outer filter
            // starts with WHERE or AND depending on whether GB1 is set: with only GroupBy2 it
            // becomes 'WHERE GB2 IS NOT NULL'. Rows whose group text came out NULL are dropped
            // before ordering by reportUtil.OrderBy.
            strQry += @"group by EMPLOYEE.EMP_NO,EMP_NAME,RACE_CODE,SEX" + (!string.IsNullOrEmpty(reportUtil.GroupBy1) ? ",ESERV." + col1 : "") +
            (!string.IsNullOrEmpty(reportUtil.GroupBy2) ? ",ESERV." + col2 : "") + @"
)A
" + (!string.IsNullOrEmpty(reportUtil.GroupBy1) ? "WHERE GB1 IS NOT NULL " : "") + (!string.IsNullOrEmpty(reportUtil.GroupBy2) ? (!string.IsNullOrEmpty(reportUtil.GroupBy1) ? "AND" : "WHERE") + " GB2 IS NOT NULL \r\n"
            : "\r\n") + "ORDER BY " + reportUtil.OrderBy;
            // The conversion runs over the finished text, including the appended XQuery, UQuery
            // and OrderBy fragments.
            strQry = strQry.Replace("@", dbconn.ParamSyntax);
            param.Add(dbconn.ParamSyntax + "Period", period.Value);
            param.Add(dbconn.ParamSyntax + "Cycle", cycle.sCycle);
            param.Add(dbconn.ParamSyntax + "GroupBy1", reportUtil.GroupBy1);
            param.Add(dbconn.ParamSyntax + "GroupBy2", reportUtil.GroupBy2);

            try
            {
                dbconn.FillTable(strQry, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;//Clear
            }
            return dt;
        }
        #endregion
    }
}
