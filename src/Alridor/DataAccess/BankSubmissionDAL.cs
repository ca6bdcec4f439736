/*
 * Builds SQL Server batches for payroll bank-submission and statutory-deduction reports, runs them
 * through a caller-supplied DbConnect, and returns each result as a DataTable. Each read method
 * follows the same path: it assembles a statement inside a SET NOCOUNT ON/OFF wrapper, creates an
 * empty DataTable, and passes both with the caller's param dictionary to FillTable. Named
 * placeholders such as @LoginPeriod, @CODE or @CYCLE are bound from param. Five queries also
 * splice param["Query"] text straight into their WHERE clause, so that key must exist and hold
 * either empty text or text that begins with a connector such as AND. The one write method builds
 * its own parameter map from column and condition dictionaries and passes dbconn.dbTrans along
 * with it.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;

namespace DataAccess
{
    /// <summary>
    /// Has no fields. Each method works only through the DbConnect and dictionaries it receives, so
    /// one instance can serve any number of calls in any order, and the caller owns the connection
    /// and its transaction.
    /// </summary>
    public class BankSubmissionDAL
    {
        public DataTable OUT_D_D_Get_By_CODE(DbConnect dbconn, Dictionary<String, Object> param)
        {
            // SET NOCOUNT ON stops SQL Server from sending rows-affected messages while the batch
            // runs, and SET NOCOUNT OFF restores the setting at the end; every statement in this
            // class uses the same wrapper.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM dbo.OUT_D_D WHERE CODE = @CODE\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            // The statement names only @CODE, so that is the one value param needs here.
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public DataTable Get_OUT_D_H(DbConnect dbconn, Dictionary<String, Object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM dbo.OUT_D_H WHERE IS_BANKSUB = @IS_BANKSUB ORDER BY [CODE];\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public DataTable GetAmountByAllowanceCode(DbConnect dbconn, Dictionary<String, Object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT\n";

            // The NPCB test here and the one that adds GROUP BY further down must stay in step. If
            // EMPCODE were selected without being grouped, SQL Server would reject it as neither
            // grouped nor aggregated.
            if (param["FormulaCode"].ToString() == "NPCB")
            {
                sqlStmt += "    dbo.P_HTRX.EMPCODE,\n";
            }
            
            // The inner join to ALLOWNCE, combined with the @LoginYear filter, drops any P_HTRX
            // row whose PAYCODE has no allowance entry for that year. This includes PCB and CP39
            // rows, so those codes count only when they exist in ALLOWNCE for the year. Without
            // GROUP BY the aggregate yields exactly one row, and ISNULL turns an empty sum into 0.
            // For example, matching amounts of -120.00 and -30.00 give a SumAmount of -150.00.
            sqlStmt += "    ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) SumAmount\n" +
            "FROM\n" +
            "    dbo.EMPLOYEE\n" +
            "    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO\n" +
            "    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE\n" +
            "    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE\n" +
            "WHERE\n" +
            "    dbo.ALLOWNCE.[YEAR] = @LoginYear AND\n" +
            "    dbo.P_HTRX.PERIOD = @LoginPeriod AND\n";

            // When Type is PCB, the query matches the PCB and CP39 pay codes plus any allowance
            // whose IS_TAX is 99. Any other Type, including empty text, falls through to the
            // CP38-only branch.
            if (param["Type"].ToString() == "PCB")
            {
                sqlStmt += "    (dbo.P_HTRX.PAYCODE = 'CP39' OR dbo.P_HTRX.PAYCODE = 'PCB' OR dbo.ALLOWNCE.IS_TAX = 99) AND\n";
            }
            else
            {
                sqlStmt += "    P_HTRX.PAYCODE = 'CP38' AND\n";
            }

            // The OR TRIAL_RUN IS NULL part keeps rows with no trial flag, which a bare <> 'T'
            // would drop because NULL <> 'T' is unknown. The Query text goes after the last
            // condition and before any GROUP BY, so it must be empty or start with a connector.
            sqlStmt += "    P_HTRX.AMT_EE <> 0 AND\n" +
            "    (TRIAL_RUN<>'T' OR TRIAL_RUN IS NULL) AND \n" +
            "    dbo.EMPSERV.PERIOD = @LoginPeriod\n" +
            "    " + param["Query"].ToString() + "\n";

            // HAVING removes employees whose amounts net to zero, such as +50.00 and -50.00. As a
            // result, the NPCB form can return an empty table while the other form still returns a
            // single row of 0.
            if (param["FormulaCode"].ToString() == "NPCB")
            {
                sqlStmt += "\n" +
                "GROUP BY\n" +
                "    dbo.P_HTRX.EMPCODE\n" +
                "HAVING\n" +
                "    SUM(dbo.P_HTRX.AMT_EE) <> 0";
            }

            // The semicolon is added last so that it closes whichever clause ended the statement:
            // HAVING in the NPCB form, or the Query text otherwise.
            sqlStmt += ";\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public DataTable PayPara1_Get_By_ProfileCode(DbConnect dbconn, Dictionary<String, Object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM PAYPARA1 WHERE PROFILECODE = @ProfileCode;\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public System.Data.DataTable LHDNQuery(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> param)
        {
            // Each derived table sums AMT_EE per employee for the period, skipping trial-run rows.
            // Because these tables are LEFT JOINed, an employee with no matching rows gets NULL.
            // The WHERE test needs at least one non-NULL, non-zero sum, and ISNULL then shows any
            // missing sum as 0. A NULL NATIONAL_CODE fails both CASE tests, so it yields
            // ISMALAYSIAN 'N' and NATIONAL ''. GROUP BY over every output column merges duplicate
            // rows that the EMPSERV or EMP_PAYITEM_MY joins could produce.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT\n" +
            "    dbo.EMPLOYEE.EMP_NO,\n" +
            "    dbo.EMP_PAYITEM_MY.INCOME_TAX_AC_NO,\n" +
            "    dbo.EMPLOYEE.OLD_IC,\n" +
            "    dbo.EMPLOYEE.NEW_IC,\n" +
            "    dbo.EMPLOYEE.EMP_NAME,\n" +
            "    dbo.EMPLOYEE.PASSPORT_NO,\n" +
            "    dbo.EMPLOYEE.NATIONAL_CODE,\n" +
            "    ISNULL(PCB.SumPCB, 0) SumPCB,\n" +
            "    ISNULL(CP38.SumCP38, 0) SumCP38,\n" +
            "    CASE WHEN NATIONAL_CODE = 'MAL' THEN 'Y' ELSE 'N' END AS ISMALAYSIAN,\n" +
            "    CASE WHEN NATIONAL_CODE <> 'MAL' THEN (SELECT METHOD FROM CODE WHERE CATEGORY = 'NAT' AND CODE = NATIONAL_CODE) ELSE '' END AS [NATIONAL]\n" +
            "FROM\n" +
            "    dbo.EMPLOYEE\n" +
            "    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO\n" +
            "    LEFT JOIN dbo.EMP_PAYITEM_MY ON dbo.EMPLOYEE.EMP_NO = dbo.EMP_PAYITEM_MY.EMP_NO\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT dbo.P_HTRX.EMPCODE, ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) SumPCB\n" +
            "        FROM dbo.P_HTRX\n" +
            "        WHERE (dbo.P_HTRX.PAYCODE = 'PCB' OR dbo.P_HTRX.PAYCODE = 'CP39') AND dbo.P_HTRX.PERIOD = @LoginPeriod AND (TRIAL_RUN<>'T' OR TRIAL_RUN IS NULL) \n" +
            "        GROUP BY dbo.P_HTRX.EMPCODE\n" +
            "    ) AS PCB ON dbo.EMPSERV.EMP_NO = PCB.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT dbo.P_HTRX.EMPCODE, ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) SumCP38\n" +
            "        FROM dbo.P_HTRX\n" +
            "        WHERE dbo.P_HTRX.PAYCODE = 'CP38' AND dbo.P_HTRX.PERIOD = @LoginPeriod AND (TRIAL_RUN<>'T' OR TRIAL_RUN IS NULL) \n" +
            "        GROUP BY dbo.P_HTRX.EMPCODE\n" +
            "    ) AS CP38 ON dbo.EMPSERV.EMP_NO = CP38.EMPCODE\n" +
            "WHERE\n" +
            "    dbo.EMPSERV.PERIOD = @LoginPeriod AND\n" +
            "    (PCB.SumPCB <> 0 OR CP38.SumCP38 <> 0)\n" +
            "    " + param["Query"].ToString() + "\n" +
            "GROUP BY\n" +
            "    dbo.EMPLOYEE.EMP_NO,\n" +
            "    dbo.EMPLOYEE.EMP_NAME,\n" +
            "    dbo.EMP_PAYITEM_MY.INCOME_TAX_AC_NO,\n" +
            "    dbo.EMPLOYEE.OLD_IC,\n" +
            "    dbo.EMPLOYEE.NEW_IC,\n" +
            "    dbo.EMPLOYEE.PASSPORT_NO,\n" +
            "    dbo.EMPLOYEE.NATIONAL_CODE,\n" +
            "    PCB.SumPCB,\n" +
            "    CP38.SumCP38\n" +
            "ORDER BY\n" +
            "    dbo.EMPLOYEE.EMP_NAME;\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public DataTable Get_CompaniesBanks_By_CompanyCode(DbConnect dbconn, Dictionary<String, Object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM dbo.Companies_Banks WHERE CompanyCode = @CompanyCode;\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public System.Data.DataTable EPFSOCSOZAKATQuery(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> param)
        {
            // Each derived table holds the magnitude of one per-employee sum, so -85.00 is
            // reported as 85.00; only ZAKATAMT is turned from NULL into 0. The outer join to raw
            // P_HTRX produces one row per transaction, and DISTINCT folds those rows back to one
            // per distinct set of output values. Because WHERE filters on P_HTRX.CYCLE and PERIOD,
            // only employees with a transaction in those cycles and that period appear.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT DISTINCT\n" +
            "    dbo.P_HTRX.PERIOD,\n" +
            "    dbo.P_HTRX.EMPCODE,\n" +
            "    dbo.EMPLOYEE.EMP_NAME,\n" +
            "    PAYCODEEMPER.AMT_ER AS EMPER,\n" +
            "    PAYCODEEMPEE.AMT_EE AS EMPEE,\n" +
            "    TOTALPAYCODE.AMT_EE AS TOTAL,\n" +
            "    PAYCODEWAGE.AMT_EE AS WAGE,\n" +
            "    EPFVOLEMPEE.AMT_EE AS EPFVOLEMPEE,\n" +
            "    EPFVOLEMPER.AMT_ER AS EPFVOLEMPER,\n" +
            "    ISNULL(ZAKAT.AMT_EE, 0) AS ZAKATAMT,\n" +
            "    ISNULL(dbo.EMPLOYEE.OLD_IC, '') AS OLD_IC,\n" +
            "    ISNULL(dbo.EMPLOYEE.NEW_IC, '') AS NEW_IC,\n" +
            "    ISNULL(dbo.EMPLOYEE.PASSPORT_NO, '') AS PASSPORT_NO,\n" +
            "    ISNULL(dbo.EMPLOYEE.FUND_AC_NO, '') AS FUND_AC_NO,\n" +
            "    ISNULL(dbo.EMPLOYEE.FUND_INITIAL, '') AS FUND_INITIAL,\n" +
            "    dbo.EMPLOYEE.HIRED_DATE,\n" +
            "    dbo.EMPLOYEE.TERMINATION_DATE,\n" +
            "    dbo.EMP_PAYITEM_MY.SOCSO_AC_NO AS EMPLOYEE_SOCSO_AC_NO,\n" +
            "    dbo.EMP_PAYITEM_MY.EPF_AC_NO AS EMPLOYEE_EPF_AC_NO,\n" +
            "    CASE WHEN NATIONAL_CODE = 'MAL' THEN 'Y' ELSE 'N' END AS ISMALAYSIAN,\n" +
            "    CASE WHEN NATIONAL_CODE <> 'MAL' THEN (SELECT METHOD FROM CODE WHERE CATEGORY='NAT' AND CODE=NATIONAL_CODE) ELSE '' END AS [NATIONAL]\n" +
            "FROM dbo.EMPLOYEE\n" +
            "    LEFT JOIN dbo.EMP_PAYITEM_MY ON dbo.EMPLOYEE.EMP_NO = dbo.EMP_PAYITEM_MY.EMP_NO\n" +
            "    LEFT JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE\n" +
            "    LEFT JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_ER)), '') AS AMT_ER FROM dbo.P_HTRX WHERE PAYCODE = @PAYCOD_EMP AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS PAYCODEEMPER ON dbo.EMPLOYEE.EMP_NO = PAYCODEEMPER.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_EE)), '') AS AMT_EE FROM dbo.P_HTRX WHERE PAYCODE = @PAYCOD_EMP AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS PAYCODEEMPEE ON dbo.EMPLOYEE.EMP_NO = PAYCODEEMPEE.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_EE)), '') AS AMT_EE FROM dbo.P_HTRX WHERE PAYCODE = @TOTAL_PAYCODE AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS TOTALPAYCODE ON dbo.EMPLOYEE.EMP_NO = TOTALPAYCODE.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_EE)), '') AS AMT_EE FROM dbo.P_HTRX WHERE PAYCODE = 'EPFVOL_EMP' AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS EPFVOLEMPEE ON dbo.EMPLOYEE.EMP_NO = EPFVOLEMPEE.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_ER)), '') AS AMT_ER FROM dbo.P_HTRX WHERE PAYCODE = 'EPFVOL_EMP' AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS EPFVOLEMPER ON dbo.EMPLOYEE.EMP_NO = EPFVOLEMPER.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_EE)), '') AS AMT_EE FROM dbo.P_HTRX WHERE PAYCODE = @PAYCODE_WAGE AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS PAYCODEWAGE ON dbo.EMPLOYEE.EMP_NO = PAYCODEWAGE.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ABS(SUM(AMT_EE)) AS AMT_EE FROM dbo.P_HTRX WHERE PAYCODE = @ZAKAT AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS ZAKAT ON dbo.EMPLOYEE.EMP_NO = ZAKAT.EMPCODE\n" +
            "WHERE\n" +
            "    (PAYCODEEMPEE.AMT_EE <> 0 OR PAYCODEEMPER.AMT_ER <> 0 OR TOTALPAYCODE.AMT_EE <> 0 OR EPFVOLEMPEE.AMT_EE <> 0 OR EPFVOLEMPER.AMT_ER <> 0 OR ZAKAT.AMT_EE <> 0) AND\n" +
            "    dbo.P_HTRX.CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) AND\n" +
            "    dbo.P_HTRX.PERIOD = @LoginPeriod\n" +
            "    AND (TRIAL_RUN <> 'T' OR TRIAL_RUN IS NULL) \n" +
            "    " + param["Query"].ToString() + "\n" +
            "ORDER BY\n" +
            "    dbo.EMPLOYEE.EMP_NAME;\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            // The table's columns are the aliases in the SELECT list above, such as EMPER, EMPEE,
            // TOTAL, WAGE and ZAKATAMT.
            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public System.Data.DataTable EPFQuery_Copy(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> param)
        {
            // The EPF_EMP, TOTAL_EPF and EPF_WAGE subqueries are INNER JOINed, so an employee is
            // listed only when rows exist for all three codes in the period and cycles. The two
            // voluntary sums are LEFT JOINed and come back NULL when absent.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT DISTINCT\n" +
            "    dbo.P_HTRX.PERIOD,\n" +
            "    dbo.P_HTRX.EMPCODE,\n" +
            "    dbo.EMPLOYEE.EMP_NAME,\n" +
            "    EPFEMPER.AMT_ER AS EPFEMPER,\n" +
            "    EPFEMPEE.AMT_EE AS EPFEMPEE,\n" +
            "    TOTALEPF.AMT_EE AS TOTALEPF,\n" +
            "    EPFWAGE.AMT_EE AS EPFWAGE,\n" +
            "    EPFVOLEMPEE.AMT_EE AS EPFVOLEMPEE,\n" +
            "    EPFVOLEMPER.AMT_ER AS EPFVOLEMPER,\n" +
            "    ISNULL(dbo.EMPLOYEE.OLD_IC, '') AS OLD_IC,\n" +
            "    ISNULL(dbo.EMPLOYEE.NEW_IC, '') AS NEW_IC,\n" +
            "    ISNULL(dbo.EMPLOYEE.PASSPORT_NO, '') AS PASSPORT_NO,\n" +
            "    ISNULL(dbo.EMPLOYEE.FUND_AC_NO, '') AS FUND_AC_NO,\n" +
            "    ISNULL(dbo.EMPLOYEE.FUND_INITIAL, '') AS FUND_INITIAL\n" +
            "FROM dbo.EMPLOYEE\n" +
            "    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE\n" +
            "    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO\n" +
            "    INNER JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_ER)), '') AS AMT_ER FROM dbo.P_HTRX WHERE PAYCODE = 'EPF_EMP' AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS EPFEMPER ON dbo.EMPLOYEE.EMP_NO = EPFEMPER.EMPCODE\n" +
            "    INNER JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_EE)), '') AS AMT_EE FROM dbo.P_HTRX WHERE PAYCODE = 'EPF_EMP' AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS EPFEMPEE ON dbo.EMPLOYEE.EMP_NO = EPFEMPEE.EMPCODE\n" +
            "    INNER JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_EE)), '') AS AMT_EE FROM dbo.P_HTRX WHERE PAYCODE = 'TOTAL_EPF' AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS TOTALEPF ON dbo.EMPLOYEE.EMP_NO = TOTALEPF.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_EE)), '') AS AMT_EE FROM dbo.P_HTRX WHERE PAYCODE = 'EPFVOL_EMP' AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS EPFVOLEMPEE ON dbo.EMPLOYEE.EMP_NO = EPFVOLEMPEE.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_ER)), '') AS AMT_ER FROM dbo.P_HTRX WHERE PAYCODE = 'EPFVOL_EMP' AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS EPFVOLEMPER ON dbo.EMPLOYEE.EMP_NO = EPFVOLEMPER.EMPCODE\n" +
            "    INNER JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ISNULL(ABS(SUM(AMT_EE)), '') AS AMT_EE FROM dbo.P_HTRX WHERE PAYCODE = 'EPF_WAGE' AND PERIOD = @LoginPeriod AND CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) GROUP BY EMPCODE\n" +
            "    ) AS EPFWAGE ON dbo.EMPLOYEE.EMP_NO = EPFWAGE.EMPCODE\n" +
            "WHERE\n" +
            "    (EPFEMPEE.AMT_EE <> 0 OR EPFEMPER.AMT_ER <> 0 OR TOTALEPF.AMT_EE <> 0 OR EPFVOLEMPEE.AMT_EE <> 0 OR EPFVOLEMPER.AMT_ER <> 0) AND\n" +
            "    dbo.P_HTRX.CYCLE IN (SELECT * FROM dbo.GetCycle(@CYCLE)) AND\n" +
            "    dbo.P_HTRX.PERIOD = @LoginPeriod\n" +
            "    AND (TRIAL_RUN <> 'T' OR TRIAL_RUN IS NULL) \n" +
            "ORDER BY\n" +
            "    dbo.EMPLOYEE.EMP_NAME;\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public DataTable IBG_MAYBANK_Query(DbConnect dbconn, Dictionary<String, Object> param)
        {
            // BankMaster is inner-joined on bank id and branch, so a transfer whose bank/branch
            // pair is missing from BankMaster is dropped. IBG_ROUTE_CODE is left-joined on
            // @IBG_BANK_GROUP and the master's IBG_BANKCODE, so an unmatched pair leaves
            // IBG_ROUTE_CODE NULL. PIVOT groups by every column of D except TRAN_AMT and
            // BankCashCheq, including PERCENT. It then writes SUM(TRAN_AMT) into the column named
            // by BankCashCheq, which is NETT_WAGE, CASH or CHEQ.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM\n" +
            "(\n" +
            "    SELECT * FROM\n" +
            "    (\n" +
            "        SELECT\n" +
            "            IBG_ROUTE_CODE.IBG_ROUTE_CODE, BANKTRX.PERIOD, RTRIM(BANKTRX.EMP_NO) AS EMPCODE, RTRIM(EMPLOYEE.EMP_NAME) AS EMP_NAME, EMPLOYEE.FUND_AC_NO, BANKTRX.TRAN_AMT,\n" +
            "            CASE WHEN (EMP_BNK.BANK_ID = 'CASH' OR EMP_BNK.BANK_ID = 'CHEQ') THEN EMP_BNK.BANK_ID ELSE 'NETT_WAGE' END AS BankCashCheq,\n" +
            "            EMP_BNK.BANK_ID, EMP_BNK.BANK_AC_NO, EMP_BNK.BANK_CODE, EMP_BNK.BANK_BRANCH, EMPLOYEE.PAY_GROUP, EMPLOYEE.NEW_IC, EMPLOYEE.OLD_IC,\n" +
            "            EMPLOYEE.PASSPORT_NO, EMP_PAYITEM_MY.IS_BNK_OLD, EMPLOYEE.TERMINATION_DATE, EMPLOYEE.LAST_PAYMENT_DATE,\n" +
            "            EMPLOYEE.HIRED_DATE, EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.COST_CENTRE_CODE, EMPLOYEE.REFERENCE_NO,\n" +
            "            EMPLOYEE.MOBILE_PHONE, EMPLOYEE.EMAIL_AC_NO, EMP_PAYITEM_MY.IS_FOREIGN_TAX,\n" +
            "            EMPLOYEE.NATIONAL_CODE, EMPLOYEE.MARITAL_STATUS, EMPLOYEE.ADDR1, EMPLOYEE.ADDR2, EMPLOYEE.ADDR3,\n" +
            "            EMPLOYEE.POSTAL_CODE, EMPSERV.EMP_STATUS AS EMP_STATUS, EMPSERV.USERID, SUM(EMP_BNK.[PERCENT_]) AS [PERCENT]\n" +
            "        FROM\n" +
            "            EMPLOYEE\n" +
            "            INNER JOIN EMP_BNK ON EMPLOYEE.EMP_NO = EMP_BNK.EMP_NO\n" +
            "            INNER JOIN BANKTRX ON EMPLOYEE.EMP_NO = BANKTRX.EMP_NO AND BANKTRX.BANK_ID = EMP_BNK.BANK_ID\n" +
            "            INNER JOIN EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO\n" +
            "            INNER JOIN EMP_PAYITEM_MY ON EMPLOYEE.EMP_NO = EMP_PAYITEM_MY.EMP_NO\n" +
            "            INNER JOIN BankMaster ON BANKTRX.BANK_ID = BankMaster.BANK_ID AND EMP_BNK.BANK_BRANCH = BankMaster.BANK_BRANCH\n" +
            "            LEFT JOIN IBG_ROUTE_CODE ON IBG_ROUTE_CODE.BANK_CODE = @IBG_BANK_GROUP AND IBG_ROUTE_CODE.IBG_CODE = BankMaster.IBG_BANKCODE\n" +
            "        WHERE\n" +
            "            BANKTRX.PERIOD = @LoginPeriod AND\n" +
            "            EMPSERV.PERIOD = @LoginPeriod AND\n" +
            "            BANKTRX.TRAN_AMT <> 0\n" +
            "            AND EMP_BNK.BANK_ID NOT IN ('CHEQ', 'CASH') \n" +
            "            " + param["Query"].ToString() + "\n" +
            "        GROUP BY\n" +
            "            IBG_ROUTE_CODE.IBG_ROUTE_CODE, BANKTRX.PERIOD, BANKTRX.EMP_NO, EMPLOYEE.EMP_NAME, EMPLOYEE.FUND_AC_NO, BANKTRX.TRAN_AMT, EMP_BNK.BANK_ID,\n" +
            "            EMP_BNK.BANK_AC_NO, EMP_BNK.BANK_CODE, EMP_BNK.BANK_BRANCH, EMPLOYEE.PAY_GROUP, EMPLOYEE.NEW_IC, EMPLOYEE.OLD_IC,\n" +
            "            EMPLOYEE.PASSPORT_NO, EMP_PAYITEM_MY.IS_BNK_OLD, EMPLOYEE.TERMINATION_DATE, EMPLOYEE.LAST_PAYMENT_DATE,\n" +
            "            EMPLOYEE.HIRED_DATE, EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.COST_CENTRE_CODE, EMPLOYEE.REFERENCE_NO,\n" +
            "            EMPLOYEE.MOBILE_PHONE, EMPLOYEE.EMAIL_AC_NO, EMP_PAYITEM_MY.IS_FOREIGN_TAX,\n" +
            "            EMPLOYEE.NATIONAL_CODE, EMPLOYEE.MARITAL_STATUS, EMPLOYEE.ADDR1, EMPLOYEE.ADDR2, EMPLOYEE.ADDR3,\n" +
            "            EMPLOYEE.POSTAL_CODE, EMPSERV.EMP_STATUS, EMPSERV.USERID\n" +
            "    ) AS D\n" +
            "    PIVOT\n" +
            "    (\n" +
            "        SUM(TRAN_AMT)\n" +
            "        FOR BankCashCheq IN (NETT_WAGE, CASH, CHEQ)\n" +
            "    ) AS PIV\n" +
            ") Pivoted\n" +
            "ORDER BY\n" +
            "    Pivoted.BANK_ID,\n" +
            "    Pivoted.BANK_BRANCH,\n" +
            "    Pivoted.PERIOD,\n" +
            "    Pivoted.EMP_NAME,\n" +
            "    Pivoted.BANK_AC_NO\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public DataTable Get_EMP_BNK_By_EMP_NO(DbConnect dbconn, Dictionary<String, Object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM EMP_BNK WHERE EMP_NO = @EMPCODE;\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        /// <summary>
        /// Returns every ALLOWNCE row for all years. The statement uses no placeholders, so param
        /// contents do not affect the result.
        /// </summary>
        public DataTable Get_Allowance(DbConnect dbconn, Dictionary<String, Object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM ALLOWNCE;\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public DataTable GetZakatAllowance(DbConnect dbconn, Dictionary<String, Object> param)
        {
            // The label joins the code with the trimmed description in brackets, so code Z1 with
            // description '  Fund ' gives 'Z1 [Fund]'. With SQL Server's default concatenation
            // setting, a NULL DESC makes the whole label NULL.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT ALLOW_CODE, ALLOW_CODE + ' [' + LTRIM(RTRIM([DESC])) + ']' AS [DESC] FROM dbo.ALLOWNCE WHERE [YEAR] = @LoginYear AND [IS_ZAKAT] = 'T';\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public System.Data.DataTable GetKWSP(DbConnect dbconn, Dictionary<String, Object> param)
        {
            // Employee-side sums (A and C) pass through ABS, while the employer and total sums (B,
            // D and E) keep their sign. Outer alias P has one row per transaction in the range.
            // The GROUP BY on EMPCODE and the five joined sums collapses those rows to one per
            // employee. Any sum that is missing is reported as 0 through ISNULL.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT\n" +
            "    RTRIM(P.EMPCODE) AS EMPCODE, ISNULL(A.EPF_EMP_EE, 0) AS EPF_EMP_EE, ISNULL(B.EPF_EMP_ER, 0) AS EPF_EMP_ER, ISNULL(C.EPFVOL_EMP_EE, 0) AS EPFVOL_EMP_EE, ISNULL(D.EPFVOL_EMP_ER, 0) AS EPFVOL_EMP_ER, ISNULL(E.TOTAL_EPF, 0) AS TOTAL_EPF\n" +
            "FROM\n" +
            "    dbo.P_HTRX AS P\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ABS(SUM(AMT_EE)) AS EPF_EMP_EE FROM dbo.P_HTRX WHERE dbo.P_HTRX.PAYCODE IN ('EPF_EMP') AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 GROUP BY EMPCODE\n" +
            "    ) AS A ON P.EMPCODE = A.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, SUM(AMT_ER) AS EPF_EMP_ER FROM dbo.P_HTRX WHERE dbo.P_HTRX.PAYCODE IN ('EPF_EMP') AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 GROUP BY EMPCODE\n" +
            "    ) AS B ON P.EMPCODE = B.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, ABS(SUM(AMT_EE)) AS EPFVOL_EMP_EE FROM dbo.P_HTRX WHERE dbo.P_HTRX.PAYCODE IN ('EPFVOL_EMP') AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 GROUP BY EMPCODE\n" +
            "    ) AS C ON P.EMPCODE = C.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, SUM(AMT_ER) AS EPFVOL_EMP_ER FROM dbo.P_HTRX WHERE dbo.P_HTRX.PAYCODE IN ('EPFVOL_EMP') AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 GROUP BY EMPCODE\n" +
            "    ) AS D ON P.EMPCODE = D.EMPCODE\n" +
            "    LEFT JOIN\n" +
            "    (\n" +
            "        SELECT EMPCODE, SUM(AMT_EE) AS TOTAL_EPF FROM dbo.P_HTRX WHERE dbo.P_HTRX.PAYCODE IN ('TOTAL_EPF') AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 GROUP BY EMPCODE\n" +
            "    ) AS E ON P.EMPCODE = E.EMPCODE\n" +
            "WHERE\n" +
            "    P.PERIOD BETWEEN @Period1 AND @Period2 AND\n" +
            "    (P.TRIAL_RUN <> 'T' OR P.TRIAL_RUN IS NULL) AND\n" +
            "    (A.EPF_EMP_EE <> 0 OR B.EPF_EMP_ER <> 0 OR C.EPFVOL_EMP_EE <> 0 OR D.EPFVOL_EMP_ER <> 0 OR E.TOTAL_EPF <> 0)\n" +
            "GROUP BY\n" +
            "    P.EMPCODE, A.EPF_EMP_EE, B.EPF_EMP_ER, C.EPFVOL_EMP_EE, D.EPFVOL_EMP_ER, E.TOTAL_EPF;\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public System.Data.DataTable GetMedical(DbConnect dbconn, Dictionary<String, Object> param)
        {
            // The AMT_EE <> 0 test is applied to each row, not to the total. An employee with
            // +40.00 and -40.00 still appears, with a MEDICAL value of 0.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT\n" +
            "    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,\n" +
            "    SUM(dbo.P_HTRX.AMT_EE) AS MEDICAL\n" +
            "FROM\n" +
            "    dbo.P_HTRX\n" +
            "    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE\n" +
            "WHERE\n" +
            "    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND\n" +
            "    dbo.ALLOWNCE.[YEAR] = @LoginYear AND\n" +
            "    dbo.ALLOWNCE.IS_TAX = 50 AND\n" +
            "    dbo.P_HTRX.AMT_EE <> 0\n" +
            "GROUP BY\n" +
            "    dbo.P_HTRX.EMPCODE;\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public DataTable OUTDSK_IBG_D_Get_By_CODE(DbConnect dbconn, Dictionary<String, Object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM dbo.OUTDSK_IBG_D WHERE CODE = @CODE\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        /// <summary>
        /// Narrows OUTDSK_IBG_D to a single CODE and FIELDTYPE pair, both taken from param.
        /// </summary>
        public System.Data.DataTable OUTDSK_IBG_D_Get_By_CODEAndFieldType(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM dbo.OUTDSK_IBG_D WHERE CODE = @CODE AND FIELDTYPE = @FIELDTYPE\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        /// <summary>
        /// Updates OUTDSK_IBG_D, setting each entry in columns and matching on each entry in
        /// conditions, with all values bound as parameters. If columns and conditions share a key,
        /// param.Add throws ArgumentException before anything runs, so the two dictionaries must
        /// not overlap.
        /// </summary>
        public void Update_OUTDSK_IBG_D_By_CODE(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> columns, System.Collections.Generic.Dictionary<string, object> conditions)
        {
            System.Collections.Generic.Dictionary<string, object> param = new System.Collections.Generic.Dictionary<string, object>();

            // The statement starts with SET, and every column appends a bracketed name, an @
            // placeholder and a trailing comma-space.
            string sqlStmt = "UPDATE OUTDSK_IBG_D \r\n   SET ";

            foreach (System.Collections.Generic.KeyValuePair<string, object> column in columns)
            {
                sqlStmt = sqlStmt + "\r\n      [" + column.Key + "]= @" + column.Key + ", ";
                // Each parameter key is prefixed with dbconn.ParamSyntax so that it matches the
                // placeholder text after the @-to-ParamSyntax replacement below.
                param.Add(dbconn.ParamSyntax + column.Key, column.Value);
            }

            // This removes the final two characters, which are the trailing comma-space. Two
            // columns A and B leave "[A]= @A, [B]= @B".
            if (sqlStmt.Contains(", ")) sqlStmt = sqlStmt.Substring(0, sqlStmt.Length - 2);

            // Conditions are joined with AND after a single WHERE, so the row filter is the
            // conjunction of every condition pair. An empty conditions dictionary adds no WHERE at
            // all.
            foreach (System.Collections.Generic.KeyValuePair<string, object> condition in conditions)
            {
                // The check searches the upper-cased statement built so far for the text WHERE.
                // The first condition adds the WHERE keyword, and each later one adds AND.
                if (!sqlStmt.ToUpper().Contains("WHERE")) sqlStmt = sqlStmt + "\r\n WHERE [" + condition.Key + "] = @" + condition.Key;
                else sqlStmt = sqlStmt + "\r\n  AND  [" + condition.Key + "] = @" + condition.Key;
                param.Add(dbconn.ParamSyntax + condition.Key, condition.Value);
            }

            // Every @ in the text, including those in placeholders, is replaced by
            // dbconn.ParamSyntax. For example, with columns {DESC} and conditions {CODE}, the
            // placeholders @DESC and @CODE become ParamSyntax followed by DESC and CODE.
            sqlStmt = sqlStmt.Replace("@", dbconn.ParamSyntax);

            try
            {
                // The update runs inside dbconn.dbTrans, so committing or rolling it back is left
                // to whoever opened that transaction.
                dbconn.ExecuteNonQuery(sqlStmt, dbconn.dbTrans, param);
                // The connection reports failure through ErrMsg. A non-blank message is turned
                // into an exception so that callers see the update fail.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Lists every OUTDSK_IBG_H header row, sorted by the DESC column.
        /// </summary>
        public DataTable Get_OUTDSK_IBG_H(DbConnect dbconn, Dictionary<String, Object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM dbo.OUTDSK_IBG_H ORDER BY [DESC];\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public DataTable Get_OUTDSK_IBG_H_By_Code(DbConnect dbconn, Dictionary<String, Object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM dbo.OUTDSK_IBG_H WHERE CODE = @CODE;\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public DataTable OUTDSK_IBG_D_Get_By_FieldType(DbConnect dbconn, Dictionary<String, Object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM dbo.OUTDSK_IBG_D WHERE CODE = @CODE AND FIELDTYPE IN ('A14','A16','H15','H12')\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public System.Data.DataTable EONSQuery(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> param)
        {
            // Every piece ends in \n, so each -- remark in the SQL ends at its own line; dropping
            // a \n after a remark would comment out the SQL that follows it. Inside SOCSO_TBL, the
            // first branch sums AMT_ER as ERSOCSO and negates the AMT_EE sum as SOCSO, so -12.50
            // becomes 12.50. The second branch adds every company employee with zero amounts, and
            // the outer WHERE keeps only rows where ERSOCSO or SOCSO is non-zero.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            " SELECT \n" +
            "       EMPCODE,  \n" +
            "       SOCSO_TBL.EMP_NAME,  \n" +
            "       SOCSO_TBL.TERMINATION_DATE,  \n" +
            "       SOCSO_TBL.HIRED_DATE,  \n" +
            "       SOCSO_TBL.IS_SOCSO_OLD,  \n" +
            "       SOCSO_TBL.SOCSO_AC_NO,  \n" +
            "       SOCSO_TBL.NEW_IC,  \n" +
            "       SOCSO_TBL.OLD_IC,  \n" +
            "       SOCSO_TBL.PASSPORT_NO,   \n" +
            "       -- SOCSO_SSN,  \n" +
            "       SOCSO_TBL.PAY_GROUP,  \n" +
            "       --SOCSO_STATUS,  \n" +
            "       --SOCSO_BENEFIT_FROM,  \n" +
            "       --SOCSO_BENEFIT_TO,  \n" +
            "       ERSOCSO,  \n" +
            "       SOCSO  \n" +
            " FROM EMPLOYEE INNER JOIN (  \n" +
            "       SELECT  \n" +
            "           EMPLOYEE.EMP_NO AS EMPCODE,  \n" +
            "           EMPLOYEE.EMP_NAME,  \n" +
            "           EMPLOYEE.TERMINATION_DATE,  \n" +
            "           EMPLOYEE.HIRED_DATE,  \n" +
            "           EMPLOYEE.IS_SOCSO_OLD,  \n" +
            "           EMPLOYEE.SOCSO_AC_NO,  \n" +
            "           EMPLOYEE.NEW_IC,  \n" +
            "           EMPLOYEE.OLD_IC,  \n" +
            "           EMPLOYEE.PASSPORT_NO,  \n" +
            "           --EMPLOYEE.SOCSO_SSN,  \n" +
            "           EMPLOYEE.PAY_GROUP,  \n" +
            "           --EMPLOYEE.SOCSO_STATUS,  \n" +
            "           --EMPLOYEE.SOCSO_BENEFIT_FROM,  \n" +
            "           --EMPLOYEE.SOCSO_BENEFIT_TO,  \n" +
            "           SUM( P_HTRX1.ERSOCSO ) AS ERSOCSO,  \n" +
            "           SUM( P_HTRX.SOCSO * -1 ) AS SOCSO\n" +
            "       FROM \n" +
            "           EMPLOYEE   \n" +
            "       LEFT JOIN \n" +
            "\t    ( \n" +
            "\t\t    SELECT SUM(AMT_EE)AS SOCSO,EMPCODE FROM P_HTRX  \n" +
            "\t\t    WHERE P_HTRX.PERIOD = @LoginPeriod AND PAYCODE = 'SOCSO_EMP' \n" +
            "\t\t    GROUP BY EMPCODE \n" +
            "\t    )P_HTRX ON EMPLOYEE.EMP_NO = P_HTRX.EMPCODE \n" +
            "       LEFT JOIN \n" +
            "\t    ( \n" +
            "\t\t    SELECT SUM(AMT_ER)AS ERSOCSO,EMPCODE FROM P_HTRX \n" +
            "\t\t    WHERE P_HTRX.PERIOD = @LoginPeriod AND PAYCODE = 'SOCSO_EMP' \n" +
            "\t\t    GROUP BY EMPCODE \n" +
            "\t    )P_HTRX1 ON EMPLOYEE.EMP_NO = P_HTRX1.EMPCODE \n" +
            "       LEFT JOIN ( SELECT * FROM EMPSERV WHERE USERID = 'SUPPORT' AND PERIOD = @LoginPeriod)EMPSERV ON EMPSERV.EMP_NO = EMPLOYEE.EMP_NO \n" +
            "       LEFT JOIN ( SELECT * FROM EMP_PAYITEM_MY )EMP_PAYITEM_MY ON EMPLOYEE.EMP_NO = EMP_PAYITEM_MY.EMP_NO \n" +
            "       WHERE \n" +
            "           EMPLOYEE.COMPANY_CODE = @CompanyCode \n" +
            "\t    -- EMPLOYEE.SOCSO_STATUS NOT IN ('S','T') \n" +
            "\t    -- OR ( EMPLOYEE.SOCSO_BENEFIT_FROM > @LoginPeriod OR EMPLOYEE.SOCSO_BENEFIT_TO < @LoginPeriod ) )  \n" +
            "       --  AND ( \n" +
            "\t\t--\tP_HTRX.SOCSO <> 0  \n" +
            "\t\t--\tOR P_HTRX.ERSOCSO <> 0  \n" +
            "\t\t--\tOR P_HTRX.TOTAL_SOCSO <> 0 \n" +
            "\t\t--\tOR P_HTRX.SOCSO_WAGE <> 0 \n" +
            "\t\t--)  \n" +
            "       GROUP BY \n" +
            "       EMPLOYEE.EMP_NO,  \n" +
            "       EMPLOYEE.EMP_NAME,  \n" +
            "       EMPLOYEE.IS_SOCSO_OLD,  \n" +
            "       EMPLOYEE.SOCSO_AC_NO,  \n" +
            "       EMPLOYEE.NEW_IC,  \n" +
            "       EMPLOYEE.OLD_IC,  \n" +
            "       EMPLOYEE.PASSPORT_NO,  \n" +
            "       --EMPLOYEE.SOCSO_SSN,  \n" +
            "       EMPLOYEE.PAY_GROUP,  \n" +
            "       EMPLOYEE.HIRED_DATE,  \n" +
            "       EMPLOYEE.TERMINATION_DATE\n" +
            "       --EMPLOYEE.SOCSO_STATUS,  \n" +
            "       --EMPLOYEE.SOCSO_BENEFIT_FROM,  \n" +
            "       --EMPLOYEE.SOCSO_BENEFIT_TO \n" +
            "UNION ALL  \n" +
            "       SELECT  \n" +
            "           EMPLOYEE.EMP_NO AS EMPCODE,  \n" +
            "           EMPLOYEE.EMP_NAME,  \n" +
            "           EMPLOYEE.TERMINATION_DATE,  \n" +
            "           EMPLOYEE.HIRED_DATE,  \n" +
            "           EMPLOYEE.IS_SOCSO_OLD,  \n" +
            "           EMPLOYEE.SOCSO_AC_NO,  \n" +
            "           EMPLOYEE.NEW_IC,  \n" +
            "           EMPLOYEE.OLD_IC,  \n" +
            "           EMPLOYEE.PASSPORT_NO,  \n" +
            "           --EMPLOYEE.SOCSO_SSN,  \n" +
            "           EMPLOYEE.PAY_GROUP,  \n" +
            "           --EMPLOYEE.SOCSO_STATUS,  \n" +
            "           --EMPLOYEE.SOCSO_BENEFIT_FROM,  \n" +
            "           --EMPLOYEE.SOCSO_BENEFIT_TO,  \n" +
            "           CONVERT(DECIMAL(18,2),0.00) AS ERSOCSO,\n" +
            "           CONVERT(DECIMAL(18,2),0.00) AS SOCSO \n" +
            "       FROM  \n" +
            "           EMPLOYEE \n" +
            "       LEFT JOIN ( SELECT * FROM EMPSERV WHERE USERID = 'SUPPORT')EMPSERV ON EMPSERV.EMP_NO = EMPLOYEE.EMP_NO \n" +
            "       WHERE \n" +
            "           EMPLOYEE.COMPANY_CODE = @CompanyCode \n" +
            "       --   ( EMPLOYEE.SOCSO_STATUS IN (''S'', ''T'') )  \n" +
            "       --  AND ( EMPLOYEE.SOCSO_BENEFIT_FROM <= :PERIOD )  \n" +
            "       --  AND ( EMPLOYEE.SOCSO_BENEFIT_TO >= :PERIOD )  \n" +
            "       --  AND ( EMPSERV.USERID = :USERID )  \n" +
            "       --SQL.Add( syspay.cOpsQuery ); \n" +
            "       --SQL.Add( syspay.cQuery ); \n" +
            "       --SQL.Add( QueryRepHideWage(syspay.isHideWage) ); \n" +
            " )AS SOCSO_TBL ON EMPLOYEE.EMP_NO = SOCSO_TBL.EMPCODE\n" +
            " WHERE ( SOCSO_TBL.ERSOCSO <> 0 OR  SOCSO_TBL.SOCSO <> 0 )  \n" +
            param["Query"].ToString() + " ORDER BY SOCSO_TBL.EMP_NAME \n" +
            " SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public System.Data.DataTable CP39AHeaderAmountQuery(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> param)
        {
            // Because P_HTRX is INNER JOINed on EMPSERV.EMP_NO, an employee also needs an EMPSERV
            // row for the period even though that join is written as LEFT. The statement names
            // @YEAR, so param must carry a value for it.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            " SELECT \n" +
            "       EMPLOYEE.EMP_NO \n" +
            "       ,EMPLOYEE.FUND_AC_NO\n" +
            "       ,EMPLOYEE.OLD_IC\n" +
            "       ,EMPLOYEE.NEW_IC\n" +
            "       ,EMPLOYEE.EMP_NAME\n" +
            "       ,ISNULL(SUM(P_HTRX.AMT_EE),0) AS  SUM_OF_AMOUNT\n" +
            "FROM\n" +
            "       EMPLOYEE\n" +
            " LEFT JOIN ( SELECT * FROM EMPSERV WHERE PERIOD = @LoginPeriod)EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO\n" +
            " INNER JOIN ( SELECT * FROM P_HTRX WHERE PAYCODE='CP39A' AND PERIOD = @LoginPeriod AND P_HTRX.AMT_EE <> 0 )P_HTRX ON P_HTRX.EMPCODE = EMPSERV.EMP_NO\n" +
            " LEFT JOIN ( SELECT * FROM ALLOWNCE WHERE [YEAR] = @YEAR )ALLOWNCE ON ALLOWNCE.ALLOW_CODE = P_HTRX.PAYCODE  \n" +
            " GROUP BY \n" +
            "    EMPLOYEE.EMP_NO\n" +
            "   ,EMPLOYEE.FUND_AC_NO\n" +
            "   ,EMPLOYEE.OLD_IC\n" +
            "   ,EMPLOYEE.NEW_IC\n" +
            "   ,EMPLOYEE.EMP_NAME\n" +
            " ORDER BY EMPLOYEE.EMP_NO  \n" +
            " SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public System.Data.DataTable CP39AHeaderCP38AmountQuery(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> param)
        {
            // Only @LoginPeriod is referenced, and each employee needs both an EMPSERV row and a
            // CP38A transaction for that period.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            " SELECT \n" +
            "       EMPLOYEE.EMP_NO \n" +
            "       ,EMPLOYEE.FUND_AC_NO\n" +
            "       ,EMPLOYEE.OLD_IC\n" +
            "       ,EMPLOYEE.NEW_IC\n" +
            "       ,EMPLOYEE.EMP_NAME\n" +
            "       ,SUM(P_HTRX.AMT_EE) AS  SUM_OF_AMOUNT\n" +
            "FROM\n" +
            "       EMPLOYEE\n" +
            " LEFT JOIN ( SELECT * FROM EMPSERV WHERE PERIOD = @LoginPeriod)EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO\n" +
            " INNER JOIN ( SELECT * FROM P_HTRX WHERE (PAYCODE='CP38A' ) AND PERIOD = @LoginPeriod )P_HTRX ON P_HTRX.EMPCODE = EMPSERV.EMP_NO\n" +
            " GROUP BY \n" +
            "    EMPLOYEE.EMP_NO\n" +
            "   ,EMPLOYEE.FUND_AC_NO\n" +
            "   ,EMPLOYEE.OLD_IC\n" +
            "   ,EMPLOYEE.NEW_IC\n" +
            "   ,EMPLOYEE.EMP_NAME\n" +
            "   HAVING SUM(P_HTRX.AMT_EE) < 0\n" +
            " SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public System.Data.DataTable CP39AQuery(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> param)
        {
            // No zero filter is applied, so employees whose two codes cancel out still appear with
            // 0. The statement names @YEAR, so param must supply it together with @LoginPeriod.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            " SELECT \n" +
            "       EMPLOYEE.EMP_NO \n" +
            "       ,EMPLOYEE.INCOME_TAX_AC_NO\n" +
            "       ,EMPLOYEE.OLD_IC\n" +
            "       ,EMPLOYEE.NEW_IC\n" +
            "       ,EMPLOYEE.EMP_NAME\n" +
            "       ,EMPLOYEE.PASSPORT_NO\n" +
            "       ,EMPLOYEE.NATIONAL_CODE\n" +
            "       ,SUM(P_HTRX.AMT_EE) AS  SUM_OF_AMOUNT\n" +
            "FROM\n" +
            "       EMPLOYEE\n" +
            " LEFT JOIN ( SELECT * FROM EMPSERV WHERE PERIOD = @LoginPeriod)EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO\n" +
            " INNER JOIN ( SELECT * FROM P_HTRX WHERE (PAYCODE='CP38A' OR PAYCODE='CP39A') AND PERIOD = @LoginPeriod )P_HTRX ON P_HTRX.EMPCODE = EMPSERV.EMP_NO\n" +
            " LEFT JOIN ( SELECT * FROM ALLOWNCE WHERE [YEAR] = @YEAR )ALLOWNCE ON ALLOWNCE.ALLOW_CODE = P_HTRX.PAYCODE\n" +
            " GROUP BY \n" +
            "    EMPLOYEE.EMP_NO\n" +
            "   ,EMPLOYEE.INCOME_TAX_AC_NO\n" +
            "   ,EMPLOYEE.OLD_IC\n" +
            "   ,EMPLOYEE.NEW_IC\n" +
            "   ,EMPLOYEE.EMP_NAME\n" +
            "   ,EMPLOYEE.PASSPORT_NO\n" +
            "   ,EMPLOYEE.NATIONAL_CODE\n" +
            " ORDER BY EMPLOYEE.EMP_NAME\n" +
            " SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public System.Data.DataTable DBSIReport_Get(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> param)
        {
            // Settlement is left-joined on bank code and branch, so SettlementAcNo is NULL where
            // no settlement row matches. The GROUP BY lists every non-summed output column, so
            // each distinct combination of them produces its own row.
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT\n" +
            "    BANKTRX.PERIOD \n" +
            "   ,BANKTRX.EMP_NO \n" +
            "   ,BANKTRX.TRXID \n" +
            "   ,SUM(BANKTRX.BANK_AMT) AS NET_WAGES \n" +
            "   ,EMPLOYEE.EMP_NO \n" +
            "   ,EMPLOYEE.EMP_NAME \n" +
            "   ,EMPLOYEE.PAY_GROUP \n" +
            "   ,EMPLOYEE.NEW_IC \n" +
            "   ,EMPLOYEE.FUND_LEVY \n" +
            "   ,BANKTRX.CURR_CODE \n" +
            "   ,EMPLOYEE.IS_SOCSO_OLD \n" +
            "   ,EMPLOYEE.EMAIL_AC_NO \n" +
            "   ,EMPLOYEE.PR_APPROVE_DATE \n" +
            "   ,EMPLOYEE.DEPARTMENT_CODE \n" +
            "   ,EMPLOYEE.COST_CENTRE_CODE \n" +
            "   ,EMPLOYEE.TERMINATION_DATE \n" +
            "   ,EMPLOYEE.LAST_PAYMENT_DATE \n" +
            "   ,EMPLOYEE.HIRED_DATE \n" +
            "   ,BANKTRX.BANK_ID \n" +
            "   ,BANKTRX.BANK_AC_NO \n" +
            "   ,EMP_BNK.BANK_CODE \n" +
            "   ,EMP_BNK.BANK_BRANCH \n" +
            "   ,EMPSERV.EMP_STATUS \n" +
            "   ,EMPSERV.USERID \n" +
            "   ,RTRIM(Settlement.SettlementAcNo) AS SettlementAcNo\n" +
            "FROM \n" +
            "   EMPLOYEE \n" +
            "       INNER JOIN BANKTRX ON BANKTRX.EMP_NO = EMPLOYEE.EMP_NO \n" +
            "       INNER JOIN (SELECT * FROM EMP_BNK WHERE BANK_ID = '9999') EMP_BNK ON EMP_BNK.TRANSACTIONID = BANKTRX.TRXID AND BANKTRX.EMP_NO = EMP_BNK.EMP_NO \n" +
            "       INNER JOIN EMPSERV ON  EMPSERV.EMP_NO = EMPLOYEE.EMP_NO AND EMPSERV.PERIOD = @PERIOD\n" +
            "       LEFT JOIN Settlement ON Settlement.BankCode = EMP_BNK.BANK_ID AND Settlement.BankBranch = EMP_BNK.BANK_BRANCH\n" +
            "   WHERE \n" +
            "       BANKTRX.PERIOD = @PERIOD \n" +
            " GROUP BY \n" +
            "    BANKTRX.PERIOD \n" +
            "   ,BANKTRX.EMP_NO \n" +
            "   ,BANKTRX.TRXID \n" +
            "   ,EMPLOYEE.EMP_NO \n" +
            "   ,EMPLOYEE.EMP_NAME \n" +
            "   ,EMPLOYEE.PAY_GROUP \n" +
            "   ,EMPLOYEE.NEW_IC \n" +
            "   ,EMPLOYEE.FUND_LEVY \n" +
            "   ,BANKTRX.CURR_CODE\n" +
            "   ,EMPLOYEE.IS_SOCSO_OLD \n" +
            "   ,EMPLOYEE.EMAIL_AC_NO \n" +
            "   ,EMPLOYEE.PR_APPROVE_DATE \n" +
            "   ,EMPLOYEE.DEPARTMENT_CODE\n" +
            "   ,EMPLOYEE.COST_CENTRE_CODE \n" +
            "   ,EMPLOYEE.TERMINATION_DATE \n" +
            "   ,EMPLOYEE.LAST_PAYMENT_DATE \n" +
            "   ,EMPLOYEE.HIRED_DATE \n" +
            "   ,BANKTRX.BANK_ID \n" +
            "   ,BANKTRX.BANK_AC_NO \n" +
            "   ,EMP_BNK.BANK_CODE \n" +
            "   ,EMP_BNK.BANK_BRANCH \n" +
            "   ,EMPSERV.EMP_STATUS \n" +
            "   ,EMPSERV.USERID \n" +
            "   ,Settlement.SettlementAcNo\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        /// <summary>
        /// Returns every EMP_BNK row together with the employee's name. The inner join drops bank
        /// rows whose EMP_NO has no EMPLOYEE record.
        /// </summary>
        public System.Data.DataTable EMPBNK_Get(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT EMPLOYEE.EMP_NAME, EMP_BNK.* FROM EMP_BNK INNER JOIN EMPLOYEE ON EMPLOYEE.EMP_NO = EMP_BNK.EMP_NO;\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }


        /// <summary>
        /// Returns every SETTLEMENT row, with no filter or ordering.
        /// </summary>
        public System.Data.DataTable SETTLEMENT_Get(Lorrerex.DbUtil.DbConnect dbconn, System.Collections.Generic.Dictionary<string, object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM SETTLEMENT \n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }

        public DataTable OUTDSK_D_Get_By_CODE(DbConnect dbconn, Dictionary<String, Object> param)
        {
            String sqlStmt = "" +
            "SET NOCOUNT ON;\n" +
            "\n" +
            "SELECT * FROM dbo.OUTDSK_D WHERE CODE = @CODE\n" +
            "\n" +
            "SET NOCOUNT OFF;";

            DataTable dtb = new DataTable();
            dbconn.FillTable(sqlStmt, false, ref dtb, param);
            return dtb;
        }
    }
}
