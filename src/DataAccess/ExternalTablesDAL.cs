/*
 * Reads from outside interface sources in two ways. One sums GP_AMT from PM_MEM_PURCH_V for one
 * national ID over a date range. The other returns every row of a table whose name the caller
 * supplies. Both run on the connection's current transaction and raise any error text left on it.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Lorrerex.DbUtil;
using System.Collections.Generic;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class ExternalTablesDAL
    {
        Dictionary<string, object> param;

        public const string tablePurchased = "PM_MEM_PURCH_V";

        public ExternalTablesDAL()
        {
        }
        
       public Double GetGpAmount(string IC,DateTime FromDate,DateTime ToDate, DbConnect dbconn)
        {
            double returnVal=0;
            // BETWEEN includes both ends, so rows whose BGN_DT equals FromDate or ToDate are
            // counted.
            string strSql = "SELECT SUM(GP_AMT)GP_AMT FROM PM_MEM_PURCH_V WHERE NATIONAL_ID = @IC AND BGN_DT BETWEEN @FROMDATE AND @TODATE ";

            param = new Dictionary<String, object>{
                {dbconn.ParamSyntax + "IC", IC},
                {dbconn.ParamSyntax + "FROMDATE", FromDate},
                {dbconn.ParamSyntax + "TODATE", ToDate}
            };

            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref returnVal, param);

                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            { param = null; }

            return returnVal;
        }

        public DataTable LoadDataByExternalTable(string InterfaceTableName, DbConnect dbconn)
        {
            DataTable data = new DataTable();
            // A table name can't be passed as a parameter, so a non-empty name may contain only
            // word characters, dots, square brackets, $ and # before it is joined into the SQL.
            // For example, dbo.[PAY_IF] passes, while a name with a space or a semicolon throws
            // ArgumentException.
            if (!String.IsNullOrEmpty(InterfaceTableName) && !Regex.IsMatch(InterfaceTableName, @"^[\w\.\[\]\$#]+$"))
                throw new ArgumentException("Invalid table name.", "InterfaceTableName");
            string strSql = "SELECT * FROM " + InterfaceTableName;

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, ref data);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            { param = null; }

            return data;
        }
    }
}
