/*
 * Persists and queries TDetail rows, each belonging to a THeader through THID, using the same
 * sequence as the sibling data-access classes. Each method writes SQL with '@' placeholders
 * rewritten to dbconn.ParamSyntax, holds a parameter dictionary in the param field for one call,
 * executes inside dbconn.dbTrans and raises a non-blank ErrMsg as an exception. Insert writes the
 * generated TDID back onto the object, and that TDID is the key used by UpdatebyID, DeletebyID and
 * LoadBySortedID. Deletes can target one row or whole groups by THID, TCID or PLID. Reads return
 * either full rows or narrow column sets for one header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class TDetailDAL
    {
        /// <summary>
        /// Rebuilt at the start of each parameterised call and set to null in finally, so each call
        /// sends only its own values.
        /// </summary>
        private Dictionary<string, object> param;
        public const string tablename = "TDetail";

        public TDetailDAL()
        { }

        /// <summary>
        /// Insert the new TDetail 
        /// </summary>
        /// <param name="tdetail">The TDetail object that holds the information to be saved to the database</param>
        public void Insert(TDetail tdetail, DbConnect dbconn)
        {
            // TDMappingType is filled from the Category's ID, so both tdetail.Category and
            // tdetail.THeader must be set before calling. The TCID and PLID columns are not
            // written by this statement.
            string sqlCmd = "INSERT INTO TDetail (TDTableName,TDcolumnName,TDcolumnType,TDFormat,TDFormula,TDLength ,TDExternalColumnName,THID,TDMappingType) VALUES (@TDTableName,@TDcolumnName,@TDcolumnType,@TDFormat,@TDFormula,@TDLength,@TDExternalColumnName,@THID,@TDMappingType)";
            // Appended so that the single ExecuteScalar call returns the new identity instead of a
            // row count.
            sqlCmd += " Select SCOPE_IDENTITY();";
            // Rewrites every '@' to the provider prefix so the placeholders match the prefixed
            // dictionary keys below.
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);
            // Holds the identity read back by ExecuteScalar, and stays 0 until that call fills it.
            int TDID = 0;
            // Each key is the prefix plus a placeholder name from the SQL above. Adding a column
            // means changing the column list, the VALUES list and this dictionary together.
            param = new Dictionary<string, object> { {dbconn.ParamSyntax + "THID", tdetail.THeader.THID}
                                                    ,{dbconn.ParamSyntax + "TDTableName", tdetail.TDTableName}
                                                    ,{dbconn.ParamSyntax + "TDColumnName", tdetail.TDColumnName}
                                                    ,{dbconn.ParamSyntax + "TDColumnType", tdetail.TDColumnType}
                                                    ,{dbconn.ParamSyntax + "TDFormat", tdetail.TDFormat}
                                                    ,{dbconn.ParamSyntax + "TDFormula", tdetail.TDFormula}
                                                    ,{dbconn.ParamSyntax + "TDExternalColumnName", tdetail.TDExternalColumnName}
                                                    ,{dbconn.ParamSyntax + "TDMappingType",tdetail.Category.ID}
                                                    ,{dbconn.ParamSyntax + "TDLength", tdetail.TDLength}
                                                  };
            try
            {
                // Runs in the caller's open transaction on this connection, if any, so the insert
                // commits or rolls back with it.
                dbconn.ExecuteScalar(sqlCmd, dbconn.dbTrans, ref TDID, param);
                // Only a non-blank, trimmed ErrMsg is treated as failure, and it is rethrown as an
                // exception.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                // Set only after the error check passes, so a failed insert leaves the object's
                // TDID unchanged.
                tdetail.TDID = TDID;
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
        /// Update TDetail by TDID
        /// </summary>
        /// <param name="tdetail">The TDetail object contain the specific information to be updated to the database</param>
        public void UpdatebyID(TDetail tdetail, DbConnect dbconn)
        {
            // Overwrites every editable column of the row matching TDID with the object's current
            // values, including TDMappingType from Category.ID. THID is not in the SET list, so a
            // detail stays with its header.
            string sqlCmd = "Update TDetail Set TDTableName=@TDTableName,TDColumnName=@TDColumnName,TDColumnType=@TDColumnType,TDFormat=@TDFormat,TDFormula=@TDFormula,TDExternalColumnName=@TDExternalColumnName,TDMappingType=@TDMappingType,TDLength=@TDLength where TDID=@TDID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {{dbconn.ParamSyntax + "TDID", tdetail.TDID}
                                                    ,{dbconn.ParamSyntax + "TDTableName", tdetail.TDTableName}
                                                    ,{dbconn.ParamSyntax + "TDColumnName", tdetail.TDColumnName}
                                                    ,{dbconn.ParamSyntax + "TDColumnType", tdetail.TDColumnType}
                                                    ,{dbconn.ParamSyntax + "TDFormat", tdetail.TDFormat}
                                                    ,{dbconn.ParamSyntax + "TDFormula", tdetail.TDFormula}
                                                    ,{dbconn.ParamSyntax + "TDExternalColumnName", tdetail.TDExternalColumnName}
                                                    ,{dbconn.ParamSyntax + "TDMappingType", tdetail.Category.ID}
                                                    ,{dbconn.ParamSyntax + "TDLength", tdetail.TDLength}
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
        /// Delete TDetail by TDID
        /// </summary>
        /// <param name="tdetail">The TDetail object that holds the TDID for reference purpose</param>
        public void DeletebyID(TDetail tdetail, DbConnect dbconn)
        {
            // Removes the one detail whose TDID is set on the object.
            string sqlCmd = "Delete From TDetail WHERE TDID=@TDID";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "TDID", tdetail.TDID } };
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
        /// Delete TDetail by THID
        /// </summary>
        /// <param name="theader">The THeader object that holds the THID for reference purpose</param>
        public void DeletebyTheaderID(THeader theader, DbConnect dbconn)
        {
            // Removes all details of one header in a single statement.
            string sqlCmd = "Delete From TDetail WHERE THID=@THID";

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
        /// Delete TDetail by TCID
        /// </summary>
        /// <param name="tcondition">The TCondition object that holds the TCID for reference purpose</param>
        public void DeletebyTConditionID(TCondition tcondition, DbConnect dbconn)
        {
            // Matches on the TCID column, so every detail linked to that condition is removed in
            // one statement.
            string sqlCmd = "Delete From TDetail WHERE TCID=@TCID";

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
        /// Delete TDetail by PLID
        /// </summary>
        /// <param name="plogic">The PLogic object that holds the PLID for reference purpose</param>
        public void DeletebyPLogicID(PLogic plogic, DbConnect dbconn)
        {
            // Same as the TCID variant, but keyed on PLID, which is read from the PLogic object.
            string sqlCmd = "Delete From TDetail WHERE PLID=@PLID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "PLID", plogic.PLID } };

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
        /// Load the information from TDetail and retrieve in DataTable
        /// </summary>
        /// <returns>Return the DataTable that contain the TDetail information</returns>
        public DataTable Load(DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            // Returns every TDetail row with all columns, without a filter or parameters.
            string sqlCmd = "Select * From TDetail";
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
        /// Load the information from TDetail by THID and retrieve in DataTable
        /// </summary>
        /// <returns>Return the DataTable that contain the TDetail information</returns>
        public DataTable Load(THeader theader, DbConnect dbconn)
        {
            // Overload of Load that is limited to one header's THID.
            string sqlCmd = "Select * From TDetail where THID=@THID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "THID", theader.THID } };

            DataTable tbl = new DataTable();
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

        public DataTable LoadTdColumnNamebyTHeader(THeader theader, DbConnect dbconn)
        {
            // Returns a single-column result holding only the TDColumnName values of the header's
            // details.
            string sqlCmd = "Select TDColumnName From TDetail where THID=@THID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "THID", theader.THID } };

            DataTable tbl = new DataTable();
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

        public DataTable LoadTdExternalColumnNamebyTheader(THeader theader, DbConnect dbconn)
        {
            // RTRIM strips trailing spaces from the column type, and the alias keeps the name
            // TDCOLUMNTYPE, so callers read it under the usual name. A stored 'INT   ', for
            // example, comes back as 'INT'. TDLength is returned alongside, so type and width can
            // be read together.
            string sqlCmd = "Select TdExternalColumnName,RTRIM(TDCOLUMNTYPE)TDCOLUMNTYPE, TDLength From TDetail where THID=@THID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "THID", theader.THID } };

            DataTable tbl = new DataTable();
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

        public string LoadFirstTdTableNamebyTHeader(THeader theader, DbConnect dbconn)
        {
            // TOP 1 has no ORDER BY, so when a header's details name several tables, the query
            // does not fix which one is returned.
            string sqlCmd = "Select Top 1 TdTableName From TDetail where THID=@THID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "THID", theader.THID } };

            string TDTableName = "";
            try
            {
                // Reads the first column of the first row straight into the string.
                dbconn.ExecuteScalar(sqlCmd, dbconn.dbTrans, ref TDTableName, param);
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
            return TDTableName;
        }

        /// <summary>
        /// Load the information from TDetail and retrieve DataTable by sorted id.
        /// </summary>
        /// <returns>Return the DataTable that contain the TDetail information</returns>
        public DataTable LoadBySortedID(string TDID, DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            // A null list becomes an empty string, and empty pieces from doubled or trailing
            // commas are dropped: '3, 7,,12' yields '3', ' 7' and '12'.
            string[] ids = (TDID ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> names = new List<string>();
            param = new Dictionary<string, object>();
            for (int n = 0; n < ids.Length; n++)
            {
                int id;
                // Each piece is trimmed and must parse as an int. One bad entry such as 'x' aborts
                // with ArgumentException before any SQL runs, so only numbers reach the command.
                if (!int.TryParse(ids[n].Trim(), out id))
                    throw new ArgumentException("Invalid TDID list");
                // One numbered placeholder per id keeps the values out of the SQL text. For '3,
                // 7,,12' the list is @TDID0,@TDID1,@TDID2, bound to 3, 7 and 12.
                names.Add("@TDID" + n);
                param.Add(dbconn.ParamSyntax + "TDID" + n, id);
            }
            // The IN list carries no ORDER BY, so rows come back in whatever order the database
            // returns rather than in the order of the input list.
            string sqlCmd = "Select * From TDetail WHERE TDID IN (" + String.Join(",", names) + ")";
            // Converts the numbered placeholders to the provider's prefix so they match the keys
            // added in the loop.
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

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
    }
}
