/*
 * Builds a per-employee contribution listing for one payroll period and reference number, used as
 * a return file. It joins four sources: each employee's pay-item settings, the company
 * registration number, the pay-history rows, and a per-employee total of the @PayCode amounts.
 * Hire and termination dates are kept only when they fall in @Period. The caller supplies @Period,
 * @PayCode, @CPFREFERENCE and a "Query" entry whose text is appended as-is to the WHERE clause.
 * The rows come back in a DataTable named tableName, ordered by employee name.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// DataAccessObject for SocsoDiskReturn
    /// </summary>
    public  class SocsoDiskReturnDAL
    {        
        /// <summary>
        /// The SQL is not passed through ParamSyntax replacement, so the '@' names stay as written
        /// and the caller's dictionary keys must match them. param must contain a "Query" key, or
        /// the Dictionary indexer throws KeyNotFoundException before anything runs.
        /// </summary>
        public DataTable GetSocsoDiskReturn(DbConnect dbconn, Dictionary<string, Object> param, string tableName = null)
        {
            // Subquery B turns each date into YYYYMM using style 103 (dd/mm/yyyy) and compares
            // that with @Period. Dates outside the period become NULL, so EmploymentDate shows the
            // in-period hire date if there is one, otherwise the in-period termination date,
            // formatted as ddmmyyyy with the slashes removed. PERIOD goes from YYYYMM to MMYYYY.
            // IC uses NEW_IC when it is present, otherwise OLD_IC, with dashes and spaces
            // stripped. TotalSocso adds the absolute employee amounts to the employer amounts,
            // using column expressions from Query.Decrypt when dbconn.IsEncrypt is set. In
            // SocsoStatus the first matching WHEN wins, and only the month of the hire or
            // termination date is compared with @Period.
            string sql = @"SET NOCOUNT ON;

SELECT
    CASE
        WHEN (B.HIRED_DATE IS NULL OR B.HIRED_DATE = '' ) THEN REPLACE(CONVERT(VARCHAR(10), B.TERMINATION_DATE, 103), '/', '')
        WHEN ( B.TERMINATION_DATE IS NULL OR B.TERMINATION_DATE = '' ) THEN REPLACE(CONVERT(VARCHAR(10), B.HIRED_DATE, 103), '/', '')
        WHEN ( B.HIRED_DATE <> '' AND B.TERMINATION_DATE <> '' ) THEN REPLACE(CONVERT(VARCHAR(10), B.HIRED_DATE, 103), '/', '')
    END AS EmploymentDate,
    EMPLOYEE.EMP_NO,
    UPPER(EMPLOYEE.EMP_NAME) AS EMP_NAME,
    SUBSTRING(P.PERIOD, 5, 2) + SUBSTRING(P.PERIOD, 1, 4) AS PERIOD,
    CASE
        WHEN (EMPLOYEE.NEW_IC IS NOT NULL AND EMPLOYEE.NEW_IC <> '') THEN REPLACE(REPLACE(EMPLOYEE.NEW_IC, '-', ''), ' ', '')
        WHEN (EMPLOYEE.NEW_IC IS NULL OR EMPLOYEE.NEW_IC = '') THEN REPLACE(REPLACE(EMPLOYEE.OLD_IC, '-', ''), ' ', '')
        WHEN (EMPLOYEE.OLD_IC IS NULL OR EMPLOYEE.OLD_IC = '') THEN REPLACE(REPLACE(EMPLOYEE.NEW_IC, '-', ''), ' ', '')
    END AS IC,
    REPLACE(EMPLOYEE.SOCSO_AC_NO, ' ', '')  AS SOCSO_AC_NO,
    REPLACE(P.CPFREFERENCE, ' ', '') AS CPFREFERENCE,
    A.TotalSocso, RTRIM(EMP_PAYITEM_MY.ER_SOCSO_AC_NO) AS ER_SOCSO_AC_NO, REPLACE(REPLACE(RTRIM(Companies.RegistrationNumber), '-', ''), ' ', '') AS RegistrationNumber,

    CASE
        WHEN (EMP_PAYITEM_MY.IS_CHG_SOCSO = '1') AND (MONTH(EMPLOYEE.HIRED_DATE) = SUBSTRING(@Period, 5, 2)) THEN 'B'
        WHEN (MONTH(EMPLOYEE.TERMINATION_DATE) = SUBSTRING(@Period, 5, 2)) THEN 'H'
        WHEN EMP_PAYITEM_MY.IS_CHG_SOCSO = '2' THEN 'M'
        WHEN EMP_PAYITEM_MY.IS_CHG_SOCSO = '3' THEN 'S'
        WHEN EMP_PAYITEM_MY.IS_CHG_SOCSO = '4' THEN 'T'
        ELSE ''
    END AS SocsoStatus

FROM
    dbo.EMPLOYEE
    INNER JOIN EMP_PAYITEM_MY ON EMPLOYEE.EMP_NO = EMP_PAYITEM_MY.EMP_NO
    INNER JOIN Companies ON EMPLOYEE.COMPANY_CODE = Companies.CompanyCode
    INNER JOIN dbo.P_HTRX AS P ON EMPLOYEE.EMP_NO = P.EMPCODE
    INNER JOIN
    (
        SELECT
            EMPCODE,
            SUM(ABS(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + ")) + SUM(" + Query.Decrypt("AMT_ER", dbconn.IsEncrypt) + @") AS TotalSocso
        FROM
            dbo.P_HTRX
        WHERE
            PAYCODE = @PayCode
            AND PERIOD = @Period
        GROUP BY
            EMPCODE
    ) AS A ON EMPLOYEE.EMP_NO = A.EMPCODE
    INNER JOIN
    (
        SELECT
            EMP_NO,
            CASE WHEN SUBSTRING(CONVERT(VARCHAR(10), HIRED_DATE, 103), 7, 4) + SUBSTRING(CONVERT(VARCHAR(10), HIRED_DATE, 103), 4, 2) = @Period THEN HIRED_DATE END AS HIRED_DATE,
            CASE WHEN SUBSTRING(CONVERT(VARCHAR(10), TERMINATION_DATE, 103), 7, 4) + SUBSTRING(CONVERT(VARCHAR(10), TERMINATION_DATE, 103), 4, 2) = @Period THEN TERMINATION_DATE END AS TERMINATION_DATE
        FROM
            dbo.EMPLOYEE
    ) AS B ON EMPLOYEE.EMP_NO = B.EMP_NO
WHERE
    P.PERIOD = @Period AND P.CPFREFERENCE = @CPFREFERENCE AND TotalSocso <> 0
" + param["Query"].ToString() + @"
GROUP BY
    EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME, P.PERIOD, EMPLOYEE.NEW_IC, EMPLOYEE.OLD_IC, EMPLOYEE.SOCSO_AC_NO, P.CPFREFERENCE, A.TotalSocso, B.HIRED_DATE, B.TERMINATION_DATE, EMP_PAYITEM_MY.ER_SOCSO_AC_NO, Companies.RegistrationNumber, EMP_PAYITEM_MY.IS_CHG_SOCSO, EMPLOYEE.HIRED_DATE, EMPLOYEE.TERMINATION_DATE
ORDER BY
    EMPLOYEE.EMP_NAME;

SET NOCOUNT OFF;";

            DataTable dtSocsoDiskReturn = new DataTable(tableName);
            // false is passed where the other DAL methods pass dbconn.dbTrans.
            dbconn.FillTable(sql, false, ref dtSocsoDiskReturn, param);
            return dtSocsoDiskReturn;
        }

        
    }
}
