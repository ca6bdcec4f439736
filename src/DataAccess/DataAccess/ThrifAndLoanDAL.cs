/*
 * Creates, updates, deletes and loads THRIFTLOAN rows. Rows are addressed by ID for update and
 * delete, and read by EMP_NO. Each method writes SQL with '@' placeholders, rewrites them to
 * dbconn.ParamSyntax, runs the statement on dbconn.dbTrans, raises any non-empty dbconn.ErrMsg as
 * an exception and clears the shared param field in finally. Because param is an instance field,
 * calls on one instance must not overlap.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// DataAccessObject for ThrifAndLoan
    /// </summary>
    public  class ThrifAndLoanDAL
    {        
        public const string tablename = "THRIFTLOAN";
        /// <summary>
        /// Holds the current call's parameters. It is replaced at the start of each method and
        /// nulled in finally.
        /// </summary>
        Dictionary<string, object> param = null;
        public ThrifAndLoanDAL()
        {

        }
        /// <summary>
        /// Writes one new row from the eight fields of obj, with no conversion of defaults, so
        /// every value reaches the database as set on obj. The new ID is not returned.
        /// </summary>
        public void Insert(ThrifAndLoanSetup obj,DbConnect dbconn)
        {
           
            string sqlinsert = @"INSERT INTO THRIFTLOAN
(
[CODE],
[EMP_NO],
[SUBSCRIPT],
[LOAN],
[INTEREST],
[DEPOSIT],
[TOTAL],
[PERIOD]
)
Values( 
@CODE,
@EMP_NO,
@SUBSCRIPT,
@LOAN,
@INTEREST,
@DEPOSIT,
@TOTAL, 
@PERIOD
)";
            sqlinsert = sqlinsert.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"CODE",obj.CODE},
                {dbconn.ParamSyntax+"EMP_NO",obj.EMP_NO},
                {dbconn.ParamSyntax+"SUBSCRIPT",obj.SUBSCRIPT},
                {dbconn.ParamSyntax+"LOAN",obj.LOAN},
                {dbconn.ParamSyntax+"INTEREST",obj.INTEREST},
                {dbconn.ParamSyntax+"DEPOSIT",obj.DEPOSIT},
                {dbconn.ParamSyntax+"TOTAL",obj.TOTAL},
                {dbconn.ParamSyntax+"PERIOD",obj.PERIOD}
             
            };
            try
            {
                dbconn.ExecuteNonQuery(sqlinsert, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { param = null; }
        }
        /// <summary>
        /// Overwrites all eight columns of the row with obj.ID, including CODE and EMP_NO, so obj
        /// must carry the full current values and not only the changed ones. If no row has that ID,
        /// nothing changes and no error is raised here.
        /// </summary>
        public void Update(ThrifAndLoanSetup obj, DbConnect dbconn)
        {
            string sqlupdate = @"
UPDATE THRIFTLOAN
SET
[CODE] = @CODE,
[EMP_NO] = @EMP_NO,
[SUBSCRIPT] = @SUBSCRIPT,
[LOAN] = @LOAN,
[INTEREST] = @INTEREST,
[DEPOSIT] = @DEPOSIT,
[TOTAL] = @TOTAL,
[PERIOD] = @PERIOD 
WHERE
ID = @ID";
            sqlupdate = sqlupdate.Replace("@",dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"CODE",obj.CODE},
                {dbconn.ParamSyntax+"EMP_NO",obj.EMP_NO},
                {dbconn.ParamSyntax+"SUBSCRIPT",obj.SUBSCRIPT},
                {dbconn.ParamSyntax+"LOAN",obj.LOAN},
                {dbconn.ParamSyntax+"INTEREST",obj.INTEREST},
                {dbconn.ParamSyntax+"DEPOSIT",obj.DEPOSIT},
                {dbconn.ParamSyntax+"TOTAL",obj.TOTAL},
                {dbconn.ParamSyntax+"PERIOD",obj.PERIOD},
                {dbconn.ParamSyntax+"ID",obj.ID}
             
            };
            try
            {
                dbconn.ExecuteNonQuery(sqlupdate, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
               throw e;
            }
            finally { param = null; }
        }
        /// <summary>
        /// Physically deletes the row with obj.ID.
        /// </summary>
        public void Delete(ThrifAndLoanSetup obj, DbConnect dbconn)
        {
            string sqldelete = @"DELETE FROM THRIFTLOAN
WHERE
[ID] = @ID";
            sqldelete = sqldelete.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {                
                {dbconn.ParamSyntax+"ID",obj.ID}
             
            };
            try
            {
                dbconn.ExecuteNonQuery(sqldelete, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { param = null; }
        }
        /// <summary>
        /// Returns all rows for obj.EMP_NO. The ISNULL wrappers make CODE, EMP_NO and PERIOD come
        /// back as '' and the amount columns as 0 instead of DBNull, so callers can read them
        /// without null checks. ID is not wrapped. The parameter map is built before the SQL, which
        /// is safe because the '@' replacement only changes the SQL text.
        /// </summary>
        public DataTable LoadDataForTriefAndLoan(ThrifAndLoanSetup obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>()
            {
               
                {dbconn.ParamSyntax+"EMP_NO",obj.EMP_NO}
             
            };
            string sqlselect = @"SELECT
 ID,ISNULL(RTRIM(CODE),'')CODE,
 ISNULL(RTRIM([EMP_NO]),'')[EMP_NO],
 ISNULL(SUBSCRIPT,0)SUBSCRIPT,
 ISNULL(LOAN,0)LOAN,
 ISNULL(INTEREST,0)INTEREST,
 ISNULL(DEPOSIT,0)DEPOSIT,
 ISNULL(TOTAL,0)TOTAL,
 ISNULL(PERIOD,'')PERIOD
 FROM THRIFTLOAN
     WHERE
 [EMP_NO] = @EMP_NO";
            sqlselect = sqlselect.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sqlselect, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { param = null; }
            return dt;
        }

    }
}
