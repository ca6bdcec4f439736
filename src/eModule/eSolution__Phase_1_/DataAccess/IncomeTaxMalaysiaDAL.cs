/*
 * Reads income-tax calculation rows for payroll reports from SQL Server. Each public method builds
 * one SELECT that joins dbo.EMPLOYEE to dbo.TAXCAL_F on EMP_NO = EMPCODE and keeps only STATUS 'A'
 * rows for an employee range, a company-code set and one or more periods. It then fills a new
 * DataTable through DbConnect.FillTable. All methods read three text fragments from the caller's
 * dictionary (WQuery, Query and SortBy), paste them into the query, and pass the same dictionary
 * to FillTable with the finished text. The class keeps no state, so the methods can be called in
 * any order.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Has no fields. Each method uses the DbConnect the caller passes in, never disposes it, and
    /// returns a DataTable created for that call.
    /// </summary>
    public class IncomeTaxMalaysiaDAL
    {
        #region GetIncomeTaxSummaryMonthly
        public DataTable GetIncomeTaxSummary(DbConnect dbconn, Dictionary<string, object> param,
            string tableName = null)
        {
            // The table is named from the optional tableName. FillTable receives it by reference
            // and loads the result columns into it.
            DataTable dt = new DataTable(tableName);

            // The employee filter keeps a row if LAST_PAYMENT_DATE falls between @StartDate and
            // @EndDate, is null, equals the fixed date literal, or has a year later than @Year.
            // HideWage gives 'H' to every row for 'Y', '' for 'N', and for 'Q' gives 'H' only to
            // employees matched by WQuery. Any other @IsHideWage value yields NULL, because the
            // CASE has no ELSE. WQuery follows WHERE 1=1 and Query follows the STATUS test, so
            // each must be empty or start with AND. SortBy must be a non-empty ORDER BY list.
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    dbo.EMPLOYEE.EMP_NO, dbo.EMPLOYEE.EMP_NAME,
    dbo.TAXCAL_F.TAX_CATEGORY, dbo.TAXCAL_F.PERIOD, dbo.TAXCAL_F.TAX_TYPE, dbo.TAXCAL_F.TAX_WAGE, dbo.TAXCAL_F.F_D, dbo.TAXCAL_F.F_DU, dbo.TAXCAL_F.F_S, dbo.TAXCAL_F.F_SU,
    dbo.TAXCAL_F.F_C, dbo.TAXCAL_F.F_P, dbo.TAXCAL_F.F_M, dbo.TAXCAL_F.F_R, dbo.TAXCAL_F.F_B, dbo.TAXCAL_F.F_Z, dbo.TAXCAL_F.F_X, dbo.TAXCAL_F.F_N,
    dbo.TAXCAL_F.GROSS_TAX_AMT, dbo.TAXCAL_F.CUR_ZAKAT_AMT, dbo.TAXCAL_F.NETT_TAX_AMT,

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
    INNER JOIN dbo.TAXCAL_F ON dbo.EMPLOYEE.EMP_NO = dbo.TAXCAL_F.EMPCODE
WHERE
    ((dbo.EMPLOYEE.LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate) OR (dbo.EMPLOYEE.LAST_PAYMENT_DATE IS NULL OR dbo.EMPLOYEE.LAST_PAYMENT_DATE = '1900-01-01') OR (@Year <YEAR(dbo.EMPLOYEE.LAST_PAYMENT_DATE))) AND
    dbo.EMPLOYEE.EMP_NO BETWEEN @EmpFrom AND @EmpTo AND
    dbo.EMPLOYEE.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@COMPANYCODE)) AND
    dbo.TAXCAL_F.PERIOD = @Period AND 
    dbo.TAXCAL_F.[STATUS] = 'A' 

    " + param["Query"].ToString() + @"
ORDER BY
    " + param["SortBy"].ToString() + @";

SET NOCOUNT OFF;";

            // dt goes by reference, so the method returns whatever table FillTable leaves in the
            // variable.
            dbconn.FillTable(sqlCmd, false, ref dt, param);
            // With no matching rows, the result is whatever FillTable produced for an empty result
            // set.
            return dt;
        }
        #endregion

        #region GetIncomeTaxCalculation
        public DataTable GetIncomeTaxCalculation(DbConnect dbconn, Dictionary<string, object> param,
            string tableName = null)
        {
            // Named from tableName and filled by reference below.
            DataTable dt = new DataTable(tableName);

            // RowNo restarts at 1 for each distinct value of the SortBy expression and then counts
            // by PERIOD. For example, with Y=5000, K=550, Y1=K1=0, Y2=5000, K2=550, N=11, YT=KT=0
            // and D=9000 with the other reductions 0, P = 4450 + 0 + 4450×11 + 0 − 9000 = 44400.
            // Current divides by F_N + 1, so F_N = 0 divides by 1. With P=44400, M=35000, R=8,
            // B=600 and Z=X=0, Current = (9400×0.08 + 600)/12 ≈ 112.67. The text columns format
            // amounts as '#,0.00' and counts as '#0'.
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    ROW_NUMBER() OVER (PARTITION BY QUOTENAME(" + param["SortBy"] + ") ORDER BY QUOTENAME(" + param["SortBy"] + @"), PERIOD) AS [RowNo],
    dbo.TAXCAL_F.[STATUS], dbo.TAXCAL_F.[DESCRIPTION], RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO, RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    dbo.TAXCAL_F.PERIOD, dbo.TAXCAL_F.CYCLE, dbo.TAXCAL_F.TAX_TYPE, dbo.TAXCAL_F.TAX_WAGE, dbo.TAXCAL_F.EPF_RELIEF, dbo.TAXCAL_F.TP1_RELIEF, dbo.TAXCAL_F.CUR_RELIEF,
    RTRIM(dbo.TAXCAL_F.TAX_CATEGORY) AS TAX_CATEGORY, dbo.TAXCAL_F.F_Y, dbo.TAXCAL_F.F_K, dbo.TAXCAL_F.F_Y1, dbo.TAXCAL_F.F_K1, dbo.TAXCAL_F.F_Y2, dbo.TAXCAL_F.F_K2, dbo.TAXCAL_F.F_YT, dbo.TAXCAL_F.F_KT,
    dbo.TAXCAL_F.F_N, dbo.TAXCAL_F.F_D, dbo.TAXCAL_F.F_S, dbo.TAXCAL_F.F_DU, dbo.TAXCAL_F.F_SU, dbo.TAXCAL_F.F_C, dbo.TAXCAL_F.F_ELP, dbo.TAXCAL_F.F_LP1, dbo.TAXCAL_F.F_P,
    dbo.TAXCAL_F.F_M, dbo.TAXCAL_F.F_R, dbo.TAXCAL_F.F_B, dbo.TAXCAL_F.F_Z, dbo.TAXCAL_F.F_X, dbo.TAXCAL_F.GROSS_TAX_AMT, dbo.TAXCAL_F.CUR_ZAKAT_AMT, dbo.TAXCAL_F.NETT_TAX_AMT,
    dbo.TAXCAL_F.F_Y - dbo.TAXCAL_F.F_K AS TotalE, dbo.TAXCAL_F.F_N + 1 AS NPlus1,
    ((dbo.TAXCAL_F.F_Y - dbo.TAXCAL_F.F_K) + (dbo.TAXCAL_F.F_Y1 - dbo.TAXCAL_F.F_K1) + ((dbo.TAXCAL_F.F_Y2 - dbo.TAXCAL_F.F_K2) * dbo.TAXCAL_F.F_N) + (dbo.TAXCAL_F.F_YT - dbo.TAXCAL_F.F_KT)) -
    (dbo.TAXCAL_F.F_D + dbo.TAXCAL_F.F_S + dbo.TAXCAL_F.F_DU + dbo.TAXCAL_F.F_SU + dbo.TAXCAL_F.F_C + dbo.TAXCAL_F.F_ELP + dbo.TAXCAL_F.F_LP1) AS P,
    '[ ( ' + FORMAT(F_Y, '#,0.00') + ' - ' + FORMAT(F_K, '#,0.00') + ' ) + ( ' + FORMAT(F_Y1, '#,0.00') + ' - ' + FORMAT(F_K1, '#,0.00') + ' ) ' + ' + [ ( ' + FORMAT(F_Y2, '#,0.00') + ' - ' + FORMAT(F_K2, '#,0.00') + ' ) x ' + FORMAT(F_N, '#0') + ' ] +' AS PText1,
    '( ' + FORMAT(dbo.TAXCAL_F.F_YT, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_KT, '#,0.00') + ' ) ] - [ ' + FORMAT(dbo.TAXCAL_F.F_D, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_S, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_DU, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_SU, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_C, '#,0.00') + ' + ( ' + FORMAT(dbo.TAXCAL_F.F_ELP, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_LP1, '#,0.00') + ' ) ]'  AS PText2,

    -- To avoid ""Divided by zero error""
    CASE
        WHEN dbo.TAXCAL_F.F_N = 0 THEN
            ((dbo.TAXCAL_F.F_P - dbo.TAXCAL_F.F_M) * (dbo.TAXCAL_F.F_R / 100) + (dbo.TAXCAL_F.F_B) - (dbo.TAXCAL_F.F_Z + dbo.TAXCAL_F.F_X)) / (0 + 1)
        ELSE
            ((dbo.TAXCAL_F.F_P - dbo.TAXCAL_F.F_M) * (dbo.TAXCAL_F.F_R / 100) + (dbo.TAXCAL_F.F_B) - (dbo.TAXCAL_F.F_Z + dbo.TAXCAL_F.F_X)) / (dbo.TAXCAL_F.F_N + 1)
    END AS [Current],

    -- This is original
    --((dbo.TAXCAL_F.F_P - dbo.TAXCAL_F.F_M) * dbo.TAXCAL_F.F_R + (dbo.TAXCAL_F.F_B)) - (((dbo.TAXCAL_F.F_Z + dbo.TAXCAL_F.F_X) / dbo.TAXCAL_F.F_N) + 1) AS [Current],

    '[ ( ' + FORMAT(dbo.TAXCAL_F.F_P, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_M, '#,0.00') + ' ) x ' + FORMAT(dbo.TAXCAL_F.F_R / 100, '#,0.00') + ' + ' + '( ' + FORMAT(dbo.TAXCAL_F.F_B, '#,0.00') + ' ) - ( ' + FORMAT(dbo.TAXCAL_F.F_Z, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_X, '#,0.00') + ' ) ] / ( ' + FORMAT(dbo.TAXCAL_F.F_N, '#0') + ' + ' + '1 )' AS CurrentText,
    ((F_P - F_M) * (F_R / 100) + (F_B) - (F_Z + F_X)) / (F_N + 1) AS CurrentValue,
    dbo.TAXCAL_F.GROSS_TAX_AMT - dbo.TAXCAL_F.CUR_ZAKAT_AMT AS NetMTD, dbo.TAXCAL_F.NETT_TAX_AMT, dbo.TAXCAL_F.TAX_YEAR_AMT,
    'Current Month MTD - ( ' + FORMAT(0, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.CUR_ZAKAT_AMT, '#,0.00') + ' )' AS NetMTDText,

    CASE
        WHEN dbo.TAXCAL_F.TAX_TYPE = 'N' THEN dbo.TAXCAL_F.NETT_TAX_AMT
        WHEN dbo.TAXCAL_F.TAX_TYPE = 'X' THEN dbo.TAXCAL_F.TAX_YEAR_AMT
    END AS MTD,

    CASE
        WHEN dbo.TAXCAL_F.TAX_TYPE = 'X' THEN FORMAT(dbo.TAXCAL_F.F_X, '#,0.00') + ' + [(' + FORMAT(dbo.TAXCAL_F.GROSS_TAX_AMT, '#,0.00') + ' x (' + FORMAT(dbo.TAXCAL_F.F_N, '#,0.00') + ' + 1)]'
        ELSE ''
    END AS MTDText,

    CASE
        WHEN dbo.TAXCAL_F.TAX_TYPE = 'X' THEN '( ' + FORMAT(dbo.TAXCAL_F.F_X, '#,0.00') + ' ) + [ ' + FORMAT(dbo.TAXCAL_F.GROSS_TAX_AMT, '#,0.00') + ' x ( ' + FORMAT(dbo.TAXCAL_F.F_N, '#0') + ' + 1 ) ]'
        ELSE ''
    END AS MTDBText,

    CASE
        WHEN dbo.TAXCAL_F.TAX_TYPE = 'X' THEN
            dbo.TAXCAL_F.F_X + (dbo.TAXCAL_F.GROSS_TAX_AMT * (dbo.TAXCAL_F.F_N + 1))
        ELSE
            0
    END AS MTDBValue,

    '[(' + FORMAT(dbo.TAXCAL_F.F_Y, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_K, '#,0.00') + ') + (' + FORMAT(dbo.TAXCAL_F.F_Y1, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_K1, '#,0.00') + ') + [(' + FORMAT(dbo.TAXCAL_F.F_Y2, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_K2, '#,0.00') + ') x ' + FORMAT(dbo.TAXCAL_F.F_N, '#0') + '] +' AS CSText1,
    '(' + FORMAT(dbo.TAXCAL_F.F_YT, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_KT, '#,0.00') + ')] - (' + FORMAT(dbo.TAXCAL_F.F_D, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_S, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_DU, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_SU, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_C, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_ELP, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_LP1, '#,0.00') + ')]' AS CSText2,
    '(' + FORMAT(dbo.TAXCAL_F.F_P, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_M, '#,0.00') + ') x ' + FORMAT(dbo.TAXCAL_F.F_R, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_B, '#,0.00') AS CSText3,
    '' AS MTD4CText, 0.00 AS MTD4CValue, '' AS MTD5Text, 0.00 AS MTD5Value, 0.00 AS MTDCurrent, 0.00 AS MTDAdditional,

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
    INNER JOIN dbo.TAXCAL_F ON dbo.EMPLOYEE.EMP_NO = dbo.TAXCAL_F.EMPCODE
WHERE
    ((dbo.EMPLOYEE.LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate) OR (dbo.EMPLOYEE.LAST_PAYMENT_DATE IS NULL OR dbo.EMPLOYEE.LAST_PAYMENT_DATE = '1900-01-01') OR (@Year <YEAR(dbo.EMPLOYEE.LAST_PAYMENT_DATE))) AND
    dbo.EMPLOYEE.EMP_NO BETWEEN @EmpFrom AND @EmpTo AND
    dbo.TAXCAL_F.PERIOD IN (SELECT * FROM dbo.GetCycle(@Period)) AND
    dbo.EMPLOYEE.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@COMPANYCODE)) AND
    dbo.TAXCAL_F.[STATUS] = 'A' 

    " + param["Query"].ToString() + @"
ORDER BY
    " + param["SortBy"].ToString() + @";

SET NOCOUNT OFF;";

            // Same hand-off as in the other methods: the query text and the full dictionary go to
            // FillTable together.
            dbconn.FillTable(sqlCmd, false, ref dt, param);
            // For TAX_TYPE values other than 'N' or 'X', MTD comes back NULL, and MTDText,
            // MTDBText and MTDBValue come back as '', '' and 0. MTDBValue for 'X' is F_X +
            // GROSS×(F_N+1). For example, with 1000, 112.67 and 11 it is 2352.04. The MTD4C, MTD5,
            // MTDCurrent and MTDAdditional columns always hold constant empty or zero values here.
            return dt;
        }
        #endregion

        #region GetIncomeTaxDetailCalculation
        public DataTable GetIncomeTaxDetailCalculation(DbConnect dbconn, Dictionary<string, object> param,
            string tableName = null)
        {
            // Named from tableName and handed to FillTable by reference.
            DataTable dt = new DataTable(tableName);

            // K2Value is (6000 − (K + K1 + KT)) / N, with N = 0 divided by 1. For example, K=550,
            // K1=KT=0 and N=11 give 5450/11 ≈ 495.45. PCBValue has the same formula as Current
            // above, but its divisor F_N + 1 has no guard. PCBValueBefore and PCBValueAfter cast
            // that value to 4 and 2 decimals, for example 112.6667 and 112.67. Step3PCBValue
            // multiplies by F_R before dividing by 100. For example, (9400×8)/100 + 600 = 1352.00.
            // Each scalar subquery on the 'X' row must return at most one row per employee and
            // @Period, or the query fails. NetMTDValue, Step4Text, Step4Value and
            // Gross_Yearly_PCB_BonusTempNormal use the 'X' row when one exists and otherwise use
            // this row or zero. Only the output F_Z column turns a null F_Z into 0; the
            // expressions above use the stored F_Z. Gross_Yearly_PCB_Difference is always 0.
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    '[ [ 6,000.00 - ( ' + FORMAT(dbo.TAXCAL_F.F_K, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_K1, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_KT, '#,0.00') + ' ) ] / ' + FORMAT(dbo.TAXCAL_F.F_N, '#0') AS K2Text,

    -- To avoid ""Divided by zero error""
    CASE
        WHEN dbo.TAXCAL_F.F_N = 0 THEN
            (6000 - (dbo.TAXCAL_F.F_K + dbo.TAXCAL_F.F_K1 + dbo.TAXCAL_F.F_KT)) / 1
        ELSE
            (6000 - (dbo.TAXCAL_F.F_K + dbo.TAXCAL_F.F_K1 + dbo.TAXCAL_F.F_KT)) / dbo.TAXCAL_F.F_N
    END AS K2Value,

    -- This is original
    --(6000 - (dbo.TAXCAL_F.F_K + dbo.TAXCAL_F.F_K1 + dbo.TAXCAL_F.F_KT)) / dbo.TAXCAL_F.F_N AS K2Value,
    FORMAT(dbo.TAXCAL_F.F_K, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_K1, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_K2, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_KT, '#,0.00') AS K2WhereText,
    dbo.TAXCAL_F.F_K + dbo.TAXCAL_F.F_K1 + dbo.TAXCAL_F.F_K2 + dbo.TAXCAL_F.F_KT AS K2WhereValue,
    '[ ( ' + FORMAT(dbo.TAXCAL_F.F_Y, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_K, '#,0.00')  + ') + (' + FORMAT(dbo.TAXCAL_F.F_Y1, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_K1, '#,0.00') + ') + [ ( ' + FORMAT(dbo.TAXCAL_F.F_Y2, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_K2, '#,0.00')  + ') x ' + FORMAT(dbo.TAXCAL_F.F_N, '#0') + ' ] + ( ' +  FORMAT(dbo.TAXCAL_F.F_YT, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_KT, '#,0.00') + ' ) ] - ' AS PText1,
    '[ ' + FORMAT(dbo.TAXCAL_F.F_D, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_S, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_DU, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_SU, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_C, '#,0.00') + ' + ( ' + FORMAT(dbo.TAXCAL_F.F_ELP, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_LP1, '#,0.00') + ' ) ]' AS PText2,
    ((dbo.TAXCAL_F.F_Y - dbo.TAXCAL_F.F_K) + (dbo.TAXCAL_F.F_Y1 - dbo.TAXCAL_F.F_K1) + ((dbo.TAXCAL_F.F_Y2 - dbo.TAXCAL_F.F_K2) * dbo.TAXCAL_F.F_N) + (dbo.TAXCAL_F.F_YT - dbo.TAXCAL_F.F_KT)) - (dbo.TAXCAL_F.F_D + dbo.TAXCAL_F.F_S + dbo.TAXCAL_F.F_DU + dbo.TAXCAL_F.F_SU + dbo.TAXCAL_F.F_C + (dbo.TAXCAL_F.F_ELP + dbo.TAXCAL_F.F_LP1)) AS PValue,
    '[ ( ' + FORMAT(dbo.TAXCAL_F.F_P, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_M, '#,0.00') + ' ) x ' + FORMAT(dbo.TAXCAL_F.F_R, '#0') + '% + ( ' + FORMAT(dbo.TAXCAL_F.F_B, '#,0.00') + ' ) ] - ( ' + FORMAT(dbo.TAXCAL_F.F_Z, '#,0.00') + ' + ' + FORMAT(dbo.TAXCAL_F.F_X, '#,0.00') + ' )' AS PCBUpperText,
    F_N + 1 AS PCBLowerText,
    NEGATIVE_KT, NEGATIVE_YT,
    (((dbo.TAXCAL_F.F_P - dbo.TAXCAL_F.F_M) * (dbo.TAXCAL_F.F_R / 100) + (dbo.TAXCAL_F.F_B)) - (dbo.TAXCAL_F.F_Z + dbo.TAXCAL_F.F_X)) / (dbo.TAXCAL_F.F_N + 1) AS PCBValue,
    CAST((((dbo.TAXCAL_F.F_P - dbo.TAXCAL_F.F_M) * (dbo.TAXCAL_F.F_R / 100) + (dbo.TAXCAL_F.F_B)) - (dbo.TAXCAL_F.F_Z + dbo.TAXCAL_F.F_X)) / (dbo.TAXCAL_F.F_N + 1) AS DECIMAL(18, 4)) AS PCBValueBefore,
    CAST((((dbo.TAXCAL_F.F_P - dbo.TAXCAL_F.F_M) * (dbo.TAXCAL_F.F_R / 100) + (dbo.TAXCAL_F.F_B)) - (dbo.TAXCAL_F.F_Z + dbo.TAXCAL_F.F_X)) / (dbo.TAXCAL_F.F_N + 1) AS DECIMAL(18, 2)) AS PCBValueAfter,
    FORMAT(dbo.TAXCAL_F.GROSS_TAX_AMT, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.CUR_ZAKAT_AMT, '#,0.00') AS NetMTDText,

    CASE
        WHEN EXISTS(SELECT 1 FROM dbo.TAXCAL_F WHERE PERIOD=@Period AND EMPCODE=dbo.EMPLOYEE.EMP_NO AND TAX_TYPE='X') THEN
            (SELECT dbo.TAXCAL_F.GROSS_TAX_AMT - dbo.TAXCAL_F.CUR_ZAKAT_AMT FROM dbo.TAXCAL_F WHERE PERIOD=@Period AND EMPCODE=dbo.EMPLOYEE.EMP_NO AND TAX_TYPE='X') --AS NetMTDValue,
        ELSE
            dbo.TAXCAL_F.GROSS_TAX_AMT - dbo.TAXCAL_F.CUR_ZAKAT_AMT
    END AS NetMTDValue,

    '( ' + FORMAT(dbo.TAXCAL_F.F_X, '#,0.00') + ' ) + [ ' + FORMAT(dbo.TAXCAL_F.GROSS_TAX_AMT, '#,0.00') + ' x ( ' + FORMAT(dbo.TAXCAL_F.F_N, '#0') + ' + 1 ) ]' AS PCBDText,
    CAST(dbo.TAXCAL_F.F_X + (dbo.TAXCAL_F.GROSS_TAX_AMT * (dbo.TAXCAL_F.F_N + 1)) AS DECIMAL(18, 2)) AS PCBDValue,
    '( ' + FORMAT(dbo.TAXCAL_F.F_P, '#,0.00') + ' - ' + FORMAT(dbo.TAXCAL_F.F_M, '#,0.00') + ' ) x ' + FORMAT(dbo.TAXCAL_F.F_R, '#0.') + '% + ( ' + FORMAT(dbo.TAXCAL_F.F_B, '#,0.00') + ' )' AS Step3PCBText,
    CAST(((F_P - F_M) * F_R) / 100 + (F_B) AS DECIMAL(18, 2)) AS Step3PCBValue,

    0 AS Gross_Yearly_PCB_Difference,

    FORMAT(dbo.TAXCAL_F.TAX_YEAR_AMT, '#,0.00') + ' - ( ' +
    CASE
        WHEN EXISTS(SELECT 1 FROM dbo.TAXCAL_F WHERE dbo.TAXCAL_F.PERIOD=@Period AND EMPCODE=dbo.EMPLOYEE.EMP_NO AND dbo.TAXCAL_F.TAX_TYPE='X') THEN
            (SELECT FORMAT(TAX_YEAR_AMT, '#,0.00') FROM dbo.TAXCAL_F WHERE PERIOD=@Period AND EMPCODE=dbo.EMPLOYEE.EMP_NO AND dbo.TAXCAL_F.TAX_TYPE='X')
        ELSE
            '0.00'
    END
    + ' + ' + FORMAT(dbo.TAXCAL_F.F_Z, '#,0.00') + ' )' AS Step4Text,
    dbo.TAXCAL_F.TAX_YEAR_AMT - (
    CASE
        WHEN EXISTS(SELECT 1 FROM dbo.TAXCAL_F WHERE dbo.TAXCAL_F.PERIOD=@Period AND EMPCODE=dbo.EMPLOYEE.EMP_NO AND dbo.TAXCAL_F.TAX_TYPE='X') THEN
            (SELECT ISNULL(TAX_YEAR_AMT, 0) FROM dbo.TAXCAL_F WHERE PERIOD=@Period AND EMPCODE=dbo.EMPLOYEE.EMP_NO AND dbo.TAXCAL_F.TAX_TYPE='X')
        ELSE
            0
    END
    + dbo.TAXCAL_F.F_Z)
    AS Step4Value,

    CASE
        WHEN EXISTS(SELECT 1 FROM dbo.TAXCAL_F WHERE PERIOD=@Period AND EMPCODE=dbo.EMPLOYEE.EMP_NO AND TAX_TYPE='X') THEN
            (SELECT ISNULL(TAX_YEAR_AMT, 0) FROM dbo.TAXCAL_F WHERE PERIOD=@Period AND EMPCODE=dbo.EMPLOYEE.EMP_NO AND TAX_TYPE='X')
        ELSE
            0
    END AS Gross_Yearly_PCB_BonusTempNormal,







    dbo.TAXCAL_F.[STATUS], dbo.TAXCAL_F.[DESCRIPTION], RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO, RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME,
    dbo.TAXCAL_F.PERIOD, dbo.TAXCAL_F.CYCLE, dbo.TAXCAL_F.TAX_TYPE, dbo.TAXCAL_F.TAX_WAGE, dbo.TAXCAL_F.EPF_RELIEF, dbo.TAXCAL_F.TP1_RELIEF, dbo.TAXCAL_F.CUR_RELIEF,
    RTRIM(dbo.TAXCAL_F.TAX_CATEGORY) AS TAX_CATEGORY, dbo.TAXCAL_F.F_Y, dbo.TAXCAL_F.F_K, dbo.TAXCAL_F.F_Y1, dbo.TAXCAL_F.F_K1, dbo.TAXCAL_F.F_Y2, dbo.TAXCAL_F.F_K2, dbo.TAXCAL_F.F_YT, dbo.TAXCAL_F.F_KT,
    dbo.TAXCAL_F.F_N, dbo.TAXCAL_F.F_D, dbo.TAXCAL_F.F_S, dbo.TAXCAL_F.F_DU, dbo.TAXCAL_F.F_SU, dbo.TAXCAL_F.F_C, dbo.TAXCAL_F.F_ELP, dbo.TAXCAL_F.F_LP1, dbo.TAXCAL_F.F_P,
    dbo.TAXCAL_F.F_M, dbo.TAXCAL_F.F_R, dbo.TAXCAL_F.F_B, ISNULL(CAST(dbo.TAXCAL_F.F_Z AS DECIMAL(18, 2)), 0) AS F_Z, dbo.TAXCAL_F.F_X, dbo.TAXCAL_F.GROSS_TAX_AMT, dbo.TAXCAL_F.CUR_ZAKAT_AMT, dbo.TAXCAL_F.NETT_TAX_AMT,
    ((F_P - F_M) * (F_R / 100) + (F_B) - (F_Z + F_X)) / (F_N + 1) AS CurrentValue,
    dbo.TAXCAL_F.NETT_TAX_AMT, ISNULL(dbo.TAXCAL_F.TAX_YEAR_AMT, 0) AS TAX_YEAR_AMT,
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
    INNER JOIN dbo.TAXCAL_F ON dbo.EMPLOYEE.EMP_NO = dbo.TAXCAL_F.EMPCODE
WHERE
    ((dbo.EMPLOYEE.LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate) OR (dbo.EMPLOYEE.LAST_PAYMENT_DATE IS NULL OR dbo.EMPLOYEE.LAST_PAYMENT_DATE = '1900-01-01') OR (@Year <YEAR(dbo.EMPLOYEE.LAST_PAYMENT_DATE))) AND
    dbo.EMPLOYEE.EMP_NO BETWEEN @EmpFrom AND @EmpTo AND
    dbo.TAXCAL_F.PERIOD IN (SELECT * FROM dbo.GetCycle(@Period)) AND
    dbo.EMPLOYEE.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@COMPANYCODE))
    AND dbo.TAXCAL_F.[STATUS] = 'A' 

    " + param["Query"].ToString() + @"
ORDER BY
    " + param["SortBy"].ToString() + @", TAX_TYPE DESC;

SET NOCOUNT OFF;";

            // The result table holds whatever FillTable put into dt.
            dbconn.FillTable(sqlCmd, false, ref dt, param);
            // Columns such as NETT_TAX_AMT and CurrentValue appear more than once in the SELECT
            // list. How the DataTable names the repeats depends on FillTable.
            return dt;
        }
        #endregion

        #region GetIncomeTaxHistory
        public DataTable GetIncomeTaxHistory(DbConnect dbconn, Dictionary<string, object> param,
            string tableName = null)
        {
            // Named from tableName and filled by reference below.
            DataTable dt = new DataTable(tableName);

            // RowNo restarts at 1 for each EMP_NO and counts rows in SortBy, PERIOD, CYCLE and
            // then TAX_TYPE descending order. SortBy is therefore pasted twice: once into this
            // window and once into the final ORDER BY, and it must be valid in both places.
            // Several F_ columns are selected twice. The employee, company and HideWage rules are
            // the same as in the other methods.
            string sqlCmd = @"SET NOCOUNT ON;

SELECT
    ROW_NUMBER() OVER (PARTITION BY EMP_NO ORDER BY " + param["SortBy"].ToString() + @", PERIOD, CYCLE, TAX_TYPE DESC) AS [RowNo], RTRIM(dbo.EMPLOYEE.EMP_NO) AS EMP_NO, RTRIM(dbo.EMPLOYEE.EMP_NAME) AS EMP_NAME, dbo.EMPLOYEE.HIRED_DATE, dbo.EMPLOYEE.TERMINATION_DATE, dbo.EMPLOYEE.SEX, dbo.EMPLOYEE.MARITAL_STATUS,
    RTRIM(dbo.TAXCAL_F.TAX_CATEGORY) AS TAX_CATEGORY, dbo.TAXCAL_F.PERIOD, dbo.TAXCAL_F.TAX_TYPE, dbo.TAXCAL_F.TAX_WAGE, dbo.TAXCAL_F.EPF_RELIEF, dbo.TAXCAL_F.TP1_RELIEF, dbo.TAXCAL_F.CUR_RELIEF, dbo.TAXCAL_F.F_K, dbo.TAXCAL_F.F_K1, dbo.TAXCAL_F.F_K2, dbo.TAXCAL_F.F_KT, dbo.TAXCAL_F.F_N, dbo.TAXCAL_F.F_Y, dbo.TAXCAL_F.F_Y1, dbo.TAXCAL_F.F_Y2, dbo.TAXCAL_F.F_YT, dbo.TAXCAL_F.F_D, dbo.TAXCAL_F.F_DU, dbo.TAXCAL_F.F_S, dbo.TAXCAL_F.F_SU, dbo.TAXCAL_F.F_C, dbo.TAXCAL_F.F_ELP, dbo.TAXCAL_F.F_LP1, dbo.TAXCAL_F.F_P, dbo.TAXCAL_F.F_M, dbo.TAXCAL_F.F_R, dbo.TAXCAL_F.F_B, dbo.TAXCAL_F.F_Z, dbo.TAXCAL_F.F_X,
    dbo.TAXCAL_F.F_C, dbo.TAXCAL_F.F_P, dbo.TAXCAL_F.F_M, dbo.TAXCAL_F.F_R, dbo.TAXCAL_F.F_B, dbo.TAXCAL_F.F_Z, dbo.TAXCAL_F.F_X, dbo.TAXCAL_F.F_N,
    dbo.TAXCAL_F.GROSS_TAX_AMT, dbo.TAXCAL_F.CUR_ZAKAT_AMT, dbo.TAXCAL_F.NETT_TAX_AMT, dbo.TAXCAL_F.TAX_YEAR_AMT,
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
    INNER JOIN dbo.TAXCAL_F ON dbo.EMPLOYEE.EMP_NO = dbo.TAXCAL_F.EMPCODE
WHERE
    ((dbo.EMPLOYEE.LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate) OR (dbo.EMPLOYEE.LAST_PAYMENT_DATE IS NULL OR dbo.EMPLOYEE.LAST_PAYMENT_DATE = '1900-01-01') OR (@Year <YEAR(dbo.EMPLOYEE.LAST_PAYMENT_DATE))) AND
    dbo.EMPLOYEE.EMP_NO BETWEEN @EmpFrom AND @EmpTo AND
    dbo.EMPLOYEE.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@COMPANYCODE)) AND
    dbo.TAXCAL_F.PERIOD BETWEEN @FromPeriod AND @ToPeriod AND
    dbo.TAXCAL_F.[STATUS] = 'A' 

    " + param["Query"].ToString() + @"
ORDER BY
    " + param["SortBy"].ToString() + @";

SET NOCOUNT OFF;";

            // The finished text and the whole dictionary, including the @FromPeriod and @ToPeriod
            // entries, go to FillTable together.
            dbconn.FillTable(sqlCmd, false, ref dt, param);
            // The rows come back in the final SortBy order. RowNo only reflects the window
            // ordering inside each employee.
            return dt;
        }
        #endregion
    }
}
