/*
 * Maintains the EMP_BKDS table of employee bank and cash rows: it empties the table, inserts one
 * row per Monetary value, and reads rows back filtered by BANK_ID. Rows whose BANK_ID is CASH, TT,
 * CHEQ or OTHER are read by their own queries, and these queries join EMPLOYEE on EMPCODE = EMP_NO
 * to add the employee's name and, for some, NEW_IC. Every statement runs on the connection's
 * current transaction, and a non-blank ErrMsg from DbConnect is raised as an exception.
 * dtGetTableBank gives an empty table shaped like either kind of row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class EmpBkdsDAL
    {
        /// <summary>
        /// Parameter map of the latest insert; every method that touches it sets it back to null in
        /// its finally block.
        /// </summary>
        private Dictionary<string, object> _param;
        public const string Tablename = "EMP_BKDS";
        /// <summary>
        /// Deletes every row of EMP_BKDS with no filter, so all rows written by earlier inserts are
        /// gone; the statement has no placeholders.
        /// </summary>
        public void Clear(DbConnect dbconn)
        {
            string sqlstring = "DELETE FROM EMP_BKDS";
            sqlstring = sqlstring.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.ExecuteNonQuery(sqlstring, dbconn.dbTrans);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                _param = null;
            }
        }

        /// <summary>
        /// Adds one row holding monetary.Bank's employee, bank, branch, account, percent and
        /// amount, plus eleven MNY columns filled from the Monetary properties Hundred down to
        /// OneCent in the listed order.
        /// </summary>
        public void Insert(Monetary monetary, DbConnect dbconn)
        {
            // [PERCENT] is bracketed because PERCENT is a reserved word in SQL Server.
            string sqlstring = "INSERT INTO EMP_BKDS(EMPCODE, BANK_ID, BANK_BRANCH, BANK_AC_NO, [PERCENT], AMOUNT, "
                               +"MNY100, MNY50, MNY10, MNY5, MNY2, MNY1, MNY50C, MNY20C, MNY10C, MNY5C, MNY1C) "
                               +" Values "
                               +" (@EMPCODE, @BANK_ID, @BANK_BRANCH, @BANK_AC_NO, @PERCENT, @AMOUNT, "
                               +" @MNY100, @MNY50, @MNY10, @MNY5, @MNY2, @MNY1, @MNY50C, @MNY20C, @MNY10C, @MNY5C, @MNY1C);";
            sqlstring += " Select SCOPE_IDENTITY();";
            sqlstring = sqlstring.Replace("@", dbconn.ParamSyntax);
            // monetary.Bank and its Employee must not be null, since EMPCODE is read from
            // monetary.Bank.Employee.No.
            _param = new Dictionary<string, object>() 
                    { { dbconn.ParamSyntax + "EMPCODE", monetary.Bank.Employee.No}, 
                        { dbconn.ParamSyntax + "BANK_ID", monetary.Bank.Bank_ID}, 
                        { dbconn.ParamSyntax + "BANK_BRANCH", monetary.Bank.Bank_Branch}, 
                        { dbconn.ParamSyntax + "BANK_AC_NO", monetary.Bank.Bank_Ac_No}, 
                        { dbconn.ParamSyntax + "PERCENT", monetary.Bank.Percent_}, 
                        { dbconn.ParamSyntax + "Amount", monetary.Bank.Amount}, 
                        { dbconn.ParamSyntax + "MNY100", monetary.Hundred}, 
                        { dbconn.ParamSyntax + "MNY50", monetary.Fifty}, 
                        { dbconn.ParamSyntax + "MNY10", monetary.Ten}, 
                        { dbconn.ParamSyntax + "MNY5", monetary.Five}, 
                        { dbconn.ParamSyntax + "MNY2", monetary.Two}, 
                        { dbconn.ParamSyntax + "MNY1", monetary.One}, 
                        { dbconn.ParamSyntax + "MNY50C", monetary.FiftyCent}, 
                        { dbconn.ParamSyntax + "MNY20C", monetary.TwentyCent}, 
                        { dbconn.ParamSyntax + "MNY10C", monetary.TenCent}, 
                        { dbconn.ParamSyntax + "MNY5C", monetary.FiveCent}, 
                        { dbconn.ParamSyntax + "MNY1C", monetary.OneCent}
                    };

            try
            {
                dbconn.ExecuteNonQuery(sqlstring, dbconn.dbTrans, _param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                _param = null;
            }
        }

        /// <summary>
        /// WHERE 0=1 matches no row, so FillTable returns only the columns: six for "BANK", and
        /// those six plus the eleven MNY columns for "CASH". Only these two exact, case-sensitive
        /// values set a query.
        /// </summary>
        public DataTable dtGetTableBank(DbConnect dbconn, string type)
        {
            DataTable ret = new DataTable();
            string sqlstring = string.Empty;
            if(type == "BANK")
                sqlstring = "SELECT EMPCODE, BANK_ID, BANK_BRANCH, BANK_AC_NO, [PERCENT], AMOUNT FROM EMP_BKDS WHERE 0=1";
            else if(type == "CASH")
                sqlstring = "SELECT EMPCODE, BANK_ID, BANK_BRANCH, BANK_AC_NO, [PERCENT], AMOUNT, "
                                +" MNY100, MNY50, MNY10, MNY5, MNY2, MNY1, MNY50C, MNY20C, MNY10C, MNY5C, MNY1C "
                                +" FROM EMP_BKDS WHERE 0=1";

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

        /// <summary>
        /// Same as Insert but writes only the six bank columns, so the MNY columns of the new row
        /// get the table's defaults.
        /// </summary>
        public void InsertNotCash(Monetary monetary, DbConnect dbconn)
        {
            string sqlstring = "INSERT INTO EMP_BKDS(EMPCODE, BANK_ID, BANK_BRANCH, BANK_AC_NO, [PERCENT], AMOUNT) "
                               + " Values "
                               + " (@EMPCODE, @BANK_ID, @BANK_BRANCH, @BANK_AC_NO, @PERCENT, @AMOUNT);";
            sqlstring += " Select SCOPE_IDENTITY();";
            sqlstring = sqlstring.Replace("@", dbconn.ParamSyntax);
            _param = new Dictionary<string, object>() 
                    { { dbconn.ParamSyntax + "EMPCODE", monetary.Bank.Employee.No}, 
                        { dbconn.ParamSyntax + "BANK_ID", monetary.Bank.Bank_ID}, 
                        { dbconn.ParamSyntax + "BANK_BRANCH", monetary.Bank.Bank_Branch}, 
                        { dbconn.ParamSyntax + "BANK_AC_NO", monetary.Bank.Bank_Ac_No}, 
                        { dbconn.ParamSyntax + "PERCENT", monetary.Bank.Percent_}, 
                        { dbconn.ParamSyntax + "Amount", monetary.Bank.Amount}
                    };

            try
            {
                dbconn.ExecuteNonQuery(sqlstring, dbconn.dbTrans, _param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                _param = null;
            }
        }

        /// <summary>
        /// Returns the CASH rows with their MNY columns and EMP_NAME; the comma join keeps only
        /// rows whose EMPCODE has an EMPLOYEE row, and DISTINCT merges rows identical in every
        /// selected column.
        /// </summary>
        public DataTable LoadAllCash(DbConnect dbconn)
        {
            DataTable ret = new DataTable();
            string sqlstring = "SELECT DISTINCT EB.EMPCODE, EB.BANK_ID, EB.BANK_BRANCH, EB.BANK_AC_NO, EB.[PERCENT], EB.AMOUNT, "
                               +" EB.MNY100, EB.MNY50, EB.MNY10, EB.MNY5, EB.MNY2, EB.MNY1, EB.MNY50C, EB.MNY20C, EB.MNY10C, EB.MNY5C, EB.MNY1C, "
                               +" E.EMP_NAME "
                               +" FROM EMP_BKDS EB, EMPLOYEE E "
                               +" WHERE EB.EMPCODE=E.EMP_NO AND EB.BANK_ID='CASH'";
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

        public DataTable LoadAllBank(DbConnect dbconn)
        {
            DataTable ret = new DataTable();
            // Returns every BANK_ID other than CASH and CHEQ, TT and OTHER included; rows with a
            // NULL BANK_ID fail the <> tests and are left out. BANK_NAME comes from the first
            // BANKMASTER row with the same bank id and branch, and is NULL when none matches.
            string sqlstring = "SELECT DISTINCT EB.EMPCODE, EB.BANK_ID, EB.BANK_BRANCH, EB.BANK_AC_NO, E.NEW_IC, E.EMP_NAME, EB.[PERCENT], EB.AMOUNT, (SELECT TOP 1 BANKNAME FROM BANKMASTER WHERE BANK_ID=EB.BANK_ID AND BANK_BRANCH=EB.BANK_BRANCH) AS BANK_NAME "
                               +" FROM EMP_BKDS EB, EMPLOYEE E WHERE EB.EMPCODE = E.EMP_NO AND EB.BANK_ID<>'CASH' AND EB.BANK_ID<>'CHEQ'";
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

        public DataTable LoadAllTt(DbConnect dbconn)
        {
            DataTable ret = new DataTable();
            // Only TT rows, sorted by EMP_NO, which the join makes equal to EMPCODE.
            string sqlstring = "SELECT DISTINCT EB.BANK_ID, EB.BANK_AC_NO, E.NEW_IC, E.EMP_NO, E.EMP_NAME, EB.AMOUNT "
                               + "FROM EMP_BKDS EB, EMPLOYEE E WHERE EB.EMPCODE = E.EMP_NO AND EB.BANK_ID='TT' ORDER BY E.EMP_NO";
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

        public DataTable LoadAllCheque(DbConnect dbconn)
        {
            DataTable ret = new DataTable();
            // Covers CHEQ and OTHER rows and sums AMOUNT per employee, bank id, IC, name, percent
            // and account number, with NULL amounts counted as 0. Two CHEQ rows for one employee
            // and account with amounts 100 and 50 come back as one row with AMOUNT 150; BANK_AC_NO
            // is returned as CHEQNO.
            string sqlstring = "SELECT EB.EMPCODE, EB.BANK_ID, E.NEW_IC, E.EMP_NAME, EB.[PERCENT], SUM(ISNULL(EB.AMOUNT,0)) AMOUNT, EB.BANK_AC_NO AS CHEQNO "
                               + "FROM EMP_BKDS EB, EMPLOYEE E WHERE EB.EMPCODE = E.EMP_NO AND EB.BANK_ID in ('CHEQ','OTHER')\r\n"
                               + " GROUP BY EB.EMPCODE, EB.BANK_ID, E.NEW_IC, E.EMP_NAME, EB.[PERCENT],EB.BANK_AC_NO";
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

        public int GetEmployeeChequeCount(DbConnect dbconn)
        {
            // Counts each employee once however many CHEQ rows they have, and only CHEQ, not
            // OTHER, so it can be smaller than the number of rows LoadAllCheque returns; EMPCODE
            // values with no EMPLOYEE row are not counted.
            string sqlstring = " SELECT COUNT( DISTINCT  EMPCODE)  "
                               + "FROM EMP_BKDS EB,  EMPLOYEE E WHERE EB.EMPCODE = E.EMP_NO and EB.BANK_ID in ('CHEQ')";
            sqlstring = sqlstring.Replace("@", dbconn.ParamSyntax);
            // ret starts at 0 and ExecuteScalar fills it through ref.
            int ret = 0;
            try
            {
                dbconn.ExecuteScalar(sqlstring, dbconn.dbTrans, ref ret);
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
