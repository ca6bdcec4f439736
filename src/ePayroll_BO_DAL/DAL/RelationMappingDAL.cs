/*
 * Persists RelationMapping rows, each pairing a first table and column with a second table and
 * column under an RID key, using a caller-supplied DbConnect. Each method rewrites '@'
 * placeholders to dbconn.ParamSyntax, runs one statement under dbconn.dbTrans, and raises a
 * non-empty dbconn.ErrMsg as an exception. Insert writes the generated identity back to the
 * object.
 */
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class RelationMappingDAL
    {
        /// <summary>
        /// Parameter map shared by this instance's methods. It is rebuilt per call and cleared in
        /// finally by Insert, Update and Delete.
        /// </summary>
        Dictionary<string, object> param;
        public const string tablename = "RelationMapping";
        public RelationMappingDAL()
        { }


        public void Insert(RelationMapping relationmapping, DbConnect dbconn)
        {
            // The appended SELECT SCOPE_IDENTITY() makes ExecuteScalar return the RID just
            // generated.
            string sql = "INSERT INTO RelationMapping (RFirstTableName,RFirstColumnName,RSecondTableName,RSecondColumnName) Values (@RFirstTableName,@RFirstColumnName,@RSecondTableName,@RSecondColumnName) ";
            sql += " Select SCOPE_IDENTITY();";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Receives the identity through ExecuteScalar's ref argument and starts at 0.
            int result = 0;
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"RFirstTableName",relationmapping.RFirstTableName},
                {dbconn.ParamSyntax+"RFirstColumnName",relationmapping.RFirstColumnName},
                {dbconn.ParamSyntax+"RSecondTableName",relationmapping.RSecondTableName},
                {dbconn.ParamSyntax+"RSecondColumnName",relationmapping.RSecondColumnName},
            };
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref result, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                // RID is assigned only after the error check passes, so a failed insert leaves the
                // previous value on the object.
                relationmapping.RID = result;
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

        public void Update(RelationMapping relationmapping, DbConnect dbconn)
        {
            // Rewrites all four table and column names of the row matched by RID. A missing RID
            // updates nothing, and nothing here reports that.
            string sql = "Update RelationMapping Set RFirstTableName=@RFirstTableName,RFirstColumnName=@RFirstColumnName,RSecondTableName=@RSecondTableName,RSecondColumnName=@RSecondColumnName where RID=@RID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"RID",relationmapping.RID},
                {dbconn.ParamSyntax+"RFirstTableName",relationmapping.RFirstTableName},
                {dbconn.ParamSyntax+"RFirstColumnName",relationmapping.RFirstColumnName},
                {dbconn.ParamSyntax+"RSecondTableName",relationmapping.RSecondTableName},
                {dbconn.ParamSyntax+"RSecondColumnName",relationmapping.RSecondColumnName},

            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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

        public void Delete(RelationMapping relationmapping, DbConnect dbconn)
        {
            // Removes one mapping by RID; no other property of the object is read.
            string sql = "Delete From RelationMapping WHERE RID=@RID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"RID",relationmapping.RID}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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



        public DataTable Load(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Returns every mapping without filter or ordering. There is no parameter map, and the
            // finally block clears nothing.
            string sql = "Select * From RelationMapping";
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt);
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
