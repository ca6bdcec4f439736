/*
 * Reads and writes employee-related rows through a DbConnect, mostly on dbconn.dbTrans. Methods
 * build a SQL string and, in most of them, rewrite every @ to the connection's ParamSyntax prefix.
 * Named values go in the param dictionary, whose keys are ParamSyntax plus the column name so they
 * match the rewritten placeholders. After each call, a non-empty dbconn.ErrMsg is raised as an
 * exception. Several reads append caller-supplied filter text straight after a WHERE clause, so
 * that text must begin with a connector such as AND.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
     /// <summary>
     /// Returns the IRAS entries for obj.Period.Year that have a REPORT, limited to the employees
     /// in obj.EMPNO, with company name and a label from TYPE. The CASE maps '1' to IR8A, '2' to
     /// IR8S, '3' to A8A, '5' to A8B and '4' to HIS, and any other code gives a null IRAS column.
     /// </summary>
     public DataTable GetEIrasByYear(EIrasItems obj, DbConnect dbconn)
     {
         DataTable dt = new DataTable();

         // obj.TYPE goes into the quotes of the IN list as text, not as a parameter; {condition}
         // is filled from the employee list below.
         string sql = @" SELECT RTRIM(EMP_NO)EMP_NO,REPORT,EMAIL_AC_NO,E_PASS,EMP_NAME,[TYPE], CASE WHEN [TYPE] = '1' THEN 'IR8A' 
 WHEN [TYPE] = '2' THEN 'IR8S' 
 WHEN [TYPE] = '3' THEN 'A8A' 
 WHEN [TYPE] = '5' THEN 'A8B' 
 WHEN [TYPE] = '4' THEN 'HIS' 
 END  [IRAS],
 (SELECT CompanyName FROM Companies WHERE CompanyCode = EMPLOYEE.COMPANYCODE)CompanyName 
 FROM E_IRAS,EMPLOYEE 
 WHERE  
 EMPLOYEE.EMP_NO = E_IRAS.EMPNO  
 AND [YEAR]=@YEAR 
 AND [TYPE] IN ('" + obj.TYPE + @"') 
 AND REPORT IS NOT NULL	
 AND EMPNO  IN ({condition}) ";

         param = new Dictionary<string, object>
                         {
                             {dbconn.ParamSyntax+"YEAR",obj.Period.Year}

                         };
         // BindList is handed the param dictionary and the employee numbers, and returns the text
         // that replaces {condition}.
         string empParams = MultiCurrencyDAL.BindList(param, obj.EMPNO, "EMPNO", dbconn);

         try
         {
             sql = sql.Replace("{condition}", empParams);
             // This runs after the {condition} substitution, so any @ in the text from BindList is
             // rewritten as well.
             sql = sql.Replace("@", dbconn.ParamSyntax);

             dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
             // FillTable reports failure through ErrMsg rather than by throwing, so a non-empty
             // trimmed message becomes an exception here.
             if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                 throw new System.Exception(dbconn.ErrMsg.Trim());
         }
         catch (System.Exception e)
         {
             throw e;
         }
         finally
         {
             // param is a field shared by this class's methods; clearing it drops this call's
             // values once the query has run.
             param = null;
         }

         return dt;
     }

     /// <summary>
     /// Drops the named temporary table if OBJECT_ID finds it under tempdb, and otherwise does
     /// nothing; it returns no data.
     /// </summary>
     public void GetTempTableFromInValue(string TempTableName,DbConnect dbconn)
     {
         string sql = @" IF OBJECT_ID('tempdb.." + TempTableName + @"') IS NOT NULL 
 DROP TABLE " + TempTableName + "";
         try
         {
             
             dbconn.ExecuteNonQuery(sql, dbconn.dbTrans);
             if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                 throw new System.Exception(dbconn.ErrMsg.Trim());
         }
         catch (System.Exception e)
         {
             throw e;
         }
         finally
         {
             param = null;
         }

         
     }

     /// <summary>
     /// Because EMPLOYEE is inner-joined to COMPANIES on the company code, an employee whose code
     /// has no COMPANIES row yields an empty table.
     /// </summary>
     public DataTable GetDepartmentAndSectionByEmpNo(string EmpNo,DbConnect dbconn)
     {
         DataTable dt = new DataTable();

         string sql = @"  SELECT DEPARTMENT_CODE,SECTION_CODE,COMPANY_CODE,COMPANYNAME FROM EMPLOYEE,COMPANIES WHERE EMPLOYEE.COMPANY_CODE = COMPANIES.COMPANYCODE AND EMP_NO =@EMP_NO";

         param = new Dictionary<string, object>
                         {
                             {dbconn.ParamSyntax+"EMP_NO",EmpNo}

                         };

         try
         {            
             sql = sql.Replace("@", dbconn.ParamSyntax);

             dbconn.FillTable(sql, dbconn.dbTrans, ref dt,param);
             if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                 throw new System.Exception(dbconn.ErrMsg.Trim());
         }
         catch (System.Exception e)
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
        /// Copies the number into EMP_PROS.EMP_CODE on the row with that same EMP_NO, but only when
        /// EMP_PROS has an EMP_CODE column. A null NewEmpNo is treated as an empty string.
        /// </summary>
        public void UpdateEmpCodeWithEmpNo(string NewEmpNo,DbConnect dbconn)
        {
            // The value sits two string literals deep. O'Neil becomes O''''Neil here; the outer
            // N'...' literal reduces that to O''Neil, and the inner ''...'' literal reads it back
            // as O'Neil.
            string empNo = (NewEmpNo ?? string.Empty).Replace("'", "''''");
            // sp_executesql compiles the UPDATE only when the column check passes. Written
            // directly, a reference to a missing EMP_CODE column would fail the whole batch at
            // compile time.
            string sql = @"IF EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS 
     WHERE TABLE_NAME = 'EMP_PROS' AND COLUMN_NAME = 'EMP_CODE') 
 BEGIN 
     EXEC sp_executesql 
         N'UPDATE [dbo].[EMP_PROS] SET [EMP_CODE] =  ''" + empNo + @"'' WHERE EMP_NO = ''" + empNo + @"''' 
 END ";

            try
            {
                
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }

        public DataTable GetEmpNobyPayTypeAndTenureService(AllowMapping obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // The tenure filter sits inside the CROSS APPLY, so TOP 1 picks the newest matching
            // EMPLOYMT row by EFFECTIVE_DATE, then ID. An employee still qualifies if any row
            // matches, even when the latest row has another tenure; employees with no match are
            // dropped. cQuery is appended as extra filter text.
            string sql = @"SELECT EMPLOYEE.EMP_NO 
 FROM EMPLOYEE 
 CROSS APPLY ( 
     SELECT TOP 1 TENURE_SERV,EMP_NO 
     FROM EMPLOYMT M 
     WHERE M.EMP_NO = EMPLOYEE.EMP_NO 
 	AND M.TENURE_SERV = @TENURE_SERV 
     ORDER BY M.EFFECTIVE_DATE DESC,ID DESC 
 ) M 
 WHERE EMPLOYEE.PAY_TYPE = @PAY_TYPE AND EMPLOYEE.EMP_NO <>'' " + obj.Query.cQuery + "";

            param = new Dictionary<string, object>
                        {
                            {dbconn.ParamSyntax+"TENURE_SERV",obj.EMPTYPE},
                            {dbconn.ParamSyntax+"PAY_TYPE",obj.PAYTYPE}
                        };

            try
            {
                sql = sql.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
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
        /// Inserts a row for UserID, and OUTPUT returns that row's AUTOGENERATE value, which
        /// ExecuteScalar writes into Identity by reference. Returns 0 when the statement completes;
        /// errors reach the caller as exceptions.
        /// </summary>
        public int InsertAutoGenerateEmpNo(string UserID,ref string Identity, DbConnect dbconn)
        {
            int iRet = 0;

            string sql = @"INSERT INTO EMPNO_GENERATOR 
 (USERID) OUTPUT Inserted.AUTOGENERATE
 Values 
(@USERID)";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
                        {
                            {dbconn.ParamSyntax+"USERID",UserID}
                        };

            try
            {

                dbconn.ExecuteScalar(sql, dbconn.dbTrans,ref Identity,param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());             
            }
           
            catch (System.Exception e)
            {
                iRet = 1;
                throw e;
                
            }
            finally
            {
                param = null;
            }

            return iRet;
        }

        /// <summary>
        /// Both USERID and AUTOGENERATE must match, so passing the same UserID and the Identity
        /// from InsertAutoGenerateEmpNo deletes only that generator row.
        /// </summary>
        public void DeleteAutoGenerateEmpNo(string UserID,string EMP_NO,DbConnect dbconn)
        {
            string sql = "DELETE FROM EMPNO_GENERATOR WHERE USERID=@USERID AND AUTOGENERATE=@AUTOGENERATE";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
                        {
                            {dbconn.ParamSyntax+"USERID",UserID},
                            {dbconn.ParamSyntax+"AUTOGENERATE",EMP_NO}
                        };

            try
            {

                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans,param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }

            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        public DataTable GetNationalIDEmployee(string AllQuery, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // AllQuery is appended after the WHERE, and the @ rewrite below covers it too, but no
            // parameters are passed to FillTable.
            string sql = "SELECT EMP_NO,EMP_NAME,NEW_IC FROM EMPLOYEE WHERE EMP_NO <> '' " + AllQuery + "";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sql,false, ref  dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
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
        /// Same columns as GetNationalIDEmployee, filtered by obj.Query.XQuery, run on
        /// dbconn.dbTrans with no parameters.
        /// </summary>
        public DataTable GeEmployeeInfoForStaffDisCount(FilterBy obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = "SELECT EMP_NO,EMP_NAME,NEW_IC FROM EMPLOYEE WHERE EMP_NO <> ''" + obj.Query.XQuery + "";

            try
            {
                sql = sql.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sql, dbconn.dbTrans, dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
            {
                throw e;
            }

            return dt;
        }

        public void UpdateSupervisorCodeByEmpNo(string SupervisorCode,string EmpNo, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPLOYEE
 SET    [SUPERVISOR_CODE] = @SUPERVISOR_CODE
 WHERE  [EMP_NO] = @EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
                            {
                              {dbconn.ParamSyntax+"SUPERVISOR_CODE",SupervisorCode},  
                            {dbconn.ParamSyntax+"EMP_NO",     EmpNo}
                            };

            try
            {
               
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
                
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// The @ rewrite is not applied and no parameters are passed, so obj.AccessQuery is sent
        /// exactly as given. RTRIM strips trailing spaces from all three columns.
        /// </summary>
        public DataTable LoadEmpNoNameAndEPass(Query obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = "SELECT RTRIM(EMP_NO)EMP_NO,RTRIM(EMP_NAME)EMP_NAME,RTRIM(E_PASS)E_PASS FROM EMPLOYEE WHERE EMP_NO<>'' " + obj.AccessQuery + "";

            try
            {
               

                dbconn.FillTable(sql, dbconn.dbTrans, dt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());                
            }
            catch (System.Exception e)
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
        /// Sets E_PASS, BATCH_NO and EMAIL_AC_NO for employee.No. A null employee.Address throws
        /// while the parameters are built, before any SQL runs.
        /// </summary>
        public void UpdateEmployeeForOtheFieldsByEmpNo(Employee employee, DbConnect dbconn)
        {
            string sql = @"
 UPDATE EMPLOYEE
 SET    [E_PASS] = @E_PASS,
 [BATCH_NO]=@BATCH_NO, 
 [EMAIL_AC_NO] = @EMAIL_AC_NO 
 WHERE  EMP_NO = @EMP_NO ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
                            {
                              {dbconn.ParamSyntax+"E_PASS",employee.EPass},
                              {dbconn.ParamSyntax+"BATCH_NO",employee.BatchNo},
                              {dbconn.ParamSyntax+"EMAIL_AC_NO",employee.Address.Email},
                              {dbconn.ParamSyntax+"EMP_NO",     employee.No}
                            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Also writes the employer CPF reference, pay type code, semi-month flag, mid-month
        /// percent and work group. PayType, Progression and Address must all be non-null for the
        /// dictionary to build.
        /// </summary>
        public void UpdateEmployeeForOtheFieldsByEmpNoLorrevex(Employee obj, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPLOYEE
 SET [EMPLOYER_CPF_REF] = @EMPLOYER_CPF_REF,PAY_TYPE=@PAY_TYPE,IS_SEMI_MTH=@IS_SEMI_MTH, MID_MTH_PERCENT=@MID_MTH_PERCENT,WORKGROUP=@WORKGROUP, 
  E_PASS=@E_PASS,BATCH_NO=@BATCH_NO,EMAIL_AC_NO=@EMAIL_AC_NO 
   WHERE  [EMP_NO] = @EMP_NO ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
                            {
                              {dbconn.ParamSyntax+"EMPLOYER_CPF_REF",obj.Employer_cpf_ref},
                              {dbconn.ParamSyntax+"PAY_TYPE",     obj.PayType.Code},
                              {dbconn.ParamSyntax+"IS_SEMI_MTH",      obj.Is_semi_month},
                              {dbconn.ParamSyntax+"MID_MTH_PERCENT",     obj.MidMonthPercent},
                              {dbconn.ParamSyntax+"EMP_NO",     obj.No},
                              {dbconn.ParamSyntax+"WORKGROUP",  obj.Progression.WorkGroup},
                              {dbconn.ParamSyntax+"E_PASS",    obj.EPass},
                              {dbconn.ParamSyntax+"BATCH_NO",   obj.BatchNo},
                              {dbconn.ParamSyntax+"EMAIL_AC_NO",obj.Address.Email}
                            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new System.Exception(dbconn.ErrMsg.Trim());
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
    }
}
