/*
 * Stores and queries the column definitions of import templates in IMPORTTRXDT, where each row
 * ties one template column to a pay code. Insert takes its values from an ImportTransaction and
 * the Allowance it carries. Delete and CountByAllowanceCode act on every row that shares an
 * allowance's pay code, whatever the template. GetLatestColumnSequenceFromImportTrxdt returns one
 * above the highest COLUMNSEQ in the table. Each call runs in dbconn.dbTrans, and a non-blank
 * dbconn.ErrMsg is raised as an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using ObjectLayer;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class ImportTrxdtDAL
    {
        /// <summary>
        /// Parameters of the statement now running; Insert, Delete and CountByAllowanceCode replace
        /// it and clear it in finally.
        /// </summary>
        private Dictionary<string, object> param;
        public const string tablename = "IMPORTTRXDT";
        public void Insert(ImportTransaction importtrax, DbConnect dbconn)
        {
            string sql = @"INSERT INTO IMPORTTRXDT
 ([TEMPID],[COLUMNSEQ],[COLUMNDESC],[FIELDCODE],[PAYCODE],[TABLETYPE],[RATETYPE])
 Values( 
 @TEMPID,@COLUMNSEQ,@COLUMNDESC,@FIELDCODE,@PAYCODE,@TABLETYPE,@RATETYPE
 ) ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // COLUMNDESC and PAYCODE both receive Allowance.Code, and FIELDCODE receives
            // Allowance.CalcType, so a row's description is the allowance code itself.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "TEMPID", importtrax.TempID},
                {dbconn.ParamSyntax + "COLUMNSEQ", importtrax.Columnseq},
                {dbconn.ParamSyntax + "COLUMNDESC", importtrax.Allowance.Code},
                {dbconn.ParamSyntax + "FIELDCODE", importtrax.Allowance.CalcType},
                {dbconn.ParamSyntax + "PAYCODE", importtrax.Allowance.Code},
                {dbconn.ParamSyntax + "TABLETYPE", importtrax.TableType},
                {dbconn.ParamSyntax + "RATETYPE", importtrax.Allowance.RateType}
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

        /// <summary>
        /// Deletes the rows of every template whose PAYCODE equals the allowance's code, not the
        /// rows of a single template.
        /// </summary>
        public void Delete(Allowance allowance, DbConnect dbconn)
        {
            string sql = @"DELETE FROM IMPORTTRXDT WHERE PAYCODE = @CODE";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "CODE", allowance.Code}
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

        /// <summary>
        /// Counts the template columns whose PAYCODE is the allowance's code; 0 means no template
        /// refers to it.
        /// </summary>
        public int CountByAllowanceCode(Allowance allowance, DbConnect dbconn)
        {
            int rtn = 0;
            DataTable dt = new DataTable();
            string sql = "SELECT COUNT(*) FROM IMPORTTRXDT WHERE PAYCODE=@PAYCODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "PAYCODE", allowance.Code}
            };

            try
            {
                // The count comes back through rtn by ref; rtn starts at 0, so 0 is returned if
                // nothing is written to it.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans,ref rtn, param);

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

            return rtn;
        }
        /// <summary>
        /// Computes MAX(COLUMNSEQ) + 1 over the whole table rather than per template: with
        /// sequences 1, 2 and 5 stored, the result is "6". On an empty table MAX is NULL, so the
        /// query yields NULL rather than 1, and the result is returned as a string.
        /// </summary>
        public string GetLatestColumnSequenceFromImportTrxdt(DbConnect dbconn)
        {
            string sql = "SELECT COLUMNSEQ = MAX(COLUMNSEQ)  + 1 FROM IMPORTTRXDT";
            string rtn = "";
                        
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref rtn);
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
            return rtn;
        }       

    }
}
