using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Lorrerex.DbUtil
{
    /// <summary>
    /// The library's database access over ADO.NET. A call that fails leaves the error's
    /// text in ErrMsg and returns false; a call that succeeds leaves ErrMsg empty.
    /// </summary>
    public class DbConnect
    {
        public IDbConnection dbConn;
        public IDbTransaction dbTrans;
        public DataSet dbDataSet = new DataSet();
        public string ErrMsg = string.Empty;
        /// <summary>
        /// "T" when the amount columns are stored encrypted (see Query.Encrypt and Query.Decrypt).
        /// </summary>
        public string IsEncrypt = "F";
        public string ParamSyntax = "@";

        public DbConnect()
        {
        }

        /// <summary>
        /// Opens a SqlConnection from a SQL Server connection string.
        /// </summary>
        public DbConnect(string connectionString)
        {
            dbConn = new SqlConnection(connectionString);
            dbConn.Open();
        }

        public string GetParamSyntax()
        {
            return ParamSyntax;
        }

        public bool isOpen()
        {
            return dbConn != null && dbConn.State == ConnectionState.Open;
        }

        public void TransRollback()
        {
            if (dbTrans != null)
            {
                dbTrans.Rollback();
                dbTrans = null;
            }
        }

        public bool FillTable(string sql, IDbTransaction trans, DataTable dt)
        {
            return Fill(sql, trans, dt, null, CommandType.Text);
        }

        public bool FillTable(string sql, IDbTransaction trans, DataTable dt, Dictionary<string, object> param)
        {
            return Fill(sql, trans, dt, param, CommandType.Text);
        }

        public bool FillTable(string sql, IDbTransaction trans, ref DataTable dt)
        {
            return Fill(sql, trans, dt, null, CommandType.Text);
        }

        public bool FillTable(string sql, IDbTransaction trans, ref DataTable dt, Dictionary<string, object> param)
        {
            return Fill(sql, trans, dt, param, CommandType.Text);
        }

        public bool FillTable(string sql, bool useTrans, ref DataTable dt)
        {
            return Fill(sql, useTrans ? dbTrans : null, dt, null, CommandType.Text);
        }

        public bool FillTable(string sql, bool useTrans, ref DataTable dt, Dictionary<string, object> param)
        {
            return Fill(sql, useTrans ? dbTrans : null, dt, param, CommandType.Text);
        }

        public bool OpenTable(string sql, DataTable dt)
        {
            return Fill(sql, dbTrans, dt, null, CommandType.Text);
        }

        public bool OpenTable(string sql, DataTable dt, Dictionary<string, object> param)
        {
            return Fill(sql, dbTrans, dt, param, CommandType.Text);
        }

        public bool OpenTable(string sql, ref DataTable dt, Dictionary<string, object> param)
        {
            return Fill(sql, dbTrans, dt, param, CommandType.Text);
        }

        public bool OpenTable(string sql, string tableName, Dictionary<string, object> param)
        {
            return OpenTable(sql, true, tableName, param);
        }

        /// <summary>
        /// Fills dbDataSet.Tables[tableName], created anew on each call.
        /// </summary>
        public bool OpenTable(string sql, bool useTrans, string tableName, Dictionary<string, object> param)
        {
            if (dbDataSet.Tables.Contains(tableName))
                dbDataSet.Tables.Remove(tableName);
            DataTable dt = dbDataSet.Tables.Add(tableName);
            return Fill(sql, useTrans ? dbTrans : null, dt, param, CommandType.Text);
        }

        public bool ExecuteNonQuery(string sql, IDbTransaction trans)
        {
            return Execute(sql, trans, null);
        }

        public bool ExecuteNonQuery(string sql, IDbTransaction trans, Dictionary<string, object> param)
        {
            return Execute(sql, trans, param);
        }

        public bool ExecuteNonQuery(string sql, bool useTrans)
        {
            return Execute(sql, useTrans ? dbTrans : null, null);
        }

        public bool ExecuteNonQuery(string sql, bool useTrans, Dictionary<string, object> param)
        {
            return Execute(sql, useTrans ? dbTrans : null, param);
        }

        /// <summary>
        /// Puts the first column of the first row into result, converted to its type;
        /// no row or a NULL leaves result as it was.
        /// </summary>
        public bool ExecuteScalar<T>(string sql, IDbTransaction trans, ref T result)
        {
            return ExecuteScalar(sql, trans, ref result, null);
        }

        public bool ExecuteScalar<T>(string sql, bool useTrans, ref T result)
        {
            return ExecuteScalar(sql, useTrans ? dbTrans : null, ref result, null);
        }

        public bool ExecuteScalar<T>(string sql, bool useTrans, ref T result, Dictionary<string, object> param)
        {
            return ExecuteScalar(sql, useTrans ? dbTrans : null, ref result, param);
        }

        public bool ExecuteScalar<T>(string sql, IDbTransaction trans, ref T result, Dictionary<string, object> param)
        {
            ErrMsg = string.Empty;
            try
            {
                using (IDbCommand cmd = CreateCommand(sql, trans, param, CommandType.Text))
                {
                    object value = cmd.ExecuteScalar();
                    if (value != null && value != DBNull.Value)
                    {
                        Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                        result = type == typeof(object) ? (T)value : (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
        }

        public bool ExecuteStoredProcedure(string procedureName, Dictionary<string, object> param)
        {
            return Fill(procedureName, dbTrans, new DataTable(), param, CommandType.StoredProcedure);
        }

        public bool ExecuteStoredProcedure(string procedureName, DataTable dt, Dictionary<string, object> param)
        {
            return Fill(procedureName, dbTrans, dt, param, CommandType.StoredProcedure);
        }

        public bool ExecuteStoredProcedure(string procedureName, ref DataTable dt, Dictionary<string, object> param)
        {
            return Fill(procedureName, dbTrans, dt, param, CommandType.StoredProcedure);
        }

        private IDbCommand CreateCommand(string sql, IDbTransaction trans, Dictionary<string, object> param, CommandType commandType)
        {
            if (dbConn.State != ConnectionState.Open)
                dbConn.Open();
            IDbCommand cmd = dbConn.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandType = commandType;
            cmd.Transaction = trans;
            if (param != null)
            {
                foreach (KeyValuePair<string, object> item in param)
                {
                    IDbDataParameter dbParam = cmd.CreateParameter();
                    dbParam.ParameterName = item.Key;
                    dbParam.Value = item.Value ?? DBNull.Value;
                    cmd.Parameters.Add(dbParam);
                }
            }
            return cmd;
        }

        private bool Fill(string sql, IDbTransaction trans, DataTable dt, Dictionary<string, object> param, CommandType commandType)
        {
            ErrMsg = string.Empty;
            try
            {
                using (IDbCommand cmd = CreateCommand(sql, trans, param, commandType))
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
        }

        private bool Execute(string sql, IDbTransaction trans, Dictionary<string, object> param)
        {
            ErrMsg = string.Empty;
            try
            {
                using (IDbCommand cmd = CreateCommand(sql, trans, param, CommandType.Text))
                {
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
        }
    }
}
