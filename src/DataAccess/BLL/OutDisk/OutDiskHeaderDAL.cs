/*
 * Lists the code and description of each OUTDSK_H header that is not hidden, sorted by code.
 */
using System;
using Lorrerex.DbUtil;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class OutDiskHeaderDAL
    {
        public const string Tablename = "OUTDSK_H";

        public DataTable Load(DbConnect dbconn)
        {
            DataTable ret = new DataTable();
            // The IS NULL test is needed because IS_HIDDEN<>'Y' is not true for a NULL value in
            // SQL, so rows with no flag would otherwise be dropped.
            string sqlstring = "SELECT CODE, [DESC] FROM OUTDSK_H WHERE IS_HIDDEN<>'Y' OR IS_HIDDEN IS NULL ORDER BY CODE";
            sqlstring = sqlstring.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sqlstring, dbconn.dbTrans, ret);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }
    }
}
