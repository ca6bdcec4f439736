/*
 * Runs the SQL queries behind payroll HR and personal tax reports and returns each result as a
 * DataTable. Every method follows the same steps: build a fixed SELECT, append the caller's filter
 * fragments from BO.Query, rewrite '@' to the connection's parameter prefix, load values from
 * Period, Employee, Department or Code into the shared param field, then run dbconn.FillTable
 * inside dbconn.dbTrans. The steps must stay in that order, because the prefix rewrite must see
 * the appended filter text and the dictionary keys are built with the same prefix. A failure,
 * whether thrown or reported through dbconn.ErrMsg, rolls back the connection's transaction and is
 * rethrown, and param is cleared on every exit.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{       
    public partial class EmployeeDAL
    {
        /*------------------public-------------------*/

        #region 人力资源报表-按月查询
        /// <summary>
        /// 人力资源报表-按月查询 
        /// </summary>
        /// <param name="query"></param>
        /// <param name="period"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public System.Data.DataTable LoadManPowerbyQueryandPeriod(BO.Query query,BO.Period period,DbConnect dbconn)
        {
             System.Data.DataTable dt = new System.Data.DataTable();           
            // Lists employees hired in the calendar month of @CurrDate, numbered by EMP_NO. NEW_IC
            // falls back to PASSPORT_NO when it is null, empty or 'NONE'. The three OUTER APPLY
            // blocks rank the employee's SON/DAUGHTER rows by birth_date descending and take ranks
            // 1, 2 and 3, so c1 is the youngest child. Children past the third are left out, and
            // an employee with fewer children still appears with nulls in the missing columns. The
            // month end is found by counting months from date 0, adding one and stepping back a
            // day: 2024-03-01 gives 2024-04-01, minus one day gives 2024-03-31.
            string select = @"select row_number() over(order by emp_no) as rownum,EMP_NO,income_tax_ac_no as kpj,EMP_NAME,MAIDEN_NAME,employee.SEX,DOBCTRY,DOB,MARITAL_STATUS,
 case when (NEW_IC is null OR NEW_IC='' OR NEW_IC='NONE') then PASSPORT_NO else NEW_IC end NEW_IC ,SURNAME,RTRIM(ADDR1) + ' ' + RTRIM(ADDR2) + ' ' + RTRIM(ADDR3) as addr,TEL_NO,
 SPOUSE_NAME,'' as spouse_sex,c1.*,c2.*,c3.*,'' as clinic,'' as dental,'' as birth_clinic, EMPLOYEE.LOCATION_CODE 
 FROM EMPLOYEE  outer apply
 (select Child_Name1,Child_Sex1,Child_Birth1 from( select ROW_NUMBER() over(order by birth_date desc) rownum, NAME as Child_Name1,SEX as Child_Sex1,BIRTH_DATE as Child_Birth1 from Family where (RELATIONSHIP='SON' OR RELATIONSHIP='DAUGHTER') and employee.EMP_NO=EMP_CODE)as e where rownum=1)as c1 outer apply
 (select Child_Name2,Child_Sex2,Child_Birth2 from( select ROW_NUMBER() over(order by birth_date desc) rownum, NAME as Child_Name2,SEX as Child_Sex2,BIRTH_DATE as Child_Birth2 from Family where (RELATIONSHIP='SON' OR RELATIONSHIP='DAUGHTER') and employee.EMP_NO=EMP_CODE)as e where rownum=2)as c2 outer apply
 (select Child_Name3,Child_Sex3,Child_Birth3 from( select ROW_NUMBER() over(order by birth_date desc) rownum, NAME as Child_Name3,SEX as Child_Sex3,BIRTH_DATE as Child_Birth3 from Family where (RELATIONSHIP='SON' OR RELATIONSHIP='DAUGHTER') and employee.EMP_NO=EMP_CODE)as e where rownum=3)as c3
 WHERE (HIRED_DATE >= convert(date,@CurrDate) and HIRED_DATE <= DATEADD(d, -1, DATEADD(m, DATEDIFF(m, 0, convert(date,@CurrDate)) + 1, 0)) )";
            
            // UQuery and XQuery are appended as raw SQL text, so each must start with its own AND
            // (or be empty) to fit after the WHERE condition.
            select += "\r\n " + query.UQuery;
            select += "\r\n " + query.XQuery;
            // WageQuery "Y" narrows the result to rows whose EMP_NO is an empty string. "Q" drops
            // every employee matched by the WQuery fragment. Any other value adds no filter.
            switch (query.WageQuery)
            {
                case "Y":
                    select += "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    select += "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }

            // Every '@' in the finished text is rewritten, including any inside the appended
            // filter fragments, so the placeholders match the keys built below with the same
            // ParamSyntax prefix.
            select = select.Replace("@", dbconn.ParamSyntax);
                
            // CurrDate is Period.Value with "01" appended, which the SQL passes to convert(date,
            // ...). If Value is a year-month such as 202403, CurrDate becomes 20240301. The Period
            // entry is supplied even though this SELECT names only CurrDate.
            param = new Dictionary<string, Object> { { dbconn.ParamSyntax + "Period",period.Value }, {dbconn.ParamSyntax + "CurrDate" ,period.Value + "01"} };
                        
            try
            {
                // FillTable can report a problem through dbconn.ErrMsg instead of throwing, so a
                // non-empty trimmed message is turned into an exception here. Both kinds of
                // failure then reach the catch, which rolls back and rethrows. The finally block
                // resets the shared param field whatever the outcome.
                dbconn.FillTable(select, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                // The rollback is on dbconn's own transaction, the same dbTrans passed to
                // FillTable, so a failed read does not leave that transaction open.
                dbconn.TransRollback();
                throw ex;
            }
            finally { param = null; }                        
            return dt;            
        }
        #endregion

        #region 个人税表列印-按员工查询
        /// <summary>
        ///个人税表列印-按员工查询 
        /// </summary>
        /// <param name="employee"></param>
        /// <param name="query"></param>
        /// <param name="period"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public System.Data.DataTable LoadEmployeeInfowithFamilybyEmployeeNoandQueryandPeriod(Employee employee,BO.Query query, BO.Period period, DbConnect dbconn)
        {
            DataTable dt = new System.Data.DataTable();
            // Returns at most the one employee @Emp_No with personal, contact, bank, spouse and
            // first-three-children columns. The department description comes from CODE rows with
            // CATEGORY 'DEP'. city is a scalar subquery on AddressType '6'. bank takes the first
            // EMP_BNK row whose BANK_ID is not CASH or CHEQ. spouse takes the most recently born
            // SPOUSE row. The employee is kept only if LAST_PAYMENT_DATE is null or later than the
            // START_DATE of their pay group's PGRP_TRX row for @Period, so someone whose last
            // payment came before that period returns no row.
            string select = @"select EMP_NO,FUND_AC_NO,
 dep.[DESC] as Department_desc,
 DEPARTMENT_CODE,
 Emp_Name,
 FIRSTNAME,
 MIDDLENAME,
 SURNAME,
 SEX_TITLE,
 DOBCTRY,
 EDUCATION_CODE,
 DOB,
 SEX,
 MARITAL_STATUS,
 BLOOD_TYPE,
 [CITIZEN_CODE] AS Citizenship,
 New_Ic,
 NEW_IC_EXPIRED_DATE 'NEW_IC_EXPIRE_DATE',
 PASSPORT_NO,
 PASSPORT_EXPIRE_DATE,
 INCOME_TAX_AC_NO,
 MAIDEN_NAME AS Mother_Name,
 RTRIM(ADDR1) + ' ' + RTRIM(ADDR2) + ' ' + RTRIM(ADDR3) as addr,
 (SELECT RTRIM(City)+','+ RTRIM(Country) FROM Addresses WHERE EMP_NO=EMPLOYEE.EMP_NO AND AddressType='6') as city,
 POSTAL_CODE,
 TEL_NO_HOME,
 TEL_NO,
 TEL_EXT,
 MOBILE_PHONE,
 EMAIL_AC_NO,
 bank.*,
 BANK_BRANCH_CODE,
 spouse.*,
 c1.*,
 c2.*,
 c3.*,
 '' as clinic,
 '' as dental,
 '' as birth_clinic
  from EMPLOYEE
  left join CODE as Dep on dep.CODE=EMPLOYEE.DEPARTMENT_CODE and dep.CATEGORY='DEP'
  left join CODE as CTY on CTY.CODE=EMPLOYEE.CITIZEN_CODE and CTY.CATEGORY='CTY'
  outer apply
  (select BankName,BANK_AC_NO from( select ROW_NUMBER() over(order by emp_no desc) rownum,BANKMASTER.BankName,BANK_AC_NO from EMP_BNK left join BANKMASTER on EMP_BNK.BANK_ID=BANKMASTER.BANK_ID and EMP_BNK.BANK_BRANCH=BANKMASTER.BANK_BRANCH where EMPLOYEE.EMP_NO=EMP_BNK.EMP_NO and EMP_BNK.BANK_ID  NOT IN ('CASH', 'CHEQ') )as e where rownum=1)as bank outer apply
  (select SPOUSE_NAME,Spouse_Sex,Spouse_Birth,Spouse_Blood,Spouse_Marital from( select ROW_NUMBER() over(order by birth_date desc) rownum, NAME as Spouse_Name,SEX as Spouse_Sex,BIRTH_DATE as Spouse_Birth,BLOOD_TYPE as Spouse_Blood,MARITAL_STATUS as Spouse_Marital from Family where (RELATIONSHIP='SPOUSE') and employee.EMP_NO=EMP_CODE)as e where rownum=1)as spouse outer apply
  (select Child_Name1,Child_Sex1,Child_Birth1,Child_Blood1,Child_Marital1 from( select ROW_NUMBER() over(order by birth_date desc) rownum, NAME as Child_Name1,SEX as Child_Sex1,BIRTH_DATE as Child_Birth1,BLOOD_TYPE as Child_Blood1,MARITAL_STATUS as Child_Marital1 from Family where (RELATIONSHIP='SON' OR RELATIONSHIP='DAUGHTER') and employee.EMP_NO=EMP_CODE)as e where rownum=1)as c1 outer apply
  (select Child_Name2,Child_Sex2,Child_Birth2,Child_Blood2,Child_Marital2 from( select ROW_NUMBER() over(order by birth_date desc) rownum, NAME as Child_Name2,SEX as Child_Sex2,BIRTH_DATE as Child_Birth2,BLOOD_TYPE as Child_Blood2,MARITAL_STATUS as Child_Marital2 from Family where (RELATIONSHIP='SON' OR RELATIONSHIP='DAUGHTER') and employee.EMP_NO=EMP_CODE)as e where rownum=2)as c2 outer apply
  (select Child_Name3,Child_Sex3,Child_Birth3,Child_Blood3,Child_Marital3 from( select ROW_NUMBER() over(order by birth_date desc) rownum, NAME as Child_Name3,SEX as Child_Sex3,BIRTH_DATE as Child_Birth3,BLOOD_TYPE as Child_Blood3,MARITAL_STATUS as Child_Marital3 from Family where (RELATIONSHIP='SON' OR RELATIONSHIP='DAUGHTER') and employee.EMP_NO=EMP_CODE)as e where rownum=3)as c3
 where 
  (LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP)) and EMP_NO=@Emp_No" ;

            // The same filter fragments and WageQuery handling as the monthly manpower report are
            // added here, so a filter that excludes this employee gives an empty table.
            select += "\r\n " + query.UQuery;
            select += "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    select += "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    select += "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }


            // The rewrite covers @Period and @Emp_No in the fixed text as well as any '@' in the
            // appended filters.
            select = select.Replace("@", dbconn.ParamSyntax);

            // Emp_No comes from employee.No, and Period is the raw Period.Value compared with
            // PGRP_TRX.PERIOD.
            param = new Dictionary<string, Object> { { dbconn.ParamSyntax + "Period",period.Value },
                {dbconn.ParamSyntax + "Emp_No" ,employee.No} };
                        
            // This uses the same error path as the other reports: an ErrMsg becomes an exception,
            // the transaction is rolled back and the exception is rethrown.
            try
            {
                dbconn.FillTable(select, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally { param = null; }                        
            return dt;
        }
        #endregion

        #region 人力资源报表-按离开部门查询
        /// <summary>
        /// 人力资源报表-按离开部门查询 
        /// </summary>
        /// <param name="department"></param>
        /// <param name="query"></param>
        /// <param name="period"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public System.Data.DataTable LoadManPowerExitbyDepartmentandQueryandPeriod(Department department,BO.Query query, BO.Period period, DbConnect dbconn)
        {
            DataTable dt = new System.Data.DataTable();
            // Lists employees of @Department whose TERMINATION_DATE falls in @Year/@Month and who
            // have a GROSS_WAGE P_HTRX row for @PERIOD. The PAYCODE test in WHERE drops employees
            // without that row. AMT_EE is read from the previous month's P_HTRX row, whose period
            // is built from Curdate minus one month as the year followed by RIGHT(100+month, 2).
            // For example, 20240101 becomes 2023-12-01, 100+12=112 gives '12', and the result is
            // '202312'. For March, 100+2=102 gives '02'. Query.Decrypt supplies the expression
            // used to read AMT_EE for the current IsEncrypt setting.
            string select = @"select row_number() over(order by EMPLOYEE.emp_no) as rownum, EMPLOYEE.EMP_NO,'' as kpj,EMP_NAME,
(SELECT " + Query.Decrypt("P1.AMT_EE", dbconn.IsEncrypt) + @" AMT_EE FROM P_HTRX P1 WHERE P1.EMPCODE=P_HTRX.EMPCODE 
AND P1.PAYCODE=P_HTRX.PAYCODE and P1.DEPARTMENT=DEPARTMENT_CODE 
AND P1.PERIOD= CONCAT(Year(Convert(datetime, DateAdd(month, -1, Convert(date, convert(date,@Curdate))))),RIGHT(100+MONTH(Convert(datetime, DateAdd(month, -1, Convert(date, convert(date,@Curdate))))),2))) AMT_EE ,
EMPLOYEE.REASON_TERMINATE_CODE REMARK 
 from EMPLOYEE left join TERMINATION on TERMINATION.EMP_NO=EMPLOYEE.EMP_NO left join P_HTRX on P_HTRX.EMPCODE=EMPLOYEE.EMP_NO  and P_HTRX.PERIOD=@PERIOD
 where  DEPARTMENT_CODE=@Department and p_htrx.PAYCODE='GROSS_WAGE' 
 AND (EMPLOYEE.TERMINATION_DATE IS NOT NULL AND YEAR(EMPLOYEE.TERMINATION_DATE)=@Year
 AND MONTH(EMPLOYEE.TERMINATION_DATE)=@Month )";

            // These filters are appended after the termination-date test, so they narrow the
            // department's exits further.
            select += "\r\n " + query.UQuery;
            select += "\r\n " + query.XQuery;
            if (query.WageQuery == "Y")
                select += "\r\n and EMPLOYEE.EMP_NO='' ";
            else if (query.WageQuery == "Q")
                select += "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";


            // Curdate, PERIOD, Year, Month and Department placeholders all become ParamSyntax
            // names here.
            select = select.Replace("@", dbconn.ParamSyntax);

            // Year and Month come from period as separate values and are compared with YEAR() and
            // MONTH() of TERMINATION_DATE. Curdate uses the same Value + "01" form as the monthly
            // manpower report.
            param = new Dictionary<string, Object> { { dbconn.ParamSyntax + "PERIOD", period.Value }, 
                    {dbconn.ParamSyntax + "Year" ,period.Year},
                    {dbconn.ParamSyntax + "Month", period.Month},
                    {dbconn.ParamSyntax + "Curdate",period.Value+"01"},
                    {dbconn.ParamSyntax + "Department" ,department.Code} };
                        
            // Read failures follow the shared pattern: ErrMsg is checked, the transaction is
            // rolled back and the exception is rethrown.
            try
            {
                dbconn.FillTable(select, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally { param = null; }                       
            return dt;            
        }
        #endregion

        #region 人力资源报表-离职雇员查询
        /// <summary>
         /// 人力资源报表-离职雇员查询
         /// </summary>
         /// <param name="query"></param>
         /// <param name="period"></param>
         /// <param name="dbconn"></param>
         /// <returns></returns>
         public System.Data.DataTable LoadTerminatedEmployeebyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            DataTable dt = new System.Data.DataTable();
            // Lists employees whose LAST_PAYMENT_DATE lies between the START_DATE and END_DATE of
            // their pay group's PGRP_TRX row for the P_HTRX period. It shows gross wage and INCO
            // for @PERIOD, with missing amounts shown as 0. The range subqueries use
            // P_HTRX.PERIOD, so an employee with no Gross_wage row for the period gets null
            // bounds, the BETWEEN test is not true, and the employee is left out.
            string select = @"select  row_number() over(order by EMPLOYEE.emp_no) as rownum,INCOME_TAX_AC_NO ,EMPLOYEE.emp_name,isnull(" + Query.Decrypt("P_HTRX.AMT_EE", dbconn.IsEncrypt) + @" ,0) as gross_wage,isnull(" + Query.Decrypt("P_HTRX2.AMT_EE", dbconn.IsEncrypt) + @" ,0) as inco
 from EMPLOYEE
 left join P_HTRX on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PayCode='Gross_wage' and P_HTRX.PERIOD=@PERIOD
 left join P_HTRX P_HTRX2 on employee.EMP_NO=P_HTRX2.EMPCODE and P_HTRX2.PayCode='INCO'  and P_HTRX2.PERIOD=@PERIOD
 where   LAST_PAYMENT_DATE between  
  (select top 1 START_DATE from PGRP_TRX B where B.PERIOD=P_HTRX.PERIOD and B.PAY_GROUP=employee.PAY_GROUP)
 and (select top 1 END_DATE from PGRP_TRX B where B.PERIOD=P_HTRX.PERIOD and B.PAY_GROUP=employee.PAY_GROUP) ";

            // The filter fragments are appended after the BETWEEN range, so they narrow the
            // terminated list.
            select += "\r\n " + query.UQuery;
            select += "\r\n " + query.XQuery;
            if (query.WageQuery == "Y")
                select += "\r\n and EMPLOYEE.EMP_NO='' ";
            else if (query.WageQuery == "Q")
                select += "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";


            select = select.Replace("@", dbconn.ParamSyntax);

            // Only PERIOD is bound, and both P_HTRX joins use it.
            param = new Dictionary<string, Object> { { dbconn.ParamSyntax + "PERIOD", period.Value }};
                        
            // Failures roll back dbconn's transaction and are rethrown after the ErrMsg check.
            try
            {
                dbconn.FillTable(select, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally { param = null; }                      
            return dt;
        }
        #endregion

        #region 人力资源报表-新入职员工查询
        /// <summary>
        /// 人力资源报表-新入职员工查询 
        /// </summary>
        /// <param name="query"></param>
        /// <param name="period"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public System.Data.DataTable LoadNewEmployeebyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            DataTable dt = new System.Data.DataTable();
            // Lists employees whose HIRED_DATE lies between StartDate and EndDate inclusive. A
            // null DEPENDENT_CHILD is reported as 0.
            string select = @"select row_number() over(order by emp_no) as rownum,INCOME_TAX_AC_NO ,emp_name,MARITAL_STATUS,ISNULL(DEPENDENT_CHILD,0) as dependent_child
 from EMPLOYEE
 where HIRED_DATE between @startdate and @enddate";
            select += "\r\n " + query.UQuery;
            select += "\r\n " + query.XQuery;
            if (query.WageQuery == "Y")
                select += "\r\n and EMPLOYEE.EMP_NO='' ";
            else if (query.WageQuery == "Q")
                select += "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";

            // The startdate and enddate placeholders are rewritten together with any '@' in the
            // appended filters.
            select = select.Replace("@", dbconn.ParamSyntax);
            // The bounds are Period.StartDate and Period.EndDate as given, not a month derived
            // from Value as in the monthly manpower report.
            param = new Dictionary<string, Object> { { dbconn.ParamSyntax + "startdate", period.StartDate }, 
                    {dbconn.ParamSyntax + "enddate",period.EndDate} };
                        
            try
            {
                dbconn.FillTable(select, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally { param = null; }                      
            return dt;
        }
        #endregion

        #region 人力资源报表-新办税号员工查询
        /// <summary>
        /// 人力资源报表-新办税号员工查询 
        /// </summary>
        /// <param name="query"></param>
        /// <param name="period"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public System.Data.DataTable LoadNewTaxAccountEmployeebyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            DataTable dt = new System.Data.DataTable();
            // Lists employees whose EMPMISC.DATE1 lies in the period. EMPMISC is a LEFT JOIN, but
            // the WHERE test on DATE1 removes employees with no EMPMISC row, because a null DATE1
            // never satisfies BETWEEN.
            string select = @"select row_number() over(order by EMPLOYEE.emp_no) as rownum,INCOME_TAX_AC_NO ,DATE1,emp_name
 from EMPLOYEE  left join EMPMISC on EMPLOYEE.EMP_NO=EMPMISC.EMP_NO
 where DATE1 between @startdate and @enddate";

            select += "\r\n " + query.UQuery;
            select += "\r\n " + query.XQuery;
            if (query.WageQuery == "Y")
                select += "\r\n and EMPLOYEE.EMP_NO='' ";
            else if (query.WageQuery == "Q")
                select += "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";


            select = select.Replace("@", dbconn.ParamSyntax);

            // This uses the same StartDate/EndDate pair as the new-hire report, so both reports
            // cover the same span for one Period.
            param = new Dictionary<string, Object> { { dbconn.ParamSyntax + "startdate", period.StartDate }, 
                    {dbconn.ParamSyntax + "enddate",period.EndDate} };
                        
            try
            {
                dbconn.FillTable(select, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally { param = null; }
            return dt;                     
        }
        #endregion

        #region 个人税表列印-按切结信息查询
        /// <summary>
        /// 个人税表列印-按切结信息查询
        /// </summary>
        /// <param name="employee"></param>
        /// <param name="query"></param>
        /// <param name="period"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public System.Data.DataTable LoadCutEvidencebyEmployeeandQueryandPeriod(Employee employee,BO.Query query, BO.Period period, DbConnect dbconn)
        {
            DataTable dt = new System.Data.DataTable();
            // Returns the cut-evidence row for the single employee @EMP_NO: char1, address lines,
            // gross wage and INCO, with missing amounts shown as 0. amounttext is an empty column
            // for the report to fill. The INCO join matches on P_HTRX.PERIOD rather than @PERIOD,
            // so INCO is found only when a Gross_wage row for the period exists. The same
            // LAST_PAYMENT_DATE test as the employee info report excludes employees last paid
            // before the period.
            string select = @"select char1,income_tax_ac_no,emp_name,EMPLOYEE.addr1,EMPLOYEE.addr2,ISNULL( " + Query.Decrypt("P_HTRX.AMT_EE", dbconn.IsEncrypt) + @" ,0) as Gross_wage,ISNULL(" + Query.Decrypt("P_HTRX2.AMT_EE", dbconn.IsEncrypt) + @" ,0) as inco,'' as amounttext from EMPLOYEE 
 left join EMPMISC on EMPLOYEE.EMP_NO=EMPMISC.EMP_NO
 left join P_HTRX on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PayCode='Gross_wage' and P_HTRX.PERIOD=@PERIOD
 left join P_HTRX P_HTRX2 on employee.EMP_NO=P_HTRX2.EMPCODE and P_HTRX2.PayCode='INCO' and P_HTRX.PERIOD=P_HTRX2.PERIOD
 where EMPLOYEE.EMP_NO=@EMP_NO
 and  (LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP))";


            select += "\r\n " + query.UQuery;
            select += "\r\n " + query.XQuery;
            if (query.WageQuery == "Y")
                select += "\r\n and EMPLOYEE.EMP_NO='' ";
            else if (query.WageQuery == "Q")
                select += "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";


            select = select.Replace("@", dbconn.ParamSyntax);

            // PERIOD and EMP_NO are bound. The caller's employee.No picks the single row.
            param = new Dictionary<string, Object> { { dbconn.ParamSyntax + "PERIOD", period.Value },
                {dbconn.ParamSyntax + "EMP_NO" ,employee.No} };
                        
            try
            {
                // The shared error path applies: an ErrMsg becomes an exception, the transaction
                // is rolled back and the exception is rethrown.
                dbconn.FillTable(select, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally { param = null; }                        
            return dt;
        }
        #endregion

        #region 个人所得税降税统计表-按签约和报到时间查询
        /// <summary>
        /// 个人所得税降税统计表-按签约和报到时间查询 
        /// </summary>
        /// <param name="tenureService"></param>
        /// <param name="query"></param>
        /// <param name="period"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public System.Data.DataTable LoadGrossWageandIncobyTenureServiceandQueryandPeriod(Code tenureService, BO.Query query, BO.Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Returns one summary row: the count of distinct employees with a matching EMPLOYMT
            // record of the @tenure TENURE_SERV code that took effect on or before @enddate, plus
            // their summed gross wage and INCO for @period. Missing sums become 0. Because
            // EMPLOYMT is an inner join, employees with no such record are not counted.
            string select = @"select count(distinct EMPLOYEE.EMP_NO)as employeecount,
 isnull(sum(" + Query.Decrypt("ph.AMT_EE", dbconn.IsEncrypt) + @"), 0) as GrossWage,
 isnull(sum(" + Query.Decrypt("phinco.AMT_EE", dbconn.IsEncrypt) + @"), 0) as Inco from EMPLOYEE
 left join P_HTRX ph on ph.EMPCODE = EMPLOYEE.emp_no and ph.PAYCODE = 'Gross_wage' and ph.PERIOD = @period
 left join P_HTRX phinco on phinco.EMPCODE = EMPLOYEE.emp_no and phinco.PAYCODE = 'inco' and phinco.PERIOD = @period
 inner join  EMPLOYMT on EMPLOYMT.EMP_NO = EMPLOYEE.EMP_NO and EMPLOYMT.EFFECTIVE_DATE <= @enddate  and EMPLOYMT.TENURE_SERV = @tenure";

            // Here the filter fragments are appended right after the EMPLOYMT join's ON condition
            // and before the WHERE clause added below. They therefore extend that join condition,
            // and any fragment must be valid in that position.
            select += "\r\n " + query.UQuery;
            select += "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    select += "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    select += "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }
            select += @"
 where LAST_PAYMENT_DATE is NULL
 or LAST_PAYMENT_DATE > (select top 1 START_DATE from PGRP_TRX B where B.PERIOD = @period and B.PAY_GROUP = EMPLOYEE.PAY_GROUP )";
            // The rewrite runs only after the WHERE clause is appended, so @period inside the
            // PGRP_TRX subquery is converted as well.
            select = select.Replace("@", dbconn.ParamSyntax);
            // Four entries are bound: period, year, enddate and tenure (from tenureService.CODE).
            // The SQL text refers to period, enddate and tenure.
            param = new Dictionary<string, Object> { { dbconn.ParamSyntax + "period", period.Value }, { dbconn.ParamSyntax + "year",period.Year },
                {dbconn.ParamSyntax + "enddate",period.EndDate}, {dbconn.ParamSyntax + "tenure" ,tenureService.CODE}};
           
            try
            {
                // Failures are rolled back on dbconn's transaction and rethrown, like the other
                // reports.
                dbconn.FillTable(select, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally { param = null; }
            return dt;
        }
        #endregion

        #region 个人税表列印-按切结信息查询
        /// <summary>
        /// 个人税表列印-按切结信息查询 
        /// </summary>
        /// <param name="query"></param>
        /// <param name="period"></param>
        /// <param name="dbconn"></param>
        /// <returns></returns>
        public System.Data.DataTable LoadCutEvidencebyQueryandPeriod(BO.Query query, BO.Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Lists employees, numbered by EMP_NO, who have at least one EMPLOYMT record taking
            // effect within startdate and enddate with TENURE_SERV 'PUP' or 'PN'. The DISTINCT
            // subquery keeps one row per employee even if several such records exist. char1 and
            // date2 come from EMPLOYMT's companion EMPMISC row, and gross wage and INCO for
            // @PERIOD default to 0. Employees last paid before the pay group's period start are
            // left out.
            string select = @"select row_number() over(order by EMPLOYEE.emp_no) as rownum,income_tax_ac_no,emp_name,char1,date2,ISNULL(" + Query.Decrypt("P_HTRX.AMT_EE", dbconn.IsEncrypt) + @" ,0) as Gross_wage,ISNULL(" + Query.Decrypt("P_HTRX2.AMT_EE", dbconn.IsEncrypt) + @" ,0) as inco from EMPLOYEE 
 left join EMPMISC on EMPLOYEE.EMP_NO=EMPMISC.EMP_NO
 left join P_HTRX on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE and P_HTRX.PayCode='Gross_wage' and P_HTRX.PERIOD=@PERIOD
 left join P_HTRX P_HTRX2 on employee.EMP_NO=P_HTRX2.EMPCODE and P_HTRX2.PayCode='INCO' and P_HTRX2.PERIOD=@PERIOD
 inner join (select distinct EMP_NO from EMPLOYMT where EFFECTIVE_DATE between @startdate and @enddate and TENURE_SERV in ('PUP','PN')) EMPLOYMT on EMPLOYMT.EMP_NO=EMPLOYEE.EMP_NO 
 where 
   (LAST_PAYMENT_DATE is NULL or LAST_PAYMENT_DATE>(select top 1 START_DATE from PGRP_TRX B where B.PERIOD=@Period and B.PAY_GROUP=EMPLOYEE.PAY_GROUP))";

            // Unlike the tenure summary, these filters come after the WHERE condition, so they
            // narrow the row list directly.
            select += "\r\n " + query.UQuery;
            select += "\r\n " + query.XQuery;
            switch (query.WageQuery)
            {
                case "Y":
                    select += "\r\n and EMPLOYEE.EMP_NO='' ";
                    break;
                case "Q":
                    select += "\r\n and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ")";
                    break;
            }


            select = select.Replace("@", dbconn.ParamSyntax);
            // PERIOD, startdate and enddate are bound. The PGRP_TRX subquery's @Period is written
            // in different case from the PERIOD key.
            param = new Dictionary<string, Object> { { dbconn.ParamSyntax + "PERIOD", period.Value }, {dbconn.ParamSyntax + "startdate", period.StartDate},
                {dbconn.ParamSyntax + "enddate" ,period.EndDate}};

            try
            {
                // Failures follow the common pattern: the ErrMsg check, then rollback and rethrow.
                dbconn.FillTable(select, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            }
            catch (Exception ex)
            {
                dbconn.TransRollback();
                throw ex;
            }
            finally { param = null; }
            // The table is returned only after a successful fill. On failure the method exits
            // through the catch instead.
            return dt;
        }
        #endregion
    }
}
