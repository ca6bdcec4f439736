/*
 * Stores and reads FORMULACODE rows, each pairing a VAID with an allowance's code, description and
 * year. Insert and Delete run on dbconn.dbTrans. The read methods count the rows for one allowance
 * code, fetch the last three characters of the highest VAID, or list every row. Each call rewrites
 * '@' markers to the connection's ParamSyntax, uses the shared param dictionary where there are
 * parameters, and turns a non-blank ErrMsg into an Exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data.SqlClient;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Every parameterised method reuses the one param field, so an instance should not serve two
    /// calls at the same time.
    /// </summary>
    public class FormulaCodeDAL
    {

        #region --Standard--

        public const string tablename = "FORMULACODE";
        private Dictionary<string, object> param;

        public FormulaCodeDAL()
        {

        }

        #endregion

        #region --Insert--

        /// <summary>
        /// The code, description and year all come from the nested Allowance object, and only VAID
        /// comes from formulacode itself. YEAR is taken from the Year of the allowance's Period.
        /// </summary>
        public void Insert(FormulaCode formulacode, DbConnect dbconn)
        {
            string query =

            "INSERT INTO FORMULACODE\r\n " +
            "([VAID],[CODE],[DESCRIPTION],[YEAR])\r\n " +
            "Values( \r\n @VAID,@CODE,@DESCRIPTION,@YEAR\r\n " +
            ") ";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "VAID", formulacode.VAID},
                    {dbconn.ParamSyntax + "CODE", formulacode.Allowance.Code},
                    {dbconn.ParamSyntax + "DESCRIPTION", formulacode.Allowance.Desc},
                    {dbconn.ParamSyntax + "YEAR", formulacode.Allowance.Period.Year}
                };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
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

        /// <summary>
        /// Removes every FORMULACODE row with the allowance's code, whatever its VAID or year.
        /// </summary>
        public void Delete(Allowance allowance, DbConnect dbconn)
        {
            string query =

            "DELETE FROM FORMULACODE WHERE CODE = @CODE";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "CODE", allowance.Code}
                };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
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

        #endregion
        #region --GetLatestVAID--

        /// <summary>
        /// Returns the number of FORMULACODE rows that carry this allowance code; 0 means none. The
        /// count is written into result through the ref argument.
        /// </summary>
        public int CountByAllowanceCode(Allowance allowance, DbConnect dbconn)
        {
            int result = 0;
            DataTable dt = new DataTable();
            string query =

                "SELECT COUNT(*) FROM FORMULACODE WHERE CODE=@CODE";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "CODE", allowance.Code}
                };
            try
            {
                dbconn.ExecuteScalar(query, dbconn.dbTrans, ref result, param);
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
            }

            return result;
        }

        /// <summary>
        /// Sorts by the full VAID in descending order, keeps only the top row, and returns its last
        /// three characters under the column name VAID. For example, a top VAID of 'ABC0042' yields
        /// '042'. If FORMULACODE is empty, the table has no rows.
        /// </summary>
        public DataTable GetLatestVAIDFromForumlaCode(DbConnect dbconn)
        {
            string query =

                "SELECT TOP 1 RIGHT(VAID,3) VAID FROM FORMULACODE ORDER BY VAID DESC";

            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, dt);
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
            }

            return dt;
        }

        /// <summary>
        /// Returns every FORMULACODE row and column, sorted by VAID.
        /// </summary>
        public DataTable LoadFormulaCode(DbConnect dbconn)
        {

            string query =

                "SELECT * FROM FORMULACODE ORDER BY VAID";

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, dt);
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
            }

            return dt;
        }

        #endregion
    }
}
