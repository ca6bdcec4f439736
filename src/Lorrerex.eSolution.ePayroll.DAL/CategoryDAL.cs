/*
 * Reads and updates CATEGORYTABLE rows through a caller-supplied DbConnect, and looks up a
 * category in the CODE table by either code-complete column. Every method builds a SQL string,
 * swaps its '@' markers for the connection's parameter prefix, and runs it on dbconn.dbTrans. It
 * then checks dbconn.ErrMsg, because failures are reported through that string, and turns a
 * nonblank message into an Exception. The param field is rebuilt by each parameterised call and,
 * outside GetCategoryByCodeComplete, set back to null in a finally block, so it carries nothing
 * between calls. Nothing here opens, commits or closes the connection or its transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class CategoryDAL
    {
        #region Constant declared

        /// <summary>
        /// Keys are full parameter names (ParamSyntax plus column) and values are the bound values;
        /// each key must match a marker produced by the Replace calls.
        /// </summary>
        Dictionary<string, object> param;    
        public const string tablename = "CATEGORYTABLE";
        #endregion
        #region Public function
        /// <summary>
        /// Returns every column of every row, unfiltered; the table returned is the one created
        /// here, so it is never null, even when no rows exist.
        /// </summary>
        public DataTable   Load(DbConnect dbconn)
        {
            
          

            string SqlComm = @"Select
*
From CATEGORYTABLE";

          try
            {
                DataTable ob = new DataTable();
                
		
		        dbconn.FillTable(SqlComm        ,dbconn.dbTrans                ,ob           );
		        // A nonblank ErrMsg after FillTable is the only failure signal checked; its
		        // trimmed text becomes the Exception message.
		        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
		        {
			        throw(new Exception(dbconn.ErrMsg.Trim()));
		        }
                return ob;
            }
            catch (Exception ex)
            {
              throw ex;
            }
            finally
            {
               // Load binds no parameters, so clearing here only keeps param null after the call.
               param =null;
            }
        }
        /// <summary>
        /// Looks rows up by cat.ID; only ID is read from cat, and the table holds whatever rows
        /// share that ID, possibly none.
        /// </summary>
        public DataTable   LoadbyID(Category cat , DbConnect dbconn)
        {
            
          

            string SqlComm = @"Select
*
From CATEGORYTABLE
Where
ID=@ID ";

     		// Every '@' in the text is replaced, e.g. with a prefix of ':' the text ends in
     		// ID=:ID; the dictionary key below is built from the same prefix so the two line up.
     		SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
            
					     param =new Dictionary<string,object>();
					     				param.Add(dbconn.ParamSyntax+"ID", cat.ID);
				   

          try
            {
                DataTable ob = new DataTable();
                
		
		        dbconn.FillTable(SqlComm        ,dbconn.dbTrans                ,ob                          ,param                      );
		        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
		        {
			        throw(new Exception(dbconn.ErrMsg.Trim()));
		        }
                return ob;
            }
            catch (Exception ex)
            {
              throw ex;
            }
            finally
            {
               param =null;
            }
        }
        /// <summary>
        /// Active means ISACTIVE equal to 'T'; only CODE and CODEDESC come back.
        /// </summary>
        public IDataReader LoadActive(DbConnect dbconn)
        {
            DataTable o = new DataTable();

            string SqlComm = @"SELECT 
CODE, CODEDESC
FROM CATEGORYTABLE WHERE ISACTIVE = 'T'";

            try
            {
               

                dbconn.FillTable(SqlComm, dbconn.dbTrans, o);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
            // FillTable has already copied the rows into memory, so the reader walks the DataTable
            // and needs no open connection; it is created only after the error check has passed.
            return o.CreateDataReader();
        }
        /// <summary>
        /// Fetches the group code and both code-complete values for rows whose CODE equals
        /// cat.Code, with trailing blanks removed by RTRIM.
        /// </summary>
        public DataTable LoadGroupCodeCodeComplete1AndCodeComplete2ByCode(Category cat, DbConnect dbconn)
        {
            string SqlComm = @"SELECT RTRIM(GROUPCODE) GROUPCODE, RTRIM(CODE_COMPLETE1)CODE_COMPLETE1, RTRIM(CODE_COMPLETE2)CODE_COMPLETE2 
 FROM CATEGORYTABLE WHERE [CODE] = @CODE";
            SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "CODE", cat.Code);

            try
            {
                DataTable o = new DataTable();


                dbconn.FillTable(SqlComm, dbconn.dbTrans, o, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
                return o;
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
        public DataTable LoadCategory(DbConnect dbconn)
        {

            DataTable o = new DataTable();
                                
            // Rows need ISACTIVE = 'T' and both CODE_COMPLETE columns non-empty; a NULL in either
            // column also drops the row, since NULL <> '' is not true in SQL.
            string SqlComm = @"SELECT 
CODE,CODE_COMPLETE1,CODE_COMPLETE2 
FROM CATEGORYTABLE WHERE ISACTIVE = 'T' AND  CODE_COMPLETE1 <> '' AND CODE_COMPLETE2 <> ''";

            try
            {
               

                dbconn.FillTable(SqlComm, dbconn.dbTrans, o);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
            return o;
        }
        /// <summary>
        /// Same columns as LoadCategory plus CODEDESC, but with no active or blank filter, so
        /// inactive and incomplete rows are included.
        /// </summary>
        public DataTable LoadAllCategory(DbConnect dbconn)
        {

            DataTable o = new DataTable();

            string SqlComm = @"SELECT 
CODE,CODEDESC,CODE_COMPLETE1,CODE_COMPLETE2 
FROM CATEGORYTABLE";

            try
            {


                dbconn.FillTable(SqlComm, dbconn.dbTrans, o);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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
            return o;
        }

        /// <summary>
        /// ColumnName is used as a value, not a column: it is matched against both CODE_COMPLETE1
        /// and CODE_COMPLETE2 in the CODE table, and the CATEGORY of the matching row is returned.
        /// </summary>
        public string GetCategoryByCodeComplete(string ColumnName,DbConnect dbconn)
        {
            string ret = string.Empty;
            param = new Dictionary<string, object>();
            string SqlComm = @"SELECT CATEGORY FROM CODE WHERE [CODE_COMPLETE1]= @CODE_COMPLETE1 OR [CODE_COMPLETE2]=@CODE_COMPLETE2";
            SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
            // The same value is bound once per marker, e.g. 'ABC' matches a row where either
            // column holds 'ABC'.
            param.Add(dbconn.GetParamSyntax() + "CODE_COMPLETE1", ColumnName);
            param.Add(dbconn.GetParamSyntax() + "CODE_COMPLETE2", ColumnName);
            
            // ExecuteScalar writes its single result into ret through the ref argument; ret starts
            // as string.Empty.
            dbconn.ExecuteScalar(SqlComm, dbconn.dbTrans,ref ret,param);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw (new Exception(dbconn.ErrMsg.Trim()));
            }
            return ret;

        }

        /// <summary>
        /// Rewrites CODEDESC to Description on every row whose CODE equals the Category argument.
        /// </summary>
        public void update(string Description, string Category, DbConnect dbconn)
        {

            string SqlComm = @"UPDATE CATEGORYTABLE SET CODEDESC = @CODEDESC WHERE CODE=@CODE ";


            SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);


            param = new Dictionary<string, object>();

            param.Add(dbconn.ParamSyntax + "CODEDESC", Description);
            param.Add(dbconn.ParamSyntax + "CODE", Category);




            try
            {
                dbconn.ExecuteNonQuery(SqlComm, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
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

        /// <summary>
        /// Returns the trimmed description for the given code in a one-column table.
        /// </summary>
        public DataTable LoadDescriptionByCode(string Code, DbConnect dbconn)
        {
            string SqlComm = @"SELECT RTRIM(CODEDESC)CODEDESC 
 FROM CATEGORYTABLE WHERE [CODE] = @CODE";
            SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "CODE", Code);
            
            try
            {
                DataTable o = new DataTable();


                dbconn.FillTable(SqlComm, dbconn.dbTrans, o, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
                return o;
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
        
        #endregion
        #region Private Function
        #endregion
    }
}
