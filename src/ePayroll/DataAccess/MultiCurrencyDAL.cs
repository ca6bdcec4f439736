/*
 * Runs SQL Server reads and writes for multi-currency payroll data: settlement bank accounts per
 * company, the TTPaymentReport data, the sections of a payslip, and a pivoted multi-currency
 * report. Each method builds a T-SQL string and hands it, with the caller's parameter dictionary,
 * to DbConnect.FillTable or ExecuteNonQuery; read methods return the filled DataTable. BindList
 * turns comma-separated employee and cycle lists into numbered parameters and adds them to that
 * same dictionary, so one dictionary both supplies values and receives generated entries, and its
 * keys must match the @names used in the SQL. The TTPaymentReport methods share the EMP_BKDS
 * staging table: one method empties it, another inserts rows, and TTPaymentReport_Get joins those
 * rows back to employee and bank data. The payslip methods each return one section (lines, totals,
 * currencies, bank, messages, leave) for the same employee and cycle lists.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Has no fields, so every call depends only on the connection and dictionary passed in.
    /// </summary>
    public class MultiCurrencyDAL
    {
        /// <summary>
        /// Lists one company's settlement accounts in one country together with their BankMaster
        /// names. param needs "Country", "CompanyCode" and a non-null "Query" entry: the Query text
        /// is read here even though it lands after an SQL "--" and so does not change the
        /// statement.
        /// </summary>
        public DataTable Settlement_GetBy_CompanyCode(DbConnect dbconn, Dictionary<string, object> param)
        {
            // @maxLength is the longest trimmed BankCode the company has in any country, measured
            // with DATALENGTH. LEFT(BankCode + ten spaces, @maxLength) pads every code to that
            // width so the bracketed names line up: with codes "AB" and "ABCD" the result is "AB
            // [name]" and "ABCD [name]". A blank bank name shows as "N/A". DataValueField packs
            // seven fields into one '|'-separated string; under default settings a NULL in any
            // part makes the whole value NULL. The INNER JOIN drops any settlement with no
            // BankMaster row matching both bank id and branch.
            string query =
                @"SET NOCOUNT ON;

DECLARE @maxLength INT;
SELECT @maxLength = MAX(DATALENGTH(RTRIM(BankCode))) FROM dbo.Settlement WHERE CompanyCode = @CompanyCode;

SELECT
    dbo.Settlement.Country, dbo.Settlement.CompanyCode, BankCode, dbo.BankMaster.BANK_BRANCH, RTRIM(dbo.BankMaster.BankName) AS BankName, SettlementAcNo, CurrencyCode, SwiftCode, BankAddress,
    LEFT(BankCode + '          ', @maxLength) + ' [' + ISNULL(NULLIF(RTRIM(dbo.BankMaster.BankName), ''), 'N/A') + ']' AS BankCode_BankName,
    RTRIM(BankCode) + '|' + RTRIM(dbo.BankMaster.BankName) + '|' + RTRIM(SettlementAcNo) + '|' + RTRIM(BankAddress) + '|' + RTRIM(BANK_BRANCH) + '|' + CurrencyCode + '|' + SwiftCode AS DataValueField
FROM
    dbo.Settlement
    --INNER JOIN dbo.EMPLOYEE ON dbo.Settlement.CompanyCode = EMPLOYEE.COMPANY_CODE
    INNER JOIN dbo.BankMaster ON dbo.Settlement.BankCode = dbo.BankMaster.BANK_ID AND dbo.Settlement.BankBranch = dbo.BankMaster.BANK_BRANCH
WHERE
    dbo.Settlement.Country = @Country AND dbo.Settlement.CompanyCode = @CompanyCode
    --" + param["Query"].ToString() + @"

SET NOCOUNT OFF;";

            DataTable ds = new DataTable();

            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }

        /// <summary>
        /// Inserts one settlement row from eight param entries. Country, CompanyCode, BankCode and
        /// BankBranch are the four columns that Settlement_Update and Settlement_Delete later use
        /// to find the row.
        /// </summary>
        public void Settlement_Save(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query =
                @"SET NOCOUNT ON;

INSERT INTO [dbo].[Settlement]
    (Country, CompanyCode, BankCode, BankBranch, SettlementAcNo, CurrencyCode, SwiftCode, BankAddress)
VALUES
    (@Country, @CompanyCode, @BankCode, @BankBranch, @SettlementAcNo, @CurrencyCode, @SwiftCode, @BankAddress);

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(query, false, param);
        }

        /// <summary>
        /// Changes only the account number, currency, SWIFT code and address. Bank and branch are
        /// part of the WHERE key, so moving an account to another bank takes a delete followed by a
        /// save. An UPDATE that matches no row raises no error.
        /// </summary>
        public void Settlement_Update(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query =
                @"SET NOCOUNT ON;

UPDATE
    [dbo].[Settlement]
SET
    SettlementAcNo = @SettlementAcNo, CurrencyCode = @CurrencyCode, SwiftCode = @SwiftCode, BankAddress = @BankAddress
WHERE
    Country = @Country AND CompanyCode = @CompanyCode AND BankCode = @BankCode AND BankBranch = @BankBranch;

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(query, false, param);
        }

        /// <summary>
        /// Uses the same four-column key as Settlement_Update and removes every row that matches
        /// it.
        /// </summary>
        public void Settlement_Delete(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query =
                @"SET NOCOUNT ON;

DELETE
    [dbo].[Settlement]
WHERE
    Country = @Country AND CompanyCode = @CompanyCode AND BankCode = @BankCode AND BankBranch = @BankBranch;

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(query, false, param);
        }

        public DataTable TTPaymentReport_Get(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query =
                @"SET NOCOUNT ON;

SELECT
    EMP_BNK.*,
    RTRIM(EMPLOYEE.EMP_NO) AS EMP_NO,
    RTRIM(EMPLOYEE.EMP_NAME) AS EMP_NAME,
    EMPLOYEE.DEPARTMENT_CODE,
    EMPLOYEE.COST_CENTRE_CODE,
    EMPLOYEE.CATEGORY_CODE,
    EMPLOYEE.COMPANY_CODE,
    EMP_BKDS.CURR_CODE AS CURRENCY_CODE,
    EMPLOYEE.SECTION_CODE,
    EMPLOYEE.DIVISION_CODE,
    EMPLOYEE.OCCUPATION_CODE,
    EMP_BKDS.AMOUNT AS BANKAMOUNT
FROM
    EMPLOYEE
    INNER JOIN EMP_BNK ON EMPLOYEE.EMP_NO = EMP_BNK.EMP_NO
    INNER JOIN EMP_BKDS ON EMPLOYEE.EMP_NO = EMP_BKDS.EMPCODE
WHERE
    EMPLOYEE.COMPANYCODE = @CompanyCode AND
    EMP_BNK.TRANSACTIONID = EMP_BKDS.MNY1000 AND
    EMP_BNK.BANK_ID = @BankId;

SET NOCOUNT OFF;";

            DataTable ds = new DataTable();

            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }

        public DataTable TTPaymentReport_QueryEmpTrx(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query =
                @"SET NOCOUNT ON;

SELECT
    EMPLOYEE.FCURR_CODE,
    BANKTRX.EMP_NO,
    BANKTRX.CURR_CODE,
    SUM(BANKTRX.BANK_AMT) AS NETT_WAGE,
    EMPLOYEE.EMP_NAME,
    BANKTRX.TRXID
FROM
    EMPLOYEE
    INNER JOIN EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO AND EMPSERV.PERIOD = @Period
    INNER JOIN BANKTRX ON EMPLOYEE.EMP_NO = BANKTRX.EMP_NO
WHERE
    BANKTRX.PERIOD = @Period AND
    BANKTRX.CYCLE IN (SELECT * FROM dbo.GetCycle(@Cycle))
GROUP BY
    EMPLOYEE.FCURR_CODE,
    BANKTRX.EMP_NO,
    EMPLOYEE.EMP_NAME,
    BANKTRX.TRXID,
    BANKTRX.CURR_CODE
ORDER BY
    BANKTRX.EMP_NO;

SET NOCOUNT OFF;";
            DataTable ds = new DataTable();

            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }

        /// <summary>
        /// PIVOT turns the three P_HTRX pay codes into GROSS_WAGE, TOTAL_ALLOWANCE and
        /// TOTAL_DEDUCTION columns. Only EMPCODE is left to group by, so each employee gets one row
        /// and several lines of one code in the period add up. An employee whose lines carry only
        /// other codes still gets a row, with NULL in all three columns.
        /// </summary>
        public DataTable TTPaymentReport_QueryTrx(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query =
                @"SET NOCOUNT ON;

SELECT
    RTRIM(EMPCODE) AS EMPCODE, GROSS_WAGE, TOTAL_ALLOWANCE, TOTAL_DEDUCTION
FROM
    (
      SELECT EMPCODE, PAYCODE, AMT_EE
      FROM (SELECT EMPCODE, PAYCODE, AMT_EE FROM dbo.P_HTRX WHERE PERIOD = @Period AND CYCLE IN (SELECT * FROM dbo.GetCycle(@Cycle))) AS TBL
    ) D
    PIVOT
    (
      SUM(AMT_EE)
      FOR PAYCODE IN (GROSS_WAGE, TOTAL_ALLOWANCE, TOTAL_DEDUCTION)
    ) PIV;

SET NOCOUNT OFF;";
            DataTable ds = new DataTable();

            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }

        /// <summary>
        /// Writes one staging row for TTPaymentReport_Get. BANK_BRANCH is always stored as an empty
        /// string, and MNY1000 must equal the EMP_BNK.TRANSACTIONID the row is meant to join to.
        /// </summary>
        public void TTPaymentReport_EMP_BKDS_Save(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query =
                @"SET NOCOUNT ON;

INSERT INTO [dbo].[EMP_BKDS]
    (MNY1000, EMPCODE, CURR_CODE, AMOUNT, BANK_BRANCH)
VALUES
    (@MNY1000, @EMPCODE, @CURR_CODE, @AMOUNT, '');

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(query, false, param);
        }

        /// <summary>
        /// TRUNCATE TABLE empties EMP_BKDS for every company and bank at once. param is passed
        /// through, but the statement uses none of its entries.
        /// </summary>
        public void TTPaymentReport_EMP_BKDS_Delete(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query =
                @"SET NOCOUNT ON;

TRUNCATE TABLE EMP_BKDS;

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(query, false, param);
        }

        internal static string BindList(Dictionary<string, object> param, string list, string name, DbConnect dbconn)
        {
            string names = string.Empty;
            // Split keeps empty entries, so "A,,B" yields three parameters, the middle one holding
            // "", and an empty list yields one parameter holding "".
            string[] items = list.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                // Numbering restarts at 0 on every call, so a second call with the same name
                // overwrites the first call's entries; callers here use distinct names such as
                // "EMP_NO" and "CYCLE" so the two lists cannot collide.
                string pname = dbconn.ParamSyntax + name + i;
                names += (i > 0 ? "," : "") + pname;
                param[pname] = items[i].Trim().Trim('\'').Replace("''", "'");
            }
            return names;
        }

        /// <summary>
        /// Returns the payslip detail lines for the employees in "EmpList" and the cycles in
        /// "Cycles". It also needs "CompanyCode", "PayCycle", "LoginPeriod" and "Query", whose text
        /// is appended to the WHERE clause as it stands. LoginPeriod is used as year plus month:
        /// its first four characters select the year, and the whole value is compared with dates
        /// cut to six characters in style 112.
        /// </summary>
        public DataTable PaySlip_Get(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strWeek = string.Empty;
            // strMonth is written into the OT date subqueries as a literal. "F" allows the
            // semi-monthly split there; "T" makes them use the full period dates.
            string strMonth = string.Empty;

            // Only the exact values "1" to "5" are copied into the SQL, as a WEEKNUMBER filter on
            // the PGRP_TRX subqueries. Any other Cycles value, including a list such as "E,M",
            // falls back to WEEKNUMBER '0' or '1'.
            if (param["Cycles"].ToString() == "1" || param["Cycles"].ToString() == "2" || param["Cycles"].ToString() == "3" || param["Cycles"].ToString() == "4" || param["Cycles"].ToString() == "5") strWeek = "AND WEEKNUMBER IN('" + param["Cycles"].ToString() + "')";
            else strWeek = "AND WEEKNUMBER IN('0','1')";

            // strMonth is "T" only when Cycles contains both E and M, as in "E,M". For
            // semi-monthly staff this makes the OT dates use START_DATE/END_DATE or
            // OT_START_DATE/OT_END_DATE in full instead of dates around MID_DATE or OT_MID_DATE.
            if (param["Cycles"].ToString().Contains("E") && param["Cycles"].ToString().Contains("M")) strMonth = "T";
            else strMonth = "F";

            // Both lists are bound before the query text is built, because the returned parameter
            // names are spliced into the IN clauses below.
            string strEmp = BindList(param, param["EmpList"].ToString(), "EMP_NO", dbconn);
            string strCycle = BindList(param, param["Cycles"].ToString(), "CYCLE", dbconn);

            // SORT orders each employee's lines: BASIC 10, NPL 20, ABSENT 30, OVERTIME 40, SHIFT
            // 50, RESTDAY 60, positive allowances 70, negative allowances 80, EPF_EMP 90.
            // SOCSO_EMP matches no branch and takes 9999. HOUR holds FREQUENCY for hourly basic
            // pay, overtime, NPL hours, BAOT, OTALLW and allowances with FACTOR_UNIT 'H'. DAY
            // holds it for daily basic pay, rest day, shift, NPL days, absence and other
            // allowances. EXCHANGE_RATE is forced to 1 for time-based types and summary codes.
            string query =
                @"/*
PAYCODE Sequence is
BASIC, ALLOWANCE, EMPLOYEE EPF, EMPLOYEE SOCSO
*/

