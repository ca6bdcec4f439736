/*
 * Stores, clears and reads generated payslips in the TPAYSLIP table through a DbConnect supplied
 * by the caller. ClearE_Payslip deletes a stored payslip for a period, cycle and employee, and
 * GenerateEPayslip inserts one. SelectEpayslipEMP lists the employees with stored payslips for a
 * period, and GetPayslipByPeriod fetches payslip data and email details for a batch of employees.
 * The param field holds one call's query parameters and is reset to null in each finally block.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Collections.Generic;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class TpayslipDAL
    {
        public const string tablename = "TPAYSLIP";
        private Dictionary<string, object> param;

        public TpayslipDAL()
        {
        }

        /// <summary>
        /// Deletes the rows for the given period, cycle and reportUtil.EmpNo inside dbconn.dbTrans,
        /// so the delete joins the caller's open transaction; the query argument is not used.
        /// </summary>
        public bool ClearE_Payslip(ReportUtility reportUtil, Period period, Query query, DbConnect dbconn)
        {
            string sSql = string.Empty;
            sSql = "DELETE FROM TPAYSLIP WHERE PERIOD = '" + SqlText(period.Value) + "' AND CYCLE='" + SqlText(reportUtil.EPayCycle) + "'\r\n AND EMPCODE IN ('" + reportUtil.EmpNo + "')";
            
            try
            {
                bool result = dbconn.ExecuteNonQuery(sSql, dbconn.dbTrans);
                if (!result)
                {
                    string ss = dbconn.ErrMsg;
                    return result;
                }
                return result;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        public bool GenerateEPayslip(ReportUtility reportUtil, Period period, DbConnect dbconn)
        {
            // sPdfData goes into the statement without quotes, so it must already be a complete
            // SQL value expression. Unlike ClearE_Payslip, this call passes false rather than
            // dbconn.dbTrans.
            return dbconn.ExecuteNonQuery("INSERT INTO TPAYSLIP(EMPCODE,PERIOD,CYCLE,USERID,TPAYSLIP) values('" + SqlText(reportUtil.EmpNo) + "','" + SqlText(period.Value) + "','" + SqlText(reportUtil.EPayCycle) + "','" + SqlText(reportUtil.UserID) + "'," + reportUtil.sPdfData + ")", false);
        }

        private static string SqlText(object value)
        {
            // Doubles single quotes so the value stays inside a quoted literal, e.g. O'Neil
            // becomes O''Neil; a null value becomes an empty string.
            return System.Convert.ToString(value).Replace("'", "''");
        }

        public DataTable SelectEpayslipEMP(ReportUtility reportUtil, Period period, Query query, DbConnect dbconn)
        {
            DataTable dtEmp = new DataTable();

            // XQuery, UQuery and OrderBy are appended verbatim, so the filters must be empty or
            // begin with a connective such as AND, and OrderBy must be non-empty.
            string sSql = "SELECT EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,TPAYSLIP.CYCLE,TPAYSLIP.PERIOD from TPAYSLIP,EMPLOYEE"
                        + "\r\n INNER JOIN EMPSERV  ON EMPSERV.EMP_NO = EMPLOYEE.EMP_NO"
                        + "\r\n where TPAYSLIP.PERIOD = @Period AND EMPSERV.PERIOD = TPAYSLIP.PERIOD"
                        + "\r\n AND TPAYSLIP.EMPCODE = EMPLOYEE.EMP_NO " + query.XQuery + query.UQuery
                        + "\r\n order by " + reportUtil.OrderBy;
            // Every "@" in the text is rewritten to the provider's prefix, including any in the
            // appended filter text.
            sSql = sSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Period", period.Value);
            try
            {
                dbconn.OpenTable(sSql, dtEmp, param);
                // DbConnect reports failures through ErrMsg, so a non-blank message is turned into
                // an exception here.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
                return dtEmp;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
        }

        public DataTable GetPayslipByPeriod(List<EmailPayslip> listObj, DbConnect dbconn)
        {
            DataTable dtPayslip = new DataTable();
            string sSql = " SELECT EMPCODE,TPAYSLIP,EMAIL_AC_NO,E_PASS,EMP_NAME, \r\n "
                        + " (SELECT CompanyName FROM Companies WHERE CompanyCode = EMPLOYEE.COMPANYCODE)CompanyName \r\n "
                        + " FROM TPAYSLIP,EMPLOYEE \r\n "
                        + " WHERE \r\n "
                        + " EMPLOYEE.EMP_NO = TPAYSLIP.EMPCODE \r\n "
                        + " AND PERIOD=@PERIOD \r\n "
                        + " AND CYCLE = @CYCLE \r\n "
                        + " AND EMPCODE IN ({condition}) ";

            string con = "";

            param = new Dictionary<string, object>();
            // The first list entry supplies the period and cycle for the whole batch, so an empty
            // list throws at this index.
            param.Add(dbconn.ParamSyntax + "PERIOD", listObj[0].Period.Value);
            param.Add(dbconn.ParamSyntax + "CYCLE", listObj[0].Cycle.Code);

            try
            {
                con = "";
                // For three employees the loop builds "@EMP0,@EMP1,@EMP2," and the last character
                // is then cut off.
                for (int i = 0; i < listObj.Count; i++)
                {
                    con += "@EMP" + i + ",";
                    param.Add(dbconn.ParamSyntax + "EMP" + i, listObj[i].Empno.Trim());
                }
                con = con.Substring(0, con.Length - 1);
                sSql = sSql.Replace("{condition}", con);
                // This runs after the condition is inserted, so the EMP placeholders also get the
                // provider prefix and match the keys in param.
                sSql = sSql.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sSql, dbconn.dbTrans, ref dtPayslip, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dtPayslip;
        }
    }
}
