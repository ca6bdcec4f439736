/*
 * Keeps the SETUP table in step with employee records, one row per EMPID carrying a name, company
 * codes and a report e-mail. Each operation exists twice: one form reads its values from an
 * Employee object, the other (ending in DB) takes them as plain strings, and both run the same
 * SQL. The count methods let a caller choose between insert and update before writing. Every
 * method fills the shared param field, rewrites @ placeholders to dbconn.ParamSyntax, runs on
 * dbconn.dbTrans, raises any non-blank dbconn.ErrMsg as an exception and clears param afterwards.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class SetupDAL
    {
        public const string tablename = "SETUP";
        /// <summary>
        /// Replaced at the start of each call and set to null when the call ends, so one instance
        /// must finish a call before starting another.
        /// </summary>
        private Dictionary<string, object> param;

        public SetupDAL()
        {

        }
        public void InsertSetupFromEMS(Employee employee, DbConnect dbconn)
        {
            // employee.LOGIN_DB is bound to both EMPCOM and SUBCOM, so a new row starts with the
            // two equal.
            string sql = " INSERT INTO SETUP (EMPID, EMPNAME, EMPCOM, SUBCOM, REPEMAIL) VALUES (@EMP_NO,@EMP_NAME,@COMPANY,@COMPANY,@EMAIL)";
            // Rewrites each @ into the provider prefix. The dictionary keys below add the same
            // prefix, which keeps placeholders and keys matched.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMP_NO",employee.No },
                {dbconn.ParamSyntax+"EMP_NAME",employee.EmpName },
                {dbconn.ParamSyntax+"COMPANY",employee.LOGIN_DB },
                {dbconn.ParamSyntax+"EMAIL",employee.Email }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                // DbConnect reports failure through ErrMsg, so the message is rethrown here to
                // stop the caller treating the insert as done.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clearing param in finally runs even when the statement fails, so no stale values
                // outlive the call.
                param = null;
            }
        }

        public void UpdateSetupFromDetail(Employee employee, DbConnect dbconn)
        {
            // Refreshes company and name but leaves SUBCOM and REPEMAIL as they are. An EMPID with
            // no row changes nothing.
            string sql =
                @"UPDATE SETUP
    SET [EMPCOM]=@EMPCOM,
        [EMPNAME] =@EMP_NAME 
WHERE EMPID = @EMPID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMPCOM",employee.LOGIN_DB },
                {dbconn.ParamSyntax+"EMP_NAME",employee.EmpName },
                {dbconn.ParamSyntax+"EMPID",employee.No }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// DELETE SETUP without FROM is T-SQL shorthand for DELETE FROM SETUP.
        /// </summary>
        public void DeleteSetupFromDetail(Employee employee, DbConnect dbconn)
        {
            // Removes every SETUP row whose EMPID equals employee.No, where UpdateSetupFromDetail
            // changes such rows in place.
            string sql ="DELETE SETUP\r\n" +
                        " WHERE EMPID = @EMPID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMPID",employee.No }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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

        public void UpdateSetupFromEMS(Employee employee, DbConnect dbconn)
        {
            // Touches only REPEMAIL, leaving the name and company columns set by
            // UpdateSetupFromDetail alone.
            string sql =
                @"UPDATE SETUP
                    SET [REPEMAIL]=@REPEMAIL
                 WHERE EMPID = @EMPID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"REPEMAIL",employee.Email },
                {dbconn.ParamSyntax+"EMPID",employee.No }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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

        public int IsEmployeeInSetup(Employee employee, DbConnect dbconn)
        {   
            // Returns how many rows hold this EMPID: 0 means an insert is needed, and 1 or more
            // means a row exists to update. The value is a count, not a flag.
            string sql = "SELECT COUNT(*) FROM SETUP WHERE EMPID=@EMP_NO";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMP_NO",employee.No }
            };

            int result = 0;
            try
            {
                // ExecuteScalar writes the COUNT(*) value into result through the ref argument.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref result, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return result;
        }

        public DataTable LoadEmployeeSetupEmail(Employee employee, DbConnect dbconn)
        {
            // Returns one row per matching EMPID, holding only REPEMAIL. An employee without a
            // SETUP row yields an empty table.
            string sql = "SELECT REPEMAIL FROM SETUP WHERE EMPID=@EMP_NO";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMP_NO",employee.No }
            };

            DataTable result = new DataTable();
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, result, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return result;
        }



        public int IsEMSInSetupDB(string EmpNO, DbConnect dbconn)
        {

            // Runs the same count query as IsEmployeeInSetup, taking the employee number as a
            // string instead of an Employee.
            string sql = "SELECT COUNT(*) FROM SETUP WHERE EMPID=@EMP_NO";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMP_NO",EmpNO }
            };

            int result = 0;
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref result, param);


                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return result;
        }

        /// <summary>
        /// All four values are strings, so arguments passed in the wrong order still compile and
        /// write the wrong columns.
        /// </summary>
        public void InsertSetupFromEMSDB(string EmpNo, string EmpName, string LoginDb, string Email, DbConnect dbconn)
        {
            // Runs the same insert as InsertSetupFromEMS, with LoginDb filling both EMPCOM and
            // SUBCOM.
            string sql = " INSERT INTO SETUP (EMPID, EMPNAME, EMPCOM, SUBCOM, REPEMAIL) VALUES (@EMP_NO,@EMP_NAME,@COMPANY,@COMPANY,@EMAIL)";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMP_NO",EmpNo },
                {dbconn.ParamSyntax+"EMP_NAME",EmpName },
                {dbconn.ParamSyntax+"COMPANY",LoginDb },
                {dbconn.ParamSyntax+"EMAIL",Email }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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

        public void UpdateSetupFromEMSDB(string EmpNo, string Email, DbConnect dbconn)
        {
            // String form of UpdateSetupFromEMS: it changes REPEMAIL only.
            string sql =
                @"UPDATE SETUP
                 SET [REPEMAIL]=@REPEMAIL
                 WHERE EMPID = @EMPID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"REPEMAIL",Email },
                {dbconn.ParamSyntax+"EMPID",EmpNo }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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

        public void UpdateSetupFromDetailDB(string LoginDB,string EmpName, string EmpNo, DbConnect dbconn) 
        {
            // Maps LoginDB to EMPCOM, EmpName to EMPNAME and EmpNo to the EMPID filter. All three
            // are strings, so callers passing arguments by position must keep this order.
            string sql =
                @"UPDATE SETUP
                 SET [EMPCOM]=@EMPCOM,
                     [EMPNAME] =@EMP_NAME 
                 WHERE EMPID = @EMPID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMPCOM",LoginDB},
                {dbconn.ParamSyntax+"EMP_NAME",EmpName },
                {dbconn.ParamSyntax+"EMPID",EmpNo }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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

        public void DeleteSetupFromDetailDB(string EmpNo, DbConnect dbconn)
        {
            // String form of DeleteSetupFromDetail: it removes every row for EmpNo.
            string sql = "DELETE SETUP\r\n" +
                        " WHERE EMPID = @EMPID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMPID",EmpNo }
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
