/*
 * Each method builds one T-SQL batch, wrapped in SET NOCOUNT ON/OFF, and fills a new DataTable
 * through dbconn.FillTable, passing the caller's dictionary as the parameter set. The methods
 * share no state, so they can be called in any order. Four of them are plain table reads: OUT_D_D
 * by code, all of OUT_D_H, PAYPARA1 by profile, and Companies_Banks by company. The other two sum
 * P_DTRXAW deduction amounts for one period and one login user, split by deduction code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;

namespace DataAccess
{
    public class LHDNBankSubmissionDAL
    {
        /// <summary>
        /// 查询标题数据
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable OUT_D_D_Get_By_CODE(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sql = @"SET NOCOUNT ON;

SELECT * FROM dbo.OUT_D_D WHERE CODE = @CODE

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// OUT_D_H
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable Get_OUT_D_H(DbConnect dbconn, Dictionary<string, object> param)
        {
            // This query has no placeholders, so whatever is in param has no effect on the rows
            // returned.
            string sql = @"SET NOCOUNT ON;

SELECT * FROM dbo.OUT_D_H;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// The caller must supply FormulaCode and Type for the string tests below, and LoginYear,
        /// LoginPeriod and LoginUserId for the SQL placeholders. A missing key makes the dictionary
        /// indexer throw before any SQL runs.
        /// </summary>
        public DataTable GetAmountByAllowanceCode(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sql = @"SET NOCOUNT ON;

SELECT
";

            // With "NPCB", EMPCODE is selected and later grouped, giving one row per employee.
            // With any other value, a single total row covers every matching employee of the user.
            if (param["FormulaCode"].ToString() == "NPCB")
            {

                sql += "    dbo.P_DTRXAW.EMPCODE,\n";
            }

            // In the ungrouped form, ISNULL makes the single row read 0 rather than NULL when no
            // transaction matches.
            sql += @"    ISNULL(SUM(dbo.P_DTRXAW.AMOUNT), 0) SumAmount
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
    INNER JOIN dbo.P_DTRXAW ON dbo.EMPLOYEE.EMP_NO = dbo.P_DTRXAW.EMPCODE
    INNER JOIN dbo.ALLOWNCE ON dbo.P_DTRXAW.ALLW_DED_CODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    dbo.ALLOWNCE.[YEAR] = @LoginYear AND
    dbo.P_DTRXAW.PERIOD = @LoginPeriod AND";

            // A Type of "PCB" takes the PCB and CP39 codes plus any allowance whose IS_TAX is 99.
            // Every other Type value, including lowercase "pcb", counts CP38 only. Each branch
            // ends in AND, because the next fragment continues the WHERE clause.
            if (param["Type"].ToString() == "PCB")
            {
                sql += @"    (dbo.P_DTRXAW.ALLW_DED_CODE = 'CP39' OR dbo.P_DTRXAW.ALLW_DED_CODE = 'PCB' OR dbo.ALLOWNCE.IS_TAX = 99) AND
";
            }
            else
            {
                sql += "    P_DTRXAW.ALLW_DED_CODE = 'CP38' AND\n";
            }

            sql += @"    P_DTRXAW.AMOUNT <> 0 AND
    dbo.EMPSERV.USERID = @LoginUserId";

            // This test must stay in step with the one that adds EMPCODE to the SELECT, since that
            // column is valid only under GROUP BY. HAVING drops employees whose entries net to
            // zero, for example +120 and −120.
            if (param["FormulaCode"].ToString() == "NPCB")
            {
                sql += @"
GROUP BY
    dbo.P_DTRXAW.EMPCODE
HAVING
    SUM(dbo.P_DTRXAW.AMOUNT) <> 0";
            }

            // The statement terminator is added after either branch, so the grouped and ungrouped
            // forms both end the same way.
            sql += ";\n\nSET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// PayPara1
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable PayPara1_Get_By_ProfileCode(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sql = @"SET NOCOUNT ON;

SELECT * FROM PAYPARA1 WHERE PROFILECODE = @ProfileCode;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable LHDNQuery(DbConnect dbconn, Dictionary<string, object> param)
        {
            // Each employee of the login user gets one row with identity fields, the PCB and CP39
            // total, and the CP38 total for the period. LEFT JOINs keep employees who have only
            // one kind of deduction, and ISNULL shows the missing side as 0. For example, PCB 250
            // and no CP38 gives 250 and 0. In the WHERE clause, a missing sum is NULL, so
            // employees with neither kind are excluded. Grouping on every output column collapses
            // duplicates from repeated EMPSERV rows.
            string sql = @"SET NOCOUNT ON;

SELECT
    dbo.EMPLOYEE.EMP_NO,
    dbo.EMPLOYEE.INCOME_TAX_AC_NO,
    dbo.EMPLOYEE.OLD_IC,
    dbo.EMPLOYEE.NEW_IC,
    dbo.EMPLOYEE.EMP_NAME,
    dbo.EMPLOYEE.PASSPORT_NO,
    dbo.EMPLOYEE.NATIONAL_CODE,
    ISNULL(PCB.SumPCB, 0) SumPCB,
    ISNULL(CP38.SumCP38, 0) SumCP38
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
    LEFT JOIN
    (
        SELECT dbo.P_DTRXAW.EMPCODE, ISNULL(SUM(dbo.P_DTRXAW.AMOUNT), 0) SumPCB
        FROM dbo.P_DTRXAW
        WHERE (dbo.P_DTRXAW.ALLW_DED_CODE = 'PCB' OR dbo.P_DTRXAW.ALLW_DED_CODE = 'CP39') AND dbo.P_DTRXAW.PERIOD = @LoginPeriod
        GROUP BY dbo.P_DTRXAW.EMPCODE
    ) AS PCB ON dbo.EMPSERV.EMP_NO = PCB.EMPCODE
    LEFT JOIN
    (
        SELECT dbo.P_DTRXAW.EMPCODE, ISNULL(SUM(dbo.P_DTRXAW.AMOUNT), 0) SumCP38
        FROM dbo.P_DTRXAW
        WHERE dbo.P_DTRXAW.ALLW_DED_CODE = 'CP38' AND dbo.P_DTRXAW.PERIOD = @LoginPeriod
        GROUP BY dbo.P_DTRXAW.EMPCODE
    ) AS CP38 ON dbo.EMPSERV.EMP_NO = CP38.EMPCODE
WHERE
    dbo.EMPSERV.USERID = @LoginUserId AND
    (PCB.SumPCB <> 0 OR CP38.SumCP38 <> 0)
GROUP BY
    dbo.EMPLOYEE.EMP_NO,
    dbo.EMPLOYEE.EMP_NAME,
    dbo.EMPLOYEE.INCOME_TAX_AC_NO,
    dbo.EMPLOYEE.OLD_IC,
    dbo.EMPLOYEE.NEW_IC,
    dbo.EMPLOYEE.PASSPORT_NO,
    dbo.EMPLOYEE.NATIONAL_CODE,
    PCB.SumPCB,
    CP38.SumCP38
ORDER BY
    dbo.EMPLOYEE.EMP_NO;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }


        /// <summary>
        /// Get_CompaniesBanks_By_CompanyCode
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable Get_CompaniesBanks_By_CompanyCode(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sql = @"SET NOCOUNT ON;

SELECT * FROM dbo.Companies_Banks WHERE CompanyCode = @CompanyCode;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sql, false, ref dt, param);
            return dt;
        }

    }
}
