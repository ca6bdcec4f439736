/*
 * Stores per-week day patterns for each employee, pay group and year in EMPLOYEEPAYGROUPDETAILS,
 * with ten DAYn columns per week row. It reads them back on their own, joined with pay-group
 * master data, or reduced to working-day totals. Rows are addressed either by the composite key
 * EMP_NO, PAYGROUP, YEAR, WEEKNUMBER or by the ID column taken from PayGroup.AutoID. Insert,
 * Update, LoadEmployeePayGroupDetails and LoadWeeklySetting take the year from Period.Year, while
 * InitializeEmpPayGroupDetails and DeleteEmployeePayGroupDetail use Period.IniYear. Each method
 * runs on dbconn.dbTrans, raises a non-empty ErrMsg as an Exception and clears the shared param
 * dictionary in finally.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class EmployeePaygroupDetailDAL
    {
        /// <summary>
        /// Bound values for the call in progress; reassigned at the start of each method and set to
        /// null in finally.
        /// </summary>
        Dictionary<string, object> param;       
        public const string tablename = "EMPLOYEEPAYGROUPDETAILS";
        
            #region Constructor
	            public EmployeePaygroupDetailDAL()
		        {
               
		        }
	        #endregion Constructor

     
        #region [Create]

        /// <summary>
        /// Inserts one week row for paygroup.Employee.No, Code, Period.Year and Weeknumber with all
        /// ten day values; returns ReturnCode.Success as an int on completion and rethrows on
        /// failure.
        /// </summary>
        public int InsertEmployeePayGroupDetails(PayGroup paygroup, DbConnect dbconn)
        {
            int retCode = (int)ReturnCode.Success;
            string sqls =
@"INSERT INTO EMPLOYEEPAYGROUPDETAILS
 ([EMP_NO],[PAYGROUP],[YEAR],[WEEKNUMBER],[DAY1],[DAY2],[DAY3],[DAY4],[DAY5],[DAY6],[DAY7],[DAY8],[DAY9],[DAY10])
 Values(@EMP_NO,@PAYGROUP,@YEAR,@WEEKNUMBER,@DAY1,@DAY2,@DAY3,@DAY4,@DAY5,@DAY6,@DAY7,@DAY8,@DAY9,@DAY10)";
            sqls = sqls.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "EMP_NO"      ,paygroup.Employee.No},      	
                {dbconn.ParamSyntax + "PAYGROUP"    ,paygroup.Code},
                {dbconn.ParamSyntax + "YEAR"        ,paygroup.Period.Year},
                {dbconn.ParamSyntax + "WEEKNUMBER"  ,paygroup.Weeknumber},	
                {dbconn.ParamSyntax + "DAY1"        ,paygroup.Day1},
                {dbconn.ParamSyntax + "DAY2"        ,paygroup.Day2},
                {dbconn.ParamSyntax + "DAY3"        ,paygroup.Day3},			
                {dbconn.ParamSyntax + "DAY4"        ,paygroup.Day4},			
                {dbconn.ParamSyntax + "DAY5"        ,paygroup.Day5},			
                {dbconn.ParamSyntax + "DAY6"        ,paygroup.Day6},			
                {dbconn.ParamSyntax + "DAY7"        ,paygroup.Day7},			
                {dbconn.ParamSyntax + "DAY8"        ,paygroup.Day8},			
                {dbconn.ParamSyntax + "DAY9"        ,paygroup.Day9},			
                {dbconn.ParamSyntax + "DAY10"       ,paygroup.Day10}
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

        #region [Update]
        /// <summary>
        /// Overwrites DAY1 to DAY10 of the week row found by employee, pay group, week number and
        /// Period.Year; key columns are never changed, and a key with no row updates nothing
        /// without raising an error.
        /// </summary>
        public int UpdateEmployeePayGroupDetails(PayGroup paygroup , DbConnect dbconn)
        {
            int retCode = (int)ReturnCode.Success;
            string sqls =
@"UPDATE EMPLOYEEPAYGROUPDETAILS SET 
 [DAY1] = @DAY1,
 [DAY2] = @DAY2,
 [DAY3] = @DAY3,
 [DAY4] = @DAY4,
 [DAY5] = @DAY5,
 [DAY6] = @DAY6,
 [DAY7] = @DAY7,
 [DAY8] = @DAY8,
 [DAY9] = @DAY9,
 [DAY10] = @DAY10
 WHERE 
 [EMP_NO] = @EMP_NO AND [PAYGROUP] = @PAYGROUP AND [WEEKNUMBER] = @WEEKNUMBER AND [YEAR] = @YEAR ";


            sqls = sqls.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "EMP_NO"      ,  paygroup.Employee.No},
                {dbconn.ParamSyntax + "PAYGROUP"    ,  paygroup.Code},
                {dbconn.ParamSyntax + "YEAR"        ,  paygroup.Period.Year},
                {dbconn.ParamSyntax + "WEEKNUMBER"  ,  paygroup.Weeknumber},
                {dbconn.ParamSyntax + "DAY1"        ,  paygroup.Day1}, 
                {dbconn.ParamSyntax + "DAY2"        ,  paygroup.Day2},
                {dbconn.ParamSyntax + "DAY3"        ,  paygroup.Day3},
                {dbconn.ParamSyntax + "DAY4"        ,  paygroup.Day4},
                {dbconn.ParamSyntax + "DAY5"        ,  paygroup.Day5},
                {dbconn.ParamSyntax + "DAY6"        ,  paygroup.Day6},
                {dbconn.ParamSyntax + "DAY7"        ,  paygroup.Day7},
                {dbconn.ParamSyntax + "DAY8"        ,  paygroup.Day8},
                {dbconn.ParamSyntax + "DAY9"        ,  paygroup.Day9},
                {dbconn.ParamSyntax + "DAY10"       ,  paygroup.Day10}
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
                retCode = (int)ReturnCode.Exception;
                throw e;
                
            }
            finally
            {
                param = null;
            }

            return retCode;
            
        }

        /// <summary>
        /// Same ten-column overwrite, but the row is located by ID = paygroup.AutoID, so the
        /// employee, code, year and week number on the object are ignored.
        /// </summary>
        public int UpdateEmployeePayGroupDetailsByID(PayGroup paygroup, DbConnect dbconn)
        {
            int retCode = (int)ReturnCode.Success;
            string sqls =
@"UPDATE EMPLOYEEPAYGROUPDETAILS SET 
 [DAY1] = @DAY1,
 [DAY2] = @DAY2,
 [DAY3] = @DAY3,
 [DAY4] = @DAY4,
 [DAY5] = @DAY5,
 [DAY6] = @DAY6,
 [DAY7] = @DAY7,
 [DAY8] = @DAY8,
 [DAY9] = @DAY9,
 [DAY10] = @DAY10
 WHERE 
 [ID] = @ID";


            sqls = sqls.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "ID"          ,  paygroup.AutoID},                
                {dbconn.ParamSyntax + "DAY1"        ,  paygroup.Day1}, 
                {dbconn.ParamSyntax + "DAY2"        ,  paygroup.Day2},
                {dbconn.ParamSyntax + "DAY3"        ,  paygroup.Day3},
                {dbconn.ParamSyntax + "DAY4"        ,  paygroup.Day4},
                {dbconn.ParamSyntax + "DAY5"        ,  paygroup.Day5},
                {dbconn.ParamSyntax + "DAY6"        ,  paygroup.Day6},
                {dbconn.ParamSyntax + "DAY7"        ,  paygroup.Day7},
                {dbconn.ParamSyntax + "DAY8"        ,  paygroup.Day8},
                {dbconn.ParamSyntax + "DAY9"        ,  paygroup.Day9},
                {dbconn.ParamSyntax + "DAY10"       ,  paygroup.Day10}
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
                retCode = (int)ReturnCode.Exception;
                throw e;

            }
            finally
            {
                param = null;
            }

            return retCode;

        }

        /// <summary>
        /// Returns the ten day columns plus the key columns for every week of one employee, pay
        /// group and year; the query has no ORDER BY, so callers cannot rely on the rows arriving
        /// in week order.
        /// </summary>
        public DataTable LoadEmployeePayGroupDetails(PayGroup paygroup, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "PAYGROUP"    ,  paygroup.Code},
                {dbconn.ParamSyntax + "YEAR"        ,  paygroup.Period.Year},
                {dbconn.ParamSyntax + "EMP_NO"      ,  paygroup.Employee.No}
                
            };

            string sqls = 
@"SELECT DAY1,DAY2,DAY3,DAY4,DAY5,DAY6,DAY7,DAY8,DAY9,DAY10,WEEKNUMBER,YEAR,PAYGROUP,EMP_NO FROM EMPLOYEEPAYGROUPDETAILS WHERE EMP_NO=@EMP_NO AND PAYGROUP=@PAYGROUP AND [YEAR]=@YEAR";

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

        #endregion [Update]

        #region [Retrieve]

        /// <summary>
        /// Rebuilds year N = period.IniYear from year N-1 week rows, copying them forward with YEAR
        /// set to N, and returns the count of year N rows afterwards. Example: with 52 year N-1
        /// rows for each of 3 qualifying employees, year N is cleared, 156 rows are inserted and
        /// 156 is returned.
        /// </summary>
        public int InitializeEmpPayGroupDetails(Period period, DbConnect dbconn)
        {
            int retCode = (int)ReturnCode.Success;
            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "YEAR"        ,  period.IniYear}	
               
            };

            // The batch runs without the @-to-ParamSyntax rewrite, so @STARTDATE and @ENDDATE stay
            // T-SQL locals, built as month/day/year text for the first and last day of year @YEAR.
            // A row is copied only when the employee has a detail row for year @YEAR - 1, because
            // that WHERE test discards the nulls the LEFT OUTER JOIN adds. In addition,
            // LAST_PAYMENT_DATE must lie between those bounds, be null or equal the fixed literal
            // in the filter. The DELETE clears year @YEAR for every employee first, so a rerun
            // replaces rows instead of doubling them.
            string sqls = 
@" DECLARE @STARTDATE      VARCHAR(10), @ENDDATE  VARCHAR(10); 
 BEGIN 
 SET @STARTDATE                = '01/01/'+CONVERT(VARCHAR(4), @YEAR); 
 SET @ENDDATE                  = '12/31/'+CONVERT(VARCHAR(4), @YEAR); 
 SET NOCOUNT ON; 
 BEGIN  
 DELETE FROM EMPLOYEEPAYGROUPDETAILS WHERE [YEAR]=@YEAR; 
 INSERT INTO EMPLOYEEPAYGROUPDETAILS (PAYGROUP,[YEAR],[WeekNumber],[EMP_NO],[Day1],[Day2],[Day3],[Day4], 
 [Day5],[Day6],[Day7],[Day8],[Day9],[Day10]) 
 SELECT PAYGROUP 
 ,[Year]+1 AS [YEAR] 
 ,[WeekNumber] 
 ,EMPLOYEE.[EMP_NO] 
 ,[Day1] 
 ,[Day2] 
 ,[Day3] 
 ,[Day4] 
 ,[Day5] 
 ,[Day6] 
 ,[Day7] 
 ,[Day8] 
 ,[Day9] 
 ,[Day10] 
 FROM EMPLOYEE LEFT OUTER JOIN EMPLOYEEPAYGROUPDETAILS ON EMPLOYEEPAYGROUPDETAILS.EMP_NO=EMPLOYEE.EMP_NO 
 WHERE [Year] = @YEAR - 1  
       AND (EMPLOYEE.LAST_PAYMENT_DATE BETWEEN @STARTDATE AND @ENDDATE 
       OR  (EMPLOYEE.LAST_PAYMENT_DATE IS NULL  
       OR   EMPLOYEE.LAST_PAYMENT_DATE = '01/01/1900')) 
 END  
 SELECT COUNT(*) AS[ROWCOUNT] FROM EMPLOYEEPAYGROUPDETAILS WHERE [YEAR]=@YEAR;  
 END ";

          
            
           try
           {
               // ExecuteScalar writes the first value of the first result set into retCode; with
               // SET NOCOUNT ON, and since the DELETE and INSERT produce no result sets, that
               // value is the final COUNT(*) for year @YEAR.
               dbconn.ExecuteScalar(sqls,dbconn.dbTrans,ref retCode,param);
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
                      
            return retCode;
            
        }

        /// <summary>
        /// Returns each week row of the employee for the pay group and year, with TOTALWEEK,
        /// TOTALDAY, STARTDATE and ENDDATE from PAYGROUPMASTER appended. The inner joins drop rows
        /// unless EMPLOYEE.PAY_GROUP equals paygroup.Code and a master row exists for that pay
        /// group and year, so an employee whose PAY_GROUP is another code gets an empty table.
        /// </summary>
        public DataTable LoadWeeklySetting(PayGroup paygroup, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "PAYGROUP"    ,  paygroup.Code},
                {dbconn.ParamSyntax + "YEAR"        ,  paygroup.Period.Year},
                {dbconn.ParamSyntax + "EMP_NO"      ,  paygroup.Employee.No}
            };

            string sqls = 
@"SELECT EPGD.*,
 PM.TOTALWEEK, 
 PM.TOTALDAY, 
 PM.STARTDATE, 
 PM.ENDDATE 
 FROM   EMPLOYEEPAYGROUPDETAILS AS EPGD 
 INNER JOIN EMPLOYEE AS EMP 
 ON EMP.EMP_NO = EPGD.EMP_NO 
 AND EMP.PAY_GROUP = EPGD.PAYGROUP 
 INNER JOIN PAYGROUPMASTER AS PM 
 ON PM.PAYGROUP = EPGD.PAYGROUP 
 AND EPGD.YEAR = PM.YEAR 
 WHERE  EMP.EMP_NO = @EMP_NO 
 AND EMP.PAY_GROUP = @PAYGROUP 
 AND PM.YEAR = @YEAR ";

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
        
        #endregion [Retrieve]

        #region [Delete]

        /// <summary>
        /// Deletes every row for the employee in Period.IniYear across all pay groups, since
        /// PAYGROUP is not in the filter; returns true on completion and rethrows on failure.
        /// </summary>
        public Boolean DeleteEmployeePayGroupDetail(PayGroup paygroup,DbConnect dbconn)
        {
             bool ret = true;
            string sSQL = "DELETE FROM EMPLOYEEPAYGROUPDETAILS WHERE EMP_NO=@EMP_NO AND YEAR=@YEAR;";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "EMP_NO"      ,  paygroup.Employee.No},
                {dbconn.ParamSyntax + "YEAR"        ,  paygroup.Period.IniYear}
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
                ret = false;
                throw e;
            }
            finally
            {
                param = null;
            }
            
            return ret;
        }
        #endregion [Delete]

        

        /// <summary>
        /// Reduces the employee's week rows for one year to working-day totals. Each DAYn code maps
        /// F to 1, H to 0.5 and O to 0; any other value, null included, becomes NULL and makes the
        /// whole sum NULL. Example: week 1 coded F,F,F,F,H,O,O gives WEEKWORK5DAY 4.5 and
        /// WEEKWORK7DAY_1 4.5. DAY8 to DAY10 are not read.
        /// </summary>
        public DataTable LoadWeekWorkDaysCategory(nsp nspObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The YEAR and EMP_NO placeholders are concatenated with ParamSyntax directly and no
            // Replace is run, because the batch also declares the T-SQL table variable @RESULTS,
            // which a blanket replacement of @ would rename.
            string sqls =
@"DECLARE @RESULTS TABLE
 (WeekNumber varchar(2), EMP_NO VARCHAR(50),STARTDATE DATETIME,DAY1_COUNT decimal(18,1),DAY2_COUNT decimal(18,1),DAY3_COUNT decimal(18,1),
 DAY4_COUNT decimal(18,1),DAY5_COUNT decimal(18,1),
 DAY6_COUNT decimal(18,1),DAY7_COUNT decimal(18,1),DAY6 VARCHAR(1),DAY7 VARCHAR(1))
 INSERT INTO @RESULTS
 SELECT WeekNumber,EMP_NO, P.STARTDATE,
 CASE (DAY1) WHEN 'F' THEN 1 WHEN 'H' THEN 0.5 WHEN 'O' THEN 0 END AS DAY1_COUNT,
 CASE (DAY2) WHEN 'F' THEN 1 WHEN 'H' THEN 0.5 WHEN 'O' THEN 0 END AS DAY2_COUNT,
 CASE (DAY3) WHEN 'F' THEN 1 WHEN 'H' THEN 0.5 WHEN 'O' THEN 0 END AS DAY3_COUNT,
 CASE (DAY4) WHEN 'F' THEN 1 WHEN 'H' THEN 0.5 WHEN 'O' THEN 0 END AS DAY4_COUNT,
 CASE (DAY5) WHEN 'F' THEN 1 WHEN 'H' THEN 0.5 WHEN 'O' THEN 0 END AS DAY5_COUNT,
 CASE (DAY6) WHEN 'F' THEN 1 WHEN 'H' THEN 0.5 WHEN 'O' THEN 0 END AS DAY6_COUNT,
 CASE (DAY7) WHEN 'F' THEN 1 WHEN 'H' THEN 0.5 WHEN 'O' THEN 0 END AS DAY7_COUNT,DAY6,DAY7
 FROM EmployeePayGroupDetails e LEFT JOIN PayGroupMaster p ON p.paygroup=e.paygroup AND p.year=e.year 
 WHERE e.YEAR=" + dbconn.ParamSyntax + "YEAR AND EMP_NO=" + dbconn.ParamSyntax + @"EMP_NO
 SELECT DISTINCT EMP_NO,DAY(STARTDATE)AS STARTDATE,
 (SELECT(DAY1_COUNT+DAY2_COUNT+DAY3_COUNT+DAY4_COUNT+DAY5_COUNT)FROM @RESULTS WHERE WeekNumber=1) AS WEEKWORK5DAY ,
 (SELECT(DAY1_COUNT+DAY2_COUNT+DAY3_COUNT+DAY4_COUNT+DAY5_COUNT+DAY6_COUNT+DAY7_COUNT)  FROM @RESULTS WHERE WeekNumber=1)AS WEEKWORK7DAY_1,
 (SELECT(DAY1_COUNT+DAY2_COUNT+DAY3_COUNT+DAY4_COUNT+DAY5_COUNT+DAY6_COUNT+DAY7_COUNT)  FROM @RESULTS WHERE WeekNumber=2)AS WEEKWORK7DAY_2,
 DAY6,DAY7
 FROM @RESULTS";

            // A null year or employee number is bound as an empty string, so both parameters are
            // always present in the dictionary.
            param = new Dictionary<string, object> { 
                {dbconn.ParamSyntax + "YEAR"        ,  (object)nspObj.year ?? string.Empty},
                {dbconn.ParamSyntax + "EMP_NO"      ,  (object)nspObj.EmpNo ?? string.Empty}
            };

            try
            {
                // The result has one row per distinct combination of EMP_NO, start day of month,
                // the three totals and the raw DAY6 and DAY7 codes. The totals come from scalar
                // subqueries over weeks 1 and 2 only, so they repeat on every row. STARTDATE is
                // the day of month of the pay group's start, and it is null when PayGroupMaster
                // has no matching row.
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



    }
}
