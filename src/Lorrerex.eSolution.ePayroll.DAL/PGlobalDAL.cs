/*
 * Keeps named global values in the PGlobal table, where each row holds a PGName with a PGValue and
 * is keyed by the identity PGID. Insert returns the new PGID into the PGlobal object, and Update,
 * Delete and the single-row Load all find the row by that PGID. Each call swaps '@' for
 * dbconn.ParamSyntax, binds values into the shared param dictionary, and runs on dbconn.dbTrans.
 * It throws when dbconn.ErrMsg is nonblank and resets param in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PGlobalDAL
    {
        #region Constant declared

        Dictionary<string, object> param;
    
        public const string tablename = "PGlobal";
        #endregion
        #region Public function
        /// <summary>
        /// Adds a name/value pair; nothing here stops a second row with the same PGName.
        /// </summary>
        public void   Insert(PGlobal pglobal,DbConnect dbconn)
        {
          
            string SqlComm = @"INSERT INTO PGlobal (PGName,PGValue) VALUES (@PGName,@PGValue)";
            // The trailing SELECT SCOPE_IDENTITY() returns the PGID just generated, which
            // ExecuteScalar reads back into tempId.
            SqlComm += " Select SCOPE_IDENTITY();";
           
            

     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();
			  
          param.Add(dbconn.ParamSyntax+"PGName", pglobal.PGName);
		  				param.Add(dbconn.ParamSyntax+"PGValue", pglobal.PGValue);

               
        int tempId= 0;
          try
            {
                
			    dbconn.ExecuteScalar(SqlComm        ,dbconn.dbTrans        ,ref tempId   ,param                );
			    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
			    {
				    throw(new Exception(dbconn.ErrMsg.Trim()));
			    }
                
			    // PGID is assigned only after the error check, so a failed insert leaves the
			    // object's earlier PGID.
			    pglobal.PGID = tempId ;
                            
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
        /// Both name and value are overwritten, so a rename and a value change go through the same
        /// call; the row is found by pglobal.PGID.
        /// </summary>
        public void   Update(PGlobal pglobal,DbConnect dbconn)
        {
            
            

            string SqlComm = @"Update PGlobal Set PGName=@PGName,PGValue=@PGValue where PGID=@PGID";


     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();

        		  				

		param.Add(dbconn.ParamSyntax+"PGID", pglobal.PGID
);
             param.Add(dbconn.ParamSyntax+"PGName", pglobal.PGName);
		  				param.Add(dbconn.ParamSyntax+"PGValue", pglobal.PGValue);





          try
            {
                 
			    dbconn.ExecuteNonQuery(SqlComm        ,dbconn.dbTrans        ,param                );
			    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
			    {
				    throw(new Exception(dbconn.ErrMsg.Trim()));
			    }

                            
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
        /// Deletes the row keyed by pglobal.PGID; name and value are not read.
        /// </summary>
        public void   Delete(PGlobal pglobal,DbConnect dbconn)
        {
            
            

            string SqlComm = @"Delete From PGlobal WHERE PGID=@PGID";


     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();

        		param.Add(dbconn.ParamSyntax+"PGID", pglobal.PGID
                );
				   

          try
            {
                 
			    dbconn.ExecuteNonQuery(SqlComm        ,dbconn.dbTrans        ,param                );
			    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
			    {
				    throw(new Exception(dbconn.ErrMsg.Trim()));
			    }

                            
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
        /// Returns all global rows; the table is created inside the try and returned from there.
        /// </summary>
        public DataTable   Load(DbConnect dbconn)
        {
            
          

            string SqlComm = @"Select * From PGlobal";


            
           try
            {
                 DataTable o = new DataTable(); 
			    dbconn.FillTable(SqlComm        ,dbconn.dbTrans                ,o           );
			    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
			    {
				    throw(new Exception(dbconn.ErrMsg.Trim()));
			    }
                return o;
                            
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
        /// Fetches one global by pglobal.PGID into a table that holds that row, or no rows when the
        /// ID does not exist.
        /// </summary>
        public DataTable   Load(PGlobal pglobal,DbConnect dbconn)
        {
           DataTable o = new DataTable();
            PGlobal ob = new PGlobal();
            

            string SqlComm = @"Select * From PGlobal where PGID=@PGID";


            SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();

            param.Add(dbconn.ParamSyntax + "PGID", pglobal.PGID
            );

           try
            {

			    dbconn.FillTable(SqlComm        ,dbconn.dbTrans                ,o           ,param                     );
			    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
			    {
				    throw(new Exception(dbconn.ErrMsg.Trim()));
			    }
                return o;          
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
       
        #endregion
        #region Private Function
        #endregion
    }
}
