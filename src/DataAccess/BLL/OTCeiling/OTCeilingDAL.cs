/*
 * Reads and writes rows of the OTCEILING table through a DbConnect, running every statement on the
 * connection's current transaction (dbTrans). Each method writes its SQL with @ placeholders,
 * swaps @ for the connection's ParamSyntax and keys the parameter dictionary with the same prefix.
 * It then runs FillTable, ExecuteNonQuery or ExecuteScalar. After each call the connection's
 * ErrMsg is checked, and a non-blank message is raised as an exception. The param field, and for
 * most methods the sql field, are shared by all methods and overwritten on each call.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;

using Lorrerex.eSolution.ePayroll.BO;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class OTCeilingDAL
    {
        public const string tablename = "OTCEILING";
  
        /// <summary>
        /// Parameter map of the latest call, keyed with dbconn.ParamSyntax as prefix; Insert,
        /// Update, Delete and the counting LoadByCode set it back to null in their finally blocks.
        /// </summary>
        private Dictionary<string, object> param;
        /// <summary>
        /// Text of the latest statement built by the methods that use this field; Delete and the
        /// counting LoadByCode build theirs in local strings instead.
        /// </summary>
        private string sql = "";

        public OTCeilingDAL()
        { }

        public IDataReader LoadOTCeiling(DbConnect dbconn)
        {
            // FillTable loads the rows into this in-memory table first, and the reader from
            // CreateDataReader walks that table, so reading it does not need the connection to
            // stay open.
            DataTable dt = new DataTable();
            sql = "SELECT * FROM OTCEILING"  ;
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt);
                // DbConnect reports a failed statement through ErrMsg, so a non-blank message is
                // turned into an exception here and the catch passes it on to the caller.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            } return dt.CreateDataReader();
        }

        /// <summary>
        /// Returns the rows whose ID equals obj.ID; an ID with no match gives a reader with no
        /// rows.
        /// </summary>
        public IDataReader LoadOTCeilingByID(DbConnect dbconn, OTCeiling obj)
        {
            DataTable dt = new DataTable();
            sql = " SELECT * FROM OTCEILING WHERE ID=@ID";
            // Replace swaps every @ for the provider's parameter marker, and the dictionary keys
            // below start with the same marker, so each placeholder finds its value.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() 
                    { {dbconn.ParamSyntax + "ID", obj.ID} 
                    };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
            return dt.CreateDataReader();
        }

       
        /// <summary>
        /// Writes the eight data columns of obj as a new row; ID is not in the column list, so its
        /// value is left to the database and obj.ID is not read.
        /// </summary>
        public void Insert(OTCeiling obj, DbConnect dbconn)
        {
            sql = " INSERT INTO OTCEILING"
 +" ([CODE]"
 +" ,[OT_CEILING_BASIC]"
 +" ,[OT_CEILING_MAX]"
 +" ,[OT_CEILING_MIN]"
 +" ,[FIXRATE]"
 +" ,[_FROM]"
 +" ,[_TO]"
 +" ,[SALARY])"
 +" VALUES"
 +" (@CODE,"
 +" @OT_CEILING_BASIC,"
 +" @OT_CEILING_MAX,"
 +" @OT_CEILING_MIN,"
 +" @FIXRATE,"
 +" @_FROM,"
 +" @_TO,"
 +" @SALARY)";
            sql = sql.Replace("@", dbconn.ParamSyntax); param = new Dictionary<string, object>() 
                    { {dbconn.ParamSyntax + "CODE", obj.CODE}
, {dbconn.ParamSyntax + "OT_CEILING_BASIC", obj.OT_CEILING_BASIC}
, {dbconn.ParamSyntax + "OT_CEILING_MAX", obj.OT_CEILING_MAX}
, {dbconn.ParamSyntax + "OT_CEILING_MIN", obj.OT_CEILING_MIN}
, {dbconn.ParamSyntax + "FIXRATE", obj.FIXRATE}
, {dbconn.ParamSyntax + "_FROM", obj._FROM}
, {dbconn.ParamSyntax + "_TO", obj._TO}
, {dbconn.ParamSyntax + "SALARY", obj.SALARY}
                    };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex; 
            }
            finally
            {
                // Runs on success and on failure, so param never keeps the values of a finished
                // insert.
                param = null;
            }
        }
        /// <summary>
        /// Overwrites all eight data columns of the row whose ID equals obj.ID; when no row has
        /// that ID the statement affects no rows.
        /// </summary>
        public void Update(OTCeiling obj, DbConnect dbconn)
        {
            sql = " UPDATE OTCEILING"
 +" SET [CODE] = @CODE"
 +" ,[OT_CEILING_BASIC] = @OT_CEILING_BASIC"
 +" ,[OT_CEILING_MAX] = @OT_CEILING_MAX"
 +" ,[OT_CEILING_MIN] = @OT_CEILING_MIN"
 +" ,[FIXRATE] = @FIXRATE"
 +" ,[_FROM] = @_FROM"
 +" ,[_TO] = @_TO"
 +" ,[SALARY] = @SALARY"
 +" WHERE ID=@ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // ID is used only by the WHERE clause, while CODE is among the updated columns, so an
            // update can change a row's code.
            param = new Dictionary<string, object>() 
                    { {dbconn.ParamSyntax + "CODE", obj.CODE}
, {dbconn.ParamSyntax + "OT_CEILING_BASIC", obj.OT_CEILING_BASIC}
, {dbconn.ParamSyntax + "OT_CEILING_MAX", obj.OT_CEILING_MAX}
, {dbconn.ParamSyntax + "OT_CEILING_MIN", obj.OT_CEILING_MIN}
, {dbconn.ParamSyntax + "FIXRATE", obj.FIXRATE}
, {dbconn.ParamSyntax + "_FROM", obj._FROM}
, {dbconn.ParamSyntax + "_TO", obj._TO}
, {dbconn.ParamSyntax + "SALARY", obj.SALARY}
, {dbconn.ParamSyntax + "ID", obj.ID}
                    };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// <summary>
        /// Removes the row whose ID equals obj.ID; no other field of obj is read.
        /// </summary>
        public void Delete(OTCeiling obj, DbConnect dbconn)
        {
            string sqlstring = "DELETE FROM OTCEILING" 
 +" WHERE"
 +" [ID] = @ID";
            sqlstring = sqlstring.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() 
                    { {dbconn.ParamSyntax + "ID", obj.ID}
                    };

            try
            {
                dbconn.ExecuteNonQuery(sqlstring, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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

        /// <summary>
        /// Counts the rows whose CODE equals obj.CODE instead of loading them: 0 means the code is
        /// absent, 2 means it is stored twice. ret starts at 0 and ExecuteScalar fills it through
        /// ref.
        /// </summary>
        public int LoadByCode(OTCeiling obj, DbConnect dbconn)
        {
            int ret = 0;
            string Sqlstr = "SELECT COUNT(*) FROM OTCEILING WHERE CODE = @CODE";
            Sqlstr = Sqlstr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() 
                    { {dbconn.ParamSyntax + "CODE", obj.CODE}
                    };

            try
            {
                dbconn.ExecuteScalar(Sqlstr, dbconn.dbTrans, ref ret, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return ret;
        }

        /// <summary>
        /// Returns the matching rows as a DataTable rather than a reader; the Classification
        /// argument is compared with the CODE column, and the table is empty when no row has that
        /// code.
        /// </summary>
        public DataTable LoadByCode(string Classification ,DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            sql = " SELECT * FROM OTCEILING WHERE CODE=@CODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() 
                    { {dbconn.ParamSyntax + "CODE", Classification} 
                    };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());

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
