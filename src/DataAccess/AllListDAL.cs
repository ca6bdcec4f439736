/*
 * Keeps the AllList table of per-employee pay rows: organisational codes and their descriptions,
 * plus bank, cash, cheque, TT, negative and total amounts. Clear deletes every row, Insert writes
 * one row from a Monetary, Update overwrites an employee's nonzero amounts, and Load reads rows
 * back joined to EMPLOYEE. Every method issues its statement through dbconn.dbTrans and turns a
 * non-empty dbconn.ErrMsg into an exception.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using System.Data;
using System.Globalization;
using Lorrerex.eSolution.ePayroll.BO;
namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class AllListDAL
    {
        /// <summary>
        /// Holds parameters for one statement only; Insert and Update build it fresh and each
        /// method that touches it sets it to null in finally, so no values carry into the next
        /// call.
        /// </summary>
        Dictionary<string, object> _param;

        public const string Tablename = "AllList";

        /// <summary>
        /// No WHERE clause, so every row is removed, whichever user inserted it.
        /// </summary>
        public void Clear(DbConnect dbconn)
        {
            string strSql = @"DELETE FROM AllList";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans);

                // Errors recorded on the connection rather than thrown show up in ErrMsg; a
                // non-empty trimmed message is rethrown here so callers see an exception.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Codes and descriptions come from monetary.Bank.Employee, amounts from monetary and
        /// monetary.Bank, the user from monetary.User; a null link anywhere in these chains throws
        /// before the statement runs.
        /// </summary>
        public void Insert(Monetary monetary, DbConnect dbconn)
        {
            string strSql = @"INSERT INTO AllList([USERID], [DEPT_CODE], [CAT_CODE], [CST_CODE], [SECT_CODE], [DIV_CODE], [EMP_CODE], 
                    [EMP_NAME], [BANKAMT], [CASHAMT], [CHEQAMT], [TTAMT], [NEGATIVEAMT], [TOTALAMT], 
                    [COMPANY], [DEPDESC], [CATDESC], [CSTDESC], [SECDESC], [DIVDESC], [COMDESC]) 
 Values (@USERID, @DEPT_CODE, @CAT_CODE, @CST_CODE, @SECT_CODE, @DIV_CODE, @EMP_CODE, 
                    @EMP_NAME, @BANKAMT, @CASHAMT, @CHEQAMT, @TTAMT, @NEGATIVEAMT, @TOTALAMT, 
                    @COMPANY, @DEPDESC, @CATDESC, @CSTDESC, @SECDESC, @DIVDESC, @COMDESC) ";

            // Each @NAME placeholder becomes ParamSyntax + NAME to match the dictionary keys
            // below; with a ParamSyntax of ':', @USERID becomes :USERID and is bound from the key
            // ':USERID'.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            _param = new Dictionary<String, object>();
            _param.Add(dbconn.ParamSyntax + "USERID", monetary.User.UserID);
            _param.Add(dbconn.ParamSyntax + "DEPT_CODE", monetary.Bank.Employee.Department.CODE);
            _param.Add(dbconn.ParamSyntax + "CAT_CODE", monetary.Bank.Employee.Category.CODE);
            // Only the first EmployeeCostCentre entry is stored, here and for the description
            // below.
            _param.Add(dbconn.ParamSyntax + "CST_CODE", monetary.Bank.Employee.EmployeeCostCentre[0].CostCentre.CODE);
            _param.Add(dbconn.ParamSyntax + "SECT_CODE", monetary.Bank.Employee.Section.CODE);
            _param.Add(dbconn.ParamSyntax + "DIV_CODE", monetary.Bank.Employee.Division.CODE);
            _param.Add(dbconn.ParamSyntax + "EMP_CODE", monetary.Bank.Employee.No);
            _param.Add(dbconn.ParamSyntax + "EMP_NAME", monetary.Bank.Employee.EmpName);
            _param.Add(dbconn.ParamSyntax + "BANKAMT", monetary.Bank.Amount);
            _param.Add(dbconn.ParamSyntax + "CASHAMT", monetary.CashAmount);
            _param.Add(dbconn.ParamSyntax + "CHEQAMT", monetary.ChequeAmount);
            _param.Add(dbconn.ParamSyntax + "TTAMT", monetary.TtAmount);
            _param.Add(dbconn.ParamSyntax + "NEGATIVEAMT", monetary.NegativeAmount);
            _param.Add(dbconn.ParamSyntax + "TOTALAMT", monetary.TotalAmount);
            _param.Add(dbconn.ParamSyntax + "COMPANY", monetary.Bank.Employee.Company.Code);
            _param.Add(dbconn.ParamSyntax + "DEPDESC", monetary.Bank.Employee.Department.Description);
            _param.Add(dbconn.ParamSyntax + "CATDESC", monetary.Bank.Employee.Category.Description);
            _param.Add(dbconn.ParamSyntax + "CSTDESC", monetary.Bank.Employee.EmployeeCostCentre[0].CostCentre.Description);
            _param.Add(dbconn.ParamSyntax + "SECDESC", monetary.Bank.Employee.Section.Description);
            _param.Add(dbconn.ParamSyntax + "DIVDESC", monetary.Bank.Employee.Division.Description);
            _param.Add(dbconn.ParamSyntax + "COMDESC", monetary.Bank.Employee.Company.Description);  
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, _param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { _param = null; }
        }
        /// <summary>
        /// Changes only amounts whose absolute value exceeds double.Epsilon; a zero amount leaves
        /// the stored column as it was rather than clearing it. Amounts go into the SQL text in
        /// invariant culture, so the decimal separator is always a dot.
        /// </summary>
        public void Update(Monetary monetary, DbConnect dbconn)
        {
            string strSql = "UPDATE AllList SET ";
            // Only the bank column is added without a leading comma. Example: bank 0, cash 150.5,
            // total 150.5 gives 'SET ,[CASHAMT]=150.5,[TOTALAMT]=150.5', and the replacement below
            // makes it 'SET [CASHAMT]=150.5,[TOTALAMT]=150.5'.
            if (Math.Abs(monetary.Bank.Amount - 0d) > double.Epsilon) strSql += "[BANKAMT]=" + monetary.Bank.Amount.ToString(CultureInfo.InvariantCulture);
            if (Math.Abs(monetary.CashAmount - 0d) > double.Epsilon) strSql += ",[CASHAMT]=" + monetary.CashAmount.ToString(CultureInfo.InvariantCulture);
            if (Math.Abs(monetary.ChequeAmount - 0d) > double.Epsilon) strSql += ",[CHEQAMT]=" + monetary.ChequeAmount.ToString(CultureInfo.InvariantCulture);
            if (Math.Abs(monetary.TtAmount - 0d) > double.Epsilon) strSql += ",[TTAMT]=" + monetary.TtAmount.ToString(CultureInfo.InvariantCulture);
            if (Math.Abs(monetary.NegativeAmount - 0d) > double.Epsilon) strSql += ",[NEGATIVEAMT]=" + monetary.NegativeAmount.ToString(CultureInfo.InvariantCulture);
            if (Math.Abs(monetary.TotalAmount - 0d) > double.Epsilon) strSql += ",[TOTALAMT]=" + monetary.TotalAmount.ToString(CultureInfo.InvariantCulture);
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            // All amounts zero leaves the text unchanged, so the method returns without touching
            // the database.
            if (strSql == "UPDATE AllList SET ") return;
            strSql = strSql.Replace("SET ,", "SET ");
            // Matches every AllList row with this EMP_CODE; EMP_CODE is the only bound parameter.
            strSql += " WHERE [EMP_CODE]=" + dbconn.ParamSyntax + "EMP_CODE";

            _param = new Dictionary<String, object>();
            _param.Add(dbconn.ParamSyntax + "EMP_CODE", monetary.Bank.Employee.No);

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, _param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { _param = null; }
        }
        /// <summary>
        /// The join keeps only rows whose EMP_CODE exists as EMPLOYEE.EMP_NO, and DISTINCT
        /// collapses identical rows, including repeats the join produces.
        /// </summary>
        public DataTable Load(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            String strSql = @"SELECT DISTINCT AL.USERID, AL.DEPT_CODE, AL.CAT_CODE, AL.CST_CODE, AL.SECT_CODE, AL.DIV_CODE, AL.EMP_CODE, AL.EMP_NAME, 
        AL.BANKAMT, AL.CASHAMT, AL.CHEQAMT, AL.TTAMT, AL.NEGATIVEAMT, AL.TOTALAMT, 
        AL.COMPANY, AL.DEPDESC, AL.CATDESC, AL.CSTDESC, AL.SECDESC, AL.DIVDESC, AL.COMDESC FROM AllList AL, EMPLOYEE E WHERE AL.EMP_CODE = E.EMP_NO";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }
    }
}
