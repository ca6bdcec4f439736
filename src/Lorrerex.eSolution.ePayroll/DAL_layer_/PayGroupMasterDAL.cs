/*
 * Reads pay group settings and public holidays, and builds a year's PayGroupMaster rows from the
 * previous year. Every method writes its SQL with @ markers, puts values in param under
 * dbconn.ParamSyntax-prefixed keys, rewrites @ to that prefix, runs with dbconn.dbTrans and clears
 * param in finally. LoadCodeNotInList, InitializePayGroupMaster and GetPayGroupSettingByPeriod
 * also raise a non-empty dbconn.ErrMsg as an exception. Year filters come from different sources:
 * Period.Year, Period.IniYear or a string passed in by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PayGroupMasterDAL
    {
        #region Private Field
        /// <summary>
        /// Shared parameter set, assigned at the start of each call and set to null in finally.
        /// </summary>
        private Dictionary<string, object> param;
        #endregion

        #region Public
        /// <summary>
        /// Table name exposed to callers. The queries below write their table names out directly.
        /// </summary>
        public const string tablename = "PayGroupMaster";
        #endregion

        #region Constructor
        public PayGroupMasterDAL()
        {
        }
        #endregion
        #region Public Method
        public DataTable LoadCodeNotInList(List<PayGroup> paygroups, DbConnect dbconn)
        {
            string strSQL = "select DISTINCT PayGroup  from PayGroupMaster {Condition}";
            DataTable dt = new DataTable();
            string strCondition = "where ";

            this.param = new Dictionary<string, object>();

            try
            {
                for (int i = 0; i < paygroups.Count; i++)
                {
                    strCondition += "PayGroup!=@PayGroup" + i;
                    if (paygroups.Count != i + 1)
                    {
                        strCondition += " AND ";
                    }
                    this.param.Add(dbconn.ParamSyntax + "PayGroup" + i, paygroups[i].Code);
                }
                // An empty list leaves the condition as just "where ". That is dropped, so every
                // distinct code comes back.
                if (strCondition != "where ")
                {
                    strSQL = strSQL.Replace("{Condition}", strCondition);
                }
                else
                {
                    strSQL = strSQL.Replace("{Condition}", "");
                }
                strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns all columns for one pay group in the year taken from paygroup.Period.Year.
        /// </summary>
        public DataTable LoadPayGroupMasterByPayGroupAndYear(PayGroup paygroup, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "PAYGROUP", paygroup.Code},
                {dbconn.ParamSyntax + "YEAR",paygroup.Period.Year }
            };

            string strSQL = "SELECT * FROM PayGroupMaster WHERE PAYGROUP=@PAYGROUP AND [YEAR]=@YEAR";

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dt, param);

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
        /// Returns all pay group rows for period.IniYear. LoadPayGroupByYear differs: it filters on
        /// period.Year and returns only the PAYGROUP column.
        /// </summary>
        public DataTable GetPayGroupByYear(Period period, DbConnect dbconn)
        {

            DataTable dt = new DataTable();
            string strSQL = "SELECT * FROM PAYGROUPMASTER WHERE YEAR=@YEAR";

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "Year", period.IniYear}
            };

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dt, param);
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


        public DataTable LoadPayGroupByYear(Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSQL = "SELECT PAYGROUP FROM PAYGROUPMASTER WHERE YEAR=@YEAR";

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "YEAR", period.Year}
            };

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dt, param);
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
        /// Rebuilds the PayGroupMaster rows of period.IniYear as copies of the previous year. Rows
        /// already present for that year are deleted. Each row of the year before is inserted with
        /// Year plus 1, and with StartDate and EndDate moved forward one year. The method returns
        /// how many rows the target year now has.
        /// </summary>
        public int InitializePayGroupMaster(Period period, DbConnect dbconn)
        {
            int result = 0;
            
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "Year", period.IniYear}
            };

            // If the previous year has 4 groups, the result is 4. If it has none, the target year
            // is left empty and 0 comes back. Edits made to the target year's rows are lost
            // whenever this runs again. SET NOCOUNT ON stops the DELETE and INSERT from reporting
            // row counts, so the closing SELECT COUNT is the only result set the batch returns.
            string strSQL = @"
 BEGIN 
 SET NOCOUNT ON;
 BEGIN 
 DELETE FROM PayGroupMaster WHERE [YEAR]=@Year;
 INSERT INTO PayGroupMaster ([PayGroup],[Year],StartDate,EndDate,NPLFormula,DailyRateFormula,OTFormula,DayWorkPerWeek,
 HourWorkPerYear,AlternateWeekSame,AdvancedSetting,WeekSetting,CustomDays,WorkingHours,TotalWeek,TotalDay)
 SELECT  PayGroup,
 [Year] + 1 AS [Year], 
 DATEADD(year,1,StartDate) AS StartDate,
 DATEADD(year,1,EndDate) AS EndDate,
 NPLFormula,
 DailyRateFormula,
 OTFormula,
 DayWorkPerWeek,
 HourWorkPerYear,
 AlternateWeekSame,
 AdvancedSetting,
 WeekSetting,
 CustomDays,
 WorkingHours,
 TotalWeek,
 TotalDay 
 FROM  PayGroupMaster
 WHERE [Year] = @Year - 1 
 END;
 SELECT COUNT(*) AS[ROWCOUNT] FROM PayGroupMaster WHERE [YEAR]=@Year
 END;";

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            try
            {
                // The returned count is written into result by ref, so result stays 0 if the call
                // assigns nothing.
                dbconn.ExecuteScalar(strSQL, dbconn.dbTrans, ref result, param);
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
        /// Runs the same query as LoadPayGroupMasterByPayGroupAndYear, but the pay group code and
        /// year are passed in as strings.
        /// </summary>
        public DataTable GetPayGroupMasterDB(string PayGroupCode, string Year, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "PAYGROUP", PayGroupCode},
                {dbconn.ParamSyntax + "YEAR", Year}
            };

            string strSQL = @"SELECT * FROM PayGroupMaster WHERE PAYGROUP=@PAYGROUP AND [YEAR]=@YEAR";

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dt, param);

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
        /// Returns only the ADVANCEDSETTING column for one pay group and year.
        /// </summary>
        public DataTable GetPublicHolidayApplyToCalender(string PayGroup, string Year, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "PAYGROUP", PayGroup},
                {dbconn.ParamSyntax + "YEAR", Year}
            };

            string strSQL = @"SELECT ADVANCEDSETTING FROM PayGroupMaster WHERE PAYGROUP=@PAYGROUP AND [YEAR]=@YEAR";

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dt, param);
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
        /// Returns public holidays whose FINPERIOD equals Year and whose state equals State. ISNULL
        /// maps a null STATE to an empty string, so an empty State matches rows with a null or
        /// empty STATE. PUBLIC is bracketed because it is a reserved word in T-SQL.
        /// </summary>
        public DataTable GetPublicHoliday(string State, string Year, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "FINPERIOD", Year},
                {dbconn.ParamSyntax + "STATE", State}
            };

            string strSQL = @"SELECT * FROM [PUBLIC] WHERE FINPERIOD=@FINPERIOD AND ISNULL([STATE],'')=@STATE";

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, ref dt, param);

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
        /// Reads from PGRP_TRX rather than PayGroupMaster. It returns PAY_GROUP, START_DATE,
        /// MID_DATE and END_DATE for every pay group row of one payroll period.
        /// </summary>
        public DataTable GetPayGroupSettingByPeriod(string Period, DbConnect dbconn)
        {
            string strSQL = "SELECT PAY_GROUP, MID_DATE, END_DATE,[START_DATE] FROM PGRP_TRX WHERE PERIOD=@PERIOD ";
            DataTable dt = new DataTable();
            
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "PERIOD", Period}
            };

            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, param);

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

        #endregion
    }
}
