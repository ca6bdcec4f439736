/*
 * Persists and reads PDetail rows, each linking a PHeader (PHID) to a TCondition (TCID) with run,
 * automation and external-table settings. Writes follow one pattern: build the SQL, replace '@'
 * with the connection's prefix, and bind values into param. They then run on dbconn.dbTrans, raise
 * dbconn.ErrMsg as an Exception, and clear param. Insert stores the generated PDID back into the
 * object, and Update and the single-row Delete use it as their key. Reads return DataTables from
 * PDetail alone, per header, joined with TCondition and THeader, or joined with PHeader and PLogic
 * for a whole THeader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PDetailDAL
    {
        #region Constant declared

        Dictionary<string, object> param;
  
        public const string tablename = "PDetail";
        #endregion
        #region Public function
        /// <summary>
        /// Both pdetail.PHeader and pdetail.TCondition must be non-null, because their IDs are read
        /// while param is built, before the database is touched.
        /// </summary>
        public void   Insert(PDetail pdetail,DbConnect dbconn)
        {
            int newPDID=0;;
            

            string SqlComm = @"Insert Into PDetail (PHID,PDRun,PDAutomated,PDExternalTableName,TCID) values (@PHID,@PDRun,@PDAutomated,@PDExternalTableName,@TCID)";
            // Appending SELECT SCOPE_IDENTITY() makes the batch return the identity generated by
            // this insert, which ExecuteScalar places in newPDID.
            SqlComm += " Select SCOPE_IDENTITY();";
             
            

     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();
		     param.Add(dbconn.ParamSyntax+"PHID", pdetail.PHeader.PHID);
            
		  				param.Add(dbconn.ParamSyntax+"PDRun", pdetail.PDRun);
		  				param.Add(dbconn.ParamSyntax + "PDAutomated", pdetail.PDAutomated);

            param.Add(dbconn.ParamSyntax + "PDExternalTableName", pdetail.PDExternalTableName);
		  				param.Add(dbconn.ParamSyntax+"TCID", pdetail.TCondition.TCID          );
        


          try
            {
                       
			    dbconn.ExecuteScalar(SqlComm        ,dbconn.dbTrans        ,ref newPDID ,param                   );
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
                
                            


                  
                
                // Written only after a clean ErrMsg check, so on failure pdetail keeps its
                // previous PDID.
                pdetail.PDID =newPDID;  

               
                            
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
        /// Rewrites run, automation, external-table name and condition for the row with
        /// pdetail.PDID. PHID is left untouched, so a detail stays under its header; PHeader is not
        /// read, but TCondition must be non-null.
        /// </summary>
        public void   Update(PDetail pdetail,DbConnect dbconn)
        {
            
            

            string SqlComm = @"Update PDetail Set PDRun=@PDRun,PDAutomated=@PDAutomated,PDExternalTableName=@PDExternalTableName,TCID=@TCID where PDID=@PDID";


     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();

        		  				

		param.Add(dbconn.ParamSyntax+"PDID", pdetail.PDID);
                
		  				param.Add(dbconn.ParamSyntax+"PDRun", pdetail.PDRun);
		  				param.Add(dbconn.ParamSyntax + "PDAutomated", pdetail.PDAutomated);

                        param.Add(dbconn.ParamSyntax + "PDExternalTableName", pdetail.PDExternalTableName);
		  				param.Add(dbconn.ParamSyntax+"TCID", pdetail.TCondition.TCID          );
        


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
        /// Deletes the single detail keyed by pdetail.PDID.
        /// </summary>
        public void   Delete(PDetail pdetail,DbConnect dbconn)
        {
            
            

            string SqlComm = @"Delete From PDetail WHERE PDID=@PDID";


     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();

        		param.Add(dbconn.ParamSyntax+"PDID", pdetail.PDID                );
				   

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
        /// Deletes every detail whose PHID equals pheader.PHID; a header with no details deletes
        /// nothing.
        /// </summary>
        public void   Delete(PHeader pheader,DbConnect dbconn)
        {
            
            

            string SqlComm = @"Delete From PDetail WHERE PHID=@PHID";


     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();

        		param.Add(dbconn.ParamSyntax+"PHID", pheader.PHID                );
				   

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
        /// Returns every PDetail row across all headers.
        /// </summary>
        public DataTable   Load(DbConnect dbconn)
        {
            
          

            string SqlComm = @"Select * From PDetail";


            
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
        /// Returns the details of one header, keyed by pheader.PHID.
        /// </summary>
        public DataTable   Load(PHeader pheader, DbConnect dbconn)
        {
            
          

            string SqlComm = @"Select * From PDetail Where PHID=@PHID";


     SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
       param =new Dictionary<string,object>();

        param.Add(dbconn.ParamSyntax+"PHID", pheader.PHID    );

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
        /// <summary>
        /// The inner joins mean a detail appears only if its TCID has a TCondition and that
        /// condition's THID has a THeader; details missing either link are dropped.
        /// </summary>
        public DataTable LoadInDepth(PHeader pheader, DbConnect dbconn)
        {

            

            // SELECT * returns the columns of all three tables, so shared names such as TCID and
            // THID occur more than once in the result set.
            string SqlComm = @"Select * from PDetail inner join TCondition on TCondition.TCID=PDetail.TCID inner join THeader on THeader.THID=TCondition.THID where PHID=@PHID";


            SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();

            param.Add(dbconn.ParamSyntax + "PHID", pheader.PHID);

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

        /// <summary>
        /// Starts from a THeader and returns every detail, together with its condition, header and
        /// logic rows, whose condition belongs to header.THID.
        /// </summary>
        public DataTable LoadTconditionPheaderPdeatilAndPLogicByTheaderID(THeader header, DbConnect dbconn)
        {
            // The comma-separated FROM with equality tests in WHERE acts as an inner join of all
            // four tables: a detail is returned only when its TCID, its PHID and its header's PLID
            // each find a matching row.
            string SqlComm = @"SELECT * FROM TCondition,PDetail,PHeader,PLogic 
 WHERE 
 TCondition.TCID = PDetail.TCID 
 AND PHeader.PLID = PLogic.PLID 
 AND PHeader.PHID = PDetail.PHID 
 AND TCondition.THID = @THID";
            SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "THID", header.THID);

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
