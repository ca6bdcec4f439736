/*
 * Loads the work-group code list from TMS_WORKGROUP into a DataTable named after the table.
 */
#region NameSpaces

using System.Data;
using Lorrerex.DbUtil;

#endregion

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class WorkGroupDAL
    {
        public const string tablename = "TMS_WORKGROUP";

        public DataTable Get(DbConnect dbconn)
        {
            // Both columns come back trimmed and upper-cased, so ' abc ' reads 'ABC'.
            string sql_Sel = @"SELECT UPPER(RTRIM(WORKGROUP))WORKGROUP,UPPER(RTRIM(WORKGROUP_DESC))WORKGROUP_DESC FROM TMS_WORKGROUP";
            DataTable dt = new DataTable(tablename);
            dbconn.FillTable(sql_Sel, false, ref dt);
            return dt;
        }
    }
}
