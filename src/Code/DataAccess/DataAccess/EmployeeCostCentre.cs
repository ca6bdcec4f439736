/*
 * Reads and writes the COSTCTR rows that split an employee's pay period across cost centres and
 * departments by percentage. It also holds one update of the ALLOWNCE table by row ID and a
 * generic single-column update driven by a GlobalChangeSchema. Most methods follow one path: build
 * SQL with '@' placeholders, swap each '@' for the connection's ParamSyntax, fill a name-to-value
 * dictionary keyed with that same prefix, and run it through DbConnect under dbconn.dbTrans. After
 * every database call a non-empty, trimmed dbconn.ErrMsg is raised as an Exception, and the catch
 * blocks rethrow whatever was caught. Most methods stage their arguments in the shared param field
 * and null it in finally; two use a local dictionary, and the report filter is built by text
 * substitution with no parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.Class;
using System.Data.SqlClient;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Keeps no state between calls apart from the param field. Every method needs a DbConnect
    /// whose ErrMsg is non-null, because each one calls Trim on it after the query.
    /// </summary>
    public class EmployeeCostCentreDAL
    {
        /// <summary>
        /// Scratch parameter set shared by most methods. Each one assigns a fresh dictionary here
        /// before its query and sets it back to null in finally, so nothing carries over from one
        /// call to the next.
        /// </summary>
        private Dictionary<string, object> param;

        /// <summary>
        /// Name of the cost-centre table that the queries in this class work on.
        /// </summary>
        public const string tablename = "COSTCTR";

        public EmployeeCostCentreDAL()
        {
        }

        /// <summary>
        /// Adds one allocation line (employee, period, cost centre, department, percent) to
        /// COSTCTR. MAN_DAYS is not written by this statement.
        /// </summary>
        public void Insert(EmployeeCostCentre empcost, DbConnect dbconn)
        {
            string sqlCmd = "INSERT INTO COSTCTR\n" +
                                "(\n" +
                                "[EMPCODE],\n" +
                                "[PERIOD],\n" +
                                "[COST_CENTRE],\n" +
                                "[DEPARTMENT],\n" +
                                "[D_PERCENT]\n" +
                                ")\n" +
                                "Values\n" +
                                "( \n" +
                                "@EMPCODE,\n" +
                                "@PERIOD,\n" +
                                "@COST_CENTRE,\n" +
                                "@DEPARTMENT,\n" +
                                "@D_PERCENT\n" +
                                ")";

            // Every '@' in the text is swapped, so the SQL must contain no '@' other than
            // placeholders. For example, with ParamSyntax ":" the placeholder "@EMPCODE" becomes
            // ":EMPCODE", which matches the dictionary key built just below.
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // Keys are built with the same ParamSyntax prefix so that each one equals a rewritten
            // placeholder. A key that does not match its placeholder would leave that value
            // unbound.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "EMPCODE",empcost.Employee.No},
                {dbconn.ParamSyntax + "PERIOD",empcost.Period.Value},
                {dbconn.ParamSyntax + "COST_CENTRE",empcost.CostCentre.Value},
                {dbconn.ParamSyntax + "DEPARTMENT",empcost.department.Value},
                {dbconn.ParamSyntax + "D_PERCENT",empcost.percent}
            };

            try
            {
                // Passing dbconn.dbTrans makes the insert run under the connection's current
                // transaction.
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
                // DbConnect reports a failure through ErrMsg, so a non-empty message after the
                // call is turned into an exception here.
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
                // Clears the shared field so the dictionary does not outlive this call, whether
                // the insert succeeded or threw.
                param = null;
            }
        }

        /// <summary>
        /// Changes cost centre and department on the rows that match employee, period and percent.
        /// For example, if an employee's period is split 50/50 and the call passes 50, both rows
        /// get the new cost centre and department, because the percent is the only value that tells
        /// the lines apart.
        /// </summary>
        public void UpdateCostCtrl(EmployeeCostCentre empcost, DbConnect dbconn)
        {
            string sqlCmd = "UPDATE COSTCTR SET \n" +
                                "COST_CENTRE = @COST_CENTRE, \n" +
                                "DEPARTMENT = @DEPARTMENT \n" +
                                "WHERE PERIOD=@PERIOD AND EMPCODE=@EMPCODE AND D_PERCENT=@D_PERCENT";

            // Same placeholder rewrite as Insert; the five keys below cover both the SET values
            // and the WHERE values.
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "EMPCODE",empcost.Employee.No},
                {dbconn.ParamSyntax + "PERIOD",empcost.Period.Value},
                {dbconn.ParamSyntax + "COST_CENTRE",empcost.CostCentre.Value},
                {dbconn.ParamSyntax + "DEPARTMENT",empcost.department.Value},
                {dbconn.ParamSyntax + "D_PERCENT",empcost.percent}
            };

            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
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
                // Runs on success and on failure alike, so the field never keeps this call's
                // values.
                param = null;
            }
        }

        /// <summary>
        /// Overwrites every listed column of one ALLOWNCE row, chosen by the allowance's AutoID. It
        /// works on a different table from the rest of this class but follows the same
        /// execute-and-check pattern.
        /// </summary>
        public void Update(Allowance allowance, DbConnect dbconn)
        {
            string sqlCmd = "UPDATE ALLOWNCE\n" +
                          " SET\n" +
                          "[ALLOW_CODE] = @AllowCode,\n" +
                          "[DESC] = @Desc,\n" +
                          "[IS_TAX] = @Tax,\n" +
                          "[GL_IDENTIFIER] = @Identifier,\n" +
                          "[GROUPCODE] = @GroupCode,\n" +
                          "[RPTCODE] = @PptCode,\n" +
                          "[BACKALLOW] = @BackAllow,\n" +
                          "[IS_FUND] = @Fund,\n" +
                          "[BFIELD] = @BField,\n" +
                          "[IS_GROSS_RATEPAY] = @GrossRatepay,\n" +
                          "[IS_GROSS] = @Gross,\n" +
                          "[CROSS_RATE] = @CrossRate,\n" +
                          "[RATE] = @Rate,\n" +
                          "[IS_DEDUCTION] = @IsDeduction,\n" +
                          "[DAYRATE_FMLR_CODE] = @DayrateFmlCode,\n" +
                          "[CALC_TYPE] = @CalcType,\n" +
                          "[RATE_TYPE] = @RateType,\n" +
                          "[FACTOR_UNIT] = @FactorUnit,\n" +
                          "[MULTI_CURR] = @MultiCurr,\n" +
                          "[IS_HOURLY_WAGE] = @IsHourlyWage,\n" +
                          "[IS_CUSTOM] = @Custom,\n" +
                          "[IS_RECURRING] = @Recurring,\n" +
                          "[IS_GRP] = @Grp,\n" +
                          "[IS_MSO] = @Mso,\n" +
                          "[IS_NPITEM] = @Npitem,\n" +
                          "[IS_NPL] = @Npl,\n" +
                          "[IS_NSP] = @Nsp,\n" +
                          "[IS_SHIFT] = @Shift,\n" +
                          "[IS_OT] = @Ot,\n" +
                          "[IS_UNION] = @Union,\n" +
                          "[IS_VOL] = @Vol,\n" +
                          "[IS_PRORATE] = @Prorate\n" +
                          "WHERE  ID = @Id ";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // Placeholder names do not always echo the column or property name: PptCode carries
            // RptCode and BackAllow carries BankAllow. The keys must stay equal to the placeholder
            // text in the statement above.
            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "AllowCode",allowance.Code},
                { dbconn.ParamSyntax + "Desc",allowance.Desc},
                { dbconn.ParamSyntax + "Tax",allowance.Tax},
                { dbconn.ParamSyntax + "Identifier",allowance.GLIdentifier},
                { dbconn.ParamSyntax + "GroupCode",allowance.GroupCode},
                { dbconn.ParamSyntax + "PptCode",allowance.RptCode},
                { dbconn.ParamSyntax + "BackAllow",allowance.BankAllow},
                { dbconn.ParamSyntax + "Fund",allowance.Fund},
                { dbconn.ParamSyntax + "BField",allowance.BField.Value},
                { dbconn.ParamSyntax + "GrossRatepay",allowance.GrossRatePay.Value},
                { dbconn.ParamSyntax + "Gross",allowance.Gross},
                { dbconn.ParamSyntax + "CrossRate",allowance.CrossRate.Value},
                { dbconn.ParamSyntax + "Rate",allowance.Rate},
                { dbconn.ParamSyntax + "IsDeduction",allowance.Deduction},
                { dbconn.ParamSyntax + "DayrateFmlCode",allowance.DayrateFmlyCode.Value},
                { dbconn.ParamSyntax + "CalcType",allowance.CalcType},
                { dbconn.ParamSyntax + "RateType",allowance.RateType},
                { dbconn.ParamSyntax + "FactorUnit",allowance.FactorUnit},
                { dbconn.ParamSyntax + "MultiCurr",allowance.MultiCurrency.Value},
                { dbconn.ParamSyntax + "IsHourlyWage",allowance.HourlyWage},
                { dbconn.ParamSyntax + "Custom",allowance.Custom},
                { dbconn.ParamSyntax + "Recurring",allowance.Recurring},
                { dbconn.ParamSyntax + "Grp",allowance.GRP},
                { dbconn.ParamSyntax + "Mso",allowance.MSO},
                { dbconn.ParamSyntax + "Npitem",allowance.NPItem},
                { dbconn.ParamSyntax + "Npl",allowance.NPL},
                { dbconn.ParamSyntax + "Nsp",allowance.NSP},
                { dbconn.ParamSyntax + "Shift",allowance.Shift},
                { dbconn.ParamSyntax + "Ot",allowance.OT},
                { dbconn.ParamSyntax + "Union",allowance.Union},
                { dbconn.ParamSyntax + "Vol",allowance.VOL},
                { dbconn.ParamSyntax + "Prorate",allowance.Prorate},
                { dbconn.ParamSyntax + "ID",allowance.AutoID}
            };

            try
            {
                // Runs under the connection's current transaction, like the other writes.
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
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
        /// Removes every allocation line for the employee and period, whatever its cost centre or
        /// percent. A split across three cost centres loses all three rows.
        /// </summary>
        public void Delete(EmployeeCostCentre empcost, DbConnect dbconn)
        {
            string sqlCmd = "DELETE\n" +
                            "FROM COSTCTR\n" +
                            "WHERE\n" +
                             "EMPCODE=@EMPCODE\n" +
                            "AND\n" +
                             "PERIOD=@PERIOD";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "EMPCODE",empcost.Employee.No},
                { dbconn.ParamSyntax + "PERIOD",empcost.Period.Value},
            };
            try
            {
                // Executes the delete inside dbconn.dbTrans, so whether it becomes permanent
                // depends on how that transaction ends.
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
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
        /// Returns the employee's lines for one period joined to CODE entries of category 'CST', so
        /// each row carries the cost-centre description. A line whose cost centre has no 'CST' code
        /// is left out.
        /// </summary>
        public DataTable LoadByEmpNoAndPeriod(EmployeeCostCentre empcost, DbConnect dbconn)
        {
            // D_PERCENT and [Percent] are split only by a line break, so [Percent] is the column
            // alias. COST_CENTRE is returned as Costcentre, and DEPARTMENT and ID are qualified
            // with COSTCTR to take them from that table.
            string sqlCmd = "SELECT\n" +
                            "EMPCODE,\n" +
                            "PERIOD,\n" +
                            "COST_CENTRE Costcentre,\n" +
                            "CODE.[DESC],\n" +
                            "D_PERCENT\n" +
                            "[Percent],\n" +
                            "COSTCTR.DEPARTMENT,\n" +
                            "MAN_DAYS,COSTCTR.ID \n" +
                            "FROM COSTCTR,\n" +
                            "CODE\n" +
                            "WHERE\n" +
                            "COST_CENTRE=CODE\n" +
                            "AND\n" +
                            "CATEGORY='CST'\n" +
                            "AND\n" +
                            "EMPCODE=@EMPCODE\n" +
                            "AND\n" +
                            "PERIOD=@PERIOD";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "EMPCODE",empcost.Employee.No},
                { dbconn.ParamSyntax + "PERIOD",empcost.Period.Value},
            };

            DataTable dt = new DataTable();

            try
            {
                // Fills dt with the result under the current transaction. On a reported error the
                // table is not returned, because the ErrMsg check throws first.
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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
        /// Builds report rows of employee name, period, "code (description)" text for cost centre
        /// and department, and percent, for a set of employees and periods. Here Employee.No and
        /// periodstring hold whole IN-list bodies, not single values.
        /// </summary>
        public DataTable LoadCostCentreByFilter(EmployeeCostCentre empcost, DbConnect dbconn)
        {
            // Each subquery trims CODE and DESC before joining them, so a cost centre shows as its
            // code followed by its description in parentheses, and yields NULL when no matching
            // code exists. Under DISTINCT, SQL Server accepts only ORDER BY items that appear in
            // the select list.
            string sqlCmd = @"SELECT DISTINCT
                              E.EMP_NAME,
                              C.PERIOD,
                              C.EMPCODE,
                            (
                              SELECT 
                                 RTRIM(CODE) + ' (' + RTRIM([DESC]) + ')' 
                               FROM CODE 
                               WHERE 
                                  CODE.CODE = C.COST_CENTRE 
                                  AND 
                                  CODE.CATEGORY = 'CST'
                             ) as COST_CENTRE,
                            (
                              SELECT 
                                  RTRIM(CODE) + ' (' + RTRIM([DESC]) + ')' 
                               FROM CODE 
                               WHERE 
                                 CODE.CODE = C.DEPARTMENT 
                                 AND 
                                 CODE.CATEGORY = 'DEP')DEPARTMENT,
                             C.D_PERCENT
                             FROM EMPLOYEE E,
                             COSTCTR C
                             WHERE
                              E.EMP_NO = C.EMPCODE
                              AND
                              C.EMPCODE IN
                                (
                                 {EmpNoList}
                                )
                                AND
                                C.PERIOD IN
                                (
                                 {Period}
                                )
                                ORDER BY 
                             " + empcost.ReportUtility.GroupBy1 + "";

            // Plain text substitution: the value is pasted between the IN parentheses as is. To
            // match two employees it must already read like 'E1','E2' with quotes and commas; a
            // bare E1 would be read as a column name.
            sqlCmd = sqlCmd.Replace("{EmpNoList}", empcost.Employee.No);
            // periodstring is pasted the same way and must be a valid comma-separated list of
            // period literals.
            sqlCmd = sqlCmd.Replace("{Period}", empcost.periodstring);

            DataTable dt = new DataTable();

            try
            {
                // Uses the FillTable overload without a parameter dictionary, since every value is
                // already in the SQL text. This method does not touch the param field.
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt);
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

            }
            return dt;
        }

        /// <summary>
        /// Returns every COSTCTR column for one employee and period, with no join. Lines whose
        /// codes are missing from CODE are still included, unlike in LoadByEmpNoAndPeriod.
        /// </summary>
        public DataTable LoadCostCentreByEmpNoAndPeriod(EmployeeCostCentre empcost, DbConnect dbconn)
        {
            string sqlCmd = "SELECT * FROM COSTCTR WHERE EMPCODE=@EMPCODE AND PERIOD=@PERIOD";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "EMPCODE",empcost.Employee.No},
                { dbconn.ParamSyntax + "PERIOD",empcost.Period.Value}
            };

            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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
        /// Lists the distinct periods in the inclusive range Periodstart..Periodend where the
        /// employee has any line whose percent is not 100. A period split 60/40 shows once, because
        /// GROUP BY merges its two rows. A period with a single 100 line does not show at all.
        /// </summary>
        public DataTable CheckAllocate(EmployeeCostCentre empcost, DbConnect dbconn)
        {
            string sqlCmd = "SELECT PERIOD FROM COSTCTR WHERE D_PERCENT <> 100 AND EMPCODE = @EMPCODE AND PERIOD BETWEEN @STARTPERIOD AND @ENDPERIOD GROUP BY PERIOD";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // Parameter order in the dictionary does not matter; values are matched to
            // placeholders by name.
            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "STARTPERIOD",empcost.Periodstart},
                { dbconn.ParamSyntax + "ENDPERIOD",empcost.Periodend},
                { dbconn.ParamSyntax + "EMPCODE",empcost.Employee.No}
            };

            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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
        /// Returns cost-centre lines for the period's sPeriod, limited to employees whose last
        /// payment date falls in a later year than period.Year, or is NULL, or equals the fixed
        /// date literal in the query.
        /// </summary>
        public DataTable GetCostCenterByEndPeriod(Period period, DbConnect dbconn)
        {
            // The WHERE clause repeats the join equality, so a COSTCTR row with no matching
            // EMPLOYEE row is dropped even though the join is a LEFT OUTER JOIN. The OR tests are
            // wrapped in parentheses so that they bind together before the AND.
            string sqlCmd = @" SELECT COSTCTR.EMPCODE, COSTCTR.PERIOD, COSTCTR.COST_CENTRE, COSTCTR.DEPARTMENT, COSTCTR.D_PERCENT, COSTCTR.MAN_DAYS
                               FROM COSTCTR LEFT OUTER JOIN EMPLOYEE ON  COSTCTR.EMPCODE = EMPLOYEE.EMP_NO WHERE PERIOD = @TOPERIOD
                               AND  COSTCTR.EMPCODE = EMPLOYEE.EMP_NO 
                               AND (@ENDYEAR < YEAR(LAST_PAYMENT_DATE) 
                               OR  (EMPLOYEE.LAST_PAYMENT_DATE IS NULL 
                               OR   EMPLOYEE.LAST_PAYMENT_DATE = '01/01/1900')) ";

            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // TOPERIOD takes the period's string form, while ENDYEAR takes its Year, which is
            // compared with YEAR(LAST_PAYMENT_DATE).
            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "TOPERIOD",period.sPeriod},
                { dbconn.ParamSyntax + "ENDYEAR",period.Year}
            };

            DataTable dt = new DataTable();

            try
            {
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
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
        /// Deletes all employees' lines whose period lies between the first and second list
        /// entries, inclusive. The list needs at least two entries; period[0] is the lower bound
        /// and period[1] the upper bound, and any further entries are ignored.
        /// </summary>
        public void DeleteByPeriod(List<Period> period, DbConnect dbconn)
        {
            string sqlCmd = "DELETE COSTCTR WHERE PERIOD BETWEEN @FROMPERIOD2 AND @TOPERIOD2";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // Fewer than two entries makes the indexer throw here, before any SQL runs.
            param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "FROMPERIOD2",period[0].sPeriod},
                { dbconn.ParamSyntax + "TOPERIOD2",period[1].sPeriod}
            };

            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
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
        /// Returns every COSTCTR column for one employee and period given as plain strings. Both
        /// are trimmed before binding, so " E1 " matches EMPCODE 'E1'. A null argument throws
        /// before any query runs.
        /// </summary>
        public DataTable GetPivotAllocateValue(string EMP_NO, string period, DbConnect dbconn)
        {
            string sqlCmd = "select * from COSTCTR where EMPCODE=@EMPCODE and PERIOD=@PERIOD";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // A local dictionary leaves the shared param field untouched, so this method has no
            // finally block.
            Dictionary<string, object> pivotParam = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "EMPCODE",EMP_NO.ToString().Trim()},
                { dbconn.ParamSyntax + "PERIOD",period.ToString().Trim()}
            };

            try
            {
                DataTable dt = new DataTable();

                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, pivotParam);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                // Returned only when ErrMsg is empty; otherwise the exception above leaves the
                // method instead.
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same insert as Insert, but the source type exposes plain values, so no .Value step is
        /// used and the properties are bound directly.
        /// </summary>
        public void InsertDB(EmsDetailsCostCenter empcost, DbConnect dbconn)
        {
            string sqlCmd = "INSERT INTO COSTCTR\n" +
                                "(\n" +
                                "[EMPCODE],\n" +
                                "[PERIOD],\n" +
                                "[COST_CENTRE],\n" +
                                "[DEPARTMENT],\n" +
                                "[D_PERCENT]\n" +
                                ")\n" +
                                "Values\n" +
                                "( \n" +
                                "@EMPCODE,\n" +
                                "@PERIOD,\n" +
                                "@COST_CENTRE,\n" +
                                "@DEPARTMENT,\n" +
                                "@D_PERCENT\n" +
                                ")";
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);
            // Reuses the shared field and clears it in finally, like Insert.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "EMPCODE",empcost.EmpNo},
                {dbconn.ParamSyntax + "PERIOD",empcost.Period},
                {dbconn.ParamSyntax + "COST_CENTRE",empcost.CostCentre},
                {dbconn.ParamSyntax + "DEPARTMENT",empcost.Department},
                {dbconn.ParamSyntax + "D_PERCENT",empcost.Percent}
            };
            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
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
        /// Sets one column to a new value in a table named by obj, for the row(s) whose key column
        /// equals obj.EMP_NO_VALUE and whose PERIOD is at or after the given period. The target
        /// table therefore needs a PERIOD column.
        /// </summary>
        public void UpdateCostCenterFromGlobalChange(GlobalChangeSchema obj, string Period, DbConnect dbconn)
        {
            // Table and column names cannot be bound as parameters, so they are placed in brackets
            // with each ']' doubled. For example, Cost]Centre becomes [Cost]]Centre], which stays
            // one identifier. A null name is treated as an empty string.
            string sqlCmd = " UPDATE [" + (obj.TABLE_NAME ?? "").Replace("]", "]]") + "]\n" +
                         " SET [" + (obj.COLUMN_NAME ?? "").Replace("]", "]]") + "] = @COLUMN_VALUE\n" +
                         " WHERE [" + (obj.EMP_NO_COLUMN ?? "").Replace("]", "]]") + "] = @KEY_VALUE\n" +
                         " AND PERIOD>=@PERIOD";

            // The rewrite runs after the names are spliced in, so it covers the whole statement
            // text.
            sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);

            // This local dictionary hides the param field of the same name, so the finally block
            // below clears only the local.
            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                { dbconn.ParamSyntax + "COLUMN_VALUE",obj.COLUMN_VALUE },
                { dbconn.ParamSyntax + "KEY_VALUE",obj.EMP_NO_VALUE},
                { dbconn.ParamSyntax + "PERIOD",Period }
            };
            try
            {
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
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
        /// Returns each distinct cost-centre code found in COSTCTR, trimmed of trailing spaces
        /// before DISTINCT is applied.
        /// </summary>
        public DataTable LoadAllCostCtr(DbConnect dbConn)
        {
            string sqlCmd = "SELECT DISTINCT rtrim(COST_CENTRE) AS COST_CENTRE FROM COSTCTR";

            DataTable dt = new DataTable();

            try
            {
                // Uses a different FillTable overload that takes a boolean and fills dt by
                // reference, with no transaction argument and no parameters.
                dbConn.FillTable(sqlCmd, false, ref dt);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Clears the shared field even though this method never set it, so any leftover
                // value from an earlier call is dropped.
                param = null;
            }
            return dt;
        }

	}
}
