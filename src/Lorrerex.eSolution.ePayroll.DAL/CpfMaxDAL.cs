/*
 * Reads, adds and updates CPFMAX rows keyed by employee code and year, using the DbConnect passed
 * into each call so that every statement runs under whatever transaction that connection holds in
 * dbTrans. Each method writes its SQL with "@" placeholders, swaps them for the connection's
 * parameter prefix, and binds values from a dictionary keyed with that prefix. Any non-empty
 * ErrMsg left on the connection is then raised as an exception.
 */
using System;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Collections.Generic;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class CpfMaxDAL
    {
        /// <summary>
        /// Holds only the parameters of the call in progress; each method builds it fresh and sets
        /// it back to null in its finally block.
        /// </summary>
        Dictionary<string, object> param;

        public static string tablename = "CPFMAX";

        public CpfMaxDAL()
        {
        }

        /// <summary>
        /// Returns every column of the rows matching the employee code and year, or an empty table
        /// if none match. Year is bound as an int here, while Insert and Update bind a string.
        /// </summary>
        public DataTable LoadCpfMaxByempNoAndYear(string EmpNo, int Year, DbConnect dbconn)
        {
            string strSql = "SELECT * FROM " + tablename + " WHERE EMPCODE = @EMPCODE AND YEAR = @YEAR;";

            // Turns each "@" into the provider's prefix so that the placeholders match the
            // dictionary keys, which are built with the same prefix.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() { {dbconn.ParamSyntax + "EMPCODE", EmpNo}, { dbconn.ParamSyntax + "YEAR", Year } };
            DataTable data = new DataTable();
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, data, param);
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
            return (data);
        }

        public void Insert(CPFMax obj, DbConnect dbconn)
        {
            #region strSql
            string strSql = "INSERT INTO " + tablename
                + "(EMPCODE,YEAR,EMP_NAME,OWWAGE,AWWAGE,CPFMAX) "
                + " VALUES (@EMPCODE,@YEAR,@EMP_NAME,@OWWAGE,@AWWAGE,@CPFMAX)";
            #endregion
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            // YEAR is the first four characters of PERIOD, so "202403" gives "2024". A PERIOD
            // shorter than four characters makes Substring throw before anything runs.
            param = new Dictionary<string, object>() {
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO}, 
                {dbconn.ParamSyntax + "YEAR", obj.PERIOD.Substring(0,4)},
                {dbconn.ParamSyntax + "EMP_NAME", obj.EMP_NAME},
                {dbconn.ParamSyntax + "OWWAGE",(obj.CPFOWWAGE)},
                {dbconn.ParamSyntax + "AWWAGE", obj.CPFAWWAGE},
                { dbconn.ParamSyntax + "CPFMAX", obj.CPFMAX}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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

        public void Update(CPFMax obj, DbConnect dbconn)
        {
            #region strSql
            // Only the two wage columns change, and EMP_NAME and CPFMAX keep their stored values.
            // The row is found by employee code and the first four characters of PERIOD, as in
            // Insert.
            string strSql = "UPDATE " + tablename + " SET OWWAGE=@OWWAGE,AWWAGE=@AWWAGE WHERE EMPCODE=@EMPCODE AND YEAR=@YEAR"; 
            #endregion
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>() {
                {dbconn.ParamSyntax + "OWWAGE",(obj.CPFOWWAGE)},
                {dbconn.ParamSyntax + "AWWAGE", obj.CPFAWWAGE},
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO}, 
                {dbconn.ParamSyntax + "YEAR", obj.PERIOD.Substring(0,4)}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
    }
}