SET NOCOUNT ON;

SELECT
    CASE
        WHEN RTRIM(PAYCODE) = 'BASIC' THEN 10
        WHEN RTRIM(TRANSTYPE) = 'NPL' OR PAYCODE LIKE 'NPL%' THEN 20
        WHEN RTRIM(TRANSTYPE) = 'ABSENT' THEN 30
        WHEN RTRIM(TRANSTYPE) = 'OVERTIME' THEN 40
        WHEN RTRIM(TRANSTYPE) = 'SHIFT' THEN 50
        WHEN RTRIM(TRANSTYPE) = 'RESTDAY' THEN 60
        WHEN(RTRIM(TRANSTYPE) = 'ALLOW' AND AMT_EE > 0) THEN 70
        WHEN(RTRIM(TRANSTYPE) = 'ALLOW' AND AMT_EE < 0) THEN 80
        WHEN RTRIM(PAYCODE) = 'EPF_EMP' THEN 90
        WHEN RTRIM(PAYCODE) = 'EPF_SOCSO' THEN 100
        ELSE 9999
    END AS SORT,
    RTRIM(ISNULL(dbo.P_HTRX.EMPCODE, '')) AS EMPCODE, RTRIM(ISNULL(dbo.EMPLOYEE.EMP_NAME, '')) AS EMP_NAME,
    CASE WHEN (NEW_IC = '' OR NEW_IC IS NULL) THEN RTRIM(ISNULL(OLD_IC, '')) ELSE RTRIM(ISNULL(NEW_IC, '')) END AS IC,
    CASE
        WHEN PAYCODE = 'BASIC' THEN 'BASIC SALARY'
        WHEN PAYCODE = 'EPF_EMP' THEN 'EMPLOYEE EPF'
        WHEN PAYCODE = 'SOCSO_EMP' THEN 'EMPLOYEE SOCSO'
        WHEN TRANSTYPE = 'ALLOW' THEN (SELECT RTRIM([DESC]) FROM dbo.ALLOWNCE WHERE [YEAR] = LEFT(@LoginPeriod, 4) AND ALLOW_CODE = dbo.P_HTRX.PAYCODE)
        ELSE RTRIM(PAYCODE)
    END AS PAYCODE,
    RTRIM(TRANSTYPE) AS TRANSTYPE,
    AMT_EE, AMT_ER, ISNULL((SELECT RTRIM([DESC]) FROM dbo.CODE WHERE CATEGORY = 'DEP' AND CODE = EMPLOYEE.DEPARTMENT_CODE), 'N/A') AS DEPARTMENT,
    ISNULL((SELECT RTRIM([DESC]) FROM dbo.CODE WHERE CATEGORY = 'CST' AND CODE = EMPLOYEE.COST_CENTRE_CODE), 'N/A') AS COSTCENTER,    (SELECT RTRIM([DESC]) FROM dbo.CODE WHERE CATEGORY = 'OCU' AND CODE = EMPLOYEE.OCCUPATION_CODE) AS OCCUPATION,
	 CASE WHEN (P_HTRX.PAYCODE='BASIC' and LEFT(PAY_TYPE,1)='H') OR TRANSTYPE='OVERTIME' OR TRANSTYPE='NPL_HOUR' OR P_HTRX.PAYCODE IN('BAOT','OTALLW')    OR(TRANSTYPE = 'ALLOW' AND P_HTRX.PAYCODE IN(SELECT ALLOW_CODE FROM ALLOWNCE WHERE[YEAR] = LEFT(@LoginPeriod, 4) AND FACTOR_UNIT = 'H'))    THEN CAST(FREQUENCY AS DECIMAL(18, 2))     ELSE NULL END[HOUR],    CASE WHEN (P_HTRX.PAYCODE = 'BASIC' and LEFT(PAY_TYPE, 1) = 'D') OR(TRANSTYPE = 'RESTDAY' OR TRANSTYPE = 'SHIFT' OR TRANSTYPE='NPL_DAY' OR TRANSTYPE='ABSENT')    THEN CAST(FREQUENCY AS DECIMAL(18, 2))     WHEN(TRANSTYPE = 'ALLOW' AND P_HTRX.PAYCODE IN(SELECT ALLOW_CODE FROM ALLOWNCE WHERE[YEAR] = LEFT(@LoginPeriod, 4) AND(FACTOR_UNIT = 'D' OR ISNULL(FACTOR_UNIT, '') = '')AND P_HTRX.PAYCODE NOT IN('BAOT', 'OTALLW')))    THEN CAST(FREQUENCY AS DECIMAL(18, 2))     ELSE NULL END[DAY],     ISNULL(RATE,0)RATE,    CASE WHEN(TRANSTYPE IN('SHIFT', 'OVERTIME', 'LEAVE', 'ABSENT', 'RESTDAY', 'NPL_DAY', 'NPL_HOUR') OR    PAYCODE IN('GROSS_WAGE', 'NETT_WAGE', 'CPF_WAGE',   'ABSENT_AMT', 'LATENESS_AMT', 'NPL_AMT', 'OTAMT', 'RESTAMT', 'SHIFTAMT',   'DAILY_RATE', 'HOURLY_RATE',   'TOTAL_ALLOWANCE', 'TOTAL_BONUS', 'TOTAL_DEDUCTION', 'TOTAL_NPL')) THEN 1   ELSE CONVERT(DECIMAL(18, 15), P_HTRX.EXCHANGE_RATE)   END AS EXCHANGE_RATE,    RTRIM(CURR_CODE) AS CURR_CODE,CASE    WHEN TRANSTYPE IN('SHIFT', 'OVERTIME', 'LEAVE', 'ABSENT', 'RESTDAY', 'NPL_DAY', 'NPL_HOUR') THEN RTRIM(P_HTRX.FCURR_CODE)    ELSE RTRIM(P_HTRX.SCURR_CODE) END AS SCURR_CODE,     RTRIM(dbo.P_HTRX.FCURR_CODE) AS FCURR_CODE,
    RTRIM(LOCAL_CURR_CODE) AS LOCAL_CURR_CODE, ISNULL(FAMOUNT,0)FAMOUNT,  	 CASE WHEN PAYCODE IN('SDF', 'FWL') THEN FAMOUNT_ER    WHEN TRANSTYPE IN('SHIFT', 'OVERTIME', 'LEAVE', 'ABSENT', 'RESTDAY', 'NPL_DAY', 'NPL_HOUR') THEN AMT_EE    ELSE FAMOUNT_EE END AS FAMOUNT_EE,    ISNULL(FAMOUNT_ER,0)FAMOUNT_ER, RTRIM(dbo.EMPLOYEE.PAY_TYPE) AS PAY_TYPE, RTRIM(dbo.EMPLOYEE.FCURR_CODE) AS FCURR_CODE,
    RTRIM(dbo.EMPLOYEE.CVP_SCHEME) AS CVP_SCHEME, dbo.EMPSERV.NVCMAX, dbo.EMPSERV.NEW_SALARY,
    CONVERT(VARCHAR(10), IIF(LEFT(CONVERT(VARCHAR(10), EMPLOYEE.HIRED_DATE, 112), 6) <> @LoginPeriod OR EMPLOYEE.HIRED_DATE IS NULL OR EMPLOYEE.HIRED_DATE = '', CASE WHEN dbo.EMPLOYEE.IS_SEMI_MTH = 'T' AND @PayCycle = 'E' THEN DATEADD(dd, 1, dbo.PGRP_TRX.MID_DATE) ELSE [START_DATE] END, EMPLOYEE.HIRED_DATE), 105) AS [S_START_DATE],
    CONVERT(VARCHAR(10), IIF(LEFT(CONVERT(VARCHAR(10), EMPLOYEE.TERMINATION_DATE, 112), 6) <> @LoginPeriod OR EMPLOYEE.TERMINATION_DATE IS NULL OR EMPLOYEE.TERMINATION_DATE = '', CASE WHEN dbo.EMPLOYEE.IS_SEMI_MTH = 'T' AND @PayCycle = 'M' THEN MID_DATE ELSE [END_DATE] END, EMPLOYEE.TERMINATION_DATE), 105) AS [S_END_DATE],

	CONVERT(VARCHAR(10), ISNULL(
(SELECT case when ISNULL(EMPLOYEE.IS_SEMI_MTH, 'F') = 'T' and @PayCycle = 'E' AND '" + strMonth + @"' = 'F' THEN DATEADD(dd, 1, OT_MID_DATE)
				ELSE OT_START_DATE END FROM PGRP_TRX WHERE PAY_GROUP = EMPLOYEE.PAY_GROUP AND PERIOD = @LoginPeriod " + strWeek + @"),
ISNULL(
(SELECT case when ISNULL(EMPLOYEE.IS_SEMI_MTH, 'F') = 'T' and @PayCycle = 'M' AND '" + strMonth + @"' = 'F' then[START_DATE]
				when ISNULL(EMPLOYEE.IS_SEMI_MTH, 'F') = 'T' and @PayCycle = 'E' AND '" + strMonth + @"' = 'F' THEN DATEADD(dd, 1, MID_DATE)
				ELSE[START_DATE] END FROM PGRP_TRX WHERE PAY_GROUP = 'OT' and PERIOD = @LoginPeriod " + strWeek + @"),
(Select case when ISNULL(EMPLOYEE.IS_SEMI_MTH, 'F') = 'T' and @PayCycle = 'M' AND '" + strMonth + @"' = 'F' then[START_DATE]
				when ISNULL(EMPLOYEE.IS_SEMI_MTH, 'F') = 'T' and @PayCycle = 'E' AND '" + strMonth + @"' = 'F' THEN DATEADD(dd, 1, MID_DATE)
				else [START_DATE] end from PGRP_TRX where PGRP_TRX.PAY_GROUP = EMPLOYEE.PAY_GROUP and PERIOD = @LoginPeriod " + strWeek + @")
)), 105) [OT_START_DATE],
	CONVERT(VARCHAR(10), ISNULL(
(SELECT case when ISNULL(EMPLOYEE.IS_SEMI_MTH, 'F') = 'T' and @PayCycle = 'M' AND '" + strMonth + @"' = 'F' then OT_MID_DATE
				else [OT_END_DATE] end FROM PGRP_TRX WHERE PAY_GROUP = EMPLOYEE.PAY_GROUP and PERIOD = @LoginPeriod " + strWeek + @"),
ISNULL(
(SELECT case when ISNULL(EMPLOYEE.IS_SEMI_MTH, 'F') = 'T' and @PayCycle = 'M' AND '" + strMonth + @"' = 'F' then MID_DATE
				else [END_DATE] end FROM PGRP_TRX WHERE PAY_GROUP='OT' and PERIOD = @LoginPeriod " + strWeek + @"),
(Select case when ISNULL(EMPLOYEE.IS_SEMI_MTH,'F')='T' and @PayCycle='M' AND '" + strMonth + @"'='F' then MID_DATE
				else [END_DATE] end from PGRP_TRX where PGRP_TRX.PAY_GROUP=EMPLOYEE.PAY_GROUP and PERIOD=@LoginPeriod " + strWeek + @")
) ), 105) [OT_END_DATE], (SELECT Photograph FROM COMPANIES WHERE CompanyCode = (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD = @LoginPeriod AND EMPCODE = EMPLOYEE.EMP_NO))AS PHOTOGRAPH FROM
    dbo.EMPLOYEE
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO
    INNER JOIN dbo.PGRP_TRX ON dbo.EMPLOYEE.PAY_GROUP = dbo.PGRP_TRX.PAY_GROUP AND dbo.PGRP_TRX.PERIOD = dbo.P_HTRX.PERIOD
