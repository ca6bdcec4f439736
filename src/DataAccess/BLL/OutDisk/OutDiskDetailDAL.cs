/*
 * Loads the OUTDSK_D rows of one code whose FIELDTYPE starts with the OutDisk's ProcessType, and
 * hands them back through an out DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class OutDiskDetailDAL
    {
        public const string Tablename = "OUTDSK_D";
        private Dictionary<string, object> _param;

        /// <summary>
        /// dt is created before the query, so the caller always gets a table, possibly empty; the
        /// result only says whether any row matched. With ProcessType "D", FIELDTYPE values D02 and
        /// D01 both match and arrive sorted as D01, D02.
        /// </summary>
        public bool LoadbyCodeandType(OutDisk outDisk, out DataTable dt, DbConnect dbconn)
        {
            dt = new DataTable();
            string sqlstring = "SELECT * FROM OUTDSK_D WHERE CODE=@Code AND LEFT(FIELDTYPE,1)=@Type ORDER BY FIELDTYPE";
            sqlstring = sqlstring.Replace("@", dbconn.ParamSyntax);
            _param = new Dictionary<string, object>() 
                    { 
                        {dbconn.ParamSyntax + "Code", outDisk.Code},
                        {dbconn.ParamSyntax + "Type", outDisk.ProcessType}
                    };
            try
            {
                dbconn.FillTable(sqlstring, dbconn.dbTrans, dt, _param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                if (dt.Rows.Count > 0)
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
