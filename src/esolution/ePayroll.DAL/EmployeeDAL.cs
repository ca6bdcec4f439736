/*
 * Computes an employee's daily pay rate and runs the employee queries behind payroll reports, pick
 * lists, passport-expiry lists and payslips. GetDailyRate loads the work-code value, pay-group
 * hours, salary progression and work days through other DAL objects. It fills one Computation
 * object with these values and then hands that object to a private formula method chosen by pay
 * type and formula code. Every method works through a DbConnect that the caller supplies. The
 * query methods return a DataTable filled by DbConnect.FillTable or by a stored procedure. Their
 * SQL parameters come from caller dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Lorrerex.eSolution.Class;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {

        #region
        #region OTHER
        #region -- DailyRate --

        /// <summary>
        /// Returns the rounded daily rate for empobj's pay group and period. All lookups share one
        /// DbConnect built from CONN and TRAN, so they run inside the caller's transaction when
        /// there is one. The Computation fields are filled step by step below, and the formula
        /// methods only read what was set before them.
        /// </summary>
        public double GetDailyRate(Employee empobj, string COUNTRY, string PROFILECODE, IDbConnection CONN, IDbTransaction TRAN)
        {
            WorkCode WorkCodeObj = new WorkCode();
            WorkCodeDAL WorkCodeDALObj = new WorkCodeDAL();
            PayGroupMasterDAL PayGroupMasterDALObj = new PayGroupMasterDAL();
            EmployeeProgressionDAL EmployeeProgressionDALObj = new EmployeeProgressionDAL();
            PayGroupTrxDAL PayGroupTrxDALObj = new PayGroupTrxDAL();
            EmployeeDAL EmployeeDALObj = new EmployeeDAL();
            DataTable tbl = new DataTable();
            Computation objCp = new Computation();
            double rvalue = 0;

            DbConnect dbconn = new DbConnect();
            dbconn.dbConn = CONN;
            // A transaction whose Connection is null is treated as finished, so the lookups run on
            // CONN without any transaction.
            if (TRAN.Connection == null) { dbconn.dbTrans = null; } else { dbconn.dbTrans = TRAN; }

            PayGroup PayGroupChkObj = new PayGroup();
            PayGroupChkObj.Period.Year = empobj.Period.Year;



            WorkCodeObj.CODE = empobj.IsCP22A_old;
            WorkCodeObj.YRCODE = PayGroupChkObj.Period.Year;



            tbl = WorkCodeDALObj.LoadValueByCode(WorkCodeObj, dbconn);
            if ((tbl != null) && (tbl.Rows.Count > 0))
            {
                rvalue = (tbl.Rows[0]["VALUE"].ToString() == string.Empty) ? 0 : Convert.ToDouble(tbl.Rows[0]["VALUE"]);
            }


            PayGroupChkObj.Code = empobj.PayGroup.Code;


            PayGroupChkObj.Period.Year = PayGroupChkObj.Period.Year;
            PayGroupChkObj.Period.Value = empobj.Period.Value;

            tbl = PayGroupMasterDALObj.LoadPayGroupMasterByPayGroupAndYear(PayGroupChkObj, dbconn);

            if ((tbl != null) && (tbl.Rows.Count > 0))
            {
                // Pay-group master hours; a blank column becomes 0. The formulas below test for 0
                // and then return 0 instead of dividing by it.
                objCp.HRSWORKPERDAY = tbl.Rows[0]["WORKINGHOURS"].ToString() == string.Empty ? 0 : Convert.ToDouble(tbl.Rows[0]["WORKINGHOURS"].ToString());
                objCp.DAYWORKPERWEEK = tbl.Rows[0]["DAYWORKPERWEEK"].ToString() == string.Empty ? 0 : Convert.ToDouble(tbl.Rows[0]["DAYWORKPERWEEK"].ToString());
                objCp.HRSWORKPERYEAR = tbl.Rows[0]["HOURWORKPERYEAR"].ToString() == string.Empty ? 0 : Convert.ToDouble(tbl.Rows[0]["HOURWORKPERYEAR"].ToString());
            }

            EmployeeProgression empprog = new EmployeeProgression();
            empprog.Employee.No = empobj.No;
            tbl = EmployeeProgressionDALObj.LoadSalaryByEmpNoOrderByPayEffDateAndID(empprog, dbconn);

            // Picks the first progression row, in the order the loader returns them, whose
            // effective month is not later than the period. If no row matches, the empprog salary
            // fields stay as constructed.
            if (tbl.Rows.Count > 0)
            {
                for (int inc = 0; inc < tbl.Rows.Count; inc++)
                {
                    int month = Convert.ToDateTime(tbl.Rows[inc]["PAY_EFFECTIVE_DATE"]).Month;
                    int year = Convert.ToDateTime(tbl.Rows[inc]["PAY_EFFECTIVE_DATE"]).Year;
                    // year is an int and the padded month is a string, so the + concatenates them.
                    // A March 2023 effective date gives "2023" + "03", which becomes 202303 and
                    // compares numerically with a yyyyMM period.
                    int intDateMonth = Convert.ToInt32(year + month.ToString().PadLeft(2, '0'));

                    if (!(Convert.ToInt32(PayGroupChkObj.Period.Value) < intDateMonth))
                    {
                        empprog.Oldsalary = (tbl.Rows[inc]["OLD_SALARY"].ToString() == "") ? 0 : Convert.ToDouble(tbl.Rows[inc]["OLD_SALARY"].ToString().Trim());
                        empprog.Newslary = (tbl.Rows[inc]["NEW_SALARY"].ToString() == "") ? 0 : Convert.ToDouble(tbl.Rows[inc]["NEW_SALARY"].ToString().Trim());
                        empprog.Incrementsalary = (tbl.Rows[inc]["INCREMENT_AMT"].ToString() == "") ? 0 : Convert.ToDouble(tbl.Rows[inc]["INCREMENT_AMT"].ToString().Trim());
                        break;
                    }
                }
            }

            objCp.BASESALARY = empprog.Newslary;
            // FundInitial is read as the number of working months. An empty value defaults to 12,
            // and any other text must parse as a number or Convert throws.
            if (empobj.FundInitial != string.Empty)
            {
                objCp.NWKMONTH = Convert.ToDouble(empobj.FundInitial);
            }
            else
            {
                objCp.NWKMONTH = 12;
            }

            // Work days for the current period: WORK_DAY1 and WORK_DAY2 are the two halves that
            // the working-day-per-month formula adds together.
            tbl = PayGroupTrxDALObj.LoadWorkDayByPayGroupAndPeriod(PayGroupChkObj, dbconn);

            if ((tbl != null) && (tbl.Rows.Count > 0))
            {
                objCp.WORKDAYFHALF = tbl.Rows[0]["WORK_DAY1"].ToString() == string.Empty ? 0 : Convert.ToDouble(tbl.Rows[0]["WORK_DAY1"]);
                objCp.WORKDAYSHALF = tbl.Rows[0]["WORK_DAY2"].ToString() == string.Empty ? 0 : Convert.ToDouble(tbl.Rows[0]["WORK_DAY2"]);
            }// reset period to last by month subtract 1
            DateTime dPeriod = System.Convert.ToDateTime(PayGroupChkObj.Period.Year + "/" + PayGroupChkObj.Period.Month + "/01");
            PayGroupChkObj.Period.Value = (dPeriod.AddMonths(-1).Year.ToString() + dPeriod.AddMonths(-1).Month.ToString("00")).ToString();
            tbl = PayGroupTrxDALObj.LoadWorkDayByPayGroupAndPeriod(PayGroupChkObj, dbconn);

            if ((tbl != null) && (tbl.Rows.Count > 0))
            {
                double lastWorkDayFHalf = tbl.Rows[0]["WORK_DAY1"].ToString() == string.Empty ? 0 : Convert.ToDouble(tbl.Rows[0]["WORK_DAY1"]);
                double lastWorkDaySHalf = tbl.Rows[0]["WORK_DAY2"].ToString() == string.Empty ? 0 : Convert.ToDouble(tbl.Rows[0]["WORK_DAY2"]);
                //return last month working day
                objCp.NLMTHDAY = lastWorkDayFHalf + lastWorkDaySHalf;
            }


            // An empty DailyRateFormula falls back to formula 2. Any other value must parse as
            // Int16 or the call throws.
            objCp.IFORMULA = (empobj.PayGroup.DailyRateFormula != string.Empty) ? Convert.ToInt16(empobj.PayGroup.DailyRateFormula) : 2;

            objCp.PERIOD.Value = PayGroupChkObj.Period.Value;

            objCp.PAY_TYPE = empobj.PayType.Code;

            objCp.PROFILECODE = PROFILECODE;

            PayPara1DAL PayPara1DALObj = new PayPara1DAL();
            // User-defined days are loaded only when the daily-rate or NPL formula code is exactly
            // "12". Otherwise DAYS_PER_USER keeps whatever value Computation starts with.
            if (empobj.PayGroup.DailyRateFormula == "12" || empobj.PayGroup.NplFormula == "12")
            {
                empobj.No = empobj.No;
                empobj.COUNTRY_NAME = COUNTRY;
                objCp.DAYS_PER_USER = PayPara1DALObj.GetUserDefinedDays(empobj, dbconn);
            }


            double dailyRate = 0;

            // The first letter of the pay type picks the method. D means the salary is already a
            // daily amount. S means a monthly salary divided by a formula. H means an hourly rate
            // multiplied by the hours per day, so 8 hours at 10 gives 80. Any other or empty pay
            // type leaves the rate at 0.
            if (objCp.PAY_TYPE.Length > 0 && objCp.PAY_TYPE.Substring(0, 1) == "D")
            {
                dailyRate = objCp.BASESALARY;
            }
            else if (objCp.PAY_TYPE.Length > 0 && objCp.PAY_TYPE.Substring(0, 1) == "S")
            {
                objCp.EFFECTIVEBASESALARY = objCp.BASESALARY;
                // The formula number is padded to two digits before it is compared with the
                // FORMULATYPE codes, so 2 becomes "02". A code that matches no branch leaves
                // dailyRate at 0.
                string strFormula = objCp.IFORMULA.ToString().PadLeft(2, '0');

                if (strFormula == objCp.FORMULATYPE.WORKING_YEAR)
                    dailyRate = CalWorkDayMonthFormulaYear(objCp);
                else if (strFormula == objCp.FORMULATYPE.WORKINGDAY_PER_MTH)
                {
                    // CMTH makes CalWorkDayMonthFormula divide by the current month's two work-day
                    // halves instead of LASTMTHNDAYS.
                    objCp.CMTH = true;
                    dailyRate = CalWorkDayMonthFormula(objCp);
                }
                else if (strFormula == objCp.FORMULATYPE.WORKINGDAY_PER_WEEK)
                    dailyRate = CalWorkDayWeekFormula(objCp);
                else if (strFormula == objCp.FORMULATYPE.DAY14_PER_MTH)
                    dailyRate = CalDay14MonthFormula(objCp);
                else if (strFormula == objCp.FORMULATYPE.DAY24_PER_MTH)
                    dailyRate = CalDay24MonthFormula(objCp);
                else if (strFormula == objCp.FORMULATYPE.DAY16_PER_MTH)
                    dailyRate = CalDay16MonthFormula(objCp);
                else if (strFormula == objCp.FORMULATYPE.DAY30_PER_MTH)
                    dailyRate = CalDay30MonthFormula(objCp);
                else if (strFormula == objCp.FORMULATYPE.DAY26_PER_MTH)
                    dailyRate = CalDay26MonthFormula(objCp);
                else if (strFormula == objCp.FORMULATYPE.DAY22_PER_MTH)
                    dailyRate = CalDay22MonthFormula(objCp);
                else if (strFormula == objCp.FORMULATYPE.CALENDAR_DAY)
                    dailyRate = CalendarDayFormula(objCp);
                else if (strFormula == objCp.FORMULATYPE.WORKING_HRS)
                    dailyRate = WorkingHrsYearFormula(objCp, dbconn);
                else if (strFormula == objCp.FORMULATYPE.USER_DEFINED_DAYS)
                {
                    // Fails early with a message to the user instead of letting
                    // UserDefinedDaysFormula divide by zero.
                    if (objCp.DAYS_PER_USER == 0)
                    {
                        throw new Exception("Month/Days User Defined Days is required. Please set in Global Setup Page.");
                    }
                    dailyRate = UserDefinedDaysFormula(objCp);
                }

            }
            else if (objCp.PAY_TYPE.Length > 0 && objCp.PAY_TYPE.Substring(0, 1) == "H")
                dailyRate = objCp.HRSWORKPERDAY * objCp.BASESALARY;

            // Banker's rounding to iCODE6 decimals: with 2 decimals, 2.125 rounds to 2.12 and
            // 2.135 rounds to 2.14.
            dailyRate = Math.Round(dailyRate, objCp.iCODE6, MidpointRounding.ToEven);

            return dailyRate;


        }


        #endregion
        #region Existing functions for Daily Rate

        /// <summary>
        /// Returns DAILY_HOUR from the first row of the profile-code and day lookup, or 0 when
        /// nothing is found. A DBNull in that column makes Convert throw, and the exception
        /// propagates to the caller.
        /// </summary>
        private double GetHoursWorkPerDay(Computation obj, DbConnect dbconn)
        {
            DataTable dtbl = new DataTable();
            PayparaDayRateDAL DalObj = new PayparaDayRateDAL();
            double dReturn = 0;

            try
            {
                dtbl = DalObj.LoadDataByProfileCodeAndDayDesc(obj, dbconn);
                if ((dtbl != null) && (dtbl.Rows.Count > 0))
                {
                    dReturn = System.Convert.ToDouble(dtbl.Rows[0]["DAILY_HOUR"]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                DalObj = null;
            }

            return dReturn;
        }

        /// <summary>
        /// Annual hourly cost multiplied by the daily hours: 3000 × 8 × 12 / 2496 ≈ 115.38. The
        /// method returns 0 when the salary is not positive or HRSWORKPERYEAR is 0.
        /// </summary>
        private double WorkingHrsYearFormula(Computation obj, DbConnect dbconn)
        {
            double dReturn = 0;
            if (obj.EFFECTIVEBASESALARY > 0 && obj.HRSWORKPERYEAR != 0)
                dReturn = obj.EFFECTIVEBASESALARY * GetHoursWorkPerDay(obj, dbconn) * 12 / obj.HRSWORKPERYEAR;
            else
                dReturn = 0;
            return dReturn;
        }

        /// <summary>
        /// Salary times working months divided by WKDAYVALUE: 3000 × 12 / 312 ≈ 115.38. The method
        /// returns 0 when WKDAYVALUE is 0 or the salary is not positive.
        /// </summary>
        private double CalWorkDayMonthFormulaYear(Computation obj)
        {
            double dReturn = 0;
            if ((obj.WKDAYVALUE != 0) && (obj.EFFECTIVEBASESALARY > 0))
                dReturn = obj.EFFECTIVEBASESALARY * obj.NWKMONTH / obj.WKDAYVALUE;
            return dReturn;
        }

        /// <summary>
        /// Annual salary divided by the working days in 52 weeks: 3000 × 12 / (52 × 5) ≈ 138.46.
        /// The method returns 0 when the salary or DAYWORKPERWEEK is not positive.
        /// </summary>
        private double CalWorkDayWeekFormula(Computation obj)
        {
            double dReturn = 0;
            if (obj.EFFECTIVEBASESALARY > 0 && obj.DAYWORKPERWEEK > 0)
                dReturn = obj.EFFECTIVEBASESALARY * 12 / (52 * obj.DAYWORKPERWEEK);
            else
                dReturn = 0;
            return dReturn;
        }

        /// <summary>
        /// This method and the five below it divide a positive salary by a fixed day count (14, 24,
        /// 16, 30, 26 or 22), so 3000 / 26 ≈ 115.38. A salary of zero or less gives 0.
        /// </summary>
        private double CalDay14MonthFormula(Computation obj)
        {
            double dReturn = 0;
            if (obj.EFFECTIVEBASESALARY > 0)
                dReturn = obj.EFFECTIVEBASESALARY / 14;
            else
                dReturn = 0;
            return dReturn;
        }

        private double CalDay24MonthFormula(Computation obj)
        {
            double dReturn = 0;
            if (obj.EFFECTIVEBASESALARY > 0)
                dReturn = obj.EFFECTIVEBASESALARY / 24;
            else
                dReturn = 0;
            return dReturn;
        }

        private double CalDay16MonthFormula(Computation obj)
        {
            double dReturn = 0;
            if (obj.EFFECTIVEBASESALARY > 0)
                dReturn = obj.EFFECTIVEBASESALARY / 16;
            else
                dReturn = 0;
            return dReturn;
        }

        private double CalDay30MonthFormula(Computation obj)
        {
            double dReturn = 0;
            if (obj.EFFECTIVEBASESALARY > 0)
                dReturn = obj.EFFECTIVEBASESALARY / 30;
            else
                dReturn = 0;
            return dReturn;
        }

        private double CalDay26MonthFormula(Computation obj)
        {
            double dReturn = 0;
            if (obj.EFFECTIVEBASESALARY > 0)
                dReturn = obj.EFFECTIVEBASESALARY / 26;
            else
                dReturn = 0;
            return dReturn;
        }

        private double CalDay22MonthFormula(Computation obj)
        {
            double dReturn = 0;
            if (obj.EFFECTIVEBASESALARY > 0)
                dReturn = obj.EFFECTIVEBASESALARY / 22;
            else
                dReturn = 0;
            return dReturn;
        }

        /// <summary>
        /// With CMTH set, the divisor is WORK_DAY1 + WORK_DAY2, so 3000 / (13 + 13) ≈ 115.38. A
        /// zero sum leaves the result at 0. Without CMTH the divisor is LASTMTHNDAYS, which must be
        /// positive.
        /// </summary>
        private double CalWorkDayMonthFormula(Computation obj)
        {
            double dReturn = 0;
            if (obj.EFFECTIVEBASESALARY > 0)
            {
                if (obj.CMTH)
                {
                    if ((obj.WORKDAYFHALF + obj.WORKDAYSHALF == 0)) { }
                    else
                        dReturn = obj.EFFECTIVEBASESALARY / (obj.WORKDAYFHALF + obj.WORKDAYSHALF);
                }
                else
                {
                    if ((obj.LASTMTHNDAYS > 0))
                        dReturn = obj.EFFECTIVEBASESALARY / obj.LASTMTHNDAYS;
                }
            }
            else
                dReturn = 0;
            return dReturn;
        }

        private double CalendarDayFormula(Computation obj)
        {
            int iDays = 0;
            double dReturn = 0;

            try
            {
                // PERIOD.Value must start with yyyyMM. "202402" gives 29 days, and 3000 / 29 ≈
                // 103.45. A short or non-numeric value is rethrown as a new Exception that carries
                // the parse message.
                iDays = DateTime.DaysInMonth(int.Parse(obj.PERIOD.Value.Substring(0, 4)), int.Parse(obj.PERIOD.Value.Substring(4, 2)));
            }
            catch (Exception e)
            {
                throw new Exception("PERIOD variable data error. Computations.cs(ln:9887). " + e.Message);
            }

            if ((obj.EFFECTIVEBASESALARY > 0) && (iDays > 0))
                dReturn = obj.EFFECTIVEBASESALARY / iDays;
            else
                dReturn = 0;

            return dReturn;
        }

        /// <summary>
        /// Divides by DAYS_PER_USER without checking it. GetDailyRate throws before calling this
        /// method when that value is 0.
        /// </summary>
        private double UserDefinedDaysFormula(Computation obj)
        {
            double dReturn = 0;
            if (obj.EFFECTIVEBASESALARY > 0)
                dReturn = obj.EFFECTIVEBASESALARY / obj.DAYS_PER_USER;
            else
                dReturn = 0;
            return dReturn;
        }
        #endregion
        #region Payroll Reporting Hiring and Termination

        public DataTable GetHiredEmp(DbConnect dbconn, Dictionary<string, object> param, string tableName = null)
        {
            // Dates use style 103 (dd/mm/yyyy) and are split into single characters that skip the
            // slashes at positions 3 and 6. For 05/03/1990, DOB7..DOB0 are 0,5,0,3,1,9,9,0. SEX M
            // maps to 'L' and every other value, NULL included, maps to 'P'. Three race codes map
            // to two-digit numbers, six pass through unchanged, and any unlisted code gives NULL.
            string sql = @"SELECT '' AS Id, ROW_NUMBER() OVER (ORDER BY E.EMP_NAME) AS [RowNo], E.EMP_NAME, E.OLD_IC,
CASE
    WHEN ((NEW_IC IS NOT NULL AND NEW_IC <> '')) THEN RTRIM(NEW_IC)
    WHEN ((OLD_IC IS NOT NULL AND OLD_IC <> '') AND (NEW_IC IS NULL OR NEW_IC = '')) THEN RTRIM(OLD_IC)
    ELSE ''
END AS IC,

CASE
    WHEN ((NEW_IC IS NOT NULL AND NEW_IC <> '')) THEN 'B'
    WHEN ((OLD_IC IS NOT NULL AND OLD_IC <> '') AND (NEW_IC IS NULL OR NEW_IC = '')) THEN 'L'
    ELSE ''
END AS ICStatus,

E.DOB,

SUBSTRING(CONVERT(VARCHAR(10), E.DOB, 103), 1, 1) AS DOB7,
SUBSTRING(CONVERT(VARCHAR(10), E.DOB, 103), 2, 1) AS DOB6,
SUBSTRING(CONVERT(VARCHAR(10), E.DOB, 103), 4, 1) AS DOB5,
SUBSTRING(CONVERT(VARCHAR(10), E.DOB, 103), 5, 1) AS DOB4,
SUBSTRING(CONVERT(VARCHAR(10), E.DOB, 103), 7, 1) AS DOB3,
SUBSTRING(CONVERT(VARCHAR(10), E.DOB, 103), 8, 1) AS DOB2,
SUBSTRING(CONVERT(VARCHAR(10), E.DOB, 103), 9, 1) AS DOB1,
SUBSTRING(CONVERT(VARCHAR(10), E.DOB, 103), 10, 1) AS DOB0,
E.SOCSO_AC_NO,
CASE WHEN E.SEX = 'M' THEN 'L' ELSE 'P' END AS 'SEX',
E.RACE_CODE,
CASE
WHEN RACE_CODE = 'MALA' THEN '01'
WHEN RACE_CODE = 'CHIN' THEN '02'
WHEN RACE_CODE = 'INDI' THEN '03'
WHEN RACE_CODE = 'NEP' THEN 'NEP'
WHEN RACE_CODE = 'BANG' THEN 'BANG'
WHEN RACE_CODE = 'IBAN' THEN 'IBAN'
WHEN RACE_CODE = 'INDA' THEN 'INDA'
WHEN RACE_CODE = 'NONE' THEN 'NONE'
WHEN RACE_CODE = 'NPL' THEN 'NPL'
END AS RACE_CODE_DESC,
E.HIRED_DATE,
SUBSTRING(CONVERT(VARCHAR(10), E.HIRED_DATE, 103), 1, 1) AS HIRED_DATE7,
SUBSTRING(CONVERT(VARCHAR(10), E.HIRED_DATE, 103), 2, 1) AS HIRED_DATE6,
SUBSTRING(CONVERT(VARCHAR(10), E.HIRED_DATE, 103), 4, 1) AS HIRED_DATE5,
SUBSTRING(CONVERT(VARCHAR(10), E.HIRED_DATE, 103), 5, 1) AS HIRED_DATE4,
SUBSTRING(CONVERT(VARCHAR(10), E.HIRED_DATE, 103), 7, 1) AS HIRED_DATE3,
SUBSTRING(CONVERT(VARCHAR(10), E.HIRED_DATE, 103), 8, 1) AS HIRED_DATE2,
SUBSTRING(CONVERT(VARCHAR(10), E.HIRED_DATE, 103), 9, 1) AS HIRED_DATE1,
SUBSTRING(CONVERT(VARCHAR(10), E.HIRED_DATE, 103), 10, 1) AS HIRED_DATE0,
E.TERMINATION_DATE, E.OCCUPATION_CODE FROM dbo.EMPLOYEE AS E WHERE E.HIRED_DATE BETWEEN @Start AND @End";

            DataTable dtbl = new DataTable(tableName);
            dbconn.FillTable(sql, false, ref dtbl, param);
            return dtbl;
        }

        public DataTable GetTerminateEmp(DbConnect dbconn, Dictionary<string, object> param, string tableName = null)
        {
            string sql = string.Empty;
            // param must contain COMPANYCODE or the indexer throws. An empty value selects
            // terminations across all companies, and any other value adds a COMPANYCODE filter.
            if (string.IsNullOrEmpty(param["COMPANYCODE"].ToString()))
            {
                sql = @"SELECT '' AS Id, ROW_NUMBER() OVER (ORDER BY E.EMP_NAME) AS [RowNo], E.EMP_NAME, E.OLD_IC, E.NEW_IC, E.DOB, E.SOCSO_AC_NO,
CASE WHEN E.SEX = 'M' THEN 'L' ELSE 'P' END AS 'SEX',
E.RACE_CODE, E.HIRED_DATE, E.TERMINATION_DATE, E.OCCUPATION_CODE FROM dbo.EMPLOYEE AS E WHERE E.TERMINATION_DATE BETWEEN @Start AND @End";
            }
            else
            {
                sql = @"SELECT '' AS Id, ROW_NUMBER() OVER (ORDER BY E.EMP_NAME) AS [RowNo], E.EMP_NAME, E.OLD_IC, E.NEW_IC, E.DOB, E.SOCSO_AC_NO,
CASE WHEN E.SEX = 'M' THEN 'L' ELSE 'P' END AS 'SEX',
E.RACE_CODE, E.HIRED_DATE, E.TERMINATION_DATE, E.OCCUPATION_CODE FROM dbo.EMPLOYEE AS E WHERE E.TERMINATION_DATE BETWEEN @Start AND @End AND COMPANYCODE = @COMPANYCODE";
            }

            DataTable dtbl = new DataTable(tableName);
            dbconn.FillTable(sql, false, ref dtbl, param);
            return dtbl;
        }
        #endregion

        #region ApplyLeave - Employee pull down

        /// <summary>
        /// Employee pick list with trimmed text columns and NULLs replaced by ''. param may be
        /// null, and in that case the rows are not sorted.
        /// </summary>
        public DataTable GetEmp(DbConnect dbconn, Dictionary<string, object> param = null, string tableName = null)
        {
            string sSql = @"SET NOCOUNT ON;

SELECT '' AS Id, RTRIM(EMP_NO) AS EMP_NO, RTRIM(EMP_NAME) AS EMP_NAME, ISNULL(RTRIM(NEW_IC), '') AS NEW_IC, ISNULL(RTRIM(OLD_IC), '') AS OLD_IC, ISNULL(RTRIM(SOCSO_AC_NO), '') AS SOCSO_AC_NO, HIRED_DATE, TERMINATION_DATE, ISNULL(dbo.EMPLOYEE.SEX, '') AS SEX, ISNULL(dbo.EMPLOYEE.MARITAL_STATUS, '') AS MARITAL_STATUS FROM dbo.EMPLOYEE " + "\n\n";
            // SortBy is inserted as raw SQL only when it has nothing but word characters, spaces,
            // commas, dots and brackets. "EMP_NAME DESC, EMP_NO" is used. A value containing ';'
            // or a quote is ignored, and the list is left unsorted.
            if (param != null && param.Keys.Contains("SortBy") && !string.IsNullOrEmpty(param["SortBy"].ToString()) && Regex.IsMatch(param["SortBy"].ToString(), @"^[\w\s,\.\[\]]+$"))
                sSql = sSql + " ORDER BY " + param["SortBy"].ToString() + "; \n\n";
            sSql = sSql + @" SET NOCOUNT OFF;";

            DataTable dtbl = new DataTable(tableName);
            dbconn.FillTable(sSql, false, ref dtbl, param);
            return dtbl;
        }
        #endregion

        #region PassPort Expiration List for Global Setting

        public DataTable GetEmpByCompanyCodeForLoginYear(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sSql = @"SET NOCOUNT ON;

SELECT RTRIM(EMPLOYEE.EMP_NO) AS EMP_NO, RTRIM(EMPLOYEE.EMP_NAME) AS EMP_NAME, ISNULL(RTRIM(EMPLOYEE.NEW_IC), '') AS NEW_IC, ISNULL(RTRIM(EMPLOYEE.OLD_IC), '') AS OLD_IC, ISNULL(RTRIM(EMPLOYEE.SOCSO_AC_NO), '') AS SOCSO_AC_NO, HIRED_DATE, TERMINATION_DATE, ISNULL(dbo.EMPLOYEE.SEX, '') AS SEX, ISNULL(dbo.EMPLOYEE.MARITAL_STATUS, '') AS MARITAL_STATUS, ISNULL(RTRIM(dbo.EMPLOYEE.PASSPORT_NO), '') AS PASSPORT_NO, EMP_PASS_EXPIRY, PASSPORT_EXPIRE_DATE,
EMP_PAYITEM_MY.IMMIGRATION_ARRIVAL_DATE AS ARRIVAL_DATE, ISNULL(RTRIM(EMP_PAYITEM_MY.FOMEMA_AC_NO), '') AS FOMEMA_NO FROM dbo.EMPLOYEE
INNER JOIN dbo.EMP_PAYITEM_MY ON EMPLOYEE.EMP_NO = EMP_PAYITEM_MY.EMP_NO
WHERE ((dbo.EMPLOYEE.LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate) OR (dbo.EMPLOYEE.LAST_PAYMENT_DATE IS NULL OR dbo.EMPLOYEE.LAST_PAYMENT_DATE = '1900-01-01') OR (@Year <YEAR(dbo.EMPLOYEE.LAST_PAYMENT_DATE))) AND
COMPANYCODE = @COMPANYCODE;

SET NOCOUNT OFF;";
            DataTable dtbl = new DataTable();
            dbconn.FillTable(sSql, false, ref dtbl, param);
            return dtbl;
        }

        public DataTable GetByCompanyCodeAndEmpPassExpiry(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sSql = @"SET NOCOUNT ON;

SELECT RTRIM(EMP_NO) AS EMP_NO, RTRIM(EMP_NAME) AS EMP_NAME, ISNULL(RTRIM(NEW_IC), '') AS NEW_IC, ISNULL(RTRIM(OLD_IC), '') AS OLD_IC, ISNULL(RTRIM(SOCSO_AC_NO), '') AS SOCSO_AC_NO, HIRED_DATE, TERMINATION_DATE, ISNULL(dbo.EMPLOYEE.SEX, '') AS SEX, ISNULL(dbo.EMPLOYEE.MARITAL_STATUS, '') AS MARITAL_STATUS, ISNULL(RTRIM(dbo.EMPLOYEE.PASSPORT_NO), '') AS PASSPORT_NO, EMP_PASS_EXPIRY, PASSPORT_EXPIRE_DATE FROM dbo.EMPLOYEE
WHERE ((dbo.EMPLOYEE.LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate) OR (dbo.EMPLOYEE.LAST_PAYMENT_DATE IS NULL OR dbo.EMPLOYEE.LAST_PAYMENT_DATE = '1900-01-01') OR (@Year <YEAR(dbo.EMPLOYEE.LAST_PAYMENT_DATE))) AND
COMPANYCODE = @COMPANYCODE AND dbo.EMPLOYEE.EMP_PASS_EXPIRY BETWEEN @FromDate AND @ToDate;

SET NOCOUNT OFF;";
            DataTable dtbl = new DataTable();
            dbconn.FillTable(sSql, false, ref dtbl, param);
            return dtbl;
        }
        #endregion

        public DataTable GetHideWageEmp(DbConnect dbconn, Dictionary<string, object> param, string tableName = null)
        {
            // param["WQuery"] is added as SQL text right after EMP_NO <> '', so it must be a
            // complete fragment that begins with a connector such as AND, or be empty.
            string sSql = @"SELECT EMP_NO FROM dbo.EMPLOYEE WHERE EMP_NO <> '' " + param["WQuery"].ToString() + "--AND\n" +
   "--((LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate) OR (LAST_PAYMENT_DATE IS NULL OR LAST_PAYMENT_DATE = '1900-01-01') OR (@Year <YEAR(LAST_PAYMENT_DATE)))";
            DataTable dtbl = new DataTable(tableName);
            dbconn.FillTable(sSql, false, ref dtbl, param);
            return dtbl;
        }

        /// <summary>
        /// Builds parameters with the connection's prefix, runs PAYSLIP_CHECK_GROUP_ALW, and
        /// returns the table that the procedure fills.
        /// </summary>
        public DataTable CheckGroupAlw(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn)
        {
            DataTable rDt;
            rDt = new DataTable();
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMPCODE",reportUtil.EmpNo},
                {dbconn.ParamSyntax + "PERIOD",period.Value},
                {dbconn.ParamSyntax + "CYCLE",cycle.sCycle},
                {dbconn.ParamSyntax + "HideWage",query.WageQuery},
            };
            bool bRent = dbconn.ExecuteStoredProcedure("PAYSLIP_CHECK_GROUP_ALW", rDt, param);
            return rDt;
        }

        /// <summary>
        /// Passes the payslip options for one employee code, period and cycle to PAYSLIP_EMPLOYEE
        /// and returns the filled table. Each key gets the prefix from dbconn.ParamSyntax.
        /// </summary>
        public DataTable loadPayslipEMP(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn)
        {
            DataTable rDt;
            rDt = new DataTable();
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMPCODE",reportUtil.EmpNo},
                {dbconn.ParamSyntax + "PERIOD",period.Value},
                {dbconn.ParamSyntax + "CYCLE",cycle.sCycle},
                { dbconn.ParamSyntax + "CYC_DESC",cycle.Name},
                { dbconn.ParamSyntax + "G_MESSAGE",reportUtil.PrintGlobalMessage},
                { dbconn.ParamSyntax + "ORDERBY",reportUtil.OrderBy},
                { dbconn.ParamSyntax + "HideWage",query.WageQuery},
                { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt},
                { dbconn.ParamSyntax + "COMPANY",reportUtil.Company},
                { dbconn.ParamSyntax + "PayCycle",reportUtil.EPayCycle},
                { dbconn.ParamSyntax + "PRINTZEROPAY",reportUtil.PrintZeroPayEmployee.ToString().ToUpper()},
            };
            bool bRent = dbconn.ExecuteStoredProcedure("PAYSLIP_EMPLOYEE", rDt, param);
            return rDt;
        }

        #endregion
        #endregion
    }
}
