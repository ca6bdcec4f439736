/*
 * Returns one row per employee and payroll entry for a company, period and pay code, with a row
 * number, the absolute employee amount and a hide-wage flag, by running a single SQL query filled
 * into a new DataTable.
 */
using System.Collections.Generic;
using Lorrerex.DbUtil;
using System.Data;

using Lorrerex.eSolution.ePayroll.BO;
namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// DataAccessObject for TabungHaji
    /// </summary>
    public  class TabungHajiDAL
    {        
      
        /// <summary>
        /// param must contain "WQuery" and "Query" keys, whose text is spliced into the SQL as-is;
        /// the whole dictionary also goes to FillTable.
        /// </summary>
        public DataTable Get(DbConnect dbconn, Dictionary<string, object> param)
        {
            // HideWage is 'H' for every row when @IsHideWage is 'Y', and blank for 'N'. For 'Q',
            // it is 'H' only for employees matched by WQuery. Any other value gives NULL.
            string sql = @"SET NOCOUNT ON;

SELECT
    ROW_NUMBER() OVER (ORDER BY dbo.EMPLOYEE.EMP_NO) AS [RowNo],
    RTRIM(EMP_NO) AS EMP_NO, RTRIM(EMP_NAME) AS EMP_NAME, ISNULL(RTRIM(NEW_IC), '') AS NEW_IC, ABS(" + Query.Decrypt("dbo.P_HTRX.AMT_EE", dbconn.IsEncrypt) + @") AS Amount,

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
    INNER JOIN dbo.P_HTRX ON dbo.EMPLOYEE.EMP_NO = dbo.P_HTRX.EMPCODE
WHERE
    COMPANYCODE = @CompanyCode AND
    ((dbo.EMPLOYEE.LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate) OR (dbo.EMPLOYEE.LAST_PAYMENT_DATE IS NULL OR dbo.EMPLOYEE.LAST_PAYMENT_DATE = '1900-01-01') OR (@Year <YEAR(dbo.EMPLOYEE.LAST_PAYMENT_DATE)))
    " + param["Query"].ToString() + @"
    AND dbo.P_HTRX.PERIOD = @Period AND
    dbo.P_HTRX.PAYCODE = @PayCode
    AND(P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL); 

SET NOCOUNT OFF;";

            DataTable dtTabungHaji = new DataTable();
            dbconn.FillTable(sql, false, ref dtTabungHaji, param);
            return dtTabungHaji;
        }

    

        
      
    }
}