WHERE
    dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO AND
    dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE AND
    dbo.EMPLOYEE.EMP_NO IN(" + strEmp + @") AND
    dbo.P_HTRX.CYCLE IN (" + strCycle + @") AND
    dbo.P_HTRX.PERIOD = @LoginPeriod AND
    dbo.EMPSERV.PERIOD = @LoginPeriod AND
    (AMT_EE <> 0 OR AMT_ER <> 0) AND
    dbo.EMPLOYEE.EMP_NO IN (SELECT DISTINCT RTRIM(EMPCODE) FROM dbo.P_HTRX WHERE PERIOD = @LoginPeriod AND dbo.P_HTRX.CYCLE IN (" + strCycle + @") AND PAYCODE IN ('TOTAL_DEDUCTION', 'GROSS_WAGE', 'TOTAL_NPL', 'NETT_WAGE') AND AMT_EE <> 0) AND
    TRIAL_RUN<>'T' AND 
    ((dbo.P_HTRX.TRANSTYPE = 'WAGES' AND dbo.P_HTRX.PAYCODE IN ('BASIC', 'EPF_EMP', 'SOCSO_EMP')) OR dbo.P_HTRX.TRANSTYPE IN ('ALLOW', 'OVERTIME','ABSENT','NPL_DAY','NPL_HOUR','RESTDAY','SHIFT')) AND dbo.P_HTRX.PAYCODE NOT IN ('PCB', 'CDAC', 'MOSQ', 'SINDA', 'EUCF') AND
    dbo.EMPLOYEE.COMPANYCODE = @CompanyCode
    " + param["Query"].ToString() + @"
