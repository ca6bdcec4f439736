/*
 * Reads and writes the BONUS_AWS bonus table and gathers the payroll history used to work out a
 * bonus. Every method follows the same steps: build SQL text with @ placeholders, swap @ for the
 * connection's parameter prefix, fill the shared param dictionary, run the command on
 * dbconn.dbTrans, and raise an exception when DbConnect reports a non-empty ErrMsg. List filters
 * are not sent as parameters; they are spliced in after going through EscapeInList. The
 * eligibility queries choose employees from EMP_PROS by their AWS date, and the transaction
 * queries total their P_HTRX amounts over a period range.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Commit and rollback are left to the caller, because every command here runs on whatever
    /// transaction the caller has open on dbconn.dbTrans.
    /// </summary>
    public class BonusDueAWSDAL
    {
        /// <summary>
        /// Each call fills this field and sets it back to null in its finally block, so it only
        /// holds values while that one command runs.
        /// </summary>
        Dictionary<string, object> param;
        /// <summary>
        /// Insert, the two updates and the delete build their SQL from this name, but the SELECT
        /// queries spell BONUS_AWS out, so changing the name alone does not move them.
        /// </summary>
        public const String tablename = "BONUS_AWS";

        public BonusDueAWSDAL()
        {
        }

        /// <summary>
        /// Takes a list already quoted as A','B and makes it safe to put inside a SQL literal
        /// written as ('...'). A null list is returned as null, and concatenating null gives an
        /// empty string, so the caller's clause becomes IN ('').
        /// </summary>
        internal static string EscapeInList(string values)
        {
            if (values == null) return values;
            // The split happens on quote, comma, quote with optional spaces around the comma, so
            // "A' , 'B" gives the items A and B.
            string[] items = Regex.Split(values, "'\\s*,\\s*'");
            // Any quote left inside an item is doubled, so O'B becomes O''B and cannot end the
            // literal early.
            for (int k = 0; k < items.Length; k++) items[k] = items[k].Replace("'", "''");
            // Example: the input A','O'B becomes A','O''B, which the caller wraps into
            // ('A','O''B').
            return string.Join("','", items);
        }

        /// <summary>
        /// Writes one bonus row from the BonusDue fields and does not read any value back. When it
        /// returns normally the result is 0; any failure leaves the method as an exception.
        /// </summary>
        public int Insert(BonusDue obj, DbConnect dbconn)
        {
            Employee objEmployee = new Employee();
            int i = 0;
            string sqlCmd = "INSERT INTO " + tablename + "\r\n ( EMP_NO, \r\n     WORK_PAID_PERIOD, \r\n     TOTAL_WAGE, \r\n     BONUS_DUE_AMT, \r\n     IS_PAYMENT, \r\n     BONUS_CODE, \r\n     PERIOD,\r\n     CYCLE,\r\n     NEXT_AWS_DATE,\r\n     AWS_DATE,\r\n     IS_CONFIRMED,\r\n     CAREERID \r\n ) \r\n VALUES  ( @EMP_NO, \r\n           @WORK_PAID_PERIOD, \r\n           @TOTAL_WAGE, \r\n           @BONUS_DUE_AMT, \r\n           @IS_PAYMENT, \r\n           @BONUS_CODE, \r\n           @PERIOD, \r\n           @CYCLE,\r\n           @NEXT_AWS_DATE, \r\n           @AWS_DATE,\r\n           @IS_CONFIRMED,\r\n           @CAREERID \r\n         ) ";
            // Every @ in the text is replaced, so the SQL must not contain an @ except in front of
            // a placeholder. The dictionary keys below carry the same prefix, which is how the
            // names match up.
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax + "EMP_NO",
                    obj.EMP_NO
                },
                {
                    dbconn.ParamSyntax + "WORK_PAID_PERIOD",
                    obj.WORK_PAID_PERIOD
                },
                {
                    dbconn.ParamSyntax + "TOTAL_WAGE",
                    obj.TOTAL_WAGE
                },
                {
                    dbconn.ParamSyntax + "BONUS_DUE_AMT",
                    obj.BONUS_DUE_AMT
                },
                {
                    dbconn.ParamSyntax + "IS_PAYMENT",
                    obj.IS_PAYMENT
                },
                {
                    dbconn.ParamSyntax + "PERIOD",
                    obj.PERIOD
                }, 
                {
                    dbconn.ParamSyntax + "CYCLE",
                    obj.CYCLE
                },
                {
                    dbconn.ParamSyntax + "BONUS_CODE",
                    obj.BONUS_CODE
                },
                {
                    dbconn.ParamSyntax + "NEXT_AWS_DATE",
                    obj.NEXT_AWS_DATE
                },
                {
                    dbconn.ParamSyntax + "AWS_DATE",
                    obj.AWS_DATE
                },
                {
                    dbconn.ParamSyntax + "IS_CONFIRMED",
                    obj.IS_CONFIRMED
                },
                {
                    dbconn.ParamSyntax + "CAREERID",
                    obj.CAREERID
                }
            };

            try
            {
                // The order of entries in the dictionary does not matter, because values are
                // matched to placeholders by name.
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
                // DbConnect reports a failure through ErrMsg instead of throwing, so a non-empty
                // message is turned into an exception here.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                i = 1;
                throw ex;
            }
            finally
            {
                // Runs on success and on failure alike, so a later call never sees this call's
                // values.
                param = null;
            }
            // The catch always rethrows, so this line is reached only on success, when i is still
            // 0.
            return i;
        }

        /// <summary>
        /// Overwrites the code, amount, payment flag, period and cycle of the row whose AUTOID is
        /// ID. The amount is sent as BONUS_AMT but is stored in the BONUS_DUE_AMT column. If no row
        /// matches, nothing is changed and no error is raised.
        /// </summary>
        public void UpdateBonusDueByID(int ID, string IsPayment, string BonusCode, decimal BonusAmt, string PERIOD, string CYCLE, DbConnect dbconn)
        {
            string sqlCmd = "\r\n UPDATE " + tablename + "\r\n SET    [BONUS_CODE]=@BONUS_CODE,BONUS_DUE_AMT=@BONUS_AMT, IS_PAYMENT=@IS_PAYMENT, PERIOD=@PERIOD, CYCLE=@CYCLE"
                            + " WHERE AUTOID=@AUTOID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax + "AUTOID",
                    ID
                },
                {
                    dbconn.ParamSyntax + "BONUS_CODE",
                    BonusCode
                },
                {
                    dbconn.ParamSyntax + "IS_PAYMENT",
                    IsPayment
                },
                {
                    dbconn.ParamSyntax + "BONUS_AMT",
                    BonusAmt
                },
                {
                    dbconn.ParamSyntax + "PERIOD",
                    PERIOD
                },
                {
                    dbconn.ParamSyntax + "CYCLE",
                    CYCLE
                }
            };

            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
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
        /// Sets the payment flag of one row to the fixed value 'N'. Only AUTOID is sent as a
        /// parameter.
        /// </summary>
        public void UpdateIsPaymentByID(int ID, DbConnect dbconn)
        {
            string sqlCmd = "\r\n UPDATE " + tablename + "\r\n SET    [IS_PAYMENT]= 'N' WHERE AUTOID=@AUTOID";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax + "AUTOID",
                    ID
                }
            };

            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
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
        /// Deletes only the row with the given AUTOID. If no row has that ID, the statement removes
        /// nothing and succeeds.
        /// </summary>
        public void DeleteByAutoID(int ID, DbConnect dbconn)
        {
            string sqlCmd = "DELETE\r\nFROM " + tablename + "\r\nWHERE\r\n[AUTOID] = @AUTOID ";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>() {
			{
				dbconn.ParamSyntax +"AUTOID",
				ID
			}
		};

            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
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
        /// Returns the stored bonus rows for filter.Period (value and cycle), joined to EMPLOYEE.
        /// The type description is looked up from CODE category ETT and returned as EMP_TYPE_DESC.
        /// </summary>
        public DataTable LoadBonusDueAmount(FilterBy filter, DbConnect dbconn, bool GetMTITE = false)
        {
            // XQuery and UQuery are added as raw SQL text. M-TITE occupations are left out unless
            // EmploymentType is exactly HRRT. When GetMTITE is true, the rows are limited to
            // M-TITE employees of type MRRT; otherwise EmploymentType is used as a quoted IN list.
            // The payment filter is dropped only when IsPayment is exactly two quote characters.
            // Example: 'Y','N' is trimmed to Y','N and becomes IS_PAYMENT IN ('Y','N').
            string sqlCmd = "SELECT AUTOID,EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,EMPLOYEE.EMP_TYPE,(SELECT [DESC] FROM CODE WHERE CATEGORY = 'ETT' AND CODE = EMPLOYEE.EMP_TYPE)EMP_TYPE_DESC, WORK_PAID_PERIOD,TOTAL_WAGE,BONUS_DUE_AMT,IS_PAYMENT,BONUS_CODE,AWS_DATE,CYCLE,PERIOD,NEXT_AWS_DATE,CAREERID \r\n"
            + " FROM BONUS_AWS B, EMPLOYEE \r\n WHERE B.PERIOD = @PERIOD \r\n AND B.CYCLE = @CYCLE \r\n AND EMPLOYEE.EMP_NO = B.EMP_NO \r\n AND EMPLOYEE.EMP_NO <> '' " 
            + (filter.Query.XQuery + filter.Query.UQuery) + (filter.EmploymentType != "HRRT" ? " AND EMPLOYEE.OCCUPATION_CODE <> 'M-TITE' " : "")
            + (GetMTITE ? " AND EMPLOYEE.OCCUPATION_CODE = 'M-TITE' AND EMPLOYEE.EMP_TYPE = 'MRRT'" : " AND EMPLOYEE.EMP_TYPE IN ('" + EscapeInList(filter.EmploymentType) + "')") + "\r\n "
            + (filter.IsPayment == "''" ? "" : " AND IS_PAYMENT IN ('" + EscapeInList(filter.IsPayment.Trim().Trim('\'')) + "')");

            // The parameter swap runs after the filter fragments have been added, so any @ inside
            // XQuery or UQuery is rewritten as well.
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax + "PERIOD", filter.Period.Value
                },
                {
                    dbconn.ParamSyntax + "CYCLE", filter.Period.sCycle
                }
            };

            // A new table is filled on every call, so the caller owns the table that is returned.
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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

            return dt;
        }

        /// <summary>
        /// Works like LoadBonusDueAmount, but also requires EMPLOYEE.DEPARTMENT_CODE to equal
        /// filter.Department. Here the ETT description is returned under the column name EMP_TYPE,
        /// not the raw code.
        /// </summary>
        public DataTable LoadBonusDueAmountByDepartment(FilterBy filter, DbConnect dbconn, bool GetMTITE = false)
        {
            string sqlCmd = "SELECT  AUTOID,EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,(SELECT [DESC] FROM CODE WHERE CATEGORY = 'ETT' AND CODE = EMPLOYEE.EMP_TYPE)EMP_TYPE, WORK_PAID_PERIOD,TOTAL_WAGE,BONUS_DUE_AMT,IS_PAYMENT,BONUS_CODE,AWS_DATE,CYCLE,PERIOD,NEXT_AWS_DATE,CAREERID \r\n"
            + " FROM BONUS_AWS B, EMPLOYEE \r\n WHERE B.PERIOD = @PERIOD \r\n AND B.CYCLE = @CYCLE \r\n AND EMPLOYEE.EMP_NO = B.EMP_NO \r\n AND EMPLOYEE.DEPARTMENT_CODE =@DEPARTMENT_CODE \r\n AND EMPLOYEE.EMP_NO <> '' "
            + (filter.Query.XQuery + filter.Query.UQuery) + (filter.EmploymentType != "HRRT" ? " AND EMPLOYEE.OCCUPATION_CODE <> 'M-TITE' " : "")
            + (GetMTITE ? " AND EMPLOYEE.OCCUPATION_CODE = 'M-TITE' AND EMPLOYEE.EMP_TYPE = 'MRRT'" : "AND EMPLOYEE.EMP_TYPE IN ('" + EscapeInList(filter.EmploymentType) + "')") + "\r\n "
            + (filter.IsPayment == "''" ? "" : " AND IS_PAYMENT IN ('" + EscapeInList(filter.IsPayment.Trim().Trim('\'')) + "')");

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax + "DEPARTMENT_CODE", filter.Department
                },
                {
                    dbconn.ParamSyntax + "PERIOD", filter.Period.Value
                },
                {
                    dbconn.ParamSyntax + "CYCLE", filter.Period.sCycle
                }
            };

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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

            return dt;
        }

        /// <summary>
        /// Returns one employee's profile for a single bonus row. If no EMPLOYEE row matches the
        /// bonus row's EMP_NO, the inner join returns no rows.
        /// </summary>
        public DataTable LoadBonusDueDetailByID(int ID, DbConnect dbconn)
        {
            // Each lookup column is built as description plus the code in brackets, all in upper
            // case. For example, a description of Engineer with code EN gives ENGINEER [EN]. If
            // the code has no match in CODE, the subquery gives NULL.
            string sqlCmd = "SELECT S.EMP_NO,S.PERIOD,S.AUTOID,S.BONUS_DUE_AMT,S.TOTAL_WAGE,S.WORK_PAID_PERIOD,S.AWS_DATE,E.CONFIRM_ON_DATE,IS_PAYMENT, \r\n E.GRADE,(SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.EMP_TYPE)+']') FROM CODE WHERE CATEGORY = 'ETT' AND CODE = E.EMP_TYPE)EMPLOYMENT_TYPE,  \r\n (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.OCCUPATION_CODE)+']') FROM CODE WHERE CATEGORY = 'OCU' AND CODE = E.OCCUPATION_CODE)OCCUPATION,  \r\n (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.JOB_GRADE_CODE)+']') FROM CODE WHERE CATEGORY = 'JOB' AND CODE = E.JOB_GRADE_CODE)JOBGRADE,  \r\n (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.EDUCATION_CODE)+']') FROM CODE WHERE CATEGORY = 'EDU' AND CODE = E.EDUCATION_CODE)EDUCATION_CODE,  \r\n (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.NATIONAL_CODE)+']') FROM CODE WHERE CATEGORY = 'NAT' AND CODE = E.NATIONAL_CODE)NATIONAL_CODE,  \r\n (SELECT UPPER(RTRIM([DESC])+' ['+RTRIM(E.DEPARTMENT_CODE)+']') FROM CODE WHERE CATEGORY = 'DEP' AND CODE = E.DEPARTMENT_CODE)DEPARTMENT_CODE,  \r\n E.HIRED_DATE \r\n"
            + " FROM  BONUS_AWS S,EMPLOYEE E \r\n WHERE E.EMP_NO = S.EMP_NO  \r\n AND S.AUTOID = @AUTOID  ";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax + "AUTOID",
                    ID
                }
            };

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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

            return dt;
        }

        /// <summary>
        /// Finds employees in EMP_PROS who have no LAST_PAYMENT_DATE and whose AWS date falls
        /// inside the period range. The stored NEXT_AWS_DATE is returned as NOW_AWS_DATE, and
        /// NEXT_AWS_DATE is returned as that date plus one year.
        /// </summary>
        public DataTable GetElegibleEmployeeForBonus(FilterBy filter, string OcuCode, DbConnect dbconn)
        {
            // TOP (1) WITH TIES, ordered by ROW_NUMBER within each EMP_NO by CAREERID descending,
            // keeps every row numbered 1. That leaves one row per employee, the one with the
            // highest CAREERID after grouping.
            String sqlCmd = "SELECT * FROM (SELECT TOP (1) WITH TIES T.CAREERID,EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,T.NEXT_AWS_DATE AS NOW_AWS_DATE,\r\n DATEADD(YEAR,1,NEXT_AWS_DATE)NEXT_AWS_DATE,"
            + "T.EMPLOYMENT_TYPE,CONFIRM_ON_DATE,HIRED_DATE,TERMINATION_DATE,  \r\n T.OCCUPATION "
            + "\r\n FROM " + "EMP_PROS" + " T,EMPLOYEE  \r\n WHERE  \r\n EMPLOYEE.EMP_NO = T.EMP_NO  \r\n AND (LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '') "
            + "\r\n AND EMPLOYEE.EMP_NO <> '' " + (filter.Query.XQuery + filter.Query.UQuery); 

            // The short codes HR, IC, ME and SE each map to a set of EMPLOYMENT_TYPE values. Any
            // other value adds no employment type filter at all.
            if (filter.EmploymentType == "HR")  
                sqlCmd += "\r\n AND (T.EMPLOYMENT_TYPE = 'HRRT') ";
            else if (filter.EmploymentType == "IC")
                sqlCmd += "\r\n AND T.EMPLOYMENT_TYPE = 'HRIC' ";
            else if (filter.EmploymentType == "ME")
                sqlCmd += "\r\n AND T.EMPLOYMENT_TYPE IN ('MRRT','MRPE','MRPO','HRFM') ";
            else if (filter.EmploymentType == "SE")
                sqlCmd += "\r\n AND T.EMPLOYMENT_TYPE IN ('SAEE','SATM','SAGA') ";

            // The cutoff is 31 December of the year taken from the first four characters of
            // Period.Value. Example: 202406 gives a cutoff of 2024-12-31, so only people confirmed
            // before that date are kept.
            if (filter.UnconfirmedStaff)
                sqlCmd += "\r\n  AND EMPLOYEE.CONFIRM_ON_DATE < @CONFIRM_ON_DATE ";

            // When the department is ALL, no department clause is added and the DEPARTMENT
            // parameter is simply not referenced.
            if (filter.Department != "ALL")
                sqlCmd += "\r\n AND T.DEPARTMENT = @DEPARTMENT  ";

            // The AWS date is turned into yyyyMM by taking the year from style 120 and the month
            // from style 101, then compared as text. Example: 2024-03-15 becomes 202403, which is
            // kept when FromPeriod is 202401 and ToPeriod is 202412. This works only if both
            // periods have the same six-character form.
            sqlCmd += "\r\n GROUP BY EMPLOYEE.EMP_NO,EMP_NAME,NEXT_AWS_DATE,T.AWS_DATE,T.EMPLOYMENT_TYPE,T.OCCUPATION,CAREERID,CONFIRM_ON_DATE,HIRED_DATE,TERMINATION_DATE ORDER BY   \r\n        ROW_NUMBER() OVER (  \r\n        PARTITION BY EMPLOYEE.EMP_NO  \r\n ORDER BY CAREERID DESC  \r\n )) A  \r\n WHERE  \r\n CONVERT(CHAR(4), NOW_AWS_DATE, 120) + CONVERT(CHAR(2), NOW_AWS_DATE, 101) >= @FROMPERIOD \r\n AND CONVERT(CHAR(4), NOW_AWS_DATE, 120) + CONVERT(CHAR(2), NOW_AWS_DATE, 101) <= @TOPERIOD ";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // DEPARTMENT and CONFIRM_ON_DATE are always sent, even when their clauses were left
            // out. Convert.ToDateTime throws if Period.Value does not start with four digits.
            this.param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax + "FROMPERIOD",
                    filter.FromPeriod
                },
                {
                    dbconn.ParamSyntax + "TOPERIOD",
                    filter.ToPeriod
                },
                {
                    dbconn.ParamSyntax + "DEPARTMENT",
                    filter.Department
                },
                {
                    dbconn.ParamSyntax + "OCCUPATION",
                    OcuCode
                },
                {
                    dbconn.ParamSyntax + "CONFIRM_ON_DATE",
                    Convert.ToDateTime(filter.Period.Value.Substring(0,4).ToString()+"-12-31")
                }
            };

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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

            return dt;
        }

        /// <summary>
        /// Works the same as GetElegibleEmployeeForBonus, except for the HR case.
        /// </summary>
        public DataTable GetElegibleEmployeeForBonusMTITE(FilterBy filter, string OcuCode, DbConnect dbconn)
        {
            String sqlCmd = "SELECT * FROM (SELECT TOP (1) WITH TIES T.CAREERID,EMPLOYEE.EMP_NO,EMPLOYEE.EMP_NAME,T.NEXT_AWS_DATE AS NOW_AWS_DATE,\r\n DATEADD(YEAR,1,NEXT_AWS_DATE)NEXT_AWS_DATE,"
            + "T.EMPLOYMENT_TYPE,CONFIRM_ON_DATE,HIRED_DATE,TERMINATION_DATE,  \r\n T.OCCUPATION "
            + "\r\n FROM " + "EMP_PROS" + " T,EMPLOYEE  \r\n WHERE  \r\n EMPLOYEE.EMP_NO = T.EMP_NO  \r\n AND (LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '') "
            + "\r\n AND EMPLOYEE.EMP_NO <> '' " + filter.Query.XQuery + filter.Query.UQuery; 

            // For HR, this version selects MRRT staff whose EMP_PROS occupation equals OcuCode,
            // which is passed as the OCCUPATION parameter.
            if (filter.EmploymentType == "HR")  
                sqlCmd += "\r\n AND T.EMPLOYMENT_TYPE ='MRRT' AND T.OCCUPATION = @OCCUPATION ";
            else if (filter.EmploymentType == "IC")
                sqlCmd += "\r\n AND T.EMPLOYMENT_TYPE = 'HRIC' ";
            else if (filter.EmploymentType == "ME")
                sqlCmd += "\r\n AND T.EMPLOYMENT_TYPE IN ('MRRT','MRPE','MRPO','HRFM') ";
            else if (filter.EmploymentType == "SE")
                sqlCmd += "\r\n AND T.EMPLOYMENT_TYPE IN ('SAEE','SATM','SAGA') ";

            if (filter.UnconfirmedStaff)
                sqlCmd += "\r\n  AND EMPLOYEE.CONFIRM_ON_DATE < @CONFIRM_ON_DATE ";

            if (filter.Department != "ALL")
                sqlCmd += "\r\n AND T.DEPARTMENT = @DEPARTMENT  ";

            // Uses the same one-row-per-employee selection and the same yyyyMM range test as the
            // query above.
            sqlCmd += "\r\n GROUP BY EMPLOYEE.EMP_NO,EMP_NAME,NEXT_AWS_DATE,T.AWS_DATE,T.EMPLOYMENT_TYPE,T.OCCUPATION,CAREERID,CONFIRM_ON_DATE,HIRED_DATE,TERMINATION_DATE ORDER BY   \r\n        ROW_NUMBER() OVER (  \r\n        PARTITION BY EMPLOYEE.EMP_NO  \r\n ORDER BY CAREERID DESC  \r\n )) A  \r\n WHERE  \r\n CONVERT(CHAR(4), NOW_AWS_DATE, 120) + CONVERT(CHAR(2), NOW_AWS_DATE, 101) >= @FROMPERIOD \r\n AND CONVERT(CHAR(4), NOW_AWS_DATE, 120) + CONVERT(CHAR(2), NOW_AWS_DATE, 101) <= @TOPERIOD ";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax + "FROMPERIOD",
                    filter.FromPeriod
                },
                {
                    dbconn.ParamSyntax + "TOPERIOD",
                    filter.ToPeriod
                },
                {
                    dbconn.ParamSyntax + "DEPARTMENT",
                    filter.Department
                },
                {
                    dbconn.ParamSyntax + "OCCUPATION",
                    OcuCode
                },
                {
                    dbconn.ParamSyntax + "CONFIRM_ON_DATE",
                    Convert.ToDateTime(filter.Period.Value.Substring(0,4).ToString()+"-12-31")
                }
            };

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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

            return dt;
        }

        /// <summary>
        /// Returns one summed AMT_EE per employee, period and cycle for cycles E and M and the
        /// bonus pay codes, within an inclusive period range. Both the pay codes and the employee
        /// numbers are spliced in as quoted lists.
        /// </summary>
        public DataTable GetTransactionByEligibleHourlyRatedEmployee(FilterBy obj, DbConnect dbconn)
        {
            // ID numbers each employee's rows by period ascending, then cycle descending, so M
            // comes before E in the same period. Example: (202401,M), (202401,E), (202402,M) get
            // IDs 1, 2, 3.
            String sqlCmd = "\r\n  SELECT ROW_NUMBER() OVER (PARTITION BY e.EMP_NO ORDER BY e.EMP_NO,p.PERIOD ASC,p.CYCLE DESC) ID,SUM(p.AMT_EE)AMT_EE, \r\n p.PERIOD,e.EMP_NO,p.CYCLE \r\n" 
            + " FROM dbo.P_HTRX p, EMPLOYEE e" + "\r\n WHERE  p.CYCLE IN ('E','M') \r\n AND p.PAYCODE IN ('" + EscapeInList(obj.IsBonusCode) 
            + "') \r\n AND p.PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD \r\n AND p.EMPCODE = e.EMP_NO  \r\n"
            + " AND e.EMP_NO = e.EMP_NO \r\n AND e.EMP_NO in ('" + EscapeInList(obj.EmpNo) + "') \r\n GROUP BY p.PERIOD,e.EMP_NO,p.CYCLE \r\n order by e.EMP_NO,ID  ";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // Only FROMPERIOD and TOPERIOD are used by this SQL; the other entries in the
            // dictionary are not referenced by it.
            this.param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax + "PERIOD", obj.Period.Value
                },
                {
                    dbconn.ParamSyntax + "FROMPERIOD", obj.FromPeriod
                },
                {
                    dbconn.ParamSyntax + "TOPERIOD", obj.ToPeriod
                },
                {
                    dbconn.ParamSyntax + "NUMBEROFCYCLE", obj.NumberOfCycle
                },
                {
                    dbconn.ParamSyntax + "IS_PAYMENT", obj.IsPayment
                },
                {
                    dbconn.ParamSyntax + "CYCLE", obj.Period.sCycle
                }
            };

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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

            return dt;
        }

        /// <summary>
        /// Returns one row per EMPCODE with the summed AMT_EE over the range. COUNT(PERIOD) counts
        /// matching transaction rows, so two pay codes in the same period add 2 to
        /// WORK_PAID_PERIOD.
        /// </summary>
        public DataTable GetTransactionByEligibleMonthlyRateEmployee(FilterBy obj, DbConnect dbconn)
        {
            // This query has no cycle filter, unlike the hourly query, so every cycle in range is
            // included.
            String sqlCmd = " SELECT SUM(AMT_EE) AMT_EE,EMPCODE EMP_NO,COUNT(PERIOD)WORK_PAID_PERIOD FROM P_HTRX \r\n" 
            + " WHERE EMPCODE IN ('" + EscapeInList(obj.EmpNo) 
            + "') \r\n AND PAYCODE IN ('" + EscapeInList(obj.IsBonusCode) 
            + "') \r\n AND PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD \r\n" 
            + " GROUP BY EMPCODE";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>() {       
                {
                    dbconn.ParamSyntax + "YEAR", obj.Period.Value.Substring(0,4)
                },
                {
                    dbconn.ParamSyntax + "FROMPERIOD", obj.FromPeriod
                },
                {
                    dbconn.ParamSyntax + "TOPERIOD", obj.ToPeriod
                }
            };

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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

            return dt;
        }

        /// <summary>
        /// Builds a single total row from at most 25 of an employee's period and cycle rows, using
        /// the same ordering as the hourly query.
        /// </summary>
        public DataTable GetTransactionByEligibleMonthlyRateEmployeeDetails(FilterBy obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            //return empty datatable
            String sqlCmd = "SELECT TOP 1 SUM(AMT_EE) AMT_EE,EMPCODE EMP_NO,COUNT(PERIOD)WORK_PAID_PERIOD FROM P_HTRX WHERE 1=0 GROUP BY EMPCODE";
            // The query that never matches still gives the table its AMT_EE, EMP_NO and
            // WORK_PAID_PERIOD columns, which NewRow below depends on. It runs outside the try
            // block, without parameters.
            dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                throw new Exception(dbconn.ErrMsg.Trim());


            sqlCmd = "\r\n  SELECT ROW_NUMBER() OVER (PARTITION BY e.EMP_NO ORDER BY e.EMP_NO ,p.PERIOD ASC,p.CYCLE DESC) ID,SUM(p.AMT_EE)AMT_EE, \r\n p.PERIOD,e.EMP_NO,p.CYCLE \r\n" 
            + " FROM dbo.P_HTRX p, EMPLOYEE e" + "\r\n WHERE  p.CYCLE IN ('E','M') \r\n AND p.PAYCODE IN ('" + EscapeInList(obj.IsBonusCode) 
            + "') \r\n AND p.PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD \r\n AND p.EMPCODE = e.EMP_NO  \r\n"
            + " AND e.EMP_NO = e.EMP_NO \r\n AND e.EMP_NO in ('" + EscapeInList(obj.EmpNo) + "') \r\n GROUP BY p.PERIOD,e.EMP_NO,p.CYCLE \r\n order by e.EMP_NO,ID  ";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax + "FROMPERIOD", obj.FromPeriod
                },
                {
                    dbconn.ParamSyntax + "TOPERIOD", obj.ToPeriod
                }
            };
            DataTable dt2 = new DataTable();
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt2, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                // When no transactions are found, the result is the empty table with the right
                // columns and no rows.
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    int j = 0;
                    int WrkPriod = 0;
                    double Amt = 0;
                    //SUM AMOUNT FOR 25 PERIODS
                    for (int i = 0; i < dt2.Rows.Count; i++)
                    {
                        // j counts every row it looks at, including rows that are skipped. Rows 1
                        // to 25 are handled and the loop stops at row 26, whatever was skipped
                        // before.
                        j++;
                        int CPERIOD = Convert.ToInt32(dt2.Rows[i]["PERIOD"]);
                        string CYCLE = dt2.Rows[i]["CYCLE"].ToString();
                        double AMT_EE = Convert.ToDouble(dt2.Rows[i]["AMT_EE"]);

                        // The row is converted before this check, so the 26th row is still read
                        // before the loop breaks.
                        if (j > 25)
                            break;

                        // Rows after ToPeriod are skipped, but they still used up one of the 25
                        // slots counted by j.
                        if (CPERIOD > Convert.ToInt32(obj.ToPeriod))
                            continue;
                        // Example: with FromPeriod 202401 and CycleDue M, the row (202401,M) is
                        // skipped, but (202401,E) is still counted.
                        if (CPERIOD == Convert.ToInt32(obj.FromPeriod) && obj.CycleDue == CYCLE && obj.CycleDue == "M") //CHECK MONTLY RATE CYCLE 25
                            continue;
                        // Only rows with a positive amount are counted. Because WrkPriod is tested
                        // before it is incremented, it can reach 25 at most.
                        if (WrkPriod <= 24 && AMT_EE > 0)  //CHECK WORK PAID PERIOD AND AMOUNT > 0
                        {
                            WrkPriod++;
                            Amt += AMT_EE;
                        }
                    }
                    //ADD DATATROWS VALUE INTO DATATBALE
                    DataRow row = dt.NewRow();
                    // Amt is a double, so the sum is stored in floating point, not as a decimal.
                    row["AMT_EE"] = Amt;
                    row["WORK_PAID_PERIOD"] = WrkPriod;
                    // EMP_NO is filled with obj.EmpNo exactly as passed in, not with a value read
                    // from the rows.
                    row["EMP_NO"] = obj.EmpNo;

                    dt.Rows.Add(row);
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

            return dt;
        }

        /// <summary>
        /// Returns the CAREERID of every BONUS_AWS row for the period's value, whatever its cycle.
        /// Duplicates are kept, and an unknown period gives an empty table.
        /// </summary>
        public DataTable GetBonusDueCareeridByPeriod(FilterBy filter, DbConnect dbconn)
        {
            string sqlCmd = " SELECT CAREERID FROM  BONUS_AWS  WHERE PERIOD = @PERIOD ";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>() {
                {
                    dbconn.ParamSyntax + "PERIOD", filter.Period.Value
                }
            };

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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

            return dt;
        }
    }
}
