/*
 * Writes imported employee service, employment, address and leave-scheme records into payroll
 * tables, and reads the company and statutory settings they rely on, all through the caller's
 * DbConnect and its current transaction dbconn.dbTrans. Each method builds SQL with @
 * placeholders, swaps every @ for dbconn.ParamSyntax, fills the shared param dictionary with
 * matching prefixed keys, runs the statement, and turns a non-empty dbconn.ErrMsg into an
 * exception. The three EMPSERV writers ask GET_FIELD_BY_CODE whether an extra creation-date column
 * joins the statement. Because param is one member reused by these methods and set to null
 * afterwards, calls on the same instance must not overlap.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Lorrerex.eSolution.Class;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class ImportModuleDAL
    {
        /// <summary>
        /// Updates the EMPSERV row for obj.EMP_NO and obj.PERIOD with the movement code, status,
        /// salaries, current and OLD_* organisation values, dates and AGE, plus a creation-date
        /// column when the code maps to one.
        /// </summary>
        public void UPDATE_EMPSERV(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            string _field = "";

            // An empty result means this movement code stamps no creation-date column, and the
            // {mycolumn} marker is later removed.
            _field = GET_FIELD_BY_CODE(obj.CODE);
            // Salary columns are spliced in as text returned by Query.Encrypt, which is given
            // dbconn.IsEncrypt, rather than bound as parameters. EMPLOYMENT_TYPE is included only
            // when obj.EmploymentType is non-empty. Each optional piece ends with a comma, so AGE,
            // which has none, must stay the last SET item.
            string _qry = @" UPDATE EMPSERV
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
 OLD_DIVISION=@OldDivision,
 OLD_CATEGORY=@OldCategory,
 OLD_DEPARTMENT=@OldDepartment,
 OLD_COMPANY=@OldCompany,
 OLD_SECTION=@OldSection,
 OLD_COST_CENTRE=@OldCostCentre,
 OLD_OCCUPATION=@OldOccupation,
 OLD_GRADE=@OldGrade,
 OLD_JOBGRADE=@OldJobGrade,
 OLD_PROGRESSION=@OldProgression, " + (!string.IsNullOrEmpty(obj.EmploymentType) ? @"
 EMPLOYMENT_TYPE=@EMPLOYMENT_TYPE," : "") + @"
 {mycolumn}
 AGE=@Age
 WHERE EMP_NO=@EmpNo AND PERIOD=@sPeriod;";
            // Keys carry the ParamSyntax prefix so they match the placeholders after the @ swap
            // below. EMPLOYMENT_TYPE is added even when its column is left out of the SET list.
            param = (new Dictionary<string, object>(){{dbconn.ParamSyntax+"EmpNo", obj.EMP_NO}, 
                {dbconn.ParamSyntax+"sPeriod", obj.PERIOD}, 
                {dbconn.ParamSyntax+"Code", obj.CODE}, 
                {dbconn.ParamSyntax+"EmpStatus", obj.EMPSTATUS}, 
                {dbconn.ParamSyntax+"CostCentre", obj.COSTCENTRE},
                {dbconn.ParamSyntax+"Category", obj.CATEGORY}, 
                {dbconn.ParamSyntax+"Company", obj.COMPANY}, 
                {dbconn.ParamSyntax+"Department", obj.DEPARTMENT}, 
                {dbconn.ParamSyntax+"Occupation", obj.OCCUPATION}, 
                {dbconn.ParamSyntax+"Section", obj.SECTION}, 
                {dbconn.ParamSyntax+"Division", obj.DIVISION}, 
                {dbconn.ParamSyntax+"Grade", obj.GRADE}, 
                {dbconn.ParamSyntax+"JobGrade", obj.JOBGRADE}, 
                {dbconn.ParamSyntax+"GrossWage", obj.GROSSWAGE}, 
                {dbconn.ParamSyntax+"Age", obj.AGE}, 
                {dbconn.ParamSyntax+"EMPLOYMENT_TYPE", obj.EmploymentType},
                {dbconn.ParamSyntax+"OldDepartment", obj.OLD_DEPARTMENT}, 
                {dbconn.ParamSyntax+"OldDivision", obj.OLD_DIVISION}, 
                {dbconn.ParamSyntax+"OldCategory", obj.OLD_CATEGORY}, 
                {dbconn.ParamSyntax+"OldCompany", obj.OLD_COMPANY}, 
                {dbconn.ParamSyntax+"OldSection", obj.OLD_SECTION}, 
                {dbconn.ParamSyntax+"OldCostCentre", obj.OLD_COST_CENTRE}, 
                {dbconn.ParamSyntax+"OldOccupation", obj.OLD_OCCUPATION}, 
                {dbconn.ParamSyntax+"OldGrade", obj.OLD_GRADE}, 
                {dbconn.ParamSyntax+"OldJobGrade",obj.OLD_JOBGRADE }, 
                {dbconn.ParamSyntax+"OldProgression", obj.OLD_PROGRESSION}});
            // Example: CODE "FJOIN" gives NEWHIRE_CREATION_DATE, so the SET list gains
            // NEWHIRE_CREATION_DATE=@NEWHIRE_CREATION_DATE, bound to obj.CREATION_DATE. The
            // dictionary key and the placeholder share the same name.
            if (_field != String.Empty)
            {
                param.Add(dbconn.ParamSyntax+_field, obj.CREATION_DATE);
                _qry = _qry.Replace("{mycolumn}", _field + "=@" + _field + ",");
            }
            else
                _qry = _qry.Replace("{mycolumn}", "");

            // DateTime.MinValue is the "no date" value and is written as NULL. Any other date is
            // stored as given. PAY_EFFECTIVE_DATE below follows the same rule.
            if (obj.PROGRESSION_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax+"EffectiveDate", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax+"EffectiveDate", obj.PROGRESSION_DATE);
            }

            if (obj.PAY_EFFECTIVE_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax+"PaymentDate", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax+"PaymentDate", obj.PAY_EFFECTIVE_DATE);
            }
            // This swap runs after {mycolumn} is filled, so the @ in the added column text is
            // converted too. Moving it earlier would leave that placeholder unconverted.
            _qry = _qry.Replace("@", dbconn.ParamSyntax);


            try
            {
                // Only the row keyed by EMP_NO and PERIOD is touched. If no such row exists,
                // nothing is inserted.
                dbconn.ExecuteNonQuery(_qry, dbconn.dbTrans, param);
            }
            catch(Exception ex)
            {
                // The exception leaves the method only after finally has cleared param.
                throw ex;
            }
            finally
            {
                param = null;
            }
            // DbConnect can also report a failure through ErrMsg. A non-empty message is raised as
            // an exception, so callers see a single failure path.
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
        }

        /// <summary>
        /// Same update as UPDATE_EMPSERV, except that the OLD_* snapshot columns and GROSS_WAGE are
        /// not in the SET list and keep their stored values. Only current organisation values,
        /// code, status, salaries, dates, employment type, optional creation date and AGE change.
        /// </summary>
        public void UPDATE_NEW_EMPSERV(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            string _field;

            _field = GET_FIELD_BY_CODE(obj.CODE);
            string _qry = @" UPDATE EMPSERV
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
 JOB_GRADE=@JobGrade," + (!string.IsNullOrEmpty(obj.EmploymentType) ? @"
 EMPLOYMENT_TYPE=@EMPLOYMENT_TYPE," : "") + @"
 {mycolumn}
 AGE=@Age
 WHERE EMP_NO=@EmpNo AND PERIOD=@sPeriod;";
            param = (new Dictionary<string, object>(){{dbconn.ParamSyntax+"EmpNo", obj.EMP_NO}, 
                {dbconn.ParamSyntax+"sPeriod", obj.PERIOD}, 
                {dbconn.ParamSyntax+"Code", obj.CODE}, 
                {dbconn.ParamSyntax+"EmpStatus", obj.EMPSTATUS}, 
                {dbconn.ParamSyntax+"CostCentre", obj.COSTCENTRE},
                {dbconn.ParamSyntax+"Category", obj.CATEGORY}, 
                {dbconn.ParamSyntax+"Company", obj.COMPANY}, 
                {dbconn.ParamSyntax+"Department", obj.DEPARTMENT}, 
                {dbconn.ParamSyntax+"Occupation", obj.OCCUPATION}, 
                {dbconn.ParamSyntax+"Section", obj.SECTION}, 
                {dbconn.ParamSyntax+"Division", obj.DIVISION}, 
                {dbconn.ParamSyntax+"Grade", obj.GRADE}, 
                {dbconn.ParamSyntax+"JobGrade", obj.JOBGRADE}, 
                {dbconn.ParamSyntax+"GrossWage", obj.GROSSWAGE}, 
                {dbconn.ParamSyntax+"Age", obj.AGE}, 
                {dbconn.ParamSyntax+"EMPLOYMENT_TYPE", obj.EmploymentType}
            });
            // With an empty field, {mycolumn} vanishes and JOB_GRADE or EMPLOYMENT_TYPE keeps its
            // trailing comma before AGE.
            if (_field != String.Empty)
            {
                param.Add(dbconn.ParamSyntax+_field, obj.CREATION_DATE);
                _qry = _qry.Replace("{mycolumn}", _field + "=@" + _field + ",");
            }
            else
                _qry = _qry.Replace("{mycolumn}", "");

            if (obj.PROGRESSION_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax+"EffectiveDate", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax+"EffectiveDate", obj.PROGRESSION_DATE);
            }

            if (obj.PAY_EFFECTIVE_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax+"PaymentDate", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax+"PaymentDate", obj.PAY_EFFECTIVE_DATE);
            }


            // As in UPDATE_EMPSERV, the swap follows the placeholder fill so the optional column's
            // @ is converted.
            _qry = _qry.Replace("@", dbconn.ParamSyntax);


            try
            {
                dbconn.ExecuteNonQuery(_qry, dbconn.dbTrans, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
        }

        /// <summary>
        /// Maps a movement code to the EMPSERV column that records when that kind of movement was
        /// created. Matching is exact and case-sensitive, so "rejoin", a null code or any unlisted
        /// code yields the empty string.
        /// </summary>
        private string GET_FIELD_BY_CODE(string code)
        {
            string field;
            // Three rejoin spellings share one column, and the resign group covers RESIGNED,
            // TERMINATED, PURGE and RESIGN.
            if (code == "REJOIN" || code == "REHIRED" || code == "REHIRE")
            {
                field = "REJOIN_CREATION_DATE";
            }
            else if (code == "FSTART" || code == "FJOIN")
            {
                field = "NEWHIRE_CREATION_DATE";
            }
            else if (code == "RESIGNED" || code == "TERMINATED" || code == "PURGE" || code == "RESIGN")
            {
                field = "RESIGN_CREATION_DATE";
            }
            else
            {
                field = "";
            }
            return field;
        }

        /// <summary>
        /// Recomputes LEN_OF_SVS_YRS and LEN_OF_SVS_MTH on the EMPSERV row for one employee and
        /// period. It counts whole months from EMPLOYEE.HIRED_DATE to the date formed by appending
        /// '01' to PERIOD. That text must be a date SQL Server can parse.
        /// </summary>
        public void UPDATE_SERVICE_YEAR_AN_DMONTH(string EMPNO, string PERIOD, DbConnect dbconn)
        {
            string _qry = "UPDATE EMPSERV SET LEN_OF_SVS_YRS=A.SER_YEAR,LEN_OF_SVS_MTH=A.SER_MONTH " +
        "FROM " +
        "( " +
        "SELECT EMPLOYEE.EMP_NO,PERIOD, " +
        "(CASE WHEN (DATEDIFF(M, HIRED_DATE, PERIOD+'01') % 12)=11 THEN (DATEDIFF(M, HIRED_DATE, PERIOD+'01') / 12)+1 ELSE (DATEDIFF(M, HIRED_DATE, PERIOD+'01') / 12) END)SER_YEAR, " +
        "(CASE WHEN (DATEDIFF(M, HIRED_DATE, PERIOD+'01') % 12)=11 THEN '' ELSE (DATEDIFF(M, HIRED_DATE, PERIOD+'01') % 12)+1 END)SER_MONTH " +
        "FROM EMPSERV,EMPLOYEE " +
        "WHERE EMPSERV.EMP_NO=EMPLOYEE.EMP_NO " +
        "AND EMPLOYEE.EMP_NO=@" + "EMP_NO " +
        "AND PERIOD = @" + "PERIOD " +
        ")A " +
        "WHERE A.EMP_NO=EMPSERV.EMP_NO AND EMPSERV.PERIOD=A.PERIOD ";
            // The swap runs before the dictionary is built; both sides use the same prefix.
            _qry = _qry.Replace("@", dbconn.ParamSyntax);
            // This method uses its own local dictionary rather than the shared param.
            Dictionary<string, object> _param = new Dictionary<string, object>(){{dbconn.ParamSyntax+"EMP_NO", EMPNO},
       {dbconn.ParamSyntax+"PERIOD", PERIOD}};
            try
            {
                dbconn.ExecuteNonQuery(_qry, dbconn.dbTrans, _param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                _param = null;
            }
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
        }

        public void INSERT_EMPSERV(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            string _field;

            _field = GET_FIELD_BY_CODE(obj.CODE);

            // The column list runs NEW_SALARY, OLD_SALARY, INCREMENT_SALARY, and the Query.Encrypt
            // texts in VALUES follow that same order, so both lists must be changed together. The
            // column list and the VALUES list include EMPLOYMENT_TYPE under the same condition to
            // keep their counts equal.
            string _qry = @" INSERT INTO EMPSERV (EMP_NO, PERIOD, CODE, EMP_STATUS, NEW_SALARY, OLD_SALARY, INCREMENT_SALARY, EFFECTIVE_DATE, 
 PAYMENT_DATE, COST_CENTRE, CATEGORY, COMPANY, DEPARTMENT, OCCUPATION, SECTION, DIVISION, GRADE, JOB_GRADE,
 GROSS_WAGE, OLD_DIVISION, OLD_CATEGORY, OLD_DEPARTMENT, OLD_COMPANY, OLD_SECTION, OLD_COST_CENTRE, OLD_OCCUPATION,
 OLD_GRADE, OLD_JOBGRADE, " + (!string.IsNullOrEmpty(obj.EmploymentType) ? @"
 EMPLOYMENT_TYPE," : "") + @"
 AGE
 {mycolumn})
 VALUES ( 
 @EmpNo, @sPeriod, @Code, @EmpStatus," +
        Query.Encrypt(obj.NEW_SALARY.ToString(), dbconn.IsEncrypt) + "," + Query.Encrypt(obj.OLD_SALARY.ToString(), dbconn.IsEncrypt) + "," +
        Query.Encrypt(obj.INCREMENT_AMT.ToString(), dbconn.IsEncrypt) + @",
 @EffectiveDate,
 @PaymentDate, @CostCentre, @Category, @Company, @Department, @Occupation, @Section, @Division, @Grade, @JobGrade,
 @GrossWage, @Division, @Category, @Department, @Company, @Section, @CostCentre, @Occupation,
 @Grade, @JobGrade, " + (!string.IsNullOrEmpty(obj.EmploymentType) ? @"
 @EMPLOYMENT_TYPE," : "") + @"
 @Age {mycolumnval} )";
            // Here the @ swap runs before the markers are filled, so the value placeholder added
            // below is built with dbconn.ParamSyntax directly instead of @.
            _qry = _qry.Replace("@", dbconn.ParamSyntax);

            param = (new Dictionary<string, object>(){{dbconn.ParamSyntax+"EmpNo", obj.EMP_NO}, 
                {dbconn.ParamSyntax+"sPeriod", obj.PERIOD}, 
                {dbconn.ParamSyntax+"Code", obj.CODE}, 
                {dbconn.ParamSyntax+"EmpStatus", obj.EMPSTATUS}, 
                {dbconn.ParamSyntax+"CostCentre", obj.COSTCENTRE},
                {dbconn.ParamSyntax+"Category", obj.CATEGORY}, 
                {dbconn.ParamSyntax+"Company", obj.COMPANY}, 
                {dbconn.ParamSyntax+"Department", obj.DEPARTMENT}, 
                {dbconn.ParamSyntax+"Occupation", obj.OCCUPATION}, 
                {dbconn.ParamSyntax+"Section", obj.SECTION}, 
                {dbconn.ParamSyntax+"Division", obj.DIVISION}, 
                {dbconn.ParamSyntax+"Grade", obj.GRADE}, 
                {dbconn.ParamSyntax+"JobGrade", obj.JOBGRADE}, 
                {dbconn.ParamSyntax+"GrossWage", obj.GROSSWAGE}, 
                {dbconn.ParamSyntax+"Age", obj.AGE}, 
                {dbconn.ParamSyntax+"EMPLOYMENT_TYPE", obj.EmploymentType}});
            if (_field != String.Empty)
            {
                param.Add(dbconn.ParamSyntax+_field, obj.CREATION_DATE);
                // The optional column follows AGE with a leading comma. Example: CODE "RESIGN"
                // appends ",RESIGN_CREATION_DATE" to the columns and the prefixed
                // RESIGN_CREATION_DATE placeholder to VALUES, bound to obj.CREATION_DATE.
                _qry = _qry.Replace("{mycolumn}", "," + _field);
                _qry = _qry.Replace("{mycolumnval}", "," + dbconn.ParamSyntax + _field);
            }
            else
            {
                // Both markers must be removed together, or the column and value counts would
                // differ.
                _qry = _qry.Replace("{mycolumn}", "");
                _qry = _qry.Replace("{mycolumnval}", "");
            }

            // MinValue dates become NULL, as in the update methods.
            if (obj.PROGRESSION_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax+"EffectiveDate", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax+"EffectiveDate", obj.PROGRESSION_DATE);
            }


            if (obj.PAY_EFFECTIVE_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax+"PaymentDate", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax+"PaymentDate", obj.PAY_EFFECTIVE_DATE);
            }
            try
            {
                dbconn.ExecuteNonQuery(_qry, dbconn.dbTrans, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
        }

        /// <summary>
        /// Returns the Statutory rows for obj.COMPANYCODE with their Statutory_Codes details for
        /// obj.COUNTRY, filled by FillTable inside the current transaction.
        /// </summary>
        public DataTable LOAD_STATUTORY_COMPANY_COUNTRY(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            DataTable _dt = new DataTable();

            // Because the WHERE clause tests Statutory_Codes.Country, Statutory rows with no
            // matching code row are dropped. Only matched pairs come back, with every column of
            // both tables.
            string _qry = "Select * From Statutory " +
            " left join Statutory_Codes on Statutory_Codes.CODE=Statutory.TransType and Statutory_Codes.Country=Statutory.Country" +
            " where CompanyCode=" + "@CompanyCode" + " and Statutory_Codes.Country=@Country";
            _qry = _qry.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>(){{dbconn.ParamSyntax+"CompanyCode", obj.COMPANYCODE}, 
                 {dbconn.ParamSyntax+"Country", obj.COUNTRY}};
            try
            {
                dbconn.FillTable(_qry, dbconn.dbTrans, _dt, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            return _dt;
        }

        /// <summary>
        /// Reads the profile defaults (retire age, probation period, hired age) for one company. An
        /// unknown company yields an empty table rather than an error.
        /// </summary>
        public DataTable LOAD_COMPANY_DEFAULT(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            DataTable _dt = new DataTable();

            // Company links to its profile through Companies_Countries, so a company mapped to
            // several profiles returns one row per profile.
            string _qry = @"SELECT P.PROFILECODE, C.CompanyCode, P.RETIRE_AGE,P.PROBATION_PRD,P.HIRED_AGE 
 FROM PAYPARA1 P, Companies C, Companies_Countries CC WHERE P.PROFILECODE = CC.PROFILECODE 
 AND CC.CompanyCode = C.CompanyCode AND C.CompanyCode = @CompanyCode";

            _qry = _qry.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>(){{dbconn.ParamSyntax+"CompanyCode", obj.COMPANYCODE}};
            try
            {
                dbconn.FillTable(_qry, dbconn.dbTrans, _dt, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            return _dt;
        }

        /// <summary>
        /// Updates employment fields on the EMPLOYEE master row for obj.EMP_NO, including
        /// LASTUPDATEDATE taken from the object.
        /// </summary>
        public void UPDATE_EMPLOYEE_BY_EMPLOYMENT(EMPLOYMENT_OBJ obj, DbConnect dbconn)
        {
            string _qry = @"
 UPDATE EMPLOYEE
 SET  [PROBATION_PRD] = @PROBATION_PRD,
      [NS_SERVICE] = @NS_SERVICE,
      [RETIRE_AGE_DATE] = @RETIRE_AGE_DATE,
      [RETIRE_AGE] = @RETIRE_AGE,
      [IC_CHECK_NO] = @IC_CHECK_NO,
      [TERMINATION_STATUS] = @TERMINATION_STATUS,
      [FCURR_CODE] = @FCURR_CODE,
      [CONFIRM_DUE_DATE] = @CONFIRM_DUE_DATE,
      [CONFIRM_ON_DATE] = @CONFIRM_ON_DATE,
      [LASTUPDATEDATE] = @LASTUPDATEDATE
 WHERE  EMP_NO = @EMP_NO ";
            _qry = _qry.Replace("@", dbconn.ParamSyntax);
            // TERMINATION_STATUS is filled from obj.EMPLOYMENT_STATUS. The three date parameters
            // are added separately below because they may be NULL.
            param = new Dictionary<string, object>(){{dbconn.ParamSyntax+"PROBATION_PRD", obj.PROBATION_PRD}, 
                {dbconn.ParamSyntax+"NS_SERVICE", obj.NS_SERVICE}, 
               {dbconn.ParamSyntax+"RETIRE_AGE", obj.RETIRE_AGE}, 
              {dbconn.ParamSyntax+"IC_CHECK_NO", obj.IC_CHECK_NO}, 
              {dbconn.ParamSyntax+"TERMINATION_STATUS", obj.EMPLOYMENT_STATUS},
              {dbconn.ParamSyntax+"FCURR_CODE", obj.FCURR_CODE}, 
              {dbconn.ParamSyntax+"LASTUPDATEDATE", obj.LASTUPDATEDATE}, 
              {dbconn.ParamSyntax+"EMP_NO", obj.EMP_NO} 
            }
            ;
            // RETIRE_AGE_DATE, CONFIRM_DUE_DATE and CONFIRM_ON_DATE each treat DateTime.MinValue
            // as no date and store NULL.
            if (obj.RETIRE_AGE_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax+"RETIRE_AGE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax+"RETIRE_AGE_DATE", obj.RETIRE_AGE_DATE);
            }
            if (obj.CONFIRM_DUE_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax+"CONFIRM_DUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax+"CONFIRM_DUE_DATE", obj.CONFIRM_DUE_DATE);
            }

            if (obj.CONFIRM_ON_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax+"CONFIRM_ON_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax+"CONFIRM_ON_DATE", obj.CONFIRM_ON_DATE);
            }

            try
            {
                dbconn.ExecuteNonQuery(_qry, dbconn.dbTrans, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
        }

        /// <summary>
        /// Checks whether a code exists under a category in the CODE table by selecting the code
        /// itself back.
        /// </summary>
        public string GET_CODE_BY_CATEGORY_AND_CODE(CODE_OBJ obj, DbConnect dbconn)
        {
            string _qry = "SELECT CODE FROM CODE WHERE CODE=@CODE AND CATEGORY=@CATEGORY";
            _qry = _qry.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>(){{dbconn.ParamSyntax+"CODE", obj.CODE}, 
                 {dbconn.ParamSyntax+"CATEGORY", obj.CATEGORY}};
            // _Result starts empty, so the method returns an empty string unless ExecuteScalar
            // fills it.
            string _Result = string.Empty;
            try
            {
                dbconn.ExecuteScalar(_qry, dbconn.dbTrans, ref _Result, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            return _Result;
        }  

        /// <summary>
        /// Inserts one Addresses row for an employee, covering contact details and an emergency
        /// contact.
        /// </summary>
        public void INSERT_ADDRESSES(ADDRESS_OBJ obj, DbConnect dbconn)
        {
            string _qry = @"INSERT INTO Addresses
 ([SpouseName] 
 ,[EMP_NO] 
 ,[Country] 
 ,[Address1] 
 ,[Address2] 
 ,[Address3] 
 ,[City] 
 ,[Postal] 
 ,[EmergencyContact] 
 ,[ContactRelationship] 
 ,[AddressType] 
 ,[PhoneNumber] 
 ,[MobileNumber] 
 ,[FaxNumber] 
 ,[Email] 
 ,[COMPANYCODE] 
 ,[OFFICEEXT] 
  ,[ISDEFAULT]) 
 VALUES 
 (@SpouseName, 
 @EMP_NO, 
 @Country, 
 @Address1, 
 @Address2, 
 @Address3, 
 @City,  
 @Postal, 
 @EmergencyContact, 
 @ContactRelationship, 
 @AddressType, 
 @PhoneNumber, 
 @MobileNumber, 
 @FaxNumber, 
 @Email, 
 @COMPANYCODE, 
 @OFFICEEXT, 
 @ISDEFAULT)";
            _qry = _qry.Replace("@", dbconn.ParamSyntax);
            // Several columns take differently named properties: City gets obj.STATE,
            // EmergencyContact gets obj.PERSON_NAME, PhoneNumber gets obj.HOMENO, COMPANYCODE gets
            // obj.COMPANY and OFFICEEXT gets obj.OFFICEEX.
            param = new Dictionary<string, object>(){    {dbconn.ParamSyntax+"SpouseName", obj.SPOUSE_NAME },
                      {dbconn.ParamSyntax+"EMP_NO", obj.EMP_NO }, 
                 {dbconn.ParamSyntax+"Country", obj.COUNTRY },
      
      
                 {dbconn.ParamSyntax+"Address1", obj.ADDRESS1  },
                   {dbconn.ParamSyntax+"Address2", obj.ADDRESS2  },
                     {dbconn.ParamSyntax+"Address3", obj.ADDRESS3  },
                    {dbconn.ParamSyntax+"City", obj.STATE  },
                      {dbconn.ParamSyntax+"Postal", obj.POSTAL  },
                      {dbconn.ParamSyntax+"EmergencyContact", obj.PERSON_NAME  },
                      {dbconn.ParamSyntax+"ContactRelationship", obj.RELATIONSHIP  },
                      {dbconn.ParamSyntax+"AddressType", obj.ADDRESSTYPE  },
                      {dbconn.ParamSyntax+"PhoneNumber", obj.HOMENO  },
                      {dbconn.ParamSyntax+"MobileNumber", obj.MOBILENO  },
                      {dbconn.ParamSyntax+"FaxNumber", obj.FAXNUMBER  },
                     {dbconn.ParamSyntax+"Email", obj.EMAIL  }, 
                     {dbconn.ParamSyntax+"COMPANYCODE", obj.COMPANY },
                     {dbconn.ParamSyntax+"OFFICEEXT", obj.OFFICEEX  },
                     {dbconn.ParamSyntax+"ISDEFAULT", obj.ISDEFAULT }};
            try
            {
                dbconn.ExecuteNonQuery(_qry, dbconn.dbTrans, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
        }


        /// <summary>
        /// Inserts a LEV_BEF_SCHEME row and returns the identity value it was given, read through
        /// ExecuteScalar.
        /// </summary>
        public Int32 INSERT_LEAVE_SCHEME(LEV_BEF_SCHEME obj, DbConnect dbconn)
        {
            Int32 ReturnValue = 0;
            // The trailing SELECT of scope_identity() returns the identity produced by this INSERT
            // in the same scope, cast to int to match ReturnValue.
            string _qry = @"INSERT INTO LEV_BEF_SCHEME
 ([EMP_NO],
 [LEAVE_SCHEME],
 [LV_EFF_DATE],
 [OLD_LV_SCHEME],
 [TYPE],
 [IS_DELETE],[ACTION_CODE])
 VALUES 
 (@EMP_NO,
 @LEAVE_SCHEME,
 @LV_EFF_DATE,
 @OLD_LV_SCHEME,
 @TYPE,
 @IS_DELETE,@ACTION_CODE) SELECT CAST(scope_identity() AS int)";
            _qry = _qry.Replace("@", dbconn.ParamSyntax);
            // IS_DELETE is always written as "0", so each new row starts as not deleted.
            param = new Dictionary<string, object>(){{dbconn.ParamSyntax+"EMP_NO", obj.EMP_NO}, 
              {dbconn.ParamSyntax+"LEAVE_SCHEME", obj.LEAVE_SCHEME},
              {dbconn.ParamSyntax+"OLD_LV_SCHEME", obj.OLD_LV_SCHEME},
              {dbconn.ParamSyntax+"TYPE", obj.TYPE},
              {dbconn.ParamSyntax+"IS_DELETE", "0"},{dbconn.ParamSyntax+"ACTION_CODE", obj.ACTION_CODE}};
            // A MinValue LV_EFF_DATE is stored as NULL.
            if (obj.LV_EFF_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax+"LV_EFF_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax+"LV_EFF_DATE", obj.LV_EFF_DATE);
            }
            try
            {
                dbconn.ExecuteScalar(_qry, dbconn.dbTrans, ref ReturnValue, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
            // ReturnValue starts at 0 and holds the new row's identity once ExecuteScalar sets it.
            return ReturnValue;
        }
    }
}
