/*
 * Reads the benefits an employee had not handed back by termination, meaning rows of BENEFIT whose
 * RETURN_DATE is after the employee's TERMINATION_DATE or is null. Each row also carries a
 * description looked up in CODE under category 'BFF'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class BenefitDAL
    {
        Dictionary<string, object> param;
        public const string tablename = "BENEFIT";

        public BenefitDAL() { }

        public DataTable LoadData_EmployeeBenefitResignation(Period period, List<Employee> emplst, ReportUtility reportUtil, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strsql = @"select EMPLOYEE.EMP_NO,BENEFIT_CODE,
(SELECT RTRIM([DESC]) from CODE WHERE CODE=RTRIM(BENEFIT.BENEFIT_CODE) and CATEGORY='BFF') [DESCRIPTION],
QUANTITY,ISSUED_DATE,RETURN_DATE,AMOUNT from BENEFIT,EMPLOYEE 
where EMPLOYEE.EMP_NO=BENEFIT.EMP_CODE
and (RETURN_DATE>TERMINATION_DATE OR RETURN_DATE is null) 
AND EMPLOYEE.EMP_NO in (";
            param = new Dictionary<string, object>();
            // Only emplst[0].Value is read, as comma-separated employee numbers; each is trimmed,
            // stripped of surrounding single quotes and has doubled quotes undone, so "'E1', 'E2'"
            // binds EMP_NO0 = E1 and EMP_NO1 = E2 in the IN list.
            string[] empNos = emplst[0].Value.Split(',');
            for (int i = 0; i < empNos.Length; i++)
            {
                string pname = dbconn.ParamSyntax + "EMP_NO" + i;
                strsql += (i > 0 ? "," : "") + pname;
                param.Add(pname, empNos[i].Trim().Trim('\'').Replace("''", "'"));
            }
            strsql += ")";
            try
            {
                dbconn.FillTable(strsql, dbconn.dbTrans, ref dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }
            
            return dt;
        }
    }
}
