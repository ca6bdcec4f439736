/*
 * Runs read-only SQL queries for payroll reports and employee selection, and returns each result
 * as a DataTable. Every method builds its SQL text with '@' placeholders, then swaps every '@' for
 * the connection's ParamSyntax. It fills a dictionary in the instance field param whose keys carry
 * that same prefix, calls dbconn.FillTable inside dbconn.dbTrans, and turns a non-blank
 * dbconn.ErrMsg into an exception. The report methods also splice in raw filter fragments from
 * Query and ReportUtility, and they rewrite reportUtil.GroupBy1/GroupBy2 in place. The first four
 * methods clear param in a finally block; the later ones leave the last dictionary in it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SqlServer = Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// Returns the hire, termination, last-payment, stop and pay-group columns of the one
        /// EMPLOYEE row whose EMP_NO equals employee.No.
        /// </summary>
        public DataTable GetEmployeeDate(Employee employee, SqlServer.DbConnect dbconn)
        {
            string sQuery = " SELECT TERMINATION_DATE,HIRED_DATE,LAST_PAYMENT_DATE,IS_SEMI_MTH,STOP_IND,STOP_STDATE,STOP_ENDDATE,PAY_GROUP,IS_SEMI_MTH,PAY_GROUP " +
                                    Environment.NewLine + " FROM EMPLOYEE WHERE EMP_NO=@EMP_NO";
            // Placeholders are written with '@' and converted here to the connection's own prefix,
            // so the SQL text and the dictionary keys built next from dbconn.ParamSyntax name the
            // same parameter.
            sQuery = sQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMP_NO", employee.No } };
            DataTable dt = new DataTable();
            try
            {
                // Errors are read from dbconn.ErrMsg after the call, so a failed fill still
                // surfaces as an exception; ErrMsg must be non-null because it is trimmed before
                // the check.
                dbconn.FillTable(sQuery, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Resets the shared param field on success and on failure, so the next call on
                // this instance starts without this call's values.
                this.param = null;
            }
            // When no row matches, the table comes back with no rows, not null.
            return dt;
        }
        /// <summary>
        /// Lists the EMP_NO of every employee in paygroup.Code who may still be paid in the pay
        /// group's initial year (paygroup.Period.IniYear).
        /// </summary>
        public DataTable GetEmployeeByPayGroup(PayGroup paygroup, SqlServer.DbConnect dbconn)
        {
            // An employee is kept if the year of LAST_PAYMENT_DATE is the same as or later than
            // @YEAR, or if that date is null or equal to the fixed date literal. A last payment in
            // a year earlier than IniYear drops the employee.
            string sqlcmd = "SELECT EMP_NO FROM EMPLOYEE WHERE PAY_GROUP=@PAY_GROUP " +
                                     " AND (@YEAR  <= YEAR(LAST_PAYMENT_DATE) OR (LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900'))";
            sqlcmd = sqlcmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code }, { dbconn.ParamSyntax + "YEAR", paygroup.Period.IniYear } };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlcmd, dbconn.dbTrans, dt, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return dt;
        }
        /// <summary>
        /// Returns EMP_NO and PAY_GROUP for employees whose last payment falls after the period's
        /// last date of year, or who have no usable last payment date.
        /// </summary>
        public DataTable GetInitializeEmployee(Period period, SqlServer.DbConnect dbconn)
        {
            // The comparison is strictly greater than @ENDDATE, so a last payment on exactly
            // period.LastDateOfYear excludes the employee. A null date, or one equal to the fixed
            // literal, keeps the employee.
            string sqlcmd = "SELECT EMP_NO,PAY_GROUP FROM EMPLOYEE WHERE (LAST_PAYMENT_DATE > @ENDDATE " + Environment.NewLine +
                            " OR (LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900'))";
            sqlcmd = sqlcmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "ENDDATE", period.LastDateOfYear } };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlcmd, dbconn.dbTrans, dt, this.param);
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
        /// Builds one row per listed employee for a resignation-style report: personal data, age
        /// for the period, code descriptions, hire and termination dates, and a salary that may be
        /// masked. Only emplst[0].Value is read.
        /// </summary>
        public DataTable LoadData_EmployeeBasicResignation(Period period, Query query, List<Employee> emplst, ReportUtility reportUtil, SqlServer.DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Query.Decrypt returns the SQL expression used for NEW_SALARY, chosen by
            // dbconn.IsEncrypt, and that text is spliced into the salary CASE below.
            string newsalary = Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt);
            // emplst[0].Value is a comma-separated list of employee numbers that may be quoted.
            // Each entry gets its own placeholder, so the IN list is parameterised rather than
            // spliced.
            string[] empNos = emplst[0].Value.Split(',');
            string empParams = string.Empty;
            // For three entries the loop yields "@EMP_NO0,@EMP_NO1,@EMP_NO2". The parameters added
            // later use the same index, so both loops must walk empNos in the same order.
            for (int i = 0; i < empNos.Length; i++)
                empParams += (i > 0 ? "," : "") + "@EMP_NO" + i;

            // AGE and the salary come from EMPSERV for @period. The COMPANY, DEPARTMENT,
            // OCCUPATION, NATIONALITY, MSTATUS and RACE text comes from CODE, matched on the
            // trimmed code and a fixed category. SALARY is a VARCHAR so it can hold either a
            // number or asterisks.
            string sqlcmd = "select EMP_NO,EMP_NAME,PHOTOGRAPH,ADDR1,ADDR2,ADDR3,POSTAL_CODE,MOBILE_PHONE,DOB," +
                                Environment.NewLine + "(select AGE from EMPSERV where EMPSERV.EMP_NO=EMPLOYEE.EMP_NO and PERIOD=@period)AGE," +
                                Environment.NewLine + "(SELECT RTRIM([DESC]) from CODE WHERE CODE=RTRIM(EMPLOYEE.COMPANY_CODE) and CATEGORY='COM')COMPANY," +
                                Environment.NewLine + "(SELECT RTRIM([DESC]) from CODE WHERE CODE=RTRIM(DEPARTMENT_CODE) and CATEGORY='DEP')DEPARTMENT," +
                                Environment.NewLine + "(SELECT RTRIM([DESC]) from CODE WHERE CODE=RTRIM(OCCUPATION_CODE) and CATEGORY='OCU')OCCUPATION," +
                                Environment.NewLine + "(SELECT RTRIM([DESC]) from CODE WHERE CODE=RTRIM(NATIONAL_CODE) and CATEGORY='NAT')NATIONALITY," +
                                Environment.NewLine + "(SELECT RTRIM([DESC]) from CODE WHERE CODE=RTRIM(MARITAL_STATUS) and CATEGORY='MAS')MSTATUS," +
                                Environment.NewLine + "(SELECT RTRIM([DESC]) from CODE WHERE CODE=RTRIM(RACE_CODE) and CATEGORY='RAC')RACE," +
                                Environment.NewLine + "HIRED_DATE,TERMINATION_DATE," +
                    Environment.NewLine + "(SELECT case @WageQuery WHEN 'Y' THEN '********' " +
                        Environment.NewLine + "WHEN 'Q' THEN (SELECT CASE WHEN EMPLOYEE.EMP_NO IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WQuery + ") THEN '********' " +
                        Environment.NewLine + "ELSE CAST(convert(decimal(18,2)," + newsalary + " ) as VARCHAR) END FROM EMPSERV WHERE PERIOD=@period AND EMPSERV.EMP_NO=EMPLOYEE.EMP_NO) "+
                        Environment.NewLine + "ELSE (SELECT CAST(convert(decimal(18,2), ISNULL( " + newsalary + " ,0) ) AS VARCHAR) FROM EMPSERV WHERE PERIOD=@period AND EMPSERV.EMP_NO=EMPLOYEE.EMP_NO)END) SALARY " +
                        Environment.NewLine + "from EMPLOYEE " +
                        Environment.NewLine + "WHERE EMPLOYEE.EMP_NO in (" + empParams + ")";

            // The replace runs after query.WQuery has been spliced in, so any '@' inside that
            // fragment is converted too.
            sqlcmd = sqlcmd.Replace("@", dbconn.ParamSyntax);

            // A null WageQuery becomes an empty string, which falls to the SQL ELSE branch and
            // shows the salary with null treated as 0. 'Y' masks every salary, and 'Q' masks only
            // employees matched by WQuery.
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "period", period.Value }, { dbconn.ParamSyntax + "WageQuery", query.WageQuery ?? "" } };
            // Each entry is trimmed of spaces, then of outer single quotes, then has doubled
            // quotes collapsed: " 'O''NEIL'" becomes "O'NEIL", and "A01" stays "A01".
            for (int i = 0; i < empNos.Length; i++)
                param.Add(dbconn.ParamSyntax + "EMP_NO" + i, empNos[i].Trim().Trim('\'').Replace("''", "'"));
            try
            {
                dbconn.FillTable(sqlcmd, dbconn.dbTrans, ref dt, param);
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
        public DataTable OpenEmployeeTableByFilter(Period period, Cycle cycle, ReportUtility reportUtil, List<Department> deplst, List<Employee> emplst, Query query, string ZeroEMP, SqlServer.DbConnect dbconn)
        {

            // isGroup counts the grouping levels asked for: 0, 1 or 2. GroupBy1 counts when it is
            // non-empty, and GroupBy2 counts only when it is not blank after trimming.
            int isGroup = 0;
            isGroup = (!string.IsNullOrEmpty(reportUtil.GroupBy1) && reportUtil.GroupBy1 != "") ? isGroup + 1 : isGroup;
            isGroup = (!string.IsNullOrEmpty(reportUtil.GroupBy2) && reportUtil.GroupBy2.Trim() != "") ? isGroup + 1 : isGroup;
            
            // "COMPANY" is mapped to "COM" on the caller's ReportUtility object, so the caller
            // sees the changed values after this method returns. The mapped value is also what is
            // sent as the CODE category parameter.
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;

            // The group codes are turned into EMPSERV column names. These names are concatenated
            // into the SQL as identifiers, not passed as parameters.
            var groupby1_field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1 ?? ""));
            var groupby2_field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));

            string newsalary = Query.Decrypt("EMPSERV.NEW_SALARY", dbconn.IsEncrypt);

            #region sqlcmd

            // ZeroEMP is placed, unchanged apart from the later '@' replacement, on its own line
            // before the SELECT.
            string sqlcmd = ZeroEMP + Environment.NewLine +
                "select EMPLOYEE.EMP_NO,EMP_NAME,EMPSERV.PERIOD," + newsalary + " NEW_SALARY, " + Environment.NewLine;

            // With a single level, GB1 is built from whichever of GroupBy1/GroupBy2 is set. For
            // GroupBy1 empty and GroupBy2 " DEP ", GroupBy1 becomes "DEP" and the field lookup is
            // redone with it.
            if (isGroup == 1)
            {
                reportUtil.GroupBy1 = !string.IsNullOrEmpty(reportUtil.GroupBy1) ? reportUtil.GroupBy1.Trim() : reportUtil.GroupBy2.Trim();
                groupby1_field = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));

                // GB1 is the trimmed code followed by its CODE description in parentheses, for
                // example "D01 (Finance)". For the cost-centre report it is read from COSTCTR,
                // otherwise from EMPSERV.
                sqlcmd = sqlcmd + (reportUtil.ReportName == "Cost_Center_Allocation"
                    ? " RTRIM(COSTCTR." + groupby1_field + ") + ' (' + (SELECT DISTINCT RTRIM([DESC]) FROM CODE WHERE CODE=COSTCTR." + groupby1_field + " AND  CATEGORY= @GROUPBY1) +')'  GB1, " + Environment.NewLine
                    : " RTRIM(EMPSERV." + groupby1_field + ") + ' (' + (SELECT DISTINCT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + groupby1_field + " AND  CATEGORY= @GROUPBY1) +')'  GB1, " + Environment.NewLine);
            }

            // With two levels, GB1 follows the same rule as above. GB2 is read from COSTCTR only
            // for the cost-centre report when the second field is COST_CENTRE; in every other case
            // it comes from EMPSERV.
            if (isGroup == 2)
            {
                sqlcmd = sqlcmd + (reportUtil.ReportName == "Cost_Center_Allocation" 
                    ? " RTRIM(COSTCTR." + groupby1_field + ") + ' (' + (SELECT DISTINCT RTRIM([DESC]) FROM CODE WHERE CODE=COSTCTR." + groupby1_field + " AND  CATEGORY= @GROUPBY1) +')'  GB1, " + Environment.NewLine
                    : " RTRIM(EMPSERV." + groupby1_field + ") + ' (' + (SELECT DISTINCT RTRIM([DESC]) FROM CODE WHERE CODE= EMPSERV." + groupby1_field + " AND  CATEGORY= @GROUPBY1 ) +')' GB1, " + Environment.NewLine);

                sqlcmd = sqlcmd + ((reportUtil.ReportName == "Cost_Center_Allocation" && groupby2_field== "COST_CENTRE")
                    ? " RTRIM(COSTCTR." + groupby2_field + ") + ' (' + (SELECT DISTINCT RTRIM([DESC]) FROM CODE WHERE CODE= COSTCTR." + groupby2_field + " AND  CATEGORY= @GROUPBY2 ) +')'  GB2, " + Environment.NewLine
                    : " RTRIM(EMPSERV." + groupby2_field + ") + ' (' + (SELECT DISTINCT RTRIM([DESC]) FROM CODE WHERE CODE= EMPSERV." + groupby2_field + " AND  CATEGORY= @GROUPBY2 ) +')'  GB2, " + Environment.NewLine);

            }

            // The two branches differ in the output alias, HIRE_DATE for "Payroll" and Hired_Date
            // otherwise, so each report reads its own column name. The note is filled only when
            // the hire date lies between the period's start and end dates, using format 103
            // (dd/mm/yyyy).
            if (reportUtil.ReportName == "Payroll")
                sqlcmd = sqlcmd + @"(select case HIRED_DATE when NULL Then NULL  ELSE 'Hired Date : '+ convert(varchar,HIRED_DATE,103) END  from EMPLOYEE E1 Where E1.EMP_NO=EMPLOYEE.EMP_NO and E1.HIRED_DATE between @PeriodStartDate and @PeriodEndDate) HIRE_DATE, " + Environment.NewLine;
            else
                sqlcmd = sqlcmd + @"(select case HIRED_DATE when NULL Then NULL  ELSE 'Hired Date : '+ convert(varchar,HIRED_DATE,103) END  from EMPLOYEE E1 Where E1.EMP_NO=EMPLOYEE.EMP_NO and HIRED_DATE between @PeriodStartDate and @PeriodEndDate) Hired_Date, " + Environment.NewLine;

            // D_PERCENT is always in the result, as NULL outside the cost-centre report, so the
            // schema keeps the same columns. The LEFT JOIN on COSTCTR keeps employees who have no
            // cost-centre row for the period. The employee range is inclusive at both ends.
            sqlcmd = sqlcmd + "(select case TERMINATION_DATE when NULL Then NULL  ELSE 'Terminated Date : '+ convert(varchar,TERMINATION_DATE,103) END  from EMPLOYEE E1 Where E1.EMP_NO=EMPLOYEE.EMP_NO and E1.TERMINATION_DATE between @PeriodStartDate and @PeriodEndDate) TERMINATION_DATE, " + Environment.NewLine +
                                "EMPLOYEE.BANK_AC_NO BANKACCOUNT, " + (reportUtil.ReportName == "Cost_Center_Allocation" ? "COSTCTR.D_PERCENT " : "NULL D_PERCENT ") + Environment.NewLine +
                                (reportUtil.ReportName == "Cost_Center_Allocation" ?

                              "FROM EMPLOYEE LEFT JOIN COSTCTR  ON EMPLOYEE.EMP_NO=COSTCTR.EMPCODE and COSTCTR.PERIOD=@Period,EMPSERV " + Environment.NewLine :

                              "FROM EMPLOYEE,EMPSERV " + Environment.NewLine) +
                                "WHERE EMPSERV.PERIOD=@Period and EMPLOYEE.EMP_NO=EMPSERV.EMP_NO " +
                                Environment.NewLine + "and EMPSERV.EMP_NO >= @EMPFROM " +
                             Environment.NewLine + "and EMPSERV.EMP_NO <= @EMPTO " + Environment.NewLine;

            if (reportUtil.ReportName == "Payroll")
            {
                // deplst[0].Code is placed inside IN (...) as raw text, so it must already be a
                // comma-separated list of quoted department codes.
                sqlcmd = sqlcmd + @"and EMPLOYEE.DEPARTMENT_CODE IN (" + deplst[0].Code + ") " + Environment.NewLine;
            }

            // UQuery and XQuery are appended after the WHERE conditions as raw text, so each must
            // be empty or a fragment that starts with a connector such as AND.
            sqlcmd = sqlcmd + query.UQuery + "" + Environment.NewLine +
                                       query.XQuery + "" + Environment.NewLine;
            // 'Y' adds a condition that matches only an empty employee number. 'Q' appends WQuery
            // directly as a filter. Any other value adds nothing.
            if (query.WageQuery == "Y")
                sqlcmd += " and EMPLOYEE.EMP_NO='' " + Environment.NewLine;
            else if (query.WageQuery == "Q")
                sqlcmd = sqlcmd + query.WQuery + "" + Environment.NewLine;


            #endregion sqlcmd
            sqlcmd = sqlcmd.Replace("@", dbconn.ParamSyntax);


            // emplst must hold at least two entries, the lower and upper employee bounds; period
            // supplies the period value and the start and end dates used for the hire and
            // termination notes.
            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "period", period.Value },
                { dbconn.ParamSyntax + "PeriodStartDate", period.StartDate },
                { dbconn.ParamSyntax + "PeriodEndDate", period.EndDate },
                { dbconn.ParamSyntax + "EMPFROM", emplst[0].Value },
                { dbconn.ParamSyntax + "EMPTO", emplst[1].Value } ,
            };
            // GROUPBY1/GROUPBY2 are added only when the SQL contains those placeholders: GROUPBY1
            // for one or two levels, GROUPBY2 for two.
            if (isGroup >= 1)
                param.Add(dbconn.ParamSyntax + "GROUPBY1", reportUtil.GroupBy1 ?? "");
            if (isGroup == 2)
                param.Add(dbconn.ParamSyntax + "GROUPBY2", reportUtil.GroupBy2 ?? "");

            try
            {
                DataTable dt = new DataTable();
                dbconn.FillTable(sqlcmd, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                return dt;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Totals posted transactions from P_HTRX by employee, pay code, description and
        /// transaction type, plus any grouping columns, for periods periodlst[0]..periodlst[1] and
        /// employees emplst[0]..emplst[1].
        /// </summary>
        public DataTable OpenTrxTableByFilter(Period period, Cycle cycle, ReportUtility reportUtil, List<Employee> emplst, List<Period> periodlst, Query query, SqlServer.DbConnect dbconn)
        {
            int isGroup = 0;
            isGroup = (!string.IsNullOrEmpty(reportUtil.GroupBy1) && reportUtil.GroupBy1 != "") ? isGroup + 1 : isGroup;
            isGroup = (!string.IsNullOrEmpty(reportUtil.GroupBy2) && reportUtil.GroupBy2.Trim() != "") ? isGroup + 1 : isGroup;
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;

            // The same group-code handling as the employee query, except that field names are
            // resolved against P_HTRX through PHtrxDAL.
            var groupby1_field = PHtrxDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1 ?? ""));
            var groupby2_field = PHtrxDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));

            // HOUR, AMT_EE and AMT_ER are summed. PAYCODE is selected a second time under the
            // alias PAYCODE_SORT.
            string sqlcmd = @"select EMPCODE,SUM(HOUR)HOUR,P_HTRX.PAYCODE,[DESC],SUM(AMT_EE)AMT_EE,SUM(AMT_ER)AMT_ER,TRANSTYPE, P_HTRX.PAYCODE PAYCODE_SORT " + Environment.NewLine;

            // The GB columns start with a comma because they follow the fixed column list. The
            // one-level fallback from GroupBy2 to GroupBy1 matches the employee query.
            if (isGroup == 1)
            {
                reportUtil.GroupBy1 = !string.IsNullOrEmpty(reportUtil.GroupBy1) ? reportUtil.GroupBy1.Trim() : reportUtil.GroupBy2.Trim();
                groupby1_field = PHtrxDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
                sqlcmd = sqlcmd + @",RTRIM(P_HTRX." + groupby1_field + @") + ' (' + " + Environment.NewLine +
                    "(SELECT RTRIM([DESC]) FROM CODE WHERE CODE=P_HTRX." + groupby1_field + " AND  CATEGORY= @GROUPBY1) + ')'  GB1 " + Environment.NewLine;


            }
            else if (isGroup == 2)
            {
                sqlcmd = sqlcmd + @",RTRIM(P_HTRX." + groupby1_field + @") + ' (' + " + Environment.NewLine +
                    "(SELECT RTRIM([DESC]) FROM CODE WHERE CODE= P_HTRX." + groupby1_field + " AND  CATEGORY= @GROUPBY1 ) +')'  GB1 " + Environment.NewLine +
                    ",RTRIM(P_HTRX." + groupby2_field + @") + ' (' + " + Environment.NewLine +
                    "(SELECT RTRIM([DESC]) FROM CODE WHERE CODE= P_HTRX." + groupby2_field + " AND  CATEGORY= @GROUPBY2 ) +')'  GB2 " + Environment.NewLine;

            }

            // ALLOWNCE is left-joined for @Year, so pay codes with no allowance row are kept with
            // a null [DESC]. Trial-run rows ('T') and the listed fixed pay codes are excluded.
            // cycle.sCycle is placed between single quotes inside IN.
            sqlcmd = sqlcmd + @"FROM EMPLOYEE,P_HTRX " + Environment.NewLine +
                      @"left outer join ALLOWNCE on P_HTRX.PAYCODE=ALLOWNCE.ALLOW_CODE and ALLOWNCE.YEAR=@Year " + Environment.NewLine +
                      @"where EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PERIOD between @FromPeriod and @ToPeriod " + Environment.NewLine +
                      @"AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) " + Environment.NewLine +
                      @"AND P_HTRX.PAYCODE NOT IN ('FIXED_SDF', 'FIXED_CPF_EE', 'FIXED_CPF_ER', 'FIXED_FWL', 'ANLV_CUR', 'SICKLV_CUR', 'TOTAL_BONUS', 'RESTAMT') " + Environment.NewLine +
                      @"and P_HTRX.EMPCODE >= @FromEMP " + Environment.NewLine +
                      @"and P_HTRX.EMPCODE <= @ToEMP and P_HTRX.CYCLE in ('" + cycle.sCycle + "') ";

            sqlcmd = sqlcmd + query.UQuery + "" + Environment.NewLine +
                              query.XQuery + "" + Environment.NewLine;
            // Here 'Q' excludes the employees matched by WQuery through NOT IN, whereas the
            // employee query appends WQuery directly as a filter.
            if (query.WageQuery == "Y")
                sqlcmd += " and EMPLOYEE.EMP_NO='' " + Environment.NewLine;
            else if (query.WageQuery == "Q")
                sqlcmd = sqlcmd + " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")" + Environment.NewLine;
            // Every grouping field selected in GB1/GB2 must also appear in GROUP BY, so the two
            // isGroup checks below must stay in step with the select branches above.
            sqlcmd += @"group by EMPCODE,P_HTRX.PAYCODE,[DESC],TRANSTYPE";

            if (isGroup == 1)
                sqlcmd = sqlcmd + @",P_HTRX." + groupby1_field;
            if (isGroup == 2)
                sqlcmd = sqlcmd + @",P_HTRX." + groupby1_field + @",P_HTRX." + groupby2_field;
            sqlcmd = sqlcmd.Replace("@", dbconn.ParamSyntax);

            // period.Year selects the ALLOWNCE rows. The period and employee bounds come from the
            // first two entries of periodlst and emplst.
            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "Year", period.Year },
                { dbconn.ParamSyntax + "FromPeriod", periodlst[0].Value },{ dbconn.ParamSyntax + "ToPeriod", periodlst[1].Value },
                { dbconn.ParamSyntax + "FromEmp", emplst[0].Value },
                { dbconn.ParamSyntax + "ToEmp", emplst[1].Value }
            };
            if (isGroup >= 1)
                param.Add(dbconn.ParamSyntax + "GROUPBY1", reportUtil.GroupBy1 ?? "");
            if (isGroup == 2)
                param.Add(dbconn.ParamSyntax + "GROUPBY2", reportUtil.GroupBy2 ?? "");

            try
            {
                DataTable dt = new DataTable();
                dbconn.FillTable(sqlcmd, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                return dt;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Sums employee amounts (AMT_EE) of allowance transactions, per allowance description and
        /// IS_FUND flag plus any grouping columns, over the period and employee ranges for
        /// period.Year.
        /// </summary>
        public DataTable GetYTDAllowance(Period period, Cycle cycle, ReportUtility reportUtil, List<Employee> emplst, List<Period> periodlst, Query query, SqlServer.DbConnect dbconn)
        {
            int isGroup = 0;
            isGroup = (!string.IsNullOrEmpty(reportUtil.GroupBy1) && reportUtil.GroupBy1 != "") ? isGroup + 1 : isGroup;
            isGroup = (!string.IsNullOrEmpty(reportUtil.GroupBy2) && reportUtil.GroupBy2.Trim() != "") ? isGroup + 1 : isGroup;
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;

            var groupby1_field = PHtrxDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1 ?? ""));
            var groupby2_field = PHtrxDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));

            // IS_FUND and B.[DESC] come from the ALLOWNCE row joined below.
            string sqlcmd = @"select SUM(AMT_EE)AMT_EE,B.[DESC],IS_FUND " + Environment.NewLine;

            if (isGroup == 1)
            {
                reportUtil.GroupBy1 = !string.IsNullOrEmpty(reportUtil.GroupBy1) ? reportUtil.GroupBy1.Trim() : reportUtil.GroupBy2.Trim();
                groupby1_field = PHtrxDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
                sqlcmd = sqlcmd + @",RTRIM(P_HTRX." + groupby1_field + @")  " +
                        "+' (' +(SELECT RTRIM([DESC]) FROM CODE WHERE CODE=P_HTRX." + groupby1_field + " AND  CATEGORY= @GROUPBY1) +')'  GB1 " + Environment.NewLine;
            }
            else if (isGroup == 2)
            {
                sqlcmd = sqlcmd + @",RTRIM(P_HTRX." + groupby1_field + @") + ' (' + " + Environment.NewLine +
                    "(SELECT RTRIM([DESC]) FROM CODE WHERE CODE= P_HTRX." + groupby1_field + " AND  CATEGORY= @GROUPBY1 ) +')' GB1 " + Environment.NewLine +
                    ",RTRIM(P_HTRX." + groupby2_field + @") " +
                    "+' ('+ " + Environment.NewLine +
                    "(SELECT RTRIM([DESC]) FROM CODE WHERE CODE= P_HTRX." + groupby2_field + " AND  CATEGORY= @GROUPBY2 ) +')'  GB2 " + Environment.NewLine;
            }

            // ALLOWNCE is inner-joined here, so only pay codes with an allowance row for @Year and
            // TRANSTYPE 'ALLOW' are counted. The fixed pay code list has two fewer codes than in
            // the transaction query.
            sqlcmd = sqlcmd + @"from EMPLOYEE,P_HTRX,ALLOWNCE B " + Environment.NewLine +
                  @"where EMPLOYEE.EMP_NO=P_HTRX.EMPCODE " + Environment.NewLine +
                  @"AND P_HTRX.PAYCODE=B.ALLOW_CODE and P_HTRX.PERIOD between @FromPeriod and @ToPeriod " + Environment.NewLine +
                  @"AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) " + Environment.NewLine +
                  @"AND P_HTRX.PAYCODE NOT IN ('FIXED_SDF', 'FIXED_CPF_EE', 'FIXED_CPF_ER', 'FIXED_FWL', 'ANLV_CUR', 'SICKLV_CUR') " + Environment.NewLine +
                  @"AND P_HTRX.EMPCODE >= @FromEmp AND P_HTRX.EMPCODE <= @ToEmp AND P_HTRX.CYCLE in ('" + cycle.sCycle + "') " +
                  @"and TRANSTYPE='ALLOW' and [YEAR]=@Year";
            sqlcmd = sqlcmd + query.UQuery + "" + Environment.NewLine +
                              query.XQuery + "" + Environment.NewLine;
            if (query.WageQuery == "Y")
                sqlcmd += " and EMPLOYEE.EMP_NO='' " + Environment.NewLine;
            else if (query.WageQuery == "Q")
                sqlcmd = sqlcmd + " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")" + Environment.NewLine;
            // The GROUP BY lists [DESC] and IS_FUND, and the same grouping fields as the GB
            // columns.
            sqlcmd += "Group by [DESC],IS_FUND";
            if (isGroup == 1)
                sqlcmd = sqlcmd + ",P_HTRX." + groupby1_field;
            if (isGroup == 2)
                sqlcmd = sqlcmd + ",P_HTRX." + groupby1_field + ",P_HTRX." + groupby2_field;
            sqlcmd = sqlcmd.Replace("@", dbconn.ParamSyntax);


            param = new Dictionary<string, object> { 
                { dbconn.ParamSyntax + "Year", period.Year }, 
                { dbconn.ParamSyntax + "FromPeriod", periodlst[0].Value },
                { dbconn.ParamSyntax + "ToPeriod", periodlst[1].Value },
                { dbconn.ParamSyntax + "FromEmp", emplst[0].Value }, 
                { dbconn.ParamSyntax + "ToEmp", emplst[1].Value } };
            if (isGroup >= 1)
                param.Add(dbconn.ParamSyntax + "GROUPBY1", reportUtil.GroupBy1 ?? "");
            if (isGroup == 2)
                param.Add(dbconn.ParamSyntax + "GROUPBY2", reportUtil.GroupBy2 ?? "");

            try
            {
                DataTable dt = new DataTable();
                dbconn.FillTable(sqlcmd, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                return dt;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Returns individual P_HTRX rows, not summed, with department, category, cost centre and
        /// company columns for the period, employee and cycle ranges, after the same trial-run and
        /// pay-code exclusions.
        /// </summary>
        public DataTable GetYTDCompanyTotal(Cycle cycle, Query query, List<Employee> emplst, List<Period> periodlst, SqlServer.DbConnect dbconn)
        {

            string sqlcmd = "select EMPCODE,PERIOD,CYCLE,DAY,HOUR,FREQUENCY,PAYCODE,AMT_EE,AMT_ER,TRANSTYPE,DEPARTMENT,P_HTRX.CATEGORY,COSTCENTER,COMPANY " + Environment.NewLine +
"from P_HTRX,EMPLOYEE " + Environment.NewLine +
"where EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PERIOD between @FromPeriod and @ToPeriod " + Environment.NewLine +
"AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) AND P_HTRX.PAYCODE NOT IN ('FIXED_SDF', 'FIXED_CPF_EE', 'FIXED_CPF_ER', 'FIXED_FWL', 'ANLV_CUR', 'SICKLV_CUR') " + Environment.NewLine +
"AND P_HTRX.EMPCODE >= @FromEmp AND P_HTRX.EMPCODE <= @ToEmp AND P_HTRX.CYCLE in ('" + cycle.sCycle + "')";

            sqlcmd = sqlcmd + query.UQuery + "" + Environment.NewLine +
                              query.XQuery + "" + Environment.NewLine;
            if (query.WageQuery == "Y")
                sqlcmd += " and EMPLOYEE.EMP_NO='' " + Environment.NewLine;
            else if (query.WageQuery == "Q")
                sqlcmd = sqlcmd + " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")" + Environment.NewLine;
            sqlcmd = sqlcmd.Replace("@", dbconn.ParamSyntax);

            // No year parameter is needed because no ALLOWNCE join takes place.
            param = new Dictionary<string, object> { 
                { dbconn.ParamSyntax + "FromPeriod", periodlst[0].Value }, { dbconn.ParamSyntax + "ToPeriod", periodlst[1].Value }, 
                { dbconn.ParamSyntax + "FromEmp", emplst[0].Value }, { dbconn.ParamSyntax + "ToEmp", emplst[1].Value } };

            try
            {
                DataTable dt = new DataTable();
                dbconn.FillTable(sqlcmd, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                return dt;
            }
            catch (Exception ex) { throw ex; }
        }
        /// <summary>
        /// Returns individual allowance transaction rows (pay code, AMT_EE, description, IS_FUND)
        /// with no summing, under the same filters as GetYTDAllowance but without grouping columns.
        /// </summary>
        public DataTable GetYTDAllowanceTotal(Period period, Cycle cycle, Query query, List<Period> periodlst, List<Employee> emplst, SqlServer.DbConnect dbconn)
        {
            string sqlcmd = "select P_HTRX.PAYCODE,AMT_EE,B.[DESC],IS_FUND from EMPLOYEE,P_HTRX,ALLOWNCE B " + Environment.NewLine +
"where EMPLOYEE.EMP_NO=P_HTRX.EMPCODE " + Environment.NewLine +
"and P_HTRX.PAYCODE=B.ALLOW_CODE " + Environment.NewLine +
"and P_HTRX.PERIOD between @FromPeriod and @ToPeriod " + Environment.NewLine +
"and P_HTRX.CYCLE in ('" + cycle.sCycle + "') " + Environment.NewLine +
"and (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) " + Environment.NewLine +
"and P_HTRX.PAYCODE NOT IN ('FIXED_SDF', 'FIXED_CPF_EE', 'FIXED_CPF_ER', 'FIXED_FWL', 'ANLV_CUR', 'SICKLV_CUR') " + Environment.NewLine +
"and P_HTRX.EMPCODE >= @FromEmp and P_HTRX.EMPCODE <= @ToEmp and TRANSTYPE='ALLOW' and [YEAR]=@Year";

            sqlcmd = sqlcmd + query.UQuery + "" + Environment.NewLine +
                              query.XQuery + "" + Environment.NewLine;
            if (query.WageQuery == "Y")
                sqlcmd += " and EMPLOYEE.EMP_NO='' " + Environment.NewLine;
            else if (query.WageQuery == "Q")
                sqlcmd = sqlcmd + " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")" + Environment.NewLine;
            sqlcmd = sqlcmd.Replace("@", dbconn.ParamSyntax);
            // The dictionary keys match the placeholders in this SQL: period.Year for the
            // allowance year, and the first two entries of periodlst and emplst as inclusive
            // bounds.
            param = new Dictionary<string, object> { 
                { dbconn.ParamSyntax + "Year", period.Year }, 
                { dbconn.ParamSyntax + "FromPeriod", periodlst[0].Value }, 
                { dbconn.ParamSyntax + "ToPeriod", periodlst[1].Value }, 
                { dbconn.ParamSyntax + "FromEmp", emplst[0].Value }, 
                { dbconn.ParamSyntax + "ToEmp", emplst[1].Value } };

            try
            {
                DataTable dt = new DataTable();
                dbconn.FillTable(sqlcmd, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                return dt;
            }
            catch (Exception ex) { throw ex; }
        }


    }
}
