/*
 * Reads one period's tax-deduction figures for a company cycle into DataTables: a per-employee
 * list, a one-row set of counts and totals, and a per-employee detail set. Each method builds a
 * SET NOCOUNT batch. The batch joins EMPLOYEE to two per-employee sums from P_HTRX, one for the
 * PCB and CP39 codes together and one for CP38 alone. It leaves out rows whose TRIAL_RUN is 'T',
 * filters on company cycle and last payment date, and appends the caller's Query text.
 * dbconn.FillTable runs it, with param supplying the @-named values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class CP39FormDAL
    {
        public DataTable Get(DbConnect dbconn, Dictionary<String, Object> param)
        {
            // SortBy feeds both ROW_NUMBER and the final ORDER BY, so RowNo runs 1, 2, 3 in the
            // order the rows come back. Sums pass through Query.Decrypt with dbconn.IsEncrypt and
            // are shown with ABS, so a stored total of -250 reads 250. An employee stays if last
            // payment is in the date range, is NULL or 1900-01-01, or falls in a year after @Year,
            // and at least one of the two sums is non-zero.
            string SQL = @"SET NOCOUNT ON;

SELECT
    ROW_NUMBER() OVER (ORDER BY " + param["SortBy"].ToString() + @") [RowNo], RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO, RTRIM(EMP_NAME) AS EMP_NAME, ISNULL(RTRIM(dbo.EMPLOYEE.NEW_IC), '') AS NEW_IC,
    ISNULL(RTRIM(dbo.EMPLOYEE.OLD_IC), '') AS OLD_IC, ISNULL(RTRIM(dbo.EMP_PAYITEM_MY.SOCSO_AC_NO), '') AS SOCSO_AC_NO, HIRED_DATE, TERMINATION_DATE, ISNULL(dbo.EMPLOYEE.SEX, '') AS SEX,
    ISNULL(dbo.EMPLOYEE.MARITAL_STATUS, '') AS MARITAL_STATUS, ISNULL(RTRIM(dbo.EMPLOYEE.PASSPORT_NO), '') AS PASSPORT_NO,
    ISNULL(ABS(tblPCB.AMT_EE), 0) AS PCB, ISNULL(ABS(tblCP38.AMT_EE), 0) AS CP38,
    ISNULL(RTRIM(dbo.EMP_PAYITEM_MY.INCOME_TAX_AC_NO), '') AS INCOME_TAX_AC_NO,

CASE
    WHEN @IsHideWage = 'Y' THEN 'H'
    WHEN @IsHideWage = 'N' THEN ''
    WHEN @IsHideWage = 'Q' THEN
        CASE
            WHEN dbo.EMPLOYEE.EMP_NO IN (SELECT EMP_NO FROM dbo.EMPLOYEE WHERE 1=1 " + param["WQuery"].ToString() + @") THEN 'H' ELSE ''
        END
END AS HideWage

FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMP_PAYITEM_MY ON EMPLOYEE.EMP_NO = EMP_PAYITEM_MY.EMP_NO 
    LEFT JOIN
    (
        SELECT EMPCODE, SUM(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @") AS AMT_EE FROM dbo.P_HTRX WHERE PERIOD = @Period AND PAYCODE IN ('PCB', 'CP39') AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
    ) AS tblPCB ON dbo.EMPLOYEE.EMP_NO = tblPCB.EMPCODE
    LEFT JOIN
    (
        SELECT EMPCODE, SUM(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @") AS AMT_EE FROM dbo.P_HTRX WHERE PERIOD = @Period AND PAYCODE = 'CP38' AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
    ) AS tblCP38 ON dbo.EMPLOYEE.EMP_NO = tblCP38.EMPCODE
WHERE
    COMPANYCODE IN (SELECT * FROM dbo.GetCycle (@CompanyCode)) AND
    ((dbo.EMPLOYEE.LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate) OR (dbo.EMPLOYEE.LAST_PAYMENT_DATE IS NULL OR dbo.EMPLOYEE.LAST_PAYMENT_DATE = '1900-01-01') OR (@Year <YEAR(dbo.EMPLOYEE.LAST_PAYMENT_DATE))) AND
    ((tblPCB.AMT_EE <> 0 OR tblCP38.AMT_EE <> 0) AND (tblPCB.AMT_EE IS NOT NULL OR tblCP38.AMT_EE IS NOT NULL) AND (tblPCB.AMT_EE <> '' OR tblCP38.AMT_EE <> ''))
    " + param["Query"].ToString() + @"
ORDER BY
    " + param["SortBy"].ToString() + @";

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(SQL, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// Returns a single aggregate row. COUNT over a LEFT JOIN column counts only employees who
        /// matched a sum, so an employee with only CP38 adds 1 to CP38Count and 0 to PCBCount. Here
        /// the subqueries drop NULL and zero amounts themselves, and ABS is applied to the grand
        /// total: sums of -100 and -50 give PCBAmount 150. Only the Query key is read from param.
        /// </summary>
        public DataTable GetCP39DisketteHeader(DbConnect dbconn, Dictionary<String, Object> param)
        {
            // The WHERE has no amount test, so employees with no sum pass but add nothing to
            // counts or totals.
            string SQL = @"SET NOCOUNT ON;

SELECT
    ISNULL(COUNT(tblPCB.EMPCODE), 0) AS PCBCount, ISNULL(ABS(SUM(tblPCB.AMT_EE)), 0) AS PCBAmount, ISNULL(COUNT(tblCP38.EMPCODE), 0) AS CP38Count, ISNULL(ABS(SUM(tblCP38.AMT_EE)), 0) AS CP38Amount
FROM
    dbo.EMPLOYEE
    LEFT JOIN
    (
        SELECT EMPCODE, SUM(AMT_EE) AS AMT_EE FROM dbo.P_HTRX WHERE PERIOD = @Period AND PAYCODE IN ('PCB', 'CP39') AND (AMT_EE IS NOT NULL AND AMT_EE <> 0) AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
    ) AS tblPCB ON dbo.EMPLOYEE.EMP_NO = tblPCB.EMPCODE
    LEFT JOIN
    (
        SELECT EMPCODE, SUM(AMT_EE) AS AMT_EE FROM dbo.P_HTRX WHERE PERIOD = @Period AND PAYCODE = 'CP38' AND (AMT_EE IS NOT NULL AND AMT_EE <> 0) AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
    ) AS tblCP38 ON dbo.EMPLOYEE.EMP_NO = tblCP38.EMPCODE
WHERE
    dbo.EMPLOYEE.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@CompanyCode)) AND
    ((dbo.EMPLOYEE.LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate) OR (dbo.EMPLOYEE.LAST_PAYMENT_DATE IS NULL OR dbo.EMPLOYEE.LAST_PAYMENT_DATE = '1900-01-01') OR (@Year <YEAR(dbo.EMPLOYEE.LAST_PAYMENT_DATE)))
    " + param["Query"].ToString() + @"

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(SQL, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// Gives the same employees as Get, sorted by name rather than by SortBy, and without RowNo
        /// or HideWage. ABS is applied to each employee's own sum. METHOD comes from the CODE row
        /// of CATEGORY 'NAT' that matches NATIONAL_CODE, and is empty when none matches.
        /// </summary>
        public DataTable GetCP39DisketteDetail(DbConnect dbconn, Dictionary<String, Object> param)
        {
            string SQL = @"SET NOCOUNT ON;

SELECT
    RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO, RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME, ISNULL(RTRIM(dbo.EMPLOYEE.NEW_IC), '') AS NEW_IC,
    ISNULL(RTRIM(dbo.EMPLOYEE.OLD_IC), '') AS OLD_IC, ISNULL(RTRIM(dbo.EMPLOYEE.PASSPORT_NO), '') AS PASSPORT_NO,
    ISNULL(RTRIM(tblCode.METHOD), '') AS METHOD, ISNULL(RTRIM(dbo.EMP_PAYITEM_MY.INCOME_TAX_AC_NO), '') AS INCOME_TAX_AC_NO,
    ISNULL(ABS(tblPCB.AMT_EE), 0) AS PCBAmount, ISNULL(ABS(tblCP38.AMT_EE), 0) AS CP38Amount,
    ISNULL(RTRIM(dbo.EMP_PAYITEM_MY.INCOME_TAX_AC_NO), '') AS INCOME_TAX_AC_NO
FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.EMP_PAYITEM_MY ON EMPLOYEE.EMP_NO = EMP_PAYITEM_MY.EMP_NO 
    LEFT JOIN
    (
        SELECT EMPCODE, SUM(AMT_EE) AS AMT_EE FROM dbo.P_HTRX WHERE PERIOD = @Period AND PAYCODE IN ('PCB', 'CP39') AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
    ) AS tblPCB ON dbo.EMPLOYEE.EMP_NO = tblPCB.EMPCODE
    LEFT JOIN
    (
        SELECT EMPCODE, SUM(AMT_EE) AS AMT_EE FROM dbo.P_HTRX WHERE PERIOD = @Period AND PAYCODE = 'CP38' AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
    ) AS tblCP38 ON dbo.EMPLOYEE.EMP_NO = tblCP38.EMPCODE
    LEFT JOIN
    (
        SELECT CODE, METHOD FROM [CODE] WHERE CATEGORY = 'NAT'
    ) AS tblCode ON dbo.EMPLOYEE.NATIONAL_CODE = tblCode.CODE
WHERE
    dbo.EMPLOYEE.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@CompanyCode)) AND
    ((dbo.EMPLOYEE.LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate) OR (dbo.EMPLOYEE.LAST_PAYMENT_DATE IS NULL OR dbo.EMPLOYEE.LAST_PAYMENT_DATE = '1900-01-01') OR (@Year <YEAR(dbo.EMPLOYEE.LAST_PAYMENT_DATE))) AND
    ((tblPCB.AMT_EE <> 0 OR tblCP38.AMT_EE <> 0) AND (tblPCB.AMT_EE IS NOT NULL OR tblCP38.AMT_EE IS NOT NULL) AND (tblPCB.AMT_EE <> '' OR tblCP38.AMT_EE <> ''))
    " + param["Query"].ToString() + @"
ORDER BY
    dbo.EMPLOYEE.EMP_NAME

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(SQL, false, ref dt, param);
            return dt;
        }
    }
}
