using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using System.Data.SqlClient;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Data access for THeader, the parent of the TDetail and TCondition rows keyed by THID.
    /// </summary>
    public class THeaderDAL
    {
        /// <summary>
        /// This field is shared by every method and cleared in each finally block, so one instance
        /// should serve only one call at a time.
        /// </summary>
        private Dictionary<string, object> param;
        public const string tablename = "THeader";

        public THeaderDAL()
        { }

        /// <summary>
        /// Insert the new THeader 
        /// </summary>
        /// <param name="theader">The THeader object that holds the information to be saved to the database</param>
        /// <param name="dbconn">The database connection</param>
        public void Insert(THeader theader, DbConnect dbconn)
        {
            string sqlCmd = "INSERT INTO THeader (THName,THTable) VALUES (@THName,@THTable)";
            // This returns the new THID in the same round trip, using SQL Server syntax.
            sqlCmd += " Select SCOPE_IDENTITY();";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { {dbconn.ParamSyntax + "THName", theader.THName}
                                                    ,{dbconn.ParamSyntax + "THTable", theader.THTable}
                                                  };            
            int THID = 0;
            try
            {
                dbconn.ExecuteScalar(sqlCmd, dbconn.dbTrans, ref THID, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                // TConditionDAL.Insert and TDetailDAL.Insert read THeader.THID, so the header must
                // be inserted first. The ID is set only after the error check, so a failed insert
                // leaves it unchanged.
                theader.THID = THID;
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
        /// Update THeader by THID
        /// </summary>
        /// <param name="theader">The THeader object contain the specific information to be updated to the database</param>
        /// <param name="dbconn">The database connection</param>
        public void UpdatebyID(THeader theader, DbConnect dbconn)
        {
            // THTable is overwritten here. Existing TDetail rows keep their own TDTableName
            // values.
            string sqlCmd = "Update THeader Set THName=@THName,THTable=@THTable where THID=@THID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {{dbconn.ParamSyntax + "THID", theader.THID}
                                                    ,{dbconn.ParamSyntax + "THName", theader.THName}
                                                    ,{dbconn.ParamSyntax + "THTable", theader.THTable}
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
        /// Delete THeader by THID
        /// </summary>
        /// <param name="theader">The THeader object that holds the THID for reference purpose</param>
        /// <param name="dbconn">The database connection</param>
        public void DeletebyID(THeader theader, DbConnect dbconn)
        {
            // This deletes only the THeader row. TDetail and TCondition rows with this THID are
            // removed only through their own DeletebyTheaderID methods.
            string sqlCmd = "Delete From THeader WHERE THID=@THID";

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
        /// Load the information from THeader and retrieve in DataTable
        /// </summary>
        /// <param name="dbconn">The database connection</param>
        /// <returns>Return the DataTable that contain the THeader information</returns>
        public DataTable Load(DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            string sqlCmd = "Select * From THeader";
            try
            {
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

        /// <summary>
        /// Load the information from THeader by THID and retrieve in DataTable
        /// </summary>
        /// <param name="theader">The THeader object that contain the information to be query from database.
        ///                          The THeader supply here is THID.</param>
        /// <param name="dbconn">The database connection</param>
        public DataTable LoadbyID(THeader theader, DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            THeader thead = new THeader();
            string sqlCmd = "Select * From THeader where THID=@THID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "THID", theader.THID } };
            try
            {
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

        public DataTable LoadtTableName(DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            // DISTINCT applies to THTABLE, and the parentheses only group it. The result has one
            // row per distinct value in a column named TABLE_NAME, and NULL, if present, counts as
            // one row.
            string sqlCmd = "SELECT DISTINCT(THTABLE)TABLE_NAME FROM THeader";
            try
            {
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

    }
}
