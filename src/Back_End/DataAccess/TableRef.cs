/*
 * Reads and writes the TABLE_REF table through a DbConnect connection. It inserts rows with
 * different column sets, deletes rows by employee, field, user, document, period or cycle, counts
 * rows and summarises them per document, period and cycle. One method sends a T-SQL batch that
 * backs a period's CPF wages out of the yearly CPFMAX figures and then clears that period's
 * payroll, bank and year-to-date rows. Every statement method first replaces each '@' in its SQL
 * with dbconn.ParamSyntax and builds a parameter map keyed the same way, so placeholders and keys
 * match. It then runs on dbconn.dbTrans and raises an exception when dbconn.ErrMsg is not blank.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no connection of its own; every method takes the DbConnect to use as an argument.
    /// </summary>
    public class TableRefDAL
    {
        /// <summary>
        /// Parameter map of the statement being run. Each method that needs parameters builds a
        /// fresh map, and all of them except the per-user summary query set it back to null in
        /// finally.
        /// </summary>
        private Dictionary<String, Object> param;
        /// <summary>
        /// Name of the table this class works on; the SQL texts below write TABLE_REF out directly
        /// instead of reading this constant.
        /// </summary>
        public const String tablename = "TABLE_REF";

        /// <summary>
        /// Inserts a row with only user, field, employee value, frequency and employee number; the
        /// other columns are left to the database defaults.
        /// </summary>
        public void InsertEmployeeNumberandFieldandValueEEandFrequency(TableRef tableref, DbConnect dbconn)
        {
            const String sql = @"INSERT INTO TABLE_REF ([USERID],[Field],[Value_EE],[Frequency],[Emp_No]) Values(@USERID,@Field,@Value_EE,@Frequency,@Emp_No) ";

            // Turns each '@' placeholder into the connection's own parameter prefix, so "@Field"
            // becomes ParamSyntax + "Field", the same string used as the dictionary key below.
            String query = sql.Replace("@", dbconn.ParamSyntax);

            // Keys must be ParamSyntax plus the exact placeholder name; a missing or misspelled
            // key leaves that placeholder without a value.
            param = new Dictionary<string, object>(){                   
                    {dbconn.ParamSyntax+"USERID",tableref.UserID},
                    {dbconn.ParamSyntax+"Field",tableref.Field},
                    {dbconn.ParamSyntax+"Value_EE",tableref.ValueEE},
                    {dbconn.ParamSyntax+"Frequency",tableref.Frequency},
                    {dbconn.ParamSyntax+"Emp_No",tableref.Employee.No}
                };

            try
            {
                // DbConnect reports a failure through ErrMsg rather than by throwing, so the
                // message is checked right after the call and rethrown as an exception for the
                // caller.
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception er)
            {
                // Passes the exception on unchanged; the finally block still clears the shared map
                // first.
                throw er;
            }
            finally
            {
                param = null;
            }

        }

        /// <summary>
        /// Removes every row of one employee for one field, so a later insert for the same pair
        /// starts from an empty set.
        /// </summary>
        public void DeletebyEmployeeNumberandField(TableRef tableref, DbConnect dbconn)
        {
            const String sql = @"Delete From TABLE_REF where Emp_No=@Emp_No and Field=@Field";

            // Same placeholder rewrite as the insert, so @Emp_No and @Field match the keys below.
            String query = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>(){
                    {dbconn.ParamSyntax+"Emp_No",tableref.Employee.No},
                    {dbconn.ParamSyntax+"Field",tableref.Field}
                };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Removes every row of TABLE_REF on the current transaction; the statement has no WHERE
        /// clause.
        /// </summary>
        public void Delete(DbConnect dbconn)
        {
            const String sql = @"Delete From TABLE_REF ";

            // The text has no '@', so this replace leaves it unchanged and no parameters are
            // passed.
            String query = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Returns the number of rows in TABLE_REF; count starts at 0 and ExecuteScalar fills it
        /// through the ref argument.
        /// </summary>
        public int RowCount(DbConnect dbconn)
        {
            int count = 0;

            const String sql = @"Select Count(*) From TABLE_REF";

            try
            {
                // The query has no placeholders, so it is passed as written without the
                // ParamSyntax rewrite.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref count);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception e)
            {
                throw e;
            }

            return count;
        }

        /// <summary>
        /// Despite taking no period or cycle, this deletes every row in TABLE_REF, exactly as
        /// Delete(DbConnect) does.
        /// </summary>
        public void DeleteDataByPeriodAndCycle(DbConnect dbconn)
        {
            const String sql = @"DELETE FROM TABLE_REF";

            String query = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());

            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                param = null;
            }

        }//delete all the table

        /// <summary>
        /// Deletes the rows of employees picked by the EMPLOYEE filter. Query is added as raw SQL
        /// after "EMP_NO &lt;&gt; ''", so it must begin with a connector such as AND. An empty
        /// Query deletes the rows of every employee whose number is not blank.
        /// </summary>
        public void DeleteDataByPeriodAndCycleAndQuery(String Query, DbConnect dbconn)
        {
            String sql = @"DELETE FROM TABLE_REF WHERE TABLE_REF.EMP_NO IN (SELECT EMPLOYEE.EMP_NO FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO <>'' " + Query + ")";

            // Any '@' inside the passed Query text is rewritten too, because the replace runs on
            // the combined string.
            String query = sql.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());

            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                param = null;
            }

        }//delete table_ref

        /// <summary>
        /// Inserts a full row copied from another source table: period, cycle, source table name,
        /// rate, currency, rate type and template type, on top of the five basic columns.
        /// </summary>
        public void InsertDataFromCasualTable(TableRef obj, DbConnect dbconn)
        {
            const String sql = @"INSERT INTO TABLE_REF ([USERID],[Field],[Value_EE],[Frequency],[Emp_No],[Period],[Cycle],[Table_Name],[Rate],[Curr_code],[RateType],[TempType]) Values(@USERID,@Field,@Value_EE,@Frequency,@Emp_No,@Period,@Cycle,@TableName, @Rate, @CurrCode, @RateType, @TempType) ";

            String query = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>(){                   
                    {dbconn.ParamSyntax+"USERID",obj.UserID},
                    {dbconn.ParamSyntax+"Field",obj.Field},
                    {dbconn.ParamSyntax+"Value_EE",obj.ValueEE},
                    {dbconn.ParamSyntax+"Frequency",obj.Frequency},
                    {dbconn.ParamSyntax+"Emp_No",obj.Employee.No},
                    {dbconn.ParamSyntax+"Period",obj.Period.Value},
                    {dbconn.ParamSyntax+"Cycle",obj.Cycle},
                    {dbconn.ParamSyntax+"TableName",obj.TableName},
                    {dbconn.ParamSyntax+"Rate",obj.Rate},
                    {dbconn.ParamSyntax+"CurrCode",obj.CurrCode},
                    {dbconn.ParamSyntax+"RateType",obj.RateType},
                    {dbconn.ParamSyntax+"TempType",obj.TempType}
                };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                param = null;
            }

        }

        /// <summary>
        /// Undoes a processed pay period for one batch group and a set of employees. First, for
        /// each employee it subtracts this period's CPF wages from the yearly CPFMAX row and
        /// recomputes the CPF limit. Then it deletes the period's P_HTRX, BANKTRX and YTDEMPL rows
        /// and blanks the period on leave and medical records. The recalculation has to run before
        /// the deletes, because it reads the YTDEMPL wages that the deletes remove.
        /// </summary>
        public void ClearPayrollDataByPeriodAndCycleAndBatchAndQueryAndCountry(Batch batch, Country country, DbConnect dbconn)
        {
            String sql = 
            @"DECLARE @EMPCODE        NVARCHAR(12); 
 DECLARE @PROFILECODE    NVARCHAR(20); 
 DECLARE @YEAR                 INT; 
 DECLARE @IPERIOD        INT; 
 DECLARE @IHTRX                INT; 
 DECLARE @IYTDEMPL       INT; 
 DECLARE @ICPFMAX        INT; 
 -- YTDEMPL VARS 
 DECLARE @CPFOWWAGE            FLOAT; 
 DECLARE @CPFAWWAGE            FLOAT; 
 -- CPFMAX VARS 
 DECLARE @OWWAGE               FLOAT; 
 DECLARE @AWWAGE               FLOAT; 
 DECLARE @CPFMAX               FLOAT; 
 DECLARE @CPFMAX_ID            INT; 
 DECLARE @CPFMAX_EMPCODE NVARCHAR(12); 
 DECLARE @CPFMAX_YEAR    NVARCHAR(4); 
 DECLARE @CPFMAX_NAME    NVARCHAR(50); 
 -- CPF PARAMETERS 
 DECLARE @CPFPARAM_OWAW  FLOAT; 
 DECLARE @CPFPARAM_PERC  FLOAT; 
 DECLARE @CPFPARAM_OW    FLOAT; 
 -- QUOTED VALUES FOR DYNAMIC SQL 
 DECLARE @Q_PERIOD       NVARCHAR(MAX); 
 DECLARE @Q_CYCLE        NVARCHAR(MAX); 
 DECLARE @Q_BATCH_GROUP  NVARCHAR(MAX); 
 DECLARE @Q_COUNTRY      NVARCHAR(MAX); 
 BEGIN 
       -- INITIALIZE VARIABLES 
 SET @YEAR         = CONVERT(INT, SUBSTRING(@PERIOD, 1, 4)); 
       SET @IPERIOD      = CONVERT(INT, @PERIOD); 
       SET @Q_PERIOD      = REPLACE(@PERIOD, '''', ''''''); 
       SET @Q_CYCLE       = REPLACE(@CYCLE, '''', ''''''); 
       SET @Q_BATCH_GROUP = REPLACE(@BATCH_GROUP, '''', ''''''); 
       SET @Q_COUNTRY     = REPLACE(@COUNTRY, '''', ''''''); 
       -- CREATE EMPLOYEE LIST FOR LOOPING 
       EXEC('DECLARE EMP_CURSOR CURSOR FOR SELECT EMPLOYEE.EMP_NO, (SELECT TOP 1 COMPANIES_COUNTRIES.PROFILECODE FROM COMPANIES_COUNTRIES WHERE COMPANIES_COUNTRIES.COMPANYCODE=EMPLOYEE.COMPANYCODE AND COMPANIES_COUNTRIES.COUNTRY=''' + @Q_COUNTRY + ''') PROFILECODE FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO IS NOT NULL ' + @ALL_QUERY); 
       OPEN EMP_CURSOR; 
       FETCH NEXT FROM EMP_CURSOR INTO @EMPCODE, @PROFILECODE; 
       WHILE @@FETCH_STATUS = 0 
       BEGIN 
             -- CHECK IF EMPLOYEE GOT TRX IN P_HTRX, YTDEMPL AND CPFMAX 
             SELECT @IHTRX           = COUNT(*) FROM P_HTRX WHERE PERIOD=@PERIOD AND CYCLE=@CYCLE AND EMPCODE=@EMPCODE; 
             SELECT @IYTDEMPL  = COUNT(*) FROM YTDEMPL WHERE PERIOD=@PERIOD AND CYCLE=@CYCLE AND EMP_CODE=@EMPCODE; 
             SELECT @ICPFMAX         = COUNT(*) FROM CPFMAX WHERE EMPCODE = @EMPCODE AND [YEAR] = SUBSTRING(@PERIOD, 1, 4); 
             -- PERFORM EMPLOYEE CPFMAX RECALCULATION IF FOUND IN THE TWO TABLES 
             IF (@IHTRX > 0 AND @IYTDEMPL > 0 AND @ICPFMAX > 0) 
             BEGIN 
                   SELECT @CPFOWWAGE=CPFOWWAGE, @CPFAWWAGE=CPFAWWAGE FROM YTDEMPL WHERE PERIOD=@PERIOD AND CYCLE=@CYCLE AND EMP_CODE=@EMPCODE; 
                   SELECT @OWWAGE=OWWAGE, @AWWAGE=AWWAGE, @CPFMAX=CPFMAX, @CPFMAX_ID=ID, @CPFMAX_EMPCODE=EMPCODE, @CPFMAX_YEAR=[YEAR], @CPFMAX_NAME=EMP_NAME FROM CPFMAX WHERE EMPCODE = @EMPCODE AND [YEAR] = SUBSTRING(@PERIOD, 1, 4); 
                   --  
                   SET @OWWAGE = @OWWAGE - @CPFOWWAGE; 
                   SET @AWWAGE = @AWWAGE - @CPFAWWAGE; 
                   -- 
                   EXEC SP_GETCPFPARAMETER2 @PERIOD, 'OWAW', @EMPCODE,         @CPFPARAM_OWAW OUT; 
                   EXEC SP_GETCPFPARAMETER2 @PERIOD, 'PERCENT', @EMPCODE,      @CPFPARAM_PERC OUT; 
                   EXEC SP_GETCPFPARAMETER2 @PERIOD, 'OW', @EMPCODE,           @CPFPARAM_OW   OUT; 
                   -- PERFORM RECALCULATION OF DESIRED EMPLOYEE 
                   IF ((@AWWAGE+ @OWWAGE) < @CPFPARAM_OWAW AND (@AWWAGE+@OWWAGE >= 0)) 
                   BEGIN 
                         IF (CONVERT(INT, @PERIOD) >= CONVERT(INT, '200401')) 
                               SET @CPFMAX = @CPFPARAM_OWAW - @OWWAGE; 
                         ELSE IF (@OWWAGE > @CPFPARAM_OW) 
                               SET @CPFMAX = @CPFPARAM_PERC / 100 * @OWWAGE; 
                         ELSE 
                               SET @CPFMAX = @CPFPARAM_OWAW - @OWWAGE; 
                   END 
                   ELSE 
                         SET @CPFMAX = 0; 
                   -- UPDATE CPFMAX 
                   UPDATE      CPFMAX 
                   SET         EMP_NAME= @CPFMAX_NAME, 
                               OWWAGE      = @OWWAGE, 
                               AWWAGE      = @AWWAGE, 
                               CPFMAX      = @CPFMAX, 
                               [BASIC]     = 0 
                   WHERE EMPCODE     = @CPFMAX_EMPCODE 
                   AND         [YEAR]      = @CPFMAX_YEAR; 
             END 
             FETCH NEXT FROM EMP_CURSOR INTO @EMPCODE, @PROFILECODE; 
             SET @IHTRX              = 0; 
             SET @IYTDEMPL           = 0; 
             SET @ICPFMAX            = 0; 
             SET @CPFOWWAGE          = 0; 
             SET @CPFAWWAGE          = 0; 
             SET @OWWAGE             = 0; 
             SET @AWWAGE             = 0; 
             SET @CPFMAX             = 0; 
             SET @CPFMAX_ID          = 0; 
             SET @CPFMAX_EMPCODE = ''; 
             SET @CPFMAX_YEAR  = ''; 
             SET @CPFMAX_NAME  = ''; 
       END  
       CLOSE EMP_CURSOR; 
       DEALLOCATE EMP_CURSOR; 
       -- DELETE ALL DATA FROM P_HTRX, YTDEMPL AND BANKTRX 
       EXEC('DELETE FROM P_HTRX  WHERE PERIOD='''+@Q_PERIOD+''' AND CYCLE='''+@Q_CYCLE+''' AND BATCH_GROUP='''+@Q_BATCH_GROUP+ 
       ''' AND EMPCODE IN (SELECT EMPLOYEE.EMP_NO FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO IS NOT NULL ' + @ALL_QUERY+')'); 
       EXEC('DELETE FROM BANKTRX WHERE PERIOD='''+@Q_PERIOD+''' AND CYCLE='''+@Q_CYCLE+ 
       ''' AND EMP_NO IN (SELECT EMPLOYEE.EMP_NO FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO IS NOT NULL ' + @ALL_QUERY+')'); 
       EXEC('DELETE FROM YTDEMPL WHERE PERIOD='''+@Q_PERIOD+''' AND CYCLE='''+@Q_CYCLE+ 
       ''' AND EMP_CODE IN (SELECT EMPLOYEE.EMP_NO FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO IS NOT NULL ' + @ALL_QUERY+')'); 
       -- CLEAR LEAVE TRANSACTION'S PAYCYCLE AND PAYPERIOD 
       EXEC('UPDATE LEAV_TRX SET PAY_CYCLE='''', PAY_PERIOD='''' WHERE PAY_PERIOD='''+@Q_PERIOD+''' AND PAY_CYCLE='''+@Q_CYCLE+''' AND EMPCODE IN (SELECT EMPLOYEE.EMP_NO FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO IS NOT NULL ' + @ALL_QUERY + ') '); 
       -- CLEAR MEDICAL CLAIM'S PERIOD_TO_TRANSFER, CYCLE 
       EXEC('UPDATE MEDICAL SET CYCLE='''', PERIOD_TO_TRANSFER='''' WHERE PERIOD_TO_TRANSFER='''+@Q_PERIOD+''' AND CYCLE='''+@Q_CYCLE+''' AND EMPCODE IN (SELECT EMPLOYEE.EMP_NO FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO IS NOT NULL ' + @ALL_QUERY + ') '); 
 END";

            // Every '@' in the script is replaced, the script's own local variables included, so
            // it reaches the server with the same prefix as the parameter keys below.
            String query = sql.Replace("@", dbconn.ParamSyntax);

            // ALL_QUERY carries batch.QUERY_DATA, an SQL fragment that the script adds after
            // "EMP_NO IS NOT NULL" in its cursor and in each EXEC. The other four values are
            // placed in quoted literals after their single quotes are doubled: O'Brien becomes
            // O''Brien.
            param = new Dictionary<string, object>(){                   
                    {dbconn.ParamSyntax+"PERIOD",batch.PERIOD.Value},
                    {dbconn.ParamSyntax+"CYCLE",batch.CYCLE.Code},
                    {dbconn.ParamSyntax+"BATCH_GROUP",batch.BATCH_GROUP},
                    {dbconn.ParamSyntax+"ALL_QUERY",batch.QUERY_DATA},
                    {dbconn.ParamSyntax+"COUNTRY",country.Code}
                };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                param = null;
            }

        }

        /// <summary>
        /// Summarises TABLE_REF per document, period and cycle as total rows (ROW_COUNT) and
        /// distinct employees (EMP_COUNT). The inner query groups by employee and gives each
        /// employee a subquery count of 1. Example: E1 with 3 rows and E2 with 2 rows in one
        /// document give inner rows (3,1) and (2,1), which the outer group sums to ROW_COUNT 5 and
        /// EMP_COUNT 2.
        /// </summary>
        public DataTable GetDocumentNameAndPeriodAndCycle(DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // Rows with a null EMP_NO add 0 to ROW_COUNT, because COUNT(EMP_NO) skips nulls. Their
            // subquery matches nothing, so its NULL is ignored by SUM.
            String sql = 
                @"SELECT DOCNAME, PERIOD,CYCLE, SUM(ROW_COUNT)ROW_COUNT,SUM(EMP_COUNT)EMP_COUNT 
 FROM 
 ( 
 SELECT  DOCNAME, PERIOD,CYCLE, COUNT(EMP_NO)ROW_COUNT, 
 (SELECT COUNT(DISTINCT EMP_NO) FROM TABLE_REF T1 WHERE t1.EMP_NO= TABLE_REF.EMP_NO group by t1.EMP_NO)EMP_COUNT 
 FROM TABLE_REF 
 GROUP BY DOCNAME,PERIOD,CYCLE,EMP_NO 
 )A 
 GROUP BY DOCNAME,PERIOD,CYCLE ";

            try
            {
                // FillTable loads the result into dt; the query has no placeholders and no
                // parameter map.
                dbconn.FillTable(sql, dbconn.dbTrans, dt);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
            }

            // The caller gets one row per DOCNAME, PERIOD and CYCLE combination, and an empty
            // table when TABLE_REF is empty.
            return dt;
        }


        //============ LORREVEX ===========//

        public void InsertTableRefLORREVEX(TableRef obj, DbConnect dbconn)
        {
            const String sql = @"INSERT INTO TABLE_REF ([USERID],[Field],[Value_EE],[Frequency],[Emp_No],[Period],[Cycle],[Table_Name],[Rate],[Curr_code],[RateType],[TempType],[DocName]) Values(@USERID,@Field,@Value_EE,@Frequency,@Emp_No,@Period,@Cycle,@TableName, @Rate, @CurrCode, @RateType, @TempType, @DocName) ";

            String query = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>(){                   
                    {dbconn.ParamSyntax+"USERID",obj.UserID},
                    {dbconn.ParamSyntax+"Field",obj.Field},
                    {dbconn.ParamSyntax+"Value_EE",obj.ValueEE},
                    {dbconn.ParamSyntax+"Frequency",obj.Frequency},
                    {dbconn.ParamSyntax+"Emp_No",obj.Employee.No},
                    {dbconn.ParamSyntax+"Period",obj.Period.Value},
                    {dbconn.ParamSyntax+"Cycle",obj.Cycle},
                    {dbconn.ParamSyntax+"TableName",obj.TableName},
                    {dbconn.ParamSyntax+"Rate",obj.Rate},
                    {dbconn.ParamSyntax+"CurrCode",obj.CurrCode},
                    {dbconn.ParamSyntax+"RateType",obj.RateType},
                    {dbconn.ParamSyntax+"TempType",obj.TempType},
                    {dbconn.ParamSyntax+"DocName",obj.DocName}
                };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                param = null;
            }

        }

        /// <summary>
        /// Removes one employee's rows for a single document, period, cycle and user; all five
        /// values must match for a row to go.
        /// </summary>
        public void DeleteTableRefLORREVEX(TableRef obj, DbConnect dbconn)
        {
            const String sql = @"Delete From TABLE_REF where DocName = @DocName AND Period=@Period AND Cycle=@Cycle AND UserID=@UserID AND Emp_No=@Emp_No ";

            String query = sql.Replace("@", dbconn.ParamSyntax);

            // Period is bound through obj.Period.Value, as on insert, so the comparison uses the
            // same stored form.
            param = new Dictionary<string, object>(){                   
                    {dbconn.ParamSyntax+"DocName",obj.DocName},
                    {dbconn.ParamSyntax+"Period",obj.Period.Value},
                    {dbconn.ParamSyntax+"Cycle",obj.Cycle},
                    {dbconn.ParamSyntax+"UserID",obj.UserID},
                    {dbconn.ParamSyntax+"Emp_No",obj.Employee.No}
                };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                param = null;
            }

        }//delete LORREVEX

        /// <summary>
        /// Removes the rows of every employee in a document for one period, cycle and user, which
        /// is the employee-level delete above without the Emp_No condition.
        /// </summary>
        public void DeleteTableRefByPeriodAndCycleAndDocNameLORREVEX(TableRef obj, DbConnect dbconn)
        {
            const String sql = @"Delete From TABLE_REF where DocName = @DocName AND Period=@Period AND Cycle=@Cycle AND UserID=@UserID";

            String query = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>(){                   
                    {dbconn.ParamSyntax+"DocName",obj.DocName},
                    {dbconn.ParamSyntax+"Period",obj.Period.Value},
                    {dbconn.ParamSyntax+"Cycle",obj.Cycle},
                    {dbconn.ParamSyntax+"UserID",obj.UserID}
                };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                param = null;
            }

        }//delete LORREVEX

        /// <summary>
        /// Same summary as the parameterless overload, but the outer rows only count TABLE_REF rows
        /// of the given user. The inner EMP_COUNT subquery is not filtered by user, yet it still
        /// yields 1 for each employee, so the totals are unchanged.
        /// </summary>
        public DataTable GetDocumentNameAndPeriodAndCycle(String UserID, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            String sql =
                @"SELECT DOCNAME, PERIOD,CYCLE, SUM(ROW_COUNT)ROW_COUNT,SUM(EMP_COUNT)EMP_COUNT 
 FROM 
 ( 
 SELECT  DOCNAME, PERIOD,CYCLE, COUNT(EMP_NO)ROW_COUNT, 
 (SELECT COUNT(DISTINCT EMP_NO) FROM TABLE_REF T1 WHERE t1.EMP_NO= TABLE_REF.EMP_NO group by t1.EMP_NO)EMP_COUNT 
 FROM TABLE_REF WHERE USERID = @USERID
 GROUP BY DOCNAME,PERIOD,CYCLE,EMP_NO 
 )A 
 GROUP BY DOCNAME,PERIOD,CYCLE ";

            // Rewrites @USERID to the connection's prefix so it matches the single map key below.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>(){                   
                    {dbconn.ParamSyntax+"USERID",UserID}
                };

            try
            {
                // This overload of FillTable also takes the parameter map, unlike the call in the
                // parameterless summary.
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
            }

            // The finally block above is empty, so param still holds this call's map after
            // returning until another method replaces it.
            return dt;
        }

        /// <summary>
        /// Deletes every TABLE_REF row of one user, whatever its document, period, cycle or
        /// employee.
        /// </summary>
        public void Delete(String UserID, DbConnect dbconn)
        {
            const String sql = @"Delete From TABLE_REF Where UserID = @UserID ";

            String query = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>(){                   
                    {dbconn.ParamSyntax+"UserID",UserID}
                };

            try
            {
                // Runs with the single UserID parameter. A user with no rows deletes nothing and
                // leaves ErrMsg blank, so no exception is raised.
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                param = null;
            }
        }
    }
}
