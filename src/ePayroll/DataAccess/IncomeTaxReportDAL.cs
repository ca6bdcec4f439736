/*
 * Reads and writes the SQL Server data behind the payroll income-tax reports. This covers
 * per-employee sums of P_HTRX transactions by pay code over a period range, employee details,
 * tax-refund and exemption figures, and the EABenefit, EABenefitDetail and SLIPJWP tables. Each
 * method takes a DbConnect and builds a fixed T-SQL batch wrapped in SET NOCOUNT ON/OFF. It then
 * passes the batch and the caller's parameter dictionary to FillTable, ExecuteNonQuery or
 * ExecuteStoredProcedure; the two batch inserts instead stream rows with SqlBulkCopy on the
 * connection and transaction that DbConnect exposes. The class keeps no state, so calls may come
 * in any order, but readers return one row per employee (or per employee and period) and the
 * caller joins them on the employee code.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class IncomeTaxReportDAL
    {
        public DataTable Get(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.EMPLOYEE.EMP_NO,
    dbo.EMPLOYEE.PAY_GROUP,
    dbo.EMPLOYEE.FUND_LEVY,
    dbo.EMPLOYEE.HIRED_DATE,
    dbo.EMPLOYEE.LAST_PAYMENT_DATE,
    dbo.EMPLOYEE.TERMINATION_DATE,
    ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS EA02_AMT
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    --dbo.EMPSERV.USERID = @LoginUserId AND
    dbo.EMPSERV.PERIOD = @LoginPeriod AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear AND
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    dbo.EMPLOYEE.EMP_NO,
    dbo.EMPLOYEE.PAY_GROUP,
    dbo.EMPLOYEE.FUND_LEVY,
    dbo.EMPLOYEE.HIRED_DATE,
    dbo.EMPLOYEE.LAST_PAYMENT_DATE,
    dbo.EMPLOYEE.TERMINATION_DATE
ORDER BY
    dbo.EMPLOYEE.EMP_NO;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            // dt is passed by ref, so whatever table FillTable leaves in it is what the method
            // returns; every reader below follows this same pattern.
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetEmp(DbConnect dbconn, Dictionary<string, object> param)
        {
            // param["Query"] is pasted verbatim after the @LoginPeriod condition, so it must be
            // empty or start with a connector such as AND. A missing key throws
            // KeyNotFoundException, and a null value throws NullReferenceException at ToString.
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO,
    RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    RTRIM(dbo.EMPSERV.EMP_STATUS) AS EMP_STATUS,
    RTRIM(dbo.EMPLOYEE.FUND_LEVY) AS FUND_LEVY,
    dbo.EMPLOYEE.HIRED_DATE,
    dbo.EMPLOYEE.TERMINATION_DATE,
    RTRIM(dbo.EMPLOYEE.PASSPORT_NO) AS PASSPORT_NO,
    RTRIM(dbo.CODE.[DESC]) AS OCCUPATION_CODE,
    RTRIM(dbo.EMPLOYEE.NEW_IC) AS NEW_IC,
    RTRIM(dbo.EMPLOYEE.OLD_IC) AS OLD_IC,
    CASE WHEN (dbo.EMPLOYEE.NEW_IC <> NULL OR dbo.EMPLOYEE.NEW_IC <> '') THEN dbo.EMPLOYEE.NEW_IC ELSE
    CASE WHEN (dbo.EMPLOYEE.OLD_IC <> NULL OR dbo.EMPLOYEE.OLD_IC <> '') THEN dbo.EMPLOYEE.OLD_IC END END AS IC,
    RTRIM(dbo.EMPLOYEE.FUND_AC_NO) AS FUND_AC_NO,
    RTRIM(dbo.EMP_PAYITEM_MY.INCOME_TAX_AC_NO) AS INCOME_TAX_AC_NO,
    RTRIM(dbo.EMP_PAYITEM_MY.INCOME_TAX_BRCH) AS INCOME_TAX_BRCH,
    dbo.EMPLOYEE.DEPENDENT_CHILD
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
    INNER JOIN dbo.EMP_PAYITEM_MY ON dbo.EMPLOYEE.EMP_NO = dbo.EMP_PAYITEM_MY.EMP_NO
    INNER JOIN dbo.CODE ON dbo.EMPLOYEE.OCCUPATION_CODE = dbo.CODE.CODE AND CODE.CATEGORY = 'OCU'
WHERE
    --dbo.EMPSERV.USERID = @LoginUserId AND
    dbo.EMPSERV.PERIOD = @LoginPeriod
    " + param["Query"].ToString() + @"
GROUP BY
    dbo.EMPLOYEE.EMP_NO,
    dbo.EMPLOYEE.EMP_NAME,
    dbo.EMPSERV.EMP_STATUS,
    dbo.EMPLOYEE.FUND_LEVY,
    dbo.EMPLOYEE.HIRED_DATE,
    dbo.EMPLOYEE.TERMINATION_DATE,
    dbo.EMPLOYEE.PASSPORT_NO,
    dbo.CODE.[DESC],
    dbo.EMPLOYEE.OLD_IC,
    dbo.EMPLOYEE.NEW_IC,
    dbo.EMPLOYEE.FUND_AC_NO,
    dbo.EMP_PAYITEM_MY.INCOME_TAX_AC_NO,
    dbo.EMP_PAYITEM_MY.INCOME_TAX_BRCH,
    dbo.EMPLOYEE.DEPENDENT_CHILD
ORDER BY
    dbo.EMPLOYEE.EMP_NAME;
SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetAllowance(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE, P_HTRX.PAYCODE, ISNULL(ALLOWNCE.IS_TAX, 0) IS_TAX, ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS SUM_OF_ALLOWANCE
FROM
    dbo.P_HTRX
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3 AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear AND
    (ALLOWNCE.IS_TAX <> 0 AND ALLOWNCE.IS_TAX IS NOT NULL)
GROUP BY
    dbo.P_HTRX.EMPCODE, P_HTRX.PAYCODE, ALLOWNCE.IS_TAX;
SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Totals overtime pay per employee, OT IS_TAX value and pay code, matching P_HTRX.PAYCODE
        /// against PPARA_OT.OT_DESC. A row passes when its OT code has a non-zero IS_TAX or the
        /// amount itself is non-zero, so a code with IS_TAX 0 still shows up once it has been paid.
        /// SUM_OF_OT carries no ISNULL, so a group whose amounts are all NULL returns NULL rather
        /// than 0.
        /// </summary>
        public DataTable GetOT(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE, dbo.PPARA_OT.IS_TAX, dbo.P_HTRX.PAYCODE, SUM(dbo.P_HTRX.AMT_EE) SUM_OF_OT
FROM
    dbo.P_HTRX
    INNER JOIN dbo.PPARA_OT ON dbo.P_HTRX.PAYCODE = dbo.PPARA_OT.OT_DESC
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3 AND (dbo.PPARA_OT.IS_TAX <> 0 OR dbo.P_HTRX.AMT_EE <> 0)
GROUP BY
    dbo.P_HTRX.EMPCODE, dbo.PPARA_OT.IS_TAX, dbo.P_HTRX.PAYCODE;
SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Same shape and filter as GetOT for shift pay, matched on PPARA_SF.SHIFT_DESC. SUM_OF_SF
        /// is wrapped in ISNULL, so it reads 0 instead of NULL when every amount in a group is
        /// NULL.
        /// </summary>
        public DataTable GetSF(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE, dbo.PPARA_SF.IS_TAX, dbo.P_HTRX.PAYCODE, ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS SUM_OF_SF
FROM
    dbo.P_HTRX
    INNER JOIN dbo.PPARA_SF ON dbo.P_HTRX.PAYCODE = dbo.PPARA_SF.SHIFT_DESC
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3 AND (dbo.PPARA_SF.IS_TAX <> 0 OR dbo.P_HTRX.AMT_EE <> 0)
GROUP BY
    dbo.P_HTRX.EMPCODE, dbo.PPARA_SF.IS_TAX, dbo.P_HTRX.PAYCODE;
SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Same shape as GetSF for rest-day pay, matching pay codes against PPARA_RD.RD_DESC, with
        /// ISNULL on SUM_OF_RD.
        /// </summary>
        public DataTable GetRD(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE, dbo.PPARA_RD.IS_TAX, dbo.P_HTRX.PAYCODE, ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS SUM_OF_RD
FROM
    dbo.P_HTRX
    INNER JOIN dbo.PPARA_RD ON dbo.P_HTRX.PAYCODE = dbo.PPARA_RD.RD_DESC
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3 AND (dbo.PPARA_RD.IS_TAX <> 0 OR dbo.P_HTRX.AMT_EE <> 0)
GROUP BY
    dbo.P_HTRX.EMPCODE, dbo.PPARA_RD.IS_TAX, dbo.P_HTRX.PAYCODE;
SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetSumOfBasic(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.EMPCODE, SUM(dbo.P_HTRX.AMT_EE) AS SUM_OF_BASIC
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PAYCODE = 'BASIC' AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Sums only the single pay code 'SHIFT_AMT'. GetSF, by contrast, groups by each PPARA_SF
        /// shift code and keeps IS_TAX.
        /// </summary>
        public DataTable GetSumOfShift(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.EMPCODE, SUM(dbo.P_HTRX.AMT_EE) AS SUM_OF_SHIFT
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PAYCODE = 'SHIFT_AMT' AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// EMPCODE is returned untrimmed here and in the other single-code sums, while readers such
        /// as GetAllowance RTRIM it. A lookup that mixes both kinds of table should compare trimmed
        /// codes when the column keeps trailing spaces.
        /// </summary>
        public DataTable GetSumOfGrossWage(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.EMPCODE, SUM(dbo.P_HTRX.AMT_EE) AS SUM_OF_GROSS_WAGE
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PAYCODE = 'GROSS_WAGE' AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Sums the AMT_ER column, whereas every other P_HTRX reader in this class sums AMT_EE.
        /// SUM_OF_SDF is therefore the other amount column of the 'SDF' rows.
        /// </summary>
        public DataTable GetSumOfSDF(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.EMPCODE, SUM(dbo.P_HTRX.AMT_ER) AS SUM_OF_SDF
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PAYCODE = 'SDF' AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetSumOfTotalNPL(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.EMPCODE, SUM(dbo.P_HTRX.AMT_EE) AS SUM_OF_TOTAL_NPL
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PAYCODE = 'TOTAL_NPL' AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetEPFEMPEE(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.EMPCODE, SUM(dbo.P_HTRX.AMT_EE) AS SUM_OF_EPF_EMP_EE
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PAYCODE = 'EPF_EMP' AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Total of 'SOCSO_EMP' per employee. The ISNULL only covers groups whose amounts are NULL;
        /// employees with no SOCSO_EMP row are still absent from the result.
        /// </summary>
        public DataTable GetSOCSOEMPEE(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.EMPCODE, ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS SUM_OF_SOCSO_EMP_EE
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PAYCODE = 'SOCSO_EMP' AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Sums approved refund amounts (STATUS 'A', APPROVAL 'Y') per employee whose REFUND_CODE
        /// lies between 'C01' and 'C14'. The bounds compare strings, not numbers: 'C05' and 'C14'
        /// are in, while 'C15' and 'C2' are out because 'C2' sorts after 'C14'.
        /// </summary>
        public DataTable GetTP1_A(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    EMP_TAXREF_MY.EMPCODE, ISNULL(SUM(EMP_TAXREF_MY.AMOUNT), 0) AS SUM_OF_TP1_A
FROM
    EMP_TAXREF_MY
WHERE
    EMP_TAXREF_MY.[STATUS] = 'A' AND EMP_TAXREF_MY.[APPROVAL] = 'Y' AND EMP_TAXREF_MY.REFUND_CODE >= 'C01' AND EMP_TAXREF_MY.REFUND_CODE <= 'C14' AND
    EMP_TAXREF_MY.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    EMP_TAXREF_MY.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetTP1_B(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    EMP_TAXREF_MY.EMPCODE, ISNULL(SUM(EMP_TAXREF_MY.AMOUNT), 0) AS SUM_OF_TP1_B
FROM
    EMP_TAXREF_MY
WHERE
    EMP_TAXREF_MY.[STATUS] = 'A' AND EMP_TAXREF_MY.[APPROVAL] = 'Y' AND EMP_TAXREF_MY.REFUND_CODE = 'D01' AND
    EMP_TAXREF_MY.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    EMP_TAXREF_MY.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetEPFVOLEMPEE(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.EMPCODE, SUM(dbo.P_HTRX.AMT_EE) AS SUM_OF_EPFVOL_EMP_EE
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PAYCODE = 'EPFVOL_EMP' AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetPCB(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE, 'PCB' AS PAYCODE, ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS SUM_OF_PCB
FROM
    dbo.P_HTRX
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3 AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear AND
    (dbo.P_HTRX.PAYCODE = 'PCB' OR dbo.P_HTRX.PAYCODE = 'CP39' OR dbo.ALLOWNCE.IS_TAX = 99)
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetCP38(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.EMPCODE, SUM(dbo.P_HTRX.AMT_EE) AS SUM_OF_CP38
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PAYCODE = 'CP38' AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// CP39 amounts can also sit inside GetPCB's SUM_OF_PCB, so adding both results would count
        /// them twice.
        /// </summary>
        public DataTable GetCP39(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.EMPCODE, SUM(dbo.P_HTRX.AMT_EE) AS SUM_OF_CP39
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PAYCODE = 'CP39' AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetZAKAT(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.EMPCODE, SUM(dbo.P_HTRX.AMT_EE) AS SUM_OF_ZAKAT
FROM
    dbo.P_HTRX
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    dbo.P_HTRX.PAYCODE = 'ZAKAT' AND dbo.ALLOWNCE.IS_ZAKAT = 'T' AND dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3 AND dbo.ALLOWNCE.[YEAR] = @LoginYear
GROUP BY
    dbo.P_HTRX.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Returns the whole EPF table with every column; the SQL reads no parameters, so param has
        /// no effect on the rows.
        /// </summary>
        public DataTable GetEPFTable(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    *
FROM
    dbo.EPF;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetTaxExemption(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    RTRIM(dbo.ALLOWNCE.TAX_EXEMPT_CODE) AS TAX_EXEMPT_CODE,
    ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS TAX_EXEMPT_AMT,
    ALLOWNCE.IS_TAX
FROM
    dbo.P_HTRX
    LEFT JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
    LEFT JOIN dbo.TAXEXMP_TBL ON dbo.TAXEXMP_TBL.TAX_EXEMPT_CODE = dbo.ALLOWNCE.TAX_EXEMPT_CODE
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3 AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear AND
    dbo.ALLOWNCE.IS_PCB = 'T' AND
    dbo.TAXEXMP_TBL.[YEAR] = @LoginYear AND
    dbo.TAXEXMP_TBL.[STATUS] = 'A' AND
    dbo.TAXEXMP_TBL.[TYPE] = 'P'
GROUP BY
    dbo.P_HTRX.EMPCODE,
    dbo.ALLOWNCE.TAX_EXEMPT_CODE,
    ALLOWNCE.IS_TAX;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// The inner query joins each transaction to its TAXCAL row for the same employee and
        /// period, so an employee with several IS_TAX 22 transactions in one period repeats the
        /// same TAXCAL values. DISTINCT collapses those copies first, and the outer query then sums
        /// TAXCAL figures once per period. For example, three such transactions in period 2 with
        /// B_FINAL_TAX 50 add 50, not 150. Periods whose B_FINAL_TAX is 0 are skipped.
        /// </summary>
        public DataTable GetPCB22(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    PCB22.EMPCODE,
    PCB22.IS_TAX,
    SUM(PCB22.B_PCB_WAGE) AS B_PCB_WAGE,
    SUM(PCB22.B_TAX) AS B_TAX,
    SUM(PCB22.B_TAX2) AS B_TAX2
FROM
    (
    SELECT DISTINCT
        dbo.P_HTRX.PERIOD,
        dbo.P_HTRX.EMPCODE,
        dbo.ALLOWNCE.IS_TAX,
        dbo.TAXCAL.B_PCB_WAGE,
        dbo.TAXCAL.B_FINAL_TAX AS B_TAX,
        dbo.TAXCAL.TOTAL_TAX AS B_TAX2
    FROM
        dbo.P_HTRX
        INNER JOIN dbo.TAXCAL ON dbo.P_HTRX.EMPCODE = dbo.TAXCAL.EMPCODE
        INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
    WHERE
        dbo.P_HTRX.PERIOD  = dbo.TAXCAL.PERIOD AND
        dbo.TAXCAL.B_FINAL_TAX <> 0 AND
        dbo.ALLOWNCE.[YEAR] = @LoginYear AND
        dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3 AND
        dbo.ALLOWNCE.IS_TAX  = 22
    ) AS PCB22
GROUP BY
    PCB22.EMPCODE,
    PCB22.IS_TAX;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Same row source as GetPCB22 for IS_TAX 23, but the rows are returned per period without
        /// the outer SUM. The caller gets one row for each distinct period and TAXCAL combination
        /// and totals them itself.
        /// </summary>
        public DataTable GetPCB23(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT DISTINCT
    dbo.P_HTRX.PERIOD,
    dbo.P_HTRX.EMPCODE,
    dbo.ALLOWNCE.IS_TAX,
    dbo.TAXCAL.B_PCB_WAGE,
    dbo.TAXCAL.B_FINAL_TAX AS B_TAX,
    dbo.TAXCAL.TOTAL_TAX AS B_TAX2
FROM
    dbo.P_HTRX
    INNER JOIN dbo.TAXCAL ON dbo.P_HTRX.EMPCODE = dbo.TAXCAL.EMPCODE
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    dbo.P_HTRX.PERIOD  = dbo.TAXCAL.PERIOD AND
    dbo.TAXCAL.B_FINAL_TAX <> 0 AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear AND
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period3 AND
    dbo.ALLOWNCE.IS_TAX  = 23;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Runs the EAForm stored procedure and fills the caller's table through the ref argument
        /// instead of returning one.
        /// </summary>
        public void GetEAForm(DbConnect dbconn, Dictionary<string, object> param, ref DataTable dt)
        {
            // Only LoginPeriod, LoginYear, Period1 and Period3 are copied, each turned into a
            // string, so any other keys in param never reach the procedure. Each of the four must
            // be present, or the indexer throws KeyNotFoundException.
            Dictionary<string, object> newParam = new Dictionary<string, object>();
            newParam.Add("LoginPeriod", param["LoginPeriod"].ToString());
            newParam.Add("LoginYear", param["LoginYear"].ToString());
            newParam.Add("Period1", param["Period1"].ToString());
            newParam.Add("Period3", param["Period3"].ToString());

            dbconn.ExecuteStoredProcedure("EAForm", dt, newParam);
        }

        public DataTable GetAllowanceForBenefitInKind(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.ALLOWNCE.[YEAR], RTRIM(dbo.ALLOWNCE.ALLOW_CODE) AS ALLOW_CODE, RTRIM(dbo.ALLOWNCE.[DESC]) AS [DESC], RTRIM(ALLOW_CODE) + ' - ' + RTRIM([DESC]) AS AllowCodeAndDesc
FROM
    dbo.ALLOWNCE
WHERE
    dbo.ALLOWNCE.[YEAR] = @LoginYear
ORDER BY
    dbo.ALLOWNCE.ALLOW_CODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable EABenefit_GetByEmpNo(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    *
FROM
    dbo.EABenefit
WHERE
    dbo.EABenefit.EMPCODE = @EMPCODE AND
    dbo.EABenefit.[YEAR] = @YEAR;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable EABenefit_GetByYear(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    *
FROM
    dbo.EABenefit
WHERE
    dbo.EABenefit.[YEAR] = @YEAR;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Inserts one EABenefit row from 41 named parameters: EMPCODE, YEAR, EA01AMT to EA24AMT,
        /// six car, address and description fields, and nine further amounts. param must supply a
        /// value for each @ name the statement uses.
        /// </summary>
        public void EABenefit_Insert(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

INSERT INTO
    [dbo].[EABenefit]
    (
        [dbo].[EABenefit].[EMPCODE], [dbo].[EABenefit].[YEAR], [dbo].[EABenefit].[EA01AMT], [dbo].[EABenefit].[EA02AMT], [dbo].[EABenefit].[EA03AMT], [dbo].[EABenefit].[EA04AMT], [dbo].[EABenefit].[EA05AMT], [dbo].[EABenefit].[EA06AMT], [dbo].[EABenefit].[EA07AMT], [dbo].[EABenefit].[EA08AMT], [dbo].[EABenefit].[EA09AMT], [dbo].[EABenefit].[EA10AMT],
        [dbo].[EABenefit].[EA11AMT], [dbo].[EABenefit].[EA12AMT], [dbo].[EABenefit].[EA13AMT], [dbo].[EABenefit].[EA14AMT], [dbo].[EABenefit].[EA15AMT], [dbo].[EABenefit].[EA16AMT], [dbo].[EABenefit].[EA17AMT], [dbo].[EABenefit].[EA18AMT], [dbo].[EABenefit].[EA19AMT], [dbo].[EABenefit].[EA20AMT],
        [dbo].[EABenefit].[EA21AMT], [dbo].[EABenefit].[EA22AMT], [dbo].[EABenefit].[EA23AMT], [dbo].[EABenefit].[EA24AMT],
        [dbo].[EABenefit].[CAR_ISSUE_DATE], [dbo].[EABenefit].[CAR_YEAR], [dbo].[EABenefit].[CAR_TYPE], [dbo].[EABenefit].[CAR_MODEL], [dbo].[EABenefit].[ADDRESS], [dbo].[EABenefit].[PERIHAL_PEMBAYARAN], [dbo].[EABenefit].[EA25AMT], [dbo].[EABenefit].[EA22EPFAMT],
        [dbo].[EABenefit].[EA22TAXAMT], [dbo].[EABenefit].[EA23EPFAMT], [dbo].[EABenefit].[EA23TAXAMT], [dbo].[EABenefit].[EAPCBAMT], [dbo].[EABenefit].[EACP38AMT], [dbo].[EABenefit].[EAZAKATAMT], [dbo].[EABenefit].[EACPFAMT]
    )
VALUES
    (
        @EMPCODE, @YEAR, @EA01AMT, @EA02AMT, @EA03AMT, @EA04AMT, @EA05AMT, @EA06AMT, @EA07AMT, @EA08AMT, @EA09AMT, @EA10AMT,
        @EA11AMT, @EA12AMT, @EA13AMT, @EA14AMT, @EA15AMT, @EA16AMT, @EA17AMT, @EA18AMT, @EA19AMT, @EA20AMT,
        @EA21AMT, @EA22AMT, @EA23AMT, @EA24AMT,
        @CAR_ISSUE_DATE, @CAR_YEAR, @CAR_TYPE, @CAR_MODEL, @ADDRESS, @PERIHAL_PEMBAYARAN, @EA25AMT, @EA22EPFAMT,
        @EA22TAXAMT, @EA23EPFAMT, @EA23TAXAMT, @EAPCBAMT, @EACP38AMT, @EAZAKATAMT, @EACPFAMT
    );

SET NOCOUNT OFF;";

            // The INSERT has no existence check, so calling this twice for the same employee and
            // year either adds a second row or fails, depending on the table's keys.
            dbconn.ExecuteNonQuery(sqlCmd, false, param);
        }

        /// <summary>
        /// Copies every current row of dt into dbo.EABenefit in one SqlBulkCopy operation. It runs
        /// on the connection and transaction held by dbconn, so the rows commit or roll back with
        /// that transaction.
        /// </summary>
        public void EABenefit_Insert_Batch(DbConnect dbconn, DataTable dt)
        {
            // Both casts throw InvalidCastException unless DbConnect holds a SqlConnection and
            // SqlTransaction. With no ColumnMappings set, SqlBulkCopy maps columns by position, so
            // dt's columns must follow dbo.EABenefit's column order.
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy((SqlConnection)dbconn.dbConn, SqlBulkCopyOptions.Default, (SqlTransaction)dbconn.dbTrans))
            {
                // Select() with no filter returns the current rows, so rows marked Deleted in dt
                // are not written.
                DataRow[] rows = dt.Select();
                bulkCopy.DestinationTableName = "dbo.EABenefit";
                bulkCopy.WriteToServer(rows);
            }
        }

        public void EABenefit_Update(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

UPDATE
    [dbo].[EABenefit]
SET
    [dbo].[EABenefit].[EA01AMT] = @EA01AMT, [dbo].[EABenefit].[EA02AMT] = @EA02AMT, [dbo].[EABenefit].[EA03AMT] = @EA03AMT, [dbo].[EABenefit].[EA04AMT] = @EA04AMT, [dbo].[EABenefit].[EA05AMT] = @EA05AMT, [dbo].[EABenefit].[EA06AMT] = @EA06AMT, [dbo].[EABenefit].[EA07AMT] = @EA07AMT, [dbo].[EABenefit].[EA08AMT] = @EA08AMT, [dbo].[EABenefit].[EA09AMT] = @EA09AMT, [dbo].[EABenefit].[EA10AMT] = @EA10AMT,
    [dbo].[EABenefit].[EA11AMT] = @EA11AMT, [dbo].[EABenefit].[EA12AMT] = @EA12AMT, [dbo].[EABenefit].[EA13AMT] = @EA13AMT, [dbo].[EABenefit].[EA14AMT] = @EA14AMT, [dbo].[EABenefit].[EA15AMT] = @EA15AMT, [dbo].[EABenefit].[EA16AMT] = @EA16AMT, [dbo].[EABenefit].[EA17AMT] = @EA17AMT, [dbo].[EABenefit].[EA18AMT] = @EA18AMT, [dbo].[EABenefit].[EA19AMT] = @EA19AMT, [dbo].[EABenefit].[EA20AMT] = @EA20AMT,
    [dbo].[EABenefit].[EA21AMT] = @EA21AMT, [dbo].[EABenefit].[EA22AMT] = @EA22AMT, [dbo].[EABenefit].[EA23AMT] = @EA23AMT, [dbo].[EABenefit].[EA24AMT] = @EA24AMT,
    [dbo].[EABenefit].[CAR_ISSUE_DATE] = @CAR_ISSUE_DATE, [dbo].[EABenefit].[CAR_YEAR] = @CAR_YEAR, [dbo].[EABenefit].[CAR_TYPE] = @CAR_TYPE, [dbo].[EABenefit].[CAR_MODEL] = @CAR_MODEL, [dbo].[EABenefit].[ADDRESS] = @ADDRESS, [dbo].[EABenefit].[PERIHAL_PEMBAYARAN] = @PERIHAL_PEMBAYARAN, [dbo].[EABenefit].[EA25AMT] = @EA25AMT, [dbo].[EABenefit].[EA22EPFAMT] = @EA22EPFAMT,
    [dbo].[EABenefit].[EA22TAXAMT] = @EA22TAXAMT, [dbo].[EABenefit].[EA23EPFAMT] = @EA23EPFAMT, [dbo].[EABenefit].[EA23TAXAMT] = @EA23TAXAMT, [dbo].[EABenefit].[EAPCBAMT] = @EAPCBAMT, [dbo].[EABenefit].[EACP38AMT] = @EACP38AMT, [dbo].[EABenefit].[EAZAKATAMT] = @EAZAKATAMT, [dbo].[EABenefit].[EACPFAMT] = @EACPFAMT
WHERE
    [dbo].[EABenefit].[EMPCODE] = @EMPCODE AND [dbo].[EABenefit].[YEAR] = @YEAR;

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(sqlCmd, false, param);
        }

        public void EABenefit_Delete(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

DELETE
    [dbo].[EABenefitDetail]
WHERE
    [dbo].[EABenefitDetail].[EMPCODE] = @EMPCODE AND [dbo].[EABenefitDetail].[YEAR] = @YEAR;

DELETE
    [dbo].[EABenefit]
WHERE
    [dbo].[EABenefit].[EMPCODE] = @EMPCODE AND [dbo].[EABenefit].[YEAR] = @YEAR;

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(sqlCmd, false, param);
        }

        public void EABenefit_Delete_In(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

DELETE
    [dbo].[EABenefitDetail]
WHERE
    [dbo].[EABenefitDetail].[EMPCODE] IN (SELECT * FROM dbo.GetCycle(@EmpCodeList)) AND [dbo].[EABenefitDetail].[YEAR] = @YEAR;

DELETE
    [dbo].[EABenefit]
WHERE
    [dbo].[EABenefit].[EMPCODE] IN (SELECT * FROM dbo.GetCycle(@EmpCodeList)) AND [dbo].[EABenefit].[YEAR] = @YEAR;

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(sqlCmd, true, param);
        }

        public DataTable EABenefitDetail_Get(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.EABenefitDetail.EMPCODE, dbo.EABenefitDetail.[YEAR], dbo.EABenefitDetail.ALLOWANCE_CODE, dbo.EABenefitDetail.ALLOWANCE_CODE_DESC, dbo.EABenefitDetail.AMOUNT
FROM
    dbo.EABenefitDetail
WHERE
    dbo.EABenefitDetail.EMPCODE = @EMPCODE AND
    dbo.EABenefitDetail.[YEAR] = @LoginYear
ORDER BY
    dbo.EABenefitDetail.ALLOWANCE_CODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// Adds one detail line keyed by employee, year and allowance code; duplicates are not
        /// checked here.
        /// </summary>
        public void EABenefitDetail_Insert(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

INSERT INTO
    dbo.EABenefitDetail
    (EMPCODE, YEAR, ALLOWANCE_CODE, ALLOWANCE_CODE_DESC, AMOUNT)
VALUES
    (@EMPCODE, @YEAR, @ALLOWANCE_CODE, @ALLOWANCE_CODE_DESC, @AMOUNT);

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(sqlCmd, false, param);
        }

        /// <summary>
        /// Bulk-copies the current rows of dt into dbo.EABenefitDetail within dbconn's transaction,
        /// mapping columns by position as in EABenefit_Insert_Batch. dt's columns therefore need
        /// the table's column order.
        /// </summary>
        public void EABenefitDetail_Insert_Batch(DbConnect dbconn, DataTable dt)
        {
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy((SqlConnection)dbconn.dbConn, SqlBulkCopyOptions.Default, (SqlTransaction)dbconn.dbTrans))
            {
                DataRow[] rows = dt.Select();
                bulkCopy.DestinationTableName = "dbo.EABenefitDetail";
                bulkCopy.WriteToServer(rows);
            }
        }

        /// <summary>
        /// Deletes only the detail lines for one employee and year; the EABenefit header row is
        /// kept.
        /// </summary>
        public void EABenefitDetail_Delete(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

DELETE
    dbo.EABenefitDetail
WHERE
    EMPCODE = @EMPCODE AND [YEAR] = @YEAR;

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(sqlCmd, false, param);
        }

        public void EABenefitDetail_Delete_In(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

DELETE
    dbo.EABenefitDetail
WHERE
    EMPCODE IN (SELECT * FROM dbo.GetCycle(@EmpCodeList)) AND [YEAR] = @YEAR;

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(sqlCmd, true, param);
        }

        public DataTable GetForBenefitInKindChecking(DbConnect dbconn, Dictionary<string, object> param)
        {
            // param["Query"] is pasted after the @YEAR condition and before the closing semicolon,
            // so it must be empty or start with AND/OR, and the key must exist.
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO,
    RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    RTRIM(dbo.EMPLOYEE.DEPARTMENT_CODE) AS DEPARTMENT_CODE,
    dbo.EABenefit.EA01AMT,
    dbo.EABenefit.EA02AMT,
    dbo.EABenefit.EA03AMT,
    RTRIM(dbo.EABenefit.PERIHAL_PEMBAYARAN) AS PERIHAL_PEMBAYARAN,
    dbo.EABenefit.EA04AMT,
    dbo.EABenefit.EA05AMT,
    dbo.EABenefit.CAR_ISSUE_DATE,
    dbo.EABenefit.EA06AMT,
    RTRIM(dbo.EABenefit.CAR_YEAR) AS CAR_YEAR,
    RTRIM(dbo.EABenefit.CAR_TYPE) AS CAR_TYPE,
    RTRIM(dbo.EABenefit.CAR_MODEL) AS CAR_MODEL,
    dbo.EABenefit.EA07AMT,
    dbo.EABenefit.EA08AMT,
    dbo.EABenefit.EA09AMT,
    dbo.EABenefit.EA10AMT,
    dbo.EABenefit.EA11AMT,
    dbo.EABenefit.EA12AMT,
    dbo.EABenefit.EA14AMT,
    dbo.EABenefit.EA15AMT,
    dbo.EABenefit.EA16AMT,
    dbo.EABenefit.EA17AMT,
    RTRIM(dbo.EABenefit.[ADDRESS]) AS [ADDRESS],
    dbo.EABenefit.EA18AMT,
    dbo.EABenefit.EA19AMT,
    dbo.EABenefit.EA20AMT,
    dbo.EABenefit.EA21AMT,
    dbo.EABenefit.EAPCBAMT,
    dbo.EABenefit.EACP38AMT,
    dbo.EABenefit.EAZAKATAMT,
    dbo.EABenefit.EACPFAMT,
    dbo.EABenefit.EA25AMT,
    dbo.EABenefit.EA22AMT,
    dbo.EABenefit.EA23AMT,
    dbo.EABenefit.EA22EPFAMT,
    dbo.EABenefit.EA23EPFAMT,
    dbo.EABenefit.EA22TAXAMT,
    dbo.EABenefit.EA23TAXAMT
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EABenefit ON dbo.EMPLOYEE.EMP_NO = dbo.EABenefit.EMPCODE
WHERE
    dbo.EABenefit.[YEAR] = @YEAR
    " + param["Query"].ToString() + @";

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);
            return dt;
        }

        public DataTable GetTransactionForSlipJawapan(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    RTRIM(dbo.P_HTRX.PERIOD) AS PERIOD,
    ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS SUM_OF_AMOUNT
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
    (dbo.P_HTRX.PAYCODE = @PAYCODE1 OR dbo.P_HTRX.PAYCODE = @PAYCODE2) AND
    dbo.P_HTRX.AMT_EE <> 0
GROUP BY
    dbo.P_HTRX.EMPCODE,
    dbo.P_HTRX.PERIOD
ORDER BY
    dbo.P_HTRX.EMPCODE,
    dbo.P_HTRX.PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// Returns the SLIPJWP rows for one year and company code, ordered by DIGIT_M.
        /// </summary>
        public DataTable GetSLIPJWP(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    *
FROM
    dbo.SLIPJWP
WHERE
    dbo.SLIPJWP.[YEAR] = @YEAR AND
    dbo.SLIPJWP.COMPANY_CODE = @COMPANY_CODE
ORDER BY
    dbo.SLIPJWP.DIGIT_M;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// Inserts one SLIPJWP row with up to three receipt number and date pairs. It does not
        /// replace an existing row for the same year and month; DeleteSLIPJWP clears the year first
        /// when a whole year is rewritten.
        /// </summary>
        public void SaveSLIPJWP(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

INSERT INTO
    dbo.SLIPJWP
    (
        dbo.SLIPJWP.YEAR, dbo.SLIPJWP.DIGIT_M, dbo.SLIPJWP.MONTH,
        dbo.SLIPJWP.NO_RESIT, dbo.SLIPJWP.DATE_RESIT, dbo.SLIPJWP.NO_RESIT_2, dbo.SLIPJWP.DATE_RESIT_2, dbo.SLIPJWP.NO_RESIT_3, dbo.SLIPJWP.DATE_RESIT_3,
        dbo.SLIPJWP.COMPANY_CODE
    )
VALUES
    (
        @YEAR, @DIGIT_M, @MONTH,
        @NO_RESIT, @DATE_RESIT, @NO_RESIT_2, @DATE_RESIT_2, @NO_RESIT_3, @DATE_RESIT_3,
        @COMPANY_CODE
    );

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(sqlCmd, false, param);
        }

        public void DeleteSLIPJWP(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

DELETE dbo.SLIPJWP WHERE [YEAR] = @YEAR AND COMPANY_CODE = @COMPANY_CODE;

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(sqlCmd, false, param);
        }

        public DataTable GetEmpForEForm(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.EMPLOYEE.PAY_GROUP, dbo.EMPLOYEE.EMP_NO, dbo.EMPLOYEE.EMP_NAME, dbo.EMPLOYEE.HIRED_DATE, dbo.EMPLOYEE.TERMINATION_DATE, dbo.EMPLOYEE.LAST_PAYMENT_DATE, dbo.EMPSERV.EMP_STATUS
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
WHERE
    --dbo.EMPSERV.USERID = @LoginUserId AND
    dbo.EMPSERV.PERIOD = @LoginPeriod AND
    (dbo.EMPLOYEE.TERMINATION_DATE IS NULL OR dbo.EMPLOYEE.TERMINATION_DATE >= @NextYear) AND
    dbo.EMPLOYEE.HIRED_DATE < @NextYear
ORDER BY
    dbo.EMPLOYEE.EMP_NO;
SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetNewHiredEmpForEForm(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO,
    RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    RTRIM(dbo.EMPLOYEE.DEPARTMENT_CODE) AS DEPARTMENT_CODE,
    dbo.EMPLOYEE.HIRED_DATE
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
WHERE
    --dbo.EMPSERV.USERID = @LoginUserId AND
    dbo.EMPSERV.PERIOD = @LoginPeriod AND
    dbo.EMPLOYEE.HIRED_DATE BETWEEN @HiredDate1 AND @HiredDate2;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetTerminatedEmpForEForm(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO,
    RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    RTRIM(dbo.EMPLOYEE.DEPARTMENT_CODE) AS DEPARTMENT_CODE,
    dbo.EMPLOYEE.TERMINATION_DATE
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
WHERE
    --dbo.EMPSERV.USERID = @LoginUserId AND
    dbo.EMPSERV.PERIOD = @LoginPeriod AND
    dbo.EMPLOYEE.TERMINATION_DATE BETWEEN @TerminationDate1 AND @TerminationDate2 AND
    dbo.EMPLOYEE.HIRED_DATE <= @HiredDate;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);
            return dt;
        }

        public DataTable GetTaxForEForm(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO,
    RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    dbo.P_HTRX.PERIOD,
    ISNULL(ABS(SUM(dbo.P_HTRX.AMT_EE)), 0) AS SUM_TAX_AMT
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    --dbo.EMPSERV.USERID = @LoginUserId AND
    dbo.EMPSERV.PERIOD = @LoginPeriod AND
    (dbo.P_HTRX.PAYCODE IN ('PCB', 'CP39') OR dbo.ALLOWNCE.IS_TAX = 99) AND
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear
GROUP BY
    dbo.EMPLOYEE.EMP_NO,
    dbo.EMPLOYEE.EMP_NAME,
    dbo.P_HTRX.PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// Same filter as GetTaxForEForm but summed over the whole range per employee. HAVING
        /// removes employees whose net total is 0 and, since NULL &lt;&gt; 0 is not true, also
        /// groups whose sum is NULL. A net -150 is reported as 150.
        /// </summary>
        public DataTable GetTaxForEFormA2(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO,
    RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    ISNULL(ABS(SUM(dbo.P_HTRX.AMT_EE)), 0) AS SUM_TAX_AMT
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    --dbo.EMPSERV.USERID = @LoginUserId AND
    dbo.EMPSERV.PERIOD = @LoginPeriod AND
    (dbo.P_HTRX.PAYCODE IN ('PCB', 'CP39') OR dbo.ALLOWNCE.IS_TAX = 99) AND
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear
GROUP BY
    dbo.EMPLOYEE.EMP_NO,
    dbo.EMPLOYEE.EMP_NAME
HAVING
    SUM(dbo.P_HTRX.AMT_EE) <> 0;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);
            return dt;
        }

        public DataTable GetEmpForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param)
        {
            // EmployeeTaxCategory is '1' for MARITAL_STATUS 'S', '2' for 'M' with WIFE_WORK_STATUS
            // 'T', and '3' for any other status or a wife status of 'F'. A married employee whose
            // wife status is neither 'T' nor 'F', such as NULL, gets NULL, because no WHEN
            // matches.
            string sqlCmd = @"SET NOCOUNT ON;

SELECT DISTINCT
    RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO,
    dbo.EMPLOYEE.EMP_NAME,
    RTRIM(dbo.EMPLOYEE.INCOME_TAX_AC_NO) AS INCOME_TAX_AC_NO,
    RTRIM(dbo.EMPLOYEE.NEW_IC) AS NEW_IC,
    RTRIM(dbo.EMPLOYEE.OLD_IC) AS OLD_IC,
    RTRIM(dbo.EMPLOYEE.PASSPORT_NO) AS PASSPORT_NO,
    RTRIM(dbo.EMPLOYEE.IS_EA_OLD) AS IS_EA_OLD,
    CASE
        WHEN MARITAL_STATUS = 'S' THEN '1'
        WHEN MARITAL_STATUS = 'M' AND WIFE_WORK_STATUS = 'T' THEN '2'
        WHEN (MARITAL_STATUS <> 'S' AND MARITAL_STATUS <> 'M') OR (WIFE_WORK_STATUS = 'F') THEN '3'
    END AS EmployeeTaxCategory
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
WHERE
    --dbo.EMPSERV.USERID = @LoginUserId AND
    --dbo.EMPSERV.PERIOD = @LoginPeriod AND
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2
    " + param["Query"].ToString() + @"
ORDER BY
    dbo.EMPLOYEE.EMP_NAME

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Adds 'BASIC' and 'TOTAL_NPL' amounts together into one figure per employee and period.
        /// For example, 3000 and -200 in the same period give SUM_AMT_BASIC_NPL 2800.
        /// </summary>
        public DataTable GetBasicNPLForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    PERIOD,
    SUM(dbo.P_HTRX.AMT_EE) SUM_AMT_BASIC_NPL
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
    dbo.P_HTRX.PAYCODE IN ('BASIC', 'TOTAL_NPL')
GROUP BY
    dbo.P_HTRX.EMPCODE, PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Overtime totals per employee and period for one tax group, with the WHERE clause
        /// finished by the branch below.
        /// </summary>
        public DataTable GetOTForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param, string taxType)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    PERIOD,
    SUM(dbo.P_HTRX.AMT_EE) SUM_OT_AMT
FROM
    dbo.P_HTRX
    INNER JOIN dbo.PPARA_OT ON dbo.P_HTRX.PAYCODE = dbo.PPARA_OT.OT_DESC
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
";
            // The comparison is exact and case-sensitive. Only "TAX" selects IS_TAX 1 to 21; any
            // other value, including "tax" or null, selects IS_TAX 25.
            if (taxType == "TAX")
            {
                sqlCmd += @"    dbo.PPARA_OT.IS_TAX BETWEEN 1 AND 21
";
            }
            else
            {
                sqlCmd += @"    dbo.PPARA_OT.IS_TAX = 25
";
            }

            sqlCmd += @"GROUP BY
    dbo.P_HTRX.EMPCODE, PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Shift-pay version of GetOTForFormEReferenceReport, joining PPARA_SF and using the same
        /// taxType rule.
        /// </summary>
        public DataTable GetShiftForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param, string taxType)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    PERIOD,
    SUM(dbo.P_HTRX.AMT_EE) SUM_SHIFT_AMT
FROM
    dbo.P_HTRX
    INNER JOIN dbo.PPARA_SF ON dbo.P_HTRX.PAYCODE = dbo.PPARA_SF.SHIFT_DESC
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
";
            // "TAX" exactly gives IS_TAX 1 to 21; anything else gives IS_TAX 25. The appended line
            // completes the WHERE clause before GROUP BY.
            if (taxType == "TAX")
            {
                sqlCmd += @"    dbo.PPARA_SF.IS_TAX BETWEEN 1 AND 21
";
            }
            else
            {
                sqlCmd += @"    dbo.PPARA_SF.IS_TAX = 25
";
            }

            sqlCmd += @"GROUP BY
    dbo.P_HTRX.EMPCODE, PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Rest-day version of GetOTForFormEReferenceReport, joining PPARA_RD and using the same
        /// taxType rule.
        /// </summary>
        public DataTable GetRestDayForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param, string taxType)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    PERIOD,
    SUM(dbo.P_HTRX.AMT_EE) SUM_RESTDAY_AMT
FROM
    dbo.P_HTRX
    INNER JOIN dbo.PPARA_RD ON dbo.P_HTRX.PAYCODE = dbo.PPARA_RD.RD_DESC
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
";
            // "TAX" exactly gives IS_TAX 1 to 21; anything else gives IS_TAX 25.
            if (taxType == "TAX")
            {
                sqlCmd += @"    dbo.PPARA_RD.IS_TAX BETWEEN 1 AND 21
";
            }
            else
            {
                sqlCmd += @"    dbo.PPARA_RD.IS_TAX = 25
";
            }

            sqlCmd += @"GROUP BY
    dbo.P_HTRX.EMPCODE, PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetAllowanceForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param, string taxType)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    PERIOD,
    SUM(dbo.P_HTRX.AMT_EE) SUM_ALLOWANCE_AMT
FROM
    dbo.P_HTRX
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
";
            // Each branch ends with AND because the year condition is appended after it; removing
            // that AND would join the two conditions into invalid SQL.
            if (taxType == "TAX")
            {
                sqlCmd += @"    dbo.ALLOWNCE.IS_TAX BETWEEN 1 AND 21 AND
";
            }
            else
            {
                sqlCmd += @"    dbo.ALLOWNCE.IS_TAX = 25 AND
";
            }

            sqlCmd += @"    dbo.ALLOWNCE.[YEAR] = @LoginYear
GROUP BY
    dbo.P_HTRX.EMPCODE, PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetIncomeTaxCP38ForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO,
    RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    dbo.P_HTRX.PERIOD,
    ISNULL(ABS(SUM(dbo.P_HTRX.AMT_EE)), 0) AS SUM_TAX_AMT
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    --dbo.EMPSERV.USERID = @LoginUserId AND
    dbo.EMPSERV.PERIOD = @LoginPeriod AND
    dbo.P_HTRX.PAYCODE = 'CP38' AND
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear
GROUP BY
    dbo.EMPLOYEE.EMP_NO,
    dbo.EMPLOYEE.EMP_NAME,
    dbo.P_HTRX.PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetZakatForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    dbo.P_HTRX.PERIOD,
    SUM(dbo.P_HTRX.AMT_EE) SUM_ZAKAT_AMT
FROM
    dbo.P_HTRX
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
    dbo.ALLOWNCE.IS_ZAKAT = 'T' AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear
GROUP BY
    dbo.P_HTRX.EMPCODE,
    dbo.P_HTRX.PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetEABenefitForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.EABenefit.EMPCODE) AS EMPCODE,
    SUM(dbo.EABenefit.EA01AMT + dbo.EABenefit.EA02AMT + dbo.EABenefit.EA03AMT + dbo.EABenefit.EA04AMT + dbo.EABenefit.EA05AMT + 
    dbo.EABenefit.EA06AMT + dbo.EABenefit.EA07AMT + dbo.EABenefit.EA08AMT + dbo.EABenefit.EA09AMT + dbo.EABenefit.EA10AMT + 
    dbo.EABenefit.EA11AMT + dbo.EABenefit.EA12AMT + dbo.EABenefit.EA13AMT + dbo.EABenefit.EA14AMT + dbo.EABenefit.EA15AMT + 
    dbo.EABenefit.EA16AMT + dbo.EABenefit.EA17AMT + dbo.EABenefit.EA18AMT + dbo.EABenefit.EA19AMT + dbo.EABenefit.EA20AMT + 
    dbo.EABenefit.EA21AMT) SUM_EABenefit_AMT
FROM
    dbo.EABenefit
WHERE
    dbo.EABenefit.[YEAR] = @LoginYear
GROUP BY
    dbo.EABenefit.EMPCODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetCurTaxExemptForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    RTRIM(dbo.ALLOWNCE.TAX_EXEMPT_CODE) AS TAX_EXEMPT_CODE,
    dbo.P_HTRX.PERIOD,
    ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS TOT_AMT
FROM
    dbo.P_HTRX
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
    INNER JOIN dbo.TAXEXMP_TBL ON dbo.TAXEXMP_TBL.TAX_EXEMPT_CODE = dbo.ALLOWNCE.TAX_EXEMPT_CODE
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear AND
    dbo.ALLOWNCE.IS_PCB = 'T' AND
    dbo.TAXEXMP_TBL.[YEAR] = @LoginYear AND
    dbo.TAXEXMP_TBL.[STATUS] = 'A' AND
    dbo.TAXEXMP_TBL.[TYPE] = 'P'
GROUP BY
    dbo.P_HTRX.EMPCODE,
    dbo.ALLOWNCE.TAX_EXEMPT_CODE,
    dbo.P_HTRX.PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetTaxExemptMaxLimitForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.TAXEXMP_TBL.TAX_EXEMPT_CODE,
    dbo.TAXEXMP_TBL.MAX_EXEMPTION
FROM
    dbo.TAXEXMP_TBL
WHERE
    dbo.TAXEXMP_TBL.[YEAR] = @LoginYear AND
    dbo.TAXEXMP_TBL.[STATUS] = 'A';

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Accumulated pay per employee, exemption code and period for allowances whose exemption
        /// code exists in TAXEXMP_TBL for the same year. Unlike the reader above, STATUS, TYPE and
        /// IS_PCB are not filtered here.
        /// </summary>
        public DataTable GetTaxAccumForFormEReferenceReport(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    ISNULL(RTRIM(dbo.ALLOWNCE.TAX_EXEMPT_CODE), '') AS TAX_EXEMPT_CODE,
    SUM(dbo.P_HTRX.AMT_EE) ACCUM_AMT, PERIOD
FROM
    dbo.P_HTRX
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
    INNER JOIN TAXEXMP_TBL ON ALLOWNCE.TAX_EXEMPT_CODE = TAXEXMP_TBL.TAX_EXEMPT_CODE AND TAXEXMP_TBL.[YEAR] = ALLOWNCE.[YEAR]
WHERE
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear
GROUP BY
    dbo.P_HTRX.EMPCODE,
    dbo.ALLOWNCE.TAX_EXEMPT_CODE, PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Refund amounts per employee and period for codes 'C01' to 'C14' by string order, with
        /// STATUS 'A'. APPROVAL is not filtered here, unlike GetTP1_A.
        /// </summary>
        public DataTable GetCTP1A(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    EMP_TAXREF_MY.EMPCODE, EMP_TAXREF_MY.PERIOD, SUM(EMP_TAXREF_MY.AMOUNT) AS AMOUNT
FROM
    EMP_TAXREF_MY
WHERE
    EMP_TAXREF_MY.[STATUS] = 'A' AND EMP_TAXREF_MY.REFUND_CODE >= 'C01' AND EMP_TAXREF_MY.REFUND_CODE <= 'C14' AND
    EMP_TAXREF_MY.PERIOD BETWEEN @Period1 AND @Period2
GROUP BY
    EMP_TAXREF_MY.EMPCODE, EMP_TAXREF_MY.PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetCTP1B(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    EMP_TAXREF_MY.EMPCODE, EMP_TAXREF_MY.PERIOD, SUM(EMP_TAXREF_MY.AMOUNT) AS AMOUNT
FROM
    EMP_TAXREF_MY
WHERE
    EMP_TAXREF_MY.[STATUS] = 'A' AND EMP_TAXREF_MY.REFUND_CODE = 'D01' AND
    EMP_TAXREF_MY.PERIOD BETWEEN @Period1 AND @Period2
GROUP BY
    EMP_TAXREF_MY.EMPCODE, EMP_TAXREF_MY.PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Reads every IR8AR row; no WHERE clause, so param does not narrow the result. TotalTax
        /// adds GROSSWAGE to 23 EA columns: EA02 to EA23 except EA13, plus EA26 and EA27, while
        /// EA25 is returned only on its own. LIFE_STYLE adds the 11 columns EA05 to EA16 except
        /// EA13, so 10 in each gives 110. A NULL in any term makes that row's total NULL.
        /// </summary>
        public DataTable GetIR8AR(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(EMPCODE) AS EMPCODE,
    dbo.IR8AR.EA17_AMT,
    dbo.IR8AR.EA26_AMT,
    dbo.IR8AR.EA25_AMT,

    dbo.IR8AR.GROSSWAGE +
    dbo.IR8AR.EA02_AMT +
    dbo.IR8AR.EA03_AMT +
    dbo.IR8AR.EA04_AMT +
    dbo.IR8AR.EA05_AMT +
    dbo.IR8AR.EA06_AMT +
    dbo.IR8AR.EA07_AMT +
    dbo.IR8AR.EA08_AMT +
    dbo.IR8AR.EA09_AMT +
    dbo.IR8AR.EA10_AMT +
    dbo.IR8AR.EA11_AMT +
    dbo.IR8AR.EA12_AMT +
    dbo.IR8AR.EA14_AMT +
    dbo.IR8AR.EA15_AMT +
    dbo.IR8AR.EA16_AMT +
    dbo.IR8AR.EA17_AMT +
    dbo.IR8AR.EA18_AMT +
    dbo.IR8AR.EA19_AMT +
    dbo.IR8AR.EA20_AMT +
    dbo.IR8AR.EA21_AMT +
    dbo.IR8AR.EA22_AMT +
    dbo.IR8AR.EA23_AMT +
    dbo.IR8AR.EA26_AMT +
    dbo.IR8AR.EA27_AMT AS TotalTax,

    dbo.IR8AR.EA05_AMT +
    dbo.IR8AR.EA06_AMT +
    dbo.IR8AR.EA07_AMT +
    dbo.IR8AR.EA08_AMT +
    dbo.IR8AR.EA09_AMT +
    dbo.IR8AR.EA10_AMT +
    dbo.IR8AR.EA11_AMT +
    dbo.IR8AR.EA12_AMT +
    dbo.IR8AR.EA14_AMT +
    dbo.IR8AR.EA15_AMT +
    dbo.IR8AR.EA16_AMT AS LIFE_STYLE
FROM
    dbo.IR8AR;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetSectionGAppendix(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO,
    RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    dbo.EMP_PAYITEM_MY.INCOME_TAX_AC_NO,
    dbo.P_HTRX.PERIOD,
    dbo.P_HTRX.CYCLE,
    RTRIM(dbo.ALLOWNCE.TAX_EXEMPT_CODE) AS TAX_EXEMPT_CODE,
    dbo.ALLOWNCE.IS_TAX,
    RTRIM(dbo.TAXEXMP_TBL.[DESCRIPTION]) AS [DESCRIPTION],
    dbo.TAXEXMP_TBL.MAX_EXEMPTION,
    RTRIM(dbo.ALLOWNCE.ALLOW_CODE) AS ALLOW_CODE,
    RTRIM(dbo.ALLOWNCE.[DESC]) AS [DESC],
    ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS TOTAL_AMT
FROM
    dbo.EMPLOYEE
    --INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
    INNER JOIN dbo.EMP_PAYITEM_MY ON dbo.EMPLOYEE.EMP_NO = dbo.EMP_PAYITEM_MY.EMP_NO
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
    INNER JOIN dbo.TAXEXMP_TBL ON dbo.TAXEXMP_TBL.TAX_EXEMPT_CODE = dbo.ALLOWNCE.TAX_EXEMPT_CODE AND dbo.TAXEXMP_TBL.[YEAR] = dbo.ALLOWNCE.[YEAR]
WHERE
    --dbo.EMPSERV.USERID = @LoginUserId AND
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear AND
    dbo.EMPLOYEE.COMPANYCODE = @COMPANYCODE
    " + param["Query"].ToString() + @"
GROUP BY
    dbo.EMPLOYEE.EMP_NO,
    dbo.EMPLOYEE.EMP_NAME,
    dbo.EMP_PAYITEM_MY.INCOME_TAX_AC_NO,
    dbo.P_HTRX.PERIOD,
    dbo.P_HTRX.CYCLE,
    dbo.ALLOWNCE.TAX_EXEMPT_CODE,
    dbo.ALLOWNCE.IS_TAX,
    dbo.TAXEXMP_TBL.[DESCRIPTION],
    dbo.TAXEXMP_TBL.MAX_EXEMPTION,
    dbo.ALLOWNCE.ALLOW_CODE,
    dbo.ALLOWNCE.[DESC]
ORDER BY
    dbo.EMPLOYEE.EMP_NO,
    dbo.ALLOWNCE.TAX_EXEMPT_CODE,
    dbo.P_HTRX.PERIOD,
    dbo.P_HTRX.CYCLE,
    dbo.ALLOWNCE.ALLOW_CODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetTaxExemptionForSectionGAppendix(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.ALLOWNCE.TAX_EXEMPT_CODE) AS TAX_EXEMPT_CODE,
    SUM(dbo.P_HTRX.AMT_EE) AS TOT_AMT
FROM
    dbo.P_HTRX
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
    INNER JOIN dbo.TAXEXMP_TBL ON dbo.TAXEXMP_TBL.TAX_EXEMPT_CODE = dbo.ALLOWNCE.TAX_EXEMPT_CODE
WHERE
    dbo.P_HTRX.EMPCODE = @EMPCODE AND
    dbo.P_HTRX.PERIOD = @Period3 AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear AND
    dbo.ALLOWNCE.IS_PCB = 'T' AND
    dbo.ALLOWNCE.TAX_EXEMPT_CODE = @TAX_EXEMPT_CODE AND
    dbo.ALLOWNCE.ALLOW_CODE = @ALLOW_CODE AND
    dbo.TAXEXMP_TBL.[YEAR] = @LoginYear AND
    dbo.TAXEXMP_TBL.[STATUS] = 'A' AND
    dbo.TAXEXMP_TBL.[TYPE] = 'P'
GROUP BY
    dbo.ALLOWNCE.TAX_EXEMPT_CODE
ORDER BY
    dbo.ALLOWNCE.TAX_EXEMPT_CODE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetTaxExemptionMaxLimitForSectionGAppendix(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.TAXEXMP_TBL.MAX_EXEMPTION
FROM
    dbo.TAXEXMP_TBL
WHERE
    dbo.TAXEXMP_TBL.[YEAR] = @LoginYear AND
    dbo.TAXEXMP_TBL.TAX_EXEMPT_CODE = @TAX_EXEMPT_CODE AND
    dbo.TAXEXMP_TBL.[STATUS] = 'A';

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetTaxExemptionAccumAmtForSectionGAppendix(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    SUM(dbo.P_HTRX.AMT_EE) AS TOTAL_AMT
FROM dbo.P_HTRX
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    dbo.ALLOWNCE.[YEAR] = @LoginYear AND
    dbo.P_HTRX.EMPCODE = @EMPCODE AND
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
    dbo.ALLOWNCE.TAX_EXEMPT_CODE = @TAX_EXEMPT_CODE

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetTaxExemptionFromBenefitInKindDetail(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.EABenefitDetail.EMPCODE) AS EMPCODE,
    RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    RTRIM(dbo.ALLOWNCE.TAX_EXEMPT_CODE) AS TAX_EXEMPT_CODE,
    dbo.ALLOWNCE.IS_TAX,
    RTRIM(dbo.EABenefitDetail.ALLOWANCE_CODE) AS ALLOWANCE_CODE,
    RTRIM(dbo.ALLOWNCE.[DESC]) AS [DESC],
    SUM(dbo.EABenefitDetail.AMOUNT) AS TOTAL_AMT
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EABenefitDetail ON dbo.EABenefitDetail.EMPCODE = dbo.EMPLOYEE.EMP_NO
    INNER JOIN dbo.ALLOWNCE ON dbo.EABenefitDetail.ALLOWANCE_CODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    dbo.EABenefitDetail.ALLOWANCE_CODE = dbo.ALLOWNCE.ALLOW_CODE AND
    dbo.EABenefitDetail.EMPCODE = dbo.EMPLOYEE.EMP_NO AND
    dbo.ALLOWNCE.[YEAR] = @LoginYear AND
    dbo.EABenefitDetail.[YEAR] = @LoginYear AND
    dbo.EMPLOYEE.COMPANYCODE = @COMPANYCODE
GROUP BY
    dbo.EABenefitDetail.EMPCODE,
    dbo.EMPLOYEE.EMP_NAME,
    dbo.ALLOWNCE.TAX_EXEMPT_CODE,
    dbo.ALLOWNCE.IS_TAX,
    dbo.EABenefitDetail.ALLOWANCE_CODE,
    dbo.ALLOWNCE.[DESC];

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }

        public DataTable GetTaxExemptionFromEA25(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.P_HTRX.PERIOD,
    dbo.P_HTRX.CYCLE,
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    RTRIM(dbo.P_HTRX.PAYCODE) AS PAYCODE,
    RTRIM(dbo.ALLOWNCE.[DESC]) AS [DESC],
    dbo.ALLOWNCE.IS_TAX,
    SUM(dbo.P_HTRX.AMT_EE) AS TOTAL_AMT
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE
WHERE
    ALLOWNCE.[YEAR] = @LoginYear AND
    ALLOWNCE.IS_TAX = 25 AND
    dbo.P_HTRX.PERIOD BETWEEN @Period1 AND @Period2 AND
    dbo.EMPLOYEE.COMPANYCODE = @COMPANYCODE
GROUP BY
    dbo.P_HTRX.PERIOD,
    dbo.P_HTRX.CYCLE,
    dbo.P_HTRX.EMPCODE,
    dbo.EMPLOYEE.EMP_NAME,
    dbo.P_HTRX.PAYCODE,
    dbo.ALLOWNCE.[DESC],
    dbo.ALLOWNCE.IS_TAX

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sqlCmd, false, ref dt, param);

            return dt;
        }
    }
}
