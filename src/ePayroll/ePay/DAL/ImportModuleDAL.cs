/*
 * Reads and writes employee payroll rows for import work: each method builds one SQL statement,
 * rewrites every "@" to the connection's parameter prefix, fills the shared param dictionary and
 * runs the statement on dbconn's current transaction. Errors come back through dbconn.ErrMsg,
 * which each method checks after the call and rethrows as an exception, so callers handle failures
 * in one way. Reads return a new DataTable and writes return nothing. Most methods clear param in
 * finally, so the dictionary only holds values during a call. Salary columns of EMP_PROS go
 * through Query.Encrypt and Query.Decrypt with dbconn.IsEncrypt, so one set of SQL serves both
 * encrypted and plain databases.
 */
namespace Lorrerex.eSolution.ePayroll.DAL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using Lorrerex.DbUtil;
    using Lorrerex.eSolution.ePayroll.BO;

    public partial class ImportModuleDAL
    {
        /// <summary>
        /// Returns the INCOMETB rows of one company for the calendar year of fund.Period; only the
        /// year part of the period is used, so any date in that year gives the same rows, limited
        /// to the seven FORWHAT codes listed.
        /// </summary>
        public DataTable LOAD_INDO_INCOMETAX(Cfund fund, DbConnect dbconn)
        {
            string strSQL = "SELECT * FROM INCOMETB WHERE COMPANY_CODE = @COMPANYCODE AND [YEAR]=@YEAR AND FORWHAT IN ('JHE','JHR','JIT','NEE','NER','JPE','JPR')";
            DataTable dt = new DataTable();
            try
            {
                // For a prefix p, "@YEAR" becomes p + "YEAR", the same string used as the
                // dictionary key below, which is how placeholders and values stay matched on any
                // provider.
                strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
                this.param = new Dictionary<string, object> {
                    { 
                        dbconn.ParamSyntax + "YEAR",
                        fund.Period.Year
                    },
                    { 
                        dbconn.ParamSyntax + "COMPANYCODE",
                        fund.Companycode
                    }
                };
                // This call passes the table by ref, unlike the other reads here; this method also
                // has no finally, so param keeps its values after it returns.
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dt, this.param);
                // dbconn reports a failed statement through ErrMsg rather than an exception, so a
                // non-empty message after the call is turned into one here.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Writes the seven contribution values of one INDO_TAX_OBJ onto the EMPLOYEE row matched
        /// by EMP_NO; if no row matches, nothing changes and no error is raised.
        /// </summary>
        public void SAVE_INDO_DEFAULT(INDO_TAX_OBJ obj, DbConnect dbconn)
        {
            string strSQL = "UPDATE EMPLOYEE\r\n SET    [JAMSOS_EE] = @JAMSOS_EE, \r\n [JAMSOS_ER] = @JAMSOS_ER, \r\n [JAMSOS_IT] = @JAMSOS_IT, \r\n [JKN_EE] = @JKN_EE, \r\n [JKN_ER] = @JKN_ER, \r\n [JP_EE] = @JP_EE, \r\n [JP_ER] = @JP_ER \r\n WHERE  [EMP_NO] = @EMP_NO ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            // Dictionary order does not matter; each value is bound by its prefixed name, which
            // must match a placeholder in the rewritten SQL above.
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "JAMSOS_EE", obj.JAMSOS_EE }, { dbconn.ParamSyntax + "JAMSOS_ER", obj.JAMSOS_ER }, { dbconn.ParamSyntax + "JAMSOS_IT", obj.JAMSOS_IT }, { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO }, { dbconn.ParamSyntax + "JKN_EE", obj.Jkn_ee }, { dbconn.ParamSyntax + "JKN_ER", obj.Jkn_er }, { dbconn.ParamSyntax + "JP_EE", obj.Jp_ee }, { dbconn.ParamSyntax + "JP_ER", obj.Jp_er } };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
                // Clearing the shared field keeps values of this update from being seen by the
                // next method that reads param.
                this.param = null;
            }
        }

        /// <summary>
        /// Returns every EMP_PROS history row of one employee, newest first. Two rows with the same
        /// PAY_EFFECTIVE_DATE are ordered by CAREERID descending, so row 0 is the latest record; an
        /// unknown EMP_NO yields an empty table, not an error.
        /// </summary>
        public DataTable LOAD_ALL_EMP_PROS_BY_EMPNO(EMPPROS_KEY obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Each salary column is wrapped by Query.Decrypt and aliased back to its own name, so
            // the DataTable has the same column names whether dbconn.IsEncrypt is on or off.
            // SALARY_SCALE uses Decrypt_Audit instead and is aliased the same way.
            string strSQL = " SELECT \r\nCAREERID,\r\nCODE,\r\nPROGRESSION_DATE,\r\nPAY_EFFECTIVE_DATE,\r\nDEPARTMENT,\r\nCATEGORY,\r\nOCCUPATION,\r\nCOST_CENTRE,\r\nCOMPANYCODE,\r\n" + Query.Decrypt_Audit("SALARY_SCALE", dbconn.IsEncrypt) + " SALARY_SCALE,\r\n" + Query.Decrypt("OLD_SALARY", dbconn.IsEncrypt) + " OLD_SALARY,\r\n" + Query.Decrypt("INCREMENT_AMT", dbconn.IsEncrypt) + " INCREMENT_AMT,\r\n" + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + " NEW_SALARY,\r\n" + Query.Decrypt("NVC", dbconn.IsEncrypt) + " NVC,\r\n" + Query.Decrypt("NVCACCUM", dbconn.IsEncrypt) + " NVCACCUM,\r\n" + Query.Decrypt("NVCPERCENT", dbconn.IsEncrypt) + " NVCPERCENT,\r\n" + Query.Decrypt("AIPERCENT", dbconn.IsEncrypt) + " AIPERCENT,\r\n" + Query.Decrypt("ANNUALINC", dbconn.IsEncrypt) + " ANNUALINC,\r\n" + Query.Decrypt("NVCMAX", dbconn.IsEncrypt) + " NVCMAX,\r\n" + Query.Decrypt("EXTRA_SALARY1", dbconn.IsEncrypt) + " EXTRA_SALARY1,\r\n" + Query.Decrypt("EXTRA_SALARY2", dbconn.IsEncrypt) + " EXTRA_SALARY2,\r\n" + Query.Decrypt("EXTRA_SALARY3", dbconn.IsEncrypt) + " EXTRA_SALARY3,\r\n" + Query.Decrypt("EXTRA_SALARY4", dbconn.IsEncrypt) + " EXTRA_SALARY4,\r\n" + Query.Decrypt("EXTRA_SALARY5", dbconn.IsEncrypt) + " EXTRA_SALARY5,\r\n" + Query.Decrypt("EXTRA_SALARY6", dbconn.IsEncrypt) + " EXTRA_SALARY6,\r\n" + Query.Decrypt("EXTRA_SALARY7", dbconn.IsEncrypt) + " EXTRA_SALARY7,\r\n" + Query.Decrypt("EXTRA_SALARY8", dbconn.IsEncrypt) + " EXTRA_SALARY8,\r\n" + Query.Decrypt("EXTRA_SALARY9", dbconn.IsEncrypt) + " EXTRA_SALARY9,\r\n" + Query.Decrypt("EXTRA_SALARY10", dbconn.IsEncrypt) + " EXTRA_SALARY10,\r\n" + Query.Decrypt("EXTRA_SALARY11", dbconn.IsEncrypt) + " EXTRA_SALARY11,\r\n" + Query.Decrypt("EXTRA_SALARY12", dbconn.IsEncrypt) + " EXTRA_SALARY12,\r\n" + Query.Decrypt("GROSS_PAY", dbconn.IsEncrypt) + " GROSS_PAY,\r\nCREATION_DATE,\r\nCLASSIFICATION_CODE,\r\nIS_DELETE,\r\nPAY_GROUP,\r\nSECTION,\r\nJOBGRADE,\r\nGRADE,\r\nDIVISION,\r\nSALTYPE,\r\nPERCENTAMT,\r\nREASONS,\r\nREMARKS,\r\nINCRE_REVIEW_DATE,\r\nNEXT_INCR_DATE \r\nFROM EMP_PROS \r\nWHERE EMP_NO=@EmpNo\r\nORDER BY PAY_EFFECTIVE_DATE DESC,CAREERID DESC";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EmpNo", obj.EMP_NO } };
            try
            {
                // FillTable loads into the table created above; the method returns that table even
                // when it is empty.
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return dt;
        }

        /// <summary>
        /// Same history read as LOAD_ALL_EMP_PROS_BY_EMPNO but oldest first, so the last row is the
        /// latest record. CustomizeCompany adds columns: "LORREVEX" adds EMPLOYMENT_TYPE and
        /// "SAMHSACSHR" adds the seven FTE columns; any other value, including null, returns only
        /// the common columns.
        /// </summary>
        public DataTable LOAD_ALL_EMP_PROS_BY_EMPNO_ASC(EMPPROS_KEY obj, string CustomizeCompany, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Each optional block ends with a comma and the next text starts on a new line, so the
            // column list stays valid whether zero or one block is included.
            string strSQL = " SELECT \r\nCAREERID,\r\nCODE,\r\nPROGRESSION_DATE,\r\nPAY_EFFECTIVE_DATE,\r\nDEPARTMENT,\r\nCATEGORY,\r\nOCCUPATION,\r\nCOST_CENTRE,\r\nCOMPANYCODE," + (CustomizeCompany == "LORREVEX" ? "\r\nEMPLOYMENT_TYPE," : "") + (CustomizeCompany == "SAMHSACSHR" ? "\r\nFTE_OLD_SAL, FTE_NEW_SAL,FTE_INC_AMT,FTE_INC_TYPE,FTE_PT_HR,FTE_FT_HR,FTE_EMP_TYPE," : "") + "\r\n" + Query.Decrypt_Audit("SALARY_SCALE", dbconn.IsEncrypt) + " SALARY_SCALE,\r\n" + Query.Decrypt("OLD_SALARY", dbconn.IsEncrypt) + " OLD_SALARY,\r\n" + Query.Decrypt("INCREMENT_AMT", dbconn.IsEncrypt) + " INCREMENT_AMT,\r\n" + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + " NEW_SALARY,\r\n" + Query.Decrypt("NVC", dbconn.IsEncrypt) + " NVC,\r\n" + Query.Decrypt("NVCACCUM", dbconn.IsEncrypt) + " NVCACCUM,\r\n" + Query.Decrypt("NVCPERCENT", dbconn.IsEncrypt) + " NVCPERCENT,\r\n" + Query.Decrypt("AIPERCENT", dbconn.IsEncrypt) + " AIPERCENT,\r\n" + Query.Decrypt("ANNUALINC", dbconn.IsEncrypt) + " ANNUALINC,\r\n" + Query.Decrypt("NVCMAX", dbconn.IsEncrypt) + " NVCMAX,\r\n" + Query.Decrypt("EXTRA_SALARY1", dbconn.IsEncrypt) + " EXTRA_SALARY1,\r\n" + Query.Decrypt("EXTRA_SALARY2", dbconn.IsEncrypt) + " EXTRA_SALARY2,\r\n" + Query.Decrypt("EXTRA_SALARY3", dbconn.IsEncrypt) + " EXTRA_SALARY3,\r\n" + Query.Decrypt("EXTRA_SALARY4", dbconn.IsEncrypt) + " EXTRA_SALARY4,\r\n" + Query.Decrypt("EXTRA_SALARY5", dbconn.IsEncrypt) + " EXTRA_SALARY5,\r\n" + Query.Decrypt("EXTRA_SALARY6", dbconn.IsEncrypt) + " EXTRA_SALARY6,\r\n" + Query.Decrypt("EXTRA_SALARY7", dbconn.IsEncrypt) + " EXTRA_SALARY7,\r\n" + Query.Decrypt("EXTRA_SALARY8", dbconn.IsEncrypt) + " EXTRA_SALARY8,\r\n" + Query.Decrypt("EXTRA_SALARY9", dbconn.IsEncrypt) + " EXTRA_SALARY9,\r\n" + Query.Decrypt("EXTRA_SALARY10", dbconn.IsEncrypt) + " EXTRA_SALARY10,\r\n" + Query.Decrypt("EXTRA_SALARY11", dbconn.IsEncrypt) + " EXTRA_SALARY11,\r\n" + Query.Decrypt("EXTRA_SALARY12", dbconn.IsEncrypt) + " EXTRA_SALARY12,\r\n" + Query.Decrypt("GROSS_PAY", dbconn.IsEncrypt) + " GROSS_PAY,\r\nCREATION_DATE,\r\nCLASSIFICATION_CODE,\r\nIS_DELETE,\r\nPAY_GROUP,\r\nSECTION,\r\nJOBGRADE,\r\nGRADE,\r\nDIVISION,\r\nSALTYPE,\r\nPERCENTAMT,\r\nREASONS,\r\nREMARKS,\r\nINCRE_REVIEW_DATE,\r\nNEXT_INCR_DATE \r\nFROM EMP_PROS \r\nWHERE EMP_NO=@EmpNo\r\nORDER BY PAY_EFFECTIVE_DATE ASC,CAREERID ASC";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EmpNo", obj.EMP_NO } };
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return dt;
        }

        /// <summary>
        /// Rewrites the salary figures of one EMP_PROS row picked by CAREERID. NEW_SALARY,
        /// OLD_SALARY and INCREMENT_AMT are put into the SQL text through Query.Encrypt rather than
        /// bound as parameters; only the "SAMHSACSHR" company also sets the FTE columns.
        /// </summary>
        public void UPDATE_SALARY_RECALCULATE(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            // The FTE assignments start with their own comma after INCREMENT_AMT, so for other
            // companies the SET list simply ends at INCREMENT_AMT.
            string strSQL = "\r\n UPDATE EMP_PROS\r\n SET \r\n[NEW_SALARY] = " + Query.Encrypt(obj.NEW_SALARY.ToString(), dbconn.IsEncrypt) + ",\r\n[OLD_SALARY] = " + Query.Encrypt(obj.OLD_SALARY.ToString(), dbconn.IsEncrypt) + ",\r\n[INCREMENT_AMT] = " + Query.Encrypt(obj.INCREMENT_AMT.ToString(), dbconn.IsEncrypt) + ((obj.CustomizeCompany == "SAMHSACSHR") ? "\r\n,[FTE_FT_HR]=@FTE_FT_HR,[FTE_PT_HR]=@FTE_PT_HR,[FTE_NEW_SAL]=@FTE_NEW_SAL,[FTE_INC_AMT]=@FTE_INC_AMT,[FTE_OLD_SAL]=@FTE_OLD_SAL,FTE_INC_TYPE=@FTE_INC_TYPE,FTE_EMP_TYPE=@FTE_EMP_TYPE" : "") + "\r\n WHERE  CAREERID = @CAREERID ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            // All FTE values are bound for every company; when CustomizeCompany is not
            // "SAMHSACSHR" the statement has no placeholders for them.
            this.param = new Dictionary<string, object> { 
                { 
                    dbconn.ParamSyntax + "CAREERID",
                    obj.CAREERID
                },
                { 
                    dbconn.ParamSyntax + "FTE_INC_AMT",
                    obj.FTE_INC_AMT
                },
                { 
                    dbconn.ParamSyntax + "FTE_OLD_SAL",
                    obj.FTE_OLD_SAL
                },
                { 
                    dbconn.ParamSyntax + "FTE_INC_TYPE",
                    obj.FTE_INC_TYPE
                },
                { 
                    dbconn.ParamSyntax + "FTE_EMP_TYPE",
                    obj.FTE_EMP_TYPE
                },
                { 
                    dbconn.ParamSyntax + "FTE_NEW_SAL",
                    obj.FTE_NEW_SAL
                },
                { 
                    dbconn.ParamSyntax + "FTE_FT_HR",
                    obj.FTE_FT_HR
                },
                { 
                    dbconn.ParamSyntax + "FTE_PT_HR",
                    obj.FTE_PT_HR
                }
            };
            try
            {
                // An update that matches no CAREERID changes nothing and leaves ErrMsg empty, so
                // the method returns normally in that case.
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Copies the organisation codes of one employee onto the EMPLOYEE row for EMP_NO and
        /// stamps LASTUPDATEDATE with the caller's value, not the database clock.
        /// </summary>
        public void UPDATE_EMPLOYEE_FROM_ELEAVE(EMPLOYEE_OBJ obj, DbConnect dbconn)
        {
            string strSQL = "UPDATE EMPLOYEE SET \r\n  [COST_CENTRE_CODE] = @COST_CENTRE_CODE,\r\n  [DEPARTMENT_CODE] = @DEPARTMENT_CODE,\r\n  [CATEGORY_CODE] = @CATEGORY_CODE,\r\n  [DIVISION_CODE] = @DIVISION_CODE,\r\n  [SECTION_CODE] = @SECTION_CODE,\r\n  [COMPANYCODE] = @COMPANYCODE,\r\n  [COMPANY_CODE] = @COMPANY_CODE, \r\n  [LASTUPDATEDATE] = @LASTUPDATEDATE \r\n   WHERE  [EMP_NO] = @EMP_NO ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            // COMPANYCODE and COMPANY_CODE are both bound from obj.COMPANY_CODE, so the two
            // columns always get the same value from this update.
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "COST_CENTRE_CODE", obj.COST_CENTRE_CODE }, { dbconn.ParamSyntax + "DEPARTMENT_CODE", obj.DEPARTMENT_CODE }, { dbconn.ParamSyntax + "CATEGORY_CODE", obj.CATEGORY_CODE }, { dbconn.ParamSyntax + "DIVISION_CODE", obj.DIVISION_CODE }, { dbconn.ParamSyntax + "SECTION_CODE", obj.SECTION_CODE }, { dbconn.ParamSyntax + "COMPANYCODE", obj.COMPANY_CODE }, { dbconn.ParamSyntax + "COMPANY_CODE", obj.COMPANY_CODE }, { dbconn.ParamSyntax + "LASTUPDATEDATE", obj.LASTUPDATEDATE }, { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO } };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Moves one employee to a pay group and writes the group's day-rate formula, no-pay-leave
        /// formula and working hours and days onto the EMPLOYEE row.
        /// </summary>
        public void UPDATE_EMPLOYEE_PAYGROUP(PAYGROUP_OBJ obj, DbConnect dbconn)
        {
            string strSQL = "UPDATE EMPLOYEE\r\n  SET [PAY_GROUP] = @PAY_GROUP,\r\n  [DAYRATE_FMLR_CODE] = @DAYRATE_FMLR_CODE,\r\n  [NPLRATE_FMLR_CODE] = @NPLRATE_FMLR_CODE,\r\n  [HRS_WORK_PERYEAR] = @HRS_WORK_PERYEAR,\r\n  [DAY_WORK_PERWEEK] = @DAY_WORK_PERWEEK\r\n   WHERE  [EMP_NO] = @EMP_NO ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            // Object and column names differ here: DAILYRATEFORMULA feeds DAYRATE_FMLR_CODE,
            // NPLFORMULA feeds NPLRATE_FMLR_CODE, HOURWORKPERYEAR and DAYWORKPERWEEK feed the two
            // work columns.
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "PAY_GROUP", obj.PAY_GROUP }, { dbconn.ParamSyntax + "DAYRATE_FMLR_CODE", obj.DAILYRATEFORMULA }, { dbconn.ParamSyntax + "NPLRATE_FMLR_CODE", obj.NPLFORMULA }, { dbconn.ParamSyntax + "HRS_WORK_PERYEAR", obj.HOURWORKPERYEAR }, { dbconn.ParamSyntax + "DAY_WORK_PERWEEK", obj.DAYWORKPERWEEK }, { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO } };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Like UPDATE_EMPLOYEE_FROM_ELEAVE but also writes job grade, occupation, grade,
        /// classification and employment type, so a career record sets the wider set of EMPLOYEE
        /// fields.
        /// </summary>
        public void UPDATE_EMPLOYEE_FROM_CAREER(EMPLOYEE_OBJ obj, DbConnect dbconn)
        {
            string strSQL = "UPDATE EMPLOYEE SET \r\n  [JOB_GRADE_CODE] = @JOB_GRADE_CODE,\r\n  [COST_CENTRE_CODE] = @COST_CENTRE_CODE,\r\n  [DEPARTMENT_CODE] = @DEPARTMENT_CODE,\r\n  [CATEGORY_CODE] = @CATEGORY_CODE,\r\n  [OCCUPATION_CODE] = @OCCUPATION_CODE,\r\n  [DIVISION_CODE] = @DIVISION_CODE,\r\n  [SECTION_CODE] = @SECTION_CODE,\r\n  [GRADE] = @GRADE,\r\n  [CLASSIFICATION_CODE] = @CLASSIFICATION_CODE,\r\n  [COMPANYCODE] = @COMPANYCODE,\r\n  [COMPANY_CODE] = @COMPANY_CODE, \r\n  [LASTUPDATEDATE] = @LASTUPDATEDATE, \r\n  [EMP_TYPE] = @EMP_TYPE \r\n   WHERE  [EMP_NO] = @EMP_NO ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            // JOB_GRADE_CODE is bound from obj.JOB_GRADE and EMP_TYPE from obj.EMPLOYMENT_TYPE;
            // the two company columns again share obj.COMPANY_CODE.
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "JOB_GRADE_CODE", obj.JOB_GRADE }, { dbconn.ParamSyntax + "COST_CENTRE_CODE", obj.COST_CENTRE_CODE }, { dbconn.ParamSyntax + "DEPARTMENT_CODE", obj.DEPARTMENT_CODE }, { dbconn.ParamSyntax + "CATEGORY_CODE", obj.CATEGORY_CODE }, { dbconn.ParamSyntax + "OCCUPATION_CODE", obj.OCCUPATION_CODE }, { dbconn.ParamSyntax + "DIVISION_CODE", obj.DIVISION_CODE }, { dbconn.ParamSyntax + "SECTION_CODE", obj.SECTION_CODE }, { dbconn.ParamSyntax + "GRADE", obj.GRADE }, { dbconn.ParamSyntax + "CLASSIFICATION_CODE", obj.CLASSIFICATION_CODE }, { dbconn.ParamSyntax + "COMPANYCODE", obj.COMPANY_CODE }, { dbconn.ParamSyntax + "COMPANY_CODE", obj.COMPANY_CODE }, { dbconn.ParamSyntax + "LASTUPDATEDATE", obj.LASTUPDATEDATE }, { dbconn.ParamSyntax + "EMP_TYPE", obj.EMPLOYMENT_TYPE }, { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO } };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
        /// Returns the EMP_PROS rows of one employee whose PAY_EFFECTIVE_DATE is strictly before
        /// the given date, newest first, with every column except the one named in EXCLUDE_COL. Row
        /// 0 is the record in force just before that date; a row on the date itself is left out.
        /// </summary>
        public DataTable GET_PREVIOUS_EXCLUDE_IMPORT_COLUMN(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // The batch uses SQL Server features (DECLARE, sys.columns, FOR XML PATH,
            // sp_executesql). The column list is built as text: for columns A, B and C the
            // concatenation gives "], [A], [B], [C"; STUFF drops the first two characters to "
            // [A], [B], [C", and the trailing "]" closes it to " [A], [B], [C]". EXCLUDE_COL is
            // compared as one whole value, so a column is dropped only when its name equals that
            // entire string. Both values reach the inner query as NVARCHAR(MAX).
            string strSQL = "DECLARE @COLS VARCHAR(MAX), @QUERY NVARCHAR(MAX)\r\n                SELECT  @COLS = STUFF\r\n                    (\r\n                        ( \r\n                            SELECT DISTINCT '], [' + NAME\r\n                            FROM SYS.COLUMNS\r\n                            WHERE OBJECT_ID = (\r\n                                SELECT TOP 1 OBJECT_ID FROM SYS.OBJECTS\r\n                                WHERE NAME = 'EMP_PROS'\r\n                            )\r\n                            AND NAME NOT IN (''+@EXCLUDE_COL+'')\r\n                            FOR XML PATH('')\r\n                        ), 1, 2, ''\r\n                    ) + ']'\r\n\r\n                SELECT @QUERY = N'SELECT ' + @COLS + N' FROM EMP_PROS WHERE EMP_NO = @EMPNO AND PAY_EFFECTIVE_DATE < @PAYDATE ORDER BY PAY_EFFECTIVE_DATE DESC,CAREERID DESC'  \r\n                EXEC sp_executesql @QUERY, N'@EMPNO NVARCHAR(MAX), @PAYDATE NVARCHAR(MAX)', @EMP_NO, @PAY_EFFECTIVE_DATE";
            // The Replace touches every "@" in the batch, including the local variables @COLS and
            // @QUERY and the inner @EMPNO and @PAYDATE, not only the three outer parameters.
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            // EMP_NO and PAY_EFFECTIVE_DATE are passed on to sp_executesql as @EMPNO and @PAYDATE;
            // EXCLUDE_COL is used only while building the column list.
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO }, { dbconn.ParamSyntax + "EXCLUDE_COL", obj.EXCLUDE_COL }, { dbconn.ParamSyntax + "PAY_EFFECTIVE_DATE", obj.PAY_EFFECTIVE_DATE } };
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return dt;
        }

        /// <summary>
        /// Returns every COSTCTR row of one employee with PERIOD at or after the given period; rows
        /// of the period itself are included.
        /// </summary>
        public DataTable LOAD_COSTCENTER_BY_EMP_NO_AND_PERIOD(COSTCTR_OBJ obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // SELECT * means the table's columns pass straight through, so callers depend on
            // COSTCTR's current column names.
            string strSQL = "SELECT * FROM COSTCTR WHERE EMPCODE=@EMPCODE AND PERIOD>=@PERIOD";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMPCODE", obj.EMPCODE }, { dbconn.ParamSyntax + "PERIOD", obj.PERIOD } };
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return dt;
        }

        /// <summary>
        /// Returns all COSTCTR rows of one employee across every period, with no ordering, so
        /// callers must not rely on row order.
        /// </summary>
        public DataTable LoadCostCenterByEmpNo(COSTCTR_OBJ obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSQL = "SELECT * FROM COSTCTR WHERE EMPCODE=@EMPCODE ";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMPCODE", obj.EMPCODE } };
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
            return dt;
        }

        /// <summary>
        /// Sets cost centre, department and D_PERCENT on the COSTCTR rows that match both PERIOD
        /// and EMPCODE; if several rows share that pair, all of them get the same values, and if
        /// none match nothing changes.
        /// </summary>
        public void UPDATE_COSTCTRL(COSTCTR_OBJ obj, DbConnect dbconn)
        {
            // PERIOD must equal the stored value exactly here, unlike
            // LOAD_COSTCENTER_BY_EMP_NO_AND_PERIOD, which uses "at or after".
            string strSQL = "UPDATE COSTCTR SET \r\nCOST_CENTRE = @COST_CENTRE, \r\nDEPARTMENT = @DEPARTMENT, \r\nD_PERCENT=@D_PERCENT \r\nWHERE PERIOD=@PERIOD AND EMPCODE=@EMPCODE";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMPCODE", obj.EMPCODE }, { dbconn.ParamSyntax + "PERIOD", obj.PERIOD }, { dbconn.ParamSyntax + "COST_CENTRE", obj.COST_CENTRE }, { dbconn.ParamSyntax + "DEPARTMENT", obj.DEPARTMENT }, { dbconn.ParamSyntax + "D_PERCENT", obj.D_PERCENT } };
            try
            {
                dbconn.ExecuteNonQuery(strSQL, dbconn.dbTrans, this.param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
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
    }
}
