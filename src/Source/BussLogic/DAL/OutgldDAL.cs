/*
 * Reads the header entries of one GL definition from OUTGL_D through the caller's DbConnect and
 * transaction. It uses the same '@'-to-ParamSyntax replacement and ErrMsg check as the other DAL
 * classes here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using ObjectLayer.EntityLayer;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data.SqlClient;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class OutgldDAL
    {
        private Dictionary<string, object> param;
        public const string tablename = "OUTGL_D";

        public OutgldDAL()
        {			
        }

        #region get gl header
        /// <summary>
        /// Returns FIELDTYPE, FORMULA_CODE, VALUE, DESC and CELL for rows whose CODE equals
        /// glObj.CODE. FIELDTYPE must contain 'H' anywhere, so both 'H' and 'HD' would match.
        /// Returns an empty table when no row qualifies.
        /// </summary>
        public DataTable GetGLHeader(GL glObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlstr = "SELECT FIELDTYPE,FORMULA_CODE,VALUE,[DESC],CELL from OUTGL_D WHERE CODE=@CODE and FIELDTYPE like '%H%' ";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "CODE",glObj.CODE},
               };
			
            try
            {
                dbconn.FillTable(sqlstr, dbconn.dbTrans, ref dt, param);

                // A failure reported through ErrMsg is raised as an exception rather than returned
                // as an empty table.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return dt;
        }
        #endregion

    }
}
