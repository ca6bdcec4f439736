/*
 * Reads every country code and name from COUNTRIES through the caller's DbConnect and transaction,
 * trims trailing blanks from both, and raises a nonblank dbconn.ErrMsg as an Exception. It keeps
 * no parameter state, since its single query takes no arguments.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class CountryDAL
    {
        #region Constant declared

        public const string tablename = "COUNTRIES";
        #endregion
        #region Public function
        public DataTable   LoadCodeandName(DbConnect dbconn)
        {
            
            DataTable dt = new DataTable();
           
            string SqlComm = @"Select
RTRIM(CountryCode) as CountryCode,
RTRIM(Country) as Country
From COUNTRIES";

            try
            {
                dbconn.FillTable(SqlComm, dbconn.dbTrans, dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
        #endregion
    }
}
