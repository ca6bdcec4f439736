/*
 * Maintains the NSP_ESUBMIT table: it can empty the table, add one row per call from an nsp
 * object, and read rows back for one period, one employer code and a list of employee numbers.
 * Every call runs on the caller's DbConnect inside its current transaction, and a non-blank
 * dbconn.ErrMsg after a call is raised as an exception. Values from nsp pass through AsText before
 * binding, so null properties are stored or compared as empty strings.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// ====================================================================================
    /// This class is DAL class of NSP_SUBMIT table
    /// ====================================================================================
    /// Function Index
    /// 1)public void DeleteNSPSubmit(DbConnect dbconn)
    /// 2)public void InsertNSPSubmit(nsp Obj, DbConnect dbconn)
    /// 3)public DataTable LoadNSPSubmit(DbConnect dbconn, nsp nspObj)
    /// ====================================================================================
    /// </summary>    
    public class nspSubmitDAL
    {
        /// <summary>
        /// Parameter map shared by the methods of this instance; each call builds its own and
        /// clears it in a finally block.
        /// </summary>
        private Dictionary<string, Object> param;
        /// <summary>
        /// Supplies the table name in the DELETE and INSERT text; the select in LoadNSPSubmit names
        /// NSP_ESUBMIT directly.
        /// </summary>
        public const string tablename = "NSP_ESUBMIT";

        public nspSubmitDAL()
        {
        }

        /// <summary>
        /// This function delete all the employees data in nsp_esubmit
        /// </summary>
        /// <param name="dbconn"></param>
        public void DeleteNSPSubmit(DbConnect dbconn)
        {
            // There is no WHERE clause, so every row is removed for all employers and periods.
            string sql = "DELETE FROM " + tablename;

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans);                               
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This function Insert Date for each employees set on the effectivedate in the table nsp_esubmit
        /// </summary>
        /// <param name="Obj"></param>
        /// <param name="dbconn"></param>
        public void InsertNSPSubmit(nsp Obj, DbConnect dbconn)
        {
            // The table name is joined in from the constant while the values go through
            // parameters; the next line turns the @ markers into the connection's prefix.
            string sql = @"INSERT INTO " + tablename +@"
 (EMPR_CODE, EMP_NO, EMP_NAME, F_CODE,F_CAT, DATE_SAT_OFF, REMARKS,PERIOD) 
 VALUES 
  (@EMPR_CODE,@EMP_NO,@EMP_NAME,@F_CODE,@F_CAT,@DATE_SAT_OFF,@REMARKS,@PERIOD)";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Every value, DATE_SAT_OFF and PERIOD included, is bound as text through AsText, so
            // the database receives strings and converts them to its column types itself.
            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "EMPR_CODE", AsText(Obj.EmprCode)},
                { dbconn.ParamSyntax + "EMP_NO", AsText(Obj.EmpNo)},
                { dbconn.ParamSyntax + "EMP_NAME", AsText(Obj.EmpName)},
                { dbconn.ParamSyntax + "F_CODE", AsText(Obj.F_Code)},
                { dbconn.ParamSyntax + "F_CAT", AsText(Obj.F_Cat)},
                { dbconn.ParamSyntax + "DATE_SAT_OFF", AsText(Obj.SatDate)},
                { dbconn.ParamSyntax + "REMARKS", AsText(Obj.Remarks)},
                { dbconn.ParamSyntax + "PERIOD", AsText(Obj.LoginPeriod)}
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);                              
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
        }

        /// <summary>
        /// This function load all the relevant employees data for NSP in the filters.
        /// </summary>
        /// <param name="dbconn"></param>
        /// <param name="nspObj"></param>
        public DataTable LoadNSPSubmit(DbConnect dbconn, nsp nspObj)
        {                  
            DataTable dt = new DataTable();

            // EmpFromTo holds employee numbers joined by the three characters quote, comma, quote;
            // for example E01','E02','E03 splits into E01, E02 and E03. A null or empty value
            // yields a single empty string, so the IN list then has one parameter bound to empty
            // text.
            string[] empNos = AsText(nspObj.EmpFromTo).Split(new string[] { "','" }, StringSplitOptions.None);
            string[] empParams = new string[empNos.Length];
            for (int i = 0; i < empNos.Length; i++)
            {
                // Each employee number gets its own numbered parameter, EMP_NO0, EMP_NO1 and so on
                // after the prefix, so the IN list is built from placeholders rather than from the
                // values.
                empParams[i] = dbconn.ParamSyntax + "EMP_NO" + i;
            }

            // DATE_SAT_OFF is worked out for each row as the earliest EMP_CLD date of that
            // employee in the given year and month that falls on a Saturday and has a WORKCODE
            // other than O. It is formatted with CONVERT style 103 as dd/mm/yyyy and is NULL when
            // there is no such day. FORMULA_CODE joins F_CAT and F_CODE as text. The prefix is
            // written in directly here instead of being produced by replacing @.
            string sql = @"SELECT EMP_NO,EMP_NAME,(F_CAT+F_CODE) AS FORMULA_CODE,
 CONVERT(VARCHAR,(select TOP 1 DATE from EMP_CLD WHERE EMP_CLD.EMP_NO=NSP_ESUBMIT.EMP_NO AND YEAR(DATE)=" + dbconn.ParamSyntax + @"YEAR AND MONTH(DATE)=" + dbconn.ParamSyntax + @"MONTH
 AND datename(dw,DATE)='Saturday' AND WORKCODE<>'O' ORDER BY DATE),103) AS DATE_SAT_OFF,
 REMARKS,F_CODE,F_CAT
 FROM NSP_ESUBMIT WHERE PERIOD=" + dbconn.ParamSyntax + @"PERIOD AND EMP_NO IN(" + string.Join(",", empParams) + @") AND EMPR_CODE=" + dbconn.ParamSyntax + "EMPR_CODE";                

            param = new Dictionary<string, Object>()
            {
                { dbconn.ParamSyntax + "YEAR", AsText(nspObj.year)},
                { dbconn.ParamSyntax + "MONTH", AsText(nspObj.month)},
                { dbconn.ParamSyntax + "PERIOD", AsText(nspObj.LoginPeriod)},
                { dbconn.ParamSyntax + "EMPR_CODE", AsText(nspObj.EmprCode)}
            };
            // The values are added in the same order as the placeholders, so EMP_NO0 carries the
            // first split value.
            for (int i = 0; i < empNos.Length; i++)
            {
                param.Add(empParams[i], empNos[i]);
            }

            // There is no catch here: errors, including the one raised from ErrMsg, leave the
            // method unchanged, and the finally block still clears the shared parameter map.
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            finally
            {
                param = null;
            }

            return dt;
        }  

        /// <summary>
        /// Returns the value's ToString text, or an empty string for null, so null properties are
        /// bound as empty text rather than as null.
        /// </summary>
        private static string AsText(object value)
        {
            return value == null ? "" : value.ToString();
        }
    }
}
