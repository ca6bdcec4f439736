/*
 * Reads field definitions from GTABLE, either by table name or by row number, and writes audit
 * records through AuditDAL. Both reads run on the passed DbConnect with its current dbTrans. They
 * then check dbconn.ErrMsg and turn any non-blank message into an exception, so a failed fill
 * reaches the caller as an error rather than as an empty table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class GlobalTableDAL
    {
        #region table name
        public const string tablename = "GTABLE"; 
        #endregion

        Dictionary<string, object> param;

        /// <summary>
        /// Lists the GTABLE rows for one TABLE_NAME, with FIELD_DESC upper-cased and right-trimmed.
        /// The LEFT JOIN matches CATEGORYTABLE on either CODE_COMPLETE1 or CODE_COMPLETE2. CODETYPE
        /// is '' when no category row matches, and a field that matches two category rows comes
        /// back twice.
        /// </summary>
        public DataTable Load(string TableName, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string queryStat = @"SELECT NO,RTRIM(UPPER(FIELD_DESC))FIELD_DESC,
 GTABLE.ID,ISNULL(CODE,'') AS CODETYPE 
 FROM GTABLE LEFT JOIN CATEGORYTABLE
 ON FIELD_NAME = CODE_COMPLETE1 OR FIELD_NAME = CODE_COMPLETE2
 WHERE TABLE_NAME=@TABLE_NAME";
            queryStat = queryStat.Replace("@", dbconn.ParamSyntax);
            

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"TABLE_NAME",TableName}
            };
            try
            {
                dbconn.FillTable(queryStat, dbconn.dbTrans, dt, param);

                // The fill reports failure through ErrMsg, not only by throwing, so the message is
                // checked here; Trim makes a whitespace-only message count as no error.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());

                }
            }
            catch (Exception ex)
            {
                throw ex;
            } finally
            {
                // Cleared after every call, whether the fill succeeded or threw.
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns the table name, field name, field type and field length of the GTABLE row with
        /// the given NO, which is bound as a string parameter.
        /// </summary>
        public DataTable LoadByNo(string No, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string queryStat = "SELECT TABLE_NAME,FIELD_NAME,FIELD_TYPE,FIELD_LENGTH FROM GTABLE WHERE [NO] = @NO";

            queryStat = queryStat.Replace("@", dbconn.ParamSyntax);
            

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax+"NO",No}
            };
            #region exec
            try
            {
                dbconn.FillTable(queryStat, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            } 
            #endregion
            return dt;
        }

        /// <summary>
        /// Copies an AuditItem into a new Audit, stamps it with the local DateTime.Now and inserts
        /// it through AuditDAL.InsertWithEmpNo on the same connection. The code writes into
        /// audit.User, audit.Period and audit.Cycle, so the Audit constructor has to create those
        /// members.
        /// </summary>
        public void Audit(AuditItem item, DbConnect dbconn)
        {
            AuditDAL myDc = new AuditDAL();
            Audit audit = new Audit();
            try
            {
                audit.Operation = item.Operation;
                audit.Description = item.Description;
                audit.TranStamp = DateTime.Now;
                audit.User.UserID = item.UserID;
                audit.Empno = item.Empno;
                audit.Period.Value = item.Period;
                audit.Cycle.Code = item.Cycle;
                audit.Otherdesciption = item.Otherdesciption;
                audit.TableName = item.TableName;
                audit.FieldName = item.FieldName;
                audit.Empno = item.Empno;
                audit.NewValue = item.NewValue;
                audit.OldValue = item.OldValue;
                myDc.InsertWithEmpNo(audit, dbconn);
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            finally
            {
                myDc = null;
                item = null;
                audit = null;
            }
        }
    }
}
