/*
 * Stores and reads TCondition rows, each linked to a THeader row through THID. Every method builds
 * SQL with '@' placeholders, rewrites them to the connection's parameter prefix and passes a
 * name-to-value dictionary to DbConnect inside the connection's current transaction, dbTrans.
 * After each call, a non-blank dbconn.ErrMsg is raised as an exception. Insert reads the new
 * identity back into the object's TCID, which UpdatebyID and DeletebyID later use as their key.
 * The param field is rebuilt on each call and cleared in finally, so no parameters carry over from
 * one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data.SqlClient;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class TConditionDAL
    {
        /// <summary>
        /// Parameter set for the call in progress. Each key carries the same ParamSyntax prefix
        /// that replaces '@' in the SQL, so every key matches a placeholder in the command text.
        /// </summary>
        private Dictionary<string, object> param;
        public const string tablename = "TCondition";

        public TConditionDAL()
        { }

        /// <summary>
        /// Insert the new TCondition
        /// </summary>
        /// <param name="tcondition">The TCondition object that holds the information to be saved to the database</param>
        public void Insert(TCondition tcondition, DbConnect dbconn)
        {
            // Receives the identity value returned by the appended SCOPE_IDENTITY() select, and
            // stays 0 until ExecuteScalar fills it.
            int TCID = 0;
            string sqlCmd = "Insert Into TCondition (THID,TCName,Condition) Values (@THID,@TCName,@Condition)";
            // The second statement returns the identity generated by this insert in the same
            // scope, so ExecuteScalar reads the new TCID rather than a row count.
            sqlCmd += " Select SCOPE_IDENTITY();";
            // Every '@' is swapped for the provider's prefix. With a prefix of ':', for example,
            // '@THID' becomes ':THID', which matches the dictionary key built below. Any literal
            // '@' added to this SQL would be rewritten too.
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // THeader must be non-null because its THID is read here, and the object's Value
            // property is what lands in the Condition column.
            param = new Dictionary<string, object>{ {dbconn.ParamSyntax + "THID",tcondition.THeader.THID}
                                                    ,{dbconn.ParamSyntax + "TCName", tcondition.TCName}
                                                    ,{dbconn.ParamSyntax + "Condition",tcondition.Value}
                                                  };
            try
            {
                // Runs inside dbconn.dbTrans, so the insert commits or rolls back with whatever
                // transaction the caller has open on this connection.
                dbconn.ExecuteScalar(sqlCmd, dbconn.dbTrans, ref TCID, param);
                // DbConnect reports failures through ErrMsg, and this check turns such a failure
                // into an exception. ErrMsg is trimmed first, so whitespace alone does not count
                // as an error.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                // Assigned only after the error check, so on failure the object keeps its old
                // TCID.
                tcondition.TCID = TCID;
            }
            catch (Exception excp)
            {
                throw excp;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Update TCondition by TCID
        /// </summary>
        /// <param name="tcondition">The TCondition object contain the specific information to be updated to the database</param>
        public void UpdatebyID(TCondition tcondition, DbConnect dbconn)
        {
            // Only TCName and Condition change, and THID is not in the SET list, so this method
            // cannot move a condition to another header. A TCID with no matching row makes the
            // statement affect no rows.
            string sqlCmd = "Update TCondition Set TCName=@TCName,Condition=@Condition where TCID=@TCID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {{dbconn.ParamSyntax + "TCID", tcondition.TCID}
                                                    ,{dbconn.ParamSyntax + "TCName", tcondition.TCName}
                                                    ,{dbconn.ParamSyntax + "Condition", tcondition.Value}
                                                   };

            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception excp)
            {
                throw excp;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Delete TCondition by TCID
        /// </summary>
        /// <param name="tcondition">The TCondition object that holds the TCID for reference purpose</param>
        public void DeletebyID(TCondition tcondition, DbConnect dbconn)
        {
            // Removes the single condition whose TCID is set on the object.
            string sqlCmd = "Delete From TCondition WHERE TCID=@TCID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "TCID", tcondition.TCID } };

            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception excp)
            {
                throw excp;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Delete TCondition by THID
        /// </summary>
        /// <param name="theader">The THeader object that holds the THID for reference purpose</param>
        public void DeletebyTheaderID(THeader theader, DbConnect dbconn)
        {
            // Removes every condition sharing the header's THID in one statement, whereas
            // DeletebyID removes one row by TCID.
            string sqlCmd = "Delete From TCondition WHERE THID=@THID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "THID", theader.THID } };

            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception excp)
            {
                throw excp;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Load the information from TCondition and retrieve in DataTable
        /// </summary>
        /// <returns>Return the DataTable that contain the TCondition information</returns>
        public DataTable Load(DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            // The inner join drops conditions whose THID has no THeader row, and the returned
            // TCName is qualified by the header name: header 'Pay' with condition 'Basic' comes
            // back as 'Pay.Basic'. TCID and THID are returned so callers can map a row back to
            // both keys.
            string sqlCmd = "Select TCondition.TCID,TCondition.THID,(THeader.THName + '.' + TCondition.TCNAME) as TCName,Condition From TCondition inner join THeader on THeader.THID=TCondition.THID";

            try
            {
                // The query has no placeholders, so no '@' rewrite is needed and the param field
                // is left untouched.
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, tbl);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception excp)
            {
                throw excp;
            }
            finally
            {
            }

            return tbl;
        }

        public DataTable LoadbyTheaderID(THeader theader, DbConnect dbconn)
        {
            // Unlike Load, this returns the raw TCondition columns for one header, with no join
            // and no name qualification.
            string sqlCmd = "Select * from TCondition where THID=@THID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "THID",theader.THID } };

            DataTable tbl = new DataTable();

            try
            {
                // The header's THID is the only filter, passed as a parameter rather than placed
                // in the SQL text.
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, tbl, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception excp)
            {
                throw excp;
            }
            finally
            {
                param = null;
            }

            return tbl;
        }
    }
}
