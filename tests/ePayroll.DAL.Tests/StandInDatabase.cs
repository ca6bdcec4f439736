using System;
using System.IO;
using System.Text.RegularExpressions;
using Lorrerex.DbUtil;
using SqlServerStandIn;

namespace ePayroll.DAL.Tests
{
    /// <summary>
    /// A DbConnect on a new, empty SQL Server stand-in, with db/schema.sql created in it.
    /// </summary>
    public static class StandInDatabase
    {
        public static DbConnect Open()
        {
            DbConnect dbconn = new DbConnect();
            dbconn.dbConn = new SqlServerStandInConnection();
            dbconn.dbConn.Open();
            string schema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql"));
            foreach (string statement in Regex.Split(schema, @"^\s*GO\s*$", RegexOptions.Multiline))
            {
                if (statement.Trim().Length > 0 && !dbconn.ExecuteNonQuery(statement, dbconn.dbTrans))
                    throw new Exception(dbconn.ErrMsg);
            }
            return dbconn;
        }

        public static void Execute(DbConnect dbconn, string sql)
        {
            if (!dbconn.ExecuteNonQuery(sql, dbconn.dbTrans))
                throw new Exception(dbconn.ErrMsg);
        }
    }
}
