/*
 * Gathers the database calls and date arithmetic used while importing payroll data. The database
 * methods update cost-centre, employee, employment and pay-group rows, and look up employee dates,
 * service periods, calendar counts and family serial numbers. The pure helpers build period lists
 * and work out service length and age from whole months. Every database method follows one
 * pattern: rewrite each '@' in its SQL to dbconn.ParamSyntax, fill the shared param dictionary
 * with keys carrying the same prefix, run inside dbconn.dbTrans, raise any non-empty
 * dbconn.ErrMsg, then clear param in finally. Because param is one member shared by every method,
 * calls on one instance must not overlap.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Collections.Generic;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class ImportModuleDAL
    {
        /// <summary>
        /// Overwrites cost centre, department, percentage and period on the COSTCTR row whose ID is
        /// obj.ID. The affected-row count is not read, so an ID with no matching row ends without
        /// any sign here.
        /// </summary>
        public void UPDATE_COSTCTRL_BYID(COSTCTR_OBJ obj, DbConnect dbconn)
        {
            string sSQL = @"UPDATE COSTCTR SET 
COST_CENTRE = @COST_CENTRE, 
DEPARTMENT = @DEPARTMENT, 
D_PERCENT=@D_PERCENT, 
PERIOD = @PERIOD
WHERE ID=@ID";

            // Replace rewrites every '@' in the text, so the SQL may contain '@' only as parameter
            // markers. The dictionary keys are built with the same ParamSyntax prefix so that they
            // match the rewritten markers.
            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
            {
            {  dbconn.ParamSyntax + "ID", obj.ID},
            {  dbconn.ParamSyntax + "COST_CENTRE", obj.COST_CENTRE},
                    {  dbconn.ParamSyntax + "DEPARTMENT", obj.DEPARTMENT},
                    {  dbconn.ParamSyntax + "D_PERCENT",obj.D_PERCENT},
                    {  dbconn.ParamSyntax + "PERIOD",  obj.PERIOD}
            };
            try
            {
                // Passing dbconn.dbTrans runs the statement in the caller's transaction on dbconn,
                // if one is open, so committing or rolling back is left to the caller.
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, this.param);

                // Database failures come back through dbconn.ErrMsg rather than as an exception,
                // and this check is what turns them into one. ErrMsg must not be null, or the call
                // to Trim throws.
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
                // Clearing the shared dictionary on both success and failure keeps one call's
                // parameters from reaching the next call on this instance.
                this.param = null;
            }
          
        }

        /// <summary>
        /// Returns DOB, PAY_GROUP and HIRED_DATE for obj.EMP_NO. The table is empty when no
        /// employee matches.
        /// </summary>
        public DataTable LOAD_EMP_BY_EMP_NO(EMPLOYEE_OBJ obj,DbConnect dbconn)
        {
            string sSQL = @"SELECT DOB,PAY_GROUP,HIRED_DATE FROM EMPLOYEE WHERE EMP_NO=@EMP_NO";
            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO } };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sSQL, dbconn.dbTrans, dt, param);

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

        public void UPDATE_PAYGROUP_FROM_EMPLOYEE_EMP_PROS(PAYGROUP_OBJ obj,DbConnect dbconn)
        {
            // The two UPDATEs go out as one batch that shares @PAY_GROUP and @EMP_NO, so EMPLOYEE
            // and EMP_PROS get the same pay group for the employee. A table with no row for that
            // employee is simply left unchanged.
            string sSQL = @"UPDATE EMPLOYEE
  SET [PAY_GROUP] = @PAY_GROUP 
  WHERE  [EMP_NO] = @EMP_NO;
  UPDATE EMP_PROS
  SET [PAY_GROUP] = @PAY_GROUP 
  WHERE EMP_NO = @EMP_NO;";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
            {
                    {  dbconn.ParamSyntax + "PAY_GROUP", obj.PAY_GROUP},
                    {  dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO}
            };
            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, this.param);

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
        /// Lists every month from January of START_YEAR to December of END_YEAR as yyyyMM text. For
        /// example, 2023 to 2024 gives 24 values, "202301" through "202412". A START_YEAR greater
        /// than END_YEAR gives an empty list.
        /// </summary>
        public List<Period> PERIOD_IN_YEAR_RANGE(int START_YEAR, int END_YEAR)
        {
            List<Period> LIST_PERIOD = new List<Period>();

            for (int i = START_YEAR; i <= END_YEAR; i++)
            {
                for (int j = 1; j <= 12; j++)
                {
                    Period _p = new Period();
                    // PadLeft keeps the month at two digits, so month 3 becomes "03". This keeps
                    // every value six characters wide, so text order matches calendar order.
                    _p.Value = i.ToString() + j.ToString().PadLeft(2, '0');
                    LIST_PERIOD.Add(_p);
                }
            }
            return LIST_PERIOD;
        }

        /// <summary>
        /// Counts whole calendar months from hire to resignation, ignoring the day of the month,
        /// and adds one so that both end months count. For example, hired 15 Mar 2020 and resigned
        /// 10 Jan 2023 gives 12*3 + 1 - 3 = 34, plus 1 is 35, which returns "2 Year - 11 Month".
        /// </summary>
        public string CAL_SERVICE_YEAR_AND_MONTH(DateTime HiredDate, DateTime ResignDate)
        {
            // An unset ResignDate, which is default(DateTime), stands for someone still employed,
            // so the span runs to the current local time.
            if (ResignDate == default(DateTime))
                ResignDate = DateTime.Now;
            int total = 12 * (ResignDate.Year - HiredDate.Year) + ResignDate.Month - HiredDate.Month;
            // The +1 is applied before Math.Abs, so a resign date before the hire date also comes
            // out positive. For example, a raw value of -5 becomes |-4| = 4.
            total = Math.Abs(total + 1);
            return (total / 12).ToString() + " Year - " + (total % 12).ToString() + " Month";
        }

        /// <summary>
        /// Uses the same month count as CAL_SERVICE_YEAR_AND_MONTH but returns only the years part.
        /// </summary>
        public double CAL_SERVICE_YEAR(DateTime HiredDate, DateTime ResignDate)
        {
            if (ResignDate == default(DateTime))
                ResignDate = DateTime.Now;
            int total = 12 * (ResignDate.Year - HiredDate.Year) + ResignDate.Month - HiredDate.Month;
            total = Math.Abs(total + 1);
            // total/12 is integer division, done before the conversion to double. For example, 35
            // months returns 2.0, not 2.92.
            return (total / 12);
        }

        /// <summary>
        /// Uses the same month count but returns only the leftover months. For example, 35 months
        /// returns 11.
        /// </summary>
        public double CAL_SERVICE_MONTH(DateTime HiredDate, DateTime ResignDate)
        {
            if (ResignDate == default(DateTime))
                ResignDate = DateTime.Now;
            int total = 12 * (ResignDate.Year - HiredDate.Year) + ResignDate.Month - HiredDate.Month;
            total = Math.Abs(total + 1);
            return total % 12;
        }

        /// <summary>
        /// Works out age in fractional years at a yyyyMM PERIOD, using only the year and month of
        /// DOB. PERIOD must be at least six characters with digits in both parts, or Substring or
        /// Convert.ToInt32 throws.
        /// </summary>
        public double GET_AGE_DOB(DateTime DOB, string PERIOD)
        {
            double year = 0;
            try
            {
                // Formatting DOB to "dd/MM/yyyy" and parsing it back drops any time of day and
                // leaves only the date.
                DOB = DateTime.ParseExact(DOB.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture), "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                // Subtracts month indexes (year*12 + month). For example, DOB 20 Jul 1990 at
                // PERIOD "202403" gives 3 + 24288 - 23887 = 404.
                year = Convert.ToInt32(PERIOD.Substring(4, 2)) + Convert.ToInt32(PERIOD.Substring(0, 4)) * 12 - (Convert.ToDateTime(DOB).Year * 12 + Convert.ToDateTime(DOB).Month);
                // year is a double, so this division keeps the fraction: 404/12 is about 33.67.
                year = year / 12;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return year;
        }
        /// <summary>
        /// Returns DOB and HIRED_DATE for one employee number. The table is empty when nothing
        /// matches.
        /// </summary>
        public DataTable GET_DOB_HIRED_DATE(string EmpNo,DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = @"SELECT DOB,HIRED_DATE FROM EMPLOYEE WHERE EMP_NO = @EMP_NO";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMP_NO", EmpNo}
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);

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

        public DataTable LoadEmpServByEmpNoAndPeriod(string EmpNo,string Period,DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Returns the employee's EMPSERV rows for Period and later. With six-character yyyyMM
            // values like those from PERIOD_IN_YEAR_RANGE, text comparison follows month order.
            string sql = @"SELECT EMP_NO,PERIOD FROM EMPSERV WHERE EMP_NO=@EMP_NO AND PERIOD >= @PERIOD";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMP_NO", EmpNo},
                {dbconn.ParamSyntax + "PERIOD", Period}
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);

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
            return dt;
        }

        /// <summary>
        /// Copies company defaults onto one EMPLOYEE row. CPF reference, retire age, probation,
        /// employee number and company code come from obj.EE_OBJ, while the three dates come from
        /// obj.ET_OBJ.
        /// </summary>
        public void UPDATE_EMPLOYEE_DEFAULT_BY_COMAPNY(ImportModule obj,DbConnect dbconn)
        {
            string sSQL = @"UPDATE EMPLOYEE
 SET [EMPLOYER_CPF_REF] = @EMPLOYER_CPF_REF,
  [RETIRE_AGE] = @RETIRE_AGE,
  [RETIRE_AGE_DATE] = @RETIRE_AGE_DATE,
  [PROBATION_PRD] = @PROBATION_PRD,
  [CONFIRM_ON_DATE] = @CONFIRM_ON_DATE,
  [CONFIRM_DUE_DATE] = @CONFIRM_DUE_DATE,
  [COMPANYCODE] = @COMPANYCODE,
  [COMPANY_CODE] = @COMPANYCODE
   WHERE  [EMP_NO] = @EMP_NO ";
            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>
                    {
                            {  dbconn.ParamSyntax + "EMPLOYER_CPF_REF", obj.EE_OBJ.EMPLOYER_CPF_REF},
                            {  dbconn.ParamSyntax + "RETIRE_AGE", obj.EE_OBJ.RETIRE_AGE},
                            {  dbconn.ParamSyntax + "PROBATION_PRD",  obj.EE_OBJ.PROBATION_PRD},
                            {  dbconn.ParamSyntax + "EMP_NO",  obj.EE_OBJ.EMP_NO},
                            {  dbconn.ParamSyntax + "COMPANYCODE",  obj.EE_OBJ.COMPANY_CODE}
                    };
            // An unset date is sent as DBNull, so the column is stored as NULL instead of
            // DateTime.MinValue. Each key is added only once, because Dictionary.Add throws on a
            // duplicate key.
            if (obj.ET_OBJ.RETIRE_AGE_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "RETIRE_AGE_DATE", obj.ET_OBJ.RETIRE_AGE_DATE);
            }

            if (obj.ET_OBJ.CONFIRM_ON_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", obj.ET_OBJ.CONFIRM_ON_DATE);
            }

            if (obj.ET_OBJ.CONFIRM_DUE_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", obj.ET_OBJ.CONFIRM_DUE_DATE);
            }
            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);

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
        }

        /// <summary>
        /// Applies company defaults to only one EMPLOYMT row, the employee's active record (status
        /// 'AC').
        /// </summary>
        public void UPDATE_EMPLOYMENT_DEFAULT_BY_COMPANY(ImportModule obj,DbConnect dbconn)
        {
            string sSQL = @"UPDATE EMPLOYMT
  SET [PROBATION_PRD] = @PROBATION_PRD,
  [CONFIRM_DUE_DATE] = @CONFIRM_DUE_DATE,
  [CONFIRM_ON_DATE]= @CONFIRM_ON_DATE,
  [EFFECTIVE_DATE] = @EFFECTIVE_DATE,
  [LASTUPDATEDATE] = @LASTUPDATEDATE";
            // TOP 1 with ORDER BY EFFECTIVE_DATE, ID picks the active record with the earliest
            // effective date, and the lowest ID on a tie. If there is no active record, the
            // subquery yields NULL and no row is updated. This text is appended before the Replace
            // call so that @EMP_NO here is rewritten too.
            sSQL +=" WHERE ID =(SELECT TOP 1 (ID) FROM EMPLOYMT WHERE EMP_NO = @EMP_NO AND EMPLOYMENT_STATUS = 'AC'  ORDER BY EFFECTIVE_DATE, ID)";
            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
                        {
                        {  dbconn.ParamSyntax + "PROBATION_PRD", obj.ET_OBJ.PROBATION_PRD},
                           {  dbconn.ParamSyntax + "LASTUPDATEDATE", DateTime.Now},
                            {  dbconn.ParamSyntax + "EMP_NO",  obj.ET_OBJ.EMP_NO}
                        };
            if (obj.ET_OBJ.CONFIRM_DUE_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", obj.ET_OBJ.CONFIRM_DUE_DATE);
            }

            if (obj.ET_OBJ.CONFIRM_ON_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", obj.ET_OBJ.CONFIRM_ON_DATE);
            }

            if (obj.ET_OBJ.EFFECTIVE_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", obj.ET_OBJ.EFFECTIVE_DATE);
            }

            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);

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
        }

        /// <summary>
        /// Copies fields from an employment record onto the matching EMPLOYEE row. Unset confirm
        /// dates are stored as NULL.
        /// </summary>
        public void UpdateEmployeeFromEmployment(EMPLOYMENT_OBJ obj,DbConnect dbconn)
        {
            string sSQL = @"
 UPDATE EMPLOYEE
 SET  [PROBATION_PRD] = @PROBATION_PRD,
      [NS_SERVICE] = @NS_SERVICE,
      [RETIRE_AGE] = @RETIRE_AGE,
      [IC_CHECK_NO] = @IC_CHECK_NO,
      [TERMINATION_STATUS] = @TERMINATION_STATUS,
      [FCURR_CODE] = @FCURR_CODE,
      [CONFIRM_DUE_DATE] = @CONFIRM_DUE_DATE,
      [CONFIRM_ON_DATE] = @CONFIRM_ON_DATE,
      [LASTUPDATEDATE] = @LASTUPDATEDATE
 WHERE  EMP_NO = @EMP_NO ";

            sSQL = sSQL.Replace("@", dbconn.ParamSyntax);
            this.param = new Dictionary<string, object>
                    {
                            {  dbconn.ParamSyntax + "PROBATION_PRD", obj.PROBATION_PRD},
                            {  dbconn.ParamSyntax + "NS_SERVICE", obj.NS_SERVICE},
                            {  dbconn.ParamSyntax + "RETIRE_AGE", obj.RETIRE_AGE},
                            {  dbconn.ParamSyntax + "IC_CHECK_NO", obj.IC_CHECK_NO},
                            {  dbconn.ParamSyntax + "TERMINATION_STATUS", obj.EMPLOYMENT_STATUS},
                            {  dbconn.ParamSyntax + "FCURR_CODE", obj.FCURR_CODE},
                              {  dbconn.ParamSyntax + "LASTUPDATEDATE", obj.LASTUPDATEDATE},
                            {  dbconn.ParamSyntax + "EMP_NO",  obj.EMP_NO}
                    };
            if (obj.CONFIRM_DUE_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_DUE_DATE", obj.CONFIRM_DUE_DATE);
            }

            if (obj.CONFIRM_ON_DATE == default(DateTime))
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "CONFIRM_ON_DATE", obj.CONFIRM_ON_DATE);
            }
            try
            {
                dbconn.ExecuteNonQuery(sSQL, dbconn.dbTrans, param);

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
        }

        /// <summary>
        /// Counts the employee's EMP_CLD rows whose DATE falls in the given calendar year.
        /// </summary>
        public int LoadCountEmpCld(string EmpNo,int Year,DbConnect dbconn)
        {
            int i = 0;
            string sql = @"SELECT COUNT(ID) FROM EMP_CLD WHERE EMP_NO=@EMP_NO AND Year([DATE])= @YEAR";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { 
                   { dbconn.ParamSyntax+"EMP_NO", EmpNo} ,
                    {dbconn.ParamSyntax+ "YEAR", Year}
            };
            try
            {
                // ExecuteScalar writes the COUNT into i by reference. i starts at 0, which is the
                // value returned if nothing is written.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref i, param);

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
            return i;
        }

        /// <summary>
        /// Looks up the family member matched by employee code, IC or passport number, and birth
        /// date. It returns that row's SERIAL_NUM, or 0 when no row matches.
        /// </summary>
        public int LoadFamilyData(FAMILY_OBJ obj,DbConnect dbconn)
        {
            string _sql = "";
            int count = 0;
            DataTable dt = new DataTable();
            _sql = @"SELECT SERIAL_NUM 
 FROM Family WHERE EMP_CODE = @EMP_NO AND IC_PASSPORT_NUM=@IC AND BIRTH_DATE=@BIRTHDATE ";

            _sql = _sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "EMP_NO", obj.EMP_CODE},
                {dbconn.ParamSyntax + "IC",obj.IC_PASSPORT_NUM},
                {dbconn.ParamSyntax + "BIRTHDATE",obj.BIRTH_DATE}
            };
            DataTable _dt = new DataTable();
            try
            {
                dbconn.FillTable(_sql, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                // Only the first row is read, so if several family rows share these three values,
                // the serial number of whichever row the database returns first is used.
                if(dt != null && dt.Rows.Count > 0)
                    count = Convert.ToInt32(dt.Rows[0]["SERIAL_NUM"]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }
            return count;
        }
    }
}
