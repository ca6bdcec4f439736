/*
 * Reads and writes an employee's Indonesian statutory fields, and builds SQL Server queries for a
 * total-payout report and a manpower-hours report with a matching head count. Each data method
 * builds SQL text and rewrites every '@' into the connection's ParamSyntax. It binds values by
 * name through the shared param field, runs the query through DbConnect, then turns a non-empty
 * ErrMsg into an exception. The statutory methods and the payout report pass dbconn.dbTrans, so
 * the caller owns that transaction. The report methods map GroupBy codes to column names, splice
 * those names and the caller's query fragments into the text, and use BuildInParams to turn comma
 * lists into numbered IN parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// Writes the Indonesian statutory and contribution fields of one employee, matched by
        /// obj.No. Columns and properties are paired by parameter name, not by position: NK_NO
        /// takes obj.LocalForeigner, IS_EXPATRIATE takes obj.Expatriate, and JP_EE/JP_ER take
        /// JpEmployee/JpEmployer.
        /// </summary>
        public void UpdateStatutoryIndonesia(Employee obj, DbConnect dbconn)
        {
            string sql = "UPDATE EMPLOYEE SET FUND_AC_NO=@FUND_AC_NO,\r\n" +
                " DEPENDENT_CHILD=@DEPENDENT_CHILD,\r\n" +
                " INCOME_TAX_AC_NO=@INCOME_TAX_AC_NO,\r\n" +
                " JAMSOS_EE=@JAMSOS_EE,\r\n" +
                " JAMSOS_ER=@JAMSOS_ER,\r\n" +
                " JAMSOS_IT=@JAMSOS_IT,\r\n" +
                " NK_NO=@NK_NO,\r\n" +
                " TAX_STATUS = @TAX_STATUS,\r\n" +
                " JOB_TITLE_TAX=@JOB_TITLE_TAX,\r\n" +
                " IS_EXPATRIATE = @IS_EXPATRIATE, \r\n" +
                " JKN_EE = @JKN_EE, \r\n" +
                " JKN_ER = @JKN_ER, \r\n" +
                " JP_EE = @JP_EE, \r\n" +
                " JP_ER = @JP_ER \r\n" +
                " WHERE EMP_NO = @EMP_NO";
            // Rewrites every '@' in the text, so the placeholders match the dictionary keys below,
            // which are also built from ParamSyntax.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Dictionary order does not matter; each value reaches its placeholder by key. EMP_NO
            // sits mid-list but still binds the WHERE clause.
            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax+"FUND_AC_NO",obj.Fund_acc_no}, 
                {dbconn.ParamSyntax+"DEPENDENT_CHILD",obj.Dependent_child}, 
                {dbconn.ParamSyntax+"INCOME_TAX_AC_NO",obj.Income_tax_ac_no}, 
                {dbconn.ParamSyntax+"JAMSOS_EE",obj.Jamsos_ee}, 
                {dbconn.ParamSyntax+"JAMSOS_ER",obj.Jamsos_er}, 
                {dbconn.ParamSyntax+"JAMSOS_IT",obj.Jamsos_it},
                {dbconn.ParamSyntax+"NK_NO",obj.LocalForeigner},
                {dbconn.ParamSyntax+"TAX_STATUS",obj.Tax_status},
                {dbconn.ParamSyntax+"JOB_TITLE_TAX",obj.Job_title_tax},
                {dbconn.ParamSyntax+"IS_EXPATRIATE",obj.Expatriate}, 
                {dbconn.ParamSyntax+"EMP_NO",obj.No},
                {dbconn.ParamSyntax+"JKN_EE",obj.Jkn_ee},
                {dbconn.ParamSyntax+"JKN_ER",obj.Jkn_er},
                {dbconn.ParamSyntax+"JP_EE",obj.JpEmployee},
                {dbconn.ParamSyntax+"JP_ER",obj.JpEmployer}
            };

            try
            {
                // Runs inside the caller's open transaction. A failure is read from ErrMsg after
                // the call, and a non-blank message is raised as an exception so the caller can
                // roll back.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            { throw ex; }
            finally
            {
                // Clears the shared param field after each call, whether or not it failed, so the
                // next method starts with a fresh map.
                param = null;
            }
        }

        /// <summary>
        /// Returns the statutory columns of one employee as a DataTable. UpdateStatutoryIndonesia
        /// writes the same columns. The table is empty when no EMPLOYEE row has that EMP_NO.
        /// </summary>
        public DataTable LoadStatutoryIndonesia(Employee obj, DbConnect dbconn)
        {
            DataTable tmpObj = new DataTable();
            string sql = "SELECT FUND_AC_NO,DEPENDENT_CHILD,INCOME_TAX_AC_NO,JAMSOS_EE,JAMSOS_ER,JAMSOS_IT,NK_NO,TAX_STATUS,JOB_TITLE_TAX,IS_EXPATRIATE \r\n" + 
                        ",JKN_EE,JKN_ER,JP_EE,JP_ER FROM EMPLOYEE WHERE EMP_NO = @EMP_NO";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax+"EMP_NO",obj.No}
            };
            try
            {
                // Fills tmpObj in place within the caller's transaction, so reads can see rows the
                // same transaction has updated but not yet committed.
                dbconn.FillTable(sql, dbconn.dbTrans, tmpObj, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            { throw ex; }
            finally
            {
                param = null;
            }
            return tmpObj;
        }

        /// <summary>
        /// Overwrites only the seven contribution columns (JAMSOS EE/ER/IT, JKN EE/ER, JP EE/ER)
        /// for obj.No. Account numbers, tax status and the other statutory fields stay as they are.
        /// </summary>
        public void SaveIndonesiaDefault(Employee obj, DbConnect dbconn)
        { 
            string sql = "UPDATE EMPLOYEE\r\n" +
                          " SET    [JAMSOS_EE] = @JAMSOS_EE, \r\n" +
                                " [JAMSOS_ER] = @JAMSOS_ER, \r\n" +
                                " [JAMSOS_IT] = @JAMSOS_IT, \r\n" +
                                " [JKN_EE] = @JKN_EE, \r\n" +
                                " [JKN_ER] = @JKN_ER, \r\n" +
                                " [JP_EE] = @JP_EE, \r\n" +
                                " [JP_ER] = @JP_ER \r\n" +
                          " WHERE  [EMP_NO] = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax+"JAMSOS_EE",obj.Jamsos_ee}, 
                {dbconn.ParamSyntax+"JAMSOS_ER",obj.Jamsos_er}, 
                {dbconn.ParamSyntax+"JAMSOS_IT",obj.Jamsos_it},
                {dbconn.ParamSyntax+"JKN_EE",obj.Jkn_ee},
                {dbconn.ParamSyntax+"JKN_ER",obj.Jkn_er},
                {dbconn.ParamSyntax+"JP_EE",obj.JpEmployee},
                {dbconn.ParamSyntax+"JP_ER",obj.JpEmployer},
                {dbconn.ParamSyntax+"EMP_NO",obj.No}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            { throw ex; }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Builds one row per employee, or per employee and group, with gross wage, employer CPF,
        /// FWL and SDF, plus their total. Data comes from P_HTRX rows that match the requested
        /// periods, cycle, departments and optional employees. The columns GB1 and GB2 appear only
        /// when the matching GroupBy values are set.
        /// </summary>
        public DataTable LoadTotalPayoutReport(Cycle cycle, Period period, Department department,
                                                 ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            DataTable tmpObj = new DataTable();
            // "COMPANY" becomes "COM" before the field lookup, and also before binding, because
            // the same value is later bound as the CODE category in @GroupBy1/@GroupBy2.
            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;
            // Gb1 and Gb2 are column names of P_HTRX. They are placed into the SQL text directly,
            // not bound as parameters.
            string Gb1 = PHtrxDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
            string Gb2 = PHtrxDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));

            string sql = string.Empty;
            // The first part of the CTE depends on which groupings are set: none, only GroupBy1,
            // or otherwise. Column lists gain GB1, then GB2, to match.
            if (string.IsNullOrEmpty(reportUtil.GroupBy1) && string.IsNullOrEmpty(reportUtil.GroupBy2))
            {
                sql = "WITH T(EMPCODE,EMP_NAME,PAYCODE,AMT_EE,AMT_ER)\r\n" +
                       " AS( \r\n" +
                       "Select EMPCODE,EMP_NAME,PAYCODE,AMT_EE,AMT_ER \r\n";
            }
            else if (!string.IsNullOrEmpty(reportUtil.GroupBy1) && string.IsNullOrEmpty(reportUtil.GroupBy2))
            {
                // GB1 is the trimmed group code followed by its CODE description in brackets. If
                // the code has no CODE row in that category, the concatenation with NULL makes GB1
                // NULL.
                sql = "WITH T(EMPCODE,EMP_NAME,PAYCODE,AMT_EE,AMT_ER,GB1)\r\n" +
                   " AS( \r\n" +
                   "SELECT EMPCODE,EMP_NAME,PAYCODE,AMT_EE,AMT_ER \r\n" +
                   ",RTRIM(P_HTRX." + Gb1 + ")  +' (' +(SELECT RTRIM([DESC]) FROM CODE WHERE CODE=P_HTRX." + Gb1 + " AND  CATEGORY= @GroupBy1) +')'  GB1 \r\n";
            }
            else
            {
                sql = "WITH T(EMPCODE,EMP_NAME,PAYCODE,AMT_EE,AMT_ER,GB1,GB2)\r\n" +
                  " AS( \r\n" +
                  "SELECT EMPCODE,EMP_NAME,PAYCODE,AMT_EE,AMT_ER \r\n" +
                  ",RTRIM(P_HTRX." + Gb1 + ")  +' (' +(SELECT RTRIM([DESC]) FROM CODE WHERE CODE=P_HTRX." + Gb1 + " AND  CATEGORY= @GroupBy1) +')'  GB1 \r\n" +
                  ",RTRIM(P_HTRX." + Gb2 + ")  +' (' +(SELECT RTRIM([DESC]) FROM CODE WHERE CODE=P_HTRX." + Gb2 + " AND  CATEGORY= @GroupBy2) +')'  GB2 \r\n";
            }

            // inParams collects the numbered parameters that BuildInParams makes for each IN list.
            // They are merged into param just before execution.
            Dictionary<string, object> inParams = new Dictionary<string, object>();
            // The CTE keeps only the four pay codes the outer query pivots. The EMPSERV join is
            // tied to the transaction period, so each P_HTRX row is paired with that period's
            // service record.
            sql = sql +
                   "FROM P_HTRX,EMPLOYEE left outer join EMPSERV on EMPLOYEE.EMP_NO=EMPSERV.EMP_NO\r\n" +
                   "where P_HTRX.EMPCODE = EMPLOYEE.EMP_NO and P_HTRX.PERIOD=EMPSERV.PERIOD \r\n" +
                   "and P_HTRX.PAYCODE in ('GROSS_WAGE','CPFEMP','FWL','SDF') \r\n" +
                   "and P_HTRX.Period in (" + BuildInParams(period.Value, "InPeriod", dbconn, inParams) + ")\r\n" +
                   "and P_HTRX.Cycle in(" + BuildInParams("'" + cycle.sCycle + "'", "InCycle", dbconn, inParams) + ")\r\n" +
                   "and P_HTRX.DEPARTMENT IN (" + BuildInParams(department.Code, "InDept", dbconn, inParams) + ") \r\n";
            // The employee filter is added only when EmpNo is given. The comma list becomes
            // InEmp0, InEmp1 and so on.
            if (!string.IsNullOrEmpty(reportUtil.EmpNo)) sql = sql + "and P_HTRX.EMPCODE in (" + BuildInParams(reportUtil.EmpNo, "InEmp", dbconn, inParams) + ")\r\n";
            string sqlCond = query.WageQuery;
            string strHqc = query.WQuery;
            // WageQuery "Y" keeps only rows whose EMP_NO is empty. "Q" drops employees matched by
            // the WQuery predicate appended to the subquery. "N", or any other value, adds
            // nothing.
            if (sqlCond == "Y") sql += " and EMPLOYEE.EMP_NO='' \r\n";
            if (sqlCond == "Q") sql += " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + strHqc + ") \r\n";
            if (sqlCond == "N") { }

            // UQuery and XQuery are appended as-is to the CTE's WHERE clause, in that order. They
            // must be text that continues it validly.
            sql = sql + query.UQuery + "\r\n";
            sql = sql + query.XQuery + "\r\n";
            // The outer totals replace NULL with 0. TPAIDOUT adds the four columns. Example:
            // GROSS_WAGE AMT_EE 3000 and CPFEMP AMT_ER 510, with no FWL or SDF, gives 3000, 510,
            // 0, 0 and TPAIDOUT 3510.
            sql = sql + ")" +
                  "Select A.EMPCODE,EMP_NAME,ISNULL(SUM(A.GRSWAGE),0)GRSWAGE,ISNULL(SUM(A.ERCPF),0)ERCPF,ISNULL(SUM(A.FWL),0)FWL,ISNULL(SUM(A.SDF),0)SDF,\r\n" +
                  "ISNULL(SUM(GRSWAGE),0)+ISNULL(SUM(ERCPF),0)+ISNULL(SUM(FWL),0)+ISNULL(SUM(SDF),0)TPAIDOUT";
            if (string.IsNullOrEmpty(reportUtil.GroupBy1) && string.IsNullOrEmpty(reportUtil.GroupBy2))
            {
                // The inner query groups by pay code. Each scalar SELECT with no FROM returns the
                // group's sum only when the group's PAYCODE matches, and NULL otherwise. The outer
                // GROUP BY then folds the four pay-code rows into one row per employee. The EE
                // amount is used for GROSS_WAGE and FWL, the ER amount for CPFEMP and SDF.
                sql = sql + " from \r\n" +
                            "(\r\n" +
                            "      Select EMPCODE,EMP_NAME,\r\n" +
                            "(SELECT SUM(AMT_EE) where PAYCODE='GROSS_WAGE')GRSWAGE,\r\n" +
                            "(SELECT SUM(AMT_ER) where PAYCODE='CPFEMP')ERCPF,\r\n" +
                            "(SELECT SUM(AMT_EE) where PAYCODE='FWL')FWL,\r\n" +
                            "(SELECT SUM(AMT_ER) where PAYCODE='SDF')SDF\r\n" +
                            "FROM T Group by EMPCODE,EMP_NAME,PAYCODE \r\n" +
                            ")A \r\n" +
                            "group by EMPCODE,EMP_NAME \r\n" +
                            "order by " + reportUtil.OrderBy;
            }
            // Same pivot, with GB1 carried through both groupings, so one employee can produce a
            // row for each GB1 value.
            if (!string.IsNullOrEmpty(reportUtil.GroupBy1) && string.IsNullOrEmpty(reportUtil.GroupBy2))
            {
                sql = sql + ",GB1" + " from \r\n" +
                            "(\r\n" +
                            "      Select EMPCODE,EMP_NAME,\r\n" +
                            "(SELECT SUM(AMT_EE) where PAYCODE='GROSS_WAGE')GRSWAGE,\r\n" +
                            "(SELECT SUM(AMT_ER) where PAYCODE='CPFEMP')ERCPF,\r\n" +
                            "(SELECT SUM(AMT_EE) where PAYCODE='FWL')FWL,\r\n" +
                            "(SELECT SUM(AMT_ER) where PAYCODE='SDF')SDF,\r\n" +
                            "GB1\r\n" +
                            "FROM T Group by EMPCODE,EMP_NAME,PAYCODE,GB1 \r\n" +
                            ")A \r\n" +
                            "group by EMPCODE,EMP_NAME,GB1 \r\n" +
                            "order by " + reportUtil.OrderBy;
            }
            // Same pivot, carrying GB1 and GB2. OrderBy is appended verbatim and must name columns
            // of this outer select.
            if (!string.IsNullOrEmpty(reportUtil.GroupBy1) && !string.IsNullOrEmpty(reportUtil.GroupBy2))
            {
                sql = sql + ",GB1,GB2" + " from \r\n" +
                            "(\r\n" +
                            "      Select EMPCODE,EMP_NAME,\r\n" +
                            "(SELECT SUM(AMT_EE) where PAYCODE='GROSS_WAGE')GRSWAGE,\r\n" +
                            "(SELECT SUM(AMT_ER) where PAYCODE='CPFEMP')ERCPF,\r\n" +
                            "(SELECT SUM(AMT_EE) where PAYCODE='FWL')FWL,\r\n" +
                            "(SELECT SUM(AMT_ER) where PAYCODE='SDF')SDF,\r\n" +
                            "GB1,GB2\r\n" +
                            "FROM T Group by EMPCODE,EMP_NAME,PAYCODE,GB1,GB2 \r\n" +
                            ")A \r\n" +
                            "group by EMPCODE,EMP_NAME,GB1,GB2 \r\n" +
                            "order by " + reportUtil.OrderBy;
            }

            // Runs after all fragments are joined. Any '@' inside the query fragments or OrderBy
            // is rewritten as well.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Both group parameters are always bound, with null turned into an empty string, even
            // when the SQL does not reference them.
            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax+"GroupBy1",reportUtil.GroupBy1 ?? string.Empty}, 
                {dbconn.ParamSyntax+"GroupBy2",reportUtil.GroupBy2 ?? string.Empty}
            };
            // The IN-list parameters are copied in by indexer, so a key that is already present is
            // overwritten rather than raising an error.
            foreach (KeyValuePair<string, object> kv in inParams) param[kv.Key] = kv.Value;
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, tmpObj, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            { throw ex; }
            finally
            {
                param = null;
            }

            return tmpObj;
        }

        private string BuildInParams(string list, string name, DbConnect dbconn, Dictionary<string, object> target)
        {
            List<string> names = new List<string>();
            // A null or empty list still yields one item, the empty string, so the IN clause holds
            // one parameter bound to "".
            string[] items = (list ?? string.Empty).Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                string v = items[i].Trim();
                // Strips one pair of surrounding single quotes and turns doubled quotes back into
                // single ones. An unquoted item is bound as-is after trimming.
                if (v.Length >= 2 && v.StartsWith("'") && v.EndsWith("'")) v = v.Substring(1, v.Length - 2).Replace("''", "'");
                string n = dbconn.ParamSyntax + name + i;
                // Names are unique within one call because of the index suffix. Different name
                // prefixes keep separate lists in the same target apart.
                target[n] = v;
                names.Add(n);
            }
            return string.Join(",", names.ToArray());
        }

        /// <summary>
        /// Builds a manpower-hours report for one period. Each employee's earned, overtime, leave
        /// and holiday hours are added up per department and group, and also per employee when
        /// ReportType is "D". Rows are ordered by GB1, then GB2.
        /// </summary>
        public DataTable LoadManPowerReport(Period period, ReportUtility reportUtil, Profile profile, Query query, DbConnect dbconn)
        {
            // noGrouping counts how many GroupBy values are set, 0 to 2. GroupBy2 is trimmed
            // before the test; GroupBy1 is not. The count is taken before the COMPANY mapping,
            // which never changes emptiness.
            int noGrouping = 0;
            noGrouping = (!string.IsNullOrEmpty(reportUtil.GroupBy1) && reportUtil.GroupBy1 != "") ? (noGrouping + 1) : noGrouping;
            noGrouping = (!string.IsNullOrEmpty(reportUtil.GroupBy2) && reportUtil.GroupBy2.Trim() != "") ? (noGrouping + 1) : noGrouping;

            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;
            string Gb1 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
            string Gb2 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));
            DataTable tmpObj = new DataTable();
            // Per employee, Earn_H is the BASIC frequency from non-trial rows with a non-zero
            // amount. It is taken as hours when PAY_TYPE is "H"; otherwise it is multiplied by the
            // pay group's WorkingHours for @Year (for example, 20 × 8 gives 160). Leave columns
            // are approved LEAV_TRX days between SDate and EDate, leaving out weekday public
            // holidays with no state, multiplied by WorkingHours. HolidayL_H counts those holidays
            // strictly between the hire date and the termination date; an open-ended employee is
            // treated as ending at 9999-12-31.
            string sql = "select SUM(Earn_H)" + (reportUtil.ReportType == "D" ? ",EMP_NO,EMP_NAME," : ",") +
                         "\r\ndepartment,\r\n" +
                         "ISNULL(SUM(Earn_H),0)-(ISNULL(SUM(A.ANLVL_H),0)+ISNULL(SUM(A.SICKL_H),0)+ISNULL(SUM(A.HolidayL_H),0)+ISNULL(SUM(A.OTHERL_H),0)+ISNULL(SUM(A.UNPAIDL_H),0))Earn_H,\r\n" +
                         "ISNULL(SUM(A.OT_HOUR),0)OT_HOUR,ISNULL(SUM(A.ANLVL_H),0)ANLV_H,\r\n" +
                         "ISNULL(SUM(A.SICKL_H),0)SICKL_H,ISNULL(SUM(A.HolidayL_H),0)HolidayL_H,ISNULL(SUM(A.OTHERL_H),0)OTHERL_H,\r\n" +
                         "ISNULL(SUM(A.UNPAIDL_H),0)UNPAIDL_H,\r\n" +
                         "(ISNULL(SUM(Earn_H),0)-" +
                         "(ISNULL(SUM(A.ANLVL_H),0)+" +
                         "ISNULL(SUM(A.SICKL_H),0)+" +
                         "ISNULL(SUM(A.HolidayL_H),0)+" +
                         "ISNULL(SUM(A.OTHERL_H),0)+" +
                         "ISNULL(SUM(A.UNPAIDL_H),0)))+\r\n" +
                         "(ISNULL(SUM(OT_HOUR),0)+" +
                         "ISNULL(SUM(ANLVL_H),0)+" +
                         "ISNULL(SUM(SICKL_H),0)+" +
                         "ISNULL(SUM(HolidayL_H),0)+" +
                         "ISNULL(SUM(OTHERL_H),0)+" +
                         "ISNULL(SUM(UNPAIDL_H),0))"+
                         " TOTALL_H \r\n"+
                         ",GB1,GB2\r\n" +
                         "FROM(\r\n" +
                         "select EMPLOYEE.EMP_NO,EMP_NAME,\r\n" +
                         "RTRIM(EMPSERV.department) + ' (' + (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV.DEPARTMENT AND  CATEGORY= 'DEP') +')' department,\r\n" +
                         "    case when PAY_TYPE ='H'\r\n" +
                         "        then (select SUM(ISNULL(FREQUENCY,0)) from P_HTRX where EMPCODE=employee.EMP_NO and PERIOD=EMPSERV.PERIOD and PAYCODE='BASIC' and AMT_EE <> 0 AND (TRIAL_RUN <> 'T' OR TRIAL_RUN IS NULL))\r\n" +
                         "        else (select SUM(ISNULL(FREQUENCY,0)) from P_HTRX where EMPCODE=employee.EMP_NO and PERIOD=EMPSERV.PERIOD and PAYCODE='BASIC' and AMT_EE <> 0 AND (TRIAL_RUN <> 'T' OR TRIAL_RUN IS NULL)) * ISNULL((select WorkingHours from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ),0)\r\n" +
                         "    end Earn_H ,\r\n" +
                         "    (select SUM(FREQUENCY) from P_HTRX where PERIOD=EMPSERV.PERIOD and EMPCODE=EMPLOYEE.EMP_NO and PAYCODE in (select OT_DESC from PPARA_OT where PROFILECODE=@ProfileCode)) OT_HOUR,\r\n" +
                         "    (select SUM(DAY) from LEAV_TRX where [DATE] NOT IN (SELECT [DATE] from [PUBLIC] where ([STATE] IS NULL OR [STATE]='') AND [DATE] between @SDate and @EDate and DATENAME(dw,DATE) not in ('Saturday','Sunday')) \r\n" +
                         "                     AND [DATE] between @SDate and @EDate and empcode=EMPLOYEE.EMP_NO and LEAVE_CODE='ANNU' and APPROVED='Y' )*(select WorkingHours from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ) ANLVL_H,\r\n" +
                         "    (select SUM(DAY) from LEAV_TRX where [DATE] NOT IN (SELECT [DATE] from [PUBLIC] where ([STATE] IS NULL OR [STATE]='') AND [DATE] between @SDate and @EDate and DATENAME(dw,DATE) not in ('Saturday','Sunday')) \r\n" +
                         "                     AND [DATE] between @SDate and @EDate and empcode=EMPLOYEE.EMP_NO and LEAVE_CODE='SICK' and APPROVED='Y' )*(select WorkingHours from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ) SICKL_H,\r\n" +
                         "    (select count(*) from [PUBLIC] where ([STATE] IS NULL OR [STATE]='') AND [DATE] between @SDate and @EDate and DATENAME(dw,DATE) not in ('Saturday','Sunday') \r\n" +
                         "    AND ([DATE]> EMPLOYEE.HIRED_DATE AND [DATE]< ISNULL(EMPLOYEE.TERMINATION_DATE,'9999-12-31'))) \r\n" +
                         "    * (select convert(float,ISNULL(WorkingHours,0)) from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ) HolidayL_H,\r\n" +
                         "    (select SUM(DAY) from LEAV_TRX where [DATE] NOT IN (SELECT [DATE] from [PUBLIC] where ([STATE] IS NULL OR [STATE]='') AND [DATE] between @SDate and @EDate and DATENAME(dw,DATE) not in ('Saturday','Sunday')) \r\n" +
                         "                     AND [DATE] between @SDate and @EDate and empcode=EMPLOYEE.EMP_NO and LEAVE_CODE not in ('ANNU','SICK','NPL','ABSENT') and APPROVED='Y' )*(select WorkingHours from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ) OTHERL_H,\r\n" +
                         "    (select SUM(DAY) from LEAV_TRX where [DATE] NOT IN (SELECT [DATE] from [PUBLIC] where ([STATE] IS NULL OR [STATE]='') AND [DATE] between @SDate and @EDate and DATENAME(dw,DATE) not in ('Saturday','Sunday')) \r\n" +
                         "                     AND [DATE] between @SDate and @EDate and empcode=EMPLOYEE.EMP_NO and LEAVE_CODE in ('NPL','ABSENT') and APPROVED='Y' )*(select WorkingHours from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ) UNPAIDL_H\r\n";
            // With one grouping, GB2 is the empty string. With none, both are empty, so the final
            // GROUP BY GB1,GB2 still resolves.
            if (noGrouping == 1)
                sql = sql + "    ,RTRIM(EMPSERV." + Gb1 + ") + ' (' + (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + Gb1 + " AND  CATEGORY= @GroupBy1) +')'  GB1 \r\n" +
                      "    ,'' GB2\r\n";
            else if (noGrouping == 2)
                sql = sql + "    ,RTRIM(EMPSERV." + Gb1 + ") + ' (' + (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + Gb1 + " AND  CATEGORY= @GroupBy1) +')'  GB1, \r\n" +
                      "    RTRIM(EMPSERV." + Gb2 + ") + ' (' + (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + Gb2 + " AND  CATEGORY= @GroupBy2) +')'  GB2 \r\n";
            else
                sql = sql + "    ,'' GB1,''GB2\r\n";
            // The WHERE test on EMPSERV.PERIOD drops employees with no service row for the period,
            // even though the join is a LEFT JOIN. The termination test appends "01" to the
            // trimmed period to build a date, and excludes employees terminated before it.
            sql = sql +
                "from \r\n" +
                "EMPLOYEE\r\n" +
                "LEFT JOIN EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO\r\n" +
                "WHERE EMPSERV.PERIOD=@Period\r\n" +
                "AND (EMPLOYEE.TERMINATION_DATE IS NULL OR EMPLOYEE.TERMINATION_DATE>=CONVERT(DATETIME,LTRIM(RTRIM(@Period))+'01',111))\r\n";
            // IsHideWage has the same meaning as WageQuery in the payout report: "Y" keeps only
            // empty EMP_NO rows, and "Q" excludes employees matched by WQuery.
            if (query.IsHideWage == "Y") sql += " and EMPLOYEE.EMP_NO='' \r\n";
            if (query.IsHideWage == "Q") sql = sql + " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \r\n";
            // XQuery and UQuery are placed directly before "group by" with no separator. They must
            // end in a way that lets that keyword follow.
            sql = sql
                + query.XQuery
                + query.UQuery
                +
                "group by employee.EMP_NO,EMP_NAME,EMPLOYEE.PAY_GROUP,EMPSERV.PERIOD,PAY_TYPE,TERMINATION_DATE,HIRED_DATE,Department\r\n";
            // The chosen grouping columns join the inner GROUP BY, so the correlated GB1/GB2
            // expressions can refer to them.
            if (noGrouping == 1)
                sql = sql + ",EMPSERV." + Gb1;
            else if (noGrouping == 2)
                sql = sql + ",EMPSERV." + Gb1 + ",EMPSERV." + Gb2;
            sql = sql + ")A\r\n";
            // When grouping is on, rows whose GB value came out NULL are dropped. This happens
            // when the code has no CODE description in its category.
            if (noGrouping > 0) sql = sql + "Where\r\n";
            if(noGrouping == 1)
                sql = sql + "GB1 is not null\r\n";
            else if(noGrouping == 2)
                sql = sql + "GB1 is not null and GB2 is not null \r\n";
            // The outer query adds up the inner rows. The first column is an unaliased gross sum.
            // The named Earn_H is gross minus all leave hours, and TOTALL_H adds overtime and
            // leave back. Example: Earn 160, annual leave 8, holiday 8, OT 10 gives Earn_H 144 and
            // TOTALL_H 170.
            sql = sql + "Group by " + (reportUtil.ReportType == "D" ? "EMP_NO,EMP_NAME," : "") + "Department,GB1,GB2\r\n";
            sql = sql + "Order by GB1,GB2";

            // Turns every placeholder, including @Year, @SDate and @EDate that appear many times,
            // into the connection's syntax. One binding serves all their uses.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // SDate and EDate bound the leave and holiday windows on their own. The period only
            // selects the EMPSERV rows and sets the termination cutoff.
            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax+"Period",period.Value}, 
                {dbconn.ParamSyntax+"Year",period.Year}, 
                {dbconn.ParamSyntax+"ProfileCode",profile.Code},
                {dbconn.ParamSyntax+"SDate",reportUtil.startDate},
                {dbconn.ParamSyntax+"EDate",reportUtil.endDate},
                {dbconn.ParamSyntax+"GroupBy1",reportUtil.GroupBy1 ?? string.Empty},
                {dbconn.ParamSyntax+"GroupBy2",reportUtil.GroupBy2 ?? string.Empty}
            };
            // This FillTable overload runs without the caller's transaction. Failure is read from
            // ErrMsg, not from the returned flag.
            bool ok = dbconn.FillTable(sql, false,ref tmpObj, param);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            { throw new Exception(dbconn.ErrMsg.Trim()); }
            return tmpObj;
        }
        /// <summary>
        /// Counts employees for each GB1/GB2 pair. It uses the same period, termination,
        /// wage-visibility and grouping filters as LoadManPowerReport, so the counts line up with
        /// that report's groups.
        /// </summary>
        public DataTable GetManPowerSubCount(Period period, ReportUtility reportUtil, Profile profile, Query query, DbConnect dbconn)
        {
            // noGrouping is decided the same way as in LoadManPowerReport. GroupBy values are
            // normalized before the field lookup and the category binding.
            int noGrouping = 0;
            noGrouping = (!string.IsNullOrEmpty(reportUtil.GroupBy1) && reportUtil.GroupBy1 != "") ? (noGrouping + 1) : noGrouping;
            noGrouping = (!string.IsNullOrEmpty(reportUtil.GroupBy2) && reportUtil.GroupBy2.Trim() != "") ? (noGrouping + 1) : noGrouping;

            reportUtil.GroupBy1 = reportUtil.GroupBy1 == "COMPANY" ? "COM" : reportUtil.GroupBy1;
            reportUtil.GroupBy2 = reportUtil.GroupBy2 == "COMPANY" ? "COM" : reportUtil.GroupBy2;
            string Gb1 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy1));
            string Gb2 = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(reportUtil.GroupBy2));
            DataTable tmpObj = new DataTable();
            // EMPCOUNT is the number of inner rows in each group. The inner query has one row per
            // employee and grouping combination.
            string sql = "select Count(*)EMPCOUNT,GB1,GB2\r\n";
              sql = sql + "FROM(\r\n" +
                "select EMPLOYEE.EMP_NO,\r\n" +
                "    case when PAY_TYPE ='H'\r\n" +
                "        then (select SUM(ISNULL(FREQUENCY,0)) from P_HTRX where EMPCODE=employee.EMP_NO and PERIOD=EMPSERV.PERIOD and PAYCODE='BASIC' )\r\n" +
                "        else (select SUM(ISNULL(FREQUENCY,0)) from P_HTRX where EMPCODE=employee.EMP_NO and PERIOD=EMPSERV.PERIOD and PAYCODE='BASIC' ) * ISNULL((select WorkingHours from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ),0)\r\n" +
                "    end Earn_H ,\r\n" +
                "    (select SUM(FREQUENCY) from P_HTRX where PERIOD=EMPSERV.PERIOD and EMPCODE=EMPLOYEE.EMP_NO and PAYCODE in (select OT_DESC from PPARA_OT where PROFILECODE=@ProfileCode)) OT_HOUR,\r\n" +
                "    (select SUM(DAY) from LEAV_TRX where [DATE] NOT IN (SELECT [DATE] from [PUBLIC] where ([STATE] IS NULL OR [STATE]='') AND [DATE] between @SDate and @EDate and DATENAME(dw,DATE) not in ('Saturday','Sunday')) \r\n" +
                "                     AND [DATE] between @SDate and @EDate and empcode=EMPLOYEE.EMP_NO and LEAVE_CODE='ANNU' and APPROVED='Y' )*(select WorkingHours from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ) ANLVL_H,\r\n" +
                "    (select SUM(DAY) from LEAV_TRX where [DATE] NOT IN (SELECT [DATE] from [PUBLIC] where ([STATE] IS NULL OR [STATE]='') AND [DATE] between @SDate and @EDate and DATENAME(dw,DATE) not in ('Saturday','Sunday')) \r\n" +
                "                     AND [DATE] between @SDate and @EDate and empcode=EMPLOYEE.EMP_NO and LEAVE_CODE='SICK' and APPROVED='Y' )*(select WorkingHours from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ) SICKL_H,\r\n" +
                "    (select count(*) from [PUBLIC] where ([STATE] IS NULL OR [STATE]='') AND [DATE] between @SDate and @EDate and DATENAME(dw,DATE) not in ('Saturday','Sunday')) * (select WorkingHours from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ) HolidayL_H,\r\n" +
                "    (select SUM(DAY) from LEAV_TRX where [DATE] NOT IN (SELECT [DATE] from [PUBLIC] where ([STATE] IS NULL OR [STATE]='') AND [DATE] between @SDate and @EDate and DATENAME(dw,DATE) not in ('Saturday','Sunday')) \r\n" +
                "                     AND [DATE] between @SDate and @EDate and empcode=EMPLOYEE.EMP_NO and LEAVE_CODE not in ('ANNU','SICK','NPL','ABSENT') and APPROVED='Y' )*(select WorkingHours from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ) OTHERL_H,\r\n" +
                "    (select SUM(DAY) from LEAV_TRX where [DATE] NOT IN (SELECT [DATE] from [PUBLIC] where ([STATE] IS NULL OR [STATE]='') AND [DATE] between @SDate and @EDate and DATENAME(dw,DATE) not in ('Saturday','Sunday')) \r\n" +
                "                     AND [DATE] between @SDate and @EDate and empcode=EMPLOYEE.EMP_NO and LEAVE_CODE in ('NPL','ABSENT') and APPROVED='Y' )*(select WorkingHours from PayGroupMaster where PayGroup=PAY_GROUP and YEAR=@Year ) UNPAIDL_H\r\n";
            // The GB expressions match LoadManPowerReport's, so group labels and NULL filtering
            // are the same in both results.
            if (noGrouping == 1)
                sql = sql + "    ,RTRIM(EMPSERV." + Gb1 + ") + ' (' + (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + Gb1 + " AND  CATEGORY= @GroupBy1) +')'  GB1 \r\n" +
                      "    ,'' GB2\r\n";
            else if (noGrouping == 2)
                sql = sql + "    ,RTRIM(EMPSERV." + Gb1 + ") + ' (' + (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + Gb1 + " AND  CATEGORY= @GroupBy1) +')'  GB1, \r\n" +
                      "    RTRIM(EMPSERV." + Gb2 + ") + ' (' + (SELECT RTRIM([DESC]) FROM CODE WHERE CODE=EMPSERV." + Gb2 + " AND  CATEGORY= @GroupBy2) +')'  GB2 \r\n";
            else
                sql = sql + "    ,'' GB1,''GB2\r\n";
            sql = sql +
                "from \r\n" +
                "EMPLOYEE\r\n" +
                "LEFT JOIN EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO\r\n" +
                "WHERE EMPSERV.PERIOD=@Period\r\n" +
                "AND (EMPLOYEE.TERMINATION_DATE IS NULL OR EMPLOYEE.TERMINATION_DATE>=CONVERT(DATETIME,LTRIM(RTRIM(@Period))+'01',111))\r\n";
            // IsHideWage is applied here too, so hidden employees are left out of the counts as
            // well as the hours report.
            if (query.IsHideWage == "Y") sql += " and EMPLOYEE.EMP_NO='' \r\n";
            if (query.IsHideWage == "Q") sql = sql + " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \r\n";
            // Department and name are not grouped here, so an employee is counted once for each GB
            // combination rather than once per department.
            sql = sql
                + query.XQuery
                + query.UQuery
                +
                "group by employee.EMP_NO,EMPLOYEE.PAY_GROUP,EMPSERV.PERIOD,PAY_TYPE,TERMINATION_DATE\r\n";
            if (noGrouping == 1)
                sql = sql + ",EMPSERV." + Gb1;
            else if (noGrouping == 2)
                sql = sql + ",EMPSERV." + Gb1 + ",EMPSERV." + Gb2;
            sql = sql + ")A\r\n";
            if (noGrouping > 0) sql = sql + "Where\r\n";
            if (noGrouping == 1)
                sql = sql + "GB1 is not null\r\n";
            else if (noGrouping == 2)
                sql = sql + "GB1 is not null and GB2 is not null \r\n";
            // Groups only by GB1 and GB2, whatever the ReportType, giving one count row per group
            // pair.
            sql = sql + "Group by GB1,GB2\r\n";
            sql = sql + "Order by GB1,GB2";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax+"Period",period.Value}, 
                {dbconn.ParamSyntax+"Year",period.Year}, 
                {dbconn.ParamSyntax+"ProfileCode",profile.Code},
                {dbconn.ParamSyntax+"SDate",reportUtil.startDate},
                {dbconn.ParamSyntax+"EDate",reportUtil.endDate},
                {dbconn.ParamSyntax+"GroupBy1",reportUtil.GroupBy1 ?? string.Empty},
                {dbconn.ParamSyntax+"GroupBy2",reportUtil.GroupBy2 ?? string.Empty}
            };
            // Runs outside the caller's transaction. A non-blank ErrMsg is raised as an exception,
            // as in the other methods.
            bool ok = dbconn.FillTable(sql, false,ref tmpObj, param);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            { throw new Exception(dbconn.ErrMsg.Trim()); }
            return tmpObj;
        }
    }
}