ORDER BY EMP_NAME ,SORT, PAYCODE;

SET NOCOUNT OFF;";

            // In the query above, S_START_DATE is the hire date if the employee was hired in the
            // login period. Otherwise it is MID_DATE + 1 for semi-monthly staff on cycle E, and
            // the pay group's START_DATE for everyone else; S_END_DATE mirrors this with the
            // termination date and cycle M. The OT dates try the employee's pay group OT dates,
            // then the 'OT' pay group, then the pay group's normal dates. Style 105 formats all of
            // them as dd-mm-yyyy.
            DataTable ds = new DataTable();
            // Rows are kept only for employees with a nonzero TOTAL_DEDUCTION, GROSS_WAGE,
            // TOTAL_NPL or NETT_WAGE line in the chosen cycles, outside trial runs. Only WAGES
            // lines for BASIC, EPF_EMP or SOCSO_EMP and the listed transaction types pass. CDAC,
            // MOSQ, SINDA and EUCF are left out here and appear in PaySlip_Get_Total instead.
            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }

        public DataTable PaySlip_Get_Total(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strEmp = BindList(param, param["EmpList"].ToString(), "EMP_NO", dbconn);
            string strCycle = BindList(param, param["Cycles"].ToString(), "CYCLE", dbconn);

            string query =
                @"SET NOCOUNT ON;

DECLARE @TBL TABLE
(
    EMPCODE VARCHAR(20),
    PAYCODE VARCHAR(20),
    AMT_EE DECIMAL(18, 2),
    AMT_ER DECIMAL(18, 2),
    EXCHANGE_RATE FLOAT,
    FAMOUNT_EE DECIMAL(18, 2),
    FAMOUNT_ER DECIMAL(18, 2)
);

INSERT INTO @TBL
SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    RTRIM(PAYCODE) AS PAYCODE,
    SUM(AMT_EE), SUM(AMT_ER), dbo.P_HTRX.EXCHANGE_RATE, SUM(dbo.P_HTRX.FAMOUNT_EE), SUM(dbo.P_HTRX.FAMOUNT_ER)
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.CYCLE IN (" + strCycle + @") AND
    dbo.P_HTRX.PERIOD = @LoginPeriod AND
    (AMT_EE <> 0 OR AMT_ER <> 0) AND
    dbo.P_HTRX.TRIAL_RUN<>'T' AND     dbo.P_HTRX.PAYCODE IN ('GROSS_WAGE', 'EPF_EMP', 'SOCSO_EMP', 'CPFEMP', 'NETT_WAGE', 'CDAC', 'SINDA', 'MOSQ', 'EUCF')

    AND EMPCODE IN(" + strEmp + @") 
 GROUP BY EMPCODE,PAYCODE,EXCHANGE_RATE
 SELECT EMPCODE, ISNULL(GrossSalary, 0) AS GrossSalary, ISNULL(EmployeeCPF, 0) AS EmployeeCPF, ISNULL(EmployeeCPF_F, 0) AS EmployeeCPF_F, ISNULL(EmployerCPF, 0) AS EmployerCPF, ISNULL(EmployerCPF_F, 0) AS EmployerCPF_F, ISNULL(CPF_Ex, 0) AS CPF_Ex, ISNULL(EmployeeEPF, 0) AS EmployeeEPF, ISNULL(EmployerEPF, 0) AS EmployerEPF, ISNULL(EmployerEPF_F, 0) AS EmployerEPF_F, ISNULL(EPF_Ex, 0) AS EPF_Ex, ISNULL(EmployeeSOCSO, 0) AS EmployeeSOCSO, ISNULL(EmployerSOCSO, 0) AS EmployerSOCSO, ISNULL(EmployerSOCSO_F, 0) AS EmployerSOCSO_F, ISNULL(SOCSO_Ex, 0) AS SOCSO_Ex, ISNULL(NetSalary, 0) AS NetSalary,
--ISNULL(CDAC, 0) + ISNULL(SINDA, 0) + ISNULL(MOSQ, 0) + ISNULL(EUCF, 0) AS 'Contribution',
ISNULL(CDAC, 0) AS CDAC, ISNULL(SINDA, 0) AS SINDA, ISNULL(MOSQ, 0) AS MOSQ, ISNULL(EUCF, 0) EUCF,
--ISNULL(Contribution_F, 0) AS Contribution_F,
ISNULL(CDAC_F, 0) AS CDAC_F, ISNULL(SINDA_F, 0) AS SINDA_F, ISNULL(MOSQ_F, 0) AS MOSQ_F, ISNULL(EUCF_F, 0) EUCF_F,
--ISNULL(Contribution_Ex, 0) AS Contribution_Ex
ISNULL(CDAC_Ex, 0) AS CDAC_Ex, ISNULL(SINDA_Ex, 0) AS SINDA_Ex, ISNULL(MOSQ_Ex, 0) AS MOSQ_Ex, ISNULL(EUCF_Ex, 0) EUCF_Ex
FROM
(
    SELECT EMPCODE,
        CASE
            WHEN PAYCODE = 'NETT_WAGE' THEN 'NetSalary'
            WHEN PAYCODE = 'GROSS_WAGE' THEN 'GrossSalary'
            WHEN PAYCODE = 'CPFEMP' THEN 'EmployeeCPF'
            WHEN PAYCODE = 'EPF_EMP' THEN 'EmployeeEPF'
            WHEN PAYCODE = 'SOCSO_EMP' THEN 'EmployeeSOCSO'
            ELSE PAYCODE
        END AS PAYITEM, AMT_EE AS AMOUNT
    FROM
        @TBL
    WHERE
        PAYCODE IN ('GROSS_WAGE', 'NETT_WAGE', 'CPFEMP', 'EPF_EMP', 'SOCSO_EMP', 'CDAC', 'SINDA', 'MOSQ', 'EUCF')

    UNION
    SELECT EMPCODE, 'EmployeeCPF_F' AS PAYITEM, FAMOUNT_EE AS AMOUNT FROM @TBL WHERE PAYCODE = 'CPFEMP'
    UNION

    SELECT EMPCODE, 'EmployerCPF' AS PAYITEM, AMT_ER AS AMOUNT FROM @TBL WHERE PAYCODE = 'CPFEMP'
    UNION

    SELECT EMPCODE, 'EmployerCPF_F' AS PAYITEM, FAMOUNT_ER AS AMOUNT FROM @TBL WHERE PAYCODE = 'CPFEMP'
    UNION

    SELECT EMPCODE, 'EmployerEPF' AS PAYITEM, AMT_ER AS AMOUNT FROM @TBL WHERE PAYCODE = 'EPF_EMP'
    UNION

    SELECT EMPCODE, 'EmployerEPF_F' AS PAYITEM, FAMOUNT_ER AS AMOUNT FROM @TBL WHERE PAYCODE = 'EPF_EMP'
    UNION

    SELECT EMPCODE, 'EmployerSOCSO' AS PAYITEM, AMT_ER AS AMOUNT FROM @TBL WHERE PAYCODE = 'SOCSO_EMP'
    UNION

    SELECT EMPCODE, 'EmployerSOCSO_F' AS PAYITEM, FAMOUNT_ER AS AMOUNT FROM @TBL WHERE PAYCODE = 'SOCSO_EMP'
    UNION

    --SELECT EMPCODE, 'Contribution_F' AS PAYITEM, SUM(FAMOUNT_EE) AS AMOUNT FROM @TBL WHERE PAYCODE IN ('CDAC', 'SINDA', 'MOSQ', 'EUCF') GROUP BY EMPCODE
    --UNION
    SELECT EMPCODE, 'CDAC_F' AS PAYITEM, FAMOUNT_EE AS AMOUNT FROM @TBL WHERE PAYCODE = 'CDAC'
    UNION
    SELECT EMPCODE, 'SINDA_F' AS PAYITEM, FAMOUNT_EE AS AMOUNT FROM @TBL WHERE PAYCODE = 'SINDA'
    UNION
    SELECT EMPCODE, 'MOSQ_F' AS PAYITEM, FAMOUNT_EE AS AMOUNT FROM @TBL WHERE PAYCODE = 'MOSQ'
    UNION
    SELECT EMPCODE, 'EUCF_F' AS PAYITEM, FAMOUNT_EE AS AMOUNT FROM @TBL WHERE PAYCODE = 'EUCF'
    UNION

    /****** EXCHANGE RATE [START] ******/
    SELECT EMPCODE, 'CPF_Ex' AS PAYITEM, EXCHANGE_RATE AS AMOUNT FROM @TBL WHERE PAYCODE = 'CPFEMP'
    UNION

    SELECT EMPCODE, 'EPF_Ex' AS PAYITEM, EXCHANGE_RATE AS AMOUNT FROM @TBL WHERE PAYCODE = 'EPF_EMP'
    UNION

    SELECT EMPCODE, 'SOCSO_Ex' AS PAYITEM, EXCHANGE_RATE AS AMOUNT FROM @TBL WHERE PAYCODE = 'SOCSO_EMP'
    UNION

    --SELECT EMPCODE, 'Contribution_Ex' AS PAYITEM, EXCHANGE_RATE AS AMOUNT FROM @TBL WHERE PAYCODE IN ('CDAC', 'SINDA', 'MOSQ', 'EUCF')
    SELECT EMPCODE, 'CDAC_Ex' AS PAYITEM, EXCHANGE_RATE AS AMOUNT FROM @TBL WHERE PAYCODE = 'CDAC'
    UNION
    SELECT EMPCODE, 'SINDA_Ex' AS PAYITEM, EXCHANGE_RATE AS AMOUNT FROM @TBL WHERE PAYCODE = 'SINDA'
    UNION
    SELECT EMPCODE, 'MOSQ_Ex' AS PAYITEM, EXCHANGE_RATE AS AMOUNT FROM @TBL WHERE PAYCODE = 'MOSQ'
    UNION
    SELECT EMPCODE, 'EUCF_Ex' AS PAYITEM, EXCHANGE_RATE AS AMOUNT FROM @TBL WHERE PAYCODE = 'EUCF'
    /****** EXCHANGE RATE [END] ******/
) AS D
PIVOT
(
    SUM(AMOUNT)
    FOR PAYITEM IN (GrossSalary, EmployeeCPF, EmployeeCPF_F, EmployerCPF, EmployerCPF_F, EmployeeEPF, EmployerEPF, EmployerEPF_F, EmployeeSOCSO, EmployerSOCSO, EmployerSOCSO_F, NetSalary,
    CDAC, SINDA, MOSQ, EUCF,
    --Contribution_F,
    CDAC_F, SINDA_F, MOSQ_F, EUCF_F,
    --Contribution_Ex
    CDAC_Ex, SINDA_Ex, MOSQ_Ex, EUCF_Ex,
    CPF_Ex, EPF_Ex, SOCSO_Ex)
) AS PIV

SET NOCOUNT OFF;";
            // Each @TBL row feeds several columns. A CPFEMP row with AMT_EE 200, AMT_ER 340,
            // FAMOUNT_EE 150, FAMOUNT_ER 255 and rate 1.33 gives EmployeeCPF 200, EmployerCPF 340,
            // EmployeeCPF_F 150, EmployerCPF_F 255 and CPF_Ex 1.33.
            DataTable ds = new DataTable();

            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }


        /// <summary>
        /// Returns, per employee, the currency codes behind each total: FCURR_CODE for the CPF,
        /// EPF, SOCSO and contribution columns, and SCURR_CODE for the _SCURR columns. A UNION
        /// takes its column names from its first SELECT, so SCURR values also travel in the
        /// FCURR_CODE column that PIVOT's MAX reads. If one item's lines use several currencies,
        /// MAX keeps the greatest code under the column's collation.
        /// </summary>
        public DataTable PaySlip_Get_Total_Cur(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strEmp = BindList(param, param["EmpList"].ToString(), "EMP_NO", dbconn);
            string strCycle = BindList(param, param["Cycles"].ToString(), "CYCLE", dbconn);
            string query =
                @"SET NOCOUNT ON;
DECLARE @TBL TABLE
(
    EMPCODE VARCHAR(20),
    PAYCODE VARCHAR(20),
    SCURR_CODE VARCHAR(20),
    FCURR_CODE VARCHAR(20)
);

INSERT INTO @TBL
SELECT
    RTRIM(dbo.P_HTRX.EMPCODE) AS EMPCODE,
    RTRIM(PAYCODE) AS PAYCODE,
    RTRIM(SCURR_CODE) AS SCURR_CODE,
    RTRIM(dbo.P_HTRX.FCURR_CODE) AS FCURR_CODE
FROM
    dbo.P_HTRX
WHERE
    dbo.P_HTRX.CYCLE IN (" + strCycle + @") AND
    dbo.P_HTRX.PERIOD = @LoginPeriod AND
    (AMT_EE <> 0 OR AMT_ER <> 0) AND
    dbo.P_HTRX.PAYCODE IN ('GROSS_WAGE', 'EPF_EMP', 'SOCSO_EMP', 'CPFEMP', 'NETT_WAGE', 'CDAC', 'SINDA', 'MOSQ', 'EUCF')

    AND EMPCODE IN(" + strEmp + @")
SELECT * FROM
(
SELECT EMPCODE, PAYCODE, FCURR_CODE FROM @TBL WHERE PAYCODE IN ('CPFEMP', 'EPF_EMP', 'SOCSO_EMP')
UNION

SELECT EMPCODE, CASE WHEN PAYCODE = 'GROSS_WAGE' THEN 'GROSS_WAGE_SCURR' ELSE 'NETT_WAGE_SCURR' END AS PAYCODE, SCURR_CODE FROM @TBL WHERE PAYCODE IN ('GROSS_WAGE', 'NETT_WAGE')
UNION

--SELECT EMPCODE, 'CONTRIBUTION', FCURR_CODE FROM @TBL WHERE PAYCODE IN ('CDAC', 'SINDA', 'MOSQ', 'EUCF')
--UNION
SELECT EMPCODE, 'CDAC_CONTRIBUTION', FCURR_CODE FROM @TBL WHERE PAYCODE = 'CDAC'
UNION
SELECT EMPCODE, 'SINDA_CONTRIBUTION', FCURR_CODE FROM @TBL WHERE PAYCODE = 'SINDA'
UNION
SELECT EMPCODE, 'MOSQ_CONTRIBUTION', FCURR_CODE FROM @TBL WHERE PAYCODE = 'MOSQ'
UNION
SELECT EMPCODE, 'EUCF_CONTRIBUTION', FCURR_CODE FROM @TBL WHERE PAYCODE = 'EUCF'
UNION

SELECT EMPCODE, 'CPFEMP_SCURR' AS PAYCODE, SCURR_CODE FROM @TBL WHERE PAYCODE = 'CPFEMP'
UNION

SELECT EMPCODE, 'EPF_EMP_SCURR' AS PAYCODE, SCURR_CODE FROM @TBL WHERE PAYCODE = 'EPF_EMP'
UNION

SELECT EMPCODE, 'SOCSO_SCURR' AS PAYCODE, SCURR_CODE FROM @TBL WHERE PAYCODE = 'SOCSO_EMP'
UNION

--SELECT EMPCODE, 'CONTRIBUTION_SCURR' AS PAYCODE, SCURR_CODE FROM @TBL WHERE PAYCODE IN ('CDAC', 'SINDA', 'MOSQ', 'EUCF')
SELECT EMPCODE, 'CDAC_CONTRIBUTION_SCURR' AS PAYCODE, SCURR_CODE FROM @TBL WHERE PAYCODE = 'CDAC'
UNION
SELECT EMPCODE, 'SINDA_CONTRIBUTION_SCURR' AS PAYCODE, SCURR_CODE FROM @TBL WHERE PAYCODE = 'SINDA'
UNION
SELECT EMPCODE, 'MOSQ_CONTRIBUTION_SCURR' AS PAYCODE, SCURR_CODE FROM @TBL WHERE PAYCODE = 'MOSQ'
UNION
SELECT EMPCODE, 'EUCF_CONTRIBUTION_SCURR' AS PAYCODE, SCURR_CODE FROM @TBL WHERE PAYCODE = 'EUCF'
) AS D
PIVOT
(
    MAX(FCURR_CODE)
    FOR PAYCODE IN (CPFEMP, EPF_EMP, SOCSO_EMP,
    --CONTRIBUTION,
    CDAC_CONTRIBUTION,
    SINDA_CONTRIBUTION,
    MOSQ_CONTRIBUTION,
    EUCF_CONTRIBUTION,
    GROSS_WAGE_SCURR, NETT_WAGE_SCURR, CPFEMP_SCURR, EPF_EMP_SCURR, SOCSO_SCURR,
    --CONTRIBUTION_SCURR
    CDAC_CONTRIBUTION_SCURR,
    SINDA_CONTRIBUTION_SCURR,
    MOSQ_CONTRIBUTION_SCURR,
    EUCF_CONTRIBUTION_SCURR)
) AS PIV;";

            DataTable ds = new DataTable();
            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }

        /// <summary>
        /// Returns bank payout lines: BANKTRX rows matched to EMP_BNK by employee and transaction
        /// id, limited to the login period and cycles, with zero TRAN_AMT rows skipped. TRAN_AMT
        /// and BANK_AMT are then summed per bank, account, receiver name, exchange rate and
        /// currency, so two transfers to one account at different rates stay as separate rows.
        /// </summary>
        public DataTable PaySlip_Get_Bank(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strEmp = BindList(param, param["EmpList"].ToString(), "EMP_NO", dbconn);
            string strCycle = BindList(param, param["Cycles"].ToString(), "CYCLE", dbconn);
            string query =
                @"SET NOCOUNT ON;

SELECT RTRIM(dbo.BANKTRX.EMP_NO) AS EMPCODE,
 RTRIM(dbo.BANKTRX.BANK_AC_NO)AS BANK_AC_NO,
 ISNULL(RTRIM(dbo.EMP_BNK.RECEIVER_BANK_NAME), '') AS BankName,
 SUM(TRAN_AMT)TRAN_AMT,
 EX_RATE, RTRIM(dbo.BANKTRX.CURR_CODE) AS CURR_CODE, BANKTRX.BANK_ID,
 SUM(BANK_AMT)BANK_AMT FROM EMP_BNK
 INNER JOIN BANKTRX ON BANKTRX.EMP_NO = EMP_BNK.EMP_NO AND BANKTRX.TRXID = EMP_BNK.TRANSACTIONID
 WHERE EMP_BNK.EMP_NO IN (" + strEmp + @")
 AND PERIOD = @LoginPeriod
 AND BANKTRX.CYCLE IN (" + strCycle + @") AND TRAN_AMT <> 0
 GROUP BY BANKTRX.EMP_NO, BANKTRX.BANK_ID, BANKTRX.BANK_AC_NO,
 EMP_BNK.RECEIVER_BANK_NAME, BANKTRX.EX_RATE, BANKTRX.CURR_CODE
 SET NOCOUNT OFF;";

            DataTable ds = new DataTable();
            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }

        public DataTable PaySlip_Get_Message(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strEmp = BindList(param, param["EmpList"].ToString(), "EMP_NO", dbconn);
            string query =
                @"SET NOCOUNT ON;

 SELECT EMP_NO,
 CASE WHEN @PayslipMsg = '0' THEN EMPLOYEE.MESSAGE1 ELSE (SELECT TOP 1 P.PAY_MESSAGE1 FROM PAYPARA1 P WHERE PROFILECODE = 'DEFAULT')END AS MESSAGE1,
 CASE WHEN @PayslipMsg = '0' THEN EMPLOYEE.MESSAGE2 ELSE (SELECT TOP 1 P.PAY_MESSAGE2 FROM PAYPARA1 P WHERE PROFILECODE = 'DEFAULT') END AS MESSAGE2
 FROM EMPLOYEE WHERE EMP_NO IN(" + strEmp + @");SET NOCOUNT OFF;";

            DataTable ds = new DataTable();
            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }

        public DataTable Payslip_Get_Com_Image(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query =
                @" SELECT Photograph FROM COMPANIES WHERE CompanyCode=@CompanyCode";

            DataTable ds = new DataTable();
            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }

        public DataTable PaySlip_Get_Leave(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strEmp = BindList(param, param["EmpList"].ToString(), "EMP_NO", dbconn);
            string strCycle = BindList(param, param["Cycles"].ToString(), "CYCLE", dbconn);
            // CUR_MTH is this month's cumulative leave taken minus last month's. With TXTAKE 5 in
            // March and 3 in February it shows 2. In January the lookup month is 0, no row
            // matches, and the whole year-to-date figure counts as the current month. For pay
            // codes, LoginPeriod "202403" makes YEARLY cover periods "202401" to "202403" across
            // all cycles, while CURRENT uses only the chosen cycles.
            string query =
                @"DECLARE @TBLLEAVE AS TABLE (ID INT,EMPCODE VARCHAR(20),[LEAVE_DESC] NVARCHAR(150),ENTITLE FLOAT,[CUR_MTH] FLOAT,[YTD] FLOAT, BALANCE FLOAT)
 INSERT INTO @TBLLEAVE
 SELECT
 CASE WHEN LEAVE_CODE = 'ANNU' THEN 6
 WHEN LEAVE_CODE = 'SICK' THEN 7 END ID,
 RTRIM(O.EMPCODE)AS EMPCODE, CASE WHEN O.LEAVE_CODE = 'ANNU' THEN 'Annual Leave' ELSE 'Sick Leave' END AS LEAVE_DESC,
 O.TXENTITLE AS ENTITLE,
 ISNULL(TXTAKE - ISNULL((SELECT TXTAKE FROM EMP_LVTX WHERE[YEAR] = LEFT(@LoginPeriod, 4) AND MONTH = CONVERT(INT, RIGHT(@LoginPeriod, 2)) - 1
 AND LEAVE_CODE = O.LEAVE_CODE AND EMPCODE = O.EMPCODE), 0), 0) AS CUR_MTH,
 O.TXTAKE AS YTD, O.TXBALANCE AS BALANCE FROM EMP_LVTX AS O WHERE O.[YEAR] = LEFT(@LoginPeriod, 4)AND O.[MONTH] = RIGHT(@LoginPeriod, 2)
 AND O.LEAVE_CODE IN (SELECT* FROM dbo.GetINValue(@Leave))
 AND EMPCODE IN(" + strEmp + @")
 SELECT ID,EMPCODE,[DESC]LEAVE_DESC,ENTITLE,CONVERT(DECIMAL(18,2),[CURRENT]) [CUR_MTH],CONVERT(DECIMAL(18,2),[YEARLY]) [YTD],CONVERT(DECIMAL(18,2),[BALANCE])[BALANCE] FROM 
 (select CASE WHEN PAYCODE = 'NETT_WAGE' THEN 1
 WHEN PAYCODE = 'GROSS_WAGE' THEN 2
 WHEN PAYCODE = 'CPF_WAGE' THEN 3
 WHEN PAYCODE = 'CPFEMP' THEN 4 END ID,
 EMPCODE,
 CASE WHEN PAYCODE = 'NETT_WAGE' THEN 'NETT PAY'
 WHEN PAYCODE = 'CPFEMP' THEN 'Employee CPF'
 WHEN PAYCODE = 'CPF_WAGE' THEN 'CPF Wage'
 ELSE dbo.udf_TitleCase(REPLACE(PAYCODE, '_', ' ')) END[DESC],
 0 ENTITLE,
 SUM(CASE WHEN PAYCODE = 'CPFEMP' THEN ABS(AMT_EE) ELSE AMT_EE END)[CURRENT],
 (SELECT SUM(CASE WHEN PAYCODE = 'CPFEMP' THEN ABS(AMT_EE) ELSE AMT_EE END) FROM P_HTRX P1 WHERE P1.EMPCODE = P_HTRX.EMPCODE
 AND P1.PERIOD BETWEEN LEFT(@LoginPeriod, 4) + '01' AND @LoginPeriod AND P1.PAYCODE = P_HTRX.PAYCODE AND P1.TRIAL_RUN = P_HTRX.TRIAL_RUN)[YEARLY],
 0.0[BALANCE]
 from P_HTRX, EMPLOYEE
 where P_HTRX.EMPCODE = EMPLOYEE.EMP_NO
 and EMPCODE IN(" + strEmp + @")
 and PERIOD = @LoginPeriod AND CYCLE IN(" + strCycle + @")
 and paycode IN('NETT_WAGE', 'GROSS_WAGE', 'CPF_WAGE', 'CPFEMP')
 and TRIAL_RUN <> 'T'
 group by EMPCODE,PAYCODE,TRIAL_RUN
 UNION ALL
 select 5 SEQ,EMPCODE,'Employer CPF'[DESC],0 ENTITLE,
 SUM(AMT_ER)[CURRENT],
 (SELECT SUM(AMT_ER) FROM P_HTRX P1 WHERE P1.EMPCODE = P_HTRX.EMPCODE
 AND P1.PERIOD BETWEEN LEFT(@LoginPeriod, 4) + '01' AND @LoginPeriod AND P1.PAYCODE = P_HTRX.PAYCODE AND P1.TRIAL_RUN = P_HTRX.TRIAL_RUN) [YEARLY],
 0.0 [BALANCE]
 from P_HTRX, EMPLOYEE
 where P_HTRX.EMPCODE=EMPLOYEE.EMP_NO
 and EMPCODE IN(" + strEmp + @")
 and PERIOD = @LoginPeriod AND CYCLE IN(" + strCycle + @")
 and paycode IN('CPFEMP')
 and TRIAL_RUN<> 'T'
 group by EMPCODE, PAYCODE, TRIAL_RUN
 UNION ALL
 SELECT * FROM @TBLLEAVE
 )A WHERE A.[ID] IS NOT NULL ORDER BY EMPCODE,ID";


            DataTable ds = new DataTable();
            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }

        public void PaySlip_TPaySlip_Save(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query =
                @"SET NOCOUNT ON;

INSERT INTO TPAYSLIP(EMPCODE, PERIOD, CYCLE, PAYSLIP, USERID, TPAYSLIP) VALUES (@EMPCODE, @PERIOD, @PayCycle, @PAYSLIP, @USERID, " + param["TPAYSLIP"] + @");

SET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(query, false, param);
        }

        /// <summary>
        /// Deletes stored payslips for the login period and the cycles in "PayCycle". ClearMethod
        /// "1" narrows the employees with the "XQUERY" text, appended after the TPAYSLIP–EMPLOYEE
        /// join condition; it must therefore start with a connective such as AND, or be empty to
        /// match every joined employee. Any other ClearMethod deletes exactly the employees listed
        /// in "EmpList".
        /// </summary>
        public void PaySlip_TPaySlip_Clear(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query = string.Empty;
            string strCycle = BindList(param, param["PayCycle"].ToString(), "CYCLE", dbconn);

            if (param["ClearMethod"].ToString().Trim() == "1")
            {
                query =
                    @"DELETE FROM TPAYSLIP WHERE PERIOD = @LoginPeriod AND CYCLE IN (" + strCycle + @")
 AND EMPCODE IN (SELECT EMPCODE FROM TPAYSLIP,EMPLOYEE WHERE TPAYSLIP.EMPCODE=EMPLOYEE.EMP_NO " + param["XQUERY"] + ")";
            }
            else
            {
                string strEmp = BindList(param, param["EmpList"].ToString(), "EMP_NO", dbconn);
                query =
                    @"DELETE FROM TPAYSLIP WHERE PERIOD = @LoginPeriod AND CYCLE IN (" + strCycle + @")
 AND EMPCODE IN (" + strEmp + @")";
            }

            try
            {
                dbconn.ExecuteNonQuery(query, false, param);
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

        public DataTable PivotMultiCurrencyReport_Get(DbConnect dbconn, Dictionary<string, object> param)
        {
            // The cycle parameters are bound once, and the same names are reused in all three
            // WHERE clauses.
            string strCycle = BindList(param, param["CYCLE"].ToString(), "CYCLE", dbconn);
            // The numeric prefix on PAYCODE fixes the order under ORDER BY EMP_NO, PAYCODE. It
            // runs 1-BASIC, 2-GROSS_WAGE, 3-contributions, then 4-allowances (named from ALLOWNCE
            // for the year of @PERIODFROM, else by code) and statutory shares, then 5-NETT_WAGE,
            // 7-wage bases, 8-SDF and 9-FWL. AMOUNT takes the employer column for HRD and SDF. E
            // is the rate for the employee's foreign currency and P the rate for the transaction's
            // currency, both for the same EXCODE and period.
            string query =
                @"SET NOCOUNT ON;

-----------------------------
-- Without CPFEMP, EPF_EMP --
-----------------------------
SELECT
    EMPSERV.COMPANY, RTRIM(EMPSERV.PERIOD) AS PERIOD, P_HTRX.CYCLE, EMPCODE AS EMP_NO, RTRIM(EMP_NAME) AS EMP_NAME,
    CASE
        WHEN RTRIM(PAYCODE) = 'BASIC' THEN '1-BASIC'
        WHEN RTRIM(PAYCODE) = 'GROSS_WAGE' THEN '2-GROSS_WAGE' 
        WHEN (RTRIM(PAYCODE) = 'CDAC' OR RTRIM(PAYCODE) = 'SINDA' OR RTRIM(PAYCODE) = 'EUCF' OR RTRIM(PAYCODE) = 'MOSQ') THEN '3-' + RTRIM(PAYCODE)
        WHEN RTRIM(PAYCODE) = 'NETT_WAGE' THEN '5-NETT_WAGE'
        WHEN RTRIM(PAYCODE) = 'CPF_WAGE' OR RTRIM(PAYCODE) = 'EPF_WAGE' THEN '7-' + PAYCODE
        WHEN RTRIM(PAYCODE) = 'SDF' THEN '8-' + RTRIM(PAYCODE)
        WHEN RTRIM(PAYCODE) = 'FWL' THEN '9-' + RTRIM(PAYCODE)
    ELSE
        '4-' + ISNULL((SELECT RTRIM([DESC]) FROM ALLOWNCE WHERE ALLOW_CODE = RTRIM(PAYCODE) AND [YEAR] = LEFT(@PERIODFROM, 4)), PAYCODE)
    END AS PAYCODE,
    RTRIM(DEPARTMENT_CODE) AS DEPARTMENT, RTRIM(P_HTRX.COSTCENTER) AS COST_CENTRE, P_HTRX.FCURR_CODE,
    CASE
        WHEN TRANSTYPE IN ('SHIFT', 'OVERTIME', 'LEAVE', 'ABSENT', 'RESTDAY', 'NPL_DAY', 'NPL_HOUR') THEN P_HTRX.FCURR_CODE
    ELSE
        P_HTRX.SCURR_CODE
    END AS SCURR_CODE,
    CASE
        WHEN RTRIM(PAYCODE) IN ('HRD', 'SDF') THEN CONVERT(DECIMAL(18, 2), P_HTRX.AMT_ER )
    ELSE
        CONVERT(DECIMAL(18, 2), P_HTRX.AMT_EE)
    END AS AMOUNT,
    E.EX_RATE,
    CONVERT(DECIMAL(18, 2), P_HTRX.BASE_EXCHANGE_RATE) AS BASE_EXCHANGE_RATE,
    CASE
        WHEN (TRANSTYPE IN ('SHIFT', 'OVERTIME', 'LEAVE', 'ABSENT', 'RESTDAY', 'NPL_DAY', 'NPL_HOUR') OR
              PAYCODE IN ('GROSS_WAGE', 'NETT_WAGE', 'CPF_WAGE',
                          'ABSENT_AMT', 'LATENESS_AMT', 'NPL_AMT', 'OTAMT', 'RESTAMT', 'SHIFTAMT',
		                   'DAILY_RATE', 'HOURLY_RATE',
		                   'TOTAL_ALLOWANCE', 'TOTAL_BONUS', 'TOTAL_DEDUCTION', 'TOTAL_NPL')) THEN 1
    ELSE
        CONVERT(DECIMAL(18, 15), P_HTRX.EXCHANGE_RATE)
    END AS EXCHANGE_RATE,
    CASE
        WHEN PAYCODE IN ('SDF', 'FWL') THEN FAMOUNT_ER
        WHEN TRANSTYPE IN ('SHIFT', 'OVERTIME', 'LEAVE', 'ABSENT', 'RESTDAY', 'NPL_DAY', 'NPL_HOUR') THEN AMT_EE
    ELSE
        FAMOUNT_EE
    END AS ORIGINAL_AMOUNT,
    CASE
        WHEN TRANSTYPE IN ('SHIFT', 'OVERTIME', 'LEAVE', 'ABSENT', 'RESTDAY', 'NPL_DAY', 'NPL_HOUR') THEN AMT_EE
        WHEN PAYCODE IN ('SDF', 'FWL') THEN FAMOUNT_ER * E.EX_RATE
        WHEN TRANSTYPE = 'ALLOW' THEN FAMOUNT_EE * P.EX_RATE
    ELSE
        FAMOUNT_EE * E.EX_RATE
    END AS CONVERTED_AMOUNT
FROM
    EMPLOYEE
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO AND P_HTRX.PERIOD=EMPSERV.PERIOD
    LEFT JOIN dbo.EXRATE AS E ON RTRIM(EMPLOYEE.FCURR_CODE) = RTRIM(E.CURR) AND E.EXCODE = @EXCODE AND E.PERIOD = EMPSERV.PERIOD -- Joined with EMPLOYEE table AS 'E'
    LEFT JOIN dbo.EXRATE AS P ON RTRIM(P_HTRX.FCURR_CODE) = RTRIM(P.CURR) AND P.EXCODE = @EXCODE AND P.PERIOD = P_HTRX.PERIOD -- Joined with P_HTRX table AS 'P'
WHERE
    P_HTRX.PERIOD BETWEEN @PERIODFROM AND @PERIODTO AND EMPSERV.PERIOD BETWEEN @PERIODFROM AND @PERIODTO AND CYCLE IN (" + strCycle + @") AND PAYCODE NOT IN ('CPFEMP', 'EPF_EMP', 'ANLV_BAL', 'BASICNVC', 'NVC', 'TOTAL_GROSS_WAGE')
    " + param["Query"].ToString() + @"

UNION

---------------------------------------
-- Only Amount EE of CPFEMP, EPF_EMP --
---------------------------------------
SELECT
    EMPSERV.COMPANY, RTRIM(EMPSERV.PERIOD) AS PERIOD, P_HTRX.CYCLE, EMPCODE AS EMP_NO, RTRIM(EMP_NAME) AS EMP_NAME,
    CASE
        WHEN PAYCODE = 'CPFEMP' THEN '4-CPFEMPEE'
        WHEN PAYCODE = 'EPF_EMP' THEN '4-EPFEMPEE'
    END AS PAYCODE,
    RTRIM(DEPARTMENT_CODE) AS DEPARTMENT, RTRIM(P_HTRX.COSTCENTER) AS COST_CENTRE, P_HTRX.FCURR_CODE, P_HTRX.SCURR_CODE,
    CONVERT(DECIMAL(18, 2), P_HTRX.AMT_EE) AS AMOUNT,
    EXRATE.EX_RATE,
    CONVERT(DECIMAL(18, 2), P_HTRX.BASE_EXCHANGE_RATE) AS BASE_EXCHANGE_RATE,
    CONVERT(DECIMAL(18, 15), P_HTRX.EXCHANGE_RATE) AS EXCHANGE_RATE,
    FAMOUNT_EE AS ORIGINAL_AMOUNT,
    FAMOUNT_EE * dbo.EXRATE.EX_RATE AS CONVERTED_AMOUNT
FROM
    EMPLOYEE
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO AND P_HTRX.PERIOD=EMPSERV.PERIOD
    LEFT JOIN dbo.EXRATE ON RTRIM(EMPLOYEE.FCURR_CODE) = RTRIM(dbo.EXRATE.CURR) AND dbo.EXRATE.EXCODE = @EXCODE AND dbo.EXRATE.PERIOD = EMPSERV.PERIOD
WHERE
    P_HTRX.PERIOD BETWEEN @PERIODFROM AND @PERIODTO AND EMPSERV.PERIOD BETWEEN @PERIODFROM AND @PERIODTO AND CYCLE IN (" + strCycle + @") AND PAYCODE IN ('CPFEMP', 'EPF_EMP')
    " + param["Query"].ToString() + @"

UNION

---------------------------------------
-- Only Amount ER of CPFEMP, EPF_EMP --
---------------------------------------
SELECT
    EMPSERV.COMPANY, RTRIM(EMPSERV.PERIOD) AS PERIOD, P_HTRX.CYCLE, EMPCODE AS EMP_NO, RTRIM(EMP_NAME) AS EMP_NAME,
    CASE
        WHEN PAYCODE = 'CPFEMP' THEN '4-CPFEMPER'
        WHEN PAYCODE = 'EPF_EMP' THEN '4-EPFEMPER'
    END AS PAYCODE,
    RTRIM(DEPARTMENT_CODE) AS DEPARTMENT, RTRIM(P_HTRX.COSTCENTER) AS COST_CENTRE, P_HTRX.FCURR_CODE, P_HTRX.SCURR_CODE,
    CONVERT(DECIMAL(18, 2), P_HTRX.AMT_ER) AS AMOUNT,
    EXRATE.EX_RATE,
    CONVERT(DECIMAL(18, 2), P_HTRX.BASE_EXCHANGE_RATE) AS BASE_EXCHANGE_RATE,
    CONVERT(DECIMAL(18, 15), P_HTRX.EXCHANGE_RATE) AS EXCHANGE_RATE,
    FAMOUNT_ER AS ORIGINAL_AMOUNT,
    FAMOUNT_ER * dbo.EXRATE.EX_RATE AS CONVERTED_AMOUNT
FROM
    EMPLOYEE
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
    INNER JOIN dbo.EMPSERV ON dbo.EMPLOYEE.EMP_NO = dbo.EMPSERV.EMP_NO AND P_HTRX.PERIOD=EMPSERV.PERIOD 
    LEFT JOIN dbo.EXRATE ON RTRIM(EMPLOYEE.FCURR_CODE) = RTRIM(dbo.EXRATE.CURR) AND dbo.EXRATE.EXCODE = @EXCODE AND dbo.EXRATE.PERIOD = EMPSERV.PERIOD
WHERE
    P_HTRX.PERIOD BETWEEN @PERIODFROM AND @PERIODTO AND EMPSERV.PERIOD BETWEEN @PERIODFROM AND @PERIODTO AND CYCLE IN (" + strCycle + @") AND PAYCODE IN ('CPFEMP', 'EPF_EMP')
    " + param["Query"].ToString() + @"

ORDER BY
    EMP_NO, PAYCODE;

SET NOCOUNT OFF;";

            // CONVERTED_AMOUNT keeps AMT_EE for time-based types and uses P only for allowances;
            // SDF, FWL and all other lines use E. FAMOUNT_EE 100 with E.EX_RATE 3.2 gives 320.
            // When the LEFT JOIN finds no rate, the converted amount is NULL while ORIGINAL_AMOUNT
            // is still filled.
            DataTable ds = new DataTable();
            dbconn.FillTable(query, false, ref ds, param);

            return ds;
        }
    }
}
