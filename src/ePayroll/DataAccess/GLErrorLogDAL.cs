/*
 * Keeps a table of GL error messages. One method empties it, another adds a message only when the
 * same text is not already stored, and a third reads the messages back sorted by text. Other SQL,
 * such as the cost-centre batch, also inserts into this table directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Data;
using System.Data.SqlClient;
using Lorrerex.Tools;
using ObjectLayer;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class GLErrorLogDAL
    {
        /// <summary>
        ///  Table name = GLErrorLog
        /// </summary>
        public const string tablename = "GLErrorLog";
        Dictionary<string, object> param;

        #region constructor

        public GLErrorLogDAL()
        {
        }

        #endregion

        /// <summary>
        /// Removes every row, with no filter, within dbconn.dbTrans.
        /// </summary>
        public void GLErrorLog_Delete(DbConnect dbconn)
        {
            string strComm = "DELETE FROM GLErrorLog";

            try
            {
                dbconn.ExecuteNonQuery(strComm, dbconn.dbTrans);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// A null Value is stored as an empty string. Repeating the same text adds no second row
        /// because of the NOT EXISTS check.
        /// </summary>
        public void GLErrorLog_Insert(string Value, DbConnect dbconn)
        {
            string strComm = "IF NOT EXISTS (SELECT ErrorDescription from GLErrorLog where ErrorDescription=@VALUE) " +
            "\r\nINSERT INTO GLErrorLog VALUES (@VALUE)";

            strComm = strComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "VALUE", Value ?? "" }
            };

            try
            {
                dbconn.ExecuteNonQuery(strComm, dbconn.dbTrans, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// DISTINCT over all columns collapses identical rows, including any written by inserts
        /// that skip the duplicate check.
        /// </summary>
        public DataTable GLErrorLogReport_GetAll(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strComm = "SELECT distinct * FROM GLErrorLog ORDER BY ErrorDescription";

            try
            {
                dbconn.FillTable(strComm, dbconn.dbTrans, dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
    }
}
