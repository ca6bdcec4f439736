/*
 * Lists employees with a nonzero summed amount for one pay code in one period, across the
 * companies returned by dbo.GetCycle for a company code. Hire and termination dates are shown only
 * when they fall in that period.
 */
using System.Collections.Generic;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class Form8ADAL
    {
        public DataTable Get(DbConnect dbconn, Dictionary<string, object> param, string tableName = null)
        {
            // Style 103 gives dd/mm/yyyy, so characters 7–10 plus 4–5 form yyyymm for comparison
            // with @Period; other dates come out NULL. PlusVal adds the absolute employee amounts
            // to the employer amounts. The INNER JOIN drops employees with no matching P_HTRX
            // rows.
            string query = @"SET NOCOUNT ON;

SELECT
    RTRIM(LTRIM(COMPANYCODE)) AS COMPANYCODE, EMP_NO, RTRIM(LTRIM(EMP_NAME)) AS EMP_NAME, LTRIM(RTRIM(NEW_IC)) AS NEW_IC, LTRIM(RTRIM(OLD_IC)) AS OLD_IC,
    CASE WHEN SUBSTRING(CONVERT(VARCHAR(10), HIRED_DATE, 103), 7, 4) + SUBSTRING(CONVERT(VARCHAR(10), HIRED_DATE, 103), 4, 2) = @Period THEN HIRED_DATE END AS 'HIRED_DATE',
    CASE WHEN SUBSTRING(CONVERT(VARCHAR(10), TERMINATION_DATE, 103), 7, 4) + SUBSTRING(CONVERT(VARCHAR(10), TERMINATION_DATE, 103), 4, 2) = @Period THEN TERMINATION_DATE END AS 'TERMINATION_DATE',
    PlusSocsco.PlusVal, ROW_NUMBER() OVER (ORDER BY EMP_NAME) AS [RowNo]
FROM
    dbo.EMPLOYEE
    INNER JOIN
    (
        SELECT EMPCODE, SUM(ABS(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + ")) + SUM(" + Query.Decrypt("AMT_ER", dbconn.IsEncrypt) + @") AS [PlusVal] FROM dbo.P_HTRX WHERE PAYCODE = @PayCode AND PERIOD = @Period AND (TRIAL_RUN <> 'T' OR TRIAL_RUN IS NULL) GROUP BY EMPCODE
    ) AS PlusSocsco ON EMP_NO = PlusSocsco.EMPCODE
WHERE
    PlusSocsco.PlusVal <> 0 " + param["Query"].ToString() + @" AND
    dbo.EMPLOYEE.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@COMPANYCODE))
GROUP BY
    COMPANYCODE, EMP_NO, EMP_NAME, NEW_IC, OLD_IC, HIRED_DATE, TERMINATION_DATE, PlusSocsco.PlusVal;

SET NOCOUNT OFF;";

			DataTable dt = new DataTable(tableName);
			
			dbconn.FillTable(query, false, ref dt, param);
			
			return dt;
        }
    }
}
