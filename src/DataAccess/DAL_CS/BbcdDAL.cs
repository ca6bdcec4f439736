/*
 * Runs one SQL Server query that, for each company returned by dbo.GetCycle, sums the employee and
 * employer amounts of payroll history rows for one pay code and period. It pairs that total with
 * the company's name, its CFUND_NO statutory value and its address contact fields, and returns the
 * rows in a DataTable.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class BbcdDAL
    {
        public DataTable Get(DbConnect dbconn, Dictionary<string, object> param, string tableName = null)
        {
            // TotalEPF adds the absolute employee amounts to the signed employer amounts, each
            // column passed through Query.Decrypt with dbconn.IsEncrypt; employee rows -100 and
            // -50 with employer rows 130 and 65 give 150 + 195 = 345. The address columns are in
            // GROUP BY, so a company with two Addresses rows yields two result rows.
            string cmd = @"
SET NOCOUNT ON;

SELECT
    dbo.EMPLOYEE.COMPANY_CODE, dbo.Companies.CompanyName, dbo.STATUTORY.TRANSVALUE,
    ISNULL(Address1, '') AS Address1, ISNULL(Address2, '') AS Address2, ISNULL(Address3, '') AS Address3, ISNULL(Postal, '') AS Postal, ISNULL(UPPER(EmergencyContact), '') AS EmergencyContact, ISNULL(DESIGNATION, '') AS DESIGNATION, ISNULL(PhoneNumber, '') AS PhoneNumber, ISNULL(Email, '') AS Email, ISNULL(FaxNumber, '') AS FaxNumber, ISNULL(RTRIM(LTRIM(OFFICEPHONE)), '') AS OFFICEPHONE,
    ISNULL(SUM(ABS(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @")) + SUM(" + Query.Decrypt("AMT_ER", dbconn.IsEncrypt) + @"), 0) AS TotalEPF
FROM
    dbo.P_HTRX
    INNER JOIN dbo.EMPLOYEE ON dbo.P_HTRX.EMPCODE = dbo.EMPLOYEE.EMP_NO
    INNER JOIN dbo.STATUTORY ON dbo.EMPLOYEE.COMPANY_CODE = dbo.STATUTORY.COMPANYCODE
    INNER JOIN dbo.Companies ON dbo.EMPLOYEE.COMPANY_CODE = dbo.Companies.CompanyCode
    INNER JOIN dbo.Addresses ON dbo.EMPLOYEE.COMPANY_CODE = dbo.Addresses.COMPANYCODE
WHERE
    PAYCODE = @PayCode AND PERIOD = @Period AND
    dbo.EMPLOYEE.COMPANY_CODE IN (SELECT * FROM dbo.GetCycle(@COMPANYCODE)) AND
    dbo.STATUTORY.TRANSTYPE = 'CFUND_NO'
GROUP BY
    dbo.EMPLOYEE.COMPANY_CODE, dbo.Companies.CompanyName, dbo.STATUTORY.TRANSVALUE,
    dbo.Addresses.Address1, dbo.Addresses.Address2, dbo.Addresses.Address3, dbo.Addresses.Postal, dbo.Addresses.EmergencyContact, dbo.Addresses.DESIGNATION, dbo.Addresses.PhoneNumber, dbo.Addresses.Email, dbo.Addresses.FaxNumber, dbo.Addresses.OFFICEPHONE;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(cmd, false, ref dt, param);
            return dt;
        }
    }
}
