/*
 * Builds and runs SQL aggregate queries for payroll reporting over one period: counts of employees
 * or of their Family rows, and sums of gross wage, for three groups of employees. The groups are
 * those whose last payment date falls inside their pay group's period dates, those hired in the
 * period, and those with an 'INCR' progression in the period, each optionally split by whether the
 * employee has Family rows. Every Load method follows the same sequence: compose a base statement,
 * append the caller's Query fragments and WageQuery clause, swap '@' for the connection's
 * parameter prefix, fill the param field, run ExecuteScalar inside the caller's transaction, and
 * turn a non-empty ErrMsg into an exception that rolls that transaction back. UpdateStopPayment
 * and GetStopPayment write and read one employee's stop indicator and stop date range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// Counts Family rows rather than employees: the outer apply has no rownum=1 filter, so it
        /// yields one row per family member, and 'rownum is not null' drops employees with no
        /// family. Example: one qualifying employee with three family rows and one with none give
        /// 3. An employee qualifies when LAST_PAYMENT_DATE lies between START_DATE and END_DATE of
        /// a top 1 PGRP_TRX row for the period and the employee's own PAY_GROUP, both ends
        /// included. With no PGRP_TRX row for that pair, the bounds are NULL and the employee is
        /// excluded.
        /// </summary>
        public Int32 LoadExitFamilyCountbyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            int exitfamilycount = 0;
            string sql = "select COUNT(Employee.EMP_NO)\r\n from EMPLOYEE\r\n outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e)as c1 \r\n where \r\n  LAST_PAYMENT_DATE between (select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP) and \r\n (select top 1 END_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP)\r\n and rownum is not null";
            
            // UQuery and XQuery are appended as raw SQL after the existing WHERE conditions, so a
            // non-empty fragment has to continue that WHERE clause, for example by starting with
            // 'and'.
            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            // "Y" adds EMP_NO='', which keeps only rows whose employee number is an empty string.
            // "Q" removes every employee that the WQuery fragment selects from those with a
            // non-empty number. Any other value adds no clause.
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            // Every '@' in the assembled text is replaced, including any inside the appended
            // fragments. The dictionary keys below are built with the same ParamSyntax prefix so
            // that placeholder text and key take the same form.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // param is an instance field shared by all methods in this class. It is rebuilt at the
            // start of each call and set to null in the finally block, so it carries nothing from
            // one call to the next.
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);

            try
            {
                // The scalar result is written into exitfamilycount through the ref argument. The
                // statement runs on dbconn.dbTrans, so it sees the caller's uncommitted changes.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref exitfamilycount, this.param);
                // DbConnect reports a failure through ErrMsg, so a non-empty message after the
                // call is raised as an exception and reaches the catch block below.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // Rolls back the transaction held by dbconn before rethrowing. A failed report
                // query therefore also discards any uncommitted work the caller did in that
                // transaction.
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return exitfamilycount;
        }
        /// <summary>
        /// Sums gross wage for employees who have at least one Family row and whose last payment
        /// date falls in their pay group's period dates. Inside the apply only rownum=1 survives,
        /// so each employee yields at most one row, and distinct leaves each EMP_NO once. The outer
        /// query left-joins those numbers to P_HTRX rows with PayCode 'Gross_wage' for the period.
        /// An employee without such a row contributes NULL, which SUM ignores.
        /// </summary>
        public Double LoadExitWagesWithFamilybyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            Double exitfamilywages = 0;
            // The summed column is the expression that Query.Decrypt builds from amt_ee and
            // dbconn.IsEncrypt, so the same statement serves both encrypted and plain storage.
            string sql = "\tSelect SUM(" + Query.Decrypt("amt_ee", dbconn.IsEncrypt) + ") from (\r\n select  distinct EMPLOYEE.EMP_NO\r\n from EMPLOYEE\r\n outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 \r\n where \r\n  LAST_PAYMENT_DATE between (select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP) and \r\n (select top 1 END_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP)\r\n and rownum is not null";
            
            // These filters are appended before the derived table is closed. That way they apply
            // to the real EMPLOYEE table inside the subquery, not to the one-column result aliased
            // EMPLOYEE outside it.
            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            // Closes the derived table under the alias EMPLOYEE so the join can refer to
            // EMPLOYEE.EMP_NO. If several Gross_wage rows exist for one employee and period, each
            // of them is added to the sum.
            sql = sql + "\r\n )as EMPLOYEE left join P_HTRX on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PayCode='Gross_wage' and P_HTRX.PERIOD=@PERIOD";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref exitfamilywages, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return exitfamilywages;
        }
        /// <summary>
        /// Same statement as the with-family sum except for 'rownum is null'. Outer apply gives an
        /// employee with no Family rows a single all-NULL row, so this keeps only employees without
        /// family. An employee who has family keeps rownum=1 and is filtered out.
        /// </summary>
        public Double LoadExitWagesWithoutFamilybyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            Double exitfamilywages = 0;
            // The only difference from the with-family statement is the final condition: 'rownum
            // is null' in place of 'rownum is not null'.
            string sql = "\tSelect SUM(" + Query.Decrypt("amt_ee", dbconn.IsEncrypt) + ") from (\r\n select  distinct EMPLOYEE.EMP_NO\r\n from EMPLOYEE\r\n outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 \r\n where \r\n  LAST_PAYMENT_DATE between (select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP) and \r\n (select top 1 END_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP)\r\n and rownum is  null";

            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sql = sql + "\r\n )as EMPLOYEE left join P_HTRX on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PayCode='Gross_wage' and P_HTRX.PERIOD=@PERIOD";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref exitfamilywages, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return exitfamilywages;
        }
        /// <summary>
        /// Counts distinct employees whose HIRED_DATE lies between StartDate and EndDate, both ends
        /// included. There is no Family join, so employees with and without family are counted
        /// alike. This count equals the with-family count plus employees without family.
        /// </summary>
        public Int32 LoadNewHeadCountbyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            int newheadcount = 0;
            string sql = "select COUNT(distinct Employee.EMP_NO)\r\n from EMPLOYEE\r\n where   HIRED_DATE between @startdate  and @enddate";

            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            // Only startdate and enddate are supplied because the base statement references no
            // other placeholder.
            param.Add(dbconn.ParamSyntax + "startdate", period.StartDate);
            param.Add(dbconn.ParamSyntax + "enddate", period.EndDate);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref newheadcount, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return newheadcount;
        }
        /// <summary>
        /// Counts employees hired in the period who have at least one Family row. The rownum=1
        /// filter keeps one family row per employee, and 'rownum is not null' drops those with
        /// none. Example: three hires, two of them with family, give 2.
        /// </summary>
        public Int32 LoadNewHeadCountWithFamilybyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            int newheadcount = 0;
            string sql = "select COUNT(distinct Employee.EMP_NO)\r\n from EMPLOYEE\r\n outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 \r\n where   HIRED_DATE between @startdate  and @enddate\r\n and rownum is not null";

            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "startdate", period.StartDate);
            param.Add(dbconn.ParamSyntax + "enddate", period.EndDate);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref newheadcount, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return newheadcount;
        }
        /// <summary>
        /// Counts Family rows for employees hired in the period, because the apply keeps every
        /// family row. Example: two hires with two and one family members give 3, while the head
        /// count with family for the same hires gives 2.
        /// </summary>
        public Int32 LoadNewFamilyCountbyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            int newfamilycount = 0;
            string sql = "select COUNT(Employee.EMP_NO)\r\n from EMPLOYEE\r\n outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e)as c1 \r\n where   HIRED_DATE between @startdate  and @enddate\r\n and rownum is not null";

            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            param.Add(dbconn.ParamSyntax + "startdate", period.StartDate);
            param.Add(dbconn.ParamSyntax + "enddate", period.EndDate);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref newfamilycount, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return newfamilycount;
        }
        /// <summary>
        /// Sums gross wage for employees hired between StartDate and EndDate who have family. The
        /// date range chooses the employees, while period.Value chooses which P_HTRX rows supply
        /// their wage.
        /// </summary>
        public Double LoadNewWagesWithFamilybyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            Double newfamilywages = 0;
            string sql = "\tSelect SUM(" + Query.Decrypt("amt_ee", dbconn.IsEncrypt) + ") from (\r\n select  distinct EMPLOYEE.EMP_NO\r\n from EMPLOYEE\r\n outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 \r\n where   HIRED_DATE between @startdate  and @enddate\r\n and rownum is not null";

            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sql = sql + "\r\n )as EMPLOYEE left join P_HTRX on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PayCode='Gross_wage' and P_HTRX.PERIOD=@PERIOD";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "startdate", period.StartDate);
            param.Add(dbconn.ParamSyntax + "enddate", period.EndDate);
            // PERIOD is needed here because the joined part added above uses @PERIOD.
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref newfamilywages, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return newfamilywages;
        }
        /// <summary>
        /// Sums gross wage for employees hired in the period who have no Family row. It is the
        /// 'rownum is null' counterpart of the with-family sum, so the two results together cover
        /// every hire that has a Gross_wage row.
        /// </summary>
        public Double LoadNewWagesWithoutFamilybyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            Double newfamilywages = 0;
            string sql = "\tSelect SUM(" + Query.Decrypt("amt_ee", dbconn.IsEncrypt) + ") from (\r\n select  distinct EMPLOYEE.EMP_NO\r\n from EMPLOYEE\r\n outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 \r\n where   HIRED_DATE between @startdate  and @enddate\r\n and rownum is null";

            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sql = sql + "\r\n )as EMPLOYEE left join P_HTRX on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PayCode='Gross_wage' and P_HTRX.PERIOD=@PERIOD";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "startdate", period.StartDate);
            param.Add(dbconn.ParamSyntax + "enddate", period.EndDate);
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref newfamilywages, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return newfamilywages;
        }
        /// <summary>
        /// Counts employees with a progression whose CODE is 'INCR' and whose PROGRESSION_DATE lies
        /// in the inclusive range. The left join can return several EMP_PROS rows for one employee,
        /// and distinct still counts that employee once.
        /// </summary>
        public Int32 LoadNewIncrementHeadCountbyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            int newincrementheadcount = 0;
            string sql = "select COUNT(distinct Employee.EMP_NO)\r\n from EMPLOYEE left join EMP_PROS on EMP_PROS.EMP_NO=EMPLOYEE.EMP_NO\r\n where  CODE='INCR' and PROGRESSION_DATE   between @startdate  and @enddate";

            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "startdate", period.StartDate);
            param.Add(dbconn.ParamSyntax + "enddate", period.EndDate);

            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref newincrementheadcount, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return newincrementheadcount;
        }
        /// <summary>
        /// Counts employees with an 'INCR' progression in the range who also have family. The apply
        /// keeps at most one Family row, and distinct collapses repeated EMP_PROS rows. Example:
        /// one employee with two increments and three family members counts as 1.
        /// </summary>
        public Int32 LoadNewIncrementHeadCountWithFamilybyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            int newincrementheadcount = 0;
            string sql = "select COUNT(distinct Employee.EMP_NO)\r\n from EMPLOYEE left join EMP_PROS on EMP_PROS.EMP_NO=EMPLOYEE.EMP_NO\r\n outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 \r\n where  CODE='INCR' and PROGRESSION_DATE   between @startdate  and @enddate\r\n and rownum is not null";

            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "startdate", period.StartDate);
            param.Add(dbconn.ParamSyntax + "enddate", period.EndDate);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref newincrementheadcount, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return newincrementheadcount;
        }
        /// <summary>
        /// Neither distinct nor rownum=1 is applied, so each employee contributes one row for every
        /// pair of matching EMP_PROS row and Family row. Example: two increments in the range and
        /// three family members give 6. The with-family head count for the same employee gives 1.
        /// </summary>
        public Int32 LoadNewIncrementFamilyCountbyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            int newincrementfamilycount = 0;
            string sql = "select COUNT(Employee.EMP_NO)\r\n from EMPLOYEE left join EMP_PROS on EMP_PROS.EMP_NO=EMPLOYEE.EMP_NO\r\n outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e)as c1 \r\n where  CODE='INCR' and PROGRESSION_DATE   between @startdate  and @enddate\r\n and rownum is not null";

            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            param.Add(dbconn.ParamSyntax + "startdate", period.StartDate);
            param.Add(dbconn.ParamSyntax + "enddate", period.EndDate);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref newincrementfamilycount, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return newincrementfamilycount;
        }
        /// <summary>
        /// Sums gross wage for employees with an 'INCR' progression in the range who have family.
        /// distinct reduces repeated EMP_PROS matches to one EMP_NO before the P_HTRX join, so
        /// several increments do not multiply that employee's wage.
        /// </summary>
        public Double LoadNewIncrementWagesWithFamilybyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            Double increasefamilywages = 0;
            string sql = "\tSelect SUM(" + Query.Decrypt("amt_ee", dbconn.IsEncrypt) + ") from (\r\n select  distinct EMPLOYEE.EMP_NO\r\n from EMPLOYEE left join EMP_PROS on EMP_PROS.EMP_NO=EMPLOYEE.EMP_NO\r\n outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 \r\n where  CODE='INCR' and PROGRESSION_DATE   between @startdate  and @enddate\r\n and rownum is not null";

            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sql = sql + "\r\n )as EMPLOYEE left join P_HTRX on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PayCode='Gross_wage' and P_HTRX.PERIOD=@PERIOD";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "startdate", period.StartDate);
            param.Add(dbconn.ParamSyntax + "enddate", period.EndDate);
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref increasefamilywages, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return increasefamilywages;
        }
        /// <summary>
        /// Without-family counterpart of the increment wage sum. 'rownum is null' keeps only
        /// employees whose outer apply produced the all-NULL row, meaning they have no Family rows.
        /// </summary>
        public Double LoadNewIncrementWagesWithoutFamilybyQueryandPeriod(Query query, Period period, DbConnect dbconn)
        {
            Double increasefamilywages = 0;
            string sql = "\tSelect SUM(" + Query.Decrypt("amt_ee", dbconn.IsEncrypt) + ") from (\r\n select  distinct EMPLOYEE.EMP_NO\r\n from EMPLOYEE left join EMP_PROS on EMP_PROS.EMP_NO=EMPLOYEE.EMP_NO\r\n outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 \r\n where  CODE='INCR' and PROGRESSION_DATE   between @startdate  and @enddate\r\n and rownum is null";

            sql = sql + "\r\n " + query.UQuery;
            sql = sql + "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sql = sql + "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sql = sql + "\r\n )as EMPLOYEE left join P_HTRX on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PayCode='Gross_wage' and P_HTRX.PERIOD=@PERIOD";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "startdate", period.StartDate);
            param.Add(dbconn.ParamSyntax + "enddate", period.EndDate);
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            try
            {
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref increasefamilywages, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            return increasefamilywages;
        }
        /// <summary>
        /// Sets STOP_IND, STOP_STDATE and STOP_ENDDATE on every EMPLOYEE row whose EMP_NO equals
        /// obj.No. It runs on dbconn.dbTrans and does not commit, so the caller decides when the
        /// change becomes permanent.
        /// </summary>
        public void UpdateStopPayment(Employee obj, DbConnect dbconn)
        {
            string sql = "UPDATE EMPLOYEE SET STOP_IND=@STOP_IND,STOP_STDATE=@STOP_STDATE,STOP_ENDDATE=@STOP_ENDDATE  WHERE EMP_NO=@EMP_NO";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "STOP_IND", obj.Stop_indicator);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.No);

            // An unset StartDate arrives as default(DateTime). It is written as DBNull so the
            // column becomes NULL instead of holding the minimum DateTime.
            if (obj.StartDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "STOP_STDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "STOP_STDATE", obj.StartDate);
            }
            // EndDate follows the same rule, so either end of the stop range can be left open on
            // its own.
            if (obj.EndDate == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "STOP_ENDDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "STOP_ENDDATE", obj.EndDate);
            }
            try
            {
                // Unlike the Load methods, the catch below only rethrows without calling
                // TransRollback, so the caller's transaction stays open and its handling is left
                // to the caller.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                this.param = null;
            }
        }
        /// <summary>
        /// Returns the stop indicator and stop dates for the employee numbered obj.No, as the first
        /// row FillTable loads. If no EMPLOYEE row has that number, dt stays empty and dt.Rows[0]
        /// throws once the try block has finished, so that case gets no rollback. If several rows
        /// match, only the first is returned.
        /// </summary>
        public DataRow GetStopPayment(Employee obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT STOP_IND,STOP_STDATE,STOP_ENDDATE FROM EMPLOYEE WHERE EMP_NO=@EMP_NO";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.No);
            try
            {
                // FillTable fills dt through the ref argument. A database failure is reported
                // through ErrMsg and leads to a rollback in the catch block.
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, this.param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                this.param = null;
            }
            // DataRowCollection throws IndexOutOfRangeException when dt has no rows, so callers
            // receive either a row or that exception, never null.
            return dt.Rows[0];
        }
    }
}
