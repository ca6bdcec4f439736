/*
 * Reads and updates employee rows for the payroll module through a DbConnect helper that runs SQL
 * on its current dbTrans. Each method writes SQL with '@' placeholders, rewrites every '@' to
 * dbconn.ParamSyntax, and builds a parameter dictionary whose keys carry the same prefix. It then
 * runs the statement, checks dbconn.ErrMsg and turns a non-blank message into an exception.
 * Several queries splice caller-built filter fragments (XQuery, UQuery, WQuery) straight into the
 * WHERE clause. Most methods share the class member param for their values and reset it to null in
 * a finally block, so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class.Helper;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// Returns EMP_NO and a display label for employees of one department and employment type
        /// whose payroll window matches obj. The label puts a space before the closing bracket, so
        /// name TAN and number E001 give "TAN [E001 ]". An employee qualifies if the last payment
        /// date lies between StartDate and EndDate, is NULL or the '1900-01-01' placeholder, or
        /// falls in a year after obj.Year. With Year set to N, a last payment in year N+1 passes
        /// because N &lt; N+1.
        /// </summary>
        public DataTable GetEmpNoByEmploymentTypeAndDepartment(EmployeeSearchParam obj, FilterBy filter, DbConnect dbconn)
        {
            Dictionary<string, object> localParam = new Dictionary<string, object>();
            DataTable myTable = new DataTable();
            try
            {
                // obj.XQuery and obj.UQuery are pasted in right after EMP_NO<>'', so each must be
                // empty or start with a connector such as AND to keep the WHERE clause valid.
                string strSql = "SELECT RTRIM(EMP_NO)EMP_NO, RTRIM(EMP_NAME) +' ['+RTRIM(EMP_NO)+' ]' AS EMP_NAME FROM EMPLOYEE" + @"
 WHERE EMP_NO<>'' " + obj.XQuery + obj.UQuery + @"
 AND DEPARTMENT_CODE=@DEPARTMENT_CODE AND EMP_TYPE=@EMP_TYPE 
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <YEAR(LAST_PAYMENT_DATE))";

                // Replacing every '@' adapts the placeholders to the provider's prefix. It runs
                // after XQuery and UQuery are appended, so any '@' inside that spliced text is
                // rewritten too.
                strSql = strSql.Replace("@", dbconn.ParamSyntax);
                // Keys are built with the same ParamSyntax prefix so they match the rewritten
                // placeholder names. Year, StartDate and EndDate come from the search parameters,
                // while the department and type come from the filter.
                localParam = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax + "Year", obj.Year},
                        {dbconn.ParamSyntax + "StartDate", obj.StartDate},
                        {dbconn.ParamSyntax + "EndDate", obj.EndDate},
                        {dbconn.ParamSyntax + "EMP_TYPE", filter.EmploymentType},
                        {dbconn.ParamSyntax + "DEPARTMENT_CODE", filter.Department}
                    };
                // dbTrans is passed so the read runs inside the connection's current transaction
                // rather than beside it.
                dbconn.FillTable(strSql, dbconn.dbTrans, myTable, localParam);
                // Failures are detected through ErrMsg after the call; a message that is non-blank
                // after trimming becomes an Exception carrying that text.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                localParam = null;
            }
            // When no row matches, callers get an empty table, not null.
            return myTable;
        }

        /// <summary>
        /// Returns the career history rows of one employee from EMP_PROS, newest first by
        /// PAY_EFFECTIVE_DATE, with the higher CAREERID first among rows sharing a date. Each code
        /// column is paired with its description from the CODE table by category (PRO, OCU, OVL,
        /// CST, DIV, SEC, WGP, DEP). A few employee-level fields such as HIRED_DATE, FUND_LEVY and
        /// EMP_NAME are pulled from EMPLOYEE for every row.
        /// </summary>
        public DataTable GetCaeerRecordByEmpNoLORREVEX(FilterBy obj, DbConnect dbconn)
        {
            try
            {
                param = new Dictionary<string, object>();
                DataTable myTable = new DataTable();
                
                // Each scalar subquery yields NULL when nothing matches, and SQL Server raises an
                // error if one returns more than one row. CODE must therefore hold at most one row
                // per CODE and CATEGORY pair, and EMPLOYEE one row per EMP_NO. DESC is bracketed
                // because it is a reserved word. TIER and SUNSET_TIER read MAPCODE and MAPFIELD
                // from the department's DEP code row.
                string strSql = @"SELECT 
 EP.CAREERID,EP.CODE,EP.PAY_EFFECTIVE_DATE,EP.PROGRESSION_DATE,EP.OCCUPATION,EP.GRADE,EP.SCHEME,EP.NEW_SALARY,EP.DEPARTMENT,EP.EMPLOYMENT_TYPE,
 EP.COST_CENTRE,EP.DIVISION,EP.SECTION,EP.OLD_SALARY,EP.NEW_SALARY,EP.INCRE_REVIEW_DATE,EP.NEXT_INCR_DATE,AWS_DATE,NEXT_AWS_DATE,JOBGRADE,PRO_TYPE,EP.CATEGORY,EP.OLD_COST_CENTRE,EP.OLD_OCCUPATION, 
 (SELECT [DESC] FROM CODE WHERE CODE=EP.CODE AND CATEGORY ='PRO') PRO_DESC, 
 (SELECT [DESC] FROM CODE WHERE CODE=EP.OCCUPATION AND CATEGORY ='OCU') OCU_DESC,
 (SELECT [DESC] FROM CODE WHERE CODE=EP.GRADE AND CATEGORY ='OVL') OVL_DESC,
 (SELECT [DESC] FROM CODE WHERE CODE=EP.COST_CENTRE AND CATEGORY ='CST') CST_DESC,
 (SELECT [DESC] FROM CODE WHERE CODE=EP.DIVISION AND CATEGORY ='DIV') DIV_DESC,
 (SELECT [DESC] FROM CODE WHERE CODE=EP.SECTION AND CATEGORY ='SEC') SEC_DESC,
 (SELECT [DESC] FROM CODE WHERE CODE=EP.WORKGROUP AND CATEGORY ='WGP') WGP_DESC,
 (SELECT [DESC] FROM CODE WHERE CODE=EP.DEPARTMENT AND CATEGORY ='DEP') DEP_DESC,
 EP.WORKGROUP,
 (SELECT RFUND_CODE1 FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO = EP.EMP_NO)FUND_CODE,
 (SELECT RFUND_CODE2 FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO = EP.EMP_NO)FUND_CODE2,
 (SELECT HIRED_DATE FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO = EP.EMP_NO) HIRED_DATE, 
 (SELECT FUND_LEVY FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO= EP.EMP_NO) FUND_LEVY,
 (SELECT MAPCODE FROM CODE WHERE CODE = EP.DEPARTMENT AND CATEGORY = 'DEP')TIER, 
 (SELECT MAPFIELD FROM CODE WHERE CODE = EP.DEPARTMENT AND CATEGORY = 'DEP')SUNSET_TIER, 
 (SELECT EDUCATION_CODE FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO = EP.EMP_NO)EDUCATION_CODE, 
 (SELECT EMP_NAME FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO = EP.EMP_NO)EMP_NAME, 
 (SELECT LEAVE_SCHEME FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO = EP.EMP_NO)LEAVE_SCHEME 
  FROM EMP_PROS EP 
  WHERE EMP_NO = @EMP_NO 
  ORDER BY EP.PAY_EFFECTIVE_DATE DESC, CAREERID DESC ";

                strSql = strSql.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax + "EMP_NO", obj.EmpNo}
                    };

                // An employee with no EMP_PROS rows yields an empty table.
                dbconn.FillTable(strSql, dbconn.dbTrans, myTable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());

                return myTable;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // param is cleared even when the query throws, so the shared member carries no
                // values into the next call.
                param = null;
            }
        }

        /// <summary>
        /// Writes a conversion to the EMPLOYEE row of obj.EMP_NO: identity and pass numbers, PR
        /// approval date, fund levy, cost centre, division, section, fund and income tax account
        /// numbers, work group and pay type. NEW_IC and E_PASS both receive obj.IC. The
        /// affected-row count is not read, so an unknown EMP_NO is not reported here.
        /// </summary>
        public void UpdateConversionLORREVEX(ReDesignationAndPromo obj, DbConnect dbconn)
        {
            string strSql = @" UPDATE EMPLOYEE 
 SET NEW_IC=@NEW_IC,E_PASS=@E_PASS,PR_APPROVE_DATE=@PR_APPROVE_DATE, FUND_LEVY=@FUND_LEVY, 
 COST_CENTRE_CODE=@COST_CENTRE_CODE,DIVISION_CODE=@DIVISION_CODE,SECTION_CODE=@SECTION_CODE, 
 FUND_AC_NO=@FUND_AC_NO,INCOME_TAX_AC_NO=@INCOME_TAX_AC_NO,WORKGROUP=@WORKGROUP,[PAY_TYPE]=@PAY_TYPE 
 WHERE EMP_NO=@EMP_NO ";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "NEW_IC", obj.IC},
                    {dbconn.ParamSyntax + "E_PASS", obj.IC},
                    {dbconn.ParamSyntax + "PR_APPROVE_DATE", obj.PR_APRR_DATE},
                    {dbconn.ParamSyntax + "FUND_LEVY", obj.CPFLEVY},
                    {dbconn.ParamSyntax + "COST_CENTRE_CODE", obj.CST},
                    {dbconn.ParamSyntax + "DIVISION_CODE", obj.DIV},
                    {dbconn.ParamSyntax + "SECTION_CODE", obj.SEC},
                    {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                    {dbconn.ParamSyntax + "FUND_AC_NO", obj.CpfAcNo},
                    {dbconn.ParamSyntax + "INCOME_TAX_AC_NO", obj.IncomeTaxNo},
                    {dbconn.ParamSyntax + "WORKGROUP", obj.WORKGROUP},
                    {dbconn.ParamSyntax + "PAY_TYPE", obj.PayType}
                };
            // Only execution runs inside the try, so param is nulled in the finally even after a
            // failed statement.
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Applies a transfer to one employee row. It sets cost centre, department, employment
        /// type, division, occupation, section, pay type, semi-monthly flag and mid-month percent,
        /// and stamps LASTUPDATEDATE with obj.MODIFY_DATE.
        /// </summary>
        public void UpdateTransferLORREVEX(ReDesignationAndPromo obj, DbConnect dbconn)
        {
            // PAY_GROUP is written only when obj.Pay_Group differs from string.Empty, so an empty
            // value keeps the existing group. A null Pay_Group is not equal to string.Empty, so it
            // adds the clause and binds null.
            string strSql = @"UPDATE EMPLOYEE SET 
  [COST_CENTRE_CODE] = @COST_CENTRE_CODE,
  [DEPARTMENT_CODE] = @DEPARTMENT_CODE,
  [EMP_TYPE] =@EMP_TYPE,
  [DIVISION_CODE] = @DIVISION_CODE,
 [OCCUPATION_CODE]=@OCCUPATION_CODE,
  [SECTION_CODE] = @SECTION_CODE,
  [LASTUPDATEDATE] = @LASTUPDATEDATE, 
  [PAY_TYPE]=@PAY_TYPE,[IS_SEMI_MTH]=@IS_SEMI_MTH,[MID_MTH_PERCENT]=@MID_MTH_PERCENT " + (obj.Pay_Group != string.Empty ? ",[PAY_GROUP]=@PAY_GROUP" : " ") +
@"   WHERE  [EMP_NO] = @EMP_NO ";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            // The dictionary carries PAY_GROUP in both cases, whether or not the statement
            // references it.
            param = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax + "COST_CENTRE_CODE", obj.CST},
                        {dbconn.ParamSyntax + "DEPARTMENT_CODE", obj.DEP},
                        {dbconn.ParamSyntax + "EMP_TYPE", obj.EMP_TYPE},
                        {dbconn.ParamSyntax + "OCCUPATION_CODE", obj.OCU},
                        {dbconn.ParamSyntax + "DIVISION_CODE", obj.DIV},
                        {dbconn.ParamSyntax + "SECTION_CODE", obj.SEC},
                        {dbconn.ParamSyntax + "PAY_TYPE", obj.PayType},
                        {dbconn.ParamSyntax + "IS_SEMI_MTH", obj.IsSemiMonth},
                        {dbconn.ParamSyntax + "MID_MTH_PERCENT", obj.MidMonthPercent},
                        {dbconn.ParamSyntax + "LASTUPDATEDATE", obj.MODIFY_DATE},
                        {dbconn.ParamSyntax + "PAY_GROUP", obj.Pay_Group},
                        {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO}
                    };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Lists the filtered employees ordered by EMP_NO with the neighbours of each row, for
        /// stepping backward and forward through records. LAG and LEAD are evaluated after the
        /// WHERE filter, so neighbours come from the filtered set. For E1, E3 and E7, the E3 row
        /// gets PREVIOUSVALUE E1, NEXTVALUE E7 and ROWNO 2. The first row's previous value and the
        /// last row's next value are NULL.
        /// </summary>
        public DataTable GetPreviousAndNextRow(EmployeeSearchParam obj, DbConnect dbconn)
        {
            Dictionary<string, object> localParam = new Dictionary<string, object>();
            DataTable myTable = new DataTable();
            try
            {
                // The payroll-window test matches the first method's but spells the year
                // placeholder YEAR, and the key below uses the same spelling.
                string strSql = @"SELECT 
 LAG(EMPLOYEE.EMP_NO) OVER (ORDER BY EMPLOYEE.EMP_NO) PREVIOUSVALUE, 
 EMPLOYEE.EMP_NO, 
 LEAD(EMPLOYEE.EMP_NO) OVER (ORDER BY EMPLOYEE.EMP_NO) NEXTVALUE, 
 ROW_NUMBER() OVER (ORDER BY EMP_NO) AS [ROWNO], 
 EMP_NAME,TERMINATION_DATE,RTRIM(TERMINATION_STATUS)TERMINATION_STATUS, 
 HIRED_DATE, RTRIM(PAY_GROUP) PAY_GROUP 
 FROM EMPLOYEE 
 WHERE EMP_NO<>''  " + obj.XQuery + obj.UQuery + @"
 AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL 
 OR LAST_PAYMENT_DATE = '1900-01-01' OR @YEAR <YEAR(LAST_PAYMENT_DATE)) 
 ORDER BY EMPLOYEE.EMP_NO ";

                strSql = strSql.Replace("@", dbconn.ParamSyntax);
                localParam = new Dictionary<string, object>
                        {
                            {dbconn.ParamSyntax + "YEAR", obj.Year},
                            {dbconn.ParamSyntax + "EMP_NO", obj.EmpNo},
                            {dbconn.ParamSyntax + "StartDate", obj.StartDate},
                            {dbconn.ParamSyntax + "EndDate", obj.EndDate}
                        };

                dbconn.FillTable(strSql, dbconn.dbTrans, ref myTable, localParam);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                localParam = null;
            }
            return myTable;

        }

        /// <summary>
        /// Counts rows for EmpNo whose FUND_LEVY is NULL, empty or only spaces: RTRIM strips
        /// trailing spaces and ISNULL maps NULL to '' before the comparison. A result of 0 means
        /// the employee either has a levy or does not exist; a positive count means the levy is
        /// blank.
        /// </summary>
        public int GetEmployeeFundLevyBlank(string EmpNo, DbConnect dbconn)
        {
            string strSql = "SELECT COUNT(EMP_NO) FROM EMPLOYEE WHERE ISNULL(RTRIM(FUND_LEVY),'') ='' AND EMP_NO =@EMP_NO";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            int intResult = 0;
            Dictionary<string, object> localParam = new Dictionary<string, object>
                        {
                            {dbconn.ParamSyntax + "EMP_NO", EmpNo}
                        };
            try
            {
                // The count arrives through the ref argument, which starts at 0.
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref intResult, localParam);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                localParam = null;
            }
            return intResult;
        }

        /// <summary>
        /// Replaces the PHOTOGRAPH column of one employee with the given bytes; the array is bound
        /// as a parameter rather than written into the SQL text.
        /// </summary>
        public void UpdatePhoto(string EmpNo, byte[] photo, DbConnect dbconn)
        {
            string strSql = @"UPDATE EMPLOYEE SET 
 [PHOTOGRAPH]=@PHOTOGRAPH
 WHERE [EMP_NO] = @EMP_NO";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                        {
                            {dbconn.ParamSyntax + "PHOTOGRAPH", photo},
                            {dbconn.ParamSyntax + "EMP_NO", EmpNo}
                        };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Returns how many EMPLOYEE rows have EMP_NO equal to EmpNo, counting non-null ID values;
        /// 0 means no such row.
        /// </summary>
        public int ExistEmpNo(string EmpNo, DbConnect dbconn)
        {
            int intResult = 0;
            string strSql = "SELECT COUNT(ID) FROM EMPLOYEE WHERE EMP_NO =@EMP_NO";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                        {
                            {dbconn.ParamSyntax + "EMP_NO", EmpNo}
                        };
            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref intResult, param);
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
                param = null;
            }
            return intResult;
        }

        public int ExistEmpNo(string myTableName, string ColumnName, string EmpNo, DbConnect dbconn)
        {
            int intResult = 0;
            string strSql = "SELECT COUNT(" + ColumnName + ") FROM " + myTableName + " WHERE " + ColumnName + " =@EMP_NO";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                        {
                            {dbconn.ParamSyntax + "EMP_NO", EmpNo}
                        };
            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref intResult, param);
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
                param = null;
            }
            return intResult;
        }

        /// <summary>
        /// Returns the contact details of one employee: home, overseas and spouse addresses, phone
        /// numbers, email, and two emergency contacts with their addresses. It also returns the
        /// company code and DOBCTRY. An unknown EmpNo gives an empty table.
        /// </summary>
        public DataTable GetEmployeeAddressByEmpNo(string EmpNo, DbConnect dbconn)
        {
            DataTable myTable = new DataTable();
            string strSql = @"SELECT 
 ADDR1, 
 ADDR2, 
 ADDR3, 
 EMAIL_AC_NO, 
 MOBILE_PHONE, 
 TEL_NO, 
 TEL_EXT, 
 TEL_NO_HOME, 
 POSTAL_CODE, 
 EMG_ADDRESS1, 
 EMG_ADDRESS2, 
 EMG_ADDRESS3, 
 EMG_POSTAL, 
 EMG_CONTACT_RELATION, 
 EMG_TEL, 
 EMERGENCY_CONTACT, 
 EMERGENCY_CONTACT2, 
 EMG_ID, 
 EMG_ALIAS, 
 EMG_TEL2, 
 EMG_ADDR21, 
 EMG_ADDR22, 
 EMG_ADDR23, 
 EMG_POSTAL2, 
 ADDRO1, 
 ADDRO2, 
 ADDRO3, 
 OPOSTAL_CODE,
 SPOUSE_ADDRESS1, 
 SPOUSE_ADDRESS2, 
 SPOUSE_ADDRESS3, 
 SPOUSE_EMAIL, 
 SPOUSE_FAX, 
 SPOUSE_MPHONE, 
 SPOUSE_NAME, 
 SPOUSE_PHONE, 
 SPOUSE_POSTAL,COMPANY_CODE,DOBCTRY,EMERGENCY_CONTACT2 
 FROM EMPLOYEE WHERE EMP_NO=@EMP_NO";

            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                        {
                            {dbconn.ParamSyntax + "EMP_NO", EmpNo}
                        };
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, ref myTable, param);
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
            return myTable;
        }

        /// <summary>
        /// Sets BATCH_NO for one employee; an unmatched EmpNo changes no row.
        /// </summary>
        public void UpdateBatchNumber(string EmpNo, string BatchNo, DbConnect dbconn)
        {
            string strSql = "UPDATE EMPLOYEE SET BATCH_NO = @BATCH_NO WHERE EMP_NO = @EMP_NO";
            
            strSql=strSql.Replace("@",dbconn.ParamSyntax);
            param = new Dictionary<string,object>
                        {
                            {dbconn.ParamSyntax+"BATCH_NO", BatchNo},
                            {dbconn.ParamSyntax+"EMP_NO", EmpNo}
                        };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Loads full EMPLOYEE rows for one batch group plus GENERATEDB4, the number of P_HTRX rows
        /// for that employee in the given cycle and period with TRIAL_RUN 'F'. A value above 0
        /// shows that a non-trial run has already produced records for the period. obj.Query
        /// supplies XQuery, UQuery and WQuery, appended in that order.
        /// </summary>
        public DataTable LoadProcessedEmployee(FilterBy obj, DbConnect dbconn)
        {
            DataTable myTable = new DataTable();
            // The fragments follow BATCH_GROUP=@BATCH_GROUP directly, so each must begin with a
            // connector such as AND.
            string strSql = @"SELECT EMPLOYEE.*, (SELECT COUNT(*) FROM P_HTRX P WHERE P.EMPCODE=EMPLOYEE.EMP_NO AND P.CYCLE=@CYCLE AND P.PERIOD=@PERIOD AND P.TRIAL_RUN='F') AS GENERATEDB4 FROM EMPLOYEE WHERE EMPLOYEE.EMP_NO <>'' AND EMPLOYEE.BATCH_GROUP=@BATCH_GROUP " + obj.Query.XQuery + obj.Query.UQuery + obj.Query.WQuery; 

            try
            {
                strSql = strSql.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>
                        {
                            {dbconn.ParamSyntax + "PERIOD", obj.Period.Value},
                            {dbconn.ParamSyntax + "CYCLE", obj.Period.sCycle},
                            {dbconn.ParamSyntax + "BATCH_GROUP", obj.BatchGroup}
                        };
                // Unlike most methods here, param is not reset afterwards, so it keeps this call's
                // values until another method overwrites it.
                dbconn.FillTable(strSql, dbconn.dbTrans, myTable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return myTable;
        }

        /// <summary>
        /// Stores MidMonthAmount in MID_MTH_AMT for one employee; an unmatched EmpNo changes no
        /// row.
        /// </summary>
        public void UpdateMidMonthAmountByEmpNo(string EmpNo, decimal MidMonthAmount, DbConnect dbconn)
        {
            string strSql = @" UPDATE EMPLOYEE SET MID_MTH_AMT = @MID_MTH_AMT WHERE EMP_NO = @EMP_NO";
            
            strSql=strSql.Replace("@",dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax+"EMP_NO", EmpNo},
                        {dbconn.ParamSyntax+"MID_MTH_AMT", MidMonthAmount}
                    };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Selects employees for mid-month processing with their pay group, semi-monthly flag and
        /// stored amount. An employee qualifies when the last payment falls on or after the first
        /// date of the period's year, or is NULL or the '01/01/1900' placeholder. Since both day
        /// and month are 01, that placeholder means the same date under day-first and month-first
        /// settings.
        /// </summary>
        public DataTable GetEmployeeForMidMonthProcess(MidMonthPayroll obj, DbConnect dbconn)
        {
            DataTable myTable = new DataTable();
            // The query fragments come after the closing parenthesis, so they narrow the whole
            // condition and must start with a connector such as AND.
            string strSql = @" SELECT EMPLOYEE.EMP_NO, EMPLOYEE.PAY_GROUP, EMPLOYEE.IS_SEMI_MTH,EMPLOYEE.MID_MTH_AMT FROM EMPLOYEE 
 WHERE EMPLOYEE.EMP_NO <> '' AND (EMPLOYEE.LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE OR EMPLOYEE.LAST_PAYMENT_DATE IS NULL OR EMPLOYEE.LAST_PAYMENT_DATE = '01/01/1900')" + obj.Query.XQuery + obj.Query.UQuery;

            try
            {
                strSql = strSql.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.Period.FirstDateOfYear}
                    };
                dbconn.FillTable(strSql, dbconn.dbTrans, myTable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return myTable;
        }

        /// <summary>
        /// Overwrites FUND_LEVY for one employee; GetEmployeeFundLevyBlank reads the same column
        /// and treats NULL, empty or spaces as blank.
        /// </summary>
        public void UpdateFundLevy(string EmpNo, string FundLevy, DbConnect dbconn)
        {   
            string strSql = @"
 UPDATE EMPLOYEE SET [FUND_LEVY] =  @FUND_LEVY  WHERE [EMP_NO] = @EMP_NO";
            
            strSql=strSql.Replace("@",dbconn.ParamSyntax);
            param = new Dictionary<string, object>
                    {
                        {dbconn.ParamSyntax+"FUND_LEVY", FundLevy},
                        {dbconn.ParamSyntax+"EMP_NO", EmpNo}
                    };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        /// Reads the employee fields used for year-to-date wage work: fund levy, name, and the
        /// hired, last payment, termination and PR approval dates. Nothing here limits the result
        /// to one row beyond the EMP_NO match.
        /// </summary>
        public DataTable GetDataForYTDWageComputation(string EmpNo, DbConnect dbconn)
        {
            DataTable myTable = new DataTable();
            string strSql = @" SELECT FUND_LEVY,EMP_NAME,HIRED_DATE, LAST_PAYMENT_DATE, TERMINATION_DATE, HIRED_DATE,PR_APPROVE_DATE FROM EMPLOYEE WHERE EMP_NO = @EMP_NO";
            try
            {
                strSql = strSql.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>
                        {
                            {dbconn.ParamSyntax + "EMP_NO", EmpNo}
                        };
                dbconn.FillTable(strSql, dbconn.dbTrans, myTable, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return myTable;
        }

        /// <summary>
        /// Deletes the INTPASS rows whose ID equals EmpNo and whose COMPANY equals DbName; rows
        /// with the same ID under another COMPANY stay. It returns 0 on success, and a failure
        /// leaves the method as an exception.
        /// </summary>
        public int DeleteIntPassByID(string EmpNo, string DbName,DbConnect dbconn)
        {
            int ret = 0;
            string strSql = @"DELETE FROM INTPASS WHERE ID=@EMP_NO AND COMPANY=@DBNAME ";
            strSql=strSql.Replace("@",dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {   dbconn.ParamSyntax + "EMP_NO", EmpNo},
                {dbconn.ParamSyntax + "DBNAME", DbName}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                
            }
            catch (Exception ex)
            {
                ret = 1;
                throw ex;
            }
            finally
            {
                param = null;
            }
            return ret;
        }

        /// <summary>
        /// Lists employees that have IRAS records of the requested type for the period's year, for
        /// sending by email. EMPLOYEE is joined to E_IRAS by EMP_NO = EMPNO, and the TYPE code
        /// becomes a form name (1 IR8A, 2 IR8S, 3 A8A, 4 HIS, 5 A8B, any other NULL). GROUP BY
        /// collapses repeated E_IRAS rows to one per employee and type. ROWNO starts at 0 because
        /// one is subtracted from ROW_NUMBER.
        /// </summary>
        public DataTable LoadEmpNoAndNameForEmailIras(string Type, Category groupby, Category filterby, Company company, Period period, Query query, DbConnect dbconn)
        {
            DataTable myTable = new DataTable();
            string strSql = @" SELECT ROW_NUMBER() OVER (ORDER BY EMP_NO)-1 ROWNO, RTRIM(EMP_NO) CODE, EMP_NAME [DESC],EMAIL_AC_NO,E_PASS,[TYPE], CASE WHEN [TYPE] = '1' THEN 'IR8A' 
 WHEN [TYPE] = '2' THEN 'IR8S' 
 WHEN [TYPE] = '3' THEN 'A8A' 
 WHEN [TYPE] = '5' THEN 'A8B' 
 WHEN [TYPE] = '4' THEN 'HIS' 
 END  [IRAS]
 FROM EMPLOYEE,E_IRAS
 WHERE EMP_NO<>'' ";
            // An empty company code keeps every employee with a non-blank COMPANYCODE; otherwise
            // only that company's employees remain.
            if (company.Code == "")
            {
                strSql += " AND EMPLOYEE.COMPANYCODE<>'' ";
            }
            else
            {
                strSql += " AND EMPLOYEE.COMPANYCODE=@COMPANYCODE ";
            }
            // When a group category is chosen, the column named by filterby.Description must hold
            // an active CODE of that category, and a non-empty filterby.Code narrows it to that
            // single code. With no group category, filterby adds no condition.
            if (groupby.Code != "")
            {
                if (filterby.Code != "")
                {
                    strSql += " AND " + filterby.Description + " IN (SELECT CODE FROM CODE WHERE CATEGORY = @GROUP_CATEGORY AND CODE=@CODE AND ISACTIVE = 1)";
                }
                else
                {
                    strSql += " AND " + filterby.Description + " IN (SELECT CODE FROM CODE WHERE CATEGORY = @GROUP_CATEGORY AND ISACTIVE = 1)";
                }
            }

            // Type goes inside the quotes of IN ('...'), so "1" gives IN ('1') and several types
            // must arrive as "1','3", giving IN ('1','3'). query.UQuery follows EMP_NO <>'' and
            // must start with a connector such as AND.
            strSql += @"
 AND (LAST_PAYMENT_DATE >= @LAST_PAYMENT_DATE
 OR LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '01/01/1900')
 AND EMPLOYEE.EMP_NO <>'' " + query.UQuery + @"
 AND EMP_NO = EMPNO AND [YEAR] = @YEAR AND TYPE IN ('" + Type + @"') 
 GROUP BY EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME,
 EMPLOYEE.EMAIL_AC_NO, EMPLOYEE.E_PASS,[TYPE] 
 ORDER BY EMPLOYEE.EMP_NO";
            // This rewrite runs after Type and UQuery are appended, so any '@' inside them changes
            // too.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            // All five values are always supplied, even though COMPANYCODE, CODE and
            // GROUP_CATEGORY appear only in some branches above.
            param = new Dictionary<string, object> 
                { 
                 {dbconn.ParamSyntax + "LAST_PAYMENT_DATE", period.FirstDateOfYear},
                 {dbconn.ParamSyntax + "COMPANYCODE", company.Code},
                 {dbconn.ParamSyntax + "CODE", filterby.Code},
                 {dbconn.ParamSyntax + "GROUP_CATEGORY", groupby.Code},
                 {dbconn.ParamSyntax + "YEAR", period.Year}
                };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, myTable, param);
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
            return myTable;
        }
    }
}
