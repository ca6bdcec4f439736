/*
 * Data access for the GL output mapping table, built on a CustomSqlBuilder typed on
 * GLOutputMapping that takes its table name and columns from ObjectModelCollectionHelper. Each
 * method builds its SQL, rewrites "@" to the connection's parameter syntax and runs it on the
 * DbConnect it is given. Load returns rows in a DataTable. Update, Insert and Delete return the
 * ExecuteNonQuery result and run inside dbConn.dbTrans, so they commit or roll back with the
 * caller's transaction. A non-blank dbConn.ErrMsg after any call is raised as an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class GLOutputMappingDAL
    {
        public GLOutputMappingDAL()
        {
        }

        /// <summary>
        /// Convenience overload: it gets the conditions from GetConditions applied to the mapping
        /// object itself, so the filter depends on the values that object carries, then hands the
        /// work to the three-argument Load.
        /// </summary>
        public DataTable Load(GLOutputMapping glOutputMapping, DbConnect dbConn)
        {
            return Load(glOutputMapping, ObjectModelCollectionHelper.GetConditions<GLOutputMapping>(glOutputMapping), dbConn);
        }

        public DataTable Load(GLOutputMapping glOutputMapping, List<QI> conditions, DbConnect dbConn)
        {
            CustomSqlBuilder<GLOutputMapping> oSB = new CustomSqlBuilder<GLOutputMapping>();

            oSB.TableName = ObjectModelCollectionHelper.GetTableName(typeof(GLOutputMapping));

            // If the helper yields no columns, neither Select nor Where is applied, and whatever
            // oSB.Sql gives for a builder with only a table name is run.
            List<string> columns = ObjectModelCollectionHelper.GetColumns<GLOutputMapping>(glOutputMapping, String.Empty, true, true);

            if (columns != null && columns.Count() > 0)
            {
                oSB.Select(columns.ToArray());

                // A null or empty conditions list adds no WHERE clause, so the select is not
                // filtered.
                if (conditions != null && conditions.Count > 0)
                    oSB.Where(conditions.ToArray());
            }

            // Every "@" in the built SQL text is replaced by dbConn.ParamSyntax, not only the
            // parameter markers.
            string strQuery = oSB.Sql;

            //Replace the syntax
            strQuery = strQuery.Replace("@", dbConn.ParamSyntax);

            //Get List
            DataTable dataTable = new DataTable();

            try
            {
                // FillTable fills dataTable by reference, but it may report a failure only as text
                // in dbConn.ErrMsg, so a non-blank ErrMsg is turned into an exception here.
                dbConn.FillTable(strQuery, false, ref dataTable, oSB.sqlParameters);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        /// <summary>
        /// Writes the helper's columns from the object's values to the row whose ID column equals
        /// glOutputMapping.ID; for example, ID 7 produces a WHERE on the ID column with value 7.
        /// </summary>
        public Boolean Update(GLOutputMapping glOutputMapping, DbConnect dbConn)
        {
            Boolean blnResult = false;

            CustomSqlBuilder<GLOutputMapping> oSB = new CustomSqlBuilder<GLOutputMapping>();

            oSB.TableName = ObjectModelCollectionHelper.GetTableName(typeof(GLOutputMapping));

            // The property name is read from the lambda, so the ID column is resolved through the
            // same property-to-column lookup that GetColumn uses.
            string propName = ObjectModelCollectionHelper.GetPropertyName<GLOutputMapping, int>(glOutputMap => glOutputMap.ID);

            List<string> columns = ObjectModelCollectionHelper.GetColumns<GLOutputMapping>(glOutputMapping, String.Empty, true, false);

            // Returns false without touching the database when the helper reports no columns.
            if (columns != null && columns.Count() > 0)
                oSB.Update(columns, glOutputMapping).Where(new QI(ObjectModelCollectionHelper.GetColumn(typeof(GLOutputMapping), propName), glOutputMapping.ID));
            else
                return false;                       

            string strQuery = oSB.Sql;

            //Replace the syntax
            strQuery = strQuery.Replace("@", dbConn.ParamSyntax);
            try
            {
                // Runs in dbConn.dbTrans, so the change commits or rolls back with the caller's
                // transaction.
                blnResult = dbConn.ExecuteNonQuery(strQuery, dbConn.dbTrans ,oSB.sqlParameters);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
                else
                {
                    return blnResult;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds one row from the object's column values, with no key filter; it uses the same
        /// GetColumns arguments as Update.
        /// </summary>
        public Boolean Insert(GLOutputMapping glOutputMapping, DbConnect dbConn)
        {
            Boolean blnResult = false;

            CustomSqlBuilder<GLOutputMapping> oSB = new CustomSqlBuilder<GLOutputMapping>();

            oSB.TableName = ObjectModelCollectionHelper.GetTableName(typeof(GLOutputMapping));

            List<string> columns = ObjectModelCollectionHelper.GetColumns<GLOutputMapping>(glOutputMapping, String.Empty, true, false);

            // An empty column list returns false before any SQL is built.
            if (columns != null && columns.Count() > 0)
                oSB.Insert(columns, glOutputMapping);
            else
                return false;

            string strQuery = oSB.Sql;

            //Replace the syntax
            strQuery = strQuery.Replace("@", dbConn.ParamSyntax);
            try
            {
                blnResult = dbConn.ExecuteNonQuery(strQuery, dbConn.dbTrans ,oSB.sqlParameters);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
                else
                {
                    return blnResult;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Removes the rows whose ID column equals glOutputMapping.ID. The column list is fetched
        /// with different flags than in Update and Insert, and it serves here only as a guard: if
        /// it is empty, the method returns false before building SQL.
        /// </summary>
        public Boolean Delete(GLOutputMapping glOutputMapping, DbConnect dbConn)
        {
            Boolean blnResult = false;

            CustomSqlBuilder<GLOutputMapping> oSB = new CustomSqlBuilder<GLOutputMapping>();

            oSB.TableName = ObjectModelCollectionHelper.GetTableName(typeof(GLOutputMapping));

            List<string> columns = ObjectModelCollectionHelper.GetColumns<GLOutputMapping>(glOutputMapping, String.Empty, false, true);

            string propName = ObjectModelCollectionHelper.GetPropertyName<GLOutputMapping, int>(glOutputMap => glOutputMap.ID);

            if (columns != null && columns.Count() > 0)            
                oSB.Delete(new QI(ObjectModelCollectionHelper.GetColumn(typeof(GLOutputMapping), propName), glOutputMapping.ID));                
            else
                return false;
            
            string strQuery = oSB.Sql;

            //Replace the syntax
            strQuery = strQuery.Replace("@", dbConn.ParamSyntax);
            try
            {
                // The boolean from ExecuteNonQuery is returned only when ErrMsg is blank
                // afterwards.
                blnResult = dbConn.ExecuteNonQuery(strQuery, dbConn.dbTrans, oSB.sqlParameters);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
                else
                {
                    return blnResult;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
