/*
 * Runs the payroll module's employee reports as SQL queries on the EMPLOYEE table, joined with the
 * P_HTRX, ALLOWNCE and EMPSERV tables, and returns the rows as DataTables or as a single value.
 * Each method writes its query with '@' placeholders and then replaces every '@' with
 * dbconn.ParamSyntax. It binds its values through a dictionary whose keys carry the same prefix,
 * and runs the query on dbconn.dbTrans. After the call it turns any non-empty dbconn.ErrMsg into
 * an exception. Several methods use the class-level param dictionary rather than a local one and
 * set it to null in finally, so that field is shared state between calls on one instance. Filter
 * fragments from Query and ReportUtility are pasted into the text as they are, not bound as
 * parameters.
 */
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System;
using Lorrerex.eSolution.Class;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// Returns one row with one column, sPeriod: the total non-trial BASIC AMT_EE posted for
        /// the period in the listed cycles. It can be limited to the companies in dtReportPaging
        /// and to the employee filters in query.
        /// </summary>
        public DataTable GetRegularPaybyPeriod(Period period, Query query, DataTable dtReportPaging, DbConnect dbconn)
        {
            DataTable dtResults = new DataTable();

            // The inner query sums AMT_EE for each distinct amount once GROUP BY AMT_EE is added
            // at the end, and the outer query adds those sums. For amounts 100, 100 and 200 the
            // inner rows are 200 and 200, so sPeriod is 400. ALLOWNCE is matched on the year,
            // taken as the first four characters of PERIOD.
            string sqlQuery = "SELECT SUM(ISNULL(A.AMT_EE1,0)) sPeriod FROM (SELECT SUM(ISNULL(AMT_EE,0)) AMT_EE1 \r\n" +
                "FROM EMPLOYEE,P_HTRX \r\n" +
                "left outer join ALLOWNCE on P_HTRX.PAYCODE=ALLOWNCE.ALLOW_CODE and ALLOWNCE.YEAR= left(PERIOD,4) where EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and PERIOD = @Period and CYCLE in('E','M','S','B','1','2','3','4','5') \r\n" +
                "AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) \r\n" +
                "AND P_HTRX.PAYCODE ='BASIC' " +
                 "\r\n";

            // Replaces every '@' in the text built so far. The company placeholders added below
            // are built with dbconn.ParamSyntax directly.
            sqlQuery = sqlQuery.Replace("@", dbconn.ParamSyntax);
            // Assigns a new dictionary to the class-level param field, so values left over from an
            // earlier call are discarded.
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "Period", period.Value } };

            DataTable dtList = dtReportPaging;
            string strCmp = "";
            // Adds one parameter for each row's trimmed CmpCode. For two rows the text gets
            // "COMPANY in (<p>CmpCode0,<p>CmpCode1)". If the table is null or empty, no company
            // filter is added.
            if (dtList != null && dtList.Rows.Count > 0)
            {
                for (int i = 0; i < dtList.Rows.Count; i++)
                {
                    strCmp = strCmp + dbconn.ParamSyntax + "CmpCode" + i + ",";
                    param.Add(dbconn.ParamSyntax + "CmpCode" + i, dtList.Rows[i]["CmpCode"].ToString().Trim());
                }
                // Cuts the trailing comma that the loop leaves after the last placeholder.
                strCmp = strCmp.Substring(0, strCmp.Length - 1);
                sqlQuery = sqlQuery + " and P_HTRX.COMPANY in (" + strCmp + ")";
                // Rows with a blank COMPANY are left out whenever a company list is applied.
                sqlQuery += " and P_HTRX.COMPANY<>'' ";
            }

            string strAccessQuery = query.WageQuery;
            string strWQuery = query.WQuery;
            // Here WageQuery is the switch and WQuery holds the filter text.
            // OpenTablePaymentProfile uses AccessQuery and WageQuery for these two roles.
            if (strAccessQuery == "Y")
            {
                // With "Y", only employees whose EMP_NO is blank can match.
                sqlQuery += " and EMPLOYEE.EMP_NO='' ";
            }
            if (strAccessQuery == "Q")
            {
                // With "Q", employees picked out by the WQuery fragment are left out. The fragment
                // has to start with a connector such as AND, because it follows EMP_NO<>''.
                sqlQuery = sqlQuery + " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + strWQuery + ") ";
            }
            
            // These fragments are appended raw inside the subquery, ahead of its GROUP BY.
            if (query.UQuery != "") sqlQuery += query.UQuery;
            if (query.XQuery != "") sqlQuery += query.XQuery;


            // Closes the derived table A. Every filter has to be appended before this line, or it
            // would land after GROUP BY.
            sqlQuery = sqlQuery + " GROUP by AMT_EE)A \r\n";
            try
            {
                dbconn.FillTable(sqlQuery, dbconn.dbTrans, dtResults, param);
                // Failures are reported through dbconn.ErrMsg, so the method checks it after the
                // call and throws its trimmed text.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clears the shared field so the bound values are not kept after the call.
                param = null;
            }
            return dtResults;
        }


        /// <summary>
        /// Adds a table named "ADTEMP" to ds with the allowance rows (TRANSTYPE 'ALLOW', AMT_EE not
        /// zero) for the period range and cycle. The rows can be summed per employee and pay code,
        /// and they are grouped and ordered by up to two P_HTRX columns named in reportUtil.
        /// Nothing is returned; the DataSet is the output.
        /// </summary>
        public void OpenTablePaymentProfile
        (
    Query query,
    Cycle cycle,
    List<Period> periodlst,
    List<PayGroup> paygrouplst,
    List<Employee> employeelst,
    Period period,
    ReportUtility reportUtil,
    DataSet ds,
    DbConnect dbconn
        )
        {
            // This local dictionary hides the class-level param field for the whole method, so the
            // field is not touched here.
            Dictionary<string, object> param = new Dictionary<string, object>();
            string sqlQuery = string.Empty;
            try
            {
                string sGroupby = string.Empty;

                #region "begin query"

                // With SumAllow, the employee and employer amounts are summed, and the GROUP BY
                // added below makes that valid. Without it, each P_HTRX row comes back with its
                // own amounts. ORDER_NUM is always 0.
                if (reportUtil.SumAllow)
                {
                    sqlQuery = "SELECT CONVERT(INT, '0') ORDER_NUM, EMPLOYEE.EMP_NO, UPPER(EMPLOYEE.EMP_NAME) EMP_NAME, P_HTRX.PERIOD, P_HTRX.PAYCODE, \r\n" +
                                                "ALLOWNCE.[DESC], SUM(ISNULL(P_HTRX.AMT_EE,0)) AMT_EE, SUM(ISNULL(P_HTRX.AMT_ER,0)) AMT_ER ";

                }
                else
                {
                    sqlQuery = "SELECT CONVERT(INT, '0') ORDER_NUM, EMPLOYEE.EMP_NO, UPPER(EMPLOYEE.EMP_NAME) EMP_NAME, P_HTRX.PERIOD, P_HTRX.PAYCODE, \r\n" +
                                                     "ALLOWNCE.[DESC], ISNULL(P_HTRX.AMT_EE,0) AMT_EE, ISNULL(P_HTRX.AMT_ER,0) AMT_ER ";
                }

                // IGroups picks how many grouping columns are selected, as GRP1 and GRP2. Any
                // value other than 1 or 2 adds none and leaves sGroupby empty.
                if (reportUtil.IGroups == 1)
                {
                    // If GroupBy1 is blank, GroupBy2 is used instead. The choice is written back
                    // into reportUtil, so the caller sees the changed GroupBy1.
                    reportUtil.GroupBy1 = !string.IsNullOrEmpty(reportUtil.GroupBy1.Trim()) ? reportUtil.GroupBy1.Trim() : reportUtil.GroupBy2.Trim();
                    sqlQuery += ", P_HTRX." + reportUtil.GroupBy1 + " GRP1 ";
                    sGroupby = " P_HTRX." + reportUtil.GroupBy1;
                }
                else if (reportUtil.IGroups == 2)
                {
                    sqlQuery += ", P_HTRX." + reportUtil.GroupBy1 + " GRP1, ";
                    sqlQuery += " P_HTRX." + reportUtil.GroupBy2 + " GRP2 ";

                    sGroupby = " P_HTRX." + reportUtil.GroupBy1 + ", P_HTRX." + reportUtil.GroupBy2;
                }
                // Joins the three tables on employee and pay code and matches ALLOWNCE on the
                // start year. It keeps periods between the two bounds inclusive, leaves out trial
                // runs, then appends the optional filters. UQuery is skipped when it is empty or
                // only a line break, and otherwise has its line breaks removed. IncludeFlag drops
                // the four listed allowance codes. The pay code and employee lists are pasted
                // inside IN (...) as ready-made text.
                sqlQuery = sqlQuery + "\r\n" +
                "FROM EMPLOYEE, ALLOWNCE, P_HTRX\r\n" +
                "WHERE EMPLOYEE.EMP_NO = P_HTRX.EMPCODE AND P_HTRX.PAYCODE = ALLOWNCE.ALLOW_CODE \r\n" +
                "AND ALLOWNCE.[YEAR]=@Year \r\n" +
                "AND P_HTRX.PERIOD BETWEEN @PeriodFrom AND @PeriodTo \r\n" +
                "AND AMT_EE <> 0 AND P_HTRX.CYCLE IN (@Cycle) \r\n" +
                "AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) " +
                ((!string.IsNullOrEmpty(query.UQuery) && query.UQuery != "\r\n") ? "\r\n" + query.UQuery.Trim().Replace("\r\n", "") : "") + ((!string.IsNullOrEmpty(query.XQuery)) ? "\r\n" + query.XQuery : "") + ((!string.IsNullOrEmpty(query.QueryParamTRX)) ? "\r\n" + query.QueryParamTRX : "") +
                                                (query.AccessQuery == "Y" ? "\r\n AND EMPLOYEE.EMP_NO='' " : (query.AccessQuery == "Q" ? "\r\n AND EMPLOYEE.EMP_NO NOT IN (SELECT EMP_NO FROM EMPLOYEE WHERE EMP_NO <> '' " + query.WageQuery + ") " : "")) +
                                                (!string.IsNullOrEmpty(reportUtil.Spaycodescript) ? "\r\n AND P_HTRX.PAYCODE IN (" + reportUtil.Spaycodescript + ") " : "") +
                                                (!string.IsNullOrEmpty(reportUtil.Sempcodescript) ? "\r\n AND EMPLOYEE.EMP_NO IN (" + reportUtil.Sempcodescript + ") " : "") +
                                                (reportUtil.IncludeFlag ? "\r\n AND ALLOWNCE.ALLOW_CODE NOT IN('MOSQ', 'CDAC', 'EUCF', 'SINDA') " : "")
                                                // Add Condition Allowance Data in Allowance Module ONLY 
                                                + "\r\nAND P_HTRX.TRANSTYPE='ALLOW' ";

                // The GROUP BY covers the employee, period, pay code and description columns plus
                // any grouping columns, which matches the non-summed select list.
                if (reportUtil.SumAllow)
                {
                    sqlQuery += "\r\nGROUP BY\r\n" +
                    "EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME, P_HTRX.PERIOD, P_HTRX.PAYCODE, ALLOWNCE.[DESC]" + (reportUtil.SumAllow ? " " : ",P_HTRX.AMT_EE,P_HTRX.AMT_ER") +
                    ((!string.IsNullOrEmpty(sGroupby) && sGroupby.Trim() != "") ? "," + sGroupby : " ");
                }

                // The grouping columns come first, then pay code, then the EMPLOYEE column named
                // by OrderBy. For example, IGroups 1 with GroupBy1 "COMPANY" and OrderBy "EMP_NO"
                // gives "ORDER BY P_HTRX.COMPANY, P_HTRX.PAYCODE, EMPLOYEE.EMP_NO".
                sqlQuery = sqlQuery + "\r\nORDER BY " + ((!string.IsNullOrEmpty(sGroupby) && sGroupby.Trim() != "") ? sGroupby + ", " : " ") +
                 "P_HTRX.PAYCODE, EMPLOYEE." + reportUtil.OrderBy;

                

                #endregion "begin query"
                // Converts the Year, PeriodFrom, PeriodTo and Cycle placeholders, and any '@'
                // inside the pasted fragments, to the provider's prefix.
                sqlQuery = sqlQuery.Replace("@", dbconn.ParamSyntax);
                // periodlst must hold at least two periods, and the first must be at least four
                // characters after trimming. Year is the first four characters of the first
                // period. Cycle is bound as a single value, so IN (@Cycle) matches that one code
                // only.
                param = new Dictionary<string, object>() {
                { dbconn.ParamSyntax+"Groupby1", reportUtil.GroupBy1 },
                { dbconn.ParamSyntax+"Groupby2", reportUtil.GroupBy2 },
                { dbconn.ParamSyntax+"Year", periodlst[0].Value.Trim().Substring(0, 4).ToString() },
                { dbconn.ParamSyntax+"PeriodFrom", periodlst[0].Value.Trim() },
                { dbconn.ParamSyntax+"PeriodTo", periodlst[1].Value.Trim() },
                { dbconn.ParamSyntax+"Cycle", cycle.Code },
                { dbconn.ParamSyntax+"SPaycodeScript", reportUtil.Spaycodescript },
                { dbconn.ParamSyntax+"SEmpCodeScript", reportUtil.Sempcodescript },
                { dbconn.ParamSyntax+"sGroupScript", sGroupby },
                { dbconn.ParamSyntax+"Orderby", reportUtil.OrderBy},
                
                };

                // The table name is fixed. Adding it to a DataSet that already has an "ADTEMP"
                // table throws a DuplicateNameException.
                DataTable dtResults = new DataTable("ADTEMP");

                dbconn.FillTable(sqlQuery, dbconn.dbTrans, dtResults, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                ds.Tables.Add(dtResults);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the trimmed code, name and hire date of employees who match the XQuery and
        /// UQuery filters and were still being paid in or after period.Year.
        /// </summary>
        public DataTable LoadEmployeeCodeAndNamebyQueryandYear(Query query, Period period, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dtResults = new DataTable();
            try
            {
                // Someone is kept if they have no last payment date, or the 1900-01-01 value, or a
                // last payment in the period's year or later. With Year 2024, a last payment in
                // 2023 excludes the employee, and one in 2024 keeps them.
                string sqlQuery = "SELECT RTRIM(EMP_NO)EMP_NO,RTRIM(EMP_NAME)EMP_NAME,HIRED_DATE FROM EMPLOYEE WHERE EMP_NO<>'' " + query.XQuery + query.UQuery + "\r\n AND (\r\n LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <=YEAR(LAST_PAYMENT_DATE))";
                sqlQuery = sqlQuery.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "Year", period.Year } };

                dbconn.FillTable(sqlQuery, dbconn.dbTrans, dtResults, param);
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
            return dtResults;
        }

        /// <summary>
        /// Works like LoadEmployeeCodeAndNamebyQueryandYear, but only for query.CompanyCode and
        /// without the hire date.
        /// </summary>
        public DataTable GetEmp_By_Comp_Query_Year(Query query, Period period, DbConnect dbconn)
        {

            DataTable dtResults = new DataTable();
            try
            {
                string sqlQuery = "SELECT RTRIM(EMP_NO)EMP_NO,RTRIM(EMP_NAME)EMP_NAME FROM EMPLOYEE WHERE COMPANYCODE=@COMPANYCODE AND EMP_NO<>'' " + query.XQuery + query.UQuery + "\r\n AND (\r\n LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <=YEAR(LAST_PAYMENT_DATE))";
                // This dictionary is local to the try block. The finally block below refers to the
                // class-level param field, not to it.
                Dictionary<string, object> param = new Dictionary<string, object>();
                sqlQuery = sqlQuery.Replace("@", dbconn.ParamSyntax);
                param.Add(dbconn.ParamSyntax + "Year", period.Year);
                param.Add(dbconn.ParamSyntax + "COMPANYCODE", query.CompanyCode);
                
                dbconn.FillTable(sqlQuery, dbconn.dbTrans, dtResults, param);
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
            return dtResults;
        }


        /// <summary>
        /// Returns the code, name, NEW_IC and hire date of employees whose termination date falls
        /// in period.Year and period.Month, after the XQuery and UQuery filters.
        /// </summary>
        public DataTable LoadResignEmployeeCodeAndNamebyQueryandYear(Query query, Period period, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dtResults = new DataTable();
            try
            {
                // Employees without a termination date are left out, so only people who left in
                // that exact month are returned.
                string sqlQuery = "SELECT RTRIM(EMP_NO)EMP_NO,RTRIM(EMP_NAME)EMP_NAME,NEW_IC,HIRED_DATE FROM EMPLOYEE WHERE EMP_NO<>'' " + query.XQuery + query.UQuery + "\r\n AND (\r\n TERMINATION_DATE IS NOT NULL AND YEAR(TERMINATION_DATE)=@Year AND MONTH(TERMINATION_DATE)=@Month )";
                sqlQuery = sqlQuery.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "Year", period.Year },
                    { dbconn.ParamSyntax + "Month", period.Month }};

                dbconn.FillTable(sqlQuery, dbconn.dbTrans, dtResults, param);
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
            return dtResults;
        }

        /// <summary>
        /// Returns the employees who match every axis of the matrix: X and Y always, RowA and RowB
        /// only when they resolve to a column. Each axis matches any one of its comma-separated
        /// values. The rows are limited to the company (or all companies) and to employees still
        /// paid in period.Year, and include each axis column plus hire and termination dates.
        /// </summary>
        public DataTable LoadCodeandCodesandHiredDateandTerminationDatebyMatrixandQueryandPeriodandCompany(Query query, Period period, Matrix matrix, Company company, DbConnect dbconn)
        {
            DataTable dtResults = new DataTable();
            // Each axis search type is passed through MiscDAL.RemoveAllKeyValue and then
            // GetFieldNamebyCode to get the EMPLOYEE column it filters on. A blank result turns
            // off RowA or RowB.
            string fieldAxisX = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(matrix.AxisX.SearchType));
            string fieldAxisY = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(matrix.AxisY.SearchType));
            string fieldRowA = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(matrix.RowA.SearchType));
            string fieldRowB = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(matrix.RowB.SearchType));

            // Split always yields at least one element, so an empty SearchParam becomes one test
            // against an empty string.
            string[] paramsAxisX = matrix.AxisX.SearchParam.Split(',');
            string[] paramsAxisY = matrix.AxisY.SearchParam.Split(',');
            string[] paramsRowA = matrix.RowA.SearchParam.Split(',');
            string[] paramsRowB = matrix.RowB.SearchParam.Split(',');

            string sqlQuery = "select EMP_NO,";
            // Each column is aliased as its search type with the spaces removed.
            sqlQuery += fieldAxisX + " as " + matrix.AxisX.SearchType.Replace(" ", "") + ",";
            sqlQuery += fieldAxisY + " as " + matrix.AxisY.SearchType.Replace(" ", "") + ",";
            if (fieldRowA.Trim() != "")
            {
                sqlQuery += fieldRowA + " as " + matrix.RowA.SearchType.Replace(" ", "") + ",";
            }
            if (fieldRowB.Trim() != "")
            {
                sqlQuery += fieldRowB + " as " + matrix.RowB.SearchType.Replace(" ", "") + ",";
            }
            // A company code of 'All' makes the company test compare the column with itself, so
            // every company passes. {Condition} is filled in after the loops below.
            sqlQuery += "HIRED_DATE,TERMINATION_DATE from EMPLOYEE where CompanyCode=case when @CompanyCode='All' then CompanyCode else @CompanyCode end and  (LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900' OR @period<=YEAR(LAST_PAYMENT_DATE))" + query.UQuery + query.XQuery + "and {Condition} ";
            string strCondition = "";
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "period", period.Year },
                { dbconn.ParamSyntax + "CompanyCode", company.Code } };
            try
            {
                // Builds one group in brackets per axis, with ORs inside. X values "A,B" on column
                // F give "(EMPLOYEE.F=@F0 OR EMPLOYEE.F=@F1 ) ".
                for (int i = 0; i < paramsAxisX.Length; i++)
                {
                    if (i == 0) strCondition = "(";
                    strCondition += "EMPLOYEE." + fieldAxisX + "=@" + fieldAxisX + i;
                    if (paramsAxisX.Length == i + 1)
                        strCondition += " ) ";
                    else
                        strCondition += " OR ";
                    // Parameter names are the column name plus the index. If two axes resolve to
                    // the same column, Dictionary.Add throws an ArgumentException on the repeated
                    // key.
                    param.Add(dbconn.ParamSyntax + fieldAxisX + i, paramsAxisX[i]);
                }
                // Each later axis opens its group with " and (" once some condition already
                // exists, so all axis groups must hold at the same time.
                for (int i = 0; i < paramsAxisY.Length; i++)
                {
                    if (i == 0)
                    {
                        if (strCondition.Trim().Length == 0)
                            strCondition = "(";
                        else
                            strCondition += " and (";
                    }
                    strCondition += "EMPLOYEE." + fieldAxisY + "=@" + fieldAxisY + i;
                    if (paramsAxisY.Length == i + 1)
                        strCondition += " ) ";
                    else
                        strCondition += " OR ";
                    param.Add(dbconn.ParamSyntax + fieldAxisY + i, paramsAxisY[i]);
                }
                // RowA is filtered only when it resolved to a column, the same test that decided
                // whether it was selected.
                if (fieldRowA.Trim() != "")
                {
                    for (int i = 0; i < paramsRowA.Length; i++)
                    {
                        if (i == 0)
                        {
                            if (strCondition.Trim().Length == 0)
                                strCondition = "(";
                            else
                                strCondition += " and (";
                        }
                        strCondition += "EMPLOYEE." + fieldRowA + "=@" + fieldRowA + i;
                        if (paramsRowA.Length == i + 1)
                            strCondition += " ) ";
                        else
                            strCondition += " OR ";
                        param.Add(dbconn.ParamSyntax + fieldRowA + i, paramsRowA[i]);
                    }
                }
                if (fieldRowB.Trim() != "")
                {
                    for (int i = 0; i < paramsRowB.Length; i++)
                    {
                        if (i == 0)
                        {
                            if (strCondition.Trim().Length == 0)
                                strCondition = "(";
                            else
                                strCondition += " and (";
                        }
                        strCondition += "EMPLOYEE." + fieldRowB + "=@" + fieldRowB + i;
                        if (paramsRowB.Length == i + 1)
                            strCondition += " ) ";
                        else
                            strCondition += " OR ";
                        param.Add(dbconn.ParamSyntax + fieldRowB + i, paramsRowB[i]);
                    }
                }
                // {Condition} is filled in before the '@' replacement, so the placeholders built
                // in the loops are converted too.
                sqlQuery = sqlQuery.Replace("{Condition}", strCondition);
                sqlQuery = sqlQuery.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sqlQuery, dbconn.dbTrans, dtResults, param);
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
            return dtResults;
        }

        /// <summary>
        /// Works like the method above, but joins each employee's BASIC P_HTRX row for period.Value
        /// and adds its AMT_EE. AMT_EE goes through Query.Decrypt when dbconn.IsEncrypt is set.
        /// </summary>
        public DataTable LoadCodeandCodesandHiredDateandTerminationDateandWagebyMatrixandQueryandPeriodandCompany(Query query, Period period, Matrix matrix, Company company, DbConnect dbconn)
        {
            DataTable dtResults = new DataTable();
            string fieldAxisX = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(matrix.AxisX.SearchType));
            string fieldAxisY = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(matrix.AxisY.SearchType));
            string fieldRowA = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(matrix.RowA.SearchType));
            string fieldRowB = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(matrix.RowB.SearchType));

            string[] paramsAxisX = matrix.AxisX.SearchParam.Split(',');
            string[] paramsAxisY = matrix.AxisY.SearchParam.Split(',');
            string[] paramsRowA = matrix.RowA.SearchParam.Split(',');
            string[] paramsRowB = matrix.RowB.SearchParam.Split(',');

            string sqlQuery = "select EMP_NO,";
            sqlQuery += fieldAxisX + " as " + matrix.AxisX.SearchType.Replace(" ", "") + ",";
            // When the Y axis resolves to SALARY, it is neither selected nor filtered on, here or
            // in the condition loop.
            if (fieldAxisY.ToUpper() != "SALARY")
                sqlQuery += fieldAxisY + " as " + matrix.AxisY.SearchType.Replace(" ", "") + ",";
            if (fieldRowA.Trim() != "")
            {
                sqlQuery += fieldRowA + " as " + matrix.RowA.SearchType.Replace(" ", "") + ",";
            }
            if (fieldRowB.Trim() != "")
            {
                sqlQuery += fieldRowB + " as " + matrix.RowB.SearchType.Replace(" ", "") + ",";
            }
            // The PAYCODE and PERIOD tests sit in WHERE, so only employees who have a BASIC row
            // for that period are returned.
            sqlQuery += "HIRED_DATE,TERMINATION_DATE,"+ Query.Decrypt("P_HTRX.AMT_EE ",dbconn.IsEncrypt) + " AMT_EE " +
                "from EMPLOYEE left join P_HTRX on " +
                " EMPLOYEE.EMP_NO=P_HTRX.EMPCODE where "+
                " P_HTRX.PAYCODE='BASIC' and P_HTRX.PERIOD=@period and CompanyCode=case when @CompanyCode='All' then CompanyCode else @CompanyCode end " +
                "and  (LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900' OR @periodyear<=YEAR(LAST_PAYMENT_DATE))" + query.UQuery + query.XQuery + "and {Condition} ";
            string strCondition = "";
            // Both forms of the period are bound: periodyear for the last-payment test and period
            // (the full value) for P_HTRX.PERIOD.
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "periodyear", period.Year },
                 { dbconn.ParamSyntax + "period", period.Value },
                { dbconn.ParamSyntax + "CompanyCode", company.Code }};
            try
            {
                for (int i = 0; i < paramsAxisX.Length; i++)
                {
                    if (i == 0) strCondition = "(";
                    strCondition += "EMPLOYEE." + fieldAxisX + "=@" + fieldAxisX + i;
                    if (paramsAxisX.Length == i + 1)
                        strCondition += " ) ";
                    else
                        strCondition += " OR ";
                    param.Add(dbconn.ParamSyntax + fieldAxisX + i, paramsAxisX[i]);
                }
                if (fieldAxisY.ToUpper() != "SALARY")
                {
                    for (int i = 0; i < paramsAxisY.Length; i++)
                    {
                        if (i == 0)
                        {
                            if (strCondition.Trim().Length == 0)
                                strCondition = "(";
                            else
                                strCondition += " and (";
                        }
                        strCondition += "EMPLOYEE." + fieldAxisY + "=@" + fieldAxisY + i;
                        if (paramsAxisY.Length == i + 1)
                            strCondition += " ) ";
                        else
                            strCondition += " OR ";
                        param.Add(dbconn.ParamSyntax + fieldAxisY + i, paramsAxisY[i]);
                    }
                }
                if (fieldRowA.Trim() != "")
                {
                    for (int i = 0; i < paramsRowA.Length; i++)
                    {
                        if (i == 0)
                        {
                            if (strCondition.Trim().Length == 0)
                                strCondition = "(";
                            else
                                strCondition += " and (";
                        }
                        strCondition += "EMPLOYEE." + fieldRowA + "=@" + fieldRowA + i;
                        if (paramsRowA.Length == i + 1)
                            strCondition += " ) ";
                        else
                            strCondition += " OR ";
                        param.Add(dbconn.ParamSyntax + fieldRowA + i, paramsRowA[i]);
                    }
                }
                if (fieldRowB.Trim() != "")
                {
                    for (int i = 0; i < paramsRowB.Length; i++)
                    {
                        if (i == 0)
                        {
                            if (strCondition.Trim().Length == 0)
                                strCondition = "(";
                            else
                                strCondition += " and (";
                        }
                        strCondition += "EMPLOYEE." + fieldRowB + "=@" + fieldRowB + i;
                        if (paramsRowB.Length == i + 1)
                            strCondition += " ) ";
                        else
                            strCondition += " OR ";
                        param.Add(dbconn.ParamSyntax + fieldRowB + i, paramsRowB[i]);
                    }
                }
                sqlQuery = sqlQuery.Replace("{Condition}", strCondition);
                sqlQuery = sqlQuery.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sqlQuery, dbconn.dbTrans, dtResults, param);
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
            return dtResults;
        }

        /// <summary>
        /// Returns EMPSERV details for period.Value, joined to EMPLOYEE, for the codes in
        /// employees. The details are department, company, category, NEW_SALARY (decrypted when
        /// dbconn.IsEncrypt is set) and age, with pay type, IC and dates taken from EMPLOYEE. Only
        /// employees still paid in period.Year are kept.
        /// </summary>
        public DataTable LoadCodeAndNameandDepartmentandICandCategoryandNewSalaryandPayTypeandAgeandHiredDateandTerminationDatebyEmployeeNosandQueryandYear(List<Category> employees, Query query, Period period, DbConnect dbconn)
        {
            string strCondition = string.Empty;
            Dictionary<string, object> param = new Dictionary<string, object>();

            DataTable dtResults = new DataTable();
            string sqlQuery = "SELECT E.EMP_NO,EMPLOYEE.EMP_NAME,E.DEPARTMENT,E.COMPANY,EMPLOYEE.NEW_IC,E.CATEGORY," + Query.Decrypt("E.NEW_SALARY", dbconn.IsEncrypt) + " NEW_SALARY ,RTRIM(EMPLOYEE.PAY_TYPE)PAY_TYPE,E.AGE,EMPLOYEE.HIRED_DATE, EMPLOYEE.TERMINATION_DATE";
            sqlQuery += " FROM EMPSERV E,EMPLOYEE WHERE E.EMP_NO<>'' " + query.UQuery + " AND E.PERIOD=@period AND E.EMP_NO=EMPLOYEE.EMP_NO";
            // {Condition} is replaced with the list of employee code placeholders.
            sqlQuery += " AND EMPLOYEE.EMP_NO IN({Condition}) AND (";
            sqlQuery += " LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900' OR @Year <=YEAR(LAST_PAYMENT_DATE))";
            string strEmpCodes = "";
            try
            {
                param = new Dictionary<string, object>() { 
                    { dbconn.ParamSyntax + "Year", period.Year },
                    { dbconn.ParamSyntax + "period", period.Value } };
                // Three entries give "@EmpCode0,@EmpCode1,@EmpCode2", bound to each entry's Code.
                // With an empty list, nothing is placed between the parentheses.
                for (int i = 0; i < employees.Count; i++)
                {
                    strEmpCodes = strEmpCodes + "@EmpCode" + i;
                    param.Add(dbconn.ParamSyntax + "EmpCode" + i, employees[i].Code);
                    if (i != employees.Count - 1)
                        strEmpCodes += ",";
                }
                sqlQuery = sqlQuery.Replace("{Condition}", strEmpCodes);
                sqlQuery = sqlQuery.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sqlQuery, dbconn.dbTrans, dtResults, param);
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
            return dtResults;
        }

        /// <summary>
        /// Returns the EMP_NO of every employee picked out by query.WQuery. The fragment is
        /// appended raw, and no parameters are bound.
        /// </summary>
        public DataTable LoadEmployeeCodebyWQuery(Query query, DbConnect dbconn)
        {
            DataTable dtResults = new DataTable();
            string sqlQuery = "Select Emp_No From EMPLOYEE where EMP_NO <> '' " + query.WQuery;
            try
            {
                dbconn.FillTable(sqlQuery, dbconn.dbTrans, dtResults);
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
            return dtResults;
        }

        /// <summary>
        /// Returns the search column plus the columns named in codes for employees of the company
        /// (or 'ALL'). The search column must fall in the given range, which for DOB means birth
        /// months between FromMonth and ToMonth in any year.
        /// </summary>
        public DataTable LoadFieldandDateFieldbyCompanyandDateRangeandQuery(List<Code> codes, Company company, Search search, DateRange daterange, Query query, DbConnect dbconn)
        {
            DataTable dtResults = new DataTable();
            // The cleaned search type is written back into the caller's Search object, and it is
            // also used as a column name.
            search.SearchType = MiscDAL.RemoveAllKeyValue(search.SearchType);
            string sqlQuery = "Select " + search.SearchType + "{Column} From EMPLOYEE where " +
                "CompanyCode=case when @CompanyCode='ALL' then CompanyCode else @CompanyCode end " +
                "and " + (search.SearchType == "DOB" ? "MONTH(DOB)" : search.SearchType) + " between @from and @to " + query.UQuery + query.XQuery;
            string strColumns = "";
            // For DOB the bounds are month numbers. For any other column they are the range's
            // dates formatted as yyyy-MM-dd. For example, months 3 to 5 return birthdays from
            // March to May.
            param = new Dictionary<string, object>() { 
                { dbconn.ParamSyntax + "from", search.SearchType == "DOB" ? daterange.FromMonth : daterange.Start.ToString("yyyy-MM-dd") },
                { dbconn.ParamSyntax + "to", search.SearchType == "DOB" ? daterange.ToMonth : daterange.End.ToString("yyyy-MM-dd") },
                { dbconn.ParamSyntax + "CompanyCode", company.Code } };
            try
            {
                // Each code value is cleaned and added with a leading comma after the search
                // column. Values "EMP_NAME" and "DEPARTMENT" give ",EMP_NAME,DEPARTMENT".
                for (int i = 0; i < codes.Count; i++)
                    strColumns = strColumns + "," + MiscDAL.RemoveAllKeyValue(codes[i].Value);
                sqlQuery = sqlQuery.Replace("{Column}", strColumns);
                sqlQuery = sqlQuery.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sqlQuery, dbconn.dbTrans, dtResults, param);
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
            return dtResults;
        }

        /// <summary>
        /// Returns the DOB stored for employee.No, read as a single value.
        /// </summary>
        public DateTime LoadDOBbyCode(Employee employee, DbConnect dbconn)
        {
            // Starts as DateTime.MinValue. ExecuteScalar fills it by reference.
            DateTime dtReturn = new DateTime();
            string sqlQuery = "Select DOB From EMPLOYEE where Emp_No=@Emp_No";
            sqlQuery = sqlQuery.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { { dbconn.ParamSyntax + "Emp_No", employee.No } };
            try
            {
                dbconn.ExecuteScalar(sqlQuery, dbconn.dbTrans, ref dtReturn, param);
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
            return dtReturn;
        }
    }
}
