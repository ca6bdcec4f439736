using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Collections.Generic;
namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Data access for GLLINE. These methods build SQL text with QuoteSql instead of binding
    /// parameters.
    /// </summary>
    public class GLLineDAL
    {
        public const string tablename = "GLLINE";
        Dictionary<string, object> param;

        /// <summary>
        /// Wraps a value in single quotes, doubling any embedded quote.
        /// </summary>
        private static string QuoteSql(string value)
        {
            // Null becomes an empty literal. For example, O'Neil gives 'O''Neil'.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        public DataTable Load_GLLine(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT ID,[DESC] FROM GLLINE";
            try
            {
                dbconn.FillTable(sql, false, ref dt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// Get the [DESC] with specified ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public string Load_DescByID(string ID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The ID is compared as a quoted text literal.
            string sql = "SELECT [DESC] FROM GLLINE WHERE ID=" + QuoteSql(ID);
            string desc = string.Empty;
            try
            {
                dbconn.ExecuteScalar(sql, false, ref  desc);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return desc;
        }
        /// <summary>
        /// Check the record is existed in the table...
        /// </summary>
        /// <param name="DESC">[DESC] Column of the GLLINE Table..</param>
        /// <returns></returns>
        public int CheckGLLineRecord(string DESC, DbConnect dbconn)
        {
            // Trailing spaces on the stored DESC are trimmed before the comparison; the argument
            // is not trimmed.
            string sql = "SELECT Count([DESC]) from GLLINE WHERE RTRIM([DESC])=" + QuoteSql(DESC);
            int count = 0;
            try
            {
                dbconn.ExecuteScalar(sql, false, ref count);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return count;
        }

        /// <summary>
        /// Inset the [DESC] values to the GLLine Table..
        /// </summary>
        /// <param name="DESC"></param>
        /// <returns></returns>
        public bool GLLineInsert(string DESC, DbConnect dbconn)
        {
            string sql = "INSERT INTO GLLINE ([DESC]) VALUES (" + QuoteSql(DESC) + ")";
            bool status = false;
            try
            {
                status = dbconn.ExecuteNonQuery(sql, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return status;
        }

        /// <summary>
        /// Update the [DESC] values to the current ID in the GLLINE Table...
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="DESC"></param>
        public bool GLLineUpdate(string ID, string DESC, DbConnect dbconn)
        {
            string sql = "UPDATE GLLINE SET [DESC]= " + QuoteSql(DESC) + " WHERE ID=" + QuoteSql(ID);
            bool status = false;
            try
            {
                status = dbconn.ExecuteNonQuery(sql, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return status;
        }

        /// <summary>
        /// Delete the current ID from the GLLINE Table...
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public bool GLLineDelete(string ID, DbConnect dbconn)
        {
            string sql = "DELETE FROM GLLINE WHERE ID=" + QuoteSql(ID);
            bool status = false;
            try
            {
                status = dbconn.ExecuteNonQuery(sql, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return status;
        }

        /// <summary>
        /// Check the GLLINE ID is referenced anywhere in the GLHEADER Table...
        /// </summary>
        /// <param name="ID"></param>
        public int GLLineISUsing(string ID, DbConnect dbconn)
        {
            // DR and CR references are counted separately, so a header using this ID on both sides
            // counts 2. COUNT skips NULL columns, and any non-zero result means the line is in
            // use.
            string sql = "SELECT COUNT(DRLineID) + COUNT(CRLineID) FROM GLHEADER_NEW WHERE DRLineID=" + QuoteSql(ID) + " OR CRLineID=" + QuoteSql(ID);
            int count = 0;
            try
            {
                dbconn.ExecuteScalar(sql, false, ref count);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return count;
        }

        /// <summary>
        /// Updates the row whose trimmed DESC matches, or inserts a new one if none does. Matching
        /// rows are rewritten with the given text, e.g. a stored 'Salary   ' becomes 'Salary'.
        /// </summary>
        public void GLLineGenerate(string DESC, DbConnect dbconn)
        {
            // to handle string value that has an apostrophe or single quote sign
            // at the end, the script breaks unless it is replaced with double single quotes ('')
            DESC = DESC.Replace("'", "''");

            // SERIALIZABLE keeps two callers with the same DESC from both seeing zero updated rows
            // and both inserting. The isolation level stays set on the connection's session after
            // this batch.
            string sql = "SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n" 
                        + "BEGIN TRANSACTION\r\n" 
                        + "UPDATE GLLINE SET [DESC]='"+ DESC +"' WHERE RTRIM([DESC])='"+ DESC +"'\r\n" 
                        + "IF @@ROWCOUNT = 0\r\n"
                        + "BEGIN\r\n"
                        + "INSERT INTO GLLINE ([DESC]) VALUES ('"+ DESC +"')\r\n" 
                        + "END COMMIT TRANSACTION;";
            try
            {
                bool status = dbconn.ExecuteNonQuery(sql, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
