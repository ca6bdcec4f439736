/*
 * Builds and runs a per-employee EPF report for one payroll period and returns it as a named
 * DataTable. GetReport picks one of two SQL texts. If the parameters carry an employer EPF account
 * number, employees are matched through EMP_PAYITEM_MY on that account. Otherwise they are matched
 * on company code. Both texts sum non-trial P_HTRX rows for the period into total, wage, employer
 * and employee figures, keep employees with a nonzero employer or employee amount, and number rows
 * in the caller's sort order.
 */
using System.Collections.Generic;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class EPFReturnDAL
    {
        public DataTable GetReport(DbConnect dbconn, Dictionary<string, object> param, string tableName)
        {
            string query = string.Empty;

            // The branch depends only on whether the key is present, not on its value.
            if (param.ContainsKey("EmployerEPFAccountNo"))
            {
                // TotalEPF adds the absolute employee amounts to the employer amounts, so AMT_EE
                // -110 and AMT_ER 130 give 240. The column expressions come from Query.Decrypt,
                // chosen by dbconn.IsEncrypt. TRIAL_RUN 'T' rows are excluded while NULL rows are
                // kept, which is why the IS NULL test is needed. Filtering on ER_EPF_ACC drops
                // employees with no EMP_PAYITEM_MY row, and the final GROUP BY collapses repeats
                // from that join.
                query = @"SELECT
   dbo.EMPLOYEE.EMP_NO, dbo.EMPLOYEE.EMP_NAME, dbo.EMPLOYEE.FUND_AC_NO, dbo.EMPLOYEE.NK_NO, dbo.EMPLOYEE.NEW_IC, TblTotalEPF.TotalEPF,
   TblEE.EPFWages, TblER.EmployerEPF, TblCPFEMP.EmployeeEPF, ROW_NUMBER() OVER (ORDER BY " + param["SortBy"].ToString() + @") AS [RowNo]
FROM
	dbo.EMPLOYEE
   LEFT JOIN dbo.EMP_PAYITEM_MY ON dbo.EMPLOYEE.EMP_NO = dbo.EMP_PAYITEM_MY.EMP_NO
	LEFT JOIN
	(
		SELECT EMPCODE, SUM(ABS(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + ")) + SUM(" + Query.Decrypt("AMT_ER", dbconn.IsEncrypt) + @") AS TotalEPF FROM dbo.P_HTRX WHERE PAYCODE = 'EPF_EMP' AND PERIOD = @Period AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL)
       GROUP BY EMPCODE
	) AS TblTotalEPF ON dbo.EMPLOYEE.EMP_NO = TblTotalEPF.EMPCODE
	LEFT JOIN
	(
		SELECT EMPCODE, SUM(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @") AS EPFWages FROM dbo.P_HTRX WHERE PAYCODE = 'EPF_WAGE' AND PERIOD=@Period AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
	) AS TblEE ON dbo.EMPLOYEE.EMP_NO = TblEE.EMPCODE
	LEFT JOIN
	(
		SELECT EMPCODE, SUM(" + Query.Decrypt("AMT_ER", dbconn.IsEncrypt) + @") AS EmployerEPF FROM dbo.P_HTRX WHERE PAYCODE = 'EPF_EMP' AND PERIOD=@Period AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
	) AS TblER ON dbo.EMPLOYEE.EMP_NO = TblER.EMPCODE
	LEFT JOIN
	(
		SELECT EMPCODE, SUM(ABS(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @")) AS EmployeeEPF FROM dbo.P_HTRX WHERE PAYCODE = 'EPF_EMP' AND PERIOD=@Period AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
	) AS TblCPFEMP ON dbo.EMPLOYEE.EMP_NO = TblCPFEMP.EMPCODE
WHERE
    dbo.EMP_PAYITEM_MY.ER_EPF_ACC = @EmployerEPFAccountNo
    " + param["Query"].ToString() + @"
AND (TblER.EmployerEPF <> 0 OR TblCPFEMP.EmployeeEPF <> 0)
GROUP BY
    dbo.EMPLOYEE.EMP_NO, dbo.EMPLOYEE.EMP_NAME, dbo.EMPLOYEE.FUND_AC_NO, dbo.EMPLOYEE.NK_NO, dbo.EMPLOYEE.NEW_IC, TblTotalEPF.TotalEPF,
    TblEE.EPFWages, TblER.EmployerEPF, TblCPFEMP.EmployeeEPF;";
                }
                else
                {
                    // Same sums as the account branch, but employees are selected by COMPANYCODE
                    // and EMP_PAYITEM_MY is not joined.
                    query = @"SELECT
   EMP_NO, EMP_NAME, FUND_AC_NO, NK_NO, NEW_IC, TblTotalEPF.TotalEPF,
   TblEE.EPFWages, TblER.EmployerEPF, TblCPFEMP.EmployeeEPF, ROW_NUMBER() OVER (ORDER BY " + param["SortBy"].ToString() + @") AS [RowNo]
FROM
	dbo.EMPLOYEE
	LEFT JOIN
	(
		SELECT EMPCODE, SUM(ABS(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + ")) + SUM(" + Query.Decrypt("AMT_ER", dbconn.IsEncrypt) + @") AS TotalEPF FROM dbo.P_HTRX WHERE PAYCODE = 'EPF_EMP' AND PERIOD = @Period AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL)
       GROUP BY EMPCODE
	) AS TblTotalEPF ON EMP_NO = TblTotalEPF.EMPCODE
	LEFT JOIN
	(
		SELECT EMPCODE, SUM(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @") AS EPFWages FROM dbo.P_HTRX WHERE PAYCODE = 'EPF_WAGE' AND PERIOD=@Period AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
	) AS TblEE ON EMP_NO = TblEE.EMPCODE
	LEFT JOIN
	(
		SELECT EMPCODE, SUM(" + Query.Decrypt("AMT_ER", dbconn.IsEncrypt) + @") AS EmployerEPF FROM dbo.P_HTRX WHERE PAYCODE = 'EPF_EMP' AND PERIOD=@Period AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
	) AS TblER ON EMP_NO = TblER.EMPCODE
	LEFT JOIN
	(
		SELECT EMPCODE, SUM(ABS(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @")) AS EmployeeEPF FROM dbo.P_HTRX WHERE PAYCODE = 'EPF_EMP' AND PERIOD=@Period AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY EMPCODE
	) AS TblCPFEMP ON EMP_NO = TblCPFEMP.EMPCODE
WHERE
    dbo.EMPLOYEE.COMPANYCODE = @COMPANYCODE
    " + param["Query"].ToString() + @"
AND (TblER.EmployerEPF <> 0 OR TblCPFEMP.EmployeeEPF <> 0)
GROUP BY
    EMP_NO, EMP_NAME, FUND_AC_NO, NK_NO, NEW_IC, TblTotalEPF.TotalEPF,
    TblEE.EPFWages, TblER.EmployerEPF, TblCPFEMP.EmployeeEPF;";
                }
            
			DataTable dt = new DataTable(tableName);
			
			// The result can be empty when no employee has a nonzero EPF amount for the period.
			dbconn.FillTable(query, false, ref dt, param);
			
			return dt;
        }
    }
}
