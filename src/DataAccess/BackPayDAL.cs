/*
 * Reads rows of the BACKPAY table, either by direct queries run on dbconn.dbTrans or through the
 * stored procedures BackPay_GetGroupExcludeFrom and BackPay_GetByPayCode. Each method fills a new
 * DataTable and converts a non-empty dbconn.ErrMsg into an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class BackPayDAL
    {
        Dictionary<string, object> param;

        public const string tablename = "[BACKPAY]";

        public BackPayDAL() { }

        /// <summary>
        /// Values come back untrimmed and without DISTINCT, so a group repeats once for each
        /// BACKPAY row that holds it.
        /// </summary>
        public DataTable GetGroupExcludeFrom(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strsql = @"SELECT
[GROUP],
[EXCLUDEFROM]
FROM [BACKPAY]";
            try
            {
                dbconn.FillTable(strsql, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }


        /// <summary>
        /// The group is trimmed before binding and matched with equality; every returned text
        /// column is right-trimmed, unlike GetGroupExcludeFrom.
        /// </summary>
        public DataTable GetAllByGroup(string Group, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Group", Group.Trim());
            string strsql = @"SELECT
RTRIM([ID]) [ID],
RTRIM([PAYCODE]) [PAYCODE],
RTRIM([DESCRIPTION]) [DESCRIPTION],
RTRIM([GROUP]) [GROUP],
RTRIM([EXCLUDEFROM]) [EXCLUDEFROM],
RTRIM([Database]) [Database]
FROM [BACKPAY]
Where
[GROUP] = @Group";

            try
            {
                dbconn.FillTable(strsql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { param = null; }

            return dt;
        }

        /// <summary>
        /// Runs the stored procedure with an empty parameter map; unlike the direct queries, no
        /// transaction argument is passed.
        /// </summary>
        public DataTable BackPay_GetGroupExcludeFrom(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            try
            {
                param = new Dictionary<string, object>();
                dbconn.ExecuteStoredProcedure("BackPay_GetGroupExcludeFrom", dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Binds the trimmed pay code as the PayCode parameter.
        /// </summary>
        public DataTable BackPay_GetByPayCode(String paycode, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PayCode", paycode.Trim());
            try
            {
                // The boolean result has no effect; failure is detected only through dbconn.ErrMsg
                // on the next line.
                if (dbconn.ExecuteStoredProcedure("BackPay_GetByPayCode", ref dt, param) == false) { }

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

    }

}
