/*
 * Builds the list of HRD wages and contributions for each employee of one company and period,
 * summed from YTDEMPL.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class HrdDAL
    {
        /// <summary>
        /// Besides the SQL values Period and COMPANYCODE, param has to carry "SortBy" and "Query",
        /// whose text is pasted into the SQL. SortBy becomes the ROW_NUMBER order, and Query
        /// follows the COMPANYCODE test, so it must be empty or start with AND. Each summed column
        /// expression comes from Query.Decrypt with the connection's IsEncrypt flag, and employees
        /// whose two sums are both zero are left out.
        /// </summary>
        public DataTable Get(DbConnect dbconn, Dictionary<string, object> param, string tableName)
        {
            string query = "SET NOCOUNT ON;\n\n" +

                "SELECT\n" +
                "    ROW_NUMBER() OVER (ORDER BY " + param["SortBy"].ToString() + ") AS [RowNo], dbo.EMPLOYEE.EMP_NO, dbo.EMPLOYEE.EMP_NAME, ISNULL(dbo.EMPLOYEE.EMP_PASS_AC_NO, '') AS WORKER_TYPE,\n" +
                "    A.HRD_WAGE AS HRDWages, A.HRD AS HRDContribution, '' AS HideWage\n" +
                "FROM\n" +
                "    dbo.EMPLOYEE\n" +
                "    INNER JOIN\n" +
                "    (\n" +
                "        SELECT EMP_CODE, ISNULL(SUM(" + Query.Decrypt("HRD_WAGE", dbconn.IsEncrypt) + "), 0) AS HRD_WAGE, ISNULL(SUM(" + Query.Decrypt("HRD", dbconn.IsEncrypt) + "), 0) AS HRD\n" +
                "        FROM dbo.YTDEMPL\n" +
                "        WHERE PERIOD = @Period\n" +
                "        GROUP BY EMP_CODE\n" +
                "    ) AS A ON dbo.EMPLOYEE.EMP_NO = A.EMP_CODE\n" +
                "WHERE\n" +
                "    ((A.HRD_WAGE <> 0) OR (A.HRD <> 0)) AND\n" +
                "    dbo.EMPLOYEE.COMPANYCODE = @COMPANYCODE\n" +
                "    " + param["Query"].ToString() + "\n\n" +

                "SET NOCOUNT OFF;";

            // The result table takes tableName as its name.
            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(query, false, ref dt, param);

            return dt;
        }
    }
}
