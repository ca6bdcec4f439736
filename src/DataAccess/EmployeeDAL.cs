/*
 * Builds SQL for employee lookups used by payroll reporting, runs it through a DbConnect, and
 * returns either a DataTable or a single count. Most methods follow one pattern. They assemble a
 * SELECT that splices in caller-supplied filter fragments (query.UQuery, query.XQuery) and replace
 * every '@' with dbconn.ParamSyntax. They then fill the class-level param dictionary with values
 * keyed by that same prefix and run FillTable or ExecuteScalar with dbconn.dbTrans. Finally, any
 * text left in dbconn.ErrMsg is turned into an exception. Because param is one field shared by
 * these methods and reset to null in each finally block, calls on the same instance must not
 * overlap.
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
        /// <summary>
        /// Returns each employee's EMPSERV rows for the two periods periodlist[0] and
        /// periodlist[1], with two columns describing the GroupBy1 and GroupBy2 attributes. Rows
        /// are ordered by employee and then period, so an employee's two rows sit together.
        /// periodlist must hold at least two entries or the indexing throws.
        /// </summary>
        public DataTable OpenStaffMovement(Company company, ReportUtility reportutil, Query query, Period period, List<Period> periodlist, DbConnect dbconn)
        {
            // The table is named StaffMoveTemp, and OpenTable supplies its columns from the query
            // result.
            DataTable dt = new DataTable("StaffMoveTemp");
            // GroupBy1 and GroupBy2 are stripped by MiscDAL.RemoveAllKeyValue and then mapped by
            // EmpServDAL.GetFieldNamebyCode to the EMPSERV column spliced into the SQL. The
            // unstripped GroupBy text is reused as the CODE category, and its trimmed form as the
            // output column alias.
            String CurrValue = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportutil.GroupBy1));
            String OldValue = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportutil.GroupBy2));
            // Each attribute column reads as the value followed by its description in brackets;
            // for example, a value HR whose CODE description is Human Resources gives 'HR (Human
            // Resources)'. The CASE compares the column name as a literal, so when the mapped
            // column is COMPANY the description comes from COMPANIES.COMPANYNAME, and otherwise
            // from CODE rows of the matching category. company.Code has its single quotes doubled
            // because it is embedded as a literal; XQuery, UQuery and QueryParamTRX are appended
            // as given, each on its own line.
            string sqlSelect = @"Select EMPLOYEE.EMP_NO,EMPLOYEE.HIRED_DATE,EMPLOYEE.TERMINATION_DATE,EMPSERV.PERIOD" + Environment.NewLine +
                ",RTRIM(EMPSERV." + CurrValue + ") + ' (' + (SELECT CASE '" + CurrValue + @"' WHEN 'COMPANY'" + Environment.NewLine +
                @"THEN (select RTRIM(COMPANYNAME) from COMPANIES where COMPANYCODE=EMPSERV." + CurrValue + @") " + Environment.NewLine +
                @"ELSE (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + CurrValue + @" and CATEGORY='" + reportutil.GroupBy1 + "'  ) END) +')' " + reportutil.GroupBy1.Trim() + Environment.NewLine +
                ",RTRIM(EMPSERV." + OldValue + ") + ' (' + (SELECT CASE '" + OldValue + @"' WHEN 'COMPANY'" + Environment.NewLine +
                @"THEN (select RTRIM(COMPANYNAME) from COMPANIES where COMPANYCODE=EMPSERV." + OldValue + @") " + Environment.NewLine +
                @"ELSE (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + OldValue + @" and CATEGORY='" + reportutil.GroupBy2 + "'  ) END) +')' " + reportutil.GroupBy2.Trim() + Environment.NewLine +
                @"from EMPLOYEE,EMPSERV " + Environment.NewLine +
                @"where EMPLOYEE.EMP_NO = EMPSERV.EMP_NO and PERIOD in ('" + periodlist[0].Value + "','" + periodlist[1].Value + "') " + Environment.NewLine +
                @"and EMPLOYEE.COMPANYCODE = '" + company.Code.Replace("'", "''") + "' " + Environment.NewLine + query.XQuery + Environment.NewLine + query.UQuery + Environment.NewLine + query.QueryParamTRX + Environment.NewLine +
                @"order by EMPLOYEE.EMP_NO,EMPSERV.PERIOD";

            #region Execution Process
            try
            {
                // OpenTable is called with the finished text only, with no parameter dictionary or
                // transaction argument, unlike the other methods here, which use FillTable.
                dbconn.OpenTable(sqlSelect, dt);

                // DbConnect reports failure through ErrMsg rather than by throwing, so a non-blank
                // message is raised here as an exception carrying the trimmed text.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace; the catch adds no handling
                // of its own.
                throw;
            }
            #endregion
            return dt;
        }

        /// <summary>
        /// Lists the distinct values held in the EMPLOYEE column for category.Code, with their CODE
        /// descriptions, for one company's employees who are still paid in or after period's year.
        /// Rows are ordered by description.
        /// </summary>
        public DataTable LoadEmployeeByCodeTypeAndCompanyCode(Category category, Company company, Period period, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // GetFieldNamebyCode turns the category code into an EMPLOYEE column name, which is
            // used three times: as the selected CODE, in the join to CODE.CODE, and in GROUP BY.
            // The LAST_PAYMENT_DATE test keeps employees whose last payment is on or after the
            // first date of period's year, is NULL, or equals 01/01/1900.
            string sqlselect = @"
 SELECT DISTINCT EMPLOYEE." + GetFieldNamebyCode(category.Code) + @" AS CODE,CODE.[DESC] FROM EMPLOYEE,CODE
 WHERE EMP_NO<>'' AND EMPLOYEE.COMPANYCODE=@COMPANYCODE 
 AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
AND EMP_NO <>'' " + query.UQuery + @"
 AND (CODE.CODE=EMPLOYEE." + GetFieldNamebyCode(category.Code) + @" AND CODE.CATEGORY=@CATEGORY)
 GROUP BY EMPLOYEE." + GetFieldNamebyCode(category.Code) + ",CODE.[DESC] ORDER BY [DESC]";
            // Every '@' in the text, including any inside query.UQuery, is replaced with the
            // provider's parameter prefix. The dictionary keys below are built with the same
            // prefix, so placeholders and values line up.
            sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);

            //Parameterization
            param = new Dictionary<String, Object>()
                {
                    {dbconn.ParamSyntax+"CATEGORY", category.Code},
                    {dbconn.ParamSyntax+"LAST_PAYMENT_DATE", period.FirstDateOfYear},
                    {dbconn.ParamSyntax+"COMPANYCODE", company.Code}
                };

            try
            {
                // Passing dbconn.dbTrans makes the read run in the connection's current
                // transaction.
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                //Clear parameter
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Performs the same lookup as LoadEmployeeByCodeTypeAndCompanyCode, but across every
        /// employee with a non-blank COMPANYCODE, so only CATEGORY and LAST_PAYMENT_DATE are bound.
        /// </summary>
        public DataTable LoadEmployeeByCodeType(Category category, Period period, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlselect = @"
 SELECT DISTINCT EMPLOYEE." + GetFieldNamebyCode(category.Code) + @" AS CODE,CODE.[DESC] FROM EMPLOYEE,CODE
 WHERE EMP_NO<>'' AND EMPLOYEE.COMPANYCODE<>'' 
 AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
AND EMP_NO <>'' " + query.UQuery + @"
 AND (CODE.CODE=EMPLOYEE." + GetFieldNamebyCode(category.Code) + @" AND CODE.CATEGORY=@CATEGORY)
 GROUP BY EMPLOYEE." + GetFieldNamebyCode(category.Code) + ",CODE.[DESC] ORDER BY [DESC]";
            sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>()
                {
                    {dbconn.ParamSyntax+"CATEGORY", category.Code},
                    {dbconn.ParamSyntax+"LAST_PAYMENT_DATE", period.FirstDateOfYear}
                };
            try
            {
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // param is a field, not a local, and resetting it here after every outcome leaves
                // it null for the next method that fills it.
                param = null;
            }
            return dt;

        }

        /// <summary>
        /// Takes the code column from EMPLOYMT instead, using EmploymentDAL.GetFieldNamebyCode,
        /// joined to EMPLOYEE on EMP_NO and limited to one company.
        /// </summary>
        public DataTable LoadEmployeeByCodeTypeAndCompanyCodeAndTenureService(Category category, Company company, Period period, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The last-payment cutoff here is period.StartDate written straight into the text
            // between quotes, rather than the first date of the year, so its string form must be
            // one the database can compare with LAST_PAYMENT_DATE. The CODE.CODE comparison names
            // the mapped column unqualified.
            string sqlselect = @"  SELECT DISTINCT EMPLOYMT." + EmploymentDAL.GetFieldNamebyCode(category.Code) + @" AS CODE,CODE.[DESC] FROM EMPLOYEE,EMPLOYMT,CODE
 WHERE EMPLOYEE.EMP_NO<>'' AND EMPLOYEE.COMPANYCODE=@COMPANYCODE
 AND (LAST_PAYMENT_DATE >= '" + period.StartDate + @"'
OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
 AND (CODE.CODE=" + EmploymentDAL.GetFieldNamebyCode(category.Code) + @" AND CODE.CATEGORY=@CATEGORY)
AND EMPLOYEE.EMP_NO <>'' " + query.UQuery + @"
AND EMPLOYEE.EMP_NO = EMPLOYMT.EMP_NO
 GROUP BY EMPLOYMT." + EmploymentDAL.GetFieldNamebyCode(category.Code) + ",CODE.[DESC] ORDER BY [DESC]";
            sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>()
                {
                    {dbconn.ParamSyntax+"CATEGORY", category.Code},
                    {dbconn.ParamSyntax+"LAST_PAYMENT_DATE", period.FirstDateOfYear},
                    {dbconn.ParamSyntax+"COMPANYCODE", company.Code}
                };
            try
            {
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Company-wide counterpart of the tenure lookup: it accepts any non-blank COMPANYCODE and
        /// uses the same EMPLOYMT join and StartDate cutoff.
        /// </summary>
        public DataTable LoadEmployeeByCodeTypeAndTenureService(Category category, Period period, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlselect = @"  SELECT DISTINCT EMPLOYMT." + EmploymentDAL.GetFieldNamebyCode(category.Code) + @" AS CODE,CODE.[DESC] FROM EMPLOYEE,EMPLOYMT,CODE
 WHERE EMPLOYEE.EMP_NO<>'' AND EMPLOYEE.COMPANYCODE<> ''
 AND (LAST_PAYMENT_DATE >= '" + period.StartDate + @"'
OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
 AND (CODE.CODE=" + EmploymentDAL.GetFieldNamebyCode(category.Code) + @" AND CODE.CATEGORY=@CATEGORY)
AND EMPLOYEE.EMP_NO <>'' " + query.UQuery + @"
AND EMPLOYEE.EMP_NO = EMPLOYMT.EMP_NO
 GROUP BY EMPLOYMT." + EmploymentDAL.GetFieldNamebyCode(category.Code) + ",CODE.[DESC] ORDER BY [DESC]";
            sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>()
                {
                    {dbconn.ParamSyntax+"CATEGORY", category.Code},
                    {dbconn.ParamSyntax+"LAST_PAYMENT_DATE", period.FirstDateOfYear},
                };
            try
            {
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }

            return dt;
        }
        /// <summary>
        /// Lists one company's employees still paid in or after period's year, ordered by EMP_NO.
        /// Each row has a zero-based ROWNO, the trimmed number as CODE, NEW_IC, the name as DESC,
        /// the email and E_PASS.
        /// </summary>
        public DataTable LoadEmpNoAndNameByCompany(Company company, Period period, Query query, DbConnect dbconn)
        {

            DataTable dt = new DataTable();
            // ROW_NUMBER()-1 numbers the first row 0, the next 1, and so on. Grouping on every
            // selected EMPLOYEE column collapses duplicate rows before they are numbered.
            string sqlselect = @" SELECT ROW_NUMBER() OVER (ORDER BY EMP_NO)-1 ROWNO, RTRIM(EMP_NO) CODE,  RTRIM(NEW_IC)NEW_IC, EMP_NAME [DESC],EMAIL_AC_NO,E_PASS
 FROM EMPLOYEE
 WHERE EMP_NO<>'' AND EMPLOYEE.COMPANYCODE=@COMPANYCODE 
 AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
AND EMPLOYEE.EMP_NO <>'' " + query.UQuery + @"
 GROUP BY EMPLOYEE.EMP_NO,EMPLOYEE.NEW_IC, EMPLOYEE.EMP_NAME,
 EMPLOYEE.EMAIL_AC_NO, EMPLOYEE.E_PASS 
 ORDER BY EMPLOYEE.EMP_NO";
            sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>()
            {
                {dbconn.ParamSyntax+"LAST_PAYMENT_DATE", period.FirstDateOfYear},
                {dbconn.ParamSyntax+"COMPANYCODE", company.Code}
            };
            try
            {
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Works like LoadEmpNoAndNameByCompany, but keeps only employees with an EMPSERV row for
        /// the company up to lastPeriod, and drops anyone with an EMPMISC row whose IR21 is '1'.
        /// </summary>
        public DataTable LoadEmpNoAndNameByCompanyMCO(Company company, Period period, Query query, DbConnect dbconn)
        {
            // The period bound is the year after period.Year with "12" appended; period.Year must
            // convert to an Int16.
            string lastPeriod = (Convert.ToInt16(period.Year) + 1).ToString() + "12";
            DataTable dt = new DataTable();
            // The EMPSERV subquery reuses @COMPANYCODE, so one bound value filters both
            // EMPLOYEE.COMPANYCODE and EMPSERV.COMPANY. lastPeriod is compared as a quoted
            // literal.
            string sqlselect = @" SELECT ROW_NUMBER() OVER (ORDER BY EMP_NO)-1 ROWNO, RTRIM(EMP_NO) CODE, RTRIM(NEW_IC)NEW_IC, EMP_NAME [DESC],EMAIL_AC_NO,E_PASS
 FROM EMPLOYEE
 WHERE EMP_NO<>'' AND EMPLOYEE.COMPANYCODE=@COMPANYCODE 
 AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
AND EMPLOYEE.EMP_NO <>'' " + query.UQuery + @"
AND EMP_NO IN (SELECT EMP_NO FROM EMPSERV WHERE COMPANY=@COMPANYCODE AND PERIOD<='" + lastPeriod + @"')
AND EMP_NO NOT IN (SELECT EMP_NO FROM EMPMISC WHERE IR21 ='1') 
 GROUP BY EMPLOYEE.EMP_NO,EMPLOYEE.NEW_IC, EMPLOYEE.EMP_NAME,
 EMPLOYEE.EMAIL_AC_NO, EMPLOYEE.E_PASS 
 ORDER BY EMPLOYEE.EMP_NO";
            sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>()
            {
                {dbconn.ParamSyntax+"LAST_PAYMENT_DATE", period.FirstDateOfYear},
                {dbconn.ParamSyntax+"COMPANYCODE", company.Code}
            };
            try
            {

                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns employees with any P_HTRX row for CompanyCode whose PERIOD lies between
        /// FromPeriod and ToPeriod, minus those flagged IR21='1' in EMPMISC. Xquery is a raw filter
        /// fragment appended after the EMP_NO test. No ROWNO is produced and there is no ORDER BY,
        /// so row order is whatever the database returns.
        /// </summary>
        public DataTable GetMultiCompanyEmployee(string FromPeriod, string ToPeriod, string CompanyCode, string Xquery, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // BETWEEN includes both ends. The periods are bound as the strings given, so how they
            // compare depends on the PERIOD column's type.
            string sqlselect = @" SELECT RTRIM(EMP_NO)CODE, RTRIM(NEW_IC)NEW_IC, RTRIM(EMP_NAME)[DESC],EMAIL_AC_NO,E_PASS
  FROM EMPLOYEE WHERE EMP_NO IN ( 
  SELECT DISTINCT EMPCODE 
  FROM P_HTRX 
  WHERE PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD 
  AND COMPANY = @COMPANY )
  AND EMP_NO<>'' " + Xquery + @"
  AND EMP_NO NOT IN (SELECT EMP_NO FROM EMPMISC WHERE IR21='1') ";

            sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>()
            {
                {dbconn.ParamSyntax+"FROMPERIOD", FromPeriod },
                {dbconn.ParamSyntax+"TOPERIOD", ToPeriod},
                {dbconn.ParamSyntax+"COMPANY", CompanyCode}
            };

            try
            {
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Same as LoadEmpNoAndNameByCompany, except that NEW_IC is neither selected nor grouped.
        /// </summary>
        public DataTable LoadEmpNoAndNameByCompanyAndCategory(Company company, Period period, Query query, DbConnect dbconn)
        {

            DataTable dt = new DataTable();
            string sqlselect = @" SELECT ROW_NUMBER() OVER (ORDER BY EMP_NO)-1 ROWNO, RTRIM(EMP_NO) CODE, EMP_NAME [DESC],EMAIL_AC_NO,E_PASS
 FROM EMPLOYEE
 WHERE EMP_NO<>'' AND EMPLOYEE.COMPANYCODE=@COMPANYCODE 
 AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
AND EMPLOYEE.EMP_NO <>'' " + query.UQuery + @"
 GROUP BY EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME,
 EMPLOYEE.EMAIL_AC_NO, EMPLOYEE.E_PASS 
 ORDER BY EMPLOYEE.EMP_NO";
            sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>()
            {
                {dbconn.ParamSyntax+"LAST_PAYMENT_DATE", period.FirstDateOfYear},
                {dbconn.ParamSyntax+"COMPANYCODE", company.Code}
            };
            try
            {
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }
            return dt;


        }

        /// <summary>
        /// All-company version that accepts any non-blank COMPANYCODE and binds only
        /// LAST_PAYMENT_DATE.
        /// </summary>
        public DataTable LoadEmpNoAndName(Period period, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlselect = @" SELECT ROW_NUMBER() OVER (ORDER BY EMP_NO)-1 ROWNO, RTRIM(EMP_NO) CODE,RTRIM(NEW_IC)NEW_IC, EMP_NAME [DESC],EMAIL_AC_NO,E_PASS
 FROM EMPLOYEE
 WHERE EMP_NO<>'' AND EMPLOYEE.COMPANYCODE<> '' 
 AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
AND EMP_NO <>'' " + query.UQuery + @"
 GROUP BY EMPLOYEE.EMP_NO,EMPLOYEE.NEW_IC,EMPLOYEE.EMP_NAME,
 EMPLOYEE.EMAIL_AC_NO, EMPLOYEE.E_PASS 
 ORDER BY EMPLOYEE.EMP_NO";
            sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>()
            {
                {dbconn.ParamSyntax+"LAST_PAYMENT_DATE", period.FirstDateOfYear}
            };
            try
            {
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }
            return dt;


        }

        /// <summary>
        /// Counts employees passing the same active-employee test as LoadEmpNoAndName, narrowed
        /// first by query.XQuery and then by query.UQuery. Both are appended directly with no
        /// separator, so each fragment must supply its own leading AND and spacing.
        /// </summary>
        public int GetCountForAdHocQuery(Period period, Query query, DbConnect dbconn)
        {
            // Passed by ref to ExecuteScalar, which writes the COUNT result into it.
            int intCount = 0;

            string sqlSelect = @" SELECT COUNT(EMP_NO)
 FROM EMPLOYEE
 WHERE EMP_NO<>'' AND EMPLOYEE.COMPANYCODE<> '' 
 AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
AND EMP_NO <>'' " + query.XQuery + query.UQuery;
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>()
            {
                {dbconn.ParamSyntax+"LAST_PAYMENT_DATE", period.FirstDateOfYear}
            };
            try
            {
                dbconn.ExecuteScalar(sqlSelect, dbconn.dbTrans, ref intCount, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }
            return intCount;
        }

        /// <summary>
        /// Company-restricted count. The company comes from query.CompanyCode rather than a Company
        /// argument, so the Query must carry it.
        /// </summary>
        public int GetCountForAdHocQueryAndCompany(Period period, Query query, DbConnect dbconn)
        {
            int intCount = 0;

            string sqlSelect = @" SELECT COUNT(EMP_NO)
 FROM EMPLOYEE
 WHERE EMP_NO<>'' AND EMPLOYEE.COMPANYCODE=@COMPANYCODE 
 AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
AND EMPLOYEE.EMP_NO <>'' " + query.XQuery + query.UQuery;
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, Object>()
            {
                {dbconn.ParamSyntax+"LAST_PAYMENT_DATE", period.FirstDateOfYear},
                {dbconn.ParamSyntax+"COMPANYCODE", query.CompanyCode}
            };
            try
            {
                // ErrMsg is checked after the call, so a failed query raises an exception instead
                // of returning the starting value of intCount.
                dbconn.ExecuteScalar(sqlSelect, dbconn.dbTrans, ref intCount, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }
            return intCount;

        }

        /// <summary>
        /// Fetches trimmed EMP_NO, NEW_IC and PASSPORT_NO for the employees in emplist, using one
        /// OR condition with a separate parameter for each entry.
        /// </summary>
        public DataTable LoadNRICandPassportNumberByCode(List<EmpNoAndEmpName> emplist, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string str = "";
            string sqlselect = "SELECT RTRIM(EMP_NO)EMP_NO, RTRIM(NEW_IC)NEW_IC, RTRIM(PASSPORT_NO)PASSPORT_NO FROM EMPLOYEE WHERE {emplist}";
            param = new Dictionary<string, object>();
            try
            {
                // For three entries the loop yields '(EMP_NO=@EMP_NO0 OR EMP_NO=@EMP_NO1 OR
                // EMP_NO=@EMP_NO2 ) ' and binds EMP_NO0 to EMP_NO2 to each entry's No. The opening
                // bracket is added only at index 0 and the closing bracket only at the last index.
                // With an empty list, str stays empty and nothing follows WHERE; a repeated number
                // gets its own parameter but matches the same rows.
                for (int intn = 0; intn < emplist.Count; intn++)
                {
                    if (intn == 0)
                    {
                        str = "(";
                    }
                    str += "EMP_NO=@EMP_NO" + intn;
                    if (emplist.Count != intn + 1)
                    {
                        str += " OR ";
                    }
                    else
                    {
                        str += " ) ";
                    }
                    param.Add(dbconn.ParamSyntax + "EMP_NO" + intn, emplist[intn].No);
                }
                sqlselect = sqlselect.Replace("{emplist}", str);

                // The '@' swap runs after the list is inserted, so the generated placeholders also
                // get the provider prefix and match the keys added in the loop.
                sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }
            return dt;

        }

        /// <summary>
        /// Uses the same OR-list approach, keyed on each ReportUtility's mNo, and returns EMP_NO,
        /// EMP_NAME and E_PASS untrimmed.
        /// </summary>
        public DataTable LoadCodeAndNameAndEPassbyCode(List<ReportUtility> reportutillist, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string str = "";
            string sqlselect = "SELECT EMP_NO,EMP_NAME,E_PASS FROM EMPLOYEE WHERE {reportutillist}";
            param = new Dictionary<string, object>();
            try
            {
                for (int intn = 0; intn < reportutillist.Count; intn++)
                {
                    if (intn == 0)
                    {
                        str = "(";
                    }
                    str += "EMP_NO=@EMP_NO" + intn;
                    if (reportutillist.Count != intn + 1)
                    {
                        str += " OR ";
                    }
                    else
                    {
                        str += " ) ";
                    }
                    param.Add(dbconn.ParamSyntax + "EMP_NO" + intn, reportutillist[intn].mNo);
                }
                sqlselect = sqlselect.Replace("{reportutillist}", str);

                sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }
            return dt;

        }

        /// <summary>
        /// Uses the same OR-list approach over emplist and returns the trimmed number, name, E_PASS
        /// and email plus DOB and COMPANYCODE. No condition is placed on EMAIL_AC_NO, so rows
        /// without an email come back as well.
        /// </summary>
        public DataTable LoadCodeAndNameAndEPassAndEmailByCodeHaveEmail(List<EmpNoAndEmpName> emplist, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string str = "";
            string sqlselect = "SELECT RTRIM(EMP_NO)EMP_NO,RTRIM(EMP_NAME)EMP_NAME,RTRIM(E_PASS)E_PASS,RTRIM(EMAIL_AC_NO)EMAIL_AC_NO,DOB,COMPANYCODE FROM EMPLOYEE WHERE {emplist}";
            param = new Dictionary<string, object>();
            try
            {
                for (int intn = 0; intn < emplist.Count; intn++)
                {
                    if (intn == 0)
                    {
                        str = "(";
                    }
                    str += "EMP_NO=@EMP_NO" + intn;
                    if (emplist.Count != intn + 1)
                    {
                        str += " OR ";
                    }
                    else
                    {
                        str += " ) ";
                    }
                    param.Add(dbconn.ParamSyntax + "EMP_NO" + intn, emplist[intn].No);
                }
                sqlselect = sqlselect.Replace("{emplist}", str);

                sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Lists employees matching query.XQuery and query.UQuery whose last payment falls within
        /// period's year, is NULL, equals 1900-01-01, or lies in a year after period.Year. Rows are
        /// numbered from 0 as SRNO in EMP_NO order.
        /// </summary>
        public DataTable LoadEmployeeCodeAndNameAndSRNObyQueryandYear(Query query, Period period, DbConnect dbconn)
        {
            // Uses its own local dictionary rather than the shared param field, so this method
            // leaves that field untouched.
            Dictionary<String, Object> param1 = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try
            {
                // A last payment in a year after period.Year passes the @Year < YEAR(...) test
                // even though it is beyond EndDate, so employees paid later stay listed. An
                // employee whose last payment was before StartDate is dropped.
                string sqlselect = @"SELECT ROW_NUMBER() OVER (ORDER BY EMP_NO)-1 SRNO, RTRIM(EMP_NO)EMP_NO, RTRIM(EMP_NAME) EMP_NAME,  TERMINATION_DATE,TERMINATION_STATUS,HIRED_DATE,PAY_GROUP  FROM EMPLOYEE
 WHERE EMP_NO<>'' " + query.XQuery + query.UQuery + @"
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <YEAR(LAST_PAYMENT_DATE))";
                sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
                param1 = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax+"Year", period.Year}
                    ,{dbconn.ParamSyntax+"StartDate", period.FirstDateOfYear}
                    ,{dbconn.ParamSyntax+"EndDate", period.LastDateOfYear}
                };
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param1);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                param1 = null;
            }
            return dt;
        }
    }
}
