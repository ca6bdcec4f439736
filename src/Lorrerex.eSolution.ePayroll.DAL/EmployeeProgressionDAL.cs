using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class EmployeeProgressionDAL
    {
        private Dictionary<string, object> param;

        /// <summary>
        /// The employee's progression (EMP_PROS) rows with their salaries, latest pay effective date first.
        /// </summary>
        public DataTable LoadSalaryByEmpNoOrderByPayEffDateAndID(EmployeeProgression empprog, DbConnect dbconn)
        {
            string sql = @"SELECT ID, EMP_NO, PAY_EFFECTIVE_DATE,
" + Query.Decrypt("OLD_SALARY", dbconn.IsEncrypt) + @" OLD_SALARY,
" + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + @" NEW_SALARY,
" + Query.Decrypt("INCREMENT_AMT", dbconn.IsEncrypt) + @" INCREMENT_AMT
FROM EMP_PROS
WHERE EMP_NO = @EmpNo
ORDER BY PAY_EFFECTIVE_DATE DESC, ID DESC";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EmpNo", empprog.Employee.No }
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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
    }
}
