/*
 * Reads and writes per-day employee calendar rows in EMP_CLD, each holding an employee number, a
 * date and a work code, and reads the pay-group staging table EMP_CLD_TEMP. Every method follows
 * the same sequence: it writes the SQL with @ placeholders and swaps @ for the connection's
 * ParamSyntax. It then fills the shared param dictionary with keys built from that same prefix,
 * runs the statement on dbconn.dbTrans, turns a non-empty dbconn.ErrMsg into an Exception and
 * clears param in finally. Period-based methods take their range from employee.PayGroup.StartDate
 * and EndDate, so DeleteEmployeeCalendar and GetEmployeeCalendar act on the same rows for a given
 * employee.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class EmployeeCalendarDAL
    {
        /// <summary>
        /// Holds the bound values of the call in progress only; each method replaces it before
        /// executing and sets it to null in finally, so no values carry over from one call into the
        /// next.
        /// </summary>
        Dictionary<string, object> param;
         public const string tablename = "EMP_CLD";
         /// <summary>
         /// Staging table, queried by pay group rather than by employee in LoadEmpCldByFromToTemp
         /// and GetCountByPayGroupAndFromToDate.
         /// </summary>
         public const string tablenameTemp = "EMP_CLD_TEMP";
        
            #region Constructor
	            public EmployeeCalendarDAL()
		        {
               
		        }
	        #endregion Constructor

        #region [Create]
        /// <summary>
        /// Adds one calendar row from calendar.Employee.No, Date and WorkCode inside the
        /// connection's current transaction; returns ReturnCode.Success as an int when it completes
        /// and otherwise lets the exception propagate.
        /// </summary>
        public int InsertEmployeeCalendar(Calendar calendar,DbConnect dbconn)
        {
            int retCode = (int)ReturnCode.Success;
            string sSQL =
@"INSERT INTO EMP_CLD
(
[EMP_NO],
[DATE],
[WORKCODE]
)
Values
(
@EMP_NO,
@DATE,
@WORKCODE
)";
            // Rewrites every @ placeholder into the provider's parameter prefix; the dictionary
            // keys below are built with the same prefix, so a prefix P yields P+EMP_NO in both the
            // SQL text and the key and the names line up.
            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                { dbconn.ParamSyntax + "EMP_NO"       ,  calendar.Employee.No},                
                { dbconn.ParamSyntax + "DATE"         ,  calendar.Date},
                { dbconn.ParamSyntax + "WORKCODE"     ,  calendar.WorkCode}                
            };

            try
            {
                dbconn.ExecuteNonQuery(sSQL,dbconn.dbTrans,param);
                // ErrMsg is checked after the call: a message that is non-empty after trimming is
                // raised here so the catch block and the caller see it as an exception, while a
                // whitespace-only message counts as success.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                retCode = (int)ReturnCode.Exception;
                throw e; 
            }
            finally
            {
                param = null;
            }
            return retCode;
            
        }
        #endregion [Create]


        #region [Delete]

        /// <summary>
        /// Removes every row for employee.No dated from PayGroup.StartDate to PayGroup.EndDate,
        /// both ends inclusive because of BETWEEN, and leaves rows outside that range untouched;
        /// the cleared range can then be refilled with InsertEmployeeCalendar on the same
        /// transaction.
        /// </summary>
        public void DeleteEmployeeCalendar(Employee employee, DbConnect dbconn)
        {
            string sqls = "DELETE FROM EMP_CLD WHERE [DATE] BETWEEN @STARTDATE AND @ENDDATE AND EMP_NO = @EMP_NO";

            sqls = sqls.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { 
                { dbconn.ParamSyntax + "EMP_NO"       ,  employee.No},
                { dbconn.ParamSyntax + "STARTDATE"       ,  employee.PayGroup.StartDate},
                { dbconn.ParamSyntax + "ENDDATE"       ,  employee.PayGroup.EndDate}
            };

            try
            {
                dbconn.ExecuteNonQuery(sqls,dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
            
        }


        #endregion [Delete]

        #region [Retrieve]

        /// <summary>
        /// Returns all columns of the employee's rows within the pay group period; the &gt;= and
        /// &lt;= pair is inclusive at both ends, the same range DeleteEmployeeCalendar clears. When
        /// nothing matches, the result is an empty table, not null.
        /// </summary>
        public DataTable GetEmployeeCalendar(Employee employee, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object> { 
                {  dbconn.ParamSyntax + "STARTDATE"   , employee.PayGroup.StartDate},
                {  dbconn.ParamSyntax + "ENDDATE"     , employee.PayGroup.EndDate},
                {  dbconn.ParamSyntax + "EMP_NO"      , employee.No}
                
            };  

            string sqls = "SELECT * FROM EMP_CLD WHERE EMP_NO=@EMP_NO AND DATE >=@STARTDATE AND DATE <=@ENDDATE";

            sqls = sqls.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sqls, dbconn.dbTrans, ref dt,param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Same range query as GetEmployeeCalendar, but the employee comes from obj.Employee and
        /// the bounds from obj itself, so the caller can pass a PayGroup carrying any StartDate and
        /// EndDate it wants to cover.
        /// </summary>
        public DataTable GetEmployeeCalendarByEmpNoAndYear(PayGroup obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "EMP_NO"      , obj.Employee.No },      
                {dbconn.ParamSyntax + "STARTDATE"   , obj.StartDate },
                {dbconn.ParamSyntax + "ENDDATE"     , obj.EndDate}
            };

            string sqls = "SELECT * FROM EMP_CLD WHERE EMP_NO = @EMP_NO AND DATE BETWEEN @STARTDATE AND @ENDDATE;";

            sqls = sqls.Replace("@", dbconn.ParamSyntax);
            try
            {
               dbconn.FillTable(sqls, dbconn.dbTrans, ref dt, param);
               if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }

            return dt;
        }
    #endregion [Retrieve]

        #region [Update]

        /// <summary>
        /// Matches on employee number and date rather than on the ID column, so it changes WORKCODE
        /// on every row sharing that pair; if none match, nothing changes and no error is raised.
        /// </summary>
        public void UpdateCalendarByID(Lorrerex.eSolution.ePayroll.BO.Calendar obj, DbConnect dbconn)
        {
            string sSQL = "UPDATE EMP_CLD SET WORKCODE = @WORKCODE WHERE EMP_NO = @EMP_NO AND [DATE]=@DATE";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "EMP_NO"      , obj.Employee.No },      
                {dbconn.ParamSyntax + "DATE"   , obj.Date },
                {dbconn.ParamSyntax + "WORKCODE"     , obj.WorkCode}
               
            };  
            try
            {
                dbconn.ExecuteNonQuery(sSQL,dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Overload that targets a single row by its ID column, such as an ID returned by
        /// LoadIDByFromTo or GetCalendarByDate.
        /// </summary>
        public void UpdateCalendarByID(int ID, string WorkCode,DbConnect dbconn)
        {
            string sSQL = "UPDATE EMP_CLD SET WORKCODE = @WORKCODE WHERE ID=@ID";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "ID"      , ID},
                {dbconn.ParamSyntax + "WORKCODE", WorkCode}
            };  
            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }


        #endregion

        #region [Importation]

        /// <summary>
        /// Returns only ID and DATE for one employee between fromDate and toDate inclusive, giving
        /// the date-to-ID mapping that the ID-based UpdateCalendarByID overload matches on.
        /// </summary>
        public DataTable LoadIDByFromTo(string EmpNo, DateTime fromDate, DateTime toDate, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqls = "SELECT ID,[DATE] FROM EMP_CLD WHERE EMP_NO = @EMP_NO AND [DATE] BETWEEN @DATE1 and @DATE2";
            sqls = sqls.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "EMP_NO"   , EmpNo},
                {dbconn.ParamSyntax + "DATE1"    , fromDate},
                {dbconn.ParamSyntax + "DATE2"    , toDate}
                
            };  



            try
            {
                dbconn.FillTable( sqls, dbconn.dbTrans, ref dt, param );
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Existence check: returns an EMP_NO column with one row per calendar entry for that
        /// employee on that exact date, so Rows.Count is 0 when the day has no entry and above 1
        /// when it holds more than one.
        /// </summary>
        public DataTable LoadEmpNoAndDate(string EmpNo, DateTime date, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqls = "SELECT EMP_NO FROM EMP_CLD WHERE EMP_NO=@EMP_NO AND [DATE] = @DATE ";
            sqls = sqls.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "EMP_NO"   , EmpNo},
                {dbconn.ParamSyntax + "DATE"     , date}
            };

            try
            {
                dbconn.FillTable(sqls, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Reads staging rows by PAY_GROUP, not by employee, and returns DATE, WORKCODE and ID for
        /// the inclusive date range.
        /// </summary>
        public DataTable LoadEmpCldByFromToTemp(string PayGroup, DateTime fromDate, DateTime toDate, DbConnect dbconn)
        {

            DataTable dt = new DataTable();
            string sqls = "SELECT DATE,WORKCODE,ID FROM EMP_CLD_TEMP WHERE PAY_GROUP = @PAY_GROUP AND [DATE] BETWEEN @DATE1 and @DATE2";
            sqls = sqls.Replace("@", dbconn.ParamSyntax);
            
            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "PAY_GROUP"   , PayGroup},
                {dbconn.ParamSyntax + "DATE1"       , fromDate},
                {dbconn.ParamSyntax + "DATE2"       , toDate}
                
            };  

            try
            {
                dbconn.FillTable(sqls, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {   
                throw e;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Counts staging rows for the pay group and range; the result is always one row with one
        /// column aliased ID that holds the count, which is 0 when nothing matches. COUNT(ID) skips
        /// rows whose ID is null.
        /// </summary>
        public DataTable GetCountByPayGroupAndFromToDate(string PayGroup, DateTime fromDate, DateTime toDate, DbConnect dbconn)
        {

            DataTable dt = new DataTable();
            string sqls = "SELECT COUNT(ID) ID FROM EMP_CLD_TEMP WHERE PAY_GROUP = @PAY_GROUP AND [DATE] BETWEEN @DATE1 and @DATE2";
            sqls = sqls.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "PAY_GROUP"   , PayGroup},
                {dbconn.ParamSyntax + "DATE1"       , fromDate},
                {dbconn.ParamSyntax + "DATE2"       , toDate}                
            };

            try
            {
                dbconn.FillTable(sqls, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {   
                throw e;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns every entry for the employee from fromDate onward with no upper bound, including
        /// the SHIFT column. EmpNo is bound as one parameter, so the IN list compares against that
        /// single value; a string holding several numbers is not split into separate entries.
        /// </summary>
        public DataTable GetCalendarByDate(String EmpNo, DateTime fromDate,DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqls = "SELECT EMP_NO,[DATE],WORKCODE,SHIFT,ID FROM EMP_CLD WHERE EMP_NO IN (@EMP_NO) AND [DATE] >= @DATE1";
            sqls = sqls.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> {                   
                {dbconn.ParamSyntax + "EMP_NO"   , EmpNo},
                {dbconn.ParamSyntax + "DATE1"    , fromDate}
                
            };  

            try
            {
                dbconn.FillTable(sqls, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {   
                throw e;
            }
            finally
            {
                param = null;
            }
            return dt;            
        }

        #endregion [Importation]

    }
}
