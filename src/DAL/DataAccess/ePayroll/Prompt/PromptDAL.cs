/*
 * Reads and updates PROMPT rows keyed by user, report type and report code, and builds employee
 * lists for automatic prompts by filtering a date column over a range. The three loaders use @
 * placeholders that are swapped for ParamSyntax, with values supplied through the shared param
 * field. The update and the four GetAutoPrompt builders instead assemble SQL text directly,
 * sending text values through EscapeQuote while column names, table names and the XQuery and
 * UQuery fragments go in unquoted. Failure is detected either by a non-blank ErrMsg or by
 * FillTable or ExecuteNonQuery returning false, and is rethrown as an Exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PromptDAL
    {
        /// <summary>
        /// Set by the three loaders; the first two clear it in finally, while LoadPromptByUserId
        /// has no finally and leaves its dictionary in place.
        /// </summary>
        private Dictionary<string, object> param = null;                
        public const string tablename = "Prompt";

        public PromptDAL()
        { }

        /// <summary>
        /// Doubles every single quote so the value stays inside one '...' literal, turning O'Neil
        /// into O''Neil; Convert.ToString maps a null object to an empty string, so null yields ''.
        /// </summary>
        private static string EscapeQuote(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        #region Class methods

        /// <summary>
        /// Load prompt records by type, code and user
        /// </summary>
        /// <returns></returns>
        public DataTable LoadbyTypeandCodeandUserID(Prompt prompt, DbConnect dbconn)
        {
            DataTable Model = new DataTable();
            string strSql = "select * from Prompt where RPTTYPE=@RptType and REPCODE=@RepCode and USERID=@UserID";
               // A Prompt whose User is null throws here while the parameters are built, before
               // any query runs.
               param = new Dictionary<string, object>
               {
                   {dbconn.ParamSyntax + "RptType",prompt.Type},
                   {dbconn.ParamSyntax + "UserID",prompt.User.UserID},
                   {dbconn.ParamSyntax + "RepCode",prompt.Code}
               };
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
                        
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, Model, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {                
                throw ex;                
            }
            finally
            {
                param = null;
            }
            return Model;
        }

        /// <summary>
        /// Load by UserID
        /// </summary>
        /// <returns></returns>
        public DataTable OpenPromptSetTablebyUserId(Prompt prompt, DbConnect dbconn)
        {
            DataTable Model = new DataTable();
            string strSql = @"select * from Prompt where RPTTYPE=@RptType and USERID=@UserID 
and TABLENAME in('EMPLOYEE','EMPLOYMT','EMP_PROS','EMPMISC') order by REPCODE";
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "RptType",prompt.Type},
                {dbconn.ParamSyntax + "UserID",prompt.User.UserID}
            };
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
                       
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, Model, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {              
                throw ex;                
            }
            finally
            {
                param = null;
            }
            return Model;
        }

        /// <summary>
        /// Load
        /// </summary>
        /// <returns></returns>
        public DataTable LoadPromptByUserId(Prompt prompt, DbConnect dbconn)
        {            
            DataTable Model = new DataTable();
            string strSql = @"select * from PROMPT where USERID=@UserID
AND ENABLED='1' AND TABLENAME IN ('EMPLOYEE','EMPMISC','EMPLOYMT','EMP_PROS') order by RPTTYPE,REPCODE";
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "UserID",prompt.User.UserID}                                
            };
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
                       
            // Here the boolean returned by FillTable is the failure signal instead of ErrMsg;
            // ENABLED is compared as the text '1', and rows come sorted by RPTTYPE, then REPCODE.
            bool CheckResult = dbconn.FillTable(strSql, dbconn.dbTrans, Model, param);
            if (!CheckResult)
            {
                throw new Exception(dbconn.ErrMsg.ToString());
            }
            return Model;            
        }


        #endregion

        #region Common Methods

        /// <summary>
        /// Update into Prompt
        /// </summary>
        /// <returns>return true of false</returns>
        public bool UpdatePromptProfileItem(Prompt promptObj, DbConnect dbconn)
        {
            // Text values are escaped and quoted, but PrdMonth, Options and MonthValue are
            // appended bare, so each must print as a SQL numeric literal; an Options of 2 gives
            // ",OPTIONS=2".
            string strSql = "update PROMPT set ENABLED='" + EscapeQuote(promptObj.Enabled) + "',PRDMTH=" + promptObj.PrdMonth + ",OPTIONS=" + promptObj.Options + ",MONTHVALUE=" + promptObj.MonthValue + " ";
            // Only SVS prompts also get REPDESC and FIELDNAME rewritten; each fragment ends in a
            // space, so the following "where" stays a separate word.
            if (promptObj.Type == "SVS")
            {
                strSql = strSql + ",REPDESC='" + EscapeQuote(promptObj.RptDescr) + "', FIELDNAME = '" + EscapeQuote(promptObj.FieldName) + "' ";
            }
            strSql = strSql + "where USERID='" + EscapeQuote(promptObj.User.UserID) + "' and REPCODE='" + EscapeQuote(promptObj.Code) + "' and RPTTYPE='" + EscapeQuote(promptObj.Type) + "'";
                       
            bool CheckResult = dbconn.ExecuteNonQuery(strSql,false);
            if (!CheckResult)
            {
                throw new Exception(dbconn.ErrMsg.ToString());
            }
            // Always true when reached, because a false result from ExecuteNonQuery has already
            // thrown.
            return CheckResult;

        }


        /// OTH
        public DataTable GetAutoPrompt_OTH_ByEmployee(Company company, string FieldName, string sTableName, string StartDate, string EndDate, string BirthMonthRange, Query query, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            // Department and occupation descriptions are looked up in CODE by categories DEP and
            // OCU; the date field is formatted with style 103 (dd/mm/yyyy) and aliased back to
            // FieldName on the next line.
            string sSortString = "select EMP_NO,EMP_NAME,(select RTRIM([DESC]) [DESC] from code where CODE=DEPARTMENT_CODE and CATEGORY='DEP') DEPARTMENT_CODE,\r\n(select RTRIM([DESC]) [DESC] from code where CODE=OCCUPATION_CODE and CATEGORY='OCU') OCCUPATION_CODE,\r\nconvert(varchar(12),"+ FieldName + ",103)";
            sSortString += (FieldName != "DOB" ? FieldName + " From " + sTableName : "DOB From EMPLOYEE");
            // For DOB, style 12 renders yymmdd and characters 3 to 4 are the month, so 14 July
            // 1985 gives 850714 and month 07. BirthMonthRange goes into IN (...) unchanged and
            // must already be a SQL list such as '07','08'. Other fields use BETWEEN, which
            // includes both StartDate and EndDate.
            sSortString += (FieldName != "DOB" ? @" where " + FieldName + " between '" + EscapeQuote(StartDate) + "' and '" + EscapeQuote(EndDate) + "' AND EMP_NO <> '' " : @" where subString(CONVERT(CHAR(6),DOB,12),3,2) in (" + BirthMonthRange + ")  AND EMP_NO <> '' ");
            // XQuery and UQuery are appended as raw SQL after the WHERE conditions, so each must
            // begin with its own AND or OR.
            sSortString += query.XQuery + "\r\n";
            sSortString += query.UQuery + "\r\n";
            
            if (company.Code != "" && company.Code != "ALL")
                sSortString += "and COMPANYCODE='" + EscapeQuote(company.Code) + "'";

             // Keeps only rows with TERMINATION_STATUS 'AC' and a termination date that is empty,
             // NULL or '01/01/1900'. Columns are qualified with sTableName even in the DOB branch,
             // where FROM names EMPLOYEE, so there sTableName must be EMPLOYEE.
             sSortString += " AND " + sTableName + ".TERMINATION_STATUS = 'AC' AND (" + sTableName + ".TERMINATION_DATE='' OR " +
                 sTableName + ".TERMINATION_DATE IS NULL OR " + sTableName + ".TERMINATION_DATE='01/01/1900') ";                      

            bool CheckResult = dbconn.FillTable(sSortString, false, ref dtb);
            if (!CheckResult)
            {
                throw new Exception(dbconn.ErrMsg.ToString());
            }
            return dtb;
        }

        public DataTable GetAutoPrompt_OTH_By_EMPLOYMT_EMP_PROS(Company company, string FieldName, string sTableName, string StartDate, string EndDate, Query query, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            // Joins EMPLOYEE A to sTableName B on EMP_NO and filters B.FieldName by the range.
            // Unlike the other builders, it adds no termination filter, so terminated employees
            // appear in the result.
            string sSortString = @"select A.EMP_NO,EMP_NAME,(select RTRIM([DESC]) [DESC] from code where CODE=DEPARTMENT_CODE and CATEGORY='DEP') DEPARTMENT_CODE,
(select RTRIM([DESC]) [DESC] from code where CODE=OCCUPATION_CODE and CATEGORY='OCU') OCCUPATION_CODE,convert(varchar(12),"
            + FieldName + ",103)" + FieldName + " from EMPLOYEE A," + sTableName + " B where A.EMP_NO=B.EMP_NO and B." + FieldName + " between '" + EscapeQuote(StartDate) + "' and '" + EscapeQuote(EndDate) + "' AND A.EMP_NO <> '' "
            + query.XQuery + query.UQuery;
            // The company clause starts with "and" and no leading space, so it relies on the
            // preceding text ending in whitespace. The fixed text does when both Query fragments
            // are empty.
            if (company.Code != "" && company.Code != "ALL")
                sSortString += "and A.COMPANYCODE='" + EscapeQuote(company.Code) + "'";           
            bool CheckResult = dbconn.FillTable(sSortString, false, ref dtb);
            if (!CheckResult)
            {
                throw new Exception(dbconn.ErrMsg.ToString());
            }
            return dtb;
        }
        #endregion

        #region SVS

        public DataTable GetAutoPrompt_SVS(Company company, string FieldName, string sRptCode, string sTableName, string StartDate, string EndDate, Query query, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            // Reads EMPLOYEE directly and aliases the formatted date as FieldName followed by
            // sRptCode, so field X with code 01 comes back as column X01.
            string sSortString = @"select EMP_NO,EMP_NAME,(select RTRIM([DESC]) [DESC] from code where CODE=DEPARTMENT_CODE and CATEGORY='DEP') DEPARTMENT_CODE,
(select RTRIM([DESC]) [DESC] from code where CODE=OCCUPATION_CODE and CATEGORY='OCU') OCCUPATION_CODE,
convert(varchar(12),"+FieldName+",103)"+FieldName+sRptCode+" from EMPLOYEE"
            + " where " + FieldName + " between '" + EscapeQuote(StartDate) + "' and '" + EscapeQuote(EndDate) + "' AND EMP_NO <> '' " + query.XQuery + query.UQuery;

            if (company.Code != "" && company.Code != "ALL")
                sSortString += "and COMPANYCODE='" + EscapeQuote(company.Code) + "'";

            sSortString += " AND EMPLOYEE.TERMINATION_STATUS = 'AC' AND (EMPLOYEE.TERMINATION_DATE='' OR EMPLOYEE.TERMINATION_DATE IS NULL OR EMPLOYEE.TERMINATION_DATE='01/01/1900') ";
            
            bool CheckResult = dbconn.FillTable(sSortString, false, ref dtb);
            if (!CheckResult)
            {
                throw new Exception(dbconn.ErrMsg.ToString());
            }
            return dtb;
        }
        #endregion

        #region FDT

        public DataTable GetAutoPrompt_Free(Company company, string FieldName, string sRptCode, string sTableName, string currentDate, string EndDate, Query query, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            // FieldName is selected without the style-103 formatting the other builders apply and
            // is unqualified, so it must exist in only one of Employee and sTableName to avoid an
            // ambiguous column. The range runs inclusively from currentDate to EndDate.
            string sSortString = @"select A.EMP_NO,EMP_NAME,(select RTRIM([DESC]) [DESC] from code where CODE=DEPARTMENT_CODE and CATEGORY='DEP') DEPARTMENT_CODE,
(select RTRIM([DESC]) [DESC] from code where CODE=OCCUPATION_CODE and CATEGORY='OCU') OCCUPATION_CODE,
" + FieldName + " from Employee A, " + sTableName + " B where A.EMP_NO=B.EMP_NO and " + FieldName + " between '"
            + EscapeQuote(currentDate) + "' and '" + EscapeQuote(EndDate) + "' AND A.EMP_NO <> '' " + query.XQuery + query.UQuery;

            if (company.Code != "" && company.Code != "ALL")
                sSortString += "and A.COMPANYCODE='" + EscapeQuote(company.Code) + "'";

            sSortString += " AND A.TERMINATION_STATUS = 'AC' AND (A.TERMINATION_DATE='' OR A.TERMINATION_DATE IS NULL OR A.TERMINATION_DATE='01/01/1900') ";
                        
            bool CheckResult = dbconn.FillTable(sSortString, false, ref dtb);
            if (!CheckResult)
            {
                throw new Exception(dbconn.ErrMsg.ToString());
            }
            return dtb;
        }
        #endregion
    }
}
