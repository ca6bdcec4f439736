/*
 * Reads approved leave rows from LEAV_TRX into DataTables. Two methods total leave by code
 * description or by company for a GraphicGroup filter, and two read one employee's rows for a
 * single leave code, by period or by month. Every method writes its SQL with @ markers and fills
 * the shared param dictionary with keys prefixed by dbconn.ParamSyntax. It then rewrites each @ to
 * that prefix so markers and keys match, and calls dbconn.FillTable. Exceptions are rethrown, and
 * none of these methods read dbconn.ErrMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class LeaveTrxDAL
    {
        
        #region Private Field
        /// <summary>
        /// Holds the parameters for the current query. Each method replaces it with a new
        /// dictionary and leaves it in place afterwards, so the instance holds the last call's
        /// values.
        /// </summary>
        private Dictionary<string, object> param;
        #endregion

        #region Public
        /// <summary>
        /// Table name exposed to callers. The queries below write LEAV_TRX out themselves, so
        /// changing this constant alters no SQL here.
        /// </summary>
        public const string tablename = "LEAV_TRX";
        #endregion

        public LeaveTrxDAL()
        {
        }

        /// <summary>
        /// Totals approved leave of one leave code between PeriodFrom.StartDate and
        /// PeriodTo.EndDate, grouped by the trimmed CODE description that matches the employee's
        /// EMPSERV grouping field. The grouping field is limited to the comma-separated values in
        /// GroupBy.SearchParam, and the cycle is limited to the values in Cycles. AMT is the day
        /// total plus the hour total divided by 8, so 3 days and 16 hours give 5.
        /// </summary>
        public DataTable LoadCodeDescriptionandSumLeavebyGraphicGroupandUXQuery(Query query, GraphicGroup graphicgroup, DbConnect dbconn)
        {

       
            DataTable dt = new DataTable();
            // The EMPSERV column to compare and join on is looked up from SearchType after
            // MiscDAL.RemoveAllKeyValue. The @Category parameter still carries the raw SearchType.
            string strFieldname = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(graphicgroup.GroupBy.SearchType));
            // String.Split always returns at least one element. An empty SearchParam or Cycles
            // therefore still produces one condition, which compares with an empty string.
            string[] arrGraphicGroup = graphicgroup.GroupBy.SearchParam.Split(',');
            string[] Cycles = graphicgroup.Cycles.Split(',');

            // UQuery and XQuery are spliced in as raw text between the date range and "and
            // {Condition}", so together they must form valid SQL in that position. The LEFT JOIN
            // to EMPSERV matches on both employee and PERIOD, so each leave row picks up the
            // grouping value recorded for its own period.
            string strSQL = "select RTRIM([DESC]) as ITEM,sum(LEAV_TRX.[DAY]) + sum(HOUR)/8 as AMT from LEAV_TRX LEFT JOIN EMPSERV ON LEAV_TRX .EMPCODE = EMPSERV.EMP_NO and LEAV_TRX.PERIOD = EMPSERV.PERIOD inner join EMPLOYEE on EMPLOYEE.Emp_no=LEAV_TRX.empcode left join CODE on CODE.Code=EMPSERV." + strFieldname + " and CODE.Category=@Category WHERE LEAVE_CODE=@leavecode and APPROVED='Y' and LEAV_TRX.DATE between @periodfrom  and @periodto " + query.UQuery + query.XQuery + "and {Condition} group by [DESC]";
            string strCondition = "";

            this.param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "periodfrom", graphicgroup.PeriodFrom.StartDate},
                {dbconn.ParamSyntax + "periodto", graphicgroup.PeriodTo.EndDate},
                {dbconn.ParamSyntax + "Category", graphicgroup.GroupBy.SearchType},
                {dbconn.ParamSyntax + "leavecode",graphicgroup.ReportType},
            };

              try
            {
                // Builds one parenthesised OR list over the grouping values, with one numbered
                // parameter per value. For example, SearchParam "A,B" gives
                // (EMPSERV.<field>=@<field>0 OR EMPSERV.<field>=@<field>1 ) with the values A and
                // B.
                for (int i = 0; i < arrGraphicGroup.Length; i++)
                {
                    if (i == 0)
                    {
                        strCondition = "(";
                    }
                    strCondition += "EMPSERV." + strFieldname + "=@" + strFieldname + i;
                    if (arrGraphicGroup.Length != i + 1)
                    {
                        strCondition += " OR ";
                    }
                    else
                    {
                        strCondition += " ) ";
                    }
                    this.param.Add(dbconn.ParamSyntax + strFieldname + i, arrGraphicGroup[i]);
                }
           
                // Appends a second OR list for the cycles, joined by "and". Cycles "1,2" adds: and
                // (LEAV_TRX.Cycle=@Cycle0 OR LEAV_TRX.Cycle=@Cycle1 ), with Cycle0=1 and Cycle1=2.
                for (int i = 0; i < Cycles.Length; i++)
                {
                    if (i == 0)
                    {
                        if (strCondition.Trim().Length == 0)
                        {
                            strCondition += "(";
                        }
                        else
                        {
                            strCondition += "and (";
                        }
                    }
                    strCondition += "LEAV_TRX.Cycle=@Cycle" + i;
                    if (Cycles.Length != i + 1)
                    {
                        strCondition += " OR ";
                    }
                    else
                    {
                        strCondition += " ) ";
                    }
                    this.param.Add(dbconn.ParamSyntax + "Cycle" + i, Cycles[i]);
                }

                // The condition is inserted before @ is rewritten, so its markers get the provider
                // prefix along with the rest of the statement.
                strSQL = strSQL.Replace("{Condition}", strCondition);

                // Every @ in the text is rewritten, including any inside UQuery or XQuery.
                strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, param);
                

            }
            catch (Exception ex)
            {
                throw ex;
            }
            
            return dt;
         
        }


        /// <summary>
        /// Uses the same date, leave code, grouping-value and cycle filters as the description
        /// query. It differs in grouping by the trimmed Companies.CompanyName, which is joined
        /// through EMPSERV.Company. strFieldname still drives the grouping-value condition.
        /// </summary>
        public DataTable LoadCompanyNameandSumLeavebyGraphicGroupandUXQuery(Query query, GraphicGroup graphicgroup, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strFieldname = EmpServDAL.GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(graphicgroup.GroupBy.SearchType));

            string strSQL = "select RTRIM([CompanyName]) as ITEM,sum(LEAV_TRX.[DAY]) + sum(HOUR)/8 as AMT from LEAV_TRX LEFT JOIN EMPSERV ON LEAV_TRX.EMPCODE = EMPSERV.EMP_NO and LEAV_TRX.PERIOD = EMPSERV.PERIOD inner join EMPLOYEE on EMPLOYEE.Emp_no=LEAV_TRX.empcode left join Companies on Companies.CompanyCode=EMPSERV.Company  WHERE LEAVE_CODE=@leavecode and APPROVED='Y' and LEAV_TRX.DATE between @periodfrom  and @periodto " + query.UQuery + query.XQuery + "and {Condition} group by [CompanyName]";
            string strCondition = "";

            string[] arrGraphicGroup = graphicgroup.GroupBy.SearchParam.Split(',');
            string[] Cycles = graphicgroup.Cycles.Split(',');

            this.param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "periodfrom", graphicgroup.PeriodFrom.StartDate},
                {dbconn.ParamSyntax + "periodto", graphicgroup.PeriodTo.EndDate},
                {dbconn.ParamSyntax + "Category", graphicgroup.GroupBy.SearchType},
                {dbconn.ParamSyntax + "leavecode",graphicgroup.ReportType},
            };
            try
            {
                for (int i = 0; i < arrGraphicGroup.Length; i++)
                {
                    if (i == 0)
                    {
                        strCondition = "(";
                    }
                    strCondition += "EMPSERV." + strFieldname + "=@" + strFieldname + i;
                    if (arrGraphicGroup.Length != i + 1)
                    {
                        strCondition += " OR ";
                    }
                    else
                    {
                        strCondition += " ) ";
                    }
                    this.param.Add(dbconn.ParamSyntax + strFieldname + i, arrGraphicGroup[i]);
                }
                for (int i = 0; i < Cycles.Length; i++)
                {
                    if (i == 0)
                    {
                        if (strCondition.Trim().Length == 0)
                        {
                            strCondition += "(";
                        }
                        else
                        {
                            strCondition += "and (";
                        }
                    }
                    strCondition += "LEAV_TRX.Cycle=@Cycle" + i;
                    if (Cycles.Length != i + 1)
                    {
                        strCondition += " OR ";
                    }
                    else
                    {
                        strCondition += " ) ";
                    }
                    this.param.Add(dbconn.ParamSyntax + "Cycle" + i, Cycles[i]);
                }

                strSQL = strSQL.Replace("{Condition}", strCondition);

                strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, param);


            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dt;
        }

        /// <summary>
        /// Returns C_L_TYPE, DAY and HOUR for each approved row of one employee in one payroll
        /// period. The leave code must equal reportUtil.cNSPCode with surrounding spaces trimmed.
        /// Rows are returned as they are, not summed.
        /// </summary>
        public DataTable Get_Leave_Day(Period period, Employee employee, ReportUtility reportUtil, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string strSQL = "SELECT C_L_TYPE, [DAY], [HOUR] FROM LEAV_TRX WHERE EMPCODE=@EMP_NO AND LEAVE_CODE=@LeaveCode AND PERIOD=@Period AND APPROVED='Y'";


            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            this.param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMP_NO", employee.No},
                {dbconn.ParamSyntax + "LeaveCode", reportUtil.cNSPCode.Trim()},
                {dbconn.ParamSyntax + "Period", period.Value}
            };

            try
            {
                dbconn.FillTable(strSQL, true, ref dt, param);

                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the approved NSP leave of one employee, totalled per ID and month. Only the two
        /// months named by LoginPeriod and LastPeriod are included, and the newest month comes
        /// first.
        /// </summary>
        public DataTable Get_Leave_Day_by_Year(nsp nspObj, DbConnect dbconn)
        {
            try
            {
                DataTable dt = new DataTable();

                // The inner query converts DATE with style 103 (dd/mm/yyyy), moves it to the first
                // of its month with the DATEADD/DATEDIFF pair, and formats it through
                // dbo.fnFormatDate as YYYYMM. The IN test therefore compares against month keys of
                // that form. Hours are added as the hour sum divided by 8, with null hours counted
                // as 0. The outer query then adds up the per-date totals of each ID and month.
                string strSQL = @" SELECT DISTINCT ID,TPERIOD,EMPCODE,SUM(DAY_COUNT)DAY_COUNT FROM(
 SELECT EMPCODE, SUM(DAY) + SUM(ISNULL([HOUR], 0))/8 AS DAY_COUNT, ID,
 DATE,
 dbo.fnFormatDate(Dateadd(Month, Datediff(Month, 0, DATEADD(m, 0, convert(datetime, (DATE), 103))), 0), 'YYYYMM') AS TPERIOD
 FROM LEAV_TRX WHERE
 LEAVE_CODE = 'NSP' AND APPROVED = 'Y'AND
 dbo.fnFormatDate(Dateadd(Month, Datediff(Month, 0, DATEADD(m, 0, convert(datetime, (DATE), 103))), 0), 'YYYYMM')
 IN(@LoginPeriod,@LastPeriod) AND EMPCODE = @EMPNO" +
 @"
 GROUP BY ID,EMPCODE,DATE)A GROUP BY A.EMPCODE,A.ID,A.TPERIOD
 ORDER BY EMPCODE, TPERIOD DESC";


                strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

                // Appending an empty string turns LoginPeriod and LastPeriod into text, and turns
                // a null value into an empty string.
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "YEAR", nspObj.year},
                    {dbconn.ParamSyntax + "EMPNO", nspObj.EmpNo},
                    {dbconn.ParamSyntax + "LoginPeriod", nspObj.LoginPeriod + ""},
                    {dbconn.ParamSyntax + "LastPeriod", nspObj.LastPeriod + ""}
                };

                dbconn.FillTable(strSQL, true, ref dt, param);
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
