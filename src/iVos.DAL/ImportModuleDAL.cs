/*
 * Reads and writes payroll rows through a DbConnect that every method receives: employee and pay
 * group day patterns, employee calendar rows, pay group period dates, progression and service
 * records, and cost centre rows. Each method writes SQL with @ placeholders, rewrites them to
 * dbconn.ParamSyntax and fills the shared param field with keys built from the same prefix. It
 * then runs the command with dbconn.dbTrans. A non-empty dbconn.ErrMsg after the call is raised as
 * an exception, and param is set back to null in finally. Only UPDATE_EMPSERV_BYID calls another
 * member first, asking GET_FIELD_BY_CODE for an optional extra column to set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class ImportModuleDAL
    {
        /// <summary>
        /// Returns every week row of one employee in one pay group and year. WEEKNUMBER is not
        /// filtered, so the caller gets all weeks and picks among them. An empty table means
        /// nothing matched.
        /// </summary>
        public DataTable LOAD_EMP_PG_DETIAL(PAYGROUP_OBJ obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string stringCmd = @"SELECT DAY1,DAY2,DAY3,DAY4,DAY5,DAY6,DAY7,DAY8,DAY9,DAY10,WEEKNUMBER,YEAR,PAYGROUP,EMP_NO 
 FROM EMPLOYEEPAYGROUPDETAILS WHERE EMP_NO=@EMP_NO AND PAYGROUP=@PAYGROUP AND [YEAR]=@YEAR";
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PAYGROUP", obj.PAY_GROUP }, { dbconn.ParamSyntax + "YEAR", obj.YEAR }, 
                { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO }
            };
            // The placeholders in the SQL and the dictionary keys must carry the same prefix. With
            // a prefix of ":" the text @EMP_NO becomes :EMP_NO, which matches the key ":" +
            // "EMP_NO". Every method here does this rewrite, so a new query must use @ for its
            // parameters and no other @ in its text.
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(stringCmd, dbconn.dbTrans, ref dt, param);
                // DbConnect reports a failed command through ErrMsg rather than throwing here, so
                // a non-empty message is raised as an exception. Without this check a failed read
                // would come back as an empty table, which looks like no rows matched.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // param is a field that every method in the class shares. Clearing it in finally
                // means each call must build its own dictionary before it runs a command.
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Adds one week row of ten day values keyed by employee, pay group, year and week. Nothing
        /// here checks whether that row already exists, so the choice between this method and
        /// UPDATE_EMP_PG_DETIAL is left to the caller.
        /// </summary>
        public void INSERT_EMP_PG_DETIAL(PAYGROUP_OBJ paygroup, DbConnect dbconn)
        {
            string stringCmd = @"INSERT INTO EMPLOYEEPAYGROUPDETAILS
 ([EMP_NO],[PAYGROUP],[YEAR],[WEEKNUMBER],[DAY1],[DAY2],[DAY3],[DAY4],[DAY5],[DAY6],[DAY7],[DAY8],[DAY9],[DAY10])
 Values(@EMP_NO,@PAYGROUP,@YEAR,@WEEKNUMBER,@DAY1,@DAY2,@DAY3,@DAY4,@DAY5,@DAY6,@DAY7,@DAY8,@DAY9,@DAY10)";
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMP_NO", paygroup.EMP_NO },
                { dbconn.ParamSyntax + "PAYGROUP", paygroup.PAY_GROUP },
                { dbconn.ParamSyntax + "YEAR", paygroup.YEAR },
                { dbconn.ParamSyntax + "WEEKNUMBER", paygroup.WEEKNUMBER },
                { dbconn.ParamSyntax + "DAY1", paygroup.DAY1 },
                { dbconn.ParamSyntax + "DAY2", paygroup.DAY2 },
                { dbconn.ParamSyntax + "DAY3", paygroup.DAY3 },
                { dbconn.ParamSyntax + "DAY4", paygroup.DAY4 },
                { dbconn.ParamSyntax + "DAY5", paygroup.DAY5 },
                { dbconn.ParamSyntax + "DAY6", paygroup.DAY6 },
                { dbconn.ParamSyntax + "DAY7", paygroup.DAY7 },
                { dbconn.ParamSyntax + "DAY8", paygroup.DAY8 },
                { dbconn.ParamSyntax + "DAY9", paygroup.DAY9 },
                { dbconn.ParamSyntax + "DAY10", paygroup.DAY10 }
            };
            try
            {
                dbconn.ExecuteNonQuery(stringCmd, dbconn.dbTrans, param);
                // Without this check a failed insert would return normally, and later steps would
                // assume the row exists.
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
        /// Overwrites only the ten DAY columns of the row matched by employee, pay group, week and
        /// year, and leaves the key columns as they are. The affected row count is not checked, so
        /// a key with no row changes nothing and raises no error.
        /// </summary>
        public void UPDATE_EMP_PG_DETIAL(PAYGROUP_OBJ paygroup, DbConnect dbconn)
        {
            string stringCmd = @"UPDATE EMPLOYEEPAYGROUPDETAILS SET 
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
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMP_NO", paygroup.EMP_NO },
                { dbconn.ParamSyntax + "PAYGROUP", paygroup.PAY_GROUP },
                { dbconn.ParamSyntax + "YEAR", paygroup.YEAR },
                { dbconn.ParamSyntax + "WEEKNUMBER", paygroup.WEEKNUMBER },
                { dbconn.ParamSyntax + "DAY1", paygroup.DAY1 },
                { dbconn.ParamSyntax + "DAY2", paygroup.DAY2 },
                { dbconn.ParamSyntax + "DAY3", paygroup.DAY3 },
                { dbconn.ParamSyntax + "DAY4", paygroup.DAY4 },
                { dbconn.ParamSyntax + "DAY5", paygroup.DAY5 },
                { dbconn.ParamSyntax + "DAY6", paygroup.DAY6 },
                { dbconn.ParamSyntax + "DAY7", paygroup.DAY7 },
                { dbconn.ParamSyntax + "DAY8", paygroup.DAY8 },
                { dbconn.ParamSyntax + "DAY9", paygroup.DAY9 },
                { dbconn.ParamSyntax + "DAY10", paygroup.DAY10 }
            };
            try
            {
                dbconn.ExecuteNonQuery(stringCmd, dbconn.dbTrans, param);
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
        /// Removes the employee's rows for the whole year across every pay group and week, because
        /// the WHERE clause has no PAYGROUP or WEEKNUMBER term.
        /// </summary>
        public void DELETE_EMP_PG_DETAIL(PAYGROUP_OBJ obj,DbConnect dbconn)
        {
            string stringCmd = @"DELETE EMPLOYEEPAYGROUPDETAILS
 WHERE 
 [EMP_NO] = @EMP_NO AND [YEAR] = @YEAR ";
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO },{ dbconn.ParamSyntax + "YEAR", obj.YEAR }
            };
            try
            {
                dbconn.ExecuteNonQuery(stringCmd, dbconn.dbTrans, param);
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
        /// Reads the pay group's own week rows from PayGroupDetails with no employee filter. The
        /// selected columns match those of EMPLOYEEPAYGROUPDETAILS except EMP_NO.
        /// </summary>
        public DataTable LOAD_PG_DETAIL(PAYGROUP_OBJ obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "PAYGROUP", obj.PAY_GROUP }
                , { dbconn.ParamSyntax + "YEAR", obj.YEAR } };
            string stringCmd = "SELECT DAY1,DAY2,DAY3,DAY4,DAY5,DAY6,DAY7,DAY8,DAY9,DAY10,WEEKNUMBER,YEAR,PAYGROUP FROM PayGroupDetails WHERE PAYGROUP=@PAYGROUP AND [YEAR]=@YEAR";
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(stringCmd, dbconn.dbTrans, ref dt, param);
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

            return dt;
        }

        public DataTable LOAD_MIN_MAX_DATE_PG_MASTER(PAYGROUP_OBJ obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // Takes the earliest START_DATE and the latest END_DATE over a pay group's periods in
            // one year. Rows whose START_DATE is NULL or equals 1900-01-01 are left out, and that
            // date is tested in two text forms. END_DATE is not tested, so it counts whenever its
            // START_DATE passes. Filtering on one PAY_GROUP and grouping by it gives at most one
            // row, and no row when every period is excluded.
            string stringCmd = @"SELECT  MIN([START_DATE])START_DATE, MAX([END_DATE])END_DATE,PAY_GROUP FROM PGRP_TRX WHERE PAY_GROUP=@PAY_GROUP AND YEAR = @YEAR AND ([START_DATE] <> '1900-01-01' AND [START_DATE] IS NOT NULL AND [START_DATE]<>'01/01/1900') GROUP BY PAY_GROUP";
            
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PAY_GROUP", obj.PAY_GROUP }, 
                { dbconn.ParamSyntax + "YEAR", obj.YEAR }
            };
            try
            {
                dbconn.FillTable(stringCmd, dbconn.dbTrans, dt, param);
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

            return dt;
        }


        /// <summary>
        /// Returns all PayGroupMaster columns for one pay group and year. With SELECT * the
        /// returned column set follows the table definition, so readers should look columns up by
        /// name.
        /// </summary>
        public DataTable LOAD_PG_MASTER(PAYGROUP_OBJ obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "PAYGROUP", obj.PAY_GROUP }
                , { dbconn.ParamSyntax + "YEAR", obj.YEAR } };
            string stringCmd = "SELECT * FROM PayGroupMaster WHERE PAYGROUP=@PAYGROUP AND [YEAR]=@YEAR";
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(stringCmd, dbconn.dbTrans, ref dt, param);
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

            return dt;
        }
        
        public void DELETE_EMPCLD_BY_DATE_EMPNO(PAYGROUP_OBJ obj,DbConnect dbconn)
        {
            // BETWEEN includes both ends, so the calendar rows dated on STARTDATE and on ENDDATE
            // are deleted along with the days between them. Only the one employee's rows are
            // touched.
            string stringCmd = @"DELETE FROM EMP_CLD WHERE [DATE] BETWEEN @STARTDATE AND @ENDDATE AND EMP_NO = @EMP_NO";
            stringCmd  = stringCmd.Replace("@",dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMP_NO" , obj.EMP_NO },
                { dbconn.ParamSyntax + "STARTDATE" , obj.STARTDATE},
                { dbconn.ParamSyntax + "ENDDATE" , obj.ENDDATE  },
            };
            try
            {
                dbconn.ExecuteNonQuery(stringCmd, dbconn.dbTrans, param);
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
        /// Deletes calendar rows strictly after Date, so the row on Date itself is kept. This
        /// differs from the inclusive range used by DELETE_EMPCLD_BY_DATE_EMPNO.
        /// </summary>
        public void DELETE_EMPCLD_BY_FROMDATE_EMPNO(DateTime Date, string EmpNo, DbConnect dbconn)
        {
            string stringCmd = @"DELETE FROM EMP_CLD WHERE [DATE] > @DATE AND EMP_NO = @EMP_NO";
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMP_NO" , EmpNo },
                { dbconn.ParamSyntax + "DATE" , Date},
            };
            try
            {
                dbconn.ExecuteNonQuery(stringCmd, dbconn.dbTrans, param);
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

        public DataTable LOAD_EMPCLD_BY_DATE_EMPNO(PAYGROUP_OBJ obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // Uses the same inclusive range and employee filter as DELETE_EMPCLD_BY_DATE_EMPNO.
            // The returned ID is the key that UPDATE_EMP_CLD_BYID takes.
            string stringCmd = @"SELECT ID,[DATE] FROM EMP_CLD WHERE [DATE] BETWEEN @STARTDATE AND @ENDDATE AND EMP_NO = @EMP_NO";

            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                                      { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO }, 
                                      { dbconn.ParamSyntax + "STARTDATE", obj.STARTDATE },
                                      { dbconn.ParamSyntax + "ENDDATE", obj.ENDDATE }
            };

            try
            {
                dbconn.FillTable(stringCmd, dbconn.dbTrans, ref dt, param);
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

            return dt;
        }

        /// <summary>
        /// Adds one calendar row holding an employee, a date and a work code. ID is not in the
        /// insert list, although LOAD_EMPCLD_BY_DATE_EMPNO reads it back later.
        /// </summary>
        public int INSERT_EMP_CLD(CALENDAR_OBJ obj, DbConnect dbconn)
        {
            int result = 0;

            string stringCmd = @"INSERT INTO EMP_CLD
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

            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
            {
                              { dbconn.ParamSyntax + "EMP_NO" , obj.EMP_NO  },
                              { dbconn.ParamSyntax + "DATE" , obj.DATE },       
                              { dbconn.ParamSyntax + "WORKCODE" , obj.WORKCODE },
            };



            try
            {
                dbconn.ExecuteNonQuery(stringCmd, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                // result becomes 1 only here, but the exception is rethrown at once. A caller that
                // receives a return value therefore always sees 0, and failures arrive only as
                // exceptions.
                result = 1;
                throw ex;
            }
            finally
            {
                param = null;
            }

            return result;
        }

        /// <summary>
        /// Changes only the work code of one calendar row located by ID. It returns 0 in the same
        /// way as INSERT_EMP_CLD, and an ID with no row changes nothing.
        /// </summary>
        public int UPDATE_EMP_CLD_BYID(int ID, string WorkCode, DbConnect dbconn)
        {
            int result = 0;
            string stringCmd = @"UPDATE EMP_CLD SET WORKCODE = @WORKCODE WHERE ID=@ID";

            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>
            {
                                      { dbconn.ParamSyntax + "ID" , ID  },
                                      { dbconn.ParamSyntax + "WORKCODE" , WorkCode },                
            };

            try
            {
                dbconn.ExecuteNonQuery(stringCmd, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                result = 1;
                throw ex;
            }
            finally
            {
                param = null;
            }

            return result;
        }

        public DataTable LOAD_PGRP_TRX_PAY_GROUP(PAYGROUP_OBJ obj,DbConnect dbconn)
        {
            DataTable dt=new DataTable();
            // Lists the pay group's periods for the given year and every later year, ordered by
            // PERIOD. Unlike LOAD_MIN_MAX_DATE_PG_MASTER, it does not filter on START_DATE, so
            // NULL or 1900-01-01 starts can appear in the result.
            string Cmd=@"SELECT  [START_DATE], [END_DATE],PERIOD FROM PGRP_TRX WHERE PAY_GROUP=@PAY_GROUP AND YEAR >= @YEAR ORDER BY PERIOD";
            Cmd=Cmd.Replace("@",dbconn.ParamSyntax);
            param=new Dictionary<string,object>
            {
                { dbconn.ParamSyntax+"PAY_GROUP",obj.PAY_GROUP },
                { dbconn.ParamSyntax+"YEAR",obj.YEAR }
            };
            try
            {
                dbconn.FillTable(Cmd,dbconn.dbTrans,dt,param);
                if(!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                param=null;
            }

            return dt;
        }

        /// <summary>
        /// Returns the employee's newest progression row. TOP 1 after ordering by
        /// PAY_EFFECTIVE_DATE descending keeps the latest effective date. CAREERID descending
        /// breaks ties, so of two rows on the same date the one with the higher CAREERID is
        /// returned. An employee with no rows gives an empty table.
        /// </summary>
        public DataTable LOAD_EMP_PROS_EMP_NO_DATE(EMPPROS_OBJ obj, string CustomizeCompany, DbConnect dbconn)
        {

            DataTable dt = new DataTable();
           // Each salary column is wrapped by Query.Decrypt according to dbconn.IsEncrypt and
           // aliased back to its own name. Readers therefore find OLD_SALARY, INCREMENT_AMT and
           // NEW_SALARY under the same names whether or not encryption is on. EMPLOYMENT_TYPE is
           // selected only when CustomizeCompany equals one specific code, so other callers must
           // not expect that column in the table.
           string stringCmd =
" SELECT TOP 1 CODE, IS_DELETE,\r\n" +
Query.Decrypt("OLD_SALARY", dbconn.IsEncrypt) + " OLD_SALARY,\r\n" +
Query.Decrypt("INCREMENT_AMT", dbconn.IsEncrypt) + " INCREMENT_AMT,\r\n" +
Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + " NEW_SALARY," + 
(CustomizeCompany == "LORREVEX" ? "EMPLOYMENT_TYPE," : "") + "\r\n" +
@"  PROGRESSION_DATE,PAY_EFFECTIVE_DATE,
  COST_CENTRE, CATEGORY, COMPANYCODE, DEPARTMENT, OCCUPATION, DIVISION, SECTION, GROSS_WAGE, GRADE, JOBGRADE, CREATION_DATE 
  FROM EMP_PROS WHERE EMP_NO=@EmpNo
  ORDER BY PAY_EFFECTIVE_DATE DESC,CAREERID DESC";

            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EmpNo", obj.EMP_NO } };
            try
            {
                dbconn.FillTable(stringCmd, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null ;
            }

            return dt;
        }

        public DataTable LOAD_EMPSERV_EMP_NO(EMPLOYEE_OBJ obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Returns the employee's service rows whose PERIOD is at or after obj.PERIOD,
            // including their IDs. Rows from earlier periods are not returned.
            string stringCmd = @"SELECT EMP_NO,PERIOD,ID FROM EMPSERV WHERE EMP_NO=@EMP_NO AND PERIOD >= @PERIOD";
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMP_NO" , obj.EMP_NO },
                {   dbconn.ParamSyntax + "PERIOD" , obj.PERIOD }                
            };

            try
            {

                dbconn.FillTable(stringCmd, dbconn.dbTrans, dt, param);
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

            return dt;
        }

        public DataTable LoadEmployeeServDataByEmpNO(EMPLOYEE_OBJ obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Applies the same employee and PERIOD filter as LOAD_EMPSERV_EMP_NO, but returns
            // DEPARTMENT and COST_CENTRE instead of ID.
            string stringCmd = @"SELECT EMP_NO,PERIOD,DEPARTMENT,COST_CENTRE FROM EMPSERV WHERE EMP_NO=@EMP_NO AND PERIOD >= @PERIOD";
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMP_NO" , obj.EMP_NO },
                {   dbconn.ParamSyntax + "PERIOD" , obj.PERIOD }                
            };

            try
            {

                dbconn.FillTable(stringCmd, dbconn.dbTrans, dt, param);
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

            return dt;
        }

        public void DeleteCostCtrByID(int ID, DbConnect dbconn)
        {
            // Deletes the single COSTCTR row with this ID. An ID that matches no row changes
            // nothing and raises no error.
            string stringCmd = @"DELETE COSTCTR WHERE ID=@ID";            
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "ID", ID } };
            try
            {
                dbconn.ExecuteNonQuery(stringCmd, dbconn.dbTrans, param);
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
        public void UPDATE_EMPSERV_BYID(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            string bkCreationDate = "";
            // The value from GET_FIELD_BY_CODE is used as the name of a column to set and also as
            // the name of a parameter. An empty result means no extra column is written.
            bkCreationDate = GET_FIELD_BY_CODE(obj.CODE);
            // The salary values are not parameters. Each is passed through Query.Encrypt with
            // dbconn.IsEncrypt, and the result goes straight into the SQL text. Each OLD_ column
            // takes the same parameter as its current counterpart, so after the update both hold
            // the same incoming value. EMPLOYMENT_TYPE is written only when obj.EmploymentType is
            // non-empty, so a blank value leaves the stored type unchanged.
            string stringCmd =
@" UPDATE EMPSERV
 SET CODE=@Code,
 EMP_STATUS=@EmpStatus,
 [OLD_SALARY] = " + Query.Encrypt(obj.OLD_SALARY.ToString(), dbconn.IsEncrypt) + @",
 [INCREMENT_SALARY] = " + Query.Encrypt(obj.INCREMENT_AMT.ToString(), dbconn.IsEncrypt) + @",
 [NEW_SALARY] = " + Query.Encrypt(obj.NEW_SALARY.ToString(), dbconn.IsEncrypt) + @",
 EFFECTIVE_DATE=@EffectiveDate,
 PAYMENT_DATE=@PaymentDate,
 COST_CENTRE=@CostCentre,
 CATEGORY=@Category,
 COMPANY=@Company,
 DEPARTMENT=@Department,
 OCCUPATION=@Occupation,
 SECTION=@Section,
 DIVISION=@Division,
 GRADE=@Grade,
 JOB_GRADE=@JobGrade,
 GROSS_WAGE=@GrossWage,
 OLD_DIVISION=@Division,
 OLD_CATEGORY=@Category,
 OLD_DEPARTMENT=@Department,
 OLD_COMPANY=@Company,
 OLD_SECTION=@Section,
 OLD_COST_CENTRE=@CostCentre,
 OLD_OCCUPATION=@Occupation,
 OLD_GRADE=@Grade,
 OLD_JOBGRADE=@JobGrade,"  + (!string.IsNullOrEmpty(obj.EmploymentType) ? @"
 EMPLOYMENT_TYPE=@EMPLOYMENT_TYPE," : "") + @"
 {mycolumn}
 AGE=@Age
 WHERE ID=@ID";
            // The row to update is found by ID, which is filled from obj.CAREERID. The service row
            // must therefore share that key with the progression object.
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "ID", obj.CAREERID },
                { dbconn.ParamSyntax + "EmpNo", obj.EMP_NO  }  ,
                { dbconn.ParamSyntax + "sPeriod", obj.PERIOD }  ,
                { dbconn.ParamSyntax + "Code", obj.CODE }  ,
                { dbconn.ParamSyntax + "EmpStatus", obj.EMPSTATUS }  ,
                { dbconn.ParamSyntax + "CostCentre", obj.COSTCENTRE }  ,
                { dbconn.ParamSyntax + "Category", obj.CATEGORY}  ,
                { dbconn.ParamSyntax + "Company", obj.COMPANY }  ,
                { dbconn.ParamSyntax + "Department", obj.DEPARTMENT }  ,
                { dbconn.ParamSyntax + "Occupation", obj.OCCUPATION }  ,
                { dbconn.ParamSyntax + "Section", obj.SECTION}  ,
                { dbconn.ParamSyntax + "Division", obj.DIVISION }  ,
                {dbconn.ParamSyntax + "Grade", obj.GRADE }  ,
                {dbconn.ParamSyntax + "JobGrade", obj.JOBGRADE}  ,
                {dbconn.ParamSyntax + "GrossWage", obj.GROSSWAGE}  ,
                {dbconn.ParamSyntax + "Age", obj.AGE }  ,
                { dbconn.ParamSyntax + "EMPLOYMENT_TYPE", obj.EmploymentType }
            };
            // With a returned name X, the placeholder becomes "X=@X," and a parameter keyed on X
            // is added. With an empty name, the placeholder is removed so the SQL goes straight on
            // to AGE.
            if (bkCreationDate != string.Empty)
            {
                param.Add(dbconn.ParamSyntax + bkCreationDate, obj.CREATION_DATE);
                // This substitution must happen before the @ rewrite further down, because the
                // inserted text contains @ and also needs the provider prefix.
                stringCmd = stringCmd.Replace("{mycolumn}", bkCreationDate + "=@" + bkCreationDate + ",");
            }
            else stringCmd = stringCmd.Replace("{mycolumn}", "");

            // A DateTime left at its default value is sent as DBNull, so the column becomes NULL
            // instead of the minimum date. PaymentDate below follows the same rule with
            // PAY_EFFECTIVE_DATE.
            if (obj.PROGRESSION_DATE == default(DateTime))
                param.Add(dbconn.ParamSyntax + "EffectiveDate", DBNull.Value);
            else param.Add(dbconn.ParamSyntax + "EffectiveDate", obj.PROGRESSION_DATE);
            if (obj.PAY_EFFECTIVE_DATE == default(DateTime))
                param.Add(dbconn.ParamSyntax + "PaymentDate", DBNull.Value);
            else param.Add(dbconn.ParamSyntax + "PaymentDate", obj.PAY_EFFECTIVE_DATE);

            // This rewrite runs last so that every @ in the finished text is converted, including
            // the ones added by {mycolumn} and by the optional EMPLOYMENT_TYPE line. Moving it
            // earlier would leave those placeholders without the prefix.
            stringCmd = stringCmd.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.ExecuteNonQuery(stringCmd, dbconn.dbTrans, param);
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
