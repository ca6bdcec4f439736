/*
 * Reads, updates and inserts employee payroll rows through a DbConnect passed in by the caller: it
 * looks up EMPLOYEE rows by EMP_NO, updates one EMPLOYEE row, counts EMPMISC rows, and inserts
 * rows into EMP_PROS, EMPMISC, EMP_BNK, EMPLOYMT and COSTCTR. Every method follows one pattern. It
 * writes SQL with '@' placeholders, rewrites each '@' to dbconn.ParamSyntax, and builds a
 * dictionary whose keys carry that same prefix. It then runs the statement with dbconn.dbTrans and
 * turns a non-blank dbconn.ErrMsg into an exception. Dates left at default(DateTime) are bound as
 * DBNull, and no method here opens, commits or rolls back anything, so the connection and its
 * transaction stay the caller's.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class ImportModuleDAL
    {
        /// <summary>
        /// Shared by every method except LOAD_EMPLOYEE_ALL_BY_EMPNO. Each one assigns a fresh
        /// dictionary here and sets the field back to null in its finally block. Calls on the same
        /// instance must therefore not overlap, or one call's parameters could replace another's
        /// mid-statement.
        /// </summary>
        Dictionary<string, object> param;

        /// <summary>
        /// Nothing is set up here, so param stays null until a method builds it. Each method
        /// assigns it before use, so no call depends on an earlier one.
        /// </summary>
        public ImportModuleDAL()
        {
        }

        /// <summary>
        /// Returns every column of the EMPLOYEE rows whose EMP_NO equals obj.EMP_NO. Only
        /// obj.EMP_NO is read from the argument. The new DataTable is returned as FillTable left
        /// it.
        /// </summary>
        public DataTable LOAD_EMPLOYEE_ALL_BY_EMPNO(EMPLOYEE_OBJ obj, DbConnect dbconn)
        {
            // This local hides the class field of the same name, so this lookup never reads or
            // clears the shared param.
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();

            try
            {
                string qry = "SELECT * FROM EMPLOYEE WHERE EMP_NO = @EMP_NO";
                // Placeholders are written with '@' and then given the connection's own prefix.
                // With a ParamSyntax of ':' the text becomes 'EMP_NO = :EMP_NO', and the key below
                // uses the same prefix so the two names match.
                qry = qry.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO}
                };

                // Like every method here, it passes dbconn.dbTrans, so reads and writes go through
                // the same transaction object the caller placed on the connection.
                dbconn.FillTable(qry, dbconn.dbTrans, dt, param);

                // A failure reported through ErrMsg becomes an exception here. Because the message
                // is trimmed first, a message of only whitespace counts as success.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                // The caught exception, including the one raised from ErrMsg just above, goes to
                // the caller with its type and message kept.
                throw ex;
            }
            finally
            {
                param = null;
            }

            return dt;
        }

        /// <summary>
        /// Overwrites the listed EMPLOYEE columns with values from employee in the rows whose
        /// EMP_NO equals employee.EMP_NO. EMP_NO appears only in the WHERE clause, so it is used to
        /// find the row and is never changed.
        /// </summary>
        public void UPDATE_EMPLOYEE(EMPLOYEE_OBJ employee, DbConnect dbconn) 
        {
            // COMPANY_CODE and COMPANYCODE are both set from the single @COMPANY_CODE placeholder,
            // so this statement always writes the same value to both columns. Each placeholder in
            // the text needs a key built from the same name, or it cannot be bound.
            string qry = "UPDATE EMPLOYEE SET " +
                         " PAY_GROUP = @PAY_GROUP," +
                         " HIRED_DATE = @HIRED_DATE," +
                         " ORI_HIRED_DATE =@ORI_HIRED_DATE," +
                         " EDUCATION_CODE = @EDUCATION_CODE," +
                         " RACE_CODE = @RACE_CODE," +
                         " RELIGION_CODE = @RELIGION_CODE," +
                         " CITIZEN_CODE = @CITIZEN_CODE," +
                         " NATIONAL_CODE = @NATIONAL_CODE," +
                         " DOBCTRY = @DOBCTRY," +
                         " BLOOD_TYPE = @BLOOD_TYPE," +
                         " SPOKEN_1 = @SPOKEN_1," +
                         " SPOKEN_2 = @SPOKEN_2," +
                         " SPOKEN_3 = @SPOKEN_3," +
                         " WRITTEN_1 = @WRITTEN_1," +
                         " WRITTEN_2 = @WRITTEN_2," +
                         " WRITTEN_3 = @WRITTEN_3," +
                         " HOBBY_1 = @HOBBY_1," +
                         " HOBBY_2 = @HOBBY_2," +
                         " HOBBY_3 = @HOBBY_3," +
                         " ISLANG_SHOW = @ISLANG_SHOW," +
                         " LASTUPDATEDATE = @LASTUPDATEDATE," +
                         " COMPANY_CODE = @COMPANY_CODE," +
                         " COMPANYCODE = @COMPANY_CODE," +
                         " FUND_AC_NO = @FUND_AC_NO," +
                         " INCOME_TAX_AC_NO = @INCOME_TAX_AC_NO," +
                         " FUND_LEVY = @FUND_LEVY," +
                         " RFUND_CODE1 = @RFUND_CODE1," +
                         " RFUND_CODE2 = @RFUND_CODE2," +
                         " RETIRE_AGE = @RETIRE_AGE," +
                         " PROBATION_PRD = @PROBATION_PRD," +
                         " EMPLOYER_CPF_REF = @EMPLOYER_CPF_REF," +
                         " RETIRE_AGE_DATE = @RETIRE_AGE_DATE," +
                         " BATCH_GROUP = @BATCH_GROUP," +
                         " WP_TYPE = @WP_TYPE," +
                         " EP_TYPE = @EP_TYPE," +
                         " DAYRATE_FMLR_CODE = @DAYRATE_FMLR_CODE," +
                         " NPLRATE_FMLR_CODE = @NPLRATE_FMLR_CODE," +
                         " HRS_WORK_PERYEAR = @HRS_WORK_PERYEAR," +
                         " DAY_WORK_PERWEEK = @DAY_WORK_PERWEEK," +
                         " BONUS_FACTOR = @BONUS_FACTOR," +
                         " IS_SEMI_MTH = @IS_SEMI_MTH," +
                         " NOTICE_PRD = @NOTICE_PRD," +
                         " NOTICE_BY = @NOTICE_BY," +
                         " NK_NO = @NK_NO," +
                         " FUND_CLASS = @FUND_CLASS," +
                         " IS_CHG_FUND = @IS_CHG_FUND," +
                         " COST_CENTRE_CODE = @COST_CENTRE_CODE," +
                         " DEPARTMENT_CODE = @DEPARTMENT_CODE," +
                         " CATEGORY_CODE = @CATEGORY_CODE," +
                         " OCCUPATION_CODE = @OCCUPATION_CODE," +
                         " DIVISION_CODE = @DIVISION_CODE," +
                         " SECTION_CODE = @SECTION_CODE," +
                         " GRADE = @GRADE," +
                         " CLASSIFICATION_CODE = @CLASSIFICATION_CODE," +
                         " JOB_GRADE_CODE = @JOB_GRADE_CODE," +
                         " BASE_WAGE = @BASE_WAGE," +
                         " E_PASS = @E_PASS, " +
                         " IC_CHECK_NO = @IC_CHECK_NO, " +
                         " FCURR_CODE = @FCURR_CODE " +
                         " WHERE [EMP_NO] = @EMP_NO";

            // Replace rewrites every '@' in the text, so a literal '@' added to this statement
            // would be rewritten as well.
            qry = qry.Replace("@", dbconn.ParamSyntax);

            // JOB_GRADE_CODE takes its value from employee.JOB_GRADE, and HIRED_DATE is bound as
            // it stands, unlike the dates tested below. A repeated key throws ArgumentException,
            // whether it comes from this initializer or a later Add. Each name may therefore
            // appear only once across the list and the Add calls that follow.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax + "EMP_NO", employee.EMP_NO},
                    {dbconn.ParamSyntax + "HIRED_DATE", employee.HIRED_DATE},
                    {dbconn.ParamSyntax + "EDUCATION_CODE", employee.EDUCATION_CODE},
                    {dbconn.ParamSyntax + "RACE_CODE", employee.RACE_CODE},
                    {dbconn.ParamSyntax + "RELIGION_CODE", employee.RELIGION_CODE},
                    {dbconn.ParamSyntax + "CITIZEN_CODE", employee.CITIZEN_CODE},
                    {dbconn.ParamSyntax + "NATIONAL_CODE", employee.NATIONAL_CODE},
                    {dbconn.ParamSyntax + "DOBCTRY", employee.DOBCTRY},
                    {dbconn.ParamSyntax + "BLOOD_TYPE", employee.BLOOD_TYPE},
                    {dbconn.ParamSyntax + "SPOKEN_1", employee.SPOKEN_1},
                    {dbconn.ParamSyntax + "SPOKEN_2", employee.SPOKEN_2},
                    {dbconn.ParamSyntax + "SPOKEN_3", employee.SPOKEN_3},
                    {dbconn.ParamSyntax + "WRITTEN_1", employee.WRITTEN_1},
                    {dbconn.ParamSyntax + "WRITTEN_2", employee.WRITTEN_2},
                    {dbconn.ParamSyntax + "WRITTEN_3", employee.WRITTEN_3},
                    {dbconn.ParamSyntax + "HOBBY_1", employee.HOBBY_1},
                    {dbconn.ParamSyntax + "HOBBY_2", employee.HOBBY_2},
                    {dbconn.ParamSyntax + "HOBBY_3", employee.HOBBY_3},
                    {dbconn.ParamSyntax + "ISLANG_SHOW", employee.ISLANG_SHOW},
                    {dbconn.ParamSyntax + "COMPANYCODE", employee.COMPANY_CODE},
                    {dbconn.ParamSyntax + "COMPANY_CODE", employee.COMPANY_CODE},
                    {dbconn.ParamSyntax + "LASTUPDATEDATE", employee.LASTUPDATEDATE},
                    {dbconn.ParamSyntax + "WIN_ID", employee.WIN_ID},
                    {dbconn.ParamSyntax + "MAIDEN_NAME", employee.MAIDEN_NAME},
                    {dbconn.ParamSyntax + "E_PASS", employee.E_PASS},
                    {dbconn.ParamSyntax + "PAY_GROUP", employee.PAY_GROUP},
                    {dbconn.ParamSyntax + "FUND_AC_NO", employee.FUND_AC_NO},
                    {dbconn.ParamSyntax + "INCOME_TAX_AC_NO", employee.INCOME_TAX_AC_NO},
                    {dbconn.ParamSyntax + "FUND_LEVY", employee.FUND_LEVY},
                    {dbconn.ParamSyntax + "RFUND_CODE1", employee.RFUND_CODE1},
                    {dbconn.ParamSyntax + "RFUND_CODE2", employee.RFUND_CODE2},
                    {dbconn.ParamSyntax + "EMPLOYER_CPF_REF", employee.EMPLOYER_CPF_REF},
                    {dbconn.ParamSyntax + "PROBATION_PRD", employee.PROBATION_PRD},
                    {dbconn.ParamSyntax + "RETIRE_AGE", employee.RETIRE_AGE},
                    {dbconn.ParamSyntax + "BATCH_GROUP", employee.BATCH_GROUP},
                    {dbconn.ParamSyntax + "WP_TYPE", employee.WP_TYPE},
                    {dbconn.ParamSyntax + "EP_TYPE", employee.EP_TYPE},
                    {dbconn.ParamSyntax + "DAYRATE_FMLR_CODE", employee.DAYRATE_FMLR_CODE},
                    {dbconn.ParamSyntax + "NPLRATE_FMLR_CODE", employee.NPLRATE_FMLR_CODE},
                    {dbconn.ParamSyntax + "HRS_WORK_PERYEAR", employee.HRS_WORK_PERYEAR},
                    {dbconn.ParamSyntax + "DAY_WORK_PERWEEK", employee.DAY_WORK_PERWEEK},
                    {dbconn.ParamSyntax + "BONUS_FACTOR", employee.BONUS_FACTOR},
                    {dbconn.ParamSyntax + "IS_SEMI_MTH", employee.IS_SEMI_MTH},
                    {dbconn.ParamSyntax + "NOTICE_PRD", employee.NOTICE_PRD},
                    {dbconn.ParamSyntax + "NOTICE_BY", employee.NOTICE_BY},
                    {dbconn.ParamSyntax + "NK_NO", employee.NK_NO},
                    {dbconn.ParamSyntax + "FUND_CLASS", employee.FUND_CLASS},
                    {dbconn.ParamSyntax + "IS_CHG_FUND", employee.IS_CHG_FUND},
                    {dbconn.ParamSyntax + "COST_CENTRE_CODE", employee.COST_CENTRE_CODE},
                    {dbconn.ParamSyntax + "DEPARTMENT_CODE", employee.DEPARTMENT_CODE},
                    {dbconn.ParamSyntax + "CATEGORY_CODE", employee.CATEGORY_CODE},
                    {dbconn.ParamSyntax + "OCCUPATION_CODE", employee.OCCUPATION_CODE},
                    {dbconn.ParamSyntax + "DIVISION_CODE", employee.DIVISION_CODE},
                    {dbconn.ParamSyntax + "SECTION_CODE", employee.SECTION_CODE},
                    {dbconn.ParamSyntax + "GRADE", employee.GRADE},
                    {dbconn.ParamSyntax + "JOB_GRADE_CODE", employee.JOB_GRADE},
                    {dbconn.ParamSyntax + "CLASSIFICATION_CODE", employee.CLASSIFICATION_CODE},
                    {dbconn.ParamSyntax + "BASE_WAGE", employee.BASE_WAGE},
                    {dbconn.ParamSyntax + "IC_CHECK_NO", employee.IC_CHECK_NO},
                    {dbconn.ParamSyntax + "FCURR_CODE", employee.FCURR_CODE}
                };

            // default(DateTime), which is midnight on 1 January 0001, marks a date that was never
            // set, and such a date is bound as DBNull. The test compares ticks exactly. A date of
            // 15 March 1990 is bound as given, and so is 1 January 0001 at 00:00:01, because only
            // the exact default counts as unset.
            if (employee.DOB == new DateTime())
                param.Add(dbconn.ParamSyntax + "DOB", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DOB", employee.DOB);

            // RETIRE_AGE_DATE follows the same rule. It is bound apart from RETIRE_AGE, which is
            // added unchanged in the initializer above.
            if (employee.RETIRE_AGE_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", employee.RETIRE_AGE_DATE);

            if (employee.ORI_HIRED_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "ORI_HIRED_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "ORI_HIRED_DATE", employee.ORI_HIRED_DATE);

            try
            {
                // The result of ExecuteNonQuery is not read. An EMP_NO that matches no row
                // therefore completes without an exception unless ErrMsg is set.
                dbconn.ExecuteNonQuery(qry, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clears the shared field whether the update succeeded or threw, so no dictionary
                // from this call stays on the instance.
                param = null;
            }
   
        }

        /// <summary>
        /// Inserts one EMP_PROS row from emppros. Most values are bound as parameters. SALARY_SCALE
        /// and the nine salary and increment amounts are different: Query.Encrypt_Audit or
        /// Query.Encrypt turns each into SQL text, which is placed straight into VALUES. Those
        /// positions have no placeholder and no dictionary key.
        /// </summary>
        public void INSERT_EMPPROS(EMPPROS_OBJ emppros, DbConnect dbconn) 
        {
            // The column list and the VALUES list are each built in three pieces that must stay in
            // step. A column added to one piece needs a value at the same position in the matching
            // piece, or the two counts differ and the database rejects the insert.
            string qry = "INSERT INTO EMP_PROS" +
                    " ([EMP_NO],[CODE],[PROGRESSION_DATE],[PAY_EFFECTIVE_DATE],[PERCENTAMT],[SALARY_SCALE],[IS_DELETE]," +
                    " [COMPANYCODE],[CLASSIFICATION_CODE],[CREATION_DATE],[PAY_GROUP],[LASTUPDATEDATE]," +
                    " [NEW_SALARY],[OLD_SALARY],[INCREMENT_AMT],[NVC]," +
                    " [NVCACCUM],[NVCPERCENT],[AIPERCENT],[ANNUALINC],[NVCMAX],";

            // These seven organisation columns pair, in this order, with @DEPARTMENT through
            // @COST_CENTRE in the values text.
            qry += " [DEPARTMENT]," +
                    " [SECTION]," +
                    " [JOBGRADE]," +
                    " [CATEGORY]," +
                    " [OCCUPATION]," +
                    " [GRADE]," +
                    " [COST_CENTRE],";

            // LOCATION and BRANCH are added only when COUNTRY exactly matches the text MALAYSIA.
            // The comparison is case-sensitive, so 'Malaysia' or a null COUNTRY leaves both
            // columns out without an error.
            if(emppros.COUNTRY == "MALAYSIA")
                qry += " [LOCATION]," + 
                       " [BRANCH],";

            // The text each Query call returns is inserted between commas with nothing added, so
            // it must form a whole SQL expression by itself. Each call gets the property's
            // ToString() along with dbconn.IsEncrypt. The Replace below also rewrites any '@'
            // inside the returned text.
            qry += " [DIVISION])" +
                    " VALUES(@EMP_NO,@CODE,@PROGRESSION_DATE,@PAY_EFFECTIVE_DATE,@PERCENTAMT," +
                    Query.Encrypt_Audit(emppros.SALARY_SCALE.ToString(), dbconn.IsEncrypt) + "," +
                    " @IS_DELETE," +
                    " @COMPANYCODE,@CLASSIFICATION_CODE,@CREATION_DATE, @PAY_GROUP,@LASTUPDATEDATE," +
                    Query.Encrypt(emppros.NEW_SALARY.ToString(), dbconn.IsEncrypt) + "," +
                    Query.Encrypt(emppros.OLD_SALARY.ToString(), dbconn.IsEncrypt) + "," +
                    Query.Encrypt(emppros.INCREMENT_AMT.ToString(), dbconn.IsEncrypt) + "," +
                    Query.Encrypt(emppros.NVC.ToString(), dbconn.IsEncrypt) + "," +
                    Query.Encrypt(emppros.NVCACCUM.ToString(), dbconn.IsEncrypt) + "," +
                    Query.Encrypt(emppros.NVCPERCENT.ToString(), dbconn.IsEncrypt) + "," +
                    Query.Encrypt(emppros.AIPERCENT.ToString(), dbconn.IsEncrypt) + "," +
                    Query.Encrypt(emppros.ANNUALINC.ToString(), dbconn.IsEncrypt) + "," +
                    Query.Encrypt(emppros.NVCMAX.ToString(), dbconn.IsEncrypt) + "," +
                    " @DEPARTMENT,@SECTION,@JOBGRADE,@CATEGORY,@OCCUPATION,@GRADE,@COST_CENTRE,";
                    
                    // This repeats the country test from the column list so that both sides change
                    // together. For "MALAYSIA" the columns end COST_CENTRE, LOCATION, BRANCH,
                    // DIVISION against values @COST_CENTRE, @LOCATION, @BRANCH, @DIVISION. For any
                    // other country both lists end COST_CENTRE, DIVISION.
                    if(emppros.COUNTRY == "MALAYSIA")
                        qry += " @LOCATION," +
                               " @BRANCH,";

                    qry += " @DIVISION)";

            qry = qry.Replace("@", dbconn.ParamSyntax);

            // LOCATION and BRANCH keys are added whatever the country, although their placeholders
            // appear only in the MALAYSIA form of the text. COST_CENTRE takes its value from
            // emppros.COSTCENTRE.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax + "EMP_NO", emppros.EMP_NO},
                    {dbconn.ParamSyntax + "CODE", emppros.CODE},
                    {dbconn.ParamSyntax + "PERCENTAMT", emppros.PERCENTAMT},
                    {dbconn.ParamSyntax + "IS_DELETE", emppros.IS_DELETE},
                    {dbconn.ParamSyntax + "COMPANYCODE", emppros.COMPANYCODE},
                    {dbconn.ParamSyntax + "CLASSIFICATION_CODE", emppros.CLASSIFICATION_CODE},
                    {dbconn.ParamSyntax + "CREATION_DATE", emppros.CREATION_DATE},
                    {dbconn.ParamSyntax + "PAY_GROUP", emppros.PAY_GROUP},
                    {dbconn.ParamSyntax + "LASTUPDATEDATE", emppros.LASTUPDATEDATE},
                    {dbconn.ParamSyntax + "DEPARTMENT", emppros.DEPARTMENT},
                    {dbconn.ParamSyntax + "SECTION", emppros.SECTION},
                    {dbconn.ParamSyntax + "JOBGRADE", emppros.JOBGRADE},
                    {dbconn.ParamSyntax + "CATEGORY", emppros.CATEGORY},
                    {dbconn.ParamSyntax + "OCCUPATION", emppros.OCCUPATION},
                    {dbconn.ParamSyntax + "GRADE", emppros.GRADE},
                    {dbconn.ParamSyntax + "COST_CENTRE", emppros.COSTCENTRE},
                    {dbconn.ParamSyntax + "DIVISION", emppros.DIVISION},
                    {dbconn.ParamSyntax + "LOCATION", emppros.LOCATION},
                    {dbconn.ParamSyntax + "BRANCH", emppros.BRANCH}
                };

            // Same unset-date rule as in UPDATE_EMPLOYEE. A PROGRESSION_DATE or PAY_EFFECTIVE_DATE
            // left at default(DateTime) is bound as DBNull, and any other value is passed through.
            if (emppros.PROGRESSION_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "PROGRESSION_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "PROGRESSION_DATE", emppros.PROGRESSION_DATE);

            if (emppros.PAY_EFFECTIVE_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "PAY_EFFECTIVE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "PAY_EFFECTIVE_DATE", emppros.PAY_EFFECTIVE_DATE);

            try
            {
                dbconn.ExecuteNonQuery(qry, dbconn.dbTrans, param);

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
        /// Returns how many EMPMISC rows carry obj.EMP_NO, where 0 means none. Only obj.EMP_NO is
        /// read from the argument.
        /// </summary>
        public int LOAD_EMPMISC(EMPMISC_OBJ obj, DbConnect dbconn) 
        {
            // result is passed by ref to ExecuteScalar. If that call leaves it unassigned, this
            // starting 0 is what the method returns.
            int result = 0;

            string qry = "SELECT COUNT(*) FROM EMPMISC WHERE EMP_NO = @EMP_NO";

            qry = qry.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO}
                };

            try
            {
                dbconn.ExecuteScalar(qry, dbconn.dbTrans, ref result, param);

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

            return result;
        }

        /// <summary>
        /// Inserts one EMPMISC row from the five fields of empmisc, all bound as parameters.
        /// Nothing here checks for an existing row for the same EMP_NO; LOAD_EMPMISC returns that
        /// count when a caller needs it beforehand.
        /// </summary>
        public void INSERT_EMPMISC(EMPMISC_OBJ empmisc, DbConnect dbconn) 
        {
            string qry = "INSERT INTO EMPMISC" +
                    " ([EMP_NO],[IR21],[DEMERIT_INDICATOR],[NO_SDF],[LASTUPDATEDATE])" +
                    " VALUES(@EMP_NO,@IR21,@DEMERIT_INDICATOR,@NO_SDF, @LASTUPDATEDATE)";

            qry = qry.Replace("@", dbconn.ParamSyntax);

            // Each key here pairs one to one with a placeholder in the statement above. A column
            // added to the INSERT needs both a new placeholder and a key here.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax + "EMP_NO", empmisc.EMP_NO},
                    {dbconn.ParamSyntax + "IR21", empmisc.IR21},
                    {dbconn.ParamSyntax + "DEMERIT_INDICATOR", empmisc.DEMERIT_INDICATOR},
                    {dbconn.ParamSyntax + "NO_SDF", empmisc.NO_SDF},
                    {dbconn.ParamSyntax + "LASTUPDATEDATE", empmisc.LASTUPDATEDATE}
                };

            try
            {
                dbconn.ExecuteNonQuery(qry, dbconn.dbTrans, param);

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
        /// Inserts one EMP_BNK row with all twelve fields of bank bound as parameters. The \r\n
        /// breaks only spread the SQL over several lines, and the database reads them as
        /// whitespace.
        /// </summary>
        public void INSERT_BANK(BANK_OBJ bank, DbConnect dbconn) 
        {
            string qry = "INSERT INTO EMP_BNK\r\n"+
                         "(\r\n"+
                         "[BANK_ID],\r\n" +
                         "[BANK_BRANCH],\r\n" +
                         "[MULTI_CURR_FLAG],\r\n" +
                         "[CURR_CODE],\r\n" +
                         "[EMP_NO],\r\n" +
                         "[AMOUNT],\r\n" +
                         "[PERCENT_],\r\n" +
                         "[REFERENCE_NO],\r\n" +
                         "[PARTICULAR],\r\n" +
                         "[IS_DELETE],\r\n" +
                         "[IS_DEFAULT],\r\n" +
                         "[BANK_AC_NO]\r\n" +
                         ")\r\n" +
                         "Values\r\n"+
                         "(\r\n" +
                         "@BANK_ID,\r\n" +
                         "@BANK_BRANCH,\r\n" +
                         "@MULTI_CURR_FLAG,\r\n" +
                         "@CURR_CODE,\r\n" +
                         "@EMP_NO,\r\n" +
                         "@AMOUNT,\r\n" +
                         "@PERCENT_,\r\n" +
                         "@REFERENCE_NO,\r\n" +
                         "@PARTICULAR,\r\n" +
                         "@IS_DELETE,\r\n" +
                         "@IS_DEFAULT,\r\n" +
                         "@BANK_AC_NO\r\n" +
                         ")";

            // The '@' rewrite runs after the text is fully assembled, so the line breaks do not
            // affect which placeholders it finds.
            qry = qry.Replace("@", dbconn.ParamSyntax);

            // Key names must match the placeholders exactly, including the trailing underscore on
            // PERCENT_.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax + "BANK_ID", bank.BANK_ID},
                    {dbconn.ParamSyntax + "BANK_BRANCH", bank.BANK_BRANCH},
                    {dbconn.ParamSyntax + "MULTI_CURR_FLAG", bank.MULTI_CURR_FLAG},
                    {dbconn.ParamSyntax + "CURR_CODE", bank.CURR_CODE},
                    {dbconn.ParamSyntax + "EMP_NO", bank.EMP_NO},
                    {dbconn.ParamSyntax + "AMOUNT", bank.AMOUNT},
                    {dbconn.ParamSyntax + "PERCENT_", bank.PERCENT_},
                    {dbconn.ParamSyntax + "REFERENCE_NO", bank.REFERENCE_NO},
                    {dbconn.ParamSyntax + "PARTICULAR", bank.PARTICULAR},
                    {dbconn.ParamSyntax + "IS_DELETE", bank.IS_DELETE},
                    {dbconn.ParamSyntax + "IS_DEFAULT", bank.IS_DEFAULT},
                    {dbconn.ParamSyntax + "BANK_AC_NO", bank.BANK_AC_NO}
                };
            try
            {
                dbconn.ExecuteNonQuery(qry, dbconn.dbTrans, param);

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
        /// Inserts one EMPLOYMT row with twenty columns. Six of them are dates, and those go
        /// through the unset-date test before binding. The rest come straight from employment.
        /// </summary>
        public void INSERT_EMPLOYMENT(EMPLOYMENT_OBJ employment, DbConnect dbconn) 
        {
            string qry = "INSERT INTO EMPLOYMT" +
                    " ([EMP_NO],[FESTIVAL_ADVANCE],[IS_DELETE],[RESTRAINT],[EMPLOYMENT_STATUS]," +
                    " [TENURE_SERV],[SHIFT_WORKER],[EFFECTIVE_DATE],[PROBATION_PRD]," +
                    " [NS_SERVICE],[CONFIRM_DUE_DATE],[CONFIRM_ON_DATE],[IC_CHECK_NO],[FCURR_CODE],[CURR_CODE],"+
                    " [DEMERIT_INDICATOR],[LASTUPDATEDATE],[REAPPOINT_DATE],[REEMPLOY_DATE],[EXPIRY_DATE] )" +
                    " VALUES(@EMP_NO,@FESTIVAL_ADVANCE,@IS_DELETE,@RESTRAINT, @EMPLOYMENT_STATUS, " +
                    " @TENURE_SERV,@SHIFT_WORKER,@EFFECTIVE_DATE,@PROBATION_PRD,"+
                    " @NS_SERVICE,@CONFIRM_DUE_DATE,@CONFIRM_ON_DATE,@IC_CHECK_NO,@FCURR_CODE,@CURR_CODE,@DEMERIT_INDICATOR,@LASTUPDATEDATE,"+
                    " @REAPPOINT_DATE,@REEMPLOY_DATE,@EXPIRY_DATE)";

            qry = qry.Replace("@", dbconn.ParamSyntax);

            // The six date keys are left out of this initializer and added below, because adding a
            // key that is already present throws. The NS_SERVICE placeholder is bound to
            // employment.NSS_STATUS.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax + "EMP_NO", employment.EMP_NO},
                    {dbconn.ParamSyntax + "FESTIVAL_ADVANCE", employment.FESTIVAL_ADVANCE},
                    {dbconn.ParamSyntax + "IS_DELETE", employment.IS_DELETE},
                    {dbconn.ParamSyntax + "RESTRAINT", employment.RESTRAINT},
                    {dbconn.ParamSyntax + "EMPLOYMENT_STATUS", employment.EMPLOYMENT_STATUS},
                    {dbconn.ParamSyntax + "TENURE_SERV", employment.TENURE_SERV},
                    {dbconn.ParamSyntax + "SHIFT_WORKER", employment.SHIFT_WORKER},
                    {dbconn.ParamSyntax + "PROBATION_PRD", employment.PROBATION_PRD},
                    {dbconn.ParamSyntax + "NSS_STATUS", employment.NSS_STATUS},
                    {dbconn.ParamSyntax + "IC_CHECK_NO", employment.IC_CHECK_NO},
                    {dbconn.ParamSyntax + "FCURR_CODE", employment.FCURR_CODE},
                    {dbconn.ParamSyntax + "CURR_CODE", employment.CURR_CODE},
                    {dbconn.ParamSyntax + "DEMERIT_INDICATOR", employment.DEMERIT_INDICATOR},
                    {dbconn.ParamSyntax + "LASTUPDATEDATE", employment.LASTUPDATEDATE},
                    {dbconn.ParamSyntax + "NS_SERVICE", employment.NSS_STATUS}
                };

            // Each of the six dates below gets the same test. For example, an EXPIRY_DATE left at
            // default(DateTime) is bound as DBNull, while a set CONFIRM_ON_DATE is bound as given.
            if (employment.REAPPOINT_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "REAPPOINT_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "REAPPOINT_DATE", employment.REAPPOINT_DATE);

            if (employment.REEMPLOY_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "REEMPLOY_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "REEMPLOY_DATE", employment.REEMPLOY_DATE);

            if (employment.EXPIRY_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "EXPIRY_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "EXPIRY_DATE", employment.EXPIRY_DATE);

            if (employment.EFFECTIVE_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", employment.EFFECTIVE_DATE);

            if (employment.CONFIRM_DUE_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", employment.CONFIRM_DUE_DATE);

            if (employment.CONFIRM_ON_DATE == new DateTime())
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", employment.CONFIRM_ON_DATE);

            try
            {
                // Runs with dbconn.dbTrans. If an earlier insert in the same import has failed,
                // the caller decides what happens to the rows already written.
                dbconn.ExecuteNonQuery(qry, dbconn.dbTrans, param);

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
        /// Inserts one COSTCTR row from the five fields of empcost, all bound as parameters. The
        /// employee column in this table is EMPCODE rather than EMP_NO, so the key below uses that
        /// name.
        /// </summary>
        public void INSERT_COSTCTR(COSTCTR_OBJ empcost, DbConnect dbconn)
        {
            string qry = "INSERT INTO COSTCTR\r\n"+
                         "(\r\n" +
                         "[EMPCODE],\r\n" +
                         "[PERIOD],\r\n" +
                         "[COST_CENTRE],\r\n" +
                         "[DEPARTMENT],\r\n" +
                         "[D_PERCENT]\r\n" +
                         ")\r\n" +
                         "Values\r\n" +
                         "( \r\n" +
                         "@EMPCODE,\r\n" +
                         "@PERIOD,\r\n" +
                         "@COST_CENTRE,\r\n" +
                         "@DEPARTMENT,\r\n" +
                         "@D_PERCENT\r\n" +
                         ")";
            qry = qry.Replace("@", dbconn.ParamSyntax);

            // Every key here matches one placeholder in the statement, and D_PERCENT is passed on
            // as it stands.
            param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax + "EMPCODE", empcost.EMPCODE},
                    {dbconn.ParamSyntax + "PERIOD", empcost.PERIOD},
                    {dbconn.ParamSyntax + "COST_CENTRE", empcost.COST_CENTRE},
                    {dbconn.ParamSyntax + "DEPARTMENT", empcost.DEPARTMENT},
                    {dbconn.ParamSyntax + "D_PERCENT", empcost.D_PERCENT}
                };

            try
            {
                // Any failure DbConnect reports through ErrMsg leaves this method as an exception,
                // and the finally block still clears param on the way out.
                dbconn.ExecuteNonQuery(qry, dbconn.dbTrans, param);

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
