/*
 * Looks up the process type and value source of one formula in OUTDSK_FML and copies them into the
 * OutDisk it is given, using the OutDisk's Code as the formula code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class OutDiskFmlDAL
    {
        public const string Tablename = "OUTDSK_FML";
        private Dictionary<string, object> _param;

        public bool LoadProcessTypeandValueSrcbyCode(ref OutDisk outDisk, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // TOP 1 keeps a single row; there is no ORDER BY, so when several rows share the
            // formula code the database decides which one is read.
            string sqlstring = "SELECT TOP 1 PROCESSTYPE, VALUE_SRC FROM OUTDSK_FML WHERE FORMULA_CODE=@FormulaCode";
            sqlstring = sqlstring.Replace("@", dbconn.ParamSyntax);
            _param = new Dictionary<string, object>() 
                    { 
                        {dbconn.ParamSyntax + "FormulaCode", outDisk.Code},
                    };
            try
            {
                dbconn.FillTable(sqlstring, dbconn.dbTrans, dt, _param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                // Columns are read by position, 0 for PROCESSTYPE and 1 for VALUE_SRC, as ordered
                // in the SELECT; with no match the OutDisk is left as it was and false is
                // returned.
                if (dt.Rows.Count > 0)
                {
                    outDisk.ProcessType = dt.Rows[0][0].ToString();
                    outDisk.ValueSrc = dt.Rows[0][1].ToString();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
