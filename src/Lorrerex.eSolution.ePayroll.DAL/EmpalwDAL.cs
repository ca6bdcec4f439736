/*
 * Reads the negative allowance rows (deductions) in EMP_ALW for a list of employees, joined to
 * EMPLOYEE, and works out an outstanding balance for each row. The employee numbers come as one
 * comma-separated string, are split into values and bound as numbered parameters, and the
 * placeholder prefix is then switched to the connection's parameter syntax.
 */
using System;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using System.Collections.Generic;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class EmpalwDAL
    {
        private Dictionary<string, object> param;
        public const string tablename = "EMP_ALW";


        public EmpalwDAL()
        { }


        public DataTable LoadData_EmployeeDeductionResignation(BO.Period period, List<BO.Employee> emplst, BO.ReportUtility reportUtil, DbConnect dbconn)
        {

            DataTable dt = new DataTable();
            // Only the first entry's Value is read, and it carries every employee number; an empty
            // emplst throws here.
            List<string> empNos = SplitEmployeeNumbers(emplst[0].Value);
            List<string> empParams = new List<string>();
            param = new Dictionary<string, object>();
            // For example, "'A1','B2'" gives @EMP_NO0=A1 and @EMP_NO1=B2.
            for (int i = 0; i < empNos.Count; i++)
            {
                empParams.Add("@EMP_NO" + i);
                param.Add(dbconn.ParamSyntax + "EMP_NO" + i, empNos[i]);
            }
            // With no ENDDATE the balance is AMT; otherwise AMT times the months from termination
            // to ENDDATE, so -50 over 3 months gives -150.
            string sql = "select EMPLOYEE.EMP_NO,ALLOW_CODE,[DESCRIPTION],AMT,EFFDATE,ENDDATE, \r\n" +
                "case when ENDDATE is null then AMT else amt*DATEDIFF(MONTH,TERMINATION_DATE,ENDDATE) end OUTBALANCE \r\n" +
                "from EMP_ALW,EMPLOYEE \r\n" +
                "where EMPLOYEE.EMP_NO=EMP_ALW.EMP_NO\r\n" +
                "and amt<0\r\n" +
                "AND EMPLOYEE.EMP_NO in (" + string.Join(",", empParams) + ")";
            // This matches the placeholders to the param keys, which already use ParamSyntax.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                // An error reported through ErrMsg is raised as an exception.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        private static List<string> SplitEmployeeNumbers(string value)
        {
            List<string> result = new List<string>();
            if (string.IsNullOrEmpty(value))
                return result;
            foreach (string part in value.Split(','))
            {
                string item = part.Trim();
                // This strips the N of an N'...' literal, then the quotes, and turns doubled
                // quotes back into one, so "N'O''Neil'" becomes O'Neil.
                if (item.StartsWith("N'"))
                    item = item.Substring(1);
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                else if (item.Length == 0)
                    continue;
                result.Add(item);
            }
            return result;
        }

    }
}
