/*
 * Inserts, updates, deletes and loads rows of the Mapping table, where each row pairs a FirstValue
 * with a SecondValue under a category identified by MCID. Each call builds its SQL, replaces '@'
 * with dbconn.ParamSyntax, and binds values into the shared param dictionary. It runs the
 * statement on dbconn.dbTrans, throws if dbconn.ErrMsg is nonblank, and clears param in finally.
 * Insert writes the new identity back into the Mapping object, and Update and the single-row
 * Delete use that MID as their key.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class MappingDAL
    {
        #region Constant declared

        Dictionary<string, object> param;
   
        public const string tablename = "Mapping";
        #endregion
        #region Public function
        /// <summary>
        /// Adds one mapping under mapping.Category.ID; mapping.Category must be non-null, since its
        /// ID is read before any SQL runs.
        /// </summary>
        public void   Insert(Mapping mapping,DbConnect dbconn)
        {
            int newid=0;;
            

            string SqlComm = @"Insert Into Mapping (MCID,FirstValue,SecondValue) Values (@MCID,@FirstValue,@SecondValue)";
            // SCOPE_IDENTITY() on SQL Server returns the identity created in the current scope, so
            // the batch yields this insert's new MID even if a trigger inserts elsewhere.
            SqlComm += " Select SCOPE_IDENTITY();";
           
            

     // Replace touches every '@' in the text, so values are never written inline; they go through
     // param, whose keys carry the same prefix.
     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();
		     				

		param.Add(dbconn.ParamSyntax+"MCID", mapping.Category.ID   );
		  				

		param.Add(dbconn.ParamSyntax+"FirstValue", mapping.FirstValue);
		  				

		param.Add(dbconn.ParamSyntax+"SecondValue", mapping.SecondValue);
        


          try
            {
                 
			    dbconn.ExecuteScalar(SqlComm        ,dbconn.dbTrans        ,ref newid    ,param                );
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }

                  
                
                // MID is set only after the error check passes, so a failed insert leaves the
                // object's earlier MID unchanged.
                mapping.MID =newid;    

                            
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
        /// Changes only the two values of the row with mapping.MID; MCID is not rewritten, so a
        /// mapping cannot move to another category here.
        /// </summary>
        public void   Update(Mapping mapping,DbConnect dbconn)
        {
            
            

            string SqlComm = @"Update Mapping Set FirstValue=@FirstValue,SecondValue=@SecondValue where MID=@MID ";


     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();

        param.Add(dbconn.ParamSyntax + "MID", mapping.MID);	 
				     				

		param.Add(dbconn.ParamSyntax+"FirstValue", mapping.FirstValue);
		  				

		param.Add(dbconn.ParamSyntax+"SecondValue", mapping.SecondValue);
        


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
        /// Removes the single row keyed by mapping.MID; the other fields of mapping are not read.
        /// </summary>
        public void   Delete(Mapping mapping,DbConnect dbconn)
        {
            
            

            string SqlComm = @"Delete From Mapping where MID=@MID";


     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();

        param.Add(dbconn.ParamSyntax + "MID", mapping.MID);	 
				   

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
        /// Overload that removes every mapping of one category at once, matching mappingcat.ID
        /// against MCID; any number of rows, including none, may go.
        /// </summary>
        public void   Delete(Category mappingcat,DbConnect dbconn)
        {
            
            

            string SqlComm = @"Delete From Mapping where MCID=@MCID";


     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();

        param.Add(dbconn.ParamSyntax + "MCID", mappingcat.ID);	 
				   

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
        /// Returns every mapping of every category; the table is created before the try and
        /// returned after finally has run.
        /// </summary>
        public DataTable   Load(DbConnect dbconn)
        {
            DataTable o = new DataTable();
          

            string SqlComm = @"Select * From Mapping";


            try
            {
                 
			    dbconn.FillTable(SqlComm        ,dbconn.dbTrans                ,o           );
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
             return o;
        }
        /// <summary>
        /// Returns all mappings whose MCID equals category.ID.
        /// </summary>
        public DataTable   Load(Category category, DbConnect dbconn)
        {
            
            

            string SqlComm = @"Select * From Mapping WHERE MCID=@MCID";


     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();

		param.Add(dbconn.ParamSyntax  + "MCID", category.ID );

              try
            {
                DataTable o = new DataTable();


			    dbconn.FillTable(SqlComm    ,dbconn.dbTrans                ,o           ,param                     );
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
