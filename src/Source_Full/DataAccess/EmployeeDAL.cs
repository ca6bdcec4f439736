/*
 * Runs the payroll data layer's employee-table SQL: one statutory-field update, deletes from the
 * employee table and two code tables, counts, existence and date lookups, and DataTable loads for
 * company lists and grouped chart data. Most methods write their SQL with '@' markers, then
 * replace every '@' with the connection's ParamSyntax. They fill the shared param field with keys
 * built from that same prefix, so the names in the SQL and in the dictionary match. After most
 * calls, a non-empty dbconn.ErrMsg is turned into an exception. Text from Query objects is
 * appended to the SQL as it stands, not bound as parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// Writes the work-pass, levy, refund-code, tax and fund account, and dependent-child
        /// columns of the EMPLOYEE row whose EMP_NO equals obj.No. Unset values are written as
        /// NULL: a zero work-permit duration or a DateTime.MinValue date goes in as DBNull.Value
        /// instead of the value itself.
        /// </summary>
        public void UpdateEmployeeFromStatutoryRequirement(Employee obj, DbConnect dbconn)
        {
            // Every @name here needs a matching key in param, or the command fails. The 23 markers
            // are covered by 14 keys set in the initializer and 9 keys added by the conditional
            // blocks below, so a new column needs both a marker and a key.
            string strsql = " UPDATE EMPLOYEE\r\n" +
                " SET    [FUND_LEVY] = @FUND_LEVY, \r\n" +
                " [FWL1TOFWL2]=@FWL1TOFWL2,\r\n" +
                " [FWLCHGDATE]=@FWLCHGDATE,\r\n" +
                " [NEW_IC] = @NEW_IC,\r\n" +
                " [EMP_PASS_AC_NO] = @EMP_PASS_AC_NO, \r\n" +
                " [WP_TYPE] = @WP_TYPE, \r\n" +
                " [EP_TYPE] = @EP_TYPE, \r\n" +
                " [NTL_DATE] = @NTL_DATE, \r\n" +
                " [EMP_PASS_ISSUE_DATE] = @EMP_PASS_ISSUE_DATE, \r\n" +
                " [EMP_PASS_EXPIRY] = @EMP_PASS_EXPIRY, \r\n" +
                " [EMP_PASS_CANCEL] = @EMP_PASS_CANCEL, \r\n" +
                " [PR_APPROVE_DATE] = @PR_APPROVE_DATE, \r\n" +
                " [FWL_TO_PR_DATE] = @FWL_TO_PR_DATE, \r\n" +
                " [FWL_TO_EP_DATE] = @FWL_TO_EP_DATE, \r\n" +
                " [WORKPERMIT_DURATION] = @WORKPERMIT_DURATION, \r\n" +
                " [RENEWAL] = @RENEWAL, \r\n" +
                " [RFUND_CODE1] = @RFUND_CODE1, \r\n" +
                " [RFUND_CODE2] = @RFUND_CODE2, \r\n" +
                " [INCOME_TAX_AC_NO] = @INCOME_TAX_AC_NO, \r\n" +
                " [FUND_AC_NO] = @FUND_AC_NO, \r\n" +
                " [EMPLOYER_CPF_REF] = @EMPLOYER_CPF_REF, \r\n" +
                " [DEPENDENT_CHILD]=@DEPENDENT_CHILD \r\n" +
                " WHERE  [EMP_NO] = @EMP_NO ";

            // Every '@' in the text is replaced, so the statement must not contain '@' anywhere
            // except in parameter markers.
            strsql = strsql.Replace("@", dbconn.ParamSyntax);

            // The keys carry the same ParamSyntax prefix that just replaced '@', so they line up
            // with the rewritten markers. FWL1TOFWL2 takes obj.Old_fund, and the WHERE key EMP_NO
            // takes obj.No.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "NEW_IC" ,obj.Nric},
                {dbconn.ParamSyntax + "FWL1TOFWL2" , obj.Old_fund},
                {dbconn.ParamSyntax + "FUND_LEVY" , obj.Fund_levy},
                {dbconn.ParamSyntax + "EMP_PASS_AC_NO" , obj.Emp_pass_ac_no},
                {dbconn.ParamSyntax + "WP_TYPE" , obj.Wptype},
                {dbconn.ParamSyntax + "EP_TYPE" , obj.Eptype},
                {dbconn.ParamSyntax + "RENEWAL" , obj.Renewal},
                {dbconn.ParamSyntax + "RFUND_CODE1" , obj.Refund_code1},
                {dbconn.ParamSyntax + "RFUND_CODE2" , obj.Refund_code2},
                {dbconn.ParamSyntax + "INCOME_TAX_AC_NO" , obj.Income_tax_ac_no},
                {dbconn.ParamSyntax + "FUND_AC_NO" , obj.Fund_acc_no},
                {dbconn.ParamSyntax + "EMPLOYER_CPF_REF" , obj.Employer_cpf_ref},
                {dbconn.ParamSyntax + "DEPENDENT_CHILD" , obj.Dependent_child},
                {dbconn.ParamSyntax + "EMP_NO" , obj.No}
            };


            // A duration of 0 counts as "not set" and stores NULL. Any other value, including a
            // negative one, is written unchanged.
            if (obj.Workpermit_duration == 0)
            {
                param.Add(dbconn.ParamSyntax + "WORKPERMIT_DURATION", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "WORKPERMIT_DURATION", obj.Workpermit_duration);
            }

            // DateTime.MinValue is the default of an unassigned DateTime, so it marks an empty
            // date and becomes NULL. The next seven date blocks follow the same rule.
            if (obj.Ntl_date == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "NTL_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "NTL_DATE", Convert.ToDateTime(obj.Ntl_date));
            }

            if (obj.Emp_pass_issue_date == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "EMP_PASS_ISSUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EMP_PASS_ISSUE_DATE", Convert.ToDateTime(obj.Emp_pass_issue_date));
            }

            if (obj.Emp_pass_expiry == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "EMP_PASS_EXPIRY", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EMP_PASS_EXPIRY", Convert.ToDateTime(obj.Emp_pass_expiry));
            }

            if (obj.Emp_pass_cancel == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "EMP_PASS_CANCEL", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EMP_PASS_CANCEL", Convert.ToDateTime(obj.Emp_pass_cancel));
            }

            if (obj.Pr_approve_date == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "PR_APPROVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "PR_APPROVE_DATE", Convert.ToDateTime(obj.Pr_approve_date));
            }

            if (obj.Fwl_to_pr_date == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "FWL_TO_PR_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "FWL_TO_PR_DATE", Convert.ToDateTime(obj.Fwl_to_pr_date));
            }

            if (obj.Fwl_to_ep_date == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "FWL_TO_EP_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "FWL_TO_EP_DATE", Convert.ToDateTime(obj.Fwl_to_ep_date));
            }

            // The FWLCHGDATE column is filled from obj.Fund_Cancellation. The property and column
            // names differ, so match them by this key.
            if (obj.Fund_Cancellation == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "FWLCHGDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "FWLCHGDATE", Convert.ToDateTime(obj.Fund_Cancellation));
            }

            try
            {

                // Passing dbconn.dbTrans runs the update on whatever transaction the connection
                // currently holds.
                dbconn.ExecuteNonQuery(strsql, dbconn.dbTrans, param);
                // Failures from the connection are read from ErrMsg after the call. A non-empty
                // trimmed message is raised as an exception, so callers see the failure even if
                // ExecuteNonQuery itself returned normally.
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                
                // Clears the shared param field once the statement has run, whether it succeeded
                // or threw.
                param = null;
            }

        }

        /// <summary>
        /// Deletes the rows for employee.No from the table and key column named in
        /// employee.TableDetail, so one method serves whichever table the caller's TableDetail
        /// points to. Failures propagate as exceptions, so a value that is returned is 0.
        /// </summary>
        public int DeleteEmployee(Employee employee, DbConnect dbconn)
        {
            int result = 0;
            // Table and column names cannot be bound as parameters, so they are placed between
            // brackets in the text. Only the employee number is a parameter.
            string strsql = "DELETE [" + employee.TableDetail.TDTableName + "] WHERE [" + employee.TableDetail.TDColumnName + "] = @EMP_NO";
            strsql = strsql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMP_NO" ,employee.No}
            };

            try
            {

                dbconn.ExecuteNonQuery(strsql, dbconn.dbTrans,param);
                // Turns a non-empty connection error message into an exception after the delete,
                // using the same check as the other methods.
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                result = 1;
                throw exc;
                
            }
            finally
            {
                
                param = null;
            }
            return result;
        }

        /// <summary>
        /// Removes the SL_CODE row whose CODE equals the employee number and whose CATEGORY is
        /// 'MEM'. The T-SQL IF EXISTS test against INFORMATION_SCHEMA.TABLES skips the DELETE when
        /// no SL_CODE table exists, so a missing table is not an error. The method returns 0 when
        /// no exception is raised.
        /// </summary>
        public int DeleteCategoryMEM(Employee employee, DbConnect dbconn)
        {
            int result = 0;
            // The '@' replacement on the next line touches only @EMP_NO, because the literals
            // 'SL_CODE' and 'MEM' contain no '@'.
            string strsql = "IF EXISTS (SELECT NULL FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'SL_CODE') \r\n" +
                            " DELETE SL_CODE WHERE CODE =  @EMP_NO AND CATEGORY = 'MEM'";
            strsql = strsql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMP_NO" ,employee.No}
            };

            try
            {

                dbconn.ExecuteNonQuery(strsql, dbconn.dbTrans, param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                result = 1;
                throw exc;
            }
            finally
            {

                param = null;
            }
            return result;
            
        }

        /// <summary>
        /// Removes the CODE row whose [DESC] equals the employee number, with CATEGORY 'ESO' and
        /// CODE 'SOLUTION'. The DELETE runs only when a table named CODE exists. DESC is bracketed
        /// because it is a reserved word in SQL.
        /// </summary>
        public int DeleteCategoryESO(Employee employee, DbConnect dbconn)
        {
            int result = 0;
            string strsql = "IF EXISTS (SELECT NULL FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'CODE') \r\n" +
                            " DELETE CODE WHERE [DESC] =  @EMP_NO  AND CATEGORY = 'ESO' AND CODE = 'SOLUTION' ";
            strsql = strsql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMP_NO" ,employee.No}
            };

            try
            {

                dbconn.ExecuteNonQuery(strsql, dbconn.dbTrans, param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                result = 1;
                throw exc;
            }
            finally
            {

                param = null;
            }
            return result;
            
        }

        /// <summary>
        /// Returns how many EMPLOYEE rows carry company.Code in CompanyCode. The count is 0 when
        /// none match.
        /// </summary>
        public int CompanyCodeCount(Company company, DbConnect dbconn)
        {
            int result=0;
            string strsql = "Select Count(*) From EMPLOYEE where CompanyCode=@CompanyCode";
           
            strsql = strsql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "CompanyCode" ,company.Code}
            };

            try
            {

                // ExecuteScalar writes the first column of the first row into result through the
                // ref argument. That is how the count reaches the return value.
                dbconn.ExecuteScalar(strsql, dbconn.dbTrans,ref result, param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {

                param = null;
            }
            return result;
        }

        /// <summary>
        /// Counts distinct employees who were hired on or before dates[0] and were still active
        /// then. An employee counts as active when the termination date is NULL, on or after
        /// dates[0], or after dates[1]. Rows are further limited by the UQuery and XQuery text, by
        /// APY_MSG, by the occupation CODE category, and optionally by fund levy codes. The dates
        /// list needs at least two entries, or indexing dates[1] throws.
        /// </summary>
        public int GetRowCountbyDatesandCodeandQueryandFundlevys(List<DateTime> dates, Code code, Query query, List<FundLevy> fundlevys, DbConnect dbconn)
        {
            var result = new DataTable();
            var cond="";
            int count = 0;
            // isnull(TERMINATION_DATE, 0) = 0 makes a NULL termination date count as "not
            // terminated". The LEFT JOIN to CODE is effectively narrowed by the later
            // CODE.category test, because rows with no CODE match have a NULL category and fail
            // that test. {Condition} is a placeholder filled after the levy loop.
            var strsql = "Select COUNT(distinct EMP_NO)  from EMPLOYEE left join CODE on Occupation_Code=CODE.Code Where  "+
                " ((isnull(TERMINATION_DATE ,0) = 0) "+ 
                " or  (  TERMINATION_DATE >=  @DateAt) "+
                " or  ( TERMINATION_DATE >  @Date2) "+
                " ) and HIRED_DATE <= @DateAt AND Employee.EMP_NO<> '' " + query.UQuery + query.XQuery +
                " and APY_MSG = @APY_MSG and CODE.category=@Category {Condition} ";

            // Keys are added with the ParamSyntax prefix now, but the SQL markers are rewritten
            // only after {Condition} has been replaced below.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "DateAt" ,dates[0]},
                {dbconn.ParamSyntax + "Date2" , dates[1]},
                {dbconn.ParamSyntax + "APY_MSG" , code.ApyMsg},
                {dbconn.ParamSyntax + "Category" , code.Category.Code}
            };
            

            try
            {
                // Builds an OR group over the levy codes. For two levies the result is " and
                // (EMPLOYEE.FUND_LEVY=@FUND_LEVY0 OR EMPLOYEE.FUND_LEVY=@FUND_LEVY1 ) ", with one
                // numbered parameter per code. For an empty list cond stays "", and no levy filter
                // applies.
                for (var i = 0; i < fundlevys.Count; i++)
                {
                    if (i == 0)
                    {
                        cond = " and (";
                    }
                    cond += "EMPLOYEE.FUND_LEVY=@FUND_LEVY" + i;
                    if (fundlevys.Count == i + 1)
                    {
                        cond += " ) ";
                    }
                    else
                    {
                        cond += " OR ";
                    }
                    param.Add(dbconn.ParamSyntax + "FUND_LEVY" + i, fundlevys[i].Code);
                }
                // The condition is inserted before the '@' replacement, so the generated
                // @FUND_LEVYn markers are rewritten along with the fixed ones. Reversing these two
                // lines would leave those markers unconverted.
                strsql = strsql.Replace("{Condition}", cond);
                strsql = strsql.Replace("@", dbconn.ParamSyntax);
                dbconn.ExecuteScalar(strsql, dbconn.dbTrans, ref count, param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                
                param = null;
            }
            return count;
            
        }

        /// <summary>
        /// Checks whether QueryParamTRX, appended to a plain EMPLOYEE select, can be run. The
        /// method returns FillTable's result, and any exception becomes false. The loaded rows are
        /// discarded, and ErrMsg is not consulted here.
        /// </summary>
        public bool VerifySQL(Query query, DbConnect DbConn)
        {
            bool result = false;
            var tmpTable = new DataTable();
            try
            {
                result = DbConn.FillTable("SELECT * FROM EMPLOYEE WHERE EMP_NO <> '' "+query.QueryParamTRX, DbConn.dbTrans, tmpTable);
                
            }
            catch
            {
                result = false;
            }
            return result;
            
        }

        /// <summary>
        /// Returns true when the employee has no LAST_PAYMENT_DATE, or when it is later than the
        /// START_DATE of the PGRP_TRX row for this period and the employee's pay group. The rows
        /// are loaded into the connection's dataset under the name "LPTable", and only the row
        /// count is used.
        /// </summary>
        public bool GetLastPaymentDatebyFilter(Employee employee, Period period, DbConnect dbconn)
        {
            // The START_DATE subquery is compared with '>', so SQL Server raises an error if more
            // than one PGRP_TRX row matches the same period and pay group.
            string strsql = "select * from EMPLOYEE A where EMP_NO=@EmpNo and  (LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=A.PAY_GROUP))";
            strsql = strsql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EmpNo" ,employee.No},
                {dbconn.ParamSyntax + "Period" , period.Value}
            };

            try
            {

                dbconn.OpenTable(strsql, false, "LPTable", param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
                // Reads the table from dbconn.dbDataSet by the name given to OpenTable above. The
                // two names must stay the same.
                return dbconn.dbDataSet.Tables["LPTable"].Rows.Count > 0;
                
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                param = null;
            }

        }

        /// <summary>
        /// Runs the SalaryReconsilation_Select stored procedure, filling the returned table, and
        /// then drops the table named TEMP. period[1] is passed as the last period and period[0] as
        /// the current one, so the list needs at least two entries in that order. The wage, W, U
        /// and X query strings are passed as parameters instead of being appended to SQL.
        /// </summary>
        public DataTable OpenSalaryReconciliation(List<Period> period, Query query, DbConnect dbconn)
        {
            var table = new DataTable();
            
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "sLastPeriod" ,period[1].Value},
                {dbconn.ParamSyntax + "sCurrentPeriod" , period[0].Value},
                {dbconn.ParamSyntax + "HideWage" , query.WageQuery},
                {dbconn.ParamSyntax + "WQuery" , query.WQuery},
                {dbconn.ParamSyntax + "UQUERY" , query.UQuery},
                {dbconn.ParamSyntax + "XQUERY" , query.XQuery}
            };
            try
            {

                // No '@' replacement is needed here, because there is no SQL text; only the
                // dictionary keys carry the prefix.
                bool result = dbconn.ExecuteStoredProcedure("SalaryReconsilation_Select", table, param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
                // The DROP runs only after the procedure's rows are already in table, so the
                // returned data does not depend on TEMP. Any error from the DROP still throws and
                // discards that table.
                string sql = "DROP TABLE TEMP";
                result = dbconn.ExecuteNonQuery(sql, dbconn.dbTrans);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
                
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {

                param = null;
            }
            return table;
            
        }

        /// <summary>
        /// Returns the employee's PAY_GROUP as a string, read through ExecuteScalar's ref argument.
        /// The result starts as "".
        /// </summary>
        public string LoadPayGroupbyEmpNo(Employee employee, DbConnect dbconn)
        {
            string result="";
            string strsql = "select PAY_GROUP from EMPLOYEE  where EMP_NO=@EmpNo";
            strsql = strsql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EmpNo" ,employee.No}
            };


            try
            {
                
                dbconn.ExecuteScalar(strsql, dbconn.dbTrans, ref result, param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
               
                param = null;
            }
            return result;
        }

        /// <summary>
        /// Returns HIRED_DATE as a string only when it falls inside the START_DATE to END_DATE
        /// window of the employee's pay group for the period. BETWEEN includes both ends. A
        /// non-empty result therefore marks a hire within that period.
        /// </summary>
        public string GetNewHiredDatebyFilter(Employee employee, Period period, DbConnect dbconn)
        {
            string result="";
            // Both subqueries use the same @Period marker, and one dictionary key serves both
            // occurrences once they are rewritten.
            string strsql = "select HIRED_DATE from EMPLOYEE A where A.EMP_NO=@EmpNo and A.HIRED_DATE between (select START_DATE from PGRP_TRX B where PERIOD=@Period and A.PAY_GROUP = B.PAY_GROUP) and (select END_DATE from  PGRP_TRX C where PERIOD=@Period and A.PAY_GROUP = C.PAY_GROUP)";
            strsql = strsql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EmpNo" ,employee.No},
                {dbconn.ParamSyntax + "Period" , period.Value}
            };

            try
            {
                
                dbconn.ExecuteScalar(strsql, dbconn.dbTrans, ref result, param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {

                param = null;
            }
            return result;
        }

        /// <summary>
        /// Applies the same pay-group period window to TERMINATION_DATE. It returns "" when no row
        /// matches, and otherwise returns the date formatted by ToShortDateString, which follows
        /// the current culture. A NULL termination date never satisfies BETWEEN, so a returned row
        /// always holds a date.
        /// </summary>
        public string GetResignDatebyFilter(Employee employee, Period period, DbConnect dbconn)
        {
            string strsql = "select TERMINATION_DATE from EMPLOYEE A where A.EMP_NO=@EmpNo and A.TERMINATION_DATE between (select START_DATE from PGRP_TRX B where PERIOD=@Period and A.PAY_GROUP = B.PAY_GROUP) and (select END_DATE from PGRP_TRX C where PERIOD=@Period and A.PAY_GROUP = C.PAY_GROUP)";
            strsql = strsql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EmpNo" ,employee.No},
                {dbconn.ParamSyntax + "Period" , period.Value}
            };

            try
            {

                // The result goes into the dataset table "DesignTemp", which the next lines read
                // back by the same name.
                dbconn.OpenTable(strsql, false, "DesignTemp", param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
                if (dbconn.dbDataSet.Tables["DesignTemp"].Rows.Count == 0)
                    return "";
                DataRow drRow = dbconn.dbDataSet.Tables["DesignTemp"].Rows[0];
                return Convert.ToDateTime(drRow["TERMINATION_DATE"]).ToShortDateString();
               
            }
            catch (Exception exc)
            {
                throw exc ;
            }
            finally
            {

                param = null;
            }
        }

        /// <summary>
        /// Builds a filter fragment " AND EMPLOYEE.&lt;column&gt; NOT IN ('...')". The column name
        /// comes from GetFieldNamebyCode(category.Code). The list is code.Value with its last three
        /// characters removed. For example, "A','B','" (8 characters) becomes "A','B" and yields
        /// NOT IN ('A','B'). A Value shorter than three characters makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string GenerateSubQueryFromAdHocQueryExclude( Category category,  Code code)
        {
            string result = code.Value;
            result = result.Substring(0, result.Length - 3);
            result = " AND EMPLOYEE." + GetFieldNamebyCode(category.Code) + " NOT IN ('" + result + "')";
            return result;
        }

        /// <summary>
        /// The inclusive counterpart: it trims code.Value in the same way and produces " AND
        /// EMPLOYEE.&lt;column&gt; IN ('...')".
        /// </summary>
        public string GenerateSubQueryFromAdHocQueryInclude( Category category,  Code code)
        {
            string result = code.Value;
            result = result.Substring(0, result.Length - 3);

            result = " AND EMPLOYEE." + GetFieldNamebyCode(category.Code) + " IN ('" + result + "')";
            return result;
        }

        /// <summary>
        /// Loads Employer_CPF_REF, ID and EMP_NO for each employee of the company. Unlike most
        /// methods here, it leaves param set after returning.
        /// </summary>
        public DataTable LoadCPFREFbyCompanyCode(Company company, DbConnect dbconn)
        {
            var table = new DataTable();
            string strsql = "Select Employer_CPF_REF,ID,EMP_NO From EMPLOYEE where CompanyCode=@CompanyCode";
            strsql = strsql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "CompanyCode" ,company.Code}
            };
            try
            {
                // FillTable adds the rows to the caller-visible table created above, and that same
                // object is returned.
                dbconn.FillTable(strsql, dbconn.dbTrans,table, param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
                
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return table;
        }

        /// <summary>
        /// Lists each distinct company code and name among the employees matched by XQuery. The
        /// INNER JOIN drops employees whose CompanyCode has no Companies row.
        /// </summary>
        public DataTable LoadUniqueCompanybyXQuery( Query query, DbConnect dbconn)
        {

            var table = new DataTable();
            // XQuery is appended directly after the EMP_NO <> '' test, so it must begin with its
            // own connective such as AND.
            string strsql = "select distinct EMPLOYEE.COMPANYCODE,CompanyName From EMPLOYEE inner join Companies on Companies.CompanyCode=EMPLOYEE.CompanyCode where EMP_NO<>'' " + query.XQuery;
            try
            {
                dbconn.FillTable(strsql, dbconn.dbTrans,table);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());

            }
            catch (Exception exc)
            {
                throw exc;
            }

            return table;
        }

        /// <summary>
        /// Same as the XQuery version, but appends XQuery followed by UQuery. Both strings must
        /// begin with their own connective.
        /// </summary>
        public DataTable LoadUniqueCompanybyUXQuery( Query query, DbConnect dbconn)
        {
            var table = new DataTable();
            string strsql = "select distinct EMPLOYEE.COMPANYCODE,CompanyName From EMPLOYEE inner join Companies on Companies.CompanyCode=EMPLOYEE.CompanyCode where EMP_NO<>'' " + query.XQuery + query.UQuery;
            try
            {
                
                dbconn.FillTable(strsql, dbconn.dbTrans, table);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return table;
        }

        /// <summary>
        /// Loads employee number and company code pairs for the employees matched by XQuery. Blank
        /// EMP_NO rows are excluded.
        /// </summary>
        public DataTable LoadEmployeeCodeandCompanybyXQuery(Query query, DbConnect dbconn)
        {
            var table = new DataTable();
            string strsql = "Select Emp_No,CompanyCode From EMPLOYEE where EMP_NO <> '' " + query.XQuery;
            try
            {
                
                dbconn.FillTable(strsql, dbconn.dbTrans, table);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return table;
        }

        /// <summary>
        /// Same pairs, but filtered by UQuery followed by XQuery. The order of the two fragments
        /// differs from LoadUniqueCompanybyUXQuery.
        /// </summary>
        public DataTable LoadEmployeeCodeandCompanybyUXQuery(Query query, DbConnect dbconn)
        {
            var table = new DataTable();
            string strsql = "Select Emp_No,CompanyCode From EMPLOYEE where EMP_NO <> '' " + query.UQuery + query.XQuery;
            try
            {
                
                dbconn.FillTable(strsql, dbconn.dbTrans, table);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return table;
        }

        /// <summary>
        /// Produces chart rows (ITEM, AMT): employee counts grouped by CODE description. The
        /// employee column to group on is derived from GroupBy.SearchType. Rows are limited to
        /// those whose ReportType date column lies between PeriodFrom.StartDate and
        /// PeriodTo.EndDate, and whose grouped value is one of the comma-separated SearchParam
        /// values.
        /// </summary>
        public DataTable LoadCodeDescriptionandSumRowbyGraphicGroupUXQuery( Query query,  GraphicGroup graphicgroup, DbConnect dbconn)
        {
            var table = new DataTable();
            // The column name comes from RemoveAllKeyValue(SearchType), while the @Category
            // parameter below receives the unstripped SearchType.
            string wageQuery = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(graphicgroup.GroupBy.SearchType));
            string cond = "";
            string[] searchparam = graphicgroup.GroupBy.SearchParam.Split(',');
            // Overwrites ReportType on the caller's GraphicGroup with the stripped value, so the
            // caller sees the change after the call. The stripped value is also placed directly
            // into the SQL as a column name.
            graphicgroup.ReportType = MiscDAL.RemoveAllKeyValue(graphicgroup.ReportType);

            if (graphicgroup.ReportType == "LAST_PAYMENT_DATE")
            {
                // For LAST_PAYMENT_DATE, rows also count when the date is NULL, equals the literal
                // '01/01/1900', or falls in the year of @periodfrom or later. This widens the
                // BETWEEN range; it does not narrow it.
                cond = " OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900' OR year(@periodfrom)<=YEAR(LAST_PAYMENT_DATE) ";
            }
            // Query text and the "and {Condition}" part are joined without a space, so XQuery (or
            // UQuery when XQuery is empty) must end in a way that keeps the SQL valid.
            string strsql = "select RTRIM([DESC]) ITEM, count(*)AMT from EMPLOYEE left join CODE on CODE.Code=EMPLOYEE." + wageQuery +
                            " and CODE.Category=@Category where (" + graphicgroup.ReportType +
                            " between @periodfrom and @periodto " + cond + ") " + query.UQuery +
                            query.XQuery + "and {Condition}  group by [DESC]";

            string condtemp = "";

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "periodfrom" ,graphicgroup.PeriodFrom.StartDate},
                {dbconn.ParamSyntax + "Category" , graphicgroup.GroupBy.SearchType},
                {dbconn.ParamSyntax + "periodto" , graphicgroup.PeriodTo.EndDate}
            };

            try
            {

                // Split(',') always returns at least one element, so the group is never empty. An
                // empty SearchParam gives one "" value and compares the column with ''. For "A,B"
                // on a column X, the loop builds "(EMPLOYEE.X=@X0 OR EMPLOYEE.X=@X1 ) " and adds
                // X0 = "A" and X1 = "B".
                for (int i = 0; i < searchparam.Length; i++)
                {
                    if (i == 0)
                    {
                        condtemp = "(";
                    }
                    condtemp += "EMPLOYEE." + wageQuery + "=@" + wageQuery + i;
                    if (searchparam.Length == i + 1)
                    {
                        condtemp += " ) ";
                    }
                    else
                    {
                        condtemp += " OR ";
                    }
                    param.Add(dbconn.ParamSyntax + wageQuery + i, searchparam[i]);
                }
                strsql = strsql.Replace("{Condition}", condtemp);
                // Runs after {Condition} is filled, so the generated markers and the @periodfrom
                // inside the LAST_PAYMENT_DATE clause are rewritten with the rest.
                strsql = strsql.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(strsql, dbconn.dbTrans, table, param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {

                param = null;
            }

            return table;


        }

        /// <summary>
        /// Same chart query, but grouped and labelled by CompanyName through a LEFT JOIN to
        /// Companies. SearchType still selects the employee column that SearchParam filters, and it
        /// also has the side effect of overwriting graphicgroup.ReportType. No Category parameter
        /// is bound here.
        /// </summary>
        public DataTable LoadCompanyNameandSumRowbyGraohpicGroupandUXQuery(Query query, GraphicGroup graphicgroup, DbConnect dbconn)
        {
            var table = new DataTable();
            string wageQuery = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(graphicgroup.GroupBy.SearchType));
            string cond = "";
            string[] searchparam = graphicgroup.GroupBy.SearchParam.Split(',');

            graphicgroup.ReportType = MiscDAL.RemoveAllKeyValue(graphicgroup.ReportType);

            if (graphicgroup.ReportType == "LAST_PAYMENT_DATE")
            {
                cond = " OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900' OR year(@periodfrom)<=YEAR(LAST_PAYMENT_DATE) ";
            }
            string strsql = "select RTRIM([CompanyName]) ITEM, count(*)AMT from EMPLOYEE left join Companies on Companies.CompanyCode=EMPLOYEE.Company_Code " +
                            " where (" + graphicgroup.ReportType + " between @periodfrom and @periodto " + cond + ") " + query.UQuery +
                            query.XQuery + "and {Condition}  group by [CompanyName]";
            string condtemp = "";

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "periodfrom" ,graphicgroup.PeriodFrom.StartDate},
                {dbconn.ParamSyntax + "periodto" , graphicgroup.PeriodTo.EndDate}
            };
            try
            {

                // Builds the same numbered OR group as the code-description version. For example,
                // "A,B" on column X gives two markers, @X0 and @X1.
                for (int i = 0; i < searchparam.Length; i++)
                {
                    if (i == 0)
                    {
                        condtemp = "(";
                    }
                    condtemp += "EMPLOYEE." + wageQuery + "=@" + wageQuery + i;
                    if (searchparam.Length == i + 1)
                    {
                        condtemp += " ) ";
                    }
                    else
                    {
                        condtemp += " OR ";
                    }
                    param.Add(dbconn.ParamSyntax + wageQuery + i, searchparam[i]);
                }
                // The condition goes in before the '@' replacement so that its markers are
                // converted too.
                strsql = strsql.Replace("{Condition}", condtemp);
                strsql = strsql.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(strsql, dbconn.dbTrans, table, param);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {

                param = null;
            }

            return table;
        }
    }
}
