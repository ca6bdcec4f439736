/*
 * Reads and writes EMPLOYEE rows and a few related tables through a DbConnect. Most methods write
 * their SQL with '@' markers, rewrite those markers to dbconn.ParamSyntax, fill the shared param
 * dictionary with keys that carry the same prefix, and run the statement on dbconn.dbTrans. After
 * each statement they turn a non-empty dbconn.ErrMsg into an exception. The param member is shared
 * by all methods and set back to null in each finally block, so calls on one instance must not
 * overlap. The caller owns the transaction: nothing here commits or rolls back.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// Renames an employee number stored in the CODE table. Rows with CATEGORY 'ESO' and CODE
        /// 'SOLUTION' whose DESC equals employee.OldNo get employee.No instead; for example, DESC
        /// 'E001' becomes 'E101' when OldNo is 'E001' and No is 'E101'. Rows with any other DESC
        /// are left alone, so when OldNo equals No nothing visibly changes.
        /// </summary>
        public int UpdateCategoryESO(Employee employee, DbConnect dbconn)
        {
            // c is set to 1 only in the catch block, which then rethrows. A normal return
            // therefore always yields 0, and a failure reaches the caller as an exception.
            int c = 0;

            // The IF EXISTS guard runs the UPDATE only when a table named CODE is present, so on a
            // database without that table the call finishes without an error.
            string sql = @"IF EXISTS (SELECT NULL FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'CODE') 
 UPDATE CODE SET [DESC] =  @NEW_EMPNO  WHERE [DESC] = @OLD_EMPNO AND CATEGORY = 'ESO' AND CODE = 'SOLUTION' ";
            // Every '@' in the text is swapped for the provider's parameter marker, which is why
            // the dictionary keys below are built with the same ParamSyntax prefix. A literal '@'
            // added to this SQL would be rewritten too.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // param is a member shared by every method here, not a local, so two calls overlapping
            // on one instance would overwrite each other's values.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "NEW_EMPNO", employee.No},
                {dbconn.ParamSyntax + "OLD_EMPNO", employee.OldNo}
            };
            try
            {
                // The statement joins the caller's transaction in dbconn.dbTrans, so the rename
                // commits or rolls back together with the rest of the caller's work.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                // Failures are read from dbconn.ErrMsg after the call instead of relying on the
                // call to throw. Because of Trim, a message made only of spaces counts as no
                // error.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                c = 1;
                throw e;
            }
            finally
            {
                // The finally block runs on success and on failure, so the shared member never
                // keeps this call's parameter values.
                param = null;
            }

            return c;
        }

        /// <summary>
        /// Does the same rename as UpdateCategoryESO, but for the ID column of INTPASS. It is
        /// guarded the same way, so a database without that table is a no-op, and it also returns 0
        /// on any normal exit.
        /// </summary>
        public int UpdateIntPass(Employee employee, DbConnect dbconn)
        {
            int c = 0;

            // This is a regular string literal, so \r\n is a real line break between the guard and
            // the UPDATE.
            string sql ="IF EXISTS (SELECT NULL FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'INTPASS') \r\n UPDATE INTPASS SET ID = @NEW_EMPNO WHERE ID = @OLD_EMPNO";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "NEW_EMPNO", employee.No},
                {dbconn.ParamSyntax + "OLD_EMPNO", employee.OldNo}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                c = 1;
                throw e;
            }
            finally
            {
                param = null;
            }

            return c;
        }
        /// <summary>
        /// Copies the company's statutory account number from Statutory.TRANSVALUE into
        /// EMPLOYER_CPF_REF for every EMPLOYEE of company.Code. For MALAYSIA it first refreshes the
        /// employer numbers on that company's EMP_PAYITEM_MY rows. Both statements run on
        /// dbconn.dbTrans in that order.
        /// </summary>
        public void UpdateEmployerCpfRefbyCompany(string Country,Company company, DbConnect dbconn,Dictionary<string,object> paramEmpPayItemMy)
        {
            // Country picks the TRANSTYPE literal. "MALAYSIA" reads the 'CFUND_NO' row; any other
            // value, null included, reads 'CPFACCNO'. The comparison is exact, so "Malaysia" takes
            // the second branch. Under SQL Server's UPDATE ... FROM, if a company has several
            // matching Statutory rows, one of their values is used for each employee.
            string sql = @"Update EMPLOYEE Set [EMPLOYER_CPF_REF]=TRANSVALUE from EMPLOYEE inner join Statutory on Statutory.CompanyCode=EMPLOYEE.companycode where TRANSTYPE='"+(Country=="MALAYSIA"?"CFUND_NO":"CPFACCNO")+@"' and EMPLOYEE.[CompanyCode]=@CompanyCode";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "CompanyCode", company.Code}
            };
            if (Country == "MALAYSIA")
            {
                     // The '--' turns the rest of its line into an SQL comment, so the ASB, PTPTN,
                     // TABUNG_HAJI and ZAKAT numbers are not touched. Only ER_INCO_NO, ER_EPF_ACC
                     // and ER_SOCSO_AC_NO are set, on rows joined through EMPLOYEE.COMPANY_CODE.
                     string sqlTpl5 = @"UPDATE dbo.EMP_PAYITEM_MY SET --ASB_AC_NO=@ASB_AC_NO, PTPTN_AC_NO=@PTPTN_AC_NO, TABUNG_HAJI_AC_NO=@TABUNG_HAJI_AC_NO, ZAKAT_AC_NO=@ZAKAT_AC_NO,
ER_INCO_NO=@ER_INCO_NO,
ER_EPF_ACC=@ER_EPF_ACC, ER_SOCSO_AC_NO=@ER_SOCSO_AC_NO FROM dbo.EMP_PAYITEM_MY
INNER JOIN dbo.EMPLOYEE ON dbo.EMP_PAYITEM_MY.EMP_NO = dbo.EMPLOYEE.EMP_NO WHERE dbo.EMPLOYEE.COMPANY_CODE = @COMPANY_CODE";
                // Unlike the other statements, this text does not go through the ParamSyntax
                // replace, and these keys carry no prefix. Names are sent exactly as written.
                Dictionary<string, object> al = new Dictionary<string, object>();
                // paramEmpPayItemMy must hold all three keys with non-null values. A missing key
                // throws KeyNotFoundException, and a null value throws on ToString.
                al.Add("ER_INCO_NO", paramEmpPayItemMy["ER_INCO_NO"].ToString());
                al.Add("ER_EPF_ACC", paramEmpPayItemMy["ER_EPF_ACC"].ToString());
                al.Add("ER_SOCSO_AC_NO", paramEmpPayItemMy["ER_SOCSO_AC_NO"].ToString());
                al.Add("COMPANY_CODE", company.Code);
                // This call and its ErrMsg check sit outside the try below. A failure here
                // propagates before the EMPLOYEE update runs and skips the finally block that
                // clears param.
                dbconn.ExecuteNonQuery(sqlTpl5, dbconn.dbTrans, al);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            try
            {
                // Runs second, and only after the MALAYSIA pay-item update, when there is one, has
                // come back with an empty ErrMsg.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Returns the NEW_IC and PASSPORT_NO columns of the first EMPLOYEE row with the given
        /// EMP_NO, or null when no row matches. If several rows share the number, the others are
        /// ignored.
        /// </summary>
        public DataRow GetNricPassportByEmpNo(string EmpNo,DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string sql = @"SELECT NEW_IC,PASSPORT_NO FROM EMPLOYEE WHERE EMP_NO=@EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>    
            {
                {dbconn.ParamSyntax + "EMP_NO", EmpNo }
            };
            try
            {
                // FillTable takes dt by ref and loads the result into it. The read runs inside
                // dbconn.dbTrans, so it sees changes made earlier in the same open transaction.
                dbconn.FillTable(sql, dbconn.dbTrans,ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }

            // Checking for null guards against FillTable having set dt to null through the ref
            // argument.
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            else return null;
        }
        /// <summary>
        /// Sets only the E_PASS column, on the row whose EMP_NO equals employee.No. Other columns
        /// and other employees are untouched.
        /// </summary>
        public void UpdateEpassbyCode(Employee employee,DbConnect dbconn)
        {
            string sql = @"
 UPDATE EMPLOYEE
 SET    [E_PASS] = @E_PASS
 WHERE  EMP_NO = @EMP_NO ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "E_PASS", employee.EPass},
                {dbconn.ParamSyntax + "EMP_NO", employee.No}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Besides E_PASS, this writes the employee's organisational codes and copies EmpNo into
        /// BATCH_NO, all keyed by EmpNo. It sets both COMPANYCODE and COMPANY_CODE to comp, so the
        /// two company columns stay equal.
        /// </summary>
        public void UpdateEpassbyCodeLorrevex(string  EmpNo,string Epass, string Dept, string Cc, string Sc, string Dv,string comp,DbConnect dbconn)
        {
            string sql = @"
 UPDATE EMPLOYEE
 SET    [E_PASS] = @E_PASS, BATCH_NO=@EMP_NO,DEPARTMENT_CODE=@DEPARTMENT_CODE, 
        COST_CENTRE_CODE=@COST_CENTRE_CODE,SECTION_CODE=@SECTION_CODE,DIVISION_CODE=@DIVISION_CODE, 
        COMPANYCODE=@COMPANYCODE,COMPANY_CODE=@COMPANY_CODE   
 WHERE  EMP_NO = @EMP_NO ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            // EMP_NO appears twice in the SQL, for BATCH_NO and in the WHERE clause, but needs
            // only one entry. The two company columns need separate keys because their placeholder
            // names differ.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "E_PASS", Epass},
                {dbconn.ParamSyntax + "EMP_NO", EmpNo},
                {dbconn.ParamSyntax + "DEPARTMENT_CODE", Dept},
                 {dbconn.ParamSyntax + "COST_CENTRE_CODE", Cc},
                {dbconn.ParamSyntax + "SECTION_CODE", Sc},
                {dbconn.ParamSyntax + "DIVISION_CODE", Dv},
                {dbconn.ParamSyntax + "COMPANY_CODE",comp  },
                {dbconn.ParamSyntax + "COMPANYCODE",  comp}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// This overload of UpdateEpassbyCode takes raw values instead of an Employee: Epass goes
        /// to E_PASS on the row whose EMP_NO is No.
        /// </summary>
        public void UpdateEpassbyCode(string Epass,string No,DbConnect dbconn)
        {
            string sql = @"
 UPDATE EMPLOYEE
 SET    [E_PASS] = @E_PASS
 WHERE  EMP_NO = @EMP_NO ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "E_PASS", Epass},
                {dbconn.ParamSyntax + "EMP_NO", No}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Writes an employee's career-related codes, mostly the Value of each lookup property,
        /// keyed by employee.No. Some columns depend on the login country and the customisation
        /// setting.
        /// </summary>
        public void UpdateEmployeeFromCareer(Employee employee, DbConnect dbconn)
        {
            // The SET list is built from pieces. LOCATION_CODE is added only when LoginCountry is
            // "MALAYSIA", and PAY_TYPE, IS_SEMI_MTH, MID_MTH_PERCENT and WORKGROUP only when
            // Customize_Company is "LORREVEX". Each optional piece ends with a comma and the fixed
            // tail starts with BRANCH_CODE, so the list is valid in all four combinations.
            string sql = @"UPDATE EMPLOYEE SET 
  [JOB_GRADE_CODE] = @JOB_GRADE_CODE,
  [COST_CENTRE_CODE] = @COST_CENTRE_CODE,
  [DEPARTMENT_CODE] = @DEPARTMENT_CODE,
  [CATEGORY_CODE] = @CATEGORY_CODE,
  [OCCUPATION_CODE] = @OCCUPATION_CODE,
  [DIVISION_CODE] = @DIVISION_CODE,
  [SECTION_CODE] = @SECTION_CODE,
  [GRADE] = @GRADE,
  [CLASSIFICATION_CODE] = @CLASSIFICATION_CODE,
  [COMPANYCODE] = @COMPANYCODE,
  [COMPANY_CODE] = @COMPANY_CODE, 
  [EMP_TYPE] = @EMP_TYPE, 
 [PROFESSION_CODE]=@PROFESSION_CODE,
[JOB_BAND_CODE]=@JOB_BAND_CODE,"
+ (employee.Esetup0.LoginCountry == "MALAYSIA"? "[LOCATION_CODE] = @LOCATION_CODE,":"")
 + (employee.Esetup0.Customize_Company == "LORREVEX" ? "[PAY_TYPE]=@PAY_TYPE,[IS_SEMI_MTH]=@IS_SEMI_MTH,[MID_MTH_PERCENT]=@MID_MTH_PERCENT,WORKGROUP=@WORKGROUP,":"")
          +@"
  [BRANCH_CODE]=@BRANCH_CODE,
  [NOTICE_PRD]=@NOTICE_PRD,
  [LASTUPDATEDATE] = @LASTUPDATEDATE 
   WHERE  [EMP_NO] = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Every property is read whether or not its column is in the SQL. PayType,
            // Progression, Branch and each lookup object must be non-null, and EmployeeCostCentre
            // needs at least one entry because only index 0 is used. Values for the LORREVEX
            // columns are added even when the SQL does not name them.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "JOB_GRADE_CODE", employee.JobGrade.Value},
                { dbconn.ParamSyntax + "COST_CENTRE_CODE", employee.EmployeeCostCentre[0].CostCentre.Value },
                {dbconn.ParamSyntax + "DEPARTMENT_CODE", employee.Department.Value},
                {dbconn.ParamSyntax + "CATEGORY_CODE", employee.Category.Value},
                { dbconn.ParamSyntax + "OCCUPATION_CODE", employee.Occupation.Value },
                {dbconn.ParamSyntax + "DIVISION_CODE", employee.Division.Value},
                {dbconn.ParamSyntax + "SECTION_CODE", employee.Section.Value},
                { dbconn.ParamSyntax + "GRADE", employee.Grade.Value },
                {  dbconn.ParamSyntax + "CLASSIFICATION_CODE", employee.Classification.Value},
                {  dbconn.ParamSyntax + "COMPANYCODE", employee.Company.Code},
                {  dbconn.ParamSyntax + "COMPANY_CODE", employee.Company.Code},
                {  dbconn.ParamSyntax + "LASTUPDATEDATE", employee.Lastupdate_date},
                {  dbconn.ParamSyntax + "BRANCH_CODE", employee.Branch.Value},
                {  dbconn.ParamSyntax + "EMP_TYPE", employee.Emp_Type},
                { dbconn.ParamSyntax + "PROFESSION_CODE",employee.Progression.PROFESSION_CODE },
                { dbconn.ParamSyntax + "JOB_BAND_CODE", employee.Progression.JOB_BAND_CODE },
                { dbconn.ParamSyntax + "NOTICE_PRD", employee.Notice_period  },
                {dbconn.ParamSyntax + "EMP_NO", employee.No},
                {dbconn.ParamSyntax + "PAY_TYPE", employee.PayType.Code},
                {dbconn.ParamSyntax + "IS_SEMI_MTH", employee.Is_semi_month},
                {dbconn.ParamSyntax + "MID_MTH_PERCENT", employee.MidMonthPercent},
                {dbconn.ParamSyntax + "WORKGROUP", employee.Progression.WorkGroup}
            };
            if (employee.Esetup0.LoginCountry == "MALAYSIA")
            {
                // LOCATION_CODE is added under the same condition that put it into the SQL, so the
                // placeholder and its value always come together.
                param.Add(dbconn.ParamSyntax + "LOCATION_CODE", employee.LocationCode.Value);
            }
            try
            {
                // If no row has this EMP_NO, the UPDATE simply affects zero rows.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Saves the employment-term fields, including EMPLOYER_CPF_REF, on the EMPLOYEE row for
        /// employee.No.
        /// </summary>
        public void UpdateEmployeeSetting(Employee employee, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPLOYEE
 SET [EMPLOYER_CPF_REF] = @EMPLOYER_CPF_REF,
  [RETIRE_AGE] = @RETIRE_AGE,
  [NOTICE_PRD] = @NOTICE_PRD,
  [RETIRE_AGE_DATE] = @RETIRE_AGE_DATE,
  [PROBATION_PRD] = @PROBATION_PRD,
  [CONFIRM_ON_DATE] = @CONFIRM_ON_DATE,
  [CONFIRM_DUE_DATE] = @CONFIRM_DUE_DATE
   WHERE  [EMP_NO] = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMPLOYER_CPF_REF", employee.Employer_cpf_ref},
                {dbconn.ParamSyntax + "RETIRE_AGE", employee.Retired_age},
                {dbconn.ParamSyntax + "NOTICE_PRD", employee.Notice_period},
                {dbconn.ParamSyntax + "PROBATION_PRD", employee.Probation_period},
                {dbconn.ParamSyntax + "EMP_NO", employee.No}
            };

            // DateTime.MinValue stands for "no date" here, so an unset Retired_age_date is stored
            // as NULL and any other value is stored as given. The two confirmation dates below
            // follow the same rule.
            if (employee.Retired_age_date == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", employee.Retired_age_date);
            }
            if (employee.Confirm_on_date == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", employee.Confirm_on_date);
            }
            if (employee.Confirm_due_date == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", employee.Confirm_due_date);
            }
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Writes only EMPLOYER_CPF_REF for employee.No, a narrower form of UpdateEmployeeSetting.
        /// </summary>
        public void UpdateEmployerCpf(Employee employee, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPLOYEE
 SET [EMPLOYER_CPF_REF] = @EMPLOYER_CPF_REF 
   WHERE  [EMP_NO] = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMPLOYER_CPF_REF", employee.Employer_cpf_ref},
                {dbconn.ParamSyntax + "EMP_NO", employee.No}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Writes EMPLOYER_CPF_REF along with the pay-type, semi-monthly, mid-month and workgroup
        /// fields, the same extra columns UpdateEmployeeFromCareer adds for "LORREVEX". obj.PayType
        /// and obj.Progression must be non-null.
        /// </summary>
        public void UpdateEmployerCpfLorrevex(Employee  obj, DbConnect dbconn)
        {
                    string sql = @"UPDATE EMPLOYEE
 SET [EMPLOYER_CPF_REF] = @EMPLOYER_CPF_REF,PAY_TYPE=@PAY_TYPE,IS_SEMI_MTH=@IS_SEMI_MTH,MID_MTH_PERCENT=@MID_MTH_PERCENT,WORKGROUP=@WORKGROUP 
   WHERE  [EMP_NO] = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMPLOYER_CPF_REF", obj.Employer_cpf_ref},
                                {dbconn.ParamSyntax + "PAY_TYPE", obj.PayType.Code},
                {dbconn.ParamSyntax + "IS_SEMI_MTH", obj.Is_semi_month},
                {dbconn.ParamSyntax + "MID_MTH_PERCENT", obj.MidMonthPercent},
                {dbconn.ParamSyntax + "EMP_NO", obj.No},
                                {dbconn.ParamSyntax + "WORKGROUP", obj.Progression.WorkGroup}
            };

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Sets HIRED_DATE for employee.No. The date is sent unchanged, with none of the
        /// MinValue-to-NULL mapping that UpdateEmployeeSetting applies.
        /// </summary>
        public void UpdateEmployeeHiredDate(Employee employee, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPLOYEE
  SET [HIRED_DATE] = @HIRED_DATE
   WHERE  [EMP_NO] = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "HIRED_DATE", employee.Hireddate},
                {dbconn.ParamSyntax + "EMP_NO", employee.No}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Works like UpdateEmployeeHiredDate, but writes ORI_HIRED_DATE from OriginalHireddate,
        /// again with no MinValue mapping.
        /// </summary>
        public void UpdateEmployeeOriginalHiredDate(Employee employee, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPLOYEE
  SET [ORI_HIRED_DATE] = @ORI_HIRED_DATE
   WHERE  [EMP_NO] = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "ORI_HIRED_DATE", employee.OriginalHireddate},
                {dbconn.ParamSyntax + "EMP_NO", employee.No}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Copies the pay group's code, DailyRateFormula, NplFormula, HourWorkPerYear and
        /// DayWorkPerWeek onto the employee's row, so the row holds its own copy of these values.
        /// </summary>
        public void UpdateEmployeePayGroup(Employee employee, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPLOYEE
  SET [PAY_GROUP] = @PAY_GROUP,
  [DAYRATE_FMLR_CODE] = @DAYRATE_FMLR_CODE,
  [NPLRATE_FMLR_CODE] = @NPLRATE_FMLR_CODE,
  [HRS_WORK_PERYEAR] = @HRS_WORK_PERYEAR,
  [DAY_WORK_PERWEEK] = @DAY_WORK_PERWEEK
   WHERE  [EMP_NO] = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "PAY_GROUP", employee.PayGroup.Code},
                {dbconn.ParamSyntax + "DAYRATE_FMLR_CODE", employee.PayGroup.DailyRateFormula},
                {dbconn.ParamSyntax + "NPLRATE_FMLR_CODE", employee.PayGroup.NplFormula},
                {dbconn.ParamSyntax + "HRS_WORK_PERYEAR", employee.PayGroup.HourWorkPerYear},
                {dbconn.ParamSyntax + "DAY_WORK_PERWEEK", employee.PayGroup.DayWorkPerWeek},
                {dbconn.ParamSyntax + "EMP_NO", employee.No}
            };
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Saves the payroll-page settings for obj.No. The formula and hour fields come from
        /// obj.PayGroup, but PAY_GROUP itself is not written here; UpdateEmployeePayGroup writes
        /// it.
        /// </summary>
        public void UpdateEmployeeFromPayRollPage(Employee obj, DbConnect dbconn)
        {
            // For MALAYSIA the two mid-month deduction flags are appended. That piece begins with
            // a comma because WORKER_TYPE, the last fixed column, has none.
            string sql = @"UPDATE EMPLOYEE
 SET    [MID_MTH_PERCENT] = @MID_MTH_PERCENT, 
        [MID_MTH_AMT] = @MID_MTH_AMT, 
        [BONUS_FACTOR] = @BONUS_FACTOR, 
        [DAYRATE_FMLR_CODE] = @DAYRATE_FMLR_CODE, 
        [NPLRATE_FMLR_CODE] = @NPLRATE_FMLR_CODE, 
        [PAY_TYPE] = @PAY_TYPE, 
        [HRS_WORK_PERYEAR] = @HRS_WORK_PERYEAR, 
        [DAY_WORK_PERWEEK] = @DAY_WORK_PERWEEK, 
        [BATCH_GROUP] = @BATCH_GROUP, 
        [MESSAGE1] = @MESSAGE1, 
        [MESSAGE2] = @MESSAGE2, 
        [REMARK1] = @REMARK1, 
        [REMARK2] = @REMARK2, 
        [IS_SEMI_MTH] = @IS_SEMI_MTH, 
        [IS_CHG_FUND] = @IS_CHG_FUND, 
        [IS_CP22A_OLD] = @IS_CP22A_OLD, 
        [FUND_INITIAL] = @FUND_INITIAL, 
        [WORKER_TYPE] = @WORKER_TYPE 
 " + (obj.Esetup0.LoginCountry == "MALAYSIA" ? ",[IS_MID_DEDUCT_EPF] = @IS_MID_DEDUCT_EPF, [IS_MID_DEDUCT_SOCSO] = @IS_MID_DEDUCT_SOCSO ": "") + 
 @"
 WHERE  [EMP_NO] = @EMP_NO ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "MID_MTH_PERCENT", obj.MidMonthPercent},
                {dbconn.ParamSyntax + "MID_MTH_AMT", obj.MidMonthAmt},
                {dbconn.ParamSyntax + "BONUS_FACTOR", obj.Bonus_factor},
                {dbconn.ParamSyntax + "DAYRATE_FMLR_CODE", obj.PayGroup.DailyRateFormula},
                {dbconn.ParamSyntax + "NPLRATE_FMLR_CODE", obj.PayGroup.NplFormula},
                {dbconn.ParamSyntax + "PAY_TYPE", obj.PayType.Code},
                {dbconn.ParamSyntax + "HRS_WORK_PERYEAR", obj.PayGroup.HourWorkPerYear},
                {dbconn.ParamSyntax + "DAY_WORK_PERWEEK", obj.PayGroup.DayWorkPerWeek},
                {dbconn.ParamSyntax + "BATCH_GROUP", obj.Batch_group},
                {dbconn.ParamSyntax + "MESSAGE1", obj.Message1},
                {dbconn.ParamSyntax + "MESSAGE2", obj.Message2},
                {dbconn.ParamSyntax + "REMARK1", obj.Remark1},
                {dbconn.ParamSyntax + "REMARK2", obj.Remark2},
                {dbconn.ParamSyntax + "IS_SEMI_MTH", obj.Is_semi_month},
                {dbconn.ParamSyntax + "IS_CP22A_OLD", obj.IsCP22A_old},
                {dbconn.ParamSyntax + "FUND_INITIAL", obj.FundInitial},
                {dbconn.ParamSyntax + "WORKER_TYPE", obj.WorkType},
                {dbconn.ParamSyntax + "EMP_NO", obj.No}
            };
            // The boolean bIsChangefund is stored as a one-letter string: true gives "T" and false
            // gives "F".
            param.Add(dbconn.ParamSyntax + "IS_CHG_FUND", obj.bIsChangefund ? "T" : "F");

            // These values are added under the same condition as the SQL fragment, so the
            // placeholders and their values always match.
            if (obj.Esetup0.LoginCountry == "MALAYSIA")
            {
                param.Add(dbconn.ParamSyntax + "IS_MID_DEDUCT_EPF", obj.IS_MID_DEDUCT_EPF);
                param.Add(dbconn.ParamSyntax + "IS_MID_DEDUCT_SOCSO", obj.IS_MID_DEDUCT_SOCSO);

            }
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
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
