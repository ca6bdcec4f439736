/*
 * Builds and runs payroll report queries that return DataTables: bank transaction listings,
 * employee lists and counts by group and status, per-employee resignation, joining and pay-mode
 * lookups, and a set of thin stored-procedure wrappers. The inline-SQL methods share one pattern.
 * They assemble text with @-prefixed placeholders, append the caller's UQuery and XQuery fragments
 * and a WageQuery clause, then rewrite every @ to dbconn.ParamSyntax and store matching keys in
 * the param member. They then fill through dbconn.FillTable and raise a non-blank dbconn.ErrMsg as
 * an exception. Employee ranges take emplst[0] as the lower bound and emplst[1] as the upper
 * bound, so those lists need at least two entries. The wrapper methods pass a caller-built
 * dictionary unchanged to a named procedure through dbconn.ExecuteStoredProcedure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Lorrerex.eSolution.ePayroll.DAL;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        #region Bank Statement
        /// <summary>
        /// Returns one row per non-zero BANKTRX amount for the period whose employee number lies
        /// between emplst[0].Value and emplst[1].Value inclusive and whose CYCLE is in
        /// cycle.sCycle. cycle.sCycle is spliced inside ('...'), so a multi-cycle value must
        /// already carry the inner quote-comma separators: A','B yields CYCLE in ('A','B').
        /// </summary>
        public DataTable GetBankTrxTable(Cycle cycle, Period period,
            ReportUtility reportUtil, Query query, List<Employee> emplst, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // EMPSERV is joined on both EMP_NO and PERIOD, so each transaction pairs with the
            // service row of its own period. The range test runs on EMPSERV.EMP_NO, which equals
            // BANKTRX.EMP_NO through the join.
            string sSql = "select BANKTRX.EMP_NO,BANKTRX.PERIOD,CYCLE,BANKTRX.TRAN_AMT,BANKTRX.BANK_ID \r\n" +
                          "from EMPLOYEE,BANKTRX,EMPSERV \r\n" +
                          "where EMPLOYEE.EMP_NO=BANKTRX.EMP_NO and BANKTRX.EMP_NO=EMPSERV.EMP_NO and BANKTRX.PERIOD=EMPSERV.PERIOD \r\n" +
                         "and BANKTRX.TRAN_AMT <> 0 \r\n" +
                         "and EMPSERV.PERIOD=@Period and CYCLE in ('" + cycle.sCycle + "') and EMPSERV.EMP_NO >= @FromEmp and EMPSERV.EMP_NO <= @ToEmp ";
            // UQuery and XQuery are appended verbatim right after the range condition, so each
            // must be empty or begin with a connector such as and. They are added before the @
            // rewrite below, so any @ inside them is rewritten too.
            sSql += query.UQuery + "\r\n";
            sSql += query.XQuery + "\r\n";
            // WageQuery Y keeps only rows whose EMPLOYEE.EMP_NO is blank, and Q excludes every
            // employee matched by the WQuery fragment. Any other value adds no clause.
            if (query.WageQuery == "Y")
                sSql += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                sSql += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")\r\n";

            // Placeholders are written with @ and rewritten to the connection's prefix so they
            // match the dictionary keys built from the same prefix. With a prefix of :, for
            // example, @Period becomes :Period and binds from the key :Period.
            sSql = sSql.Replace("@", dbconn.ParamSyntax);

            // Assigns the class-level param member rather than a local, replacing whatever
            // dictionary an earlier call left there before FillTable reads it.
            param = new Dictionary<string, object>
            {
                 { dbconn.ParamSyntax+"Period", period.Value },
                 { dbconn.ParamSyntax+"FromEmp", emplst[0].Value },
                 { dbconn.ParamSyntax+"ToEmp", emplst[1].Value }
            };

            try
            {
                dbconn.FillTable(sSql, dbconn.dbTrans,ref dt,param);

                // FillTable reports failure through dbconn.ErrMsg. A non-blank message is raised
                // as an exception with the trimmed text, so the caller never receives the table in
                // that case.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the pay table from PayrollReport_Portrait_GetPayTable instead of inline SQL. This
        /// is the procedure GetPayrollPayTable calls, but here the parameters are built from the
        /// report objects. The WQuery, XQuery and UQuery fragments travel as parameter values, and
        /// only deplst[0].Code is sent as the department filter.
        /// </summary>
        public DataTable GetBankTrxTableWithProc(Cycle cycle, Period period,
            ReportUtility reportUtil, Query query, List<Department> deplst, List<Employee> emplst, DbConnect dbconn)
        {
            try
            {
                DataTable dt = new DataTable();

                // Strips every single quote from the pre-quoted cycle list so it can go as a plain
                // parameter value: A','B becomes A,B.
                string sCycle = cycle.sCycle.Replace("'", "");

                param = new Dictionary<string, object>
                 {
                     { dbconn.ParamSyntax+"FromEmployee", emplst[0].Value },
                     { dbconn.ParamSyntax+"ToEmployee", emplst[1].Value },
                     { dbconn.ParamSyntax+"FROMTODEP", deplst[0].Code },
                     { dbconn.ParamSyntax+"Period", period.Value },
                     { dbconn.ParamSyntax+"Cycle", sCycle },
                     { dbconn.ParamSyntax+"HideWage", query.WQuery },
                     { dbconn.ParamSyntax+"XQuery", query.XQuery },
                     { dbconn.ParamSyntax+"UQuery", query.UQuery }
                 };

                // No ErrMsg check follows this call, so only an exception thrown by
                // ExecuteStoredProcedure reaches the caller.
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetPayTable", ref dt, param);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the same bank transaction query as GetBankTrxTable with an extra GB1 label column
        /// for the first grouping level. For the Payroll report it also totals amounts per
        /// employee, period, group value and bank.
        /// </summary>
        public DataTable GetBankTrxTableByGB1(Cycle cycle, Period period,
            ReportUtility reportUtil, Query query, List<Employee> emplst, DbConnect dbconn)
        {
            // Falls back to GroupBy2 when GroupBy1 is empty, and maps COMPANY to COM. Both
            // assignments write back into reportUtil, so the caller's object holds the normalised
            // code afterwards. GroupBy1 must be non-null, and so must GroupBy2 when GroupBy1 is
            // empty, or Trim throws.
            reportUtil.GroupBy1 = reportUtil.GroupBy1 != "" ? reportUtil.GroupBy1.Trim() : reportUtil.GroupBy2.Trim();
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            // sGroupBy is the EMPSERV column name derived from the group code. It is spliced into
            // the SELECT and the GROUP BY as an identifier.
            string sGroupBy = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));

            // For Payroll, CYCLE is dropped and TRAN_AMT becomes a SUM, because the GROUP BY added
            // below collapses each employee's transactions per bank into one row. Other report
            // names get one row per transaction.
            string sSql = reportUtil.ReportName != "Payroll" ? "select BANKTRX.EMP_NO,BANKTRX.PERIOD,CYCLE,BANKTRX.TRAN_AMT,BANKTRX.BANK_ID \r\n" :
                                                                   "select BANKTRX.EMP_NO,BANKTRX.PERIOD,SUM(BANKTRX.TRAN_AMT) TRAN_AMT,BANKTRX.BANK_ID \r\n";
            // GB1 is the trimmed group value followed by its CODE description in parentheses,
            // looked up with CATEGORY equal to the normalised GroupBy1. A value D01 described as
            // Finance gives D01 (Finance). Under SQL Server's default null concatenation, a value
            // with no CODE row yields a NULL GB1.
            sSql += ", RTRIM(EMPSERV." + sGroupBy + ") + ' (' + (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + sGroupBy + " AND  CATEGORY= '" + reportUtil.GroupBy1 + "') +')'  GB1 \r\n" +
                        "from EMPLOYEE,BANKTRX,EMPSERV \r\n" +
                        "where EMPLOYEE.EMP_NO=BANKTRX.EMP_NO and BANKTRX.EMP_NO=EMPSERV.EMP_NO and BANKTRX.PERIOD=EMPSERV.PERIOD \r\n" +
                        "and BANKTRX.TRAN_AMT <> 0 \r\n" +
                        "and EMPSERV.PERIOD=@Period and CYCLE in ('" + cycle.sCycle + "') and EMPSERV.EMP_NO >= @FromEmp and EMPSERV.EMP_NO <= @ToEmp ";
            sSql += query.UQuery + "\r\n";
            sSql += query.XQuery + "\r\n";
            if (query.WageQuery == "Y")
                sSql += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                sSql += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")\r\n";
            // The GROUP BY lists every non-aggregated selected column, and the GB1 subquery
            // depends only on the grouped EMPSERV column. Rows come out with the largest totals
            // first.
            if (reportUtil.ReportName == "Payroll")
                sSql += "GROUP BY BANKTRX.EMP_NO, BANKTRX.PERIOD, EMPSERV." + sGroupBy + ",BANKTRX.BANK_ID ORDER BY TRAN_AMT DESC ";

            // The rewrite runs after the WageQuery and GROUP BY text is appended, so every
            // placeholder in the final statement is covered.
            sSql = sSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                   { dbconn.ParamSyntax+"Period", period.Value },
                   { dbconn.ParamSyntax+"FromEmp", emplst[0].Value },
                   { dbconn.ParamSyntax+"ToEmp", emplst[1].Value }
            };

            try
            {
                DataTable dt = new DataTable();
                dbconn.FillTable(sSql, dbconn.dbTrans,ref dt,param);

                // This is the same ErrMsg-to-exception conversion as in GetBankTrxTable.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //GetEmpCountbyPeriod
        public DataTable GetEmpCountbyPeriod(Query query, List<Employee> emplst, DbConnect dbconn)
        {

            // Despite the name, returns the EMP_NO and DEPARTMENT_CODE rows of EMPLOYEE within the
            // employee range, with no period or status filter and no aggregation.
            string sSql = "select EMP_NO,DEPARTMENT_CODE from EMPLOYEE \r\n" +
                         "where EMP_NO <>'' and EMP_NO >= @FromEmp and EMP_NO <= @ToEmp ";
            sSql += query.UQuery + "\r\n";
            sSql += query.XQuery + "\r\n";
            // Because of the EMP_NO <> '' condition above, WageQuery Y leaves no row able to match
            // and the table comes back empty. Q removes the employees matched by WQuery.
            if (query.WageQuery == "Y")
                sSql += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                sSql += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")\r\n";

            sSql = sSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
                 { 
                    { dbconn.ParamSyntax+"FromEmp", emplst[0].Value },
                    { dbconn.ParamSyntax+"ToEmp", emplst[1].Value }
                 };

            try
            {
                DataTable dt = new DataTable();
                dbconn.FillTable(sSql, dbconn.dbTrans,ref dt,param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Counts employees per first-level group value for one period, optionally narrowed by
        /// empstatus, and labels each count with the same GB1 text as GetBankTrxTableByGB1. Status
        /// windows compare against period.StartDate and period.EndDate, and every BETWEEN includes
        /// both bounds.
        /// </summary>
        public DataTable GetEmpCountbyGB1(string empstatus, Period period, Query query, ReportUtility reportUtil, List<Employee> emplst, List<Department> deplst, DbConnect dbconn)
        {
            // Applies the same GroupBy1 normalisation as GetBankTrxTableByGB1, and it is also
            // written back into reportUtil.
            reportUtil.GroupBy1 = reportUtil.GroupBy1 != "" ? reportUtil.GroupBy1.Trim() : reportUtil.GroupBy2.Trim();
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            string sGroupBy = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));

            string sSql = "select count(EMPLOYEE.EMP_NO) mycount";
            sSql += ", RTRIM(EMPSERV." + sGroupBy + ") + ' (' + (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + sGroupBy + " AND  CATEGORY= '" + reportUtil.GroupBy1 + "') +')'  GB1 \r\n" +
                            "from EMPLOYEE,EMPSERV \r\n" +
                            "where EMPLOYEE.EMP_NO=EMPSERV.EMP_NO \r\n" +
                            "and EMPSERV.Period=@Period \r\n";
            // New: hired within the period and with no termination date, where either null or an
            // empty string counts as none.
            if (empstatus == "New")
            {
                sSql += "and (EMPLOYEE.HIRED_DATE is not null and EMPLOYEE.HIRED_DATE between @PeriodStartDate and @PeriodEndDate)  \r\n" +
                        "AND (TERMINATION_DATE IS NULL OR TERMINATION_DATE = '') \r\n";
            }
            else if (empstatus == "Active")
            {
                // Active: hired before the period starts and either not terminated or terminated
                // after it ends. An employee hired before the period and terminated inside it
                // fails this test and is counted under Resign instead.
                sSql += "and EMPLOYEE.HIRED_DATE < @PeriodStartDate \r\n" +
                        "AND (TERMINATION_DATE IS NULL OR TERMINATION_DATE > @PeriodEndDate) \r\n";
            }
            else if (empstatus == "LastPay")
            {
                // LastPay: terminated before the period, but with a last payment date inside it.
                sSql += "and (EMPLOYEE.TERMINATION_DATE < @PeriodStartDate) \r\n" +
                        "AND (LAST_PAYMENT_DATE between @PeriodStartDate and @PeriodEndDate) \r\n";
            }
            else if (empstatus == "Resign")
            {
                // Resign: terminated inside the period after being hired before it.
                sSql += "and (EMPLOYEE.TERMINATION_DATE between  @PeriodStartDate and @PeriodEndDate) \r\n" +
                        "AND (HIRED_DATE < @PeriodStartDate) \r\n";
            }

            else if (empstatus == "NewResign")
            {
                // NewResign: both hired and terminated inside the period. An empstatus outside
                // these five adds no status condition, so every employee with an EMPSERV row for
                // the period is counted.
                sSql += "and (EMPLOYEE.TERMINATION_DATE between  @PeriodStartDate and @PeriodEndDate) \r\n" +
                        "AND (HIRED_DATE between @PeriodStartDate and @PeriodEndDate) \r\n";
            }

            // deplst[0].Code is spliced into IN ( ) as-is, so it must already be a SQL value list
            // such as 'D01','D02'. An empty Code leaves IN (), which is not valid SQL.
            sSql += "and EMPLOYEE.EMP_NO >= @FromEmp and EMPLOYEE.EMP_NO <= @ToEmp and EMPLOYEE.DEPARTMENT_CODE IN (" + deplst[0].Code + ") \r\n";

            sSql += query.UQuery + "\r\n";
            sSql += query.XQuery + "\r\n";

            if (query.WageQuery == "Y")
                sSql += " and EMPLOYEE.EMP_NO='' \r\n";
            else if (query.WageQuery == "Q")
                sSql += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")\r\n";
            // Groups on the raw EMPSERV column, giving one count row per distinct group value. A
            // group with no matching employee produces no row rather than a zero.
            sSql += "Group by EMPSERV." + sGroupBy;

            sSql = sSql.Replace("@", dbconn.ParamSyntax);

            // All five placeholders are supplied whatever the branch, even when empstatus adds no
            // date condition and some keys go unused.
            param = new Dictionary<string, object>
            {
                    { dbconn.ParamSyntax+"FromEmp", emplst[0].Value },
                    { dbconn.ParamSyntax+"ToEmp", emplst[1].Value },
                    { dbconn.ParamSyntax+"Period", period.Value },
                    { dbconn.ParamSyntax+"PeriodStartDate", period.StartDate },
                    { dbconn.ParamSyntax+"PeriodEndDate", period.EndDate }
            };

            try
            {
                DataTable dt = new DataTable();
                dbconn.FillTable(sSql, dbconn.dbTrans,ref dt,param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        #endregion

        //GET Resign_Date, hired_date and lastpayment_date
        public DataTable GetPayrollPayment1(string sEmpNo, Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // Returns a RESIGNED row when the termination date or the last payment date falls in
            // the period. The termination date becomes PROGRESSION_DATE and the last payment date
            // becomes PAY_EFFECTIVE_DATE; when neither date falls in the period the table is
            // empty. The period bounds are inlined as strings from
            // ConvertUtility.ConvertDateToLocalizeString, so only EmpNo is a bound parameter.
            string sSql = "SELECT 'RESIGNED' CODE, TERMINATION_DATE PROGRESSION_DATE, LAST_PAYMENT_DATE PAY_EFFECTIVE_DATE \r\n" +
                           "FROM EMPLOYEE WHERE EMP_NO=@EmpNo AND (TERMINATION_DATE IS NOT NULL OR TERMINATION_DATE <> '1900-01-01') \r\n" +
                           "AND ((TERMINATION_DATE BETWEEN '" + ConvertUtility.ConvertDateToLocalizeString(period.StartDate) + "' AND '" + ConvertUtility.ConvertDateToLocalizeString(period.EndDate) + "')  \r\n" +
                           " OR (LAST_PAYMENT_DATE BETWEEN '" + ConvertUtility.ConvertDateToLocalizeString(period.StartDate) + "' AND '" + ConvertUtility.ConvertDateToLocalizeString(period.EndDate) + "')) ";

            sSql = sSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                    { dbconn.ParamSyntax+"EmpNo", sEmpNo }
            };

            try
            {
                dbconn.FillTable(sSql, dbconn.dbTrans,ref dt,param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns an FJOIN row when the hire date falls inside the period, including both bounds,
        /// and puts the hire date in both date columns. It yields the same three columns as
        /// GetPayrollPayment1 (CODE, PROGRESSION_DATE and PAY_EFFECTIVE_DATE), so the two tables
        /// share one schema.
        /// </summary>
        public DataTable GetPayrollPayment2(string sEmpNo, Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sSql = "SELECT 'FJOIN' CODE, HIRED_DATE PROGRESSION_DATE, HIRED_DATE PAY_EFFECTIVE_DATE FROM EMPLOYEE WHERE EMP_NO=@EmpNo AND (HIRED_DATE IS NOT NULL OR HIRED_DATE <> '1900-01-01') AND (HIRED_DATE BETWEEN '" + ConvertUtility.ConvertDateToLocalizeString(period.StartDate) + "' AND '" + ConvertUtility.ConvertDateToLocalizeString(period.EndDate) + "') ";

            sSql = sSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                    { dbconn.ParamSyntax+"EmpNo", sEmpNo }
            };

            try
            {
                dbconn.FillTable(sSql, dbconn.dbTrans,ref dt,param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //GetPayrollReportPayment
        public DataTable GetPayrollReportPayment(string sEmpNo, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // With no FROM clause, this always returns exactly one row with a single PAY_MODE
            // column, driven by the employee's EMP_BNK row with the highest PERCENT_. Any top bank
            // other than CASH or CHEQ gives BANK_ID-BANK_AC_NO, such as B01-123456. CHEQ gives
            // CHEQ, or CHEQ-account when the top CHEQ row has a non-blank account number.
            // Otherwise a null account gives No Data and a non-null one gives the bare BANK_ID,
            // such as CASH.
            string sSql = "SELECT CASE " +
                            "WHEN(SELECT TOP 1 BANK_ID FROM EMP_BNK WHERE EMP_NO = @EmpNo ORDER BY PERCENT_ DESC) NOT IN ('CASH', 'CHEQ') THEN (SELECT TOP 1 BANK_ID + '-' + BANK_AC_NO FROM EMP_BNK WHERE EMP_NO = @EmpNo ORDER BY PERCENT_ DESC)" +
                            "WHEN(SELECT TOP 1 BANK_ID FROM EMP_BNK WHERE EMP_NO = @EmpNo ORDER BY PERCENT_ DESC) IN ('CHEQ') THEN " +
                            "CASE WHEN RTRIM(LTRIM((SELECT TOP 1 BANK_AC_NO FROM EMP_BNK WHERE EMP_NO = @EmpNo AND BANK_ID = 'CHEQ' ORDER BY PERCENT_ DESC))) = '' OR (SELECT TOP 1 BANK_AC_NO FROM EMP_BNK WHERE EMP_NO = @EmpNo AND BANK_ID = 'CHEQ' ORDER BY PERCENT_ DESC) IS NULL THEN 'CHEQ'" +
                            "ELSE 'CHEQ-'+(SELECT TOP 1 BANK_AC_NO FROM EMP_BNK WHERE EMP_NO = @EmpNo AND BANK_ID = 'CHEQ' ORDER BY PERCENT_ DESC) " +
                            "END " +

                            "WHEN (SELECT TOP 1 BANK_AC_NO FROM EMP_BNK WHERE EMP_NO = @EmpNo ORDER BY PERCENT_ DESC) IS NULL THEN 'No Data'" +
                            "ELSE (SELECT TOP 1 BANK_ID FROM EMP_BNK WHERE EMP_NO = @EmpNo ORDER BY PERCENT_ DESC) END PAY_MODE";

            // Every @EmpNo occurrence in the CASE expression is rewritten here and bound from the
            // single EmpNo key below.
            sSql = sSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                    { dbconn.ParamSyntax+"EmpNo", sEmpNo }
            };

            try
            {
                dbconn.FillTable(sSql, dbconn.dbTrans,ref dt,param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Passes the caller's dictionary unchanged to
        /// PayrollReport_Portrait_Detail_GetTransaction_GB1, so the keys must already carry the
        /// names and prefix that procedure expects. The methods that follow repeat this shape,
        /// pairing PayrollReport_ and CostCenter_ procedures at the GB1 and GB2 grouping levels.
        /// </summary>
        public DataTable GetPayroll_Protrait_Detail_Trx_GB1(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                // As in GetBankTrxTableWithProc, dbconn.ErrMsg is not examined, so failures
                // surface only as exceptions from ExecuteStoredProcedure.
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_Detail_GetTransaction_GB1", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Differs from GetPayroll_Protrait_Detail_Trx_GB1 only in calling the CostCenter_ detail
        /// procedure.
        /// </summary>
        public DataTable GetCostCenter_Protrait_Detail_Trx_GB1(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("CostCenter_Portrait_Detail_GetTransaction_GB1", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Covers the second grouping level; the dictionary is expected to hold whatever extra keys
        /// that procedure needs, since none are added here.
        /// </summary>
        public DataTable GetPayroll_Protrait_Detail_Trx_GB2(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_Detail_GetTransaction_GB2", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetCostCenter_Protrait_Detail_Trx_GB2(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("CostCenter_Portrait_Detail_GetTransaction_GB2", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Differs from the detail GB1 wrapper only in the procedure name, which lacks _Detail.
        /// </summary>
        public DataTable GetPayroll_Protrait_Trx_GB1(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetTransaction_GB1", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetCostCenter_Protrait_Trx_GB1(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("CostCenter_Portrait_GetTransaction_GB1", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetPayroll_Protrait_Trx_GB2(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetTransaction_GB2", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This is the cost-centre counterpart of GetPayroll_Protrait_Trx_GB2, with the dictionary
        /// passed through untouched.
        /// </summary>
        public DataTable GetCostCenter_Protrait_Trx_GB2(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("CostCenter_Portrait_GetTransaction_GB2", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Fetches the main count for the portrait payroll report; the sub-count wrappers below
        /// break it down by grouping level.
        /// </summary>
        public DataTable GetPayrollMainCount(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetMainCount", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetPayrollSubCount_GB2(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetSubCount_GB2", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetCostCenterSubCount_GB2(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("CostCenter_Portrait_GetSubCount_GB2", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Differs from GetCostCenterSubCount_GB2 only in naming
        /// CostCenter_Portrait_GetSubCount2_GB2.
        /// </summary>
        public DataTable GetCostCenterSubCount2_GB2(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("CostCenter_Portrait_GetSubCount2_GB2", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public DataTable GetPayrollSubCount_GB1(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetSubCount_GB1", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetCostCenterSubCount_GB1(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("CostCenter_Portrait_GetSubCount_GB1", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetPayrollAllowance(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetAllowance", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This procedure name uses the CostCenterReport_ prefix, unlike the CostCenter_ prefix of
        /// the transaction and count wrappers. The string must match the database procedure name
        /// exactly.
        /// </summary>
        public DataTable GetCostCenterAllowance(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("CostCenterReport_Portrait_GetAllowance", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetPayrollDeduction(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetDeduction", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Like GetCostCenterAllowance, this uses the CostCenterReport_ prefix.
        /// </summary>
        public DataTable GetCostCenterDeduction(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("CostCenterReport_Portrait_GetDeduction", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The three company-total wrappers (overall, allowance and deduction) share one dictionary
        /// shape passed straight through.
        /// </summary>
        public DataTable GetPayrollCompanyTotal(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetCompanyTotal", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetPayrollCompanyTotalAllowance(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetCompanyTotalAllowance", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetPayrollCompanyTotalDeduction(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetCompanyTotalDeduction", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the same procedure as GetBankTrxTableWithProc, but the caller supplies the
        /// parameter dictionary directly instead of having it built from Cycle, Period, Query and
        /// list objects.
        /// </summary>
        public DataTable GetPayrollPayTable(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetPayTable", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable GetPayrollDepartmentCount(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetAllDepartmentCount", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Each wrapper creates a fresh DataTable per call, so results never accumulate across
        /// calls on the same instance.
        /// </summary>
        public DataTable GetPayrollEmployeeCountNew(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetAllEmployeeCountNew", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This is the last count wrapper, again passing the caller's dictionary without adding or
        /// checking keys.
        /// </summary>
        public DataTable GetPayrollTheWholeEmployeeCount(Dictionary<string, object> para, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                dbconn.ExecuteStoredProcedure("PayrollReport_Portrait_GetTheWholeEmployeeCount", ref dt, para);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

}
