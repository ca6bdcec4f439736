/*
 * Reads and updates the EMPSERV table, whose rows are selected by EMP_NO and PERIOD, and runs a
 * few queries that join it to EMPLOYEE, EMP_PROS, CODE, P_HTRX and LEAV_TRX. Most statements are
 * written with '@' placeholders, rewritten to dbconn.ParamSyntax, and sent with a dictionary of
 * values whose keys carry the same prefix. They go to DbConnect's FillTable, ExecuteScalar,
 * ExecuteNonQuery or ExecuteStoredProcedure. Each method that calls dbconn then turns a nonempty
 * dbconn.ErrMsg into an exception. Salary columns are written through Query.Encrypt and read
 * through Query.Decrypt, both driven by dbconn.IsEncrypt. Most methods fill the instance field
 * dParams for the duration of one call, so one instance serves one call at a time.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no connection of its own: every method receives the DbConnect to use, and most pass
    /// dbconn.dbTrans so the statement runs under whatever transaction that connection currently
    /// carries.
    /// </summary>
    public class EmpServDAL
    {
        /// <summary>
        /// Shared parameter dictionary: most methods replace it with a fresh dictionary, hand it to
        /// dbconn and set it to null in their finally block. Methods that declare a local named
        /// dParams, such as LoadEmployeeSearchByPeriod and UpdateEmpServFromGlobalChange, leave
        /// this field untouched.
        /// </summary>
        private Dictionary<string, object> dParams;
        public const string tablename = "EMPSERV";

        public EmpServDAL()
        {
             
        }

        /// <summary>
        /// Returns distinct trimmed EMP_NO and EMP_NAME pairs, ordered by EMP_NO, for employees
        /// with an EMPSERV row in the requested period or periods. The caller's UQuery and XQuery
        /// fragments narrow the rows, and employees whose last payment year falls before the
        /// period's year are dropped.
        /// </summary>
        public DataTable LoadEmployeeCodeAndNamebyQueryandYear(Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            try
            {
                // The always-true EMP_NO<>'' condition gives the WHERE clause a start, so every
                // later fragment can begin with AND.
                string sqlSelect = @"SELECT DISTINCT RTRIM(EMPSERV.EMP_NO)EMP_NO,RTRIM(EMP_NAME)EMP_NAME FROM EMPSERV
 INNER JOIN EMPLOYEE ON EMPSERV.EMP_NO=EMPLOYEE.EMP_NO
 WHERE EMPLOYEE.EMP_NO<>'' ";

                // UQuery and PeriodIn are trimmed, so both must be non-null or Trim throws
                // NullReferenceException; UQuery is appended verbatim and must start with its own
                // connector such as AND.
                if (!string.IsNullOrEmpty(query.UQuery.Trim()))
                    sqlSelect += query.UQuery.Trim();

                // PeriodIn, when given, is a ready comma-separated list of quoted periods such as
                // 'P1','P2' placed inside IN(...); otherwise the single PERIOD parameter selects
                // one exact period.
                if (!string.IsNullOrEmpty(query.PeriodIn.Trim()))
                    sqlSelect += " AND EMPSERV.PERIOD IN (" + query.PeriodIn.Trim() + ")";
                else
                    sqlSelect += @"
 AND EMPSERV.PERIOD = " + dbconn.ParamSyntax + "PERIOD";

                // Keeps employees whose LAST_PAYMENT_DATE is NULL or equals the fixed date
                // literal, or whose payment year is at least the first four characters of PERIOD.
                // For example, if those characters give year N, a last payment in year N-1 drops
                // the employee and one in year N keeps them. XQuery is concatenated before this
                // clause unchanged.
                sqlSelect +=
                 query.XQuery + @"
 AND (
 LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '1900-01-01' OR LEFT(" + dbconn.ParamSyntax + @"PERIOD,4) <=YEAR(LAST_PAYMENT_DATE))
 ORDER BY EMP_NO";
                // PERIOD is bound even when PeriodIn supplied the period list, because the
                // last-payment clause above still reads LEFT(PERIOD,4).
                Dictionary<string, object> periodParams = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax + "PERIOD", query.Period.ToString().Trim()}
                    };
                // The SQL text already embeds ParamSyntax directly, so no '@' rewrite step is
                // needed here; the key built below uses the same prefix so the placeholder and
                // value match.
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, periodParams);

                // DbConnect reports failures through ErrMsg instead of throwing, so a nonempty
                // message is converted into an exception here to stop the caller.
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }

            }

            catch (Exception err)
            {
                throw err;
            }

            return (dt);

        }

        /// <summary>
        /// Same employee list as LoadEmployeeCodeAndNamebyQueryandYear, but also returning
        /// JOB_GRADE_CODE and keeping only the job grades that belong to query.Page.
        /// </summary>
        public DataTable LoadEmployeeCodeAndNamebyQueryandYearByJobGrade(Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string jobGradeList = string.Empty;
            
            // Page values map to grade lists: PM and RGM give R1, R2, R3; BC gives R4, R5; BM
            // gives R6; HRGA gives the G series plus OC. Matching is case-sensitive, and any other
            // value leaves jobGradeList empty.
            if (query.Page != "")
            {

                if (query.Page == "PM" || query.Page == "RGM")
                    jobGradeList = "'R1','R2','R3'";
                else if (query.Page == "BC")
                    jobGradeList = "'R4','R5'";
                else if (query.Page == "BM")
                    jobGradeList = "'R6'";
                else if (query.Page == "HRGA")
                    jobGradeList = "'G1','G2','G3','G4','G4SC','G5','G6','G7','G8','G9','G10','G11','G12','OC'";

            }

           
            try
            {
                // The DISTINCT select is wrapped as derived table A so the grade filter can be
                // applied to its JOB_GRADE_CODE column afterwards; the outer query has no ORDER
                // BY, so row order is left to the database.
                string sqlSelect = @"SELECT * FROM (SELECT DISTINCT RTRIM(EMPSERV.EMP_NO)EMP_NO,RTRIM(EMP_NAME)EMP_NAME,JOB_GRADE_CODE FROM EMPSERV
 INNER JOIN EMPLOYEE ON EMPSERV.EMP_NO=EMPLOYEE.EMP_NO
 WHERE EMPLOYEE.EMP_NO<>'' ";

                if (!string.IsNullOrEmpty(query.UQuery.Trim()))
                    sqlSelect += query.UQuery.Trim();

                if (!string.IsNullOrEmpty(query.PeriodIn.Trim()))
                    sqlSelect += " AND EMPSERV.PERIOD IN (" + query.PeriodIn.Trim() + ")";
                else
                    sqlSelect += @"
 AND EMPSERV.PERIOD = " + dbconn.ParamSyntax + "PERIOD";

                // The XQuery and last-payment conditions close inside A, and the grade IN list is
                // applied outside it. jobGradeList already carries the quotes around each code,
                // for example 'R4','R5' for page BC.
                sqlSelect +=
                 query.XQuery + @"
 AND (
 LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '1900-01-01' OR LEFT(" + dbconn.ParamSyntax + @"PERIOD,4) <=YEAR(LAST_PAYMENT_DATE))
 )A
 WHERE A.JOB_GRADE_CODE IN( " + jobGradeList + " )";

                Dictionary<string, object> periodParams = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax + "PERIOD", query.Period.ToString().Trim()}
                    };
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, periodParams);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }

            }


            catch (Exception err)
            {
                throw err;
            }

            return (dt);

        }

        /// <summary>
        /// Returns one page of EMPLOYEE details for employees found through EMPSERV. Rows are
        /// numbered by EMP_NO with ROW_NUMBER and cut to StartRowNo..EndRowNo inclusive.
        /// GetEmployeeSearchByPeriodCount builds the same filter to give the total, so the two must
        /// change together.
        /// </summary>
        public DataTable LoadEmployeeSearchByPeriod(Query query, DbConnect dbconn)
        {
            // This local shadows the class field, so this method never touches the shared dParams
            // field.
            Dictionary<string, object> dParams;
            DataTable dt = new DataTable();
            try
            {
                // RANK is computed after the IN filter and any cQuery condition but before the
                // page cut. For example, StartRowNo 21 and EndRowNo 30 return the 21st to 30th
                // matching employees in EMP_NO order.
                string sqlSelect = @"SELECT * FROM ( 
 SELECT RTRIM(EMP_NO)EMP_NO, RTRIM(EMP_NAME)EMP_NAME, NEW_IC, HIRED_DATE, COMPANYCODE, CATEGORY_CODE, DEPARTMENT_CODE, 
 DIVISION_CODE,EDUCATION_CODE,JOB_GRADE_CODE,OCCUPATION_CODE,SECTION_CODE, COST_CENTRE_CODE,LAST_PAYMENT_DATE,ROW_NUMBER() OVER (ORDER BY EMP_NO) AS RANK 
 FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO<>'' AND EMP_NO IN ( 
 ";

                // The subquery yields the set of EMP_NO values with EMPSERV rows matching the
                // period and filters; the outer query then reads details from EMPLOYEE for that
                // set.
                string subquery = @"SELECT DISTINCT RTRIM(EMPSERV.EMP_NO)EMP_NO FROM EMPSERV
 INNER JOIN EMPLOYEE ON EMPSERV.EMP_NO=EMPLOYEE.EMP_NO
 WHERE EMPLOYEE.EMP_NO<>'' ";

                if (!string.IsNullOrEmpty(query.UQuery.Trim()))
                    subquery += query.UQuery.Trim();

                if (!string.IsNullOrEmpty(query.PeriodIn.Trim()))
                    subquery += "AND EMPSERV.PERIOD IN (" + query.PeriodIn.Trim() + ")";
                else
                    subquery +=
                    @"
 AND EMPSERV.PERIOD=@PERIOD";

                // Unlike the two methods above, the year for the last-payment test comes from a
                // separate YEAR parameter rather than LEFT(PERIOD,4).
                subquery +=
                    query.XQuery + @"
 AND (
 LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '1900-01-01' OR @YEAR <=YEAR(LAST_PAYMENT_DATE))";
                // A CompanyCode of ALL in any letter case skips the company filter; COMPANYCODE is
                // still bound below either way.
                if (query.CompanyCode.ToString().ToUpper() != "ALL")
                    subquery +=
                    @"
 AND EMPSERV.COMPANY=@COMPANYCODE ";

                // Assembly order: outer select, subquery, the closing parenthesis of IN, an
                // optional cQuery condition prefixed with AND, then the outer alias and the RANK
                // range.
                sqlSelect += subquery;
                sqlSelect += "\r\n ) ";
                sqlSelect += !string.IsNullOrEmpty(query.cQuery.Trim()) ? " AND " + query.cQuery : "";
                sqlSelect += " ) AS EMPLOYEE WHERE RANK BETWEEN @START AND @END";

                // Every '@' in the assembled text becomes ParamSyntax, including any in the
                // caller's UQuery, XQuery or cQuery, so those fragments must not rely on a literal
                // '@'.
                sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
                // YEAR is the first four characters of the trimmed Period, or an empty string when
                // Period is empty; a Period of one to three characters makes Substring throw
                // ArgumentOutOfRangeException. START and END are bound as given.
                dParams = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax + "YEAR", (!string.IsNullOrEmpty(query.Period.Trim())?query.Period.Trim().Substring(0,4):"")},
                        {dbconn.ParamSyntax + "START", query.StartRowNo},
                        {dbconn.ParamSyntax + "END", query.EndRowNo},
                        {dbconn.ParamSyntax + "COMPANYCODE",query.CompanyCode},
                        {dbconn.ParamSyntax + "PERIOD", query.Period.Trim()}
                    };
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, dParams);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }

            }


            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                dParams = null;
            }

            return (dt);

        }

        /// <summary>
        /// Counts the employees that LoadEmployeeSearchByPeriod would page through, using the same
        /// subquery and cQuery handling but no ROW_NUMBER or range. Keeping both filters identical
        /// is what makes the total agree with the pages.
        /// </summary>
        public int GetEmployeeSearchByPeriodCount(Query query, DbConnect dbconn)
        {
            Dictionary<string, object> dParams;
            DataTable dt = new DataTable();
            int count = 0;
            try
            {
                // Counts EMPLOYEE rows rather than EMPSERV rows, so an employee with several
                // matching periods counts once.
                string sqlSelect = @"SELECT COUNT(*) FROM EMPLOYEE 
 WHERE EMPLOYEE.EMP_NO<>'' AND EMP_NO IN ( 
 ";

                string subquery = @"SELECT DISTINCT RTRIM(EMPSERV.EMP_NO)EMP_NO FROM EMPSERV
 INNER JOIN EMPLOYEE ON EMPSERV.EMP_NO=EMPLOYEE.EMP_NO
 WHERE EMPLOYEE.EMP_NO<>'' ";

                if (!string.IsNullOrEmpty(query.UQuery.Trim()))
                    subquery += query.UQuery.Trim();

                if (!string.IsNullOrEmpty(query.PeriodIn.Trim()))
                    subquery += "AND EMPSERV.PERIOD IN (" + query.PeriodIn.Trim() + ")";
                else
                    subquery +=
                    @"
 AND EMPSERV.PERIOD=@PERIOD";

                subquery +=
                    query.XQuery + @"
 AND (
 LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '1900-01-01' OR @YEAR <=YEAR(LAST_PAYMENT_DATE))";
                if (query.CompanyCode.ToString().ToUpper() != "ALL")
                    subquery +=
                    @"
 AND EMPSERV.COMPANY=@COMPANYCODE ";

                sqlSelect += subquery;
                sqlSelect += "\r\n ) ";
                sqlSelect += !string.IsNullOrEmpty(query.cQuery.Trim()) ? " AND " + query.cQuery : "";
                sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
                dParams = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax + "YEAR", (!string.IsNullOrEmpty(query.Period.Trim())?query.Period.Trim().Substring(0,4):"")},
                        {dbconn.ParamSyntax + "COMPANYCODE",query.CompanyCode},
                        {dbconn.ParamSyntax + "PERIOD", query.Period.Trim()}
                    };
                // count starts at 0 and is passed by ref so ExecuteScalar can store the COUNT(*)
                // result in it. Unlike the FillTable calls, this call does not pass
                // dbconn.dbTrans.
                dbconn.ExecuteScalar(sqlSelect, false, ref count, dParams);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }

            }

            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                dParams = null;
            }

            return count;

        }

        /// <summary>
        /// Inserts one EMPSERV row for the progression's employee and period. Organisational values
        /// come from Employee, and salaries are written as the text Query.Encrypt returns.
        /// Depending on the progression code and Customize_Company, the insert also adds a
        /// creation-date column and employment-type columns.
        /// </summary>
        public void InsertEmpServ(EmployeeProgression empproObj, DbConnect dbconn)
        {
            string fieldName = "";
            // For example, Code REJOIN gives REJOIN_CREATION_DATE, FSTART gives
            // NEWHIRE_CREATION_DATE, and an unlisted code gives an empty string, meaning no extra
            // column.
            fieldName = GetFieldNamebyProgressionCode(empproObj.Code);

            string sqlinsert = @" INSERT INTO EMPSERV (EMP_NO, PERIOD, CODE, EMP_STATUS, NEW_SALARY, OLD_SALARY, INCREMENT_SALARY, EFFECTIVE_DATE, 
 PAYMENT_DATE, COST_CENTRE, CATEGORY, COMPANY, DEPARTMENT, OCCUPATION, SECTION, DIVISION, GRADE, JOB_GRADE,
 GROSS_WAGE, OLD_DIVISION, OLD_CATEGORY, OLD_DEPARTMENT, OLD_COMPANY, OLD_SECTION, OLD_COST_CENTRE, OLD_OCCUPATION,
 OLD_GRADE, OLD_JOBGRADE,PROFESSION_CODE,JOB_BAND_CODE,OLD_PROFESSION_CODE,OLD_JOB_BAND_CODE,";

            // When Customize_Company equals this specific value, EMPLOYMENT_TYPE and
            // OLD_EMPLOYMENT_TYPE join the column list. The matching VALUES entries are added by
            // an identical test further down, so both tests must stay the same or the column and
            // value counts differ.
            if (empproObj.Customize_Company == "LORREVEX")
            {
                sqlinsert += @"
 EMPLOYMENT_TYPE,OLD_EMPLOYMENT_TYPE,";
            }
            // In VALUES, the OLD_* columns reuse the current @Division, @Category, @Department and
            // related placeholders, and the old profession and job band columns reuse the current
            // ones. A newly inserted row therefore records old and current placement as equal. The
            // salary values are spliced into the text from Query.Encrypt rather than bound as
            // parameters.
            sqlinsert += @"
 AGE
 {mycolumn})
 VALUES ( 
 @EmpNo, @sPeriod, @Code, @EmpStatus,
" + Query.Encrypt(empproObj.Newslary.ToString(), dbconn.IsEncrypt) + @",
" + Query.Encrypt(empproObj.Oldsalary.ToString(), dbconn.IsEncrypt) + @",
" + Query.Encrypt(empproObj.Incrementsalary.ToString(), dbconn.IsEncrypt) + @",
 @EffectiveDate,
 @PaymentDate, @CostCentre, @Category, @Company, @Department, @Occupation, @Section, @Division, @Grade, @JobGrade,
 @GrossWage, @Division, @Category, @Department, @Company, @Section, @CostCentre, @Occupation,
 @Grade, @JobGrade,@PROFESSION_CODE,@JOB_BAND_CODE,@PROFESSION_CODE,@JOB_BAND_CODE,";

            // Must match the condition that added EMPLOYMENT_TYPE and OLD_EMPLOYMENT_TYPE to the
            // column list; both columns receive the same EMPLOYMENT_TYPE value.
            if (empproObj.Customize_Company == "LORREVEX")
            {
                sqlinsert += @"@EMPLOYMENT_TYPE,@EMPLOYMENT_TYPE,";
            }

            // The templates end with {mycolumn} and {mycolumnval} after AGE and @Age; each
            // replacement below supplies its own leading comma.
            sqlinsert += @"@Age {mycolumnval} )";

            sqlinsert = sqlinsert.Replace("@", dbconn.ParamSyntax);
            // EmployeeCostCentre[0] requires at least one cost-centre entry or indexing throws.
            // EMPLOYMENT_TYPE is bound whether or not its columns were added, and the date
            // parameters are added after this initializer.
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EmpNo", empproObj.Employee.No},
                    {dbconn.ParamSyntax + "sPeriod",empproObj.Employee.Period.Value},
                    {dbconn.ParamSyntax + "Code", empproObj.Code},
                    {dbconn.ParamSyntax + "EmpStatus", empproObj.Employee.Termination_status},
                    {dbconn.ParamSyntax + "CostCentre", empproObj.Employee.EmployeeCostCentre[0].CostCentre.Value},
                    {dbconn.ParamSyntax + "Category", empproObj.Employee.Category.Value},
                    {dbconn.ParamSyntax + "Company", empproObj.Employee.Company.Code},
                    {dbconn.ParamSyntax + "Department", empproObj.Employee.Department.Value},
                    {dbconn.ParamSyntax + "Occupation", empproObj.Employee.Occupation.Value},
                    {dbconn.ParamSyntax + "Section", empproObj.Employee.Section.Value},
                    {dbconn.ParamSyntax + "Division", empproObj.Employee.Division.Value},
                    {dbconn.ParamSyntax + "Grade", empproObj.Employee.Grade.Value},
                    {dbconn.ParamSyntax + "JobGrade", empproObj.Employee.JobGrade.Value},
                    {dbconn.ParamSyntax + "GrossWage", empproObj.GrossWage},
                    {dbconn.ParamSyntax + "Age",empproObj.Employee.Myage},
                    {dbconn.ParamSyntax + "EMPLOYMENT_TYPE", empproObj.EmploymentType},
                    {dbconn.ParamSyntax + "PROFESSION_CODE", empproObj.PROFESSION_CODE},
                    {dbconn.ParamSyntax + "JOB_BAND_CODE", empproObj.JOB_BAND_CODE}
                };
            // When the code maps to a column, Status_update is bound under that column's own name.
            // For example, Code RESIGN appends RESIGN_CREATION_DATE to the columns and its
            // placeholder to the values. Otherwise both template markers are removed.
            if (fieldName != string.Empty)
            {
                dParams.Add(dbconn.ParamSyntax + fieldName, empproObj.Status_update);
                sqlinsert = sqlinsert.Replace("{mycolumn}", "," + fieldName);
                sqlinsert = sqlinsert.Replace("{mycolumnval}", ",@" + fieldName);
            }
            else
            {
                sqlinsert = sqlinsert.Replace("{mycolumn}", "");
                sqlinsert = sqlinsert.Replace("{mycolumnval}", "");
            }

            // new DateTime(0001,1,1) is DateTime.MinValue, the default of an unassigned DateTime,
            // so an unset ProgressionDate or PayeffectiveDate is stored as NULL instead of that
            // date.
            if (empproObj.ProgressionDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "EffectiveDate", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "EffectiveDate", empproObj.ProgressionDate);
            }
            if (empproObj.PayeffectiveDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "PaymentDate", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "PaymentDate", empproObj.PayeffectiveDate);
            }

            try
            {
                // Runs under dbconn.dbTrans, and as elsewhere a nonempty ErrMsg afterwards becomes
                // an exception.
                dbconn.ExecuteNonQuery(sqlinsert, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception VarEx)
            {
                throw VarEx;
            }
            finally
            {
                dParams = null;
            }

        }

        /// <summary>
        /// Sets AGE from Employee.Myage on the single row for the employee's exact period; rows for
        /// other periods keep their age.
        /// </summary>
        public void UpdateAge(Employee employee, DbConnect dbconn)
        {
            string sqlUpdate = " UPDATE EMPSERV SET AGE = @MY_AGE WHERE EMP_NO = @EMP_NO AND PERIOD = @PERIOD ";

            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "MY_AGE", employee.Myage},
                    {dbconn.ParamSyntax + "EMP_NO", employee.No}
                    ,{dbconn.ParamSyntax + "PERIOD", employee.Period.Value}
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
        }


        /// <summary>
        /// Overwrites the one EMPSERV row with the employee's exact period. Current placement comes
        /// from Employee, previous placement from the progression's Old* properties,
        /// OLD_PROGRESSION from OldCode, and salaries from the text Query.Encrypt returns.
        /// </summary>
        public void UpdateEmpServ(EmployeeProgression empproObj, DbConnect dbconn)
        {
            string fieldName = "";
            fieldName = GetFieldNamebyProgressionCode(empproObj.Code);

            // {employmentstatus} and {mycolumn} are filled below with optional SET clauses that
            // each end in a comma, because AGE=@Age is the last assignment and takes none.
            string sqlUpdate = @" UPDATE EMPSERV
 SET CODE=@Code,
 EMP_STATUS=@EmpStatus,
 [OLD_SALARY] = " + Query.Encrypt(empproObj.Oldsalary.ToString(), dbconn.IsEncrypt) + @",
 [INCREMENT_SALARY] = " + Query.Encrypt(empproObj.Incrementsalary.ToString(), dbconn.IsEncrypt) + @",
 [NEW_SALARY] = " + Query.Encrypt(empproObj.Newslary.ToString(), dbconn.IsEncrypt) + @",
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
 OLD_PROGRESSION=@OldProgression, 
 PROFESSION_CODE=@PROFESSION_CODE,
 JOB_BAND_CODE=@JOB_BAND_CODE,
 OLD_PROFESSION_CODE=@OLD_PROFESSION_CODE,
 OLD_JOB_BAND_CODE=@OLD_JOB_BAND_CODE,{employmentstatus}
 {mycolumn}
 AGE=@Age
 WHERE EMP_NO=@EmpNo AND PERIOD=@sPeriod;";

            // Every name is bound, including EMPLOYMENT_TYPE and OLD_EMPLOYMENT_TYPE even when
            // their SET clauses are left out below; OldDivision takes its value from the
            // OdlDivision property.
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EmpNo", empproObj.Employee.No},
                    {dbconn.ParamSyntax + "sPeriod",empproObj.Employee.Period.Value},
                    {dbconn.ParamSyntax + "Code", empproObj.Code},
                    {dbconn.ParamSyntax + "EmpStatus", empproObj.Employee.Termination_status},
                    {dbconn.ParamSyntax + "CostCentre", empproObj.Employee.EmployeeCostCentre[0].CostCentre.Value},
                    {dbconn.ParamSyntax + "Category", empproObj.Employee.Category.Value},
                    {dbconn.ParamSyntax + "Company", empproObj.Employee.Company.Code},
                    {dbconn.ParamSyntax + "Department", empproObj.Employee.Department.Value},
                    {dbconn.ParamSyntax + "Occupation", empproObj.Employee.Occupation.Value},
                    {dbconn.ParamSyntax + "Section", empproObj.Employee.Section.Value},
                    {dbconn.ParamSyntax + "Division", empproObj.Employee.Division.Value},
                    {dbconn.ParamSyntax + "Grade", empproObj.Employee.Grade.Value},
                    {dbconn.ParamSyntax + "JobGrade", empproObj.Employee.JobGrade.Value},
                    {dbconn.ParamSyntax + "GrossWage", empproObj.GrossWage},
                    {dbconn.ParamSyntax + "Age",empproObj.Employee.Myage},
                    {dbconn.ParamSyntax + "EMPLOYMENT_TYPE", empproObj.EmploymentType},
                    {dbconn.ParamSyntax + "OldDepartment", empproObj.OldDepartment},
                    {dbconn.ParamSyntax + "OldDivision", empproObj.OdlDivision},
                    {dbconn.ParamSyntax + "OldCategory", empproObj.OldCategory},
                    {dbconn.ParamSyntax + "OldCompany", empproObj.OldCompany},
                    {dbconn.ParamSyntax + "OldSection", empproObj.OldSection},
                    {dbconn.ParamSyntax + "OldCostCentre", empproObj.OldCostCenter},
                    {dbconn.ParamSyntax + "OldOccupation", empproObj.OldOccupation},
                    {dbconn.ParamSyntax + "OldGrade", empproObj.OldGrade},
                    {dbconn.ParamSyntax + "OldJobGrade", empproObj.OldJobGrade},
                    {dbconn.ParamSyntax + "OldProgression", empproObj.OldCode},
                    {dbconn.ParamSyntax + "PROFESSION_CODE", empproObj.PROFESSION_CODE},
                    {dbconn.ParamSyntax + "JOB_BAND_CODE", empproObj.JOB_BAND_CODE},
                    {dbconn.ParamSyntax + "OLD_PROFESSION_CODE", empproObj.OLD_PROFESSION_CODE},
                    {dbconn.ParamSyntax + "OLD_JOB_BAND_CODE", empproObj.OLD_JOB_BAND_CODE},
                    {dbconn.ParamSyntax + "OLD_EMPLOYMENT_TYPE", empproObj.Old_EmploymentType}
                };
            // For example, Code FJOIN inserts NEWHIRE_CREATION_DATE=@NEWHIRE_CREATION_DATE, before
            // AGE and binds Status_update under that name; an unmapped code inserts nothing.
            if (fieldName != string.Empty)
            {
                dParams.Add(dbconn.ParamSyntax + fieldName, empproObj.Status_update);
                sqlUpdate = sqlUpdate.Replace("{mycolumn}", fieldName + "=@" + fieldName + ",");
            }
            else
            {
                sqlUpdate = sqlUpdate.Replace("{mycolumn}", "");
            }

            // An unset DateTime.MinValue for either date is written as NULL, the same rule
            // InsertEmpServ follows.
            if (empproObj.ProgressionDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "EffectiveDate", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "EffectiveDate", empproObj.ProgressionDate);
            }
            if (empproObj.PayeffectiveDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "PaymentDate", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "PaymentDate", empproObj.PayeffectiveDate);
            }
            // Each employment-type clause is added only when its value is non-empty. For example,
            // EmploymentType set and Old_EmploymentType empty adds only the EMPLOYMENT_TYPE line,
            // leaving OLD_EMPLOYMENT_TYPE unchanged in the row.
            sqlUpdate = sqlUpdate.Replace("{employmentstatus}", (!string.IsNullOrEmpty(empproObj.EmploymentType) ? "\r\n EMPLOYMENT_TYPE=@EMPLOYMENT_TYPE," : "") +
                          (!string.IsNullOrEmpty(empproObj.Old_EmploymentType) ? "\r\n OLD_EMPLOYMENT_TYPE=@OLD_EMPLOYMENT_TYPE," : ""));
            // This rewrite comes after all template substitutions, so placeholders inserted by
            // {mycolumn} and {employmentstatus} get the ParamSyntax prefix as well.
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception VarEx)
            {
                throw VarEx;
            }
            finally
            {
                dParams = null;
            }
        }
        /// <summary>
        /// Same update as UpdateEmpServ, but it rewrites every row of the employee from the given
        /// period onward. It leaves OLD_PROGRESSION and the profession and job band columns as they
        /// are.
        /// </summary>
        public void UpdateEmpServ2(EmployeeProgression empproObj, DbConnect dbconn)
        {
            string fieldName = "";
            fieldName = GetFieldNamebyProgressionCode(empproObj.Code);

            // PERIOD>=@sPeriod carries the change forward. For example, with rows for three
            // consecutive periods and sPeriod equal to the first, all three rows are rewritten.
            string sqlUpdate = @" UPDATE EMPSERV
 SET CODE=@Code,
 EMP_STATUS=@EmpStatus,
 [NEW_SALARY] = " + Query.Encrypt(empproObj.Newslary.ToString(), dbconn.IsEncrypt) + @",
 [OLD_SALARY] = " + Query.Encrypt(empproObj.Oldsalary.ToString(), dbconn.IsEncrypt) + @",
 [INCREMENT_SALARY] = " + Query.Encrypt(empproObj.Incrementsalary.ToString(), dbconn.IsEncrypt) + @",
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
 OLD_JOBGRADE=@OldJobGrade,{employmentstatus}
 {mycolumn}
 AGE=@Age
 WHERE EMP_NO=@EmpNo AND PERIOD>=@sPeriod;";

            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EmpNo", empproObj.Employee.No},
                    {dbconn.ParamSyntax + "sPeriod",empproObj.Employee.Period.Value},
                    {dbconn.ParamSyntax + "Code", empproObj.Code},
                    {dbconn.ParamSyntax + "EmpStatus", empproObj.Employee.Termination_status},
                    {dbconn.ParamSyntax + "CostCentre", empproObj.Employee.EmployeeCostCentre[0].CostCentre.Value},
                    {dbconn.ParamSyntax + "Category", empproObj.Employee.Category.Value},
                    {dbconn.ParamSyntax + "Company", empproObj.Employee.Company.Code},
                    {dbconn.ParamSyntax + "Department", empproObj.Employee.Department.Value},
                    {dbconn.ParamSyntax + "Occupation", empproObj.Employee.Occupation.Value},
                    {dbconn.ParamSyntax + "Section", empproObj.Employee.Section.Value},
                    {dbconn.ParamSyntax + "Division", empproObj.Employee.Division.Value},
                    {dbconn.ParamSyntax + "Grade", empproObj.Employee.Grade.Value},
                    {dbconn.ParamSyntax + "JobGrade", empproObj.Employee.JobGrade.Value},
                    {dbconn.ParamSyntax + "GrossWage", empproObj.GrossWage},
                    {dbconn.ParamSyntax + "OldDivision", empproObj.OdlDivision},
                    {dbconn.ParamSyntax + "OldCategory", empproObj.OldCategory},
                    {dbconn.ParamSyntax + "OldDepartment", empproObj.OldDepartment},
                    {dbconn.ParamSyntax + "OldCompany", empproObj.OldCompany},
                    {dbconn.ParamSyntax + "OldSection", empproObj.OldSection},
                    {dbconn.ParamSyntax + "OldCostCentre", empproObj.OldCostCenter},
                    {dbconn.ParamSyntax + "OldOccupation", empproObj.OldOccupation},
                    {dbconn.ParamSyntax + "OldGrade", empproObj.OldGrade},
                    {dbconn.ParamSyntax + "OldJobGrade", empproObj.OldJobGrade},
                    {dbconn.ParamSyntax + "Age",empproObj.Employee.Myage},
                    {dbconn.ParamSyntax + "EMPLOYMENT_TYPE", empproObj.EmploymentType},
                    {dbconn.ParamSyntax + "OLD_EMPLOYMENT_TYPE", empproObj.Old_EmploymentType}
                };
            // The creation-date column chosen by the progression code is set on every affected
            // row, not just the first period.
            if (fieldName != string.Empty)
            {
                dParams.Add(dbconn.ParamSyntax + fieldName, empproObj.Status_update);
                sqlUpdate = sqlUpdate.Replace("{mycolumn}", fieldName + "=@" + fieldName + ",");
            }
            else
            {
                sqlUpdate = sqlUpdate.Replace("{mycolumn}", "");
            }

            if (empproObj.ProgressionDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "EffectiveDate", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "EffectiveDate", empproObj.ProgressionDate);
            }
            if (empproObj.PayeffectiveDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "PaymentDate", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "PaymentDate", empproObj.PayeffectiveDate);
            }
            // As in UpdateEmpServ, empty EmploymentType or Old_EmploymentType values leave those
            // columns untouched in every affected row.
            sqlUpdate = sqlUpdate.Replace("{employmentstatus}", (!string.IsNullOrEmpty(empproObj.EmploymentType) ? "\r\n EMPLOYMENT_TYPE=@EMPLOYMENT_TYPE," : "") +
                    (!string.IsNullOrEmpty(empproObj.Old_EmploymentType) ? "\r\n OLD_EMPLOYMENT_TYPE=@OLD_EMPLOYMENT_TYPE," : ""));
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception VarEx)
            {
                throw VarEx;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// Clears REJOIN_CREATION_DATE on rows whose stored date equals ProgressionDate and whose
        /// CODE equals the progression's OldCode. The filter has no employee number, so matching
        /// rows of any employee are cleared.
        /// </summary>
        public void UpdateRejoinCreationNull(EmployeeProgression empproObj, DbConnect dbconn)
        {
            string sqlUpdate = " UPDATE EMPSERV SET REJOIN_CREATION_DATE = NULL WHERE REJOIN_CREATION_DATE = @REJOIN_CREATION_DATE AND CODE = @CODE ";
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "REJOIN_CREATION_DATE", empproObj.ProgressionDate},
                    { dbconn.ParamSyntax + "CODE", empproObj.OldCode}
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception VarEx)
            {
                throw VarEx;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// Writes the encrypted NewSalary text to every row of the employee from EffectivePeriod
        /// onward; EffectivePeriod is used here rather than Employee.Period.
        /// </summary>
        public void UpdateNewSalaryByEmpNo(EmployeeProgression empproObj, DbConnect dbconn)
        {
            string sqlUpdate = " UPDATE EMPSERV SET NEW_SALARY = " + Query.Encrypt(empproObj.Newslary.ToString(), dbconn.IsEncrypt) + " WHERE EMP_NO = @EMP_NO AND PERIOD >= @PERIOD ";
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", empproObj.Employee.No},
                    { dbconn.ParamSyntax + "PERIOD", empproObj.EffectivePeriod}
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception VarEx)
            {
                throw VarEx;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// Runs the stored procedure SP_GET_SALARYVARIANCE with the period range, the four dates,
        /// the group code, the encryption flag and the caller's WQuery, XQuery and UQuery strings
        /// as parameter values. It returns the procedure's result table. Parameter names are built
        /// with GetParamSyntax() here rather than the ParamSyntax property.
        /// </summary>
        public DataTable GetSalaryVarianceMain(string FROM_PERIOD, string TO_PERIOD, string DATE1, string DATE2, string DATE3, string DATE4, string GROUPCODE, DbConnect DBObj, Query queryObj)
        {
            DataTable dt = new DataTable();
            dParams = new Dictionary<string, object>();

            dParams.Add(DBObj.GetParamSyntax() + "FROM_PERIOD", FROM_PERIOD);
            dParams.Add(DBObj.GetParamSyntax() + "TO_PERIOD", TO_PERIOD);
            dParams.Add(DBObj.GetParamSyntax() + "DATE1", DATE1);
            dParams.Add(DBObj.GetParamSyntax() + "DATE2", DATE2);
            dParams.Add(DBObj.GetParamSyntax() + "DATE3", DATE3);
            dParams.Add(DBObj.GetParamSyntax() + "DATE4", DATE4);
            dParams.Add(DBObj.GetParamSyntax() + "GROUP_CODE", GROUPCODE);
            dParams.Add(DBObj.GetParamSyntax() + "Encrypt", DBObj.IsEncrypt);
            dParams.Add(DBObj.GetParamSyntax() + "HideWage", queryObj.WQuery);
            dParams.Add(DBObj.GetParamSyntax() + "XQuery", queryObj.XQuery);
            dParams.Add(DBObj.GetParamSyntax() + "UQuery", queryObj.UQuery);
            // There is no catch block, so exceptions from the call or from the ErrMsg check pass
            // straight to the caller; finally still clears dParams.
            try
            {
                bool executed = DBObj.ExecuteStoredProcedure("SP_GET_SALARYVARIANCE", ref dt, dParams);
                if (string.IsNullOrEmpty(DBObj.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(DBObj.ErrMsg.Trim()));
                }
                // The table is named dtMain only when no error was reported.
                dt.TableName = "dtMain";
            }
            finally
            {
                dParams = null;
            }
            return dt;

        }

        /// <summary>
        /// Lists employees with EMPSERV rows, adding the department, cost centre, category and
        /// company each had just before DATE4 along with the descriptions from CODE. FILTER_QUERY
        /// narrows the rows and GROUPCODE leads the sort.
        /// </summary>
        public DataTable GetSalaryVarianceDetails(string DATE4, string GROUPCODE, string FILTER_QUERY, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlSelect = string.Empty;
            string orderbyquery = "ORDER BY ";
            dParams = new Dictionary<string, object>();
            dParams.Add(dbconn.GetParamSyntax() + "DATE4", DATE4);

            // Column 5 is the fifth selected column, HIRED_DATE. For example, GROUPCODE DEPARTMENT
            // gives ORDER BY DEPARTMENT, 5 and an empty GROUPCODE gives ORDER BY 5.
            orderbyquery += (!string.IsNullOrEmpty(GROUPCODE) ? GROUPCODE + ", 5 " : "5 ");

            sqlSelect = "SELECT DISTINCT EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME, EMPLOYEE.TERMINATION_DATE, EMPLOYEE.LAST_PAYMENT_DATE, EMPLOYEE.HIRED_DATE, ";
            // Each lookup takes the latest EMP_PROS row with PAY_EFFECTIVE_DATE strictly before
            // DATE4, with ties on the same date broken by the higher ID. The matching description
            // subquery repeats that lookup and reads CODE under category DEP, CST, CAT or COM.
            sqlSelect += "(SELECT TOP 1 DEPARTMENT FROM EMP_PROS WHERE EMP_NO=EMPLOYEE.EMP_NO AND PAY_EFFECTIVE_DATE < @DATE4 ORDER BY PAY_EFFECTIVE_DATE DESC, ID DESC) DEPARTMENT, ";
            sqlSelect += "(SELECT TOP 1 [DESC] FROM CODE WHERE CATEGORY='DEP' AND CODE IN (SELECT TOP 1 DEPARTMENT FROM EMP_PROS WHERE EMP_NO=EMPLOYEE.EMP_NO AND PAY_EFFECTIVE_DATE < @DATE4 ORDER BY PAY_EFFECTIVE_DATE DESC, ID DESC)) DEPARTMENT_DESC, ";
            sqlSelect += "(SELECT TOP 1 COST_CENTRE FROM EMP_PROS WHERE EMP_NO=EMPLOYEE.EMP_NO AND PAY_EFFECTIVE_DATE < @DATE4 ORDER BY PAY_EFFECTIVE_DATE DESC, ID DESC) COST_CENTRE, ";
            sqlSelect += "(SELECT TOP 1 [DESC] FROM CODE WHERE CATEGORY='CST' AND CODE IN (SELECT TOP 1 COST_CENTRE FROM EMP_PROS WHERE EMP_NO=EMPLOYEE.EMP_NO AND PAY_EFFECTIVE_DATE < @DATE4 ORDER BY PAY_EFFECTIVE_DATE DESC, ID DESC)) COST_CENTRE_DESC, ";
            sqlSelect += "(SELECT TOP 1 CATEGORY FROM EMP_PROS WHERE EMP_NO=EMPLOYEE.EMP_NO AND PAY_EFFECTIVE_DATE < @DATE4 ORDER BY PAY_EFFECTIVE_DATE DESC, ID DESC) CATEGORY, ";
            sqlSelect += "(SELECT TOP 1 [DESC] FROM CODE WHERE CATEGORY='CAT' AND CODE IN (SELECT TOP 1 CATEGORY FROM EMP_PROS WHERE EMP_NO=EMPLOYEE.EMP_NO AND PAY_EFFECTIVE_DATE < @DATE4 ORDER BY PAY_EFFECTIVE_DATE DESC, ID DESC)) CATEGORY_DESC, ";
            sqlSelect += "(SELECT TOP 1 COMPANY FROM EMP_PROS WHERE EMP_NO=EMPLOYEE.EMP_NO AND PAY_EFFECTIVE_DATE < @DATE4 ORDER BY PAY_EFFECTIVE_DATE DESC, ID DESC) COMPANY, ";
            sqlSelect += "(SELECT TOP 1 [DESC] FROM CODE WHERE CATEGORY='COM' AND CODE IN (SELECT TOP 1 COMPANY FROM EMP_PROS WHERE EMP_NO=EMPLOYEE.EMP_NO AND PAY_EFFECTIVE_DATE < @DATE4 ORDER BY PAY_EFFECTIVE_DATE DESC, ID DESC)) COMPANY_DESC ";
            // Joining EMPSERV only limits the list to employees with at least one EMPSERV row;
            // DISTINCT collapses the duplicates that several periods would produce.
            sqlSelect += "FROM EMPLOYEE INNER JOIN EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO WHERE EMPLOYEE.EMP_NO IS NOT NULL ";
            // FILTER_QUERY is appended verbatim, so it must start with its own connector such as
            // AND and end with whitespace, because ORDER BY follows immediately.
            sqlSelect += FILTER_QUERY;
            sqlSelect += orderbyquery;
            // Rewrites the DATE4 placeholders used in all eight subqueries; DATE4 is bound as a
            // string, leaving conversion to the database.
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, dParams);
            if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
            {
                throw (new Exception(dbconn.ErrMsg.Trim()));
            }
            return dt;
        }

        /// <summary>
        /// Returns all columns of the employee's rows from Period onward, in ascending period
        /// order.
        /// </summary>
        public System.Data.DataTable LoadEmpSerbByEmpNo(string EmpNo, string Period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlSelect = "SELECT * FROM EMPSERV WHERE EMP_NO=@EMP_NO  AND PERIOD >= @PERIOD ORDER BY PERIOD";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", EmpNo},
                    {dbconn.ParamSyntax + "PERIOD",Period}
                };
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns only EMP_NO and PERIOD for the employee's rows at or after Employee.Period; the
        /// table is empty when none exist.
        /// </summary>
        public DataTable LoadDataByEmpNoAndPeriod(Employee employee, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlSelect = "SELECT EMP_NO,PERIOD FROM EMPSERV WHERE EMP_NO=@EMP_NO AND PERIOD >= @PERIOD";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", employee.No},
                    {dbconn.ParamSyntax + "PERIOD", employee.Period.Value}
                };
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns EMP_NO and PERIOD for every row of the employee regardless of period, with no
        /// ordering.
        /// </summary>
        public DataTable LoadDataByEmpNo(Employee employee, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlSelect = "SELECT EMP_NO,PERIOD FROM EMPSERV WHERE EMP_NO=@EMP_NO";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", employee.No},
                    {dbconn.ParamSyntax + "PERIOD", employee.Period.Value}
                };
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
            return dt;
        }

        /// <summary>
        /// Unlike the Employee overload of the same name, which matches PERIOD &gt;= the value,
        /// this overload matches the exact period and returns all columns.
        /// </summary>
        public DataTable LoadDataByEmpNoAndPeriod(string EmpNo, string Period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlSelect = " SELECT * FROM EMPSERV WHERE EMP_NO=@EMP_NO AND PERIOD = @PERIOD";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", EmpNo},
                    {dbconn.ParamSyntax + "PERIOD", Period}
                };
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
            return dt;
        }

        /// <summary>
        /// Maps a code category to its column name, ignoring case. CPY and COM both give COMPANY,
        /// and any other code gives an empty string. A null code throws NullReferenceException from
        /// ToUpper.
        /// </summary>
        public static string GetFieldNamebyCode(string code)
        {
            string fieldName = "";

            if (code.ToUpper() == "DEP")
            {
                fieldName = "DEPARTMENT";
            }
            else if (code.ToUpper() == "CST")
            {
                fieldName = "COST_CENTRE";
            }
            else if (code.ToUpper() == "CAT")
            {
                fieldName = "CATEGORY";
            }
            else if (code.ToUpper() == "JOB")
            {
                fieldName = "JOB_GRADE";
            }
            else if (code.ToUpper() == "SEC")
            {
                fieldName = "SECTION";
            }
            else if (code.ToUpper() == "OCU")
            {
                fieldName = "OCCUPATION";
            }
            else if (code.ToUpper() == "CPY")
            {
                fieldName = "COMPANY";
            }
            else if (code.ToUpper() == "COM")
            {
                fieldName = "COMPANY";
            }
            return fieldName;
        }

        /// <summary>
        /// Picks the creation-date column that InsertEmpServ, UpdateEmpServ and UpdateEmpServ2 set
        /// from Status_update. Matching is case-sensitive, so rejoin in lower case gives an empty
        /// string. A null code also gives an empty string, because the == comparisons accept null.
        /// </summary>
        private string GetFieldNamebyProgressionCode(string code)
        {
            string fieldName = "";

            if (code == "REJOIN" || code == "REHIRED" || code == "REHIRE")
            {
                fieldName = "REJOIN_CREATION_DATE";
            }
            else if (code == "FSTART" || code == "FJOIN")
            {
                fieldName = "NEWHIRE_CREATION_DATE";
            }
            else if (code == "RESIGNED" || code == "TERMINATED" || code == "PURGE" || code == "RESIGN")
            {
                fieldName = "RESIGN_CREATION_DATE";
            }
            else
            {
                fieldName = "";
            }
            return fieldName;
        }

        /// <summary>
        /// Sets EMP_STATUS on every row of the employee from Progression.EffectivePeriod onward.
        /// Statuses RE, TD and PURGE, matched case-sensitively, also set RESIGN_CREATION_DATE.
        /// </summary>
        public void UpdateEmployeeStatus(Employee empobj, DbConnect dbconn)
        {
            string sql = "";
            if (empobj.EmpStatus == "RE" || empobj.EmpStatus == "TD" || empobj.EmpStatus == "PURGE")
                sql = " UPDATE EMPSERV SET EMP_STATUS=@EMP_STATUS, RESIGN_CREATION_DATE=@RESIGN_DATE WHERE PERIOD >= @PERIOD AND EMP_NO = @EMP_NO";
            else
                sql = " UPDATE EMPSERV SET EMP_STATUS=@EMP_STATUS WHERE PERIOD >= @PERIOD AND EMP_NO = @EMP_NO";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // RESIGN_DATE is bound for both statement forms and is passed as ResignCreationDate as
            // is, without the MinValue-to-NULL mapping used in GenerateResignCreationDate.
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", empobj.No},
                    {dbconn.ParamSyntax + "EMP_STATUS", empobj.EmpStatus},
                    {dbconn.ParamSyntax + "RESIGN_DATE", empobj.ResignCreationDate},
                    {dbconn.ParamSyntax + "PERIOD", empobj.Progression.EffectivePeriod}
                };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception VarEx)
            {
                throw VarEx;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// Deletes the rows of every employee whose PERIOD is at or after period.IniYear; no
        /// employee filter is applied.
        /// </summary>
        public void InitializeDelete(Period period, DbConnect dbconn)
        {
            string sqlDelete = "DELETE FROM EMPSERV WHERE PERIOD >= @PERIOD";
            sqlDelete = sqlDelete.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "PERIOD", period.IniYear}
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlDelete, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception VarEx)
            {
                throw VarEx;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// The inner query finds the employee's earliest period at or after Employee.Period. The
        /// outer query then takes the latest row at or before it, which is the row for that found
        /// period. If no such period exists, the subquery yields NULL, the comparison fails and the
        /// table is empty.
        /// </summary>
        public DataTable LoadLastRecordByPeriod(Employee empobj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlSelect = @"SELECT TOP 1 OLD_DIVISION,
 CATEGORY,
 DEPARTMENT,
 COMPANY,
 SECTION,
 COST_CENTRE,
 OCCUPATION,
 GRADE,
 JOB_GRADE
 FROM EMPSERV WHERE EMP_NO = @EMP_NO AND PERIOD<=(SELECT TOP 1 PERIOD FROM EMPSERV WHERE EMP_NO = @EMP_NO AND PERIOD >= @PERIOD ORDER BY PERIOD)
 ORDER BY PERIOD DESC ";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", empobj.No},
                    {dbconn.ParamSyntax + "PERIOD", empobj.Period.Value}
                };
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns a one-column table holding the employee's earliest period at or after
        /// Employee.Period, or no rows when there is none.
        /// </summary>
        public DataTable GetPeriodByEmpNoAndEffectivePeriod(Employee empobj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlSelect = "SELECT TOP 1 PERIOD FROM EMPSERV WHERE EMP_NO = @EMP_NO AND PERIOD >= @PERIOD ORDER BY PERIOD ";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "PERIOD", empobj.Period.Value},
                    {dbconn.ParamSyntax + "EMP_NO", empobj.No}
                };
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
            return dt;
        }

        /// <summary>
        /// Returns placement columns for a set of employees in one period. When GLObj.GLTYPE is F,
        /// reportUtil.EmpNo must already be a ready IN list; otherwise the string is passed, with
        /// single quotes doubled, to the database function dbo.Convert_IN, whose rows form the IN
        /// list.
        /// </summary>
        public DataTable EMPSERV(GL GLObj, ReportUtility reportUtil, Period periodObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sqlSelect = string.Empty;

            if (GLObj.GLTYPE == "F")
                sqlSelect = "SELECT EMP_NO,COST_CENTRE,DEPARTMENT,COMPANY,CATEGORY,DIVISION FROM EMPSERV WHERE EMP_NO IN (" + reportUtil.EmpNo + ") and PERIOD=@Period";
            else
                sqlSelect = "SELECT EMP_NO,COST_CENTRE,DEPARTMENT,COMPANY,CATEGORY,DIVISION FROM EMPSERV WHERE EMP_NO IN (SELECT * FROM dbo.[Convert_IN] ('" + reportUtil.EmpNo.Replace("'", "''") + "')) and PERIOD=@Period";

            // The SQL names the placeholder Period while the dictionary key uses PERIOD; both
            // carry the same ParamSyntax prefix after this rewrite.
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "PERIOD", periodObj.Value}
                };
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
            return dt;
        }

        /// <summary>
        /// Stamps the progression code, status, resignation creation date and length of service on
        /// every row of the employee from Period.sPeriod onward.
        /// </summary>
        public void GenerateResignCreationDate(Employee obj, DbConnect dbconn)
        {
            string sqlUpdate = "UPDATE EMPSERV SET CODE=@CODE, EMP_STATUS=@EMP_STATUS, RESIGN_CREATION_DATE=@RESIGN_DATE, " +
                "\r\n LEN_OF_SVS_YRS=@LEN_OF_SVS_YRS,LEN_OF_SVS_MTH=@LEN_OF_SVS_MTH " +
                "\r\n WHERE PERIOD >= @PERIOD AND EMP_NO = @EMP_NO";
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "CODE", obj.Progression.Code},
                    {dbconn.ParamSyntax + "EMP_STATUS", obj.EmpStatus},
                    {dbconn.ParamSyntax + "PERIOD", obj.Period.sPeriod},
                    {dbconn.ParamSyntax + "LEN_OF_SVS_YRS", obj.LengthOfServiceYear},
                    {dbconn.ParamSyntax + "LEN_OF_SVS_MTH", obj.LengthOfServiceMonth},
                    {dbconn.ParamSyntax + "EMP_NO", obj.No}
                };
            // An unset ResignCreationDate, equal to DateTime.MinValue, is stored as NULL.
            if (obj.ResignCreationDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "RESIGN_DATE", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "RESIGN_DATE", obj.ResignCreationDate);
            }

            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// Same as GenerateResignCreationDate but leaves LEN_OF_SVS_YRS and LEN_OF_SVS_MTH
        /// unchanged.
        /// </summary>
        public void GenerateResignCreationDateWhenDeleteTermination(Employee obj, DbConnect dbconn)
        {
            string sqlUpdate = "UPDATE EMPSERV SET CODE=@CODE, EMP_STATUS=@EMP_STATUS, RESIGN_CREATION_DATE=@RESIGN_DATE " +
                "\r\n WHERE PERIOD >= @PERIOD AND EMP_NO = @EMP_NO";
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "CODE", obj.Progression.Code},
                    {dbconn.ParamSyntax + "EMP_STATUS", obj.EmpStatus},
                    {dbconn.ParamSyntax + "PERIOD", obj.Period.sPeriod},
                    {dbconn.ParamSyntax + "EMP_NO", obj.No}
                };
            if (obj.ResignCreationDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "RESIGN_DATE", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "RESIGN_DATE", obj.ResignCreationDate);
            }

            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// Returns the employee's row with the highest PERIOD; the table is empty when the employee
        /// has no rows.
        /// </summary>
        public DataTable LoadLatestRecordByEmpNo(Employee obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The salary columns are read through Query.Decrypt and aliased back to their own
            // names, so callers read NEW_SALARY, OLD_SALARY and INCREMENT_SALARY whether or not
            // encryption is on.
            string sqlSelect = @"SELECT TOP 1 [EMP_NO] 
," + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + @" NEW_SALARY
 ,[EMP_STATUS] 
 ,[PERIOD] 
 ,[AGE] 
 ,[LEN_OF_SVS_YRS] 
 ,[LEN_OF_SVS_MTH] 
," + Query.Decrypt("OLD_SALARY", dbconn.IsEncrypt) + @" OLD_SALARY
," + Query.Decrypt("INCREMENT_SALARY", dbconn.IsEncrypt) + @" INCREMENT_SALARY
 ,[EFFECTIVE_DATE] 
 ,[PAYMENT_DATE] 
 ,[COST_CENTRE] 
 ,[SECTION] 
 ,[CATEGORY] 
 ,[DIVISION] 
 ,[DEPARTMENT] 
 ,[OCCUPATION] 
 ,[NVCAMT] 
 ,[ANNUALINC] 
 ,[AIPERCENT] 
 ,[NVCPERCENT] 
 ,[NVCACCUM] 
 ,[NVCMAX] 
 ,[COMPANY] 
 ,[GROSS_WAGE] 
 ,[SVC] 
 ,[SVCTOTAL] 
 ,[GRADE] 
 ,[JOB_GRADE] 
 ,[LAST_SALARY] 
 ,[LAST_INCREMENT] 
 ,[CODE] 
 ,[OLD_DIVISION] 
 ,[OLD_CATEGORY] 
 ,[OLD_DEPARTMENT] 
 ,[OLD_COMPANY] 
 ,[OLD_SECTION] 
 ,[OLD_COST_CENTRE] 
 ,[OLD_PROGRESSION] 
 ,[OLD_SCALE] 
 ,[OLD_OCCUPATION] 
 ,[OLD_GRADE] 
 ,[OLD_JOBGRADE] 
 ,[USERID] 
 ,[REJOIN_CREATION_DATE] 
 ,[NEWHIRE_CREATION_DATE] 
 ,[RESIGN_CREATION_DATE] 
 ,[id] 
 FROM EMPSERV
 WHERE EMP_NO = @EMP_NO ORDER BY PERIOD DESC";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", obj.No}
                };
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
            return dt;
        }

        /// <summary>
        /// Inserts a complete EMPSERV row, including length of service and the three creation
        /// dates, with the previous placement taken from the progression's Old* properties.
        /// </summary>
        public void InsertEmpServAll(EmployeeProgression empprosObj, DbConnect dbconn)
        {
            string sqlInsert = "INSERT INTO EMPSERV" +
                "\r\n ( " +
                "\r\n [EMP_NO] " +
                "\r\n ,[NEW_SALARY] " +
                "\r\n ,[EMP_STATUS] " +
                "\r\n ,[PERIOD] " +
                "\r\n ,[AGE] " +
                "\r\n ,[LEN_OF_SVS_YRS] " +
                "\r\n ,[LEN_OF_SVS_MTH] " +
                "\r\n ,[OLD_SALARY] " +
                "\r\n ,[INCREMENT_SALARY] " +
                "\r\n ,[EFFECTIVE_DATE] " +
                "\r\n ,[PAYMENT_DATE] " +
                "\r\n ,[COST_CENTRE] " +
                "\r\n ,[SECTION] " +
                "\r\n ,[CATEGORY] " +
                "\r\n ,[DIVISION] " +
                "\r\n ,[DEPARTMENT] " +
                "\r\n ,[OCCUPATION] " +
                "\r\n ,[COMPANY] " +
                "\r\n ,[GROSS_WAGE] " +
                "\r\n ,[GRADE] " +
                "\r\n ,[JOB_GRADE] " +
                "\r\n ,[CODE] " +
                "\r\n ,[OLD_CATEGORY] " +
                "\r\n ,[OLD_DEPARTMENT] " +
                "\r\n ,[OLD_COMPANY] " +
                "\r\n ,[OLD_SECTION] " +
                "\r\n ,[OLD_COST_CENTRE] " +
                "\r\n ,[OLD_PROGRESSION] " +
                "\r\n ,[OLD_SCALE] " +
                "\r\n ,[OLD_OCCUPATION] " +
                "\r\n ,[OLD_GRADE] " +
                "\r\n ,[OLD_JOBGRADE] " +
                "\r\n ,[REJOIN_CREATION_DATE] " +
                "\r\n ,[NEWHIRE_CREATION_DATE] " +
                "\r\n ,[RESIGN_CREATION_DATE] " +
                "\r\n ) " +
                "\r\n values( " +
                "\r\n @EMP_NO " +
                "\r\n," + Query.Encrypt(empprosObj.Newslary.ToString(), dbconn.IsEncrypt) + @"
 ,@EMP_STATUS 
 ,@PERIOD 
 ,@AGE 
 ,@LEN_OF_SVS_YRS 
 ,@LEN_OF_SVS_MTH 
," + Query.Encrypt(empprosObj.Oldsalary.ToString(), dbconn.IsEncrypt) + @"
," + Query.Encrypt(empprosObj.Incrementsalary.ToString(), dbconn.IsEncrypt) + @"
 ,@EFFECTIVE_DATE 
 ,@PAYMENT_DATE 
 ,@COST_CENTRE 
 ,@SECTION 
 ,@CATEGORY 
 ,@DIVISION 
 ,@DEPARTMENT 
 ,@OCCUPATION 
 ,@COMPANY 
 ,@GROSS_WAGE 
 ,@GRADE 
 ,@JOB_GRADE 
 ,@CODE 
 ,@OLD_CATEGORY 
 ,@OLD_DEPARTMENT 
 ,@OLD_COMPANY 
 ,@OLD_SECTION 
 ,@OLD_COST_CENTRE 
 ,@OLD_PROGRESSION 
 ,@OLD_SCALE 
 ,@OLD_OCCUPATION 
 ,@OLD_GRADE 
 ,@OLD_JOBGRADE 
 ,@REJOIN_CREATION_DATE 
 ,@NEWHIRE_CREATION_DATE 
 ,@RESIGN_CREATION_DATE) ";

            sqlInsert = sqlInsert.Replace("@", dbconn.ParamSyntax);
            // EMP_STATUS comes from Employee.EmpStatus, where InsertEmpServ uses
            // Termination_status. OLD_SCALE is bound from Oldsalary as a plain parameter, while
            // OLD_SALARY goes through Query.Encrypt in the text.
            dParams = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax + "EMP_NO", empprosObj.Employee.No},
                        {dbconn.ParamSyntax + "PERIOD",empprosObj.Employee.Period.Value},
                        {dbconn.ParamSyntax + "CODE", empprosObj.Code},
                        {dbconn.ParamSyntax + "COST_CENTRE", empprosObj.Employee.EmployeeCostCentre[0].CostCentre.Value},
                        {dbconn.ParamSyntax + "CATEGORY", empprosObj.Employee.Category.Value} ,
                        {dbconn.ParamSyntax + "DEPARTMENT", empprosObj.Employee.Department.Value},
                        {dbconn.ParamSyntax + "OCCUPATION", empprosObj.Employee.Occupation.Value},
                        {dbconn.ParamSyntax + "SECTION",  empprosObj.Employee.Section.Value},
                        {dbconn.ParamSyntax + "DIVISION", empprosObj.Employee.Division.Value},
                        {dbconn.ParamSyntax + "GRADE", empprosObj.Employee.Grade.Value},
                        {dbconn.ParamSyntax + "GROSS_WAGE", empprosObj.GrossWage},
                        {dbconn.ParamSyntax + "EMP_STATUS", empprosObj.Employee.EmpStatus},
                        {dbconn.ParamSyntax + "AGE",empprosObj.Employee.Myage},
                        {dbconn.ParamSyntax + "LEN_OF_SVS_YRS",empprosObj.Employee.LengthOfServiceYear},
                        {dbconn.ParamSyntax + "LEN_OF_SVS_MTH",empprosObj.Employee.LengthOfServiceMonth},
                        {dbconn.ParamSyntax + "COMPANY",empprosObj.Employee.Company.Code},
                        {dbconn.ParamSyntax + "JOB_GRADE", empprosObj.Employee.JobGrade.Value},
                        {dbconn.ParamSyntax + "OLD_CATEGORY", empprosObj.OldCategory},
                        {dbconn.ParamSyntax + "OLD_DEPARTMENT", empprosObj.OldDepartment},
                        {dbconn.ParamSyntax + "OLD_COMPANY", empprosObj.OldCompany},
                        {dbconn.ParamSyntax + "OLD_SECTION", empprosObj.OldSection},
                        {dbconn.ParamSyntax + "OLD_COST_CENTRE", empprosObj.OldCostCenter},
                        {dbconn.ParamSyntax + "OLD_PROGRESSION", empprosObj.OldCode},
                        {dbconn.ParamSyntax + "OLD_SCALE", empprosObj.Oldsalary},
                        {dbconn.ParamSyntax + "OLD_OCCUPATION",empprosObj.OldOccupation},
                        {dbconn.ParamSyntax + "OLD_JOBGRADE", empprosObj.OldJobGrade},
                        {dbconn.ParamSyntax + "OLD_GRADE", empprosObj.OldGrade}
                    };
            // Each of the five DateTime values is stored as NULL when it equals DateTime.MinValue,
            // the unset default; the two dates come from the progression and the three creation
            // dates from Employee.
            if (empprosObj.ProgressionDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", empprosObj.ProgressionDate);
            }
            if (empprosObj.PayeffectiveDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "PAYMENT_DATE", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "PAYMENT_DATE", empprosObj.PayeffectiveDate);
            }
            if (empprosObj.Employee.ReJoinCreationDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "REJOIN_CREATION_DATE", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "REJOIN_CREATION_DATE", empprosObj.Employee.ReJoinCreationDate);
            }
            if (empprosObj.Employee.NewHiredCreationDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "NEWHIRE_CREATION_DATE", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "NEWHIRE_CREATION_DATE", empprosObj.Employee.NewHiredCreationDate);
            }
            if (empprosObj.Employee.ResignCreationDate == new DateTime(0001, 1, 1))
            {
                dParams.Add(dbconn.ParamSyntax + "RESIGN_CREATION_DATE", DBNull.Value);
            }
            else
            {
                dParams.Add(dbconn.ParamSyntax + "RESIGN_CREATION_DATE", empprosObj.Employee.ResignCreationDate);
            }
            try
            {
                dbconn.ExecuteNonQuery(sqlInsert, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// Deletes the employee's rows strictly after the given period and keeps the row for that
        /// period. For example, with rows at periods p1 &lt; p2 &lt; p3 and Period = p1, rows p2
        /// and p3 go.
        /// </summary>
        public void DeleteForNextYearByEmpNoAndPeriod(Employee obj, DbConnect dbconn)
        {
            string sql = "DELETE FROM EMPSERV WHERE PERIOD > @PERIOD AND EMP_NO = @EMP_NO";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", obj.No},
                    {dbconn.ParamSyntax + "PERIOD",obj.Period.Value}
                };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// BETWEEN includes both ends, so the rows at PERIOD1 and PERIOD2 are deleted too. When
        /// PERIOD1 is greater than PERIOD2, nothing matches and nothing is deleted.
        /// </summary>
        public void DeleteEmpServByPeriodFromTo(string PERIOD1, string PERIOD2, string EMPCODE, DbConnect dbconn)
        {
            string sql = "DELETE EMPSERV WHERE PERIOD BETWEEN @PERIOD1 AND @PERIOD2 AND EMP_NO = @EMPCODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMPCODE", EMPCODE},
                    {dbconn.ParamSyntax + "PERIOD1",PERIOD1},
                    {dbconn.ParamSyntax + "PERIOD2",PERIOD2}
                };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// String-argument twin of LoadDataByEmpNoAndPeriod(Employee, DbConnect), matching periods
        /// at or after the given one.
        /// </summary>
        public DataTable LoadDataByEmpNoAndPeriodDB(string EmpNo, string Period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlSelect = "SELECT EMP_NO,PERIOD FROM EMPSERV WHERE EMP_NO=@EMP_NO AND PERIOD >= @PERIOD";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", EmpNo},
                    {dbconn.ParamSyntax + "PERIOD", Period}
                };
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
            return dt;
        }

        /// <summary>
        /// String-argument twin of UpdateAge: sets AGE on the one row for the exact period.
        /// </summary>
        public void UpdateAgeDB(string EmpNo, double Age, string Period, DbConnect dbconn)
        {
            string sqlUpdate = " UPDATE EMPSERV SET AGE = @MY_AGE WHERE EMP_NO = @EMP_NO AND PERIOD = @PERIOD ";
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "MY_AGE", Age},
                    {dbconn.ParamSyntax + "EMP_NO", EmpNo}
                    ,{dbconn.ParamSyntax + "PERIOD", Period}
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// Sets one column, named by obj.COLUMN_NAME, on every row from Period onward whose key
        /// column, named by obj.EMP_NO_COLUMN, equals EMP_NO_VALUE. The column names go into the
        /// text inside brackets, while the value and key are bound as parameters.
        /// </summary>
        public void UpdateEmpServFromGlobalChange(GlobalChangeSchema obj, string Period, DbConnect dbconn)
        {
            string sqlUpdate = " UPDATE EMPSERV\r\n" +
                        " SET [" + obj.COLUMN_NAME + "] = @COLUMN_VALUE\r\n" +
                        " WHERE [" + obj.EMP_NO_COLUMN + "] = @KEY_VALUE\r\n" +
                        " AND PERIOD>=@PERIOD";
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            // Local dictionary shadowing the class field, so this method leaves the shared dParams
            // untouched.
            Dictionary<string, object> dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "COLUMN_VALUE", obj.COLUMN_VALUE},
                    {dbconn.ParamSyntax + "KEY_VALUE", obj.EMP_NO_VALUE},
                    {dbconn.ParamSyntax + "PERIOD", Period}
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// Recomputes LEN_OF_SVS_YRS and LEN_OF_SVS_MTH for one employee and one period, from
        /// EMPLOYEE.HIRED_DATE and the first day of that period.
        /// </summary>
        public void UpdateServiceYearAndMonth(string EMPNO, string PERIOD, DbConnect dbconn)
        {
            // PERIOD+'01' makes a date string for the period's first day, and DATEDIFF(M, ...)
            // counts the month boundaries since hiring. When that count leaves remainder 11, the
            // year becomes quotient+1 and the month ''. Otherwise the year is the quotient and the
            // month is remainder+1. For example, 26 gives year 2 and month 3, and 35 gives year 3
            // and month ''.
            string sqlUpdate = "UPDATE EMPSERV SET LEN_OF_SVS_YRS=A.SER_YEAR,LEN_OF_SVS_MTH=A.SER_MONTH \r\n" +
                     "FROM \r\n" +
                     "( \r\n" +
                     "SELECT EMPLOYEE.EMP_NO,PERIOD, \r\n" +
                     "(CASE WHEN (DATEDIFF(M, HIRED_DATE, PERIOD+'01') % 12)=11 THEN (DATEDIFF(M, HIRED_DATE, PERIOD+'01') / 12)+1 ELSE (DATEDIFF(M, HIRED_DATE, PERIOD+'01') / 12) END)SER_YEAR, \r\n" +
                     "(CASE WHEN (DATEDIFF(M, HIRED_DATE, PERIOD+'01') % 12)=11 THEN '' ELSE (DATEDIFF(M, HIRED_DATE, PERIOD+'01') % 12)+1 END)SER_MONTH \r\n" +
                     "FROM EMPSERV,EMPLOYEE \r\n" +
                     "WHERE EMPSERV.EMP_NO=EMPLOYEE.EMP_NO \r\n" +
                     "AND EMPLOYEE.EMP_NO=@EMP_NO \r\n" +
                     "AND PERIOD = @PERIOD \r\n" +
                     ")A \r\n" +
                     "WHERE A.EMP_NO=EMPSERV.EMP_NO AND EMPSERV.PERIOD=A.PERIOD ";
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", EMPNO},
                    {dbconn.ParamSyntax + "PERIOD", PERIOD}
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// Sets service length to zero on the employee's rows before the hiring month. The hiring
        /// month is built as four-digit year plus two-digit month, so a March hire becomes the year
        /// followed by 03, through RIGHT('0'+'3',2). Periods compare as equal-length digit strings.
        /// </summary>
        public void SetZeroBeforeHidredDate(string EMP_NO, DbConnect dbconn)
        {
            string sqlUpdate = "UPDATE EMPSERV SET LEN_OF_SVS_MTH=0, LEN_OF_SVS_YRS =0 " +
                "\r\n WHERE PERIOD < (SELECT CONVERT(VARCHAR,YEAR(HIRED_DATE))+ " +
                "\r\n\t\t\t\tRIGHT('0' + RTRIM(MONTH(HIRED_DATE)),2) " +
                "\r\n\t\t\t\tFROM EMPLOYEE WHERE EMP_NO = @EMP_NO)" +
                "\r\n AND EMP_NO = @EMP_NO ";
            sqlUpdate = sqlUpdate.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "EMP_NO", EMP_NO}
                };
            try
            {
                dbconn.ExecuteNonQuery(sqlUpdate, dbconn.dbTrans, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
        }

        /// <summary>
        /// Returns AGE and both service-length columns for one exact period; the table is empty
        /// when that row does not exist.
        /// </summary>
        public DataTable GetAgeAndServiceYear(string EmpNo, string Period, DbConnect dbconn)
        {
            string sql = "SELECT AGE,LEN_OF_SVS_YRS,LEN_OF_SVS_MTH FROM EMPSERV WHERE EMP_NO = @EMP_NO AND PERIOD =@PERIOD";
            DataTable dt = new DataTable();
            sql = sql.Replace("@", dbconn.ParamSyntax);
            dParams = new Dictionary<string, object> 
            {
                {dbconn.ParamSyntax + "EMP_NO", EmpNo},
                {dbconn.ParamSyntax + "PERIOD", Period}
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, dParams);
                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
                {
                    throw (new Exception(dbconn.ErrMsg.Trim()));
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dParams = null;
            }
            return dt;
        }
        /// <summary>
        /// Lists male employees in the given employee numbers for sLockingPeriod, with decrypted
        /// NEW_SALARY, the largest BASIC hourly and daily rates from P_HTRX for that period, and
        /// the company name. When COMPANIES has no match, the company code is used as the name.
        /// </summary>
        public DataTable GetdtEmployees(DbConnect dbconn, string sLockingPeriod, Lorrerex.eSolution.ePayroll.BO.nsp nspObj, string xquery, string uQuery, string HideWage)
        {
            // EmpFromTo is split on the three-character separator quote-comma-quote. For example,
            // A','B','C gives A, B and C, bound as EMP_NO0, EMP_NO1 and EMP_NO2. A null value
            // becomes one empty number.
            string[] empNos = (nspObj.EmpFromTo ?? "").Split(new string[] { "','" }, StringSplitOptions.None);
            Dictionary<string, object> empParams = new Dictionary<string, object>();
            for (int i = 0; i < empNos.Length; i++)
            {
                empParams.Add(dbconn.ParamSyntax + "EMP_NO" + i, empNos[i]);
            }

            // Method 1 gives a plain join of EMPLOYEE and EMPSERV restricted to the period. Any
            // other value gives DISTINCT rows, left-joins EMPSERV and LEAV_TRX on the same period,
            // and requires LEAVE_CODE NSP. sLockingPeriod is spliced into the text, and xquery,
            // uQuery and HideWage are appended verbatim before ORDER BY.
            string sql = "SELECT" + (nspObj.Method == "1" ? "" : " DISTINCT") + @"
 EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME, 
  (SELECT TOP 1 CODE.[DESC] FROM CODE WHERE CODE=EMPLOYEE.OCCUPATION_CODE AND CATEGORY='OCU') OCCUPATION_CODE, EMPLOYEE.NEW_IC, 
  CONVERT(VARCHAR, EMPLOYEE.HIRED_DATE, 103) AS HIRED_DATE, EMPLOYEE.DAY_WORK_PERWEEK, EMPLOYEE.PAY_TYPE, EMPLOYEE.PAY_GROUP, 
  EMPLOYEE.TERMINATION_DATE, EMPLOYEE.LAST_PAYMENT_DATE, EMPLOYEE.TOTAL_SERVAMT, 
  EMPLOYEE.SERVICE_CODE, CONVERT(DECIMAL(18,2)," + Query.Decrypt("EMPSERV.NEW_SALARY", dbconn.IsEncrypt) + @") NEW_SALARY, 
 (SELECT MAX(" + Query.Decrypt("HOURLYRATE", dbconn.IsEncrypt) + @") FROM P_HTRX WHERE EMPCODE=EMPLOYEE.EMP_NO 
 AND PERIOD='" + sLockingPeriod + @"' AND HOURLYRATE IS NOT NULL AND PAYCODE='BASIC') HOURLY_RATE, 
 (SELECT MAX(" + Query.Decrypt("DAILYRATE", dbconn.IsEncrypt) + @") FROM P_HTRX WHERE EMPCODE=EMPLOYEE.EMP_NO 
 AND PERIOD='" + sLockingPeriod + @"' AND DAILYRATE IS NOT NULL AND PAYCODE='BASIC') DAILY_RATE, 
 (CASE WHEN ((SELECT TOP 1 C.COMPANYNAME FROM COMPANIES C WHERE C.COMPANYCODE=EMPLOYEE.COMPANYCODE) IS NOT NULL) THEN 
 (SELECT TOP 1 C.COMPANYNAME FROM COMPANIES C WHERE C.COMPANYCODE=EMPLOYEE.COMPANYCODE) 
 ELSE EMPLOYEE.COMPANYCODE END) COMPANYNAME, EMPLOYEE.COMPANYCODE " + (nspObj.Method == "1" ? @"
 FROM EMPLOYEE, EMPSERV " : @"
 FROM EMPLOYEE LEFT JOIN EMPSERV ON EMPLOYEE.EMP_NO=EMPSERV.EMP_NO") +
 (nspObj.Method == "1" ? @"
 WHERE EMPLOYEE.EMP_NO = EMPSERV.EMP_NO " : @"
 LEFT JOIN LEAV_TRX LT ON LT.EMPCODE=EMPLOYEE.EMP_NO AND LT.PERIOD=EMPSERV.PERIOD") +
 (nspObj.Method == "1" ? @"
 AND PERIOD='" + sLockingPeriod + @"' " : @"
 WHERE EMPSERV.PERIOD='" + sLockingPeriod + "' AND LEAVE_CODE='NSP'") + @"
 AND EMPLOYEE.EMP_NO IN (" + string.Join(",", empParams.Keys) + @") AND EMPLOYEE.SEX = 'M'" + xquery + @"
" + uQuery + @"
" + HideWage + @"
ORDER BY EMPLOYEE.EMP_NO";
            
            DataTable dtEmp = new DataTable();
            // empParams keys already carry ParamSyntax and are joined into the IN list, so no '@'
            // rewrite is needed here; this FillTable overload takes the table by ref.
            dbconn.FillTable(sql, dbconn.dbTrans, ref dtEmp, empParams);
            if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
            {
                throw (new Exception(dbconn.ErrMsg.Trim()));
            }
            return (dtEmp);
        }
    }
}
