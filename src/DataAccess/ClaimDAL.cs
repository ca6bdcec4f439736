/*
 * Reads claim rows from MEDICAL in one of two ways: a fixed query for one employee, pay code and
 * transfer period, or a SELECT built from a Claim object's mapped columns and a list of
 * conditions. Both ways rewrite @ placeholders to the connection's parameter prefix before
 * running. Both also turn error text left on the connection into an exception.
 */
using System;
using System.Linq;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Collections.Generic;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class ClaimDAL
    {
        Dictionary<string, object> param;
        public const string tablename = "MEDICAL";

        public ClaimDAL()
        {
        }

        public DataTable Get(Claim claimObj, DbConnect dbconn)
        {
            DataTable m_dtClaims = new DataTable();

            // The LEFT JOIN keeps claims whose COST_CENTRE has no CODE row, and CST_DESC is null
            // for those rows. Only rows with CLAIM_APPROVED and TRANSFER_TO_PAYROLL both set to 1
            // are returned.
            string strSql = @"SELECT EMPCODE, ALLW_DED_CODE, ACCOUNT_CODE, COST_CENTRE, CODE.[DESC] AS CST_DESC, EMPLOYEE_AMOUNT, EMPLOYER_AMOUNT FROM MEDICAL LEFT JOIN CODE ON MEDICAL.COST_CENTRE = CODE.CODE WHERE EMPCODE=@EMPCODE AND ALLW_DED_CODE=@PAYCODE AND PERIOD_TO_TRANSFER=@PERIOD AND CLAIM_APPROVED=1 AND TRANSFER_TO_PAYROLL=1";
            
            param = new Dictionary<string, object>{ 
                {dbconn.ParamSyntax + "EMPCODE", claimObj.EmpCode},
                {dbconn.ParamSyntax + "PAYCODE", claimObj.AllowDedCode},
                {dbconn.ParamSyntax + "PERIOD", claimObj.PeriodToTransfer}
                };

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, m_dtClaims, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());

                // An empty result returns null rather than an empty table, so callers must test
                // for null.
                if (m_dtClaims.Rows.Count > 0)
                    return m_dtClaims;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            { param = null; }
            return null;
        }

        public DataTable Load(Claim claimObj, List<QI> conditions,DbConnect dbConn)
        {
            CustomSqlBuilder<Claim> sqlb = new CustomSqlBuilder<Claim>();
            sqlb.TableName = ObjectModelCollectionHelper.GetTableName(typeof(Claim));
            List<string> columns = ObjectModelCollectionHelper.GetColumns<Claim>(claimObj);
            // WHERE conditions are added only when at least one column was found for the Claim
            // type.
            if (columns != null && columns.Count()>0)
            {
                sqlb.Select(columns.ToArray());
                if (conditions != null && conditions.Count > 0)
                    sqlb.Where(conditions.ToArray());
            }

            string strSqlToExec = sqlb.Sql;
            strSqlToExec = strSqlToExec.Replace("@",dbConn.ParamSyntax );

            DataTable m_dtClaims = new DataTable();

            try
            {
                // Runs the builder's SQL with the builder's own parameter collection, cast to the
                // dictionary type FillTable takes.
                dbConn.FillTable(strSqlToExec,false ,ref m_dtClaims, (Dictionary<string, object>)sqlb.sqlParameters);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    throw new Exception(dbConn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            { param = null; }
            return m_dtClaims;
        }
    }
}
