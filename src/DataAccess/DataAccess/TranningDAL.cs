/*
 * Returns training-bond rows for employees who have a termination date, for a caller-given list of
 * employee numbers. The company code selects between two table layouts, and both shapes return
 * EMP_NO, DESCRIPTION, the bond start and end dates, and SPONSER.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Linq;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// DataAccessObject for Training
    /// </summary>
    public class TranningDAL
    {
        public const string tablename = "TRAINING";
        Dictionary<string, object> param = null;
        public TranningDAL()
        {
        }
        #region Get All
        /// <summary>
        /// Only emplst[0] is read, so the list must have at least one element or indexing throws.
        /// Its Value is a comma-separated list, and each entry gets its own parameter: with
        /// ParamSyntax ":" and two entries, empNos becomes ":EMP_NO0,:EMP_NO1". Each value is
        /// trimmed of spaces and of leading and trailing single quotes, and doubled quotes are
        /// collapsed, so "'AB''C'" becomes AB'C. The placeholders are built with ParamSyntax
        /// directly, so this SQL needs no '@' replacement.
        /// </summary>
        public DataTable LoadData_EmployeeTranningResignation(Period period, List<Employee> emplst, ReportUtility reportUtil, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlselect = string.Empty;
            param = new Dictionary<string, object>();
            string empNos = string.Empty;
            string[] emps = emplst[0].Value.Split(',');
            for (int i = 0; i < emps.Length; i++)
            {
                empNos += (i > 0 ? "," : "") + dbconn.ParamSyntax + "EMP_NO" + i;
                param.Add(dbconn.ParamSyntax + "EMP_NO" + i, emps[i].Trim().Trim('\'').Replace("''", "'"));
            }
            // One exact, trimmed company code reads from LRN_TRANS and LRN_TRANS_BOND and reports
            // COURSE_FEE as SPONSER. Every other company reads TRAINING with the course
            // description from CODE (category 'ED') and applies DISTINCT. Both keep rows where the
            // bond end date is after the termination date or is missing.
            if (reportUtil.Company.ToString().Trim() == "SAMHSACSHR")
                sqlselect = @"SELECT E.EMP_NO, LT.COURSE_CODE AS [DESCRIPTION],
 LTB.[START_DATE] AS BOND_STARTDATE, LTB.END_DATE AS BOND_ENDDATE,
 LT.COURSE_FEE AS SPONSER
 FROM LRN_TRANS LT
 LEFT JOIN LRN_TRANS_BOND LTB ON LT.ID = LTB.ID
 LEFT JOIN EMPLOYEE E ON E.EMP_NO = LT.EMP_NO
 WHERE TERMINATION_DATE IS NOT NULL AND ((LTB.END_DATE > TERMINATION_DATE) OR 
 (LTB.END_DATE IS NULL) OR LTB.END_DATE IS NULL)
 AND E.EMP_NO in (" + empNos + ")";
            else
                sqlselect = @"select distinct EMPLOYEE.EMP_NO,COURSE_CODE,
(SELECT RTRIM([DESC]) from CODE WHERE CODE=RTRIM(TRAINING.COURSE_CODE) and CATEGORY='ED') [DESCRIPTION],
BOND_STARTDATE,BOND_ENDDATE,SPONSER from TRAINING,EMPLOYEE 
where EMPLOYEE.EMP_NO=TRAINING.EMP_CODE
and (END_DATE>TERMINATION_DATE OR END_DATE is null)
AND EMPLOYEE.EMP_NO in (" + empNos + ")";
            try
            {
                // dt is passed by ref here, unlike the FillTable calls in the other DAL classes.
                dbconn.FillTable(sqlselect, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { param = null; }
            return dt;
        }
        #endregion
    }
}
