/*
 * Builds and runs SQL reports over employees and their payroll rows in P_HTRX. Row-level reports
 * come back as a DataTable; headcount and wage totals come back as a single number. Each method
 * starts from a fixed base query, then appends the caller's UQuery and XQuery fragments and a
 * clause chosen by WageQuery, so one BO.Query applies the same employee filter to every report.
 * All methods except LoadGrossByCompanyAndPeriod rewrite '@' to dbconn.ParamSyntax, fill the
 * class-level param dictionary, run inside dbconn.dbTrans and set param back to null afterwards. A
 * non-empty dbconn.ErrMsg, or any exception, calls TransRollback before the exception is rethrown.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;
using Lorrerex.eSolution.Common;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// Returns one row per employee for the tax year in period.Year. An employee is kept when
        /// LAST_PAYMENT_DATE is null or later than the START_DATE of the TOP 1 PGRP_TRX row for the
        /// employee's pay group in that year. If there is no such row, the comparison is unknown
        /// and only null dates pass. monthfrom is '01' when HIRED_DATE is on or before 1 January,
        /// else the hire month, so a hire on 10 May of that year gives 5. monthto is '12' when
        /// termination is null or on or after 1 December, else the termination month.
        /// </summary>
        public DataTable LoadTaxAmountbyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Grouping by EMPLOYEE.EMP_NO is why every employee column is wrapped in MIN. Each
            // total is its own correlated subquery, so totals for different pay codes never
            // multiply one another as joins would. rowno pads the row number to seven characters:
            // row 12 gives '000000'+'12' = '00000012', cut to '0000012'. If @year is '2023',
            // current-year totals cover PERIOD '202301' to '202312' by text comparison. PInco and
            // Nettwage subtract one from @year as an int and cover '202201' to '202212'. Each
            // IsTax column sums the pay codes listed in ALLOWNCE for that year under that IS_TAX
            // value.
            string sqlstr = @"SELECT RIGHT('000000'+ CONVERT(VARCHAR,row_number() over(order by EMPLOYEE.emp_no)),7) rowno,min(EMP_NAME) as EMP_NAME,
 min(INCOME_TAX_AC_NO) as Income_tax_ac_no,MIN(marital_status) as Marital_status,MIN(sex) as sex, MIN(OCCUPATION_CODE) as OCCUPATION_CODE,
 min(RTRIM(ADDR1)) + ' ' + min(RTRIM(ADDR2)) + ' ' + min(RTRIM(ADDR3)) as address,
 (select SUM(isnull("+BO.Query.Decrypt("AMT_EE",dbconn.IsEncrypt)+@",0)) FROM P_HTRX T1 WHERE T1.PAYCODE='Gross_wage'
 and T1.EMPCODE=EMPLOYEE.EMP_NO and PERIOD>=@year + '01' and PERIOD<= @year +'12')GrossWage,
 (select SUM(isnull(" + BO.Query.Decrypt("AMT_EE",dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1 WHERE T1.PAYCODE='INCO'
 and T1.EMPCODE=EMPLOYEE.EMP_NO and PERIOD>=@year + '01' and PERIOD<= @year +'12')Inco,
 (select SUM(isnull(" + BO.Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1 WHERE T1.PAYCODE='INCO'
 and T1.EMPCODE=EMPLOYEE.EMP_NO and T1.PERIOD>=cast(cast(@year as int)-1 as nvarchar) + '01' and T1.PERIOD<=cast(cast(@year as int)-1 as nvarchar) +'12' )PInco,
 (select SUM(isnull(" + BO.Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1 WHERE T1.PAYCODE='ptkp'
 and T1.EMPCODE=EMPLOYEE.EMP_NO and PERIOD>=@year + '01' and PERIOD<= @year +'12')PTKP,
 (select SUM(isnull(" + BO.Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1 WHERE T1.PAYCODE='Nett_wage'
 and T1.EMPCODE=EMPLOYEE.EMP_NO and T1.PERIOD>=cast(cast(@year as int)-1 as nvarchar) + '01' and  T1.PERIOD<=cast(cast(@year as int)-1 as nvarchar) +'12')Nettwage,
 (select SUM(isnull(" + BO.Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1 WHERE T1.PAYCODE='OTAMT'
 and T1.EMPCODE=EMPLOYEE.EMP_NO and PERIOD>=@year + '01' and PERIOD<= @year +'12')OT,
 (select SUM(isnull(" + BO.Query.Decrypt("T1.AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1
 WHERE T1.PAYCODE in (select allow_code from ALLOWNCE where YEAR= @year and IS_TAX=2) and T1.EMPCODE=EMPLOYEE.EMP_NO
 and PERIOD>=@year + '01' and PERIOD<= @year +'12')IsTaxTwo,
 (select SUM(isnull(" + BO.Query.Decrypt("T1.AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1
 WHERE T1.PAYCODE in (select allow_code from ALLOWNCE where YEAR= @year and IS_TAX=4) and T1.EMPCODE=EMPLOYEE.EMP_NO
 and PERIOD>=@year + '01' and PERIOD<= @year +'12')IsTaxFour,
 (select SUM(isnull(" + BO.Query.Decrypt("T1.AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1
 WHERE T1.PAYCODE in (select allow_code from ALLOWNCE where YEAR= @year and IS_TAX=5) and T1.EMPCODE=EMPLOYEE.EMP_NO
 and PERIOD>=@year + '01' and PERIOD<= @year +'12')IsTaxFive,
 (select SUM(isnull(" + BO.Query.Decrypt("T1.AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1
 WHERE T1.PAYCODE in (select allow_code from ALLOWNCE where YEAR= @year and IS_TAX=6) and T1.EMPCODE=EMPLOYEE.EMP_NO
 and PERIOD>=@year + '01' and PERIOD<= @year +'12')IsTaxSix,
 (select SUM(isnull(" + BO.Query.Decrypt("T1.AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1
 WHERE T1.PAYCODE in (select allow_code from ALLOWNCE where YEAR= @year and IS_TAX=8) and T1.EMPCODE=EMPLOYEE.EMP_NO
 and PERIOD>=@year + '01' and PERIOD<= @year +'12')IsTaxEight,
 (select SUM(isnull(" + BO.Query.Decrypt("T1.AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1
 WHERE T1.PAYCODE in (select allow_code from ALLOWNCE where YEAR= @year and IS_TAX=10) and T1.EMPCODE=EMPLOYEE.EMP_NO
 and PERIOD>=@year + '01' and PERIOD<= @year +'12')IsTaxTen,
 (select SUM(isnull(" + BO.Query.Decrypt("T1.AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1
 WHERE T1.PAYCODE in (select allow_code from ALLOWNCE where YEAR= @year and IS_TAX=11) and T1.EMPCODE=EMPLOYEE.EMP_NO
 and PERIOD>=@year + '01' and PERIOD<= @year +'12')IsTaxEleven,
 (select SUM(isnull(" + BO.Query.Decrypt("T1.AMT_EE", dbconn.IsEncrypt) + @",0)) FROM P_HTRX T1
 WHERE T1.PAYCODE in (select allow_code from ALLOWNCE where YEAR= @year and IS_TAX=12) and T1.EMPCODE=EMPLOYEE.EMP_NO
 and PERIOD>=@year + '01' and PERIOD<= @year +'12')IsTaxTwelve,
 min(misc.NUMERIC1) as NUMERIC1, min(misc.NUMERIC2) as NUMERIC2, case when min(HIRED_DATE)<= @year +'-01-01' then '01' else datepart(M,min(HIRED_DATE)) end as monthfrom,
 case when min(termination_date)>=@year+ '-12-01' or min(termination_date) is null then '12' else datepart(M,min(termination_date)) end as monthto, datepart(M,min(HIRED_DATE)) as hiredmonth
 FROM EMPLOYEE
 left join EMPMISC misc on misc.EMP_NO=EMPLOYEE.EMP_NO
 where (LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select top 1 START_DATE from PGRP_TRX B where B.PERIOD>=@year + '01'
 and  B.PERIOD<=@year +'12' and B.PAY_GROUP=EMPLOYEE.PAY_GROUP))
 "+query.UQuery+@"
 "+query.XQuery;
            // WageQuery "Y" adds EMP_NO='' to the WHERE clause. "Q" removes every non-empty
            // employee number that the WQuery fragment matches. Any other value, including null,
            // adds nothing.
            switch (query.WageQuery)
            {
                case "Y":
                    sqlstr += @"
 and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sqlstr += @"
 and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            // GROUP BY must come after every appended fragment, because UQuery, XQuery and the
            // WageQuery clause are all WHERE conditions.
            sqlstr += " group by EMPLOYEE.EMP_NO";
            // Rewrites every '@' in the finished text to the connection's parameter prefix,
            // including any '@' inside the appended fragments, so @year lines up with the key
            // built below.
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // param is a class-level field and only the year is bound; all month and date bounds
            // are built in SQL from it.
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "year", period.Year }
                };
            try
            {
                // FillTable runs inside dbconn.dbTrans and reports failure through ErrMsg, which
                // is turned into an exception here so it reaches the catch.
                dbconn.FillTable(sqlstr, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // A failure from either source ends in TransRollback on the shared connection
                // before the exception goes back to the caller.
                dbconn.TransRollback();
                throw ex;
            }
            finally
            {
                // Cleared on both success and failure, so param holds this call's values only
                // while the query runs.
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Counts distinct employees still paid in the single period period.Value. An employee
        /// counts when LAST_PAYMENT_DATE is null or later than the START_DATE of the TOP 1 PGRP_TRX
        /// row for that period and the employee's pay group.
        /// </summary>
        public int LoadHeadCountbyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            int output = 0;
            string s = @"select COUNT(distinct EMPLOYEE.EMP_NO)
 from EMPLOYEE
 where 
   (LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP))";
            // Each fragment is added on its own line after the base condition; a null fragment
            // concatenates as empty text.
            s += @"
 "+ query.UQuery + "";
            s += @"
 " + query.XQuery + "";
            switch (query.WageQuery)
            {
                case "Y":
                    s += @"
 and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    s += @"
 and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            s = s.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "PERIOD", period.Value }
                };
            try
            {
                // The count comes back through the ref argument, and the query runs in the
                // connection's current transaction.
                dbconn.ExecuteScalar(s, dbconn.dbTrans, ref output, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                param = null;
            }
            return output;
        }

        /// <summary>
        /// Same as LoadHeadCountbyQueryandPeriod, but only employees with at least one Family row
        /// whose EMP_CODE equals their EMP_NO are counted.
        /// </summary>
        public int LoadHeadCountWithFamilybyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            int output = 0;
            // OUTER APPLY numbers the employee's Family rows by birth_date, newest first, and
            // keeps rownum 1, so each employee yields exactly one row. rownum is null only when
            // the employee has no Family row, and 'rownum is not null' drops those employees.
            string s = @"select COUNT(distinct EMPLOYEE.EMP_NO)
 from EMPLOYEE
 outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 
 where 
   (LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP))
 and rownum is not null";
            s += @"
 " + query.UQuery + "";
            s += @"
 " + query.XQuery + "";
            switch (query.WageQuery)
            {
                case "Y":
                    s += @"
 and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    s += @"
 and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            s = s.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "PERIOD", period.Value }
                };
            try
            {
                dbconn.ExecuteScalar(s, dbconn.dbTrans, ref output, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                param = null;
            }
            return output;
        }

        /// <summary>
        /// Counts Family rows, not employees: COUNT without DISTINCT runs over one row per Family
        /// member of each matching employee.
        /// </summary>
        public int LoadFamilyCountbyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            int output = 0;
            // This OUTER APPLY has no rownum=1 filter, so an employee with three Family rows
            // yields three rows and adds 3 to the count. An employee with none yields one
            // null-rownum row, which is removed.
            string s = @"select COUNT(EMPLOYEE.EMP_NO)
 from EMPLOYEE
 outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e)as c1 
 where 
   (LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP))
 and rownum is not null";
            s += @"
 " + query.UQuery + "";
            s += @"
 " + query.XQuery + "";
            switch (query.WageQuery)
            {
                case "Y":
                    s += @"
 and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    s += @"
 and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            s = s.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "PERIOD", period.Value }
                };
            try
            {
                dbconn.ExecuteScalar(s, dbconn.dbTrans, ref output, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                param = null;
            }
            return output;
        }

        /// <summary>
        /// Sums decrypted Gross_wage amounts for period.Value over active employees that have at
        /// least one Family row.
        /// </summary>
        public double LoadWagesWithFamilybyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            double output = 0;
            // The inner query lists the distinct EMP_NO of matching employees and is aliased
            // EMPLOYEE, so the LEFT JOIN appended later reads from that list. The caller's
            // fragments land inside the parentheses, so they filter employees, not P_HTRX rows.
            string s = @"	Select SUM("+BO.Query.Decrypt("amt_ee",dbconn.IsEncrypt)+@") from (
 select  distinct EMPLOYEE.EMP_NO
 from EMPLOYEE
 outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 
 where 
   (LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP))
 and rownum is not null";
            s += @"
 " + query.UQuery + "";
            s += @"
 " + query.XQuery + "";
            switch (query.WageQuery)
            {
                case "Y":
                    s += @"
 and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    s += @"
 and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            // Closes the derived table and joins each listed employee's Gross_wage row for the
            // single period. An employee with no such row adds a null, which SUM ignores.
            s += @"
 )as EMPLOYEE left join P_HTRX on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PayCode='Gross_wage' and P_HTRX.PERIOD=@PERIOD";
            s = s.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "PERIOD", period.Value }
                };
            try
            {
                dbconn.ExecuteScalar(s, dbconn.dbTrans, ref output, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                param = null;
            }
            return output;
        }

        /// <summary>
        /// Counterpart of LoadWagesWithFamilybyQueryandPeriod for active employees with no Family
        /// row; only 'rownum is null' differs.
        /// </summary>
        public double LoadWagesWithoutFamilybyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            double output = 0;
            string s = @"	Select SUM("+BO.Query.Decrypt("amt_ee",dbconn.IsEncrypt)+@") from (
 select  distinct EMPLOYEE.EMP_NO
 from EMPLOYEE
 outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 
 where 
   (LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP))
 and rownum is null";
            s += @"
 " + query.UQuery + "";
            s += @"
 " + query.XQuery + "";
            switch (query.WageQuery)
            {
                case "Y":
                    s += @"
 and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    s += @"
 and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            // The join and SUM match the family variant, and the two rownum tests exclude each
            // other. Calling both with the same query and period therefore splits one Gross_wage
            // total between the two employee groups.
            s += @"
 )as EMPLOYEE left join P_HTRX on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PayCode='Gross_wage' and P_HTRX.PERIOD=@PERIOD";
            s = s.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "PERIOD", period.Value }
                };
            try
            {
                dbconn.ExecuteScalar(s, dbconn.dbTrans, ref output, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                param = null;
            }
            return output;
        }

        public DataTable LoadWagesbyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // ph covers '01' to '12' of the year, but both of phinc's bounds are @Year+'12', so
            // Income holds only that period's rows. The inner join to EMPLOYMT keeps employees
            // with an employment row effective by 31 December whose TENURE_SERV is PUP, PPB or
            // PERM. A married male with 2 dependent children matches INCOMETB _PERCENT 3; everyone
            // else matches _PERCENT 0. With no match, FM_AMOUNT is null and isMorePKTP is 0.
            string sqlstr = @"  select ROW_NUMBER() OVER (ORDER BY EMPLOYEE.EMP_NO) ROWNO,INCOME_TAX_AC_NO, EMPLOYEE.emp_no,emp_name, isnull(sum("+BO.Query.Decrypt ("ph.AMT_EE",dbconn.IsEncrypt) +") ,0) as GrossWage, isnull(sum("+BO.Query.Decrypt ("phinc.AMT_EE",dbconn.IsEncrypt) +") ,0) as Income,case when sum("+BO.Query.Decrypt ("ph.AMT_EE",dbconn.IsEncrypt) +@" )>FM_AMOUNT then 1 else 0 end as isMorePKTP from
   EMPLOYEE 
   left join P_HTRX ph on ph.EMPCODE=EMPLOYEE.emp_no and ph.PAYCODE='Gross_wage' and ph.PERIOD>=@Year + '01' and Period<= @Year+ '12'
     left join P_HTRX phinc on phinc.EMPCODE=EMPLOYEE.emp_no and phinc.PAYCODE='inco' and phinc.PERIOD>=@Year+ '12' and phinc.Period<= @Year+ '12'
   inner join EMPLOYMT emt on emt.EMP_NO=EMPLOYEE.EMP_NO and emt.EFFECTIVE_DATE <= @Year+ '-12-31'  and emt.TENURE_SERV in ('PUP','PPB','PERM') 
   left join  INCOMETB inco on inco.year=@Year and inco.FORWHAT='PRT' and _PERCENT= case when SEX='M' and MARITAL_STATUS='M' then DEPENDENT_CHILD+1 else 0 end
    where 
	(LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Year+ '12' and B.PAY_GROUP=EMPLOYEE.PAY_GROUP))

";
            sqlstr += @"
 " + query.UQuery + "";
            sqlstr += @"
 " + query.XQuery + "";
            switch (query.WageQuery)
            {
                case "Y":
                    sqlstr += @"
 and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sqlstr += @"
 and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            // FM_AMOUNT is grouped because isMorePKTP reads it outside an aggregate. ROW_NUMBER
            // then numbers the grouped rows in EMP_NO order.
            sqlstr += " group by EMPLOYEE.emp_no,INCOME_TAX_AC_NO,EMP_NAME,FM_AMOUNT";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "Year", period.Year }
                };
            try
            {
                dbconn.FillTable(sqlstr, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns each active employee in one department with the period's Gross_wage and BACK
        /// amounts, as 0 where the employee has no row for that code.
        /// </summary>
        public DataTable LoadWagesandBackPaybyDepartmentandQueryandPeriod(BO.Department department,BO.Query query, BO.Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The rows are not grouped, so the amounts come straight from the joined rows. isnull
            // turns an unmatched LEFT JOIN into 0.
            string sqlstr = @"
            select income_tax_ac_no,EMPLOYEE.emp_no,emp_name,dob,isnull(" + BO.Query.Decrypt("ph.AMT_EE",dbconn.IsEncrypt) + @",0) as GrossWage,
isnull(" + BO.Query.Decrypt("phback.AMT_EE", dbconn.IsEncrypt) + @",0) as Back,MARITAL_STATUS from EMPLOYEE 
            left join P_HTRX ph  on ph.EMPCODE=EMPLOYEE.emp_no and ph.PAYCODE='Gross_wage' and ph.PERIOD=@Period
            left join P_HTRX phback on phback.EMPCODE=EMPLOYEE.emp_no and phback.PAYCODE='BACK' and phback.PERIOD=@Period
            where DEPARTMENT_CODE=@Department and
            (LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select top 1 START_DATE from  PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP))";
            sqlstr += @"
 " + query.UQuery + "";
            sqlstr += @"
 " + query.XQuery + "";
            switch (query.WageQuery)
            {
                case "Y":
                    sqlstr += @"
 and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    sqlstr += @"
 and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            // Two values are bound here, the period and department.Code.
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "Period", period.Value },
                    {dbconn.ParamSyntax + "Department", department.Code }
                };
            try
            {
                dbconn.FillTable(sqlstr, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// Sums the period's decrypted AMT_EE over every P_HTRX row whose COMPANY equals
        /// company.Code, for all pay codes, narrowed by the same query filters.
        /// </summary>
        public double LoadGrossByCompanyAndPeriod(BO.Period period, BO.Company company, BO.Query query, DbConnect dbconn)
        {
            // Values are written into the text instead of bound. Adding "" turns a null into empty
            // text, and Replace doubles each apostrophe so the value stays inside its quoted
            // literal: A'B becomes 'A''B'.
            string qry = @"SELECT SUM(ISNULL(" + BO.Query.Decrypt("AMT_EE",dbconn.IsEncrypt) + @",0))AS AMT FROM P_HTRX 
 LEFT JOIN EMPLOYEE ON EMPLOYEE.EMP_NO=P_HTRX.EMPCODE
 WHERE PERIOD='" + (period.Value + "").Replace("'", "''") + @"' AND COMPANY='" + (company.Code + "").Replace("'", "''") + "'";
            qry += @"
 " + query.UQuery + "";
            qry += @"
 " + query.XQuery + "";
            switch (query.WageQuery)
            {
                case "Y":
                    qry += @"
 and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    qry += @"
 and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            double amt = 0;
            try
            {
                // This overload takes true in place of dbconn.dbTrans and no dictionary, because
                // the text has no placeholders to rewrite.
                dbconn.ExecuteScalar(qry, true, ref amt);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            return amt;
        }

        /// <summary>
        /// Counts distinct employees whose LAST_PAYMENT_DATE falls between the START_DATE and
        /// END_DATE of the pay group's PGRP_TRX row for period.Value, with both ends included. A
        /// null date, or a missing PGRP_TRX row, makes BETWEEN unknown, so that employee is not
        /// counted.
        /// </summary>
        public int LoadExitHeadCountbyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            int output = 0;
            string s = @"select COUNT(distinct Employee.EMP_NO)
 from EMPLOYEE
 where 
  LAST_PAYMENT_DATE between (select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP) and 
 (select top 1 END_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP)";
            s += @"
 " + query.UQuery + "";
            s += @"
 " + query.XQuery + "";
            switch (query.WageQuery)
            {
                case "Y":
                    s += @"
 and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    s += @"
 and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            s = s.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "PERIOD", period.Value }
                };
            try
            {
                dbconn.ExecuteScalar(s, dbconn.dbTrans, ref output, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                param = null;
            }
            return output;
        }

        /// <summary>
        /// Exit count limited to employees with at least one Family row, using the same rownum-1
        /// OUTER APPLY as LoadHeadCountWithFamilybyQueryandPeriod.
        /// </summary>
        public int LoadExitHeadCountWithFamilybyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            int output = 0;
            string s = @"select COUNT(distinct Employee.EMP_NO)
 from EMPLOYEE
 outer apply(select * from( select ROW_NUMBER() over(order by birth_date desc) rownum from Family where   EMPLOYEE.EMP_NO=EMP_CODE)as e where rownum=1)as c1 
 where 
  LAST_PAYMENT_DATE between (select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP) and 
 (select top 1 END_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP)
 and rownum is not null";
            s += @"
 " + query.UQuery + "";
            s += @"
 " + query.XQuery + "";
            switch (query.WageQuery)
            {
                case "Y":
                    s += @"
 and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    s += @"
 and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            s = s.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "PERIOD", period.Value }
                };
            try
            {
                dbconn.ExecuteScalar(s, dbconn.dbTrans, ref output, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                param = null;
            }
            return output;
        }
    }
}
