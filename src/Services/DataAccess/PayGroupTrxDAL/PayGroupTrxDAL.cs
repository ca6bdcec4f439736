/*
 * Reads and writes pay group period rows in the PGRP_TRX table, each tied to a pay group code, a
 * year and a period, and for the update methods also a week number. Rows carry start, mid and end
 * dates plus work-day counts. Each method builds SQL with '@' placeholders, swaps every '@' for
 * dbconn.ParamSyntax and fills the shared param dictionary with keys carrying the same prefix. It
 * then runs the statement through dbconn, turns a non-empty dbconn.ErrMsg into an exception and
 * sets param back to null in finally. Update methods store DateTime.MinValue as NULL, and
 * GetPayGroupDatebyPaygroupandPeriod reads NULL back as DateTime.MinValue, so both sides treat an
 * unset date the same way.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
	public class PayGroupTrxDAL
	{
		#region "Variables"

		#region "Query"
        /// <summary>
        /// Only LoadPeriodByYears builds its SQL from this constant; the other queries name
        /// PGRP_TRX directly, so renaming the table means changing both.
        /// </summary>
        public const string tablename = "PGRP_TRX";
		/// <summary>
		/// Each method replaces this field with a new dictionary, hands it to dbconn and nulls it
		/// in finally, so it carries nothing between calls. Because it is one instance field, calls
		/// on the same instance must not overlap, or one call would overwrite another's parameters.
		/// </summary>
		private Dictionary<string, object> param;
		#endregion

		#endregion

		#region "Functions"
                #region "LoadPeriod"
        public DataTable LoadPeriodByYears(List<Period> periods, DbConnect dbconn)
        {
            string strSql = "select distinct(PERIOD) PERIOD from " + tablename + " where {Condition} ";
            string strCondition = "";
            DataTable dtb = new DataTable();

            param = new Dictionary<string, object>();
            try
            {
                for (int i = 0; i < periods.Count; i++)
                {
                    strCondition += "left(PERIOD,4)=@Year" + i;
                    // Appends " OR " after every term except the last. For a count of 3,
                    // separators follow i = 0 and i = 1 only.
                    if (periods.Count!=i+1)
                    {
                        strCondition += " OR ";
                    }
                    // The key gets the ParamSyntax prefix now, while the SQL text still holds '@'.
                    // The Replace below brings the text placeholders to the same prefix so keys
                    // and placeholders match.
                    param.Add(dbconn.ParamSyntax + "Year" + i, periods[i].Year);
                }

                strSql = strSql.Replace("{Condition}", strCondition);

                // This must run after the condition is inserted, so that the generated @YearN
                // placeholders are converted along with the rest.
                strSql = strSql.Replace("@", dbconn.ParamSyntax);

                dbconn.FillTable(strSql, dbconn.dbTrans, dtb, param);
                // A non-empty trimmed dbconn.ErrMsg after the call is treated as failure and
                // raised as an exception carrying that text. The same check follows every dbconn
                // call in this class.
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
                // Runs whether the query succeeded or threw, so no parameter set stays on the
                // instance.
                param = null;
            }

            return dtb;
        }
        #endregion
        #region "OpenTablePeriodProfile"
        /// <summary>
        /// Lists the distinct periods of a single year in ascending PERIOD order. Like
        /// LoadPeriodByYears it matches on the first four characters of PERIOD, but it uses one
        /// fixed parameter and sorts the result.
        /// </summary>
        public DataTable OpenTablePeriodProfile(Period period, DbConnect dbconn)
        {
            string strSql;
            DataTable dtb = new DataTable();

            strSql = "select distinct(PERIOD) PERIOD from PGRP_TRX where left(PERIOD,4)=@year order by PERIOD";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> { { dbconn.ParamSyntax + "year", period.Year } };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dtb, param);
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

            return dtb;
        }
        #endregion

        #region "LoadByPeriodAndPayGroup"

        /// <summary>
        /// Returns start date, end date and period for the pay group's rows from the employee's
        /// start year onward, ordered by PERIOD. paygroup.Employee must be set, because the YEAR
        /// lower bound is read from Employee.StartYear.Year.
        /// </summary>
        public DataTable LoadByPeriodAndPayGroup(PayGroup paygroup, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            string strSql = "SELECT  [START_DATE], [END_DATE],PERIOD FROM PGRP_TRX " +
                            "WHERE PAY_GROUP=@PAY_GROUP AND YEAR >= @YEAR ORDER BY PERIOD";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code }, 
                { dbconn.ParamSyntax + "YEAR", paygroup.Employee.StartYear.Year} 
            };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dtb, param);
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
            return dtb;
        }
        #endregion


        #region "GetStartDate"
        /// <summary>
        /// Returns the start, mid and end dates stored for one pay group and period, keyed by Code
        /// and Period.sPeriod. It returns every matching row, whereas the ref overload below and
        /// GetPayGroupDatebyPaygroupandPeriod read only one.
        /// </summary>
        public DataTable GetStartDate(PayGroup paygroup, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            string strSql = "SELECT START_DATE,MID_DATE,END_DATE FROM PGRP_TRX " +
                            "WHERE PAY_GROUP=@PAY_GROUP AND PERIOD = @PERIOD";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code }, 
                { dbconn.ParamSyntax + "PERIOD", paygroup.Period.sPeriod } 
            };

            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dtb, param);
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
            return dtb;
        }

        #endregion

        #region "DeletePGRP_TRXByYearAndPayGroup"

        /// <summary>
        /// Removes all of the pay group's rows for the year in paygroup.Period.IniYear, the same
        /// year field Insert writes. The method only ever returns true; a failure leaves through
        /// the rethrown exception instead.
        /// </summary>
        public bool DeletePGRP_TRXByYearAndPayGroup(PayGroup paygroup, DbConnect dbconn)
        {
            bool flag = true;

            string strSql = "DELETE FROM PGRP_TRX WHERE PAY_GROUP=@PAY_GROUP AND YEAR=@YEAR;";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code }, 
                { dbconn.ParamSyntax + "YEAR", paygroup.Period.IniYear} 
            };

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                flag = false;
                throw ex;
            }
            finally
            {
                param = null;
            }

            return flag;
        }

        #endregion

        #region "Insert"
        /// <summary>
        /// Adds one row built from the pay group's current period, dates and day counts. YEAR comes
        /// from Period.IniYear and PERIOD from Period.sPeriod. Unlike the update methods, dates are
        /// sent as they are, so an unset date goes out as DateTime.MinValue rather than NULL.
        /// </summary>
        public void Insert(PayGroup paygroup, DbConnect dbconn)
        {
            string strSql = "INSERT INTO PGRP_TRX\r\n " +
            " ([PAY_GROUP]\r\n " +
            ",[YEAR]\r\n " +
            ",[PERIOD]\r\n " +
            ",[START_DATE]\r\n " +
            ",[MID_DATE]\r\n " +
            ",[END_DATE]\r\n " +
            ",[WORK_DAY1]\r\n " +
            ",[WORK_DAY2]\r\n " +
            ",[TOTAL]\r\n " +
            ",[WEEKNUMBER])\r\n " +
            "VALUES(@PAY_GROUP,@YEAR,@PERIOD,@START_DATE,@MID_DATE,@END_DATE,@WORK_DAY1,@WORK_DAY2,@TOTAL,@WEEKNUMBER)";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code },
                { dbconn.ParamSyntax + "YEAR", paygroup.Period.IniYear},
                { dbconn.ParamSyntax + "PERIOD",paygroup.Period.sPeriod},
                { dbconn.ParamSyntax + "START_DATE",paygroup.StartDate},
                { dbconn.ParamSyntax + "MID_DATE",paygroup.MidDate},
                { dbconn.ParamSyntax + "END_DATE",paygroup.EndDate},
                { dbconn.ParamSyntax + "WORK_DAY1",paygroup.WorkDay1},
                { dbconn.ParamSyntax + "WORK_DAY2",paygroup.WorkDay2},
                { dbconn.ParamSyntax + "TOTAL",paygroup.TotalDay},
                { dbconn.ParamSyntax + "WEEKNUMBER",paygroup.Weeknumber}
            };
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        #endregion

        #region "LoadAllDataByPayGroupAndYear"
        /// <summary>
        /// Loads a year's rows for one pay group and returns a reader over the filled in-memory
        /// table, so iterating it does not keep the query itself open. The YEAR filter uses
        /// Period.Year, while Insert and the delete method use Period.IniYear.
        /// </summary>
        public IDataReader LoadAllDataByPayGroupAndYear(PayGroup paygroup, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            // The CASE expressions turn the sentinel date literal and zero work-day counts into
            // NULL, so callers see unset values as DBNull. TOTAL and WEEKNUMBER are returned
            // unchanged.
            string strSql = "SELECT PAY_GROUP,YEAR,PERIOD,WEEKNUMBER, " +
                "CASE WHEN [START_DATE] = '1900-01-01' THEN NULL ELSE [START_DATE] END [START_DATE], " +
                "CASE WHEN [MID_DATE] = '1900-01-01' THEN NULL ELSE [MID_DATE] END [MID_DATE], " +
                "CASE WHEN [END_DATE] = '1900-01-01' THEN NULL ELSE [END_DATE] END [END_DATE], " +
                "CASE WHEN [WORK_DAY1] = 0 THEN NULL ELSE [WORK_DAY1] END [WORK_DAY1], " +
                "CASE WHEN [WORK_DAY2] = 0 THEN NULL ELSE [WORK_DAY2] END [WORK_DAY2], " +
                "TOTAL " +
                "FROM PGRP_TRX WHERE YEAR=@YEAR AND PAY_GROUP=@PAY_GROUP";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            {
                { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code },
                { dbconn.ParamSyntax + "YEAR", paygroup.Period.Year},
            };
            try
            {
                // This call passes the table by ref, a different FillTable overload from the other
                // queries in this class. The reader is built from whatever dtb refers to
                // afterward.
                dbconn.FillTable(strSql, dbconn.dbTrans, ref dtb, param);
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

            return dtb.CreateDataReader();
        }
        #endregion

        #region "UpdatePayGroupWeekly"
        /// <summary>
        /// Rewrites START_DATE and END_DATE of the rows matching week number, pay group code and
        /// Period.sPeriod. MID_DATE is left as stored; UpdatePayGroupWeekly2 is the variant that
        /// also writes it.
        /// </summary>
        public void UpdatePayGroupWeekly(PayGroup paygroup, DbConnect dbconn)
        {
            string strSql = "UPDATE PGRP_TRX\r\n" +
                " SET START_DATE = @START_DATE,\r\n" +
                " END_DATE = @END_DATE \r\n" +
                " WHERE WEEKNUMBER = @WEEKNUMBER \r\n" +
                " AND PAY_GROUP = @PAY_GROUP \r\n" +
                " AND PERIOD = @PERIOD";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            {
                { dbconn.ParamSyntax + "WEEKNUMBER", paygroup.Weeknumber },
                { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code},
                { dbconn.ParamSyntax + "PERIOD",paygroup.Period.sPeriod},
            };
            // DateTime.MinValue marks an unset date and is stored as NULL.
            // GetPayGroupDatebyPaygroupandPeriod maps NULL back to DateTime.MinValue, so a round
            // trip keeps the date unset.
            if (paygroup.StartDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "START_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "START_DATE", paygroup.StartDate);
            }
            if (paygroup.EndDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "END_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "END_DATE", paygroup.EndDate);
            }
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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

        #endregion

        #region "UpdatePayGroupWeekly2"
        /// <summary>
        /// Same row match and NULL mapping as UpdatePayGroupWeekly, but it also writes MID_DATE.
        /// Each of the three dates is sent as NULL when it equals DateTime.MinValue.
        /// </summary>
        public void UpdatePayGroupWeekly2(PayGroup paygroup, DbConnect dbconn)
        {
            string strSql = "UPDATE PGRP_TRX\r\n" +
                " SET START_DATE = @START_DATE,\r\n" +
                " MID_DATE = @MID_DATE, \r\n" +
                " END_DATE = @END_DATE \r\n" +
                " WHERE WEEKNUMBER = @WEEKNUMBER \r\n" +
                " AND PAY_GROUP = @PAY_GROUP \r\n" +
                " AND PERIOD = @PERIOD";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            {
                { dbconn.ParamSyntax + "WEEKNUMBER", paygroup.Weeknumber },
                { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code},
                { dbconn.ParamSyntax + "PERIOD",paygroup.Period.sPeriod},
            };
            if (paygroup.StartDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "START_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "START_DATE", paygroup.StartDate);
            }
            if (paygroup.EndDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "END_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "END_DATE", paygroup.EndDate);
            }
            if (paygroup.MidDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "MID_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "MID_DATE", paygroup.MidDate);
            }
            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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

        #endregion

        #region "GetStartDate"
        /// <summary>
        /// Reads START_DATE for the pay group and period into sDate through ExecuteScalar and
        /// returns that call's boolean result. Unlike the other methods, it passes true instead of
        /// dbconn.dbTrans as the second argument. When several rows match, TOP 1 reads only one of
        /// them.
        /// </summary>
        public bool GetStartDate(PayGroup paygroup, ref string sDate, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            bool flag = false;
            string strSql = "SELECT Top 1 START_DATE FROM PGRP_TRX " +
                            "WHERE PAY_GROUP=@PAY_GROUP AND PERIOD = @PERIOD" ;
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code }, 
                { dbconn.ParamSyntax + "PERIOD", paygroup.Period.sPeriod }
            };

            try
            {
                flag = dbconn.ExecuteScalar(strSql, true, ref sDate, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                return flag;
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

        #endregion

		#region GetPayGroupDateByPaygroupandPeriod
		/// <summary>
		/// Copies the start, mid and end dates of one matching row into paygroup, turning each
		/// DBNull into DateTime.MinValue. Code and Period.sPeriod must be set beforehand, since
		/// they form the lookup. It returns true when a row was found. With no row it returns false
		/// and leaves paygroup's dates untouched.
		/// </summary>
		public bool GetPayGroupDatebyPaygroupandPeriod(ref PayGroup paygroup, DbConnect dbconn)
		{
			DataTable dtb = new DataTable();
			string strSql = "SELECT Top 1 START_DATE,MID_DATE,END_DATE FROM PGRP_TRX " +
							"WHERE PAY_GROUP=@PAY_GROUP AND PERIOD = @PERIOD";
			strSql = strSql.Replace("@", dbconn.ParamSyntax);
			param = new Dictionary<string, object> 
			{ 
				{ dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code }, 
				{ dbconn.ParamSyntax + "PERIOD", paygroup.Period.sPeriod } 
			};

			try
			{
				dbconn.FillTable(strSql,dbconn.dbTrans, dtb, param);

				if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
				{
					throw new Exception(dbconn.ErrMsg.Trim());
				}

				if (dtb.Rows.Count > 0)
				{
					paygroup.StartDate = dtb.Rows[0]["START_DATE"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dtb.Rows[0]["START_DATE"]);
					paygroup.MidDate = dtb.Rows[0]["MID_DATE"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dtb.Rows[0]["MID_DATE"]);
					paygroup.EndDate = dtb.Rows[0]["END_DATE"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(dtb.Rows[0]["END_DATE"]);
					return true;

				}

				return false;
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
		#endregion

        #region "GetMinMaxDateByPayGroupAndYear"
        /// <summary>
        /// Returns the earliest START_DATE and latest END_DATE among the pay group's rows for
        /// paygroup.Period.Year. Rows whose START_DATE is NULL or equals either spelling of the
        /// sentinel literal are dropped before aggregating; the filter looks at START_DATE only.
        /// The aggregates have no GROUP BY, so the result is one row even when nothing matches,
        /// with both columns NULL.
        /// </summary>
        public DataTable GetMinMaxDateByPayGroupAndYear(PayGroup paygroup, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            string strSql = "SELECT  MIN([START_DATE])START_DATE, MAX([END_DATE])END_DATE FROM PGRP_TRX " +
                            "WHERE PAY_GROUP=@PAY_GROUP AND YEAR = @YEAR " +
                            "AND ([START_DATE] <> '1900-01-01' AND [START_DATE] IS NOT NULL AND [START_DATE]<>'01/01/1900')";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code }, 
                { dbconn.ParamSyntax + "YEAR", paygroup.Period.Year} 
            };
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dtb, param);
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
            return dtb;
        }
        #endregion

        #region "LoadWorkDayByPayGroupAndPeriod"
        /// <summary>
        /// Returns WORK_DAY1 and WORK_DAY2 for the pay group and period. PERIOD is bound from
        /// paygroup.Period.Value rather than sPeriod as in the other period lookups, so Value must
        /// equal the stored PERIOD text for rows to be found.
        /// </summary>
        public DataTable LoadWorkDayByPayGroupAndPeriod(PayGroup paygroup, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            string strSql = "SELECT WORK_DAY1,WORK_DAY2 FROM PGRP_TRX " +
                            "WHERE PAY_GROUP=@PAY_GROUP AND PERIOD=@PERIOD";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code }, 
                { dbconn.ParamSyntax + "PERIOD", paygroup.Period.Value} 
            };
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dtb, param);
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
            return dtb;
        }
        #endregion

        #region "GetEndDate"
        /// <summary>
        /// Takes the pay group code and period as plain strings and returns END_DATE of one
        /// matching row. The local named ErrMsg holds that date, not an error text. It starts as
        /// new DateTime(), which equals DateTime.MinValue, and ExecuteScalar writes the scalar into
        /// it by ref.
        /// </summary>
        public DateTime GetEndDate(string PayGroup, string Period, DbConnect dbconn)
        {
            DateTime ErrMsg = new DateTime();
            string strSql = "SELECT Top 1 END_DATE FROM PGRP_TRX WHERE PAY_GROUP=@PAY_GROUP AND PERIOD = @PERIOD";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PAY_GROUP", PayGroup }, 
                { dbconn.ParamSyntax + "PERIOD", Period } 
            };

            try
            {
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref ErrMsg, param);
                
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                return ErrMsg;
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
        #endregion

        #region "GetMinMaxDate"
        /// <summary>
        /// Runs the same query as GetMinMaxDateByPayGroupAndYear, with the same filter and the same
        /// single result row. The pay group code and year come in as strings instead of being read
        /// from a PayGroup, and the year string is bound as given.
        /// </summary>
        public DataTable GetMinMaxDateDB(string PayGroupCode, string Year, DbConnect dbconn)
        {
            DataTable dtb = new DataTable();
            string strSql = "SELECT  MIN([START_DATE])START_DATE, MAX([END_DATE])END_DATE FROM PGRP_TRX " +
                            "WHERE PAY_GROUP=@PAY_GROUP AND YEAR = @YEAR " +
                            "AND ([START_DATE] <> '1900-01-01' AND [START_DATE] IS NOT NULL AND [START_DATE]<>'01/01/1900')";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "PAY_GROUP", PayGroupCode }, 
                { dbconn.ParamSyntax + "YEAR", Year} 
            };
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, dtb, param);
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
            return dtb;
        }

        #endregion

        #region "UpdateOTDate"
        /// <summary>
        /// Writes the pay group's StartDate, MidDate and EndDate into the OT_START_DATE,
        /// OT_MID_DATE and OT_END_DATE columns of the rows matching week number, pay group code and
        /// Period.sPeriod. The regular date columns stay unchanged. Each date equal to
        /// DateTime.MinValue is sent as NULL.
        /// </summary>
        public void UpdateOTDate(PayGroup paygroup, DbConnect dbconn)
        {
            string strSql = "UPDATE PGRP_TRX\r\n" +
                " SET OT_START_DATE = @OT_START_DATE,\r\n" +
                " OT_MID_DATE = @OT_MID_DATE, \r\n" +
                " OT_END_DATE = @OT_END_DATE \r\n" +
                " WHERE WEEKNUMBER = @WEEKNUMBER \r\n" +
                " AND PAY_GROUP = @PAY_GROUP \r\n" +
                " AND PERIOD = @PERIOD";
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> 
            { 
                { dbconn.ParamSyntax + "WEEKNUMBER", paygroup.Weeknumber }, 
                { dbconn.ParamSyntax + "PAY_GROUP", paygroup.Code }, 
                { dbconn.ParamSyntax + "PERIOD", paygroup.Period.sPeriod } 
            };
            if (paygroup.StartDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "OT_START_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "OT_START_DATE", paygroup.StartDate);
            }
            if (paygroup.MidDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "OT_MID_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "OT_MID_DATE", paygroup.MidDate);
            }
            if (paygroup.EndDate == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "OT_END_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "OT_END_DATE", paygroup.EndDate);
            }

            try
            {
                dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);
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
        #endregion
		#endregion
    }
}
