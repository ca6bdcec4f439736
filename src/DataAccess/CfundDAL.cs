/*
 * Reads and updates salary-band rate rows (FROM_SALARY, TO_SALARY, RATE) that live in one of two
 * tables, CFUND or CFUND_NEW, chosen on each call from a year. Each method writes SQL with @
 * placeholders and rewrites them to the connection's parameter prefix. It then runs the statement
 * on the connection's current transaction and turns any error text left in dbconn.ErrMsg into an
 * exception.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class CfundDAL
    {
        public const string tablename = "CFUND";
        public const string table_new = "CFUND_NEW";

        /// <summary>
        /// Holds the parameters of the call in progress, keyed with the connection's prefix so the
        /// keys match the rewritten placeholders; Update sets it back to null when done.
        /// </summary>
        Dictionary<string, object> param;

        public CfundDAL()
        {
        }

        public DataTable LoadAllFund(Cfund fund, DbConnect dbconn)
        {
            // Years of 2015 and later read CFUND_NEW and earlier years read CFUND, so a
            // Period.Year of 2016 selects CFUND_NEW and 2014 selects CFUND. A year that can't be
            // converted to a 16-bit integer throws before any query runs.
            string strSql = "SELECT * FROM " + (Convert.ToInt16(fund.Period.Year) >= 2015 ? DAL.CfundDAL.table_new : DAL.CfundDAL.tablename);
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, ref dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        public void Update(Cfund fund, DbConnect dbconn)
        {
            // Changes only the salary band and rate of the row with this ID, in the table chosen
            // by the same 2015 rule as LoadAllFund.
            string strSql = @"
 UPDATE "+ (Convert.ToInt16(fund.Period.Year) >= 2015 ? DAL.CfundDAL.table_new : DAL.CfundDAL.tablename) +@"
 SET  [FROM_SALARY]=@FROM_SALARY,
      [TO_SALARY]=@TO_SALARY,
      [RATE]=@RATE
 WHERE  [ID] = @ID ";

                strSql = strSql.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>{ 
                        {dbconn.ParamSyntax + "FROM_SALARY", fund.FROM_SALARY},                    
                        {dbconn.ParamSyntax + "TO_SALARY", fund.TO_SALARY},                    
                        {dbconn.ParamSyntax + "RATE", fund.RATE},                    
                        {dbconn.ParamSyntax + "ID", fund.ID}
                        
                    };

                try
                {
                    dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                    if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        }

        public DataTable LoadByID(int ID, String Year, DbConnect dbconn)
        {
            // Year arrives as a string here; Convert.ToInt16 turns null into 0, which selects
            // CFUND, and throws on non-numeric text.
            string strSql = "SELECT * FROM " + (Convert.ToInt16(Year) >= 2015 ? DAL.CfundDAL.table_new : DAL.CfundDAL.tablename) + " WHERE ID=@ID";
            param = new Dictionary<string, object>{ 
                {dbconn.ParamSyntax + "ID", ID}
            };

            DataTable data = new DataTable();
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, ref data, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return data;
        }

    }
}
