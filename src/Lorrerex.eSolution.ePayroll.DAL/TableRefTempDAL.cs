/*
 * Works on the TABLE_REF_TEMP staging table: it rewrites overtime field codes and null rates and
 * stamps user, cycle, period and document onto every row. It also copies the rows into TABLE_REF
 * with a derived RATETYPE and empties the staging table. Each method runs one statement on
 * dbconn.dbTrans and raises a nonblank dbconn.ErrMsg as an Exception. Copying does not clear the
 * staging table, so Clear is a separate call. The RATETYPE that CopytoTableRef writes depends on
 * which of the field rewrites ran before it.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class TableRefTempDAL
    {
        #region Constant declared

        Dictionary<string, object> param;
     
        public const string tablename = "TABLE_REF_TEMP";
        #endregion
        #region Public function
        /// <summary>
        /// Copies every staging row into TABLE_REF with no filter; the rows remain in
        /// TABLE_REF_TEMP afterwards.
        /// </summary>
        public void   CopytoTableRef (DbConnect dbconn)
        {
            
           

            // RATETYPE is derived: 'OT1.0C' gives 'DR', 'BASIC' keeps the staged RATETYPE, and any
            // other field gives 'AT'. So 'OT1.0' becomes 'DR' only after SetAllOTtoC has turned it
            // into 'OT1.0C', while an 'OT1.0L' row from SetOTL gets 'AT'.
            string SqlComm = @"INSERT INTO TABLE_REF ([USERID],[TABLE_NAME],[FIELD],[VALUE_EE],[VALUE_ER],[EMP_NO],[RATE],[FREQUENCY],[CURR_CODE],[EXRATE],[DOCNAME],[MESSAGE],[Working_Store],[RATETYPE],[TempType],[TCMAP],[ActFrom],[Trans_Date],[Period],[Cycle]) Select USERID,TABLE_NAME,FIELD,VALUE_EE,VALUE_ER,EMP_NO,RATE,FREQUENCY,CURR_CODE,EXRATE,DOCNAME,MESSAGE,Working_Store,CASE WHEN FIELD = 'OT1.0C' THEN 'DR' ELSE CASE WHEN FIELD = 'BASIC' THEN RATETYPE ELSE 'AT' END END as RATETYPE,TempType,TCMAP,ActFrom,Trans_Date,Period,Cycle from TABLE_REF_TEMP";
           try
			{
			    
                dbconn.ExecuteNonQuery(SqlComm        ,dbconn.dbTrans     );
			    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
			    {
				    throw(new Exception(dbconn.ErrMsg.Trim()));
			    }
           }
           catch (Exception ex)
           {
               throw ex;
           }
          
           
           
        }
        public void SetAllOTtoC(DbConnect dbconn)
        {



            // Every field starting with OT gets a C appended after trailing blanks are removed,
            // e.g. 'OT1.5 ' becomes 'OT1.5C'; a second run yields 'OT1.5CC', since LIKE 'OT%'
            // still matches.
            string SqlComm = @"Update TABLE_REF_TEMP SET TABLE_REF_TEMP.Field=RTRIM(TABLE_REF_TEMP.Field) + 'C' from TABLE_REF_TEMP where TABLE_REF_TEMP.FIELD like 'OT%'";
            try
            {

                dbconn.ExecuteNonQuery(SqlComm, dbconn.dbTrans);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
             
        }
        /// <summary>
        /// Only NULL rates change; a zero rate is left as it is.
        /// </summary>
        public void SetNullRatetoOne(DbConnect dbconn)
        {
            string SqlComm = @"Update TABLE_REF_TEMP SET TABLE_REF_TEMP.Rate='1' from TABLE_REF_TEMP where TABLE_REF_TEMP.RATE is null";
            try
            {

                dbconn.ExecuteNonQuery(SqlComm, dbconn.dbTrans);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
             
        }
        /// <summary>
        /// Replaces the last character of an OT field with L, e.g. 'OT1.5C' becomes 'OT1.5L'. This
        /// applies to employees whose EMP_PROS row has a positive increment_amt and a
        /// PAY_EFFECTIVE_DATE after the row's Trans_Date and before the one-month bound derived
        /// from Period.
        /// </summary>
        public void SetOTL(DbConnect dbconn)
        {
            // LIKE 'OT%' guarantees at least two characters, so LEN(...)-1 given to LEFT is never
            // negative. Period + '01' is converted to a date with style 111 and moved on one month
            // by DATEADD to form the upper bound. The inner join on EMPLOYEE also drops rows whose
            // EMP_NO has no employee record.
            string SqlComm =@"Update TABLE_REF_TEMP SET TABLE_REF_TEMP.Field=left(LTRIM(TABLE_REF_TEMP.Field),LEN(LTRIM(TABLE_REF_TEMP.Field))-1) + 'L' from TABLE_REF_TEMP inner join  EMPLOYEE on EMPLOYEE.Emp_No=TABLE_REF_TEMP.EMP_NO inner join EMP_PROS on EMP_PROS.emp_no=TABLE_REF_TEMP.emp_no where TABLE_REF_TEMP.FIELD like 'OT%' and EMP_PROS.increment_amt>0 and EMP_PROS.PAY_EFFECTIVE_DATE>TABLE_REF_TEMP.Trans_Date and dateadd(mm,1,Convert(datetime,TABLE_REF_TEMP.Period + '01',111))>EMP_PROS.PAY_EFFECTIVE_DATE";
           try
			{

                dbconn.ExecuteNonQuery(SqlComm, dbconn.dbTrans);
			    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
			    {
				    throw(new Exception(dbconn.ErrMsg.Trim()));
			    }
           }
           catch (Exception ex)
           {
               throw ex;
           }
         
           
           
        }
        /// <summary>
        /// Stamps the given UserID, Cycle, Period and DocName on every staging row, because the
        /// UPDATE has no WHERE, and sets Table_Name to 'P_HTRX'. It also strips each occurrence of
        /// tablereftemp.Field from the Field column, e.g. with Field 'X' a value 'OTX1' becomes
        /// 'OT1'.
        /// </summary>
        public void PrepareOT(TableRef tablereftemp,DbConnect dbconn)
        {
            

            

            string SqlComm = @"Update TABLE_REF_TEMP Set Userid=@Userid,Table_Name='P_HTRX',Cycle=@Cycle,Period=@Period,DocName=@DocName,Field=Replace(Field,@F,'')";
            param =new Dictionary<string,object>();
		    param.Add(dbconn.ParamSyntax+"Userid", tablereftemp.UserID);
            param.Add(dbconn.ParamSyntax+"Cycle", tablereftemp.Cycle);
            // Period is read through .Value, so a Period without a value throws
            // InvalidOperationException before any SQL runs.
            param.Add(dbconn.ParamSyntax+"Period", tablereftemp.Period.Value);
            param.Add(dbconn.ParamSyntax + "DocName", tablereftemp.DocName);
            param.Add(dbconn.ParamSyntax + "F", tablereftemp.Field);
          
            
            // The replace runs after param is filled; the keys already carry ParamSyntax, so they
            // still match the rewritten markers.
            SqlComm = SqlComm.Replace("@", dbconn.ParamSyntax);
		    try
		    {
			    
                dbconn.ExecuteNonQuery(SqlComm        ,dbconn.dbTrans                ,param                          );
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
                param = null;
            }

        }
        /// <summary>
        /// Deletes all staging rows; since CopytoTableRef copies with no filter, rows left here
        /// would be copied again by the next call.
        /// </summary>
        public void Clear(DbConnect dbconn)
        {
            
            string SqlComm = @"Delete From TABLE_REF_TEMP";
          

            
           try
            {
                 
			    dbconn.ExecuteNonQuery(SqlComm        ,dbconn.dbTrans     );
			    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
			    {
				    throw(new Exception(dbconn.ErrMsg.Trim()));
			    }

                            
            }
            catch (Exception ex)
            {
              throw ex;
            }
            
           

       

        }
        #endregion
    }
}
