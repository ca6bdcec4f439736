/*
 * Stores, looks up and deletes uploaded files in the EDOCUMENT table, by employee number or by
 * file ID, through the DbConnect passed to each call and its current dbTrans. Every method follows
 * the same steps: it writes SQL with "@" placeholders, replaces "@" with the connection's
 * parameter prefix, binds a dictionary of prefixed values, and executes. A non-empty ErrMsg left
 * on the connection is then raised as an exception. The parameter dictionary sits in a field only
 * for the length of one call and is cleared in each finally block.
 */
using System;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Collections.Generic;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class EDocumentDAL
    {
        public const string tablename = "EDOCUMENT";
        Dictionary<string, object> param;

        #region GetByEmpNo
        /// <summary>
        /// Returns all columns of every document whose EMP_NO equals the filter's EmpNo, or an
        /// empty table if there are none.
        /// </summary>
        public DataTable GetByEmpNo(FilterBy obj, DbConnect dbconn)
        {
            DataTable data = new DataTable();

            string strSql = @" SELECT * FROM EDOCUMENT WHERE EMP_NO=@EMP_NO";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
                {dbconn.ParamSyntax+"EMP_NO", obj.EmpNo}
            };
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, data, param);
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
            return (data);
        }
        #endregion
        #region GetByFileID
        /// <summary>
        /// Looks up by the FILEID column, which is fed from the object's FieldID member. No other
        /// member of the EDocument is read.
        /// </summary>
        public DataTable GetByFileID(EDocument obj, DbConnect dbconn)
        {
            DataTable data = new DataTable();
            string strSql = @" SELECT * FROM EDOCUMENT WHERE FILEID=@FILEID";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
                {dbconn.ParamSyntax+"FILEID", obj.FieldID}
            };
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, data, param);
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
            return (data);
        }
        #endregion

        #region DeleteByFieldID
        public void DeleteByFieldID(EDocument obj, DbConnect dbconn)
        {
            // SQL Server accepts DELETE without FROM, and every row with the given FILEID is
            // removed.
            string strSql = @" DELETE EDOCUMENT WHERE FILEID =  @FILEID ";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { 
                {dbconn.ParamSyntax+"FILEID", obj.FieldID}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        #endregion
        #region Insert
        public void Insert(EDocument obj, DbConnect dbconn)
        {
            #region strSql
            // FILEID is not in the column list, so this statement never supplies it. The @EmpNo
            // placeholder feeds the Emp_No column, because a placeholder only has to match its
            // dictionary key, not the column name.
            string strSql = @"INSERT INTO EDOCUMENT
 ([FILECONTENT], 
 [FILENAME], 
 [FILEEXTENSION], 
 [Emp_No],
 [CompanyCode], 
 [FileSize], 
 [UPLOAD_DATE]) 
 VALUES  (@FILECONTENT, 
 @FILENAME, 
 @FILEEXTENSION, 
 @EmpNo,
 @CompanyCode, 
 @FileSize, 
 @UPLOAD_DATE) "; 
            #endregion
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() {
                {dbconn.ParamSyntax + "FILECONTENT", obj.FileContent}, 
                {dbconn.ParamSyntax + "FILENAME",obj.FileName},
                {dbconn.ParamSyntax + "FILEEXTENSION", obj.FileExtension},
                {dbconn.ParamSyntax + "EmpNo", obj.EmpNo},
                {dbconn.ParamSyntax + "CompanyCode",obj.CompanyCode},
                {dbconn.ParamSyntax + "FileSize",obj.filesize}
            };
            // An unset DateTime (equal to default, which is DateTime.MinValue) is stored as NULL
            // rather than as that date, and any other value is bound as it is. The key is added
            // after the initializer, into the same dictionary the statement uses.
            if (obj.UPLOAD_DATE == default(DateTime))
                param.Add(dbconn.ParamSyntax + "UPLOAD_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "UPLOAD_DATE", obj.UPLOAD_DATE);
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        #endregion
    }
}
