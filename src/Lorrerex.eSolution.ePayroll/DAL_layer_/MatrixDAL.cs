/*
 * Stores and reads GROUP_MATRIX rows, each keyed by a group profile code (Group_ID) and a matrix
 * name. Each row has four slots, each holding a SearchType and its SearchParam data. Every method
 * writes its SQL with @ markers, builds the shared param dictionary under
 * dbconn.ParamSyntax-prefixed keys, rewrites @ to that prefix and runs the statement with
 * dbconn.dbTrans. It then turns a non-empty dbconn.ErrMsg into an exception and clears param in
 * finally. Insert, Update, Delete, the count and the name-specific load all address rows by the
 * same Group_ID and NAME pair.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class MatrixDAL
    {
        #region Private Field
        /// <summary>
        /// Holds the parameters of the call in progress. Every method assigns it fresh and sets it
        /// back to null in finally, so it holds values only during a call.
        /// </summary>
        private Dictionary<string, object> param;
        #endregion

        #region Public
        /// <summary>
        /// Table name exposed to callers. The SQL below writes GROUP_MATRIX out directly, so
        /// changing this constant alters no statement here.
        /// </summary>
        public const string tablename = "GROUP_MATRIX";
        #endregion

        public MatrixDAL()
        {
        }

        /// <summary>
        /// Adds one matrix row. The slots map as AxisX, AxisY, RowA and RowB: SearchType goes to
        /// the plain column and SearchParam to the matching ...Data column. Duplicate keys are not
        /// checked here; GetRowCountbyNameandGroupProfileMasterCode counts rows with the same key.
        /// </summary>
        public void Insert(Matrix matrix, DbConnect dbconn)
        {

            string strSQL = "INSERT INTO GROUP_MATRIX ([Group_ID],[NAME],[Descr],[AxisX],[AxisY],[RowA],[RowB],[AxisXData],[AxisYData],[RowAData],[RowBData]) "
                    + "Values(@Group_ID,@NAME,@Descr,@AxisX,@AxisY,@RowA,@RowB,@AxisXData,@AxisYData,@RowAData,@RowBData) ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            
            this.param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "Group_ID", matrix.GroupProfileMaster.Code},
                {dbconn.ParamSyntax + "NAME", matrix.Name},
                {dbconn.ParamSyntax + "Descr", matrix.Description},
                {dbconn.ParamSyntax + "AxisX", matrix.AxisX.SearchType},
                {dbconn.ParamSyntax + "AxisY", matrix.AxisY.SearchType},
                {dbconn.ParamSyntax + "RowA", matrix.RowA.SearchType},
                {dbconn.ParamSyntax + "RowB", matrix.RowB.SearchType},
                {dbconn.ParamSyntax + "AxisXData", matrix.AxisX.SearchParam},
                {dbconn.ParamSyntax + "AxisYData", matrix.AxisY.SearchParam},
                {dbconn.ParamSyntax + "RowAData", matrix.RowA.SearchParam},
                {dbconn.ParamSyntax + "RowBData", matrix.RowB.SearchParam}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);

                // A non-empty ErrMsg after the call is raised as an exception, so a failure
                // recorded there reaches the caller.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // This runs even when the statement fails, so the dictionary does not outlive the
                // call.
                this.param = null;
            }
        }
        /// <summary>
        /// Rewrites every column except the key. Group_ID and NAME appear only in the WHERE clause,
        /// so this method cannot rename a matrix or move it to another group. This code adds no
        /// check for a key that matches zero rows.
        /// </summary>
        public void UpdatebyNameandGroupProfileMasterCode(Matrix matrix, DbConnect dbconn)
        {
            string strSQL = "Update GROUP_MATRIX Set [Descr]=@Descr,[AxisX]=@AxisX,[AxisY]=@AxisY,[RowA]=@RowA,[RowB]=@RowB,[AxisXData]=@AxisXData"
                    + ",[AxisYData]=@AxisYData,[RowAData]=@RowAData,[RowBData]=@RowBData "
                    + "where [Group_ID]=@Group_ID and [NAME]=@NAME ";
            
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "Group_ID", matrix.GroupProfileMaster.Code},
                {dbconn.ParamSyntax + "NAME", matrix.Name},
                {dbconn.ParamSyntax + "Descr", matrix.Description},
                {dbconn.ParamSyntax + "AxisX", matrix.AxisX.SearchType},
                {dbconn.ParamSyntax + "AxisY", matrix.AxisY.SearchType},
                {dbconn.ParamSyntax + "RowA", matrix.RowA.SearchType},
                {dbconn.ParamSyntax + "RowB", matrix.RowB.SearchType},
                {dbconn.ParamSyntax + "AxisXData", matrix.AxisX.SearchParam},
                {dbconn.ParamSyntax + "AxisYData", matrix.AxisY.SearchParam},
                {dbconn.ParamSyntax + "RowAData", matrix.RowA.SearchParam},
                {dbconn.ParamSyntax + "RowBData", matrix.RowB.SearchParam}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.param = null;
            }

        }


        /// <summary>
        /// Deletes the rows with this Group_ID and Name. Only those two properties of matrix are
        /// read, and the T-SQL form without FROM is used.
        /// </summary>
        public void DeletebyNameandGroupProfileMasterCode(Matrix matrix, DbConnect dbconn)
        {

            string strSQL = "delete GROUP_MATRIX where Name=@Name and Group_ID=@Group_ID";
            
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "Name", matrix.Name},
                {dbconn.ParamSyntax + "Group_ID", matrix.GroupProfileMaster.Code}
            };

            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.param = null; 
            }
        }

        /// <summary>
        /// Counts rows that share the key used by Insert, Update and Delete. The scalar is written
        /// into counter by ref, so counter stays 0 if the call assigns nothing.
        /// </summary>
        public int GetRowCountbyNameandGroupProfileMasterCode(Matrix matrix, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            int counter = 0;
            string strSQL = "SELECT Count(*) FROM GROUP_MATRIX  WHERE Name=@Name"
                + " AND [Group_ID] = @Group_ID";
            
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            
            this.param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "Name", matrix.Name},
                {dbconn.ParamSyntax + "Group_ID", matrix.GroupProfileMaster.Code}
            };
            try
            {
                dbconn.ExecuteScalar(strSQL, dbconn.dbTrans, ref counter, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.param = null;
            }

            return counter;
            

        }
        /// <summary>
        /// Returns every column of all matrices in one group profile, in no stated order.
        /// </summary>
        public DataTable LoadbyGroupProfileMasterCode(GroupProfileMaster groupprofilemaster, DbConnect dbconn)
        {
            string strSQL = "Select * From GROUP_MATRIX Where Group_Id=@Group_Id ";

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "Group_Id", groupprofilemaster.Code}
            };

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.param = null;
            }

            return dt;
            
        }
        /// <summary>
        /// Returns every column of the rows matching both group and name. The table is empty when
        /// no row has that key.
        /// </summary>
        public DataTable LoadbyNameandGroupProfileMasterCode(Matrix matrix, DbConnect dbconn)
        {
            
            string strSQL = "Select * From GROUP_MATRIX Where Group_Id=@Group_Id and Name=@Name ";
            
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "Group_Id", matrix.GroupProfileMaster.Code},
                {dbconn.ParamSyntax + "Name", matrix.Name}
            };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.param = null;
            }

            return dt;
           
        }


    }
}
