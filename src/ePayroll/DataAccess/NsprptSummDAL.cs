/*
 * Maintains NSPRPT_SUMM, a per-employee summary of amounts and labels tied to NSP leave, and reads
 * report rows that join it to employee data. InsertNsprptSum replaces any earlier summary row for
 * an employee, UpdateNsprptSum blanks its previous-period fields, and DeleteNsprptSum drops it.
 * LoadNSP and Select return report tables. All methods share the param field and bind values
 * through dbconn.ParamSyntax placeholders. The write methods throw when dbconn.ErrMsg is set,
 * while the two readers return whatever FillTable produced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using ObjectLayer;
using Lorrerex.Tools;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class NsprptSummDAL
    {
        /// <summary>
        ///  Table name = NsprptSumm
        /// </summary>
        public const string tablename = "NSPRPT_SUMM";
        Dictionary<string, object> param;

        #region constructor

        public NsprptSummDAL()
        {
        }

        #endregion

        /// <summary>
        /// Removes every summary row for the employee. A null EMP_NO is sent as an empty string.
        /// </summary>
        public void DeleteNsprptSum(string EMP_NO, DbConnect dbconn)
        {
            string strWhere = "DELETE FROM NSPRPT_SUMM WHERE EMP_NO = @EMP_NO; ";

            strWhere = strWhere.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMP_NO", EMP_NO ?? "" }
            };

            // The bool result is not used; failure is detected through ErrMsg.
            dbconn.ExecuteNonQuery(strWhere, false, param);
            if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
        }

        /// <summary>
        /// Returns one report row per distinct combination of employee, service and P_HIST1 data.
        /// The joins match on EMP_NO only, and the single parameter is the period used inside the
        /// subqueries.
        /// </summary>
        public DataTable Select(Period period, ReportUtility reportUtil, int iNumberMonths, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // With bBritishDateFormat set, HIRED_DATE comes back as dd/mm/yyyy text through style
            // 103. PAY_TYPE is mapped by its first letter: S gives Monthly Staff, H gives Hourly
            // Staff, any other non-empty value gives Daily Staff, and empty or NULL is kept.
            // NEW_SALARY is 0 when the period has no BASIC line, and COMPANYNAME falls back to the
            // company code. FROMDATE and TODATE are the first and last approved NSP leave dates in
            // the period. iNumberMonths is written into the text, so 3 gives 'Variable Average
            // Allowance per month (3 months)'.
            string strSQLCommand = "SELECT DISTINCT EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME, " +
                (reportUtil.bBritishDateFormat ? "       " + "CONVERT(VARCHAR(10), EMPLOYEE.HIRED_DATE, 103) HIRED_DATE, " : "       " + "EMPLOYEE.HIRED_DATE, ") +
                "       EMPLOYEE.NEW_IC, " +
                "       CASE WHEN SUBSTRING(PAY_TYPE, 1, 1) = 'S' THEN 'Monthly Staff' " +
                "       WHEN SUBSTRING(PAY_TYPE, 1, 1) = 'H' THEN 'Hourly Staff' " +
                "       WHEN PAY_TYPE <> '' AND PAY_TYPE IS NOT NULL THEN 'Daily Staff' " +
                "       ELSE PAY_TYPE END PAY_TYPE, " +
                "       (SELECT TOP 1 CODE.[DESC] FROM CODE WHERE CODE=EMPLOYEE.OCCUPATION_CODE " +
                "        AND CATEGORY='OCU') OCCUPATION_CODE, EMPLOYEE.DAY_WORK_PERWEEK, EMPLOYEE.TERMINATION_DATE, EMPLOYEE.PAY_GROUP, " +
                "       EMPLOYEE.LAST_PAYMENT_DATE, (SELECT COALESCE(SUM(AMT_EE), 0) FROM P_HTRX WHERE EMPCODE=EMPLOYEE.EMP_NO " +
                "       AND PERIOD=@PERIOD AND AMT_EE IS NOT NULL AND PAYCODE='BASIC') NEW_SALARY, " +
                "       P_HIST1.ALW_DESC, P_HIST1.YTD01, P_HIST1.YTD02, " +
                "       P_HIST1.YTD03, P_HIST1.YTD04, P_HIST1.YTD05, P_HIST1.YTD06, P_HIST1.YTD07, P_HIST1.YTD08, " +
                "       P_HIST1.YTD09, P_HIST1.YTD10, P_HIST1.YTD11, P_HIST1.YTD12, P_HIST1.DESC10, P_HIST1.DESC12, " +
                "       (CASE WHEN ((SELECT TOP 1 C.COMPANYNAME FROM COMPANIES C WHERE C.COMPANYCODE=EMPLOYEE.COMPANYCODE) IS NOT NULL) THEN " +
                "       (SELECT TOP 1 C.COMPANYNAME FROM COMPANIES C WHERE C.COMPANYCODE=EMPLOYEE.COMPANYCODE) " +
                "       ELSE EMPLOYEE.COMPANYCODE END) COMPANYNAME, " +
                "       CONVERT(VARCHAR, (SELECT MIN(DATE) FROM LEAV_TRX WHERE EMPCODE=EMPLOYEE.EMP_NO " +
                "       AND LEAVE_CODE='NSP' AND PERIOD=@PERIOD AND APPROVED='Y'), 103) FROMDATE, " +
                "       CONVERT(VARCHAR, (SELECT MAX(DATE) FROM LEAV_TRX WHERE EMPCODE=EMPLOYEE.EMP_NO " +
                "       AND LEAVE_CODE='NSP' AND PERIOD=@PERIOD AND APPROVED='Y'), 103) TODATE, " +
                "       'Variable Average Allowance per month (" + iNumberMonths + " months)' MONTH_COUNT" +
                "" +
                " FROM EMPLOYEE, EMPSERV, P_HIST1 WHERE EMPLOYEE.EMP_NO = EMPSERV.EMP_NO AND P_HIST1.EMPCODE = EMPLOYEE.EMP_NO ORDER BY EMPLOYEE.EMP_NO ";

            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PERIOD", (object)period.Value ?? "" }
            };

            // Uses the FillTable overload that takes the table by reference. Neither its result
            // nor ErrMsg is checked here.
            dbconn.FillTable(strSQLCommand, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// Blanks the previous-period amounts and labels on the employee's row. The method returns
        /// true or throws, because every path that sets Success to false then throws.
        /// </summary>
        public bool UpdateNsprptSum(string EMP_NO, DbConnect dbconn)
        {
            bool Success = true;

            string strWhere = "UPDATE NSPRPT_SUMM SET " +
                    "MINDEFLASTDAYS=NULL, PREVBASICAVGALLW=NULL, PREVBASIC=NULL, " +
                    "PREVBASICLABEL='', PREVBASICAVGLABEL='', PAYROLLLASTDAYS=NULL WHERE EMP_NO=@EMP_NO;";

            strWhere = strWhere.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMP_NO", EMP_NO ?? "" }
            };

            try
            {
                dbconn.ExecuteNonQuery(strWhere, false, param);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    Success = false;
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                Success = false; throw ex;
            }
            return Success;
        }

        /// <summary>
        /// Replaces the employee's summary row in one batch: the DELETE runs before the INSERT, so
        /// repeated calls leave a single row from this method. Parameter names follow the columns,
        /// not the arguments. AmtCurrent goes to MINDEFCURRDAYS, AmtLast to MINDEFLASTDAYS,
        /// AmtCurrentAndLast to MINDEF, and AmtPCurrent and AmtPLast to the PAYROLL day columns.
        /// </summary>
        public bool InsertNsprptSum(string EMP_NO,
                        double TotalSalary,
                        string lblCurrent, double AmtCurrent, double PrevMonthBasic,
                        double PrevMthBasicNAvgAllw, string lblLast, double AmtLast,
                        double AmtCurrentAndLast,
                        string lblPCurrent, double AmtPCurrent, string lblPLast,
                        double AmtPLast, double NSPRECOV, double NSPCPF, double NSP,
                        double VariableAverageAllow,
                        string lblNSPDeduction, double nDay, double lnDay, DbConnect dbconn)
        {
            bool Success = true;

            // PREVBASICLABEL and PREVBASICAVGLABEL are written as literal text, not as parameters.
            // Both get their fixed captions whenever lblLast is not the empty string, including
            // when lblLast is null; in that case LBLMINDEFLAST receives an empty string. When
            // lblLast equals "", both labels become ''. The literals contain no @, so the replace
            // below leaves them unchanged.
            string strSQLCommand = @"
 DELETE FROM NSPRPT_SUMM WHERE EMP_NO = @EMP_NO
 INSERT INTO NSPRPT_SUMM(EMP_NO, TOTALSALARY, LBLMINDEFCURR, MINDEFCURRDAYS, PREVBASIC, PREVBASICAVGALLW, 
  LBLMINDEFLAST, MINDEFLASTDAYS, MINDEF, LBLPAYROLLCURR, PAYROLLCURRDAYS, LBLPAYROLLLAST, 
  PAYROLLLASTDAYS, NSPRECOV, NSPCPF, NSP, VARALLOWANCE, PREVBASICLABEL, PREVBASICAVGLABEL,LBLNSPDEDUCTION,NDAY,LNDAY) 
  VALUES(@EMP_NO,@TOTALSALARY,@LBLMINDEFCURR,@MINDEFCURRDAYS,@PREVBASIC,@PREVBASICAVGALLW,@LBLMINDEFLAST,
  @MINDEFLASTDAYS,@MINDEF,@LBLPAYROLLCURR,
  @PAYROLLCURRDAYS,@LBLPAYROLLLAST,@PAYROLLLASTDAYS
  ,@NSPRECOV,
  @NSPCPF,@NSP,@VARALLOWANCE, " + (lblLast != "" ? @"
 'Previous Month  Basic salary', " : "'',") + (lblLast != "" ? @"
  'Previous Month Basic Salary + Variable Average Allowance'," : "'',") + @"
 @LBLNSPDEDUCTION,@NDAY,@LNDAY )";

            strSQLCommand = strSQLCommand.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMP_NO", EMP_NO ?? "" },
                { dbconn.ParamSyntax + "TOTALSALARY", TotalSalary },
                { dbconn.ParamSyntax + "LBLMINDEFCURR", lblCurrent ?? "" },
                { dbconn.ParamSyntax + "MINDEFCURRDAYS", AmtCurrent },
                { dbconn.ParamSyntax + "PREVBASIC", PrevMonthBasic },
                { dbconn.ParamSyntax + "PREVBASICAVGALLW", PrevMthBasicNAvgAllw },
                { dbconn.ParamSyntax + "LBLMINDEFLAST", lblLast ?? "" },
                { dbconn.ParamSyntax + "MINDEFLASTDAYS", AmtLast },
                { dbconn.ParamSyntax + "MINDEF", AmtCurrentAndLast },
                { dbconn.ParamSyntax + "LBLPAYROLLCURR", lblPCurrent ?? "" },
                { dbconn.ParamSyntax + "PAYROLLCURRDAYS", AmtPCurrent },
                { dbconn.ParamSyntax + "LBLPAYROLLLAST", lblPLast ?? "" },
                { dbconn.ParamSyntax + "PAYROLLLASTDAYS", AmtPLast },
                { dbconn.ParamSyntax + "NSPRECOV", NSPRECOV },
                { dbconn.ParamSyntax + "NSPCPF", NSPCPF },
                { dbconn.ParamSyntax + "NSP", NSP },
                { dbconn.ParamSyntax + "VARALLOWANCE", VariableAverageAllow },
                { dbconn.ParamSyntax + "LBLNSPDEDUCTION", lblNSPDeduction ?? "" },
                { dbconn.ParamSyntax + "NDAY", nDay },
                { dbconn.ParamSyntax + "LNDAY", lnDay }
            };

            try
            {
                dbconn.ExecuteNonQuery(strSQLCommand, false, param);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    Success = false;
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex)
            {
                Success = false;
                throw ex;
            }
            return Success;
        }

        /// <summary>
        /// Returns the table dtNSP for the employees listed in nspObj.EmpFromTo and the login
        /// period. With Method "1", employees are read by period alone. Any other Method adds
        /// DISTINCT and a LEAV_TRX join, and keeps only employees whose service period has an NSP
        /// leave row.
        /// </summary>
        public DataTable LoadNSP(DbConnect dbconn, nsp nspObj, Query query)
        {
            DataTable dt = new DataTable();

            dt.TableName = "dtNSP";

            // Codes in EmpFromTo are separated by ','. For example, "E1','E2" splits into E1 and
            // E2, which are bound as EMPNO0 and EMPNO1 in the IN list. A null or empty value gives
            // a single empty code.
            string[] empNos = (nspObj.EmpFromTo ?? "").Split(new string[] { "','" }, StringSplitOptions.None);
            string[] empParamNames = new string[empNos.Length];
            for (int i = 0; i < empNos.Length; i++)
            {
                empParamNames[i] = dbconn.ParamSyntax + "EMPNO" + i;
            }

            // Placeholders are built here with dbconn.ParamSyntax, so no replace step is needed.
            // FROMDATE spans the login and last periods when LNDAY is above 0, and only the login
            // period otherwise; TODATE always uses the login period. NEW_SALARY passes through
            // Query.Decrypt according to dbconn.IsEncrypt and defaults to 0. query.XQuery and
            // query.IsHideWage are appended as SQL text after the SEX='M' and employee filters.
            string strCommand = @" SELECT " + (nspObj.Method == "1" ? "" : " DISTINCT") + @"
 EMPLOYEE.EMP_NO,
 (SELECT TOP 1 RTRIM(CODE.[DESC]) FROM CODE WHERE CODE=EMPLOYEE.OCCUPATION_CODE 
 AND CATEGORY='OCU') OCCUPATION_CODE,
 EMP_NAME,NEW_IC,
 CONVERT(VARCHAR, HIRED_DATE, 103) AS HIRED_DATE,
 CASE WHEN SUBSTRING(PAY_TYPE, 1, 1) = 'S' THEN 'Monthly Staff'    
 WHEN SUBSTRING(PAY_TYPE, 1, 1) = 'H' THEN 'Hourly Staff'      
 WHEN PAY_TYPE <> '' AND PAY_TYPE IS NOT NULL THEN 'Daily Staff'     
 ELSE PAY_TYPE END PAY_TYPE, 
 CASE WHEN LNDAY> 0 THEN
 CONVERT(VARCHAR, (SELECT MIN(DATE) FROM LEAV_TRX WHERE EMPCODE = EMPLOYEE.EMP_NO
 AND LEAVE_CODE = 'NSP' AND APPROVED = 'Y'
 AND PERIOD IN(" + dbconn.ParamSyntax + "LOGINPERIOD," + dbconn.ParamSyntax + @"LASTPERIOD)), 103)
 ELSE
 CONVERT(VARCHAR, (SELECT MIN(DATE) FROM LEAV_TRX WHERE EMPCODE = EMPLOYEE.EMP_NO
  AND LEAVE_CODE = 'NSP' AND APPROVED = 'Y'
 AND PERIOD IN(" + dbconn.ParamSyntax + @"LOGINPERIOD)), 103)END AS FROMDATE,
 VARALLOWANCE,CONVERT(VARCHAR, (SELECT MAX(DATE) FROM LEAV_TRX WHERE EMPCODE=EMPLOYEE.EMP_NO 
 AND LEAVE_CODE='NSP' AND APPROVED='Y' 
 AND PERIOD IN (" + dbconn.ParamSyntax + @"LOGINPERIOD)), 103) AS TODATE,
 ISNULL(" + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + @",0)NEW_SALARY,PREVBASICLABEL,PREVBASIC,LBLMINDEFCURR,ISNULL(MINDEFCURRDAYS,0)MINDEFCURRDAYS,PREVBASICAVGLABEL,PREVBASICAVGALLW
 ,LBLMINDEFLAST,MINDEFLASTDAYS,CONVERT(DECIMAL(18,2),ISNULL(MINDEF,0)) AS MINDEF,CONVERT(DECIMAL(18,2),ISNULL(PAYROLLCURRDAYS,0)) AS PAYROLLCURRDAYS,CONVERT(DECIMAL(18,2),ISNULL(PAYROLLLASTDAYS,0)) AS PAYROLLLASTDAYS,ISNULL(NSPRECOV,0)NSPRECOV,CONVERT(DECIMAL(18,2),ISNULL(NSPCPF,0)) AS NSPCPF
 ,LBLPAYROLLCURR,LBLPAYROLLLAST,LBLNSPDEDUCTION, 
 NDAY,LNDAY 
 FROM EMPLOYEE LEFT JOIN EMPSERV ON EMPLOYEE.EMP_NO=EMPSERV.EMP_NO 
 LEFT JOIN NSPRPT_SUMM NS ON EMPLOYEE.EMP_NO=NS.EMP_NO AND EMPSERV.EMP_NO=NS.EMP_NO" + (nspObj.Method == "1" ? "" : @"
 LEFT JOIN LEAV_TRX LT ON LT.EMPCODE=EMPLOYEE.EMP_NO AND LT.PERIOD=EMPSERV.PERIOD") + 
 (nspObj.Method == "1" ? @"
 WHERE PERIOD=" + dbconn.ParamSyntax + "LOGINPERIOD" : @"
 WHERE EMPSERV.PERIOD=" + dbconn.ParamSyntax + "LOGINPERIOD AND LEAVE_CODE='NSP'") + @"
 AND SEX='M' AND EMPLOYEE.EMP_NO IN (" + string.Join(",", empParamNames) + @")
 " + query.XQuery + " " + query.IsHideWage + @"
 " + "\r\n ORDER BY EMPLOYEE.EMP_NO";

            // A null LoginPeriod or LastPeriod is sent as an empty string. LASTPERIOD is always
            // bound because the CASE text always contains it.
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "LOGINPERIOD", (object)nspObj.LoginPeriod ?? "" },
                { dbconn.ParamSyntax + "LASTPERIOD", (object)nspObj.LastPeriod ?? "" }
            };

            // Adds one parameter per split code, in the same order as the names in the IN list.
            for (int i = 0; i < empNos.Length; i++)
            {
                param.Add(empParamNames[i], empNos[i]);
            }

            dbconn.FillTable(strCommand, dbconn.dbTrans, ref dt, param);

            return dt;
        }

    }
}
