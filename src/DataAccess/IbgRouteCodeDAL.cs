/*
 * Maintains the IBG_ROUTE_CODE table, whose rows pair a BANK_CODE and an IBG_CODE with a route
 * code under an ID, and reads the IBG_LIST codes and descriptions shown alongside it. Every query
 * runs on the passed DbConnect within its dbTrans. Each method throws when dbconn.ErrMsg is
 * non-blank after the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class IbgRouteCodeDAL
    {
        #region table name
        public const string tablename = "IBG_ROUTE_CODE";
        public const string tablenameIbgList = "IBG_LIST";
        #endregion

        Dictionary<string, object> param;

        public IbgRouteCodeDAL()
        {
        }

        /// <summary>
        /// Sets the route code of the row with obj.ID. The key ParamSyntax+tablename binds only
        /// because tablename equals the placeholder name IBG_ROUTE_CODE, so renaming the constant
        /// would break that binding.
        /// </summary>
        public void UpdateRouteCodeTable(BankIBGRout obj, DbConnect dbconn)
        {
            string queryStat = "UPDATE IBG_ROUTE_CODE\r\n SET IBG_ROUTE_CODE=@IBG_ROUTE_CODE \r\n WHERE ID=@ID";

            queryStat = queryStat.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+tablename,obj.IBG_ROUTE_CODE},
                {dbconn.ParamSyntax+"ID",obj.ID}
            };

            try
            {
                dbconn.ExecuteNonQuery(queryStat, dbconn.dbTrans, param);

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
        /// Lists the route-code rows whose BANK_CODE equals the IBG_CODE argument, each with its
        /// IBG_DESC looked up in IBG_LIST and sorted by that description. The lookup is a scalar
        /// subquery, so two IBG_LIST rows with the same IBG_CODE make the query fail. A code
        /// missing from IBG_LIST gives a NULL description.
        /// </summary>
        public DataTable LoadGridView(DbConnect dbconn, string IBG_CODE)
        {
            DataTable dt = new DataTable();
            string queryStat = @"SELECT
 RTRIM(IBG_CODE) AS IBG_CODE, 
 (SELECT IBG_DESC FROM IBG_LIST B WHERE A.IBG_CODE=B.IBG_CODE) AS IBG_DESC,
 IBG_ROUTE_CODE,ID
 FROM " + tablename + " A WHERE BANK_CODE=@IBG_CODE ORDER BY IBG_DESC";

            try
            {
                queryStat = queryStat.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax+"IBG_CODE",IBG_CODE}
                };

                dbconn.FillTable(queryStat, dbconn.dbTrans, dt, param);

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
            return dt;
        }

        /// <summary>
        /// Returns every IBG_LIST code and description, right-trimmed and sorted by description.
        /// The query has no placeholders, so no Replace or dictionary is needed.
        /// </summary>
        public DataTable LoadBankDDL(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string queryStat = @"SELECT
RTRIM(IBG_CODE) AS IBG_CODE, 
RTRIM(IBG_DESC) AS IBG_DESC 
From IBG_LIST ORDER BY IBG_DESC";

            try
            {
                dbconn.FillTable(queryStat, dbconn.dbTrans, dt);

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

            }
            return dt;
        }

    }
}
