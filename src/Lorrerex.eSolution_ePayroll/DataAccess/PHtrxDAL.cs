/*
 * Reads, writes and deletes payroll transaction rows in P_HTRX, and for two updates its work copy
 * P_HTRX_TRAX, through a DbConnect, returning counts, sums, DataTables or nothing. Most methods
 * write SQL with @ markers, rewrite them to dbconn.ParamSyntax, and fill a dictionary whose keys
 * carry the same prefix, so names in the text match the keys. They then run the statement on
 * dbconn.dbTrans or a literal flag and turn a non-empty dbconn.ErrMsg into an exception. Amount
 * columns pass through Query.Decrypt when read and Query.Encrypt when written, as dbconn.IsEncrypt
 * selects. Report methods pass caller-built filter fragments from Query, ReportUtility and similar
 * objects into SQL text or stored-procedure parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no state of its own apart from the shared param dictionary, so an instance can be
    /// created with the empty constructor and reused across calls, one call at a time.
    /// </summary>
    public class PHtrxDAL
    {
        #region Table Name
        
        /// <summary>
        /// Holds the parameter set for the call in progress. Each method that uses it builds a new
        /// dictionary first, and most set it back to null in a finally block, so its value only
        /// means something during a single call.
        /// </summary>
        private Dictionary<String, object> param;

        /// <summary>
        /// Name of the main transaction table. LoadPhTrxByPeriodAndCycle builds its FROM clause
        /// from it, and the two Update methods fall back to it when the row is not flagged as in
        /// process.
        /// </summary>
        public const string tablename = "P_HTRX";
        /// <summary>
        /// Work-table name chosen by Update_AmtEE_ID and Update_IsAdjBasic instead of P_HTRX when
        /// the PHtrx passed in has Is_process set.
        /// </summary>
        public const string tablename_temp = "P_HTRX_TRAX";

        #endregion

        #region Constructor
        public PHtrxDAL()
        {
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Counts P_HTRX rows for one allowance code anywhere in the year of allowance.Period. The
        /// period's first four characters are compared with LEFT(PERIOD,4), so the result covers
        /// every month of that year, not just one period.
        /// </summary>
        public int CountPayCodeAndPeriod(Allowance allowance, DbConnect dbconn)
        {
            int i = 0;
            // Example: with allowance.Code 'OT' and Period '202405', this counts every 'OT' row
            // whose PERIOD starts with '2024', whatever the cycle or trial-run flag.
            string sql = "SELECT COUNT(*) FROM P_HTRX WHERE PAYCODE=@PAYCODE AND LEFT(PERIOD,4)=@PERIOD";
            // Every @ is rewritten to the provider's marker before the dictionary is built with
            // the same prefix, so the names in the SQL and the dictionary keys stay in step
            // whatever ParamSyntax holds.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PAYCODE", allowance.Code},
                {dbconn.ParamSyntax + "PERIOD", allowance.Period.Value.Substring(0,4)}
            };
            // ExecuteScalar writes the count into i by reference. The code reads errors from
            // dbconn.ErrMsg rather than from a thrown exception, so the check below raises the
            // message itself when the call reports one.
            try { dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref i, param);
               if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) {throw ex;}
            finally { param = null; }
            return i;
        }

        /// <summary>
        /// Counts distinct employees who have at least one non-trial row for the given CPF
        /// reference and period, with a pay code in paytypes and a non-zero combined employee plus
        /// employer amount. Caller filter fragments from query narrow the employee set.
        /// </summary>
        public int CountPayCodeAndPeriodandCpfReference(List<PayType> paytypes,Statutory statutory, Query query, Period period, DbConnect dbconn, Boolean IsMultiCurrency = false)
        {
            // Chooses which amount columns to test: AMT_EE/AMT_ER by default, or
            // CV_AMT_EE/CV_AMT_ER when IsMultiCurrency is true. The same choice is used in both
            // sides of the non-zero test.
            String cVAMTEE = "AMT_EE";
            String cVAMTER = "AMT_ER";
            if (IsMultiCurrency) {
                cVAMTEE = "CV_AMT_EE";
                cVAMTER = "CV_AMT_ER";
            }
            int i = 0;
            String condition = "";
            // The LEFT JOIN to EMPLOYEE gives the UQuery, XQuery and WQuery fragments EMPLOYEE
            // columns to filter on. isnull(TRIAL_RUN, space(0)) turns a NULL flag into an empty
            // string, so NULL rows count as non-trial and pass the <> 'T' test. {Condition} is a
            // text placeholder filled later with the pay-code OR group.
            String sql = "Select count(Distinct EMPCODE)  from P_HTRX left join EMPLOYEE on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE " +
                                " WHERE  isnull(P_HTRX.TRIAL_RUN,space(0)) <> 'T' and CPFREFERENCE=@CpfReference and Period=@PERIOD and {Condition} " +
                                "and ( isnull(" + Query.Decrypt(cVAMTEE, dbconn.IsEncrypt) + " ,0) + isnull(" + Query.Decrypt(cVAMTER, dbconn.IsEncrypt) + " ,0) <> 0 ) " + query.UQuery + " " + query.XQuery + " " + query.WQuery;
            // The @ markers in the template, including those inside {Condition}'s future text, are
            // rewritten here and again after substitution, because the pay-code markers only
            // appear once the loop below has run.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "CpfReference",   statutory.TransValue},
                {dbconn.ParamSyntax + "PERIOD", period.Value}
            };
            try { 
                // Builds one bracketed OR group with one numbered marker per pay type. Example
                // with two codes A and B: the text becomes (P_HTRX.PayCode=@PayCode0 OR
                // P_HTRX.PayCode=@PayCode1 ) and the keys PayCode0 = A and PayCode1 = B are added.
                for (int j = 0; j < paytypes.Count; j++)
                {
                    if (j == 0)
                    {
                        condition = "(";
                    }
                    condition += "P_HTRX.PayCode=@PayCode" + j;
                    if (paytypes.Count == (j + 1))
                    {
                        condition += " ) ";
                    }
                    else
                    {
                        condition += " OR ";
                    }
                    // The index j keeps each pay-code key distinct, so duplicate codes in the list
                    // still get separate keys and Dictionary.Add never sees the same key twice.
                    param.Add(dbconn.ParamSyntax + "PayCode" + j, paytypes[j].Code);
                }
                // Substitution must come before the final marker rewrite, so the @PayCodeN markers
                // inside the condition are converted along with the rest.
                sql = sql.Replace("{Condition}", condition);
                sql = sql.Replace("@", dbconn.ParamSyntax);
                // The scalar result is written into i by reference. The count is of distinct
                // EMPCODE values, so an employee with several matching rows counts once.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref i, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return i;
        }

        /// <summary>
        /// Counts every P_HTRX row for one period, across all cycles, employees and trial-run
        /// flags.
        /// </summary>
        public int GetRecordCount(Period period, DbConnect dbconn)
        {
            int i = 0;
            String sql = "SELECT COUNT(*) AS RECNO FROM P_HTRX WHERE PERIOD=@PERIOD";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", period.Value}
            };
            try { 
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref i, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return i;
        }

        /// <summary>
        /// Returns the absolute value of the employer sum plus the employee sum for the same row
        /// set that CountPayCodeAndPeriodandCpfReference counts: non-trial, matching CPF reference,
        /// period and pay codes, and non-zero combined amount. The multi-currency flag switches to
        /// the converted columns.
        /// </summary>
        public double SumofAmountEEandERbyPayTypeandStatutoryandQueryandPeriod(List<PayType> paytypes, Statutory statutory, Query query, Period period, DbConnect dbconn, Boolean IsMultiCurrency = false)
        {
            string cVAMTEE = "AMT_EE";
            string cVAMTER = "AMT_ER";
            if (IsMultiCurrency)
            {
                cVAMTEE = "CV_AMT_EE";
                cVAMTER = "CV_AMT_ER";
            }
            double i = 0; 
            String condition = "";
            // The Abs applies to the combined total, not to each row. Example: employee amounts
            // summing to -150 and employer amounts summing to 200 give Abs(200 + -150) = 50.
            String sql = "Select Abs(sum(isnull(" + Query.Decrypt(cVAMTER, dbconn.IsEncrypt) + " ,0)) + sum(isnull(" + Query.Decrypt(cVAMTEE, dbconn.IsEncrypt) + " ,0))) from P_HTRX left join EMPLOYEE on EMPLOYEE.EMP_NO=P_HTRX.EMPCODE " +
                            " WHERE  isnull(P_HTRX.TRIAL_RUN,space(0)) <> 'T' and CPFREFERENCE=@CpfReference and Period=@PERIOD and {Condition} " +
                            "and ( isnull(" + Query.Decrypt(cVAMTEE, dbconn.IsEncrypt) + " ,0) + isnull(" + Query.Decrypt(cVAMTER, dbconn.IsEncrypt) + " ,0) <> 0 ) " + query.UQuery + " " + query.XQuery + " " + query.WQuery;
            // Unlike the count method, the @ rewrite is deferred until after {Condition} is
            // filled, so the single Replace call below converts both the template markers and the
            // generated @PayCodeN markers in one pass.
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "CpfReference", statutory.TransValue},
                {dbconn.ParamSyntax + "PERIOD", period.Value}
            };
            try
            {
                // Same OR-group construction as in the count method: for codes A, B and C the
                // condition reads (P_HTRX.PayCode=@PayCode0 OR P_HTRX.PayCode=@PayCode1 OR
                // P_HTRX.PayCode=@PayCode2 ).
                for (int j = 0; j < paytypes.Count; j++)
                {
                    if (j == 0)
                    {
                        condition = "(";
                    }
                    condition += "P_HTRX.PayCode=@PayCode" + j;
                    if (paytypes.Count == (j + 1))
                    {
                        condition += " ) ";
                    }
                    else
                    {
                        condition += " OR ";
                    }
                    param.Add(dbconn.ParamSyntax + "PayCode" + j, paytypes[j].Code);
                }
                sql = sql.Replace("{Condition}", condition);
                sql = sql.Replace("@", dbconn.ParamSyntax);
                // The scalar is written into the double i by reference; the Abs in the SQL means a
                // non-null result is never negative.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref i, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return i ;
        }
        /// <summary>
        /// Lists the distinct pay codes used as allowances or overtime in either of two periods for
        /// the given cycles, so a report can size its columns. Only PERIOD1 and PERIOD2 are bound
        /// as parameters; the cycle list is spliced into the text.
        /// </summary>
        public DataTable RetrieveAllowanceCount(string PERIOD1, string PERIOD2, string CYCLE, bool SHOW_ZERO_COLUMNS, DbConnect Conn_Obj)
        {
            DataTable ODT = new DataTable();

            // The CYCLE quoting first doubles single quotes and only then turns each comma into
            // ','. Example: "E,M" becomes E','M, giving IN ('E','M'); reversing the two Replace
            // calls would double the quotes just inserted. UNION also removes codes found in both
            // branches. When SHOW_ZERO_COLUMNS is false, only rows with AMT_EE > 0 contribute.
            string sSQL = "SELECT DISTINCT P1.PAYCODE FROM P_HTRX P1 WHERE P1.PERIOD IN (@PERIOD1,@PERIOD2) AND P1.CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND P1.TRANSTYPE='ALLOW' " + (SHOW_ZERO_COLUMNS ? "" : " AND P1.AMT_EE > 0 ")
                        + "UNION SELECT DISTINCT P2.PAYCODE FROM P_HTRX P2 WHERE P2.PERIOD IN (@PERIOD1,@PERIOD2) AND P2.CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND P2.TRANSTYPE='OVERTIME' " + (SHOW_ZERO_COLUMNS ? "" : " AND P2.AMT_EE > 0 ");
            sSQL = sSQL.Replace("@", Conn_Obj.ParamSyntax);
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {Conn_Obj.ParamSyntax + "PERIOD1", PERIOD1},
                {Conn_Obj.ParamSyntax + "PERIOD2", PERIOD2}
            };
            
            // FillTable fills ODT by reference. This method does not read dbconn.ErrMsg, so the
            // caller receives whatever table FillTable leaves.
            Conn_Obj.FillTable(sSQL, Conn_Obj.dbTrans, ref ODT, sqlParam);
            return ODT;
        }

        /// <summary>
        /// Returns a single row of nine summary amounts for one employee, period and set of cycles.
        /// Each amount comes from its own scalar subquery on a fixed pay code.
        /// </summary>
        public DataTable RetrieveTRXData(string EMP_NO, string PERIOD, string CYCLE, DbConnect Conn_Obj)
        {
            DataTable ODT = new DataTable();

            // Each subquery wraps SUM in COALESCE, so a pay code with no rows yields 0 rather than
            // NULL, and the outer SELECT with no FROM always produces exactly one row. CPFEMPEE
            // and CPFEMPER read the same CPFEMP rows but sum AMT_EE and AMT_ER respectively, and
            // SDF sums AMT_ER. The cycle list is quoted as in RetrieveAllowanceCount, nine times
            // over.
            string sSQL = "SELECT (SELECT COALESCE(SUM(AMT_EE),0) FROM P_HTRX WHERE PAYCODE='BASIC' AND PERIOD=@PERIOD AND CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND EMPCODE=@EMPCODE) AS 'BASIC', "
                        + "(SELECT COALESCE(SUM(AMT_EE),0) FROM P_HTRX WHERE PAYCODE='TOTAL_ALLOWANCE' AND PERIOD=@PERIOD AND CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND EMPCODE=@EMPCODE) AS 'TOTAL_ALLOWANCE', "
                        + "(SELECT COALESCE(SUM(AMT_EE),0) FROM P_HTRX WHERE PAYCODE='TOTAL_DEDUCTION' AND PERIOD=@PERIOD AND CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND EMPCODE=@EMPCODE) AS 'TOTAL_DEDUCTION', "
                        + "(SELECT COALESCE(SUM(AMT_EE),0) FROM P_HTRX WHERE PAYCODE='GROSS_WAGE' AND PERIOD=@PERIOD AND CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND EMPCODE=@EMPCODE) AS 'GROSS_WAGE', "
                        + "(SELECT COALESCE(SUM(AMT_EE),0) FROM P_HTRX WHERE PAYCODE='CPFEMP' AND PERIOD=@PERIOD AND CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND EMPCODE=@EMPCODE) AS 'CPFEMPEE', "
                        + "(SELECT COALESCE(SUM(AMT_ER),0) FROM P_HTRX WHERE PAYCODE='CPFEMP' AND PERIOD=@PERIOD AND CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND EMPCODE=@EMPCODE) AS 'CPFEMPER', "
                        + "(SELECT COALESCE(SUM(AMT_EE),0) FROM P_HTRX WHERE PAYCODE='FWL' AND PERIOD=@PERIOD AND CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND EMPCODE=@EMPCODE) AS 'FWL', "
                        + "(SELECT COALESCE(SUM(AMT_ER),0) FROM P_HTRX WHERE PAYCODE='SDF' AND PERIOD=@PERIOD AND CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND EMPCODE=@EMPCODE) AS 'SDF', "
                        + "(SELECT COALESCE(SUM(AMT_EE),0) FROM P_HTRX WHERE PAYCODE='NETT_WAGE' AND PERIOD=@PERIOD AND CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND EMPCODE=@EMPCODE) AS 'NETT_WAGE' ";
            // One @PERIOD and one @EMPCODE key serve all nine subqueries, since every occurrence
            // of the same marker binds to the same dictionary entry.
            sSQL = sSQL.Replace("@", Conn_Obj.ParamSyntax);
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {Conn_Obj.ParamSyntax + "PERIOD", PERIOD},
                {Conn_Obj.ParamSyntax + "EMPCODE", EMP_NO}
            };
            Conn_Obj.FillTable(sSQL, Conn_Obj.dbTrans, ref ODT, sqlParam);
            return ODT;
        }

        /// <summary>
        /// Returns the individual overtime rows for one employee, period, cycle list and pay code,
        /// with no summing. An employee with two matching rows yields two rows under the column
        /// name OT1_5C, whatever pay code was asked for.
        /// </summary>
        public DataTable RetrieveOTData(string EMP_NO, string PERIOD, string CYCLE, string PAYCODE, DbConnect Conn_Obj)
        {
            DataTable ODT = new DataTable();

            string sSQL = "SELECT COALESCE(AMT_EE,0) OT1_5C FROM P_HTRX WHERE PERIOD=@PERIOD AND CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND PAYCODE=@PAYCODE AND EMPCODE=@EMPCODE AND TRANSTYPE='OVERTIME'";
            sSQL = sSQL.Replace("@", Conn_Obj.ParamSyntax);
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {Conn_Obj.ParamSyntax + "PERIOD", PERIOD},
                {Conn_Obj.ParamSyntax + "PAYCODE", PAYCODE},
                {Conn_Obj.ParamSyntax + "EMPCODE", EMP_NO}
            };

            Conn_Obj.FillTable(sSQL, Conn_Obj.dbTrans, ref ODT, sqlParam);
            return ODT;
        }

        /// <summary>
        /// Returns an amount for one employee and pay code. It first looks for OVERTIME rows and,
        /// if none gives a value, falls back to the non-negative total of ALLOW rows for the same
        /// code. The parameter dictionary is built once and serves both queries, which use the same
        /// three marker names.
        /// </summary>
        public DataTable RetrieveAWData(string EMP_NO, string PERIOD, string CYCLE, string PAYCODE, DbConnect Conn_Obj)
        {
            DataTable ODT = new DataTable();
            String sSQL = String.Empty;
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {Conn_Obj.ParamSyntax + "PERIOD", PERIOD},
                {Conn_Obj.ParamSyntax + "PAYCODE", PAYCODE},
                {Conn_Obj.ParamSyntax + "EMPCODE", EMP_NO}
            };
            // First attempt: the raw OVERTIME rows, one per record, in a column named AMOUNT.
            sSQL = "SELECT COALESCE(AMT_EE,0) AMOUNT FROM P_HTRX WHERE PERIOD=@PERIOD AND CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND PAYCODE=@PAYCODE AND EMPCODE=@EMPCODE AND TRANSTYPE='OVERTIME'";
            sSQL = sSQL.Replace("@", Conn_Obj.ParamSyntax);

            Conn_Obj.FillTable(sSQL, Conn_Obj.dbTrans, ref ODT, sqlParam);

            // Keeps the overtime result only if at least one row came back and its first AMOUNT
            // converts to a non-empty string; otherwise the allowance query below runs.
            if (ODT != null && ODT.Rows.Count > 0 && ODT.Rows[0]["AMOUNT"] != null && !String.IsNullOrEmpty(ODT.Rows[0]["AMOUNT"].ToString()))
                return ODT;

            // HAVING SUM(AMT_EE) >= 0 with no GROUP BY returns one row only when the total is zero
            // or positive. With no matching rows, the SUM is NULL, the test is not true, and no
            // row is returned. Example: allowance rows of 80 and -30 give one row with AMOUNT 50.
            // Rows of 50 and -80 give none here; RetrieveDEData picks that case up.
            sSQL = "SELECT COALESCE(SUM(AMT_EE), 0) AMOUNT FROM P_HTRX P WHERE P.EMPCODE IS NOT NULL AND P.EMPCODE=@EMPCODE AND TRANSTYPE='ALLOW' AND PAYCODE =@PAYCODE AND P.PERIOD=@PERIOD AND P.CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') HAVING SUM(AMT_EE) >= 0 ";
            sSQL = sSQL.Replace("@", Conn_Obj.ParamSyntax);
            // FillTable receives the same ODT variable by reference again. What it does with the
            // rows from the first query is up to DbConnect.
            Conn_Obj.FillTable(sSQL, Conn_Obj.dbTrans, ref ODT, sqlParam);
            return ODT;
        }

        /// <summary>
        /// Counterpart of the fallback in RetrieveAWData. It sums an employee's ALLOW rows for one
        /// pay code and returns a row only when the total is negative. Together, the two methods
        /// split an allowance code between earnings and deductions by the sign of its total.
        /// </summary>
        public DataTable RetrieveDEData(string EMP_NO, string PERIOD, string CYCLE, string PAYCODE, DbConnect Conn_Obj)
        {
            DataTable ODT = new DataTable();
            String sSQL = String.Empty;

            // Example: ALLOW rows of 50 and -80 give one row with AMOUNT -30. Rows of 80 and -30
            // total 50, so the HAVING test fails and the table comes back empty.
            sSQL = "SELECT COALESCE(SUM(AMT_EE), 0) AMOUNT FROM P_HTRX P WHERE P.EMPCODE IS NOT NULL AND P.EMPCODE=@EMPCODE AND TRANSTYPE='ALLOW' AND PAYCODE =@PAYCODE AND P.PERIOD=@PERIOD AND P.CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') HAVING SUM(AMT_EE) < 0 ";
            sSQL = sSQL.Replace("@", Conn_Obj.ParamSyntax);
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {Conn_Obj.ParamSyntax + "PERIOD", PERIOD},
                {Conn_Obj.ParamSyntax + "PAYCODE", PAYCODE},
                {Conn_Obj.ParamSyntax + "EMPCODE", EMP_NO}
            };
            Conn_Obj.FillTable(sSQL, Conn_Obj.dbTrans, ref ODT, sqlParam);
            return ODT;
        }

        /// <summary>
        /// Lists distinct pay codes that can act as deductions in either of two periods: ALLOW,
        /// ABSENT, NPL_DAY and NPL_HOUR transaction types for the given cycles.
        /// </summary>
        public DataTable RetrieveDeductionCount(string PERIOD1, string PERIOD2, bool SHOW_ZERO_COLUMNS, string CYCLE, DbConnect Conn_Obj)
        {
            DataTable ODT = new DataTable();

            // When SHOW_ZERO_COLUMNS is false, only rows with a negative AMT_EE count, so an
            // allowance code with only positive entries is left out. When it is true, every code
            // of those types appears.
            string sSQL = "SELECT DISTINCT PAYCODE FROM P_HTRX P WHERE P.PERIOD IN (@PERIOD1,@PERIOD2) AND P.CYCLE IN ('" + CYCLE.Replace("'", "''").Replace(",", "','") + "') AND TRANSTYPE IN ('ALLOW', 'ABSENT', 'NPL_DAY', 'NPL_HOUR') " + (SHOW_ZERO_COLUMNS ? "" : "AND P.AMT_EE < 0 ");
            sSQL = sSQL.Replace("@", Conn_Obj.ParamSyntax);
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {Conn_Obj.ParamSyntax + "PERIOD1", PERIOD1},
                {Conn_Obj.ParamSyntax + "PERIOD2", PERIOD2}
            };

            Conn_Obj.FillTable(sSQL, Conn_Obj.dbTrans, ref ODT, sqlParam);

            return ODT;
        }



        /// <summary>
        /// Groups and totals P_HTRX rows for a chart, labelled by the CODE description of the
        /// group-by field. It chooses whether to filter on pay code or transaction type, and
        /// whether to sum decrypted AMT_EE or FREQUENCY, from graphicgroup.ReportType. It then
        /// restricts rows to the chosen group values, cycles and period range.
        /// </summary>
        public DataTable LoadCodeDescriptionandSumEmployeeAmountbyGraphicGroupandQuery(Query query, GraphicGroup graphicgroup, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            try
            {
                // Maps the cleaned group-by type to a P_HTRX column name through
                // GetFieldNamebyCode, for example DEP to Department. That name serves both as the
                // column in the join and condition and as the prefix of the generated marker
                // names.
                string fieldname = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(graphicgroup.GroupBy.SearchType));
                // String.Split always returns at least one element, so both loops below run at
                // least once even for an empty Cycles or SearchParam string. An empty string
                // yields one empty value.
                string[] spcycles = graphicgroup.Cycles.Split(',');
                string[] spgsearchparam = graphicgroup.GroupBy.SearchParam.Split(',');
                string nvargroup1 = "";
                string nvarfrequency = "";
                // The comparisons are exact and case-sensitive. BASIC, GROSS_WAGE and CPF_WAGE are
                // pay codes, so they filter on PayCode; every other report type is treated as a
                // transaction type and filters on TransType.
                if ((graphicgroup.ReportType == "BASIC") || (graphicgroup.ReportType == "GROSS_WAGE") || graphicgroup.ReportType == "CPF_WAGE")
                {
                    nvargroup1 = "PayCode";
                }
                else
                {
                    nvargroup1 = "TransType";
                }
                // Amount-style report types sum the decrypted AMT_EE column. Any other type sums
                // FREQUENCY, and its name is upper-cased with the text AMOUNT stripped before it
                // is used as the TransType value. For example, 'otamount' becomes 'OT', so rows
                // with TransType 'OT' have their FREQUENCY totalled.
                if ((graphicgroup.ReportType == "BASIC") || (graphicgroup.ReportType == "GROSS_WAGE") || (graphicgroup.ReportType == "CPF_WAGE") || (graphicgroup.ReportType == "OVERTIME") || (graphicgroup.ReportType == "NPL_DAY") || (graphicgroup.ReportType == "NPL_HOUR") || (graphicgroup.ReportType == "ABSENT"))
                {
                    nvarfrequency = Query.Decrypt("AMT_EE", dbconn.IsEncrypt);
                }
                else
                {
                    nvarfrequency = "FREQUENCY";
                    // These assignments change ReportType on the graphicgroup object passed in, so
                    // the caller sees the cleaned value after the call.
                    graphicgroup.ReportType = graphicgroup.ReportType.ToUpper().Replace("AMOUNT", "");
                }
                graphicgroup.ReportType = MiscDAL.RemoveAllKeyValue(graphicgroup.ReportType);
                // The LEFT JOIN to CODE takes the description from the category named by the raw
                // SearchType; rows without a matching code still count, under a NULL ITEM. The
                // INNER JOIN to EMPLOYEE drops transaction rows with no employee record, and gives
                // the query fragments EMPLOYEE columns to test. The fragments are concatenated
                // with no separator, so each must start with its own space and AND.
                String sql = "select RTRIM([DESC]) as ITEM,Sum(" + nvarfrequency + ")AMT from P_HTRX left join CODE " +
                             "on CODE.Code=P_HTRX." + fieldname + " and CODE.Category=@Category " +
                             "inner join EMPLOYEE on EMPLOYEE.Emp_no=P_HTRX.empcode " +
                             "where " + nvargroup1 + "=@" + nvargroup1 + " " + query.XQuery + query.UQuery + query.WQuery + " and PERIOD between @periodfrom and @periodto " +
                             "and {Condition} group by [DESC]";
                String condition = "";
                // The filter value is keyed by the chosen column name itself, PayCode or
                // TransType, matching the @PayCode or @TransType marker written into the SQL text
                // above.
                param = new Dictionary<String, object> {
                    {dbconn.ParamSyntax + "periodfrom", graphicgroup.PeriodFrom.Value},
                    {dbconn.ParamSyntax + "periodto", graphicgroup.PeriodTo.Value},
                    {dbconn.ParamSyntax + "Category", graphicgroup.GroupBy.SearchType},
                    {dbconn.ParamSyntax + nvargroup1, graphicgroup.ReportType}
                };
                // Builds one OR group over the group-by values. Example: SearchParam "D1,D2" with
                // field Department gives (P_HTRX.Department=@Department0 OR
                // P_HTRX.Department=@Department1 ), with keys Department0 = D1 and Department1 =
                // D2.
                for (int j = 0; j < spgsearchparam.Length; j++)
                {
                    if (j == 0)
                    {
                        condition = "(";
                    }
                    condition += "P_HTRX." + fieldname + "=@" + fieldname + j;
                    if (spgsearchparam.Length == (j + 1))
                    {
                        condition += " ) ";
                    }
                    else
                    {
                        condition += " OR ";
                    }
                    param.Add(dbconn.ParamSyntax + fieldname + j, spgsearchparam[j]);
                }
                // Appends a second OR group for the cycles, joined with "and (" because the first
                // group already wrote text. Example: Cycles "E,M" adds and (P_HTRX.Cycle=@Cycle0
                // OR P_HTRX.Cycle=@Cycle1 ).
                for (int j = 0; j < spcycles.Length; j++)
                {
                    if (j == 0)
                    {
                        if (condition.Trim().Length == 0)
                        {
                            condition += "(";
                        }
                        else
                        {
                            condition += "and (";
                        }
                    }
                    condition += "P_HTRX.Cycle=@Cycle" + j;
                    if (spcycles.Length == (j + 1))
                    {
                        condition += " ) ";
                    }
                    else
                    {
                        condition += " OR ";
                    }
                    param.Add(dbconn.ParamSyntax + "Cycle" + j, spcycles[j]);
                }
                // Fills {Condition} before rewriting markers, so the generated @Department0 and
                // @Cycle0 style markers are converted along with the rest.
                sql = sql.Replace("{Condition}", condition);
                sql = sql.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }
        /// <summary>
        /// Same chart query as LoadCodeDescriptionandSumEmployeeAmountbyGraphicGroupandQuery, with
        /// the same ReportType handling, group-value and cycle conditions. The difference is that
        /// rows are labelled and grouped by the company name from Companies, joined on
        /// P_HTRX.Company.
        /// </summary>
        public DataTable LoadCompanyNameandSumEmployeeAmountbyGraphicGroupandQuery(Query query, GraphicGroup graphicgroup, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            try
            {
                string fieldname = GetFieldNamebyCode(MiscDAL.RemoveAllKeyValue(graphicgroup.GroupBy.SearchType));
                string[] spcycles = graphicgroup.Cycles.Split(',');
                string[] spgsearchparam = graphicgroup.GroupBy.SearchParam.Split(',');
                string nvargroup1 = "";
                string nvarfrequency = "";
                if ((graphicgroup.ReportType == "BASIC") || (graphicgroup.ReportType == "GROSS_WAGE") || graphicgroup.ReportType == "CPF_WAGE")
                {
                    nvargroup1 = "PayCode";
                }
                else
                {
                    nvargroup1 = "TransType";
                }
                if ((graphicgroup.ReportType == "BASIC") || (graphicgroup.ReportType == "GROSS_WAGE") || (graphicgroup.ReportType == "CPF_WAGE") || (graphicgroup.ReportType == "OVERTIME") || (graphicgroup.ReportType == "NPL_DAY") || (graphicgroup.ReportType == "NPL_HOUR") || (graphicgroup.ReportType == "ABSENT"))
                {
                    nvarfrequency = Query.Decrypt("AMT_EE", dbconn.IsEncrypt);
                }
                else
                {
                    nvarfrequency = "FREQUENCY";
                    graphicgroup.ReportType = graphicgroup.ReportType.ToUpper().Replace("AMOUNT", "");
                }
                graphicgroup.ReportType = MiscDAL.RemoveAllKeyValue(graphicgroup.ReportType);
                // Rows whose Company has no Companies entry still count, under a NULL ITEM,
                // because of the LEFT JOIN; grouping is by CompanyName, so such rows fall into one
                // NULL group.
                String sql = "select RTRIM(CompanyName) as ITEM,Sum(" + nvarfrequency + ")AMT from P_HTRX left join Companies " +
                             "on Companies.CompanyCode=P_HTRX.Company " +
                             "inner join EMPLOYEE on EMPLOYEE.Emp_no=P_HTRX.empcode " +
                             "where " + nvargroup1 + "=@" + nvargroup1 + " " + query.XQuery + query.UQuery + query.WQuery + " and PERIOD between @periodfrom and @periodto " +
                             "and {Condition} group by CompanyName";
                String condition = "";
                param = new Dictionary<String, object> {
                    {dbconn.ParamSyntax + "periodfrom", graphicgroup.PeriodFrom.Value},
                    {dbconn.ParamSyntax + "periodto", graphicgroup.PeriodTo.Value},
                    {dbconn.ParamSyntax + "Category", graphicgroup.GroupBy.SearchType},
                    {dbconn.ParamSyntax + nvargroup1, graphicgroup.ReportType}
                };
                for (int j = 0; j < spgsearchparam.Length; j++)
                {
                    if (j == 0)
                    {
                        condition = "(";
                    }
                    condition += "P_HTRX." + fieldname + "=@" + fieldname + j;
                    if (spgsearchparam.Length == (j + 1))
                    {
                        condition += " ) ";
                    }
                    else
                    {
                        condition += " OR ";
                    }
                    param.Add(dbconn.ParamSyntax + fieldname + j, spgsearchparam[j]);
                }
                for (int j = 0; j < spcycles.Length; j++)
                {
                    if (j == 0)
                    {
                        if (condition.Trim().Length == 0)
                        {
                            condition += "(";
                        }
                        else
                        {
                            condition += "and (";
                        }
                    }
                    condition += "P_HTRX.Cycle=@Cycle" + j;
                    if (spcycles.Length == (j + 1))
                    {
                        condition += " ) ";
                    }
                    else
                    {
                        condition += " OR ";
                    }
                    param.Add(dbconn.ParamSyntax + "Cycle" + j, spcycles[j]);
                }
                sql = sql.Replace("{Condition}", condition);
                sql = sql.Replace("@", dbconn.ParamSyntax);
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }
        /// <summary>
        /// Maps a short group-by code to a P_HTRX column name, case-insensitively: DEP to
        /// Department, CST to COSTCENTER, CAT to Category, and COMPANY or COM to Company. Any other
        /// code returns an empty string. A null code throws on ToUpper.
        /// </summary>
        public static string GetFieldNamebyCode(string code)
        {
            string fieldname = "";
            if (code.ToUpper() == "DEP")
            {
                fieldname = "Department";
            }
            else if (code.ToUpper() == "CST")
            {
                fieldname = "COSTCENTER";
            }
            else if (code.ToUpper() == "CAT")
            {
                fieldname = "Category";
            }
            else if (code.ToUpper() == "COMPANY" || code.ToUpper() == "COM")
            {
                fieldname = "Company";
            }
            return fieldname;
        }
        /// <summary>
        /// Returns at most one period in which the employee already has P_HTRX rows at or after the
        /// progression's effective period, so a non-empty table means processed payroll exists from
        /// that point on. TOP 1 has no ORDER BY, so which qualifying period comes back is not
        /// fixed.
        /// </summary>
        public DataTable CheckProcessRecord(EmployeeProgression emppros, DbConnect dbconn)
        {
            // PERIOD >= @PERIOD is a string comparison. With six-character year-month values it
            // follows calendar order: '202403' >= '202312' is true.
            string sql = "SELECT DISTINCT TOP 1 PERIOD FROM P_HTRX WHERE EMPCODE=@EMPCODE AND PERIOD >=@PERIOD ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE", emppros.Employee.No},
                {dbconn.ParamSyntax + "PERIOD", emppros.EffectivePeriod}
            };
            DataTable dt = new DataTable();
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }
        /// <summary>
        /// Builds a flat row set for a pivot report covering a period range. The first branch
        /// returns every non-trial transaction with a non-zero employee or employer amount. The
        /// second branch adds every non-trial OT1.0C row again with FREQUENCY, AMT_EE and AMT_ER
        /// forced to '0'. The result is ordered by employee number and pay code.
        /// </summary>
        public DataTable GetPivotTableValue(Cycle cycle, Query query, ReportUtility reportUtil, List<Period> periodlst, DbConnect dbconn)
        {

            // Each P_HTRX row is joined to EMPSERV for the same employee and period, so division,
            // section, company and occupation come from that period's service record rather than
            // the employee master. The cycle list is spliced in from cycle.sCycle as-is, so
            // several cycles must already read like E','M.
            String sql = "" +
            "SELECT * FROM (select RTRIM(EMPLOYEE.NATIONAL_CODE) NATIONAL_CODE, CYCLE, RTRIM(B.DIVISION) DIVISION, RTRIM(B.PERIOD) PERIOD, RTRIM(B.SECTION) SECTION, RTRIM(B.COMPANY) COMPANY, RTRIM(P_HTRX.DEPARTMENT) DEPARTMENT, RTRIM(P_HTRX.COSTCENTER) COSTCENTER, \n" +
            "(SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY='OCU' AND CODE=B.OCCUPATION) OCCUPATION, \n" +
            "RTRIM(EMPLOYEE.EMP_NO) EMP_NO, RTRIM(EMPLOYEE.EMP_NAME) EMP_NAME, RTRIM(P_HTRX.PAYCODE) PAYCODE, P_HTRX.FREQUENCY, P_HTRX.AMT_EE, P_HTRX.AMT_ER, P_HTRX.CATEGORY, P_HTRX.HOURLYRATE, RATE \n" + 
            "from P_HTRX,EMPSERV B,EMPLOYEE \n" +
            "where P_HTRX.EMPCODE=B.EMP_NO and P_HTRX.EMPCODE=EMPLOYEE.EMP_NO and B.EMP_NO=EMPLOYEE.EMP_NO \n" +
            "and P_HTRX.PERIOD=B.PERIOD \n" +
            "and B.PERIOD between @FromPeriod and @ToPeriod \n" +
            "and Cycle in ('" + cycle.sCycle + "') \n" +
            "and (P_HTRX.AMT_EE <> 0 OR P_HTRX.AMT_ER <> 0) \n" +
            "and (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) \n";

            // With Printby "1", the fixed fund and levy codes listed here are dropped from the
            // first branch only; the OT1.0C branch never returns them.
            if (reportUtil.Printby == "1")
                sql += "and P_HTRX.PAYCODE NOT IN ('NVC', 'FIXED_SDF', 'FIXED_CPF_EE', 'FIXED_CPF_ER', 'FIXED_FWL') \n";

            // WageQuery "Y" adds EMP_NO = '', so only rows for a blank employee number can match.
            // "Q" excludes every employee picked out by the WQuery fragment. Both tests are
            // repeated for the second branch below.
            if (query.WageQuery == "Y")
                sql += "and EMPLOYEE.EMP_NO='' \n";

            if (query.WageQuery == "Q")
                sql = sql + "and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \n";

            sql = sql + query.XQuery + "\n";
            sql = sql + query.UQuery + "\n";

            // Because the first branch drops zero-amount rows and this branch keeps every OT1.0C
            // row, an employee with OT1.0C entries always has at least one OT1.0C row. A non-zero
            // OT1.0C entry appears twice: once with its amounts and once with zeros. UNION ALL
            // keeps both copies.
            sql = sql + "UNION ALL select RTRIM(EMPLOYEE.NATIONAL_CODE) NATIONAL_CODE, CYCLE, RTRIM(B.DIVISION) DIVISION, RTRIM(B.PERIOD) PERIOD, RTRIM(B.SECTION) SECTION, RTRIM(B.COMPANY) COMPANY, RTRIM(P_HTRX.DEPARTMENT) DEPARTMENT, \n" +
            "RTRIM(P_HTRX.COSTCENTER) COSTCENTER, (SELECT RTRIM([DESC]) FROM CODE WHERE CATEGORY='OCU' AND CODE=B.OCCUPATION) OCCUPATION, \n" +
            "RTRIM(EMPLOYEE.EMP_NO) EMP_NO, RTRIM(EMPLOYEE.EMP_NAME) EMP_NAME, \n" +
            "RTRIM(P_HTRX.PAYCODE) PAYCODE, '0' FREQUENCY, '0' AMT_EE, '0' AMT_ER, P_HTRX.CATEGORY, RTRIM(P_HTRX.HOURLYRATE) HOURLYRATE, RTRIM(RATE) RATE \n" +
            "from P_HTRX,EMPSERV B,EMPLOYEE \n" +
            "where P_HTRX.EMPCODE=B.EMP_NO and P_HTRX.EMPCODE=EMPLOYEE.EMP_NO and B.EMP_NO=EMPLOYEE.EMP_NO \n" +
            "and P_HTRX.PERIOD=B.PERIOD \n" +
            "and B.PERIOD between @FromPeriod and @ToPeriod \n" +
            "and Cycle in ('" + cycle.sCycle + "') \n"+
            "AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) \n";

            if (query.WageQuery == "Y")
                sql += "and EMPLOYEE.EMP_NO='' \n";

            if (query.WageQuery == "Q")
                sql = sql + " and EMPLOYEE.EMP_NO not in (select EMP_NO from EMPLOYEE where EMP_NO<>'' " + query.WQuery + ") \n";

            sql = sql + query.XQuery + "\n";
            sql = sql + query.UQuery + "\n";

            // The closing AND PAYCODE='OT1.0C' follows the XQuery and UQuery text, so it applies
            // to the second branch after the caller's fragments; the derived table is aliased A
            // for the ORDER BY.
            sql += "AND PAYCODE='OT1.0C')A ORDER BY A.EMP_NO, A.PAYCODE";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            // periodlst must hold at least two entries: index 0 binds the start of the range and
            // index 1 the end; both ends are inclusive under BETWEEN.
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "FromPeriod", periodlst[0].Value},
                {dbconn.ParamSyntax + "ToPeriod", periodlst[1].Value}
            };
            DataTable dt = new DataTable();
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }
        /// <summary>
        /// Returns the total employer amount for one pay code in one period across all employees
        /// and cycles, rounded to two decimals by the conversion to decimal(18,2).
        /// </summary>
        public double GetAMT_ER(string cYPeriod, string ALLOW_CODE, DbConnect dbconn)
        {
            // TRIAL_RUN <> 'T' is not true when TRIAL_RUN is NULL, so rows with no trial flag are
            // left out here. This differs from the queries that add OR TRIAL_RUN IS NULL.
            string Sql = "SELECT convert(decimal(18,2),SUM(ISNULL(AMT_ER,0))) AMT_ER " +
                        " FROM P_HTRX" +
                        " WHERE TRIAL_RUN <> 'T' AND PERIOD=@PERIOD " +
                        "AND PAYCODE=@PAYCODE";
            Sql = Sql.Replace("@", dbconn.ParamSyntax);
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", cYPeriod},
                {dbconn.ParamSyntax + "PAYCODE", ALLOW_CODE}
            };

            double dTotAmtee = 0;

            // The flag passed here takes the place of dbconn.dbTrans used elsewhere. The scalar
            // lands in dTotAmtee by reference, which starts at 0.
            dbconn.ExecuteScalar(Sql, true, ref dTotAmtee, sqlParam);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }

            return dTotAmtee;
        }
        /// <summary>
        /// Same employer total, restricted to the given cycles and to employees matched by the
        /// XQuery and UQuery fragments. EMPSERV is joined for the same employee and period so those
        /// fragments can refer to service-record columns.
        /// </summary>
        public double GetAMT_ER(string cYPeriod, string ALLOW_CODE, string cycle, Query query, DbConnect dbconn)
        {
            // The cycle is spliced inside IN ('...') without quote handling, so several cycles
            // must be passed already joined, as in E','M. The fragments follow the closing bracket
            // directly and must carry their own leading space and AND.
            string Sql = "SELECT convert(decimal(18,2),SUM(ISNULL(AMT_ER,0))) AMT_ER " +
                        "FROM EMPLOYEE " +
                        "INNER JOIN P_HTRX ON EMPLOYEE.EMP_NO = P_HTRX.EMPCODE " +
                        "INNER JOIN EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO AND EMPSERV.PERIOD = P_HTRX.PERIOD " +
                        "WHERE TRIAL_RUN <> 'T' AND P_HTRX.PERIOD=" + dbconn.ParamSyntax + "PERIOD " +
                        "AND PAYCODE=" + dbconn.ParamSyntax + "PAYCODE " +
                        "AND Cycle IN ('" + cycle + "')" +
                        query.XQuery + query.UQuery;
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", cYPeriod},
                {dbconn.ParamSyntax + "PAYCODE", ALLOW_CODE}
            };

            double dTotAmtee = 0;

            dbconn.ExecuteScalar(Sql, true, ref dTotAmtee, sqlParam);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }

            return dTotAmtee;
        }

        /// <summary>
        /// Returns one row per company with the rounded employer total for one pay code, period and
        /// cycle list, over non-trial rows and employees matched by the query fragments.
        /// </summary>
        public DataTable GetAMT_ERbyCompany(string cYPeriod, string ALLOW_CODE, string cycle, Query query, DbConnect dbconn)
        {
            // EMPLOYEE and P_HTRX are joined in the WHERE clause on EMP_NO = EMPCODE. GROUP BY is
            // appended straight after UQuery, so that fragment, or the cycle bracket if both are
            // empty, is what separates the text from the keyword.
            string Sql = "SELECT convert(decimal(18,2),SUM(ISNULL(AMT_ER,0))) AMT_ER,COMPANY " +
                        " FROM EMPLOYEE,P_HTRX" +
                        " WHERE TRIAL_RUN <> 'T' AND EMPLOYEE.EMP_NO=P_HTRX.EMPCODE AND PERIOD=" + dbconn.ParamSyntax + "PERIOD " +
                        "AND PAYCODE=" + dbconn.ParamSyntax + "PAYCODE " +
                        "AND Cycle IN ('" + cycle + "')" +
                        query.XQuery + query.UQuery + "GROUP BY COMPANY";
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", cYPeriod},
                {dbconn.ParamSyntax + "PAYCODE", ALLOW_CODE}
            };

            DataTable dtTotAmtee = new DataTable();
            dbconn.FillTable(Sql, true, ref dtTotAmtee, sqlParam);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }

            return dtTotAmtee;
        }

        /// <summary>
        /// Returns rounded employer totals for one pay code, period and cycle list, grouped by
        /// whatever column expression the caller passes in group. That text is both selected and
        /// grouped on, and query.cQuery adds a further fragment after XQuery and UQuery.
        /// </summary>
        public DataTable GetAMT_ERbyGroup(string cYPeriod, string group, string ALLOW_CODE, string cycle, Query query, DbConnect dbconn)
        {
            string Sql = "SELECT convert(decimal(18,2),SUM(ISNULL(AMT_ER,0))) AMT_ER, " + group +
                        "  FROM EMPLOYEE,P_HTRX" +
                        " WHERE TRIAL_RUN <> 'T' AND EMPLOYEE.EMP_NO=P_HTRX.EMPCODE AND PERIOD=" + dbconn.ParamSyntax + "PERIOD " +
                        "AND PAYCODE=" + dbconn.ParamSyntax + "PAYCODE " +
                        "AND Cycle IN ('" + cycle + "')" +
                        query.XQuery + query.UQuery + query.cQuery + "GROUP BY  " + group;
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", cYPeriod},
                {dbconn.ParamSyntax + "PAYCODE", ALLOW_CODE}
            };

            DataTable dtTotAmtee = new DataTable();
            dbconn.FillTable(Sql, true, ref dtTotAmtee, sqlParam);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }

            return dtTotAmtee;
        }

        /// <summary>
        /// Per-company employer totals like GetAMT_ERbyCompany, but joined to EMPSERV for the same
        /// employee and period, so the XQuery, UQuery and cQuery fragments can filter on
        /// service-record columns. Grouping uses P_HTRX.COMPANY.
        /// </summary>
        public DataTable GetAMT_ERbyCompanyAndQuery(string cYPeriod, string ALLOW_CODE, string cycle, Query query, DbConnect dbconn)
        {
            string Sql = "SELECT convert(decimal(18,2),SUM(ISNULL(AMT_ER,0))) AMT_ER, P_HTRX.COMPANY " +
                        "FROM EMPLOYEE " +
                        "INNER JOIN P_HTRX ON EMPLOYEE.EMP_NO = P_HTRX.EMPCODE " +
                        "INNER JOIN EMPSERV ON EMPLOYEE.EMP_NO = EMPSERV.EMP_NO AND EMPSERV.PERIOD = P_HTRX.PERIOD " +
                        "WHERE TRIAL_RUN <> 'T' AND P_HTRX.PERIOD=" + dbconn.ParamSyntax + "PERIOD " +
                        "AND PAYCODE=" + dbconn.ParamSyntax + "PAYCODE " +
                        "AND Cycle IN ('" + cycle + "')" +
                        query.XQuery + query.UQuery + query.cQuery + "GROUP BY P_HTRX.COMPANY";
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", cYPeriod},
                {dbconn.ParamSyntax + "PAYCODE", ALLOW_CODE}
            };

            DataTable dtTotAmtee = new DataTable();
            dbconn.FillTable(Sql, true, ref dtTotAmtee, sqlParam);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }

            return dtTotAmtee;
        }
        /// <summary>
        /// Returns one employee's non-trial ALLOW total for a pay code and period, summed over all
        /// cycles. With no matching rows the SQL SUM is NULL; what then reaches the double is
        /// decided by ExecuteScalar.
        /// </summary>
        public double GetAMT_EE(string cYPeriod, string EMP_NO, string ALLOW_CODE, DbConnect dbconn)
        {
            string Sql = "SELECT SUM(AMT_EE)" +
                        " FROM P_HTRX" +
                        " WHERE TRANSTYPE='ALLOW' AND TRIAL_RUN <> 'T' AND EMPCODE=@EMPCODE AND PERIOD=@PERIOD AND PAYCODE=@PAYCODE";
            Sql = Sql.Replace("@", dbconn.ParamSyntax);
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE", EMP_NO},
                {dbconn.ParamSyntax + "PERIOD", cYPeriod},
                {dbconn.ParamSyntax + "PAYCODE", ALLOW_CODE}
            };

            double dTotAmtee = 0;

            dbconn.ExecuteScalar(Sql, true, ref dTotAmtee, sqlParam);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }

            return dTotAmtee;
        }

        /// <summary>
        /// Returns one employee's non-trial total of AMT_EE for a transaction type and period, over
        /// all pay codes and cycles. The employee number is trimmed before binding, so trailing
        /// spaces on employee.No do not stop the match.
        /// </summary>
        public double GetAMT_EE_ByTRANTYPE(String TRANSTYPE, Employee employee, string cYPeriod, DbConnect dbconn)
        {
            double dTotAmtee = 0;
            string Sql = "SELECT SUM(AMT_EE)" +
                        " FROM P_HTRX " +
                        "WHERE TRANSTYPE=@TRANSTYPE AND TRIAL_RUN <> 'T' AND EMPCODE=@EMPCODE AND PERIOD=@PERIOD";
            Sql = Sql.Replace("@", dbconn.ParamSyntax);
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "TRANSTYPE", TRANSTYPE},
                {dbconn.ParamSyntax + "EMPCODE", employee.No.Trim()},
                {dbconn.ParamSyntax + "PERIOD", cYPeriod}
            };

            dbconn.ExecuteScalar(Sql, true, ref dTotAmtee, sqlParam);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }

            return dTotAmtee;
        }

        /// <summary>
        /// Get total paid wage
        /// </summary>
        public double GetTotalSalaryNew(string EMP_NO, Period period, DbConnect dbconn)
        {
            // Sums every AMT_EE row for the employee and period, across all pay codes, cycles and
            // trial flags. COALESCE makes an employee with no rows return 0.
            double i = 0;
            string sql = "SELECT COALESCE(SUM(AMT_EE), 0) FROM P_HTRX WHERE EMPCODE=@EMPCODE\r\n"
                        + "AND PERIOD=@PERIOD";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE", EMP_NO},
                {dbconn.ParamSyntax + "PERIOD", period.Value}
            };

            dbconn.ExecuteScalar(sql, true, ref i, sqlParam);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }

            return i;
        }

        /// <summary>
        /// Deletes every P_HTRX row for one period and cycle, for all employees and both trial
        /// states, inside dbconn.dbTrans.
        /// </summary>
        public void DeleteDataByPeriodAndCycle(PHtrx obj, DbConnect dbconn)
        {
            String sql = "DELETE FROM P_HTRX WHERE PERIOD=@PERIOD AND CYCLE=@CYCLE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", obj.Period.Value},
                {dbconn.ParamSyntax + "CYCLE", obj.Cycle.Code}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
        /// <summary>
        /// Runs the stored procedure SP_SELECTTRANSACTION_FULLTIME for one period and cycle and
        /// returns its table. The employee range, company, department and raw query fragments are
        /// passed as values for the procedure to apply.
        /// </summary>
        public DataTable getGL_Transaction(Period period,Cycle cycle, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {   
            DataTable dt = new DataTable();
            // CYCLE_CHECK starts as the full cycle text. When it contains B, each of the E, M and
            // S tests that matches drops its first four characters; each cut needs at least four
            // characters left or Substring throws. Example: "B','E" contains B and E, so it
            // becomes "E". M and S are then absent and it stays "E". The untrimmed text still goes
            // to Cycle, the trimmed one to CYCLE_CHECK.
            String CYCLE_CHECK = cycle.sCycle;
            if (CYCLE_CHECK.Contains("B"))
            {
                if (CYCLE_CHECK.Contains("E")) CYCLE_CHECK = CYCLE_CHECK.Substring(4, CYCLE_CHECK.Length - 4);
                if (CYCLE_CHECK.Contains("M")) CYCLE_CHECK = CYCLE_CHECK.Substring(4, CYCLE_CHECK.Length - 4);
                if (CYCLE_CHECK.Contains("S")) CYCLE_CHECK = CYCLE_CHECK.Substring(4, CYCLE_CHECK.Length - 4);
            }
            // The IsEncrypt flag is sent along so the procedure can decide whether to decrypt
            // amounts. Unlike most methods, this one has no finally, so param keeps this
            // dictionary after the call.
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "FROMTOSQL", reportUtil.EmpNo},
                {dbconn.ParamSyntax + "Period", period.Value},
                {dbconn.ParamSyntax + "Cycle", cycle.sCycle},
                {dbconn.ParamSyntax + "CYCLE_CHECK", CYCLE_CHECK},
                {dbconn.ParamSyntax + "XQUERY", query.XQuery},
                {dbconn.ParamSyntax + "UQUERY", query.UQuery},
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company},
                {dbconn.ParamSyntax + "DEPARTMENT", reportUtil.DepFrom},
                {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt}
            };
            try { 
                dbconn.ExecuteStoredProcedure("SP_SELECTTRANSACTION_FULLTIME", ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
           
            return dt;
        }

        /// <summary>
        /// Overwrites AMT_EE on a single row chosen by its ID. The target is the work table
        /// P_HTRX_TRAX when obj.Is_process is set, otherwise P_HTRX.
        /// </summary>
        public void Update_AmtEE_ID(PHtrx obj, DbConnect dbconn)
        {
            String crtTablename = obj.Is_process ? PHtrxDAL.tablename_temp : PHtrxDAL.tablename;
            // The amount is not a parameter: it is turned to text and passed through
            // Query.Encrypt, which decides from IsEncrypt what expression goes into the SET
            // clause. Only the ID is bound.
            String sql = "UPDATE " + crtTablename + " SET AMT_EE = " + Query.Encrypt(obj.AMTEE.ToString(), dbconn.IsEncrypt) + " WHERE ID=@ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "ID", obj.AutoID}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Sets ADJ_BASIC on the employee's BASIC row of transaction type WAGES for one period and
        /// cycle, in the work table or P_HTRX depending on obj.Is_process. Every matching row is
        /// updated, whatever its trial flag.
        /// </summary>
        public void Update_IsAdjBasic(PHtrx obj, DbConnect dbconn)
        {
            String crtTablename = obj.Is_process ? PHtrxDAL.tablename_temp : PHtrxDAL.tablename;
            String sql = "UPDATE " + crtTablename + " SET ADJ_BASIC = @ADJ_BASIC WHERE EMPCODE=@EMPCODE AND PERIOD=@PERIOD " +
                         "AND CYCLE=@CYCLE AND PAYCODE='BASIC' AND TRANSTYPE='WAGES'";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                  {dbconn.ParamSyntax + "ADJ_BASIC", obj.ADJ_BASIC},
                  {dbconn.ParamSyntax + "EMPCODE", obj.EMPCODE},
                  {dbconn.ParamSyntax + "PERIOD", obj.Period.Value},
                  {dbconn.ParamSyntax + "CYCLE", obj.Cycle.Code}
              };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Runs SP_REUPDATE_EMP_STATUS_EMPSERV_TBL with a period and CPF reference and returns
        /// nothing. Any non-empty ErrMsg becomes an exception. Unlike its neighbours, param is not
        /// cleared afterwards.
        /// </summary>
        public void GenerateEmployeeStatus(PHtrx obj, DbConnect dbconn)
        {
            param = new Dictionary<String, object> {
                    {dbconn.ParamSyntax + "PERIOD", obj.Period},
                    {dbconn.ParamSyntax + "CPFREFERENCE", obj.CpfReference}
                };
            try { 
                dbconn.ExecuteStoredProcedure("SP_REUPDATE_EMP_STATUS_EMPSERV_TBL", param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Returns one summary row for a period and CPF reference. It copies the matching non-trial
        /// rows into a table variable, then computes head counts and totals per fund or levy code
        /// from that copy.
        /// </summary>
        public DataTable CPF_Total(PHtrx obj, DbConnect dbconn)
        {
            // The INSERT step decrypts AMT_EE and AMT_ER once, so the summary subqueries work on
            // plain numbers. Each copied row also carries the period-wide CPFOWWAGE and CPFAWWAGE
            // totals from YTDEMPL; those totals are not limited to the CPF reference. The final
            // SELECT TOP 1 has no ORDER BY, so COMPANY comes from whichever row is returned, while
            // the count and total columns are the same on every row of the period. totCPF and
            // totVolCPF add employer and employee sums together.
            String sql = "Declare @RESULTS TABLE(\n"+
                            "COMPANY NVARCHAR(150),EMPCODE NVARCHAR(12),PERIOD NCHAR(6),CYCLE NCHAR(1), PAYCODE NCHAR(20), AMT_EE FLOAT, AMT_ER FLOAT,\n"+
                            "CPFREFERENCE NVARCHAR(50),TRANSTYPE NVARCHAR(8),CURR_CODE NCHAR(12),\n"+
                            "RATE FLOAT,FREQUENCY FLOAT,TRIAL_RUN NVARCHAR(1),EMP_STATUS NCHAR(2),\n"+
                            "CPFOWWAGE FLOAT,CPFAWWAGE FLOAT\n" +
                            ")\n"+
                            "INSERT INTO @RESULTS\n"+
                            "Select  (SELECT RTRIM(LTRIM([DESC])) FROM Code WHERE Category = 'COM' AND Code = P.COMPANY) COMPANY,\n" +
                            "        P.EMPCODE,P.PERIOD,  P.CYCLE,  P.PAYCODE, " + Query.Decrypt("P.AMT_EE", dbconn.IsEncrypt) + " AMT_EE, " + Query.Decrypt("P.AMT_ER", dbconn.IsEncrypt) + " AMT_ER, \n" +
                            "P.CPFREFERENCE, P.TRANSTYPE, P.CURR_CODE, P.RATE RATE, P.FREQUENCY, P.TRIAL_RUN,ES.EMP_STATUS,\n"+
                            "(SELECT ISNULL(SUM(ISNULL(" + Query.Decrypt("CPFOWWAGE", dbconn.IsEncrypt) + ",0)),0) FROM YTDEMPL WHERE PERIOD=P.PERIOD ) CPFOWWAGE,\n"+
                            "(SELECT ISNULL(SUM(ISNULL(" + Query.Decrypt("CPFAWWAGE", dbconn.IsEncrypt) + ",0)),0) FROM YTDEMPL WHERE PERIOD=P.PERIOD ) CPFAWWAGE\n" +
                            "FROM P_HTRX P,EMPSERV ES\n"+
                            "where P.EMPCODE=ES.EMP_NO\n"+
                            "AND P.PERIOD=ES.PERIOD\n"+
                            "AND (P.TRIAL_RUN <> 'T' OR P.TRIAL_RUN IS NULL)\n"+
                            "AND P.Period=@Period\n"+
                            "AND P.CPFREFERENCE=@CPFNO\n"+
                            "SELECT TOP 1 COMPANY,PERIOD,\n"+
                            "    (Select count(Distinct(R1.CYCLE)) from @RESULTS R1 where R1.Period=R.Period ) ctCycle,\n" +
                            "    (Select count(Distinct(R1.EMPCODE)) from @RESULTS R1 where R1.Period=R.Period ) ctEmp,\n"+
                            "    (SELECT count(Distinct(R1.EMPCODE)) from @RESULTS R1 WHERE R1.PAYCODE = 'CDAC' AND R1.PERIOD=R.PERIOD) CDAC_COUNT,\n" +
                            "    (SELECT count(Distinct(R1.EMPCODE)) from @RESULTS R1 WHERE R1.PAYCODE = 'SINDA' AND R1.PERIOD=R.PERIOD) SINDA_COUNT,\n" +
                            "    (SELECT count(Distinct(R1.EMPCODE)) from @RESULTS R1 WHERE R1.PAYCODE = 'MOSQ' AND R1.PERIOD=R.PERIOD) MOSQ_COUNT,\n" +
                            "    (SELECT count(Distinct(R1.EMPCODE)) from @RESULTS R1 WHERE R1.PAYCODE = 'COMC' AND R1.PERIOD=R.PERIOD) COMC_COUNT,\n" +
                            "    (SELECT count(Distinct(R1.EMPCODE)) from @RESULTS R1 WHERE R1.PAYCODE = 'EUCF' AND R1.PERIOD=R.PERIOD) EUCF_COUNT,\n" +
                            "    (SELECT ISNULL(SUM(ISNULL(R1.AMT_EE,0)),0) from @RESULTS R1 WHERE R1.PAYCODE = 'CPF' AND R1.PERIOD=R.PERIOD) totCPFEMPEE,\n" +
                            "    (SELECT ISNULL(SUM(ISNULL(R1.AMT_ER,0)),0) from @RESULTS R1 WHERE R1.PAYCODE = 'CPF' AND R1.PERIOD=R.PERIOD) totCPFEMPER,\n" +
                            "    (SELECT ISNULL(SUM(ISNULL(R1.AMT_ER,0)),0) from @RESULTS R1 WHERE R1.PAYCODE = 'FWL' AND R1.PERIOD=R.PERIOD)  totFWL,\n" +
                            "    (SELECT ISNULL(SUM(ISNULL(R1.AMT_ER,0)),0) from @RESULTS R1 WHERE R1.PAYCODE = 'SDF' AND R1.PERIOD=R.PERIOD)  totSDF,\n" +
                            "    (SELECT ISNULL(SUM(ISNULL(R1.AMT_EE,0)),0) from @RESULTS R1 WHERE R1.PAYCODE = 'COMC' AND R1.PERIOD=R.PERIOD)  totCOMC,\n" +
                            "    (SELECT ISNULL(SUM(ISNULL(R1.AMT_EE,0)),0) from @RESULTS R1 WHERE R1.PAYCODE = 'SINDA' AND R1.PERIOD=R.PERIOD)  totSINDA,\n" +
                            "    (SELECT ISNULL(SUM(ISNULL(R1.AMT_EE,0)),0) from @RESULTS R1 WHERE R1.PAYCODE = 'EUCF' AND R1.PERIOD=R.PERIOD)  totEUCF,\n" +
                            "    (SELECT ISNULL(SUM(ISNULL(R1.AMT_EE,0)),0) from @RESULTS R1 WHERE R1.PAYCODE = 'CDAC' AND R1.PERIOD=R.PERIOD)  totCDAC,\n"+
                            "    (SELECT ISNULL(SUM(ISNULL(R1.AMT_EE,0)),0) from @RESULTS R1 WHERE R1.PAYCODE = 'MOSQ' AND R1.PERIOD=R.PERIOD)  totMOSQ,\n" +
                            "    CPFOWWAGE,\n" +
                            "    CPFAWWAGE,\n" +
                            "    (SELECT ISNULL(SUM(ISNULL(R1.AMT_ER,0)),0) + ISNULL(SUM(ISNULL(R1.AMT_EE,0)),0) from @RESULTS R1 WHERE R1.PAYCODE = 'TOTAL_CPF' AND R1.PERIOD=R.PERIOD)  totCPF,\n" +
                            "    (SELECT ISNULL(SUM(ISNULL(R1.AMT_ER,0)),0) + ISNULL(SUM(ISNULL(R1.AMT_EE,0)),0) from @RESULTS R1 WHERE R1.PAYCODE = 'VOLCPF' AND R1.PERIOD=R.PERIOD)  totVolCPF\n" +
                            "FROM @RESULTS R\n" +
                            "WHERE PERIOD=@Period";
            // The table variable's name also starts with @, so this rewrite changes it together
            // with the parameter markers.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // Only the period and the CPF reference are bound, under the names Period and CPFNO,
            // matching @Period and @CPFNO in the INSERT and final SELECT.
            param = new Dictionary<String, object> {
                    {dbconn.ParamSyntax + "Period", obj.Period.Value},
                    {dbconn.ParamSyntax + "CPFNO", obj.CpfReference}
                };

            try { 
                DataTable dt = new DataTable();
                dbconn.FillTable(sql, dbconn.dbTrans, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Inserts one P_HTRX row from a ModifyRecord. Codes, currencies, period, cycle, sequence
        /// number, batch group, CPF reference and org fields are bound as parameters. RATE, AMT_EE,
        /// CV_AMT_EE and FAMOUNT_EE are written into the SQL text through Query.Encrypt.
        /// </summary>
        public void InsertModifyRecrod(ModifyRecord obj, DbConnect dbconn)
        {
            // The VALUES list has to stay in the same order as the column list. The four
            // Query.Encrypt expressions sit between @EXCHANGE_RATE and @FREQUENCY because RATE,
            // AMT_EE, CV_AMT_EE and FAMOUNT_EE sit there in the columns.
            String sql = "INSERT INTO P_HTRX (EMPCODE,PAYCODE,TRIAL_RUN,FCURR_CODE,SCURR_CODE,SPLIT_AMT,CPFREFERENCE,\n" +
                         " EXCHANGE_RATE,RATE,AMT_EE,CV_AMT_EE,FAMOUNT_EE,FREQUENCY,TRANSTYPE,\n" +
                         " PERIOD,CYCLE,NO,BATCH_GROUP,DEPARTMENT,COSTCENTER,CATEGORY,COMPANY)\n" +
                         " VALUES(@EMPCODE,@PAYCODE,@TRIAL_RUN,@FCURR_CODE,@SCURR_CODE,@SPLIT_AMT,@CPFREFERENCE,\n" +
                         " @EXCHANGE_RATE, \n" + Query.Encrypt(obj.RATE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.CV_AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" +  Query.Encrypt(obj.FAMOUNT_EE.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " @FREQUENCY,@TRANSTYPE,@PERIOD,@CYCLE,@NO,@BATCH_GROUP,@DEPARTMENT,@COSTCENTER,@CATEGORY,@COMPANY) ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO},
                {dbconn.ParamSyntax + "PAYCODE", obj.PAYCODE},
                {dbconn.ParamSyntax + "TRIAL_RUN", obj.TRIAL_RUN},
                {dbconn.ParamSyntax + "FCURR_CODE", obj.FCURR_CODE},
                {dbconn.ParamSyntax + "SCURR_CODE", obj.SCURR_CODE},
                {dbconn.ParamSyntax + "SPLIT_AMT", obj.SPLIT_AMT},
                {dbconn.ParamSyntax + "EXCHANGE_RATE", obj.EXCHANGE_RATE},
                {dbconn.ParamSyntax + "FREQUENCY", obj.FREQUENCY},
                {dbconn.ParamSyntax + "TRANSTYPE", obj.TRANSTYPE},
                {dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {dbconn.ParamSyntax + "NO", obj.NO},
                {dbconn.ParamSyntax + "BATCH_GROUP", obj.BATCH_GROUP},
                {dbconn.ParamSyntax + "CPFREFERENCE",obj.CPFREFERENCE},
                {dbconn.ParamSyntax + "DEPARTMENT",obj.DEPARTMENT},
                {dbconn.ParamSyntax + "COSTCENTER",obj.COSTCENTER},
                {dbconn.ParamSyntax + "CATEGORY",obj.CATEGORY},
                {dbconn.ParamSyntax + "COMPANY",obj.COMPANY}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
        /// <summary>
        /// Inserts the same set of P_HTRX columns and values as InsertModifyRecrod, with
        /// BATCH_GROUP and CPFREFERENCE moved to the end of both lists. Amounts are again embedded
        /// through Query.Encrypt, and the rest is bound.
        /// </summary>
        public void InsertModifyRecrodRecalculate(ModifyRecord obj, DbConnect dbconn)
        {
            String sql = "INSERT INTO P_HTRX (EMPCODE,PAYCODE,TRIAL_RUN,FCURR_CODE,SCURR_CODE,SPLIT_AMT,\n" +
                         " EXCHANGE_RATE,RATE,AMT_EE,CV_AMT_EE,FAMOUNT_EE,FREQUENCY,TRANSTYPE,\n" +
                         " PERIOD,CYCLE,NO,DEPARTMENT,COSTCENTER,CATEGORY,COMPANY,BATCH_GROUP,CPFREFERENCE)\n" +
                         " VALUES(@EMPCODE,@PAYCODE,@TRIAL_RUN,@FCURR_CODE,@SCURR_CODE,@SPLIT_AMT,\n" +
                         " @EXCHANGE_RATE, \n" + Query.Encrypt(obj.RATE.ToString(), dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.AMT_EE.ToString(), dbconn.IsEncrypt)  + ",\n" + Query.Encrypt(obj.CV_AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" +  Query.Encrypt(obj.FAMOUNT_EE.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " @FREQUENCY,@TRANSTYPE,@PERIOD,@CYCLE,@NO,@DEPARTMENT,@COSTCENTER,@CATEGORY,@COMPANY,@BATCH_GROUP,@CPFREFERENCE) ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO},
                {dbconn.ParamSyntax + "PAYCODE", obj.PAYCODE},
                {dbconn.ParamSyntax + "TRIAL_RUN", obj.TRIAL_RUN},
                {dbconn.ParamSyntax + "FCURR_CODE", obj.FCURR_CODE},
                {dbconn.ParamSyntax + "SCURR_CODE", obj.SCURR_CODE},
                {dbconn.ParamSyntax + "SPLIT_AMT", obj.SPLIT_AMT},
                {dbconn.ParamSyntax + "EXCHANGE_RATE", obj.EXCHANGE_RATE},
                {dbconn.ParamSyntax + "FREQUENCY", obj.FREQUENCY},
                {dbconn.ParamSyntax + "TRANSTYPE", obj.TRANSTYPE},
                {dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {dbconn.ParamSyntax + "NO", obj.NO},
                {dbconn.ParamSyntax + "DEPARTMENT",obj.DEPARTMENT},
                {dbconn.ParamSyntax + "COSTCENTER",obj.COSTCENTER},
                {dbconn.ParamSyntax + "CATEGORY",obj.CATEGORY},
                {dbconn.ParamSyntax + "COMPANY",obj.COMPANY},
                {dbconn.ParamSyntax + "CPFREFERENCE",obj.CPFREFERENCE},
                {dbconn.ParamSyntax + "BATCH_GROUP", obj.BATCH_GROUP}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
        /// <summary>
        /// Updates one P_HTRX row, found by ID, with the pay code, trial flag, currencies, split
        /// amount, exchange rate, frequency and CPF reference from the ModifyRecord. Rate and the
        /// three amount columns are re-encrypted into the text.
        /// </summary>
        public void UpdateModifyRecord(ModifyRecord obj, DbConnect dbconn)
        {
            String sql = "UPDATE P_HTRX SET \n" +
                         " PAYCODE=@PAYCODE,\n" +
                         " TRIAL_RUN=@TRIAL_RUN,\n" +
                         " FCURR_CODE = @FCURR_CODE,\n" +
                         " SCURR_CODE = @SCURR_CODE,\n" +
                         " SPLIT_AMT = @SPLIT_AMT,\n" +
                         " EXCHANGE_RATE = @EXCHANGE_RATE,\n" +
                         " FREQUENCY = @FREQUENCY,\n" +
                         " CPFREFERENCE = @CPFREFERENCE,\n" +
                         " RATE = " + Query.Encrypt(obj.RATE.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " AMT_EE =" + Query.Encrypt(obj.AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " CV_AMT_EE =" + Query.Encrypt(obj.CV_AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " FAMOUNT_EE =" + Query.Encrypt(obj.FAMOUNT_EE.ToString(),dbconn.IsEncrypt) + "\n" +
                         " WHERE ID = @ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PAYCODE", obj.PAYCODE},
                {dbconn.ParamSyntax + "TRIAL_RUN", obj.TRIAL_RUN},
                {dbconn.ParamSyntax + "FCURR_CODE", obj.FCURR_CODE},
                {dbconn.ParamSyntax + "SCURR_CODE", obj.SCURR_CODE},
                {dbconn.ParamSyntax + "SPLIT_AMT", obj.SPLIT_AMT},
                {dbconn.ParamSyntax + "EXCHANGE_RATE", obj.EXCHANGE_RATE},
                {dbconn.ParamSyntax + "FREQUENCY", obj.FREQUENCY},
                {dbconn.ParamSyntax + "ID", obj.ID},
                {dbconn.ParamSyntax + "CPFREFERENCE", obj.CPFREFERENCE}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Same column updates as UpdateModifyRecord, but the target is chosen by employee, period,
        /// pay code and cycle among rows whose TRIAL_RUN is not 'T'. Every such row is updated.
        /// Rows with a NULL trial flag fail the &lt;&gt; 'T' test and are left unchanged.
        /// </summary>
        public void UpdateModifyRecordByKey(ModifyRecord obj, DbConnect dbconn)
        {
            String sql = "UPDATE P_HTRX SET \n" +
                         " PAYCODE=@PAYCODE,\n" +
                         " TRIAL_RUN=@TRIAL_RUN,\n" +
                         " FCURR_CODE = @FCURR_CODE,\n" +
                         " SCURR_CODE = @SCURR_CODE,\n" +
                         " SPLIT_AMT = @SPLIT_AMT,\n" +
                         " EXCHANGE_RATE = @EXCHANGE_RATE,\n" +
                         " FREQUENCY = @FREQUENCY,\n" +
                         " CPFREFERENCE = @CPFREFERENCE,\n" +
                         " RATE = " + Query.Encrypt(obj.RATE.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " AMT_EE =" + Query.Encrypt(obj.AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " CV_AMT_EE =" + Query.Encrypt(obj.CV_AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " FAMOUNT_EE =" + Query.Encrypt(obj.FAMOUNT_EE.ToString(),dbconn.IsEncrypt) + "\n" +
                         " WHERE EMPCODE = @EMPCODE AND PERIOD=@PERIOD AND PAYCODE=@PAYCODE AND CYCLE=@CYCLE AND TRIAL_RUN <> 'T'";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PAYCODE", obj.PAYCODE},
                {dbconn.ParamSyntax + "TRIAL_RUN", obj.TRIAL_RUN},
                {dbconn.ParamSyntax + "FCURR_CODE", obj.FCURR_CODE},
                {dbconn.ParamSyntax + "SCURR_CODE", obj.SCURR_CODE},
                {dbconn.ParamSyntax + "SPLIT_AMT", obj.SPLIT_AMT},
                {dbconn.ParamSyntax + "EXCHANGE_RATE", obj.EXCHANGE_RATE},
                {dbconn.ParamSyntax + "FREQUENCY", obj.FREQUENCY},
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO},
                {dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {dbconn.ParamSyntax + "CPFREFERENCE", obj.CPFREFERENCE} 
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
        /// <summary>
        /// Inserts an NPL, overtime, rest-day or shift-style row with currency code, OT type,
        /// description, org fields, batch group and CPF reference. Only RATE and AMT_EE are
        /// embedded through Query.Encrypt; the rest is bound.
        /// </summary>
        public void InsertNpl_OT_RD_SFRecalCulate(ModifyRecord obj, DbConnect dbconn)
        {
            String sql = "INSERT INTO P_HTRX (EMPCODE,PAYCODE,TRIAL_RUN,FCURR_CODE,SCURR_CODE,CURR_CODE,TRANSTYPE,\n" +
                         " EXCHANGE_RATE,RATE,AMT_EE,FREQUENCY,\n" +
                         " PERIOD,CYCLE,NO,OT_TYPE,DESCR,DEPARTMENT,COSTCENTER,CATEGORY,COMPANY,BATCH_GROUP,CPFREFERENCE)\n" +
                         " VALUES(@EMPCODE,@PAYCODE,@TRIAL_RUN,@FCURR_CODE,@SCURR_CODE,@CURR_CODE,@TRANSTYPE,\n" +
                         " @EXCHANGE_RATE, \n" + Query.Encrypt(obj.RATE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.AMT_EE.ToString(),dbconn.IsEncrypt)  + ",\n" +
                         " @FREQUENCY,@PERIOD,@CYCLE,@NO,@OT_TYPE,@DESCR,@DEPARTMENT,@COSTCENTER,@CATEGORY,@COMPANY,@BATCH_GROUP,@CPFREFERENCE) ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO},
                {dbconn.ParamSyntax + "PAYCODE", obj.PAYCODE},
                {dbconn.ParamSyntax + "TRIAL_RUN", obj.TRIAL_RUN},
                {dbconn.ParamSyntax + "FCURR_CODE", obj.FCURR_CODE},
                {dbconn.ParamSyntax + "SCURR_CODE", obj.SCURR_CODE},
                {dbconn.ParamSyntax + "CURR_CODE", obj.CURR_CODE},
                {dbconn.ParamSyntax + "SPLIT_AMT", obj.SPLIT_AMT},
                {dbconn.ParamSyntax + "EXCHANGE_RATE", obj.EXCHANGE_RATE},
                {dbconn.ParamSyntax + "FREQUENCY", obj.FREQUENCY},
                {dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {dbconn.ParamSyntax + "NO", obj.NO},
                {dbconn.ParamSyntax + "OT_TYPE", obj.OT_TYPE},
                {dbconn.ParamSyntax + "DESCR", obj.DESCR},
                {dbconn.ParamSyntax + "TRANSTYPE", obj.TRANSTYPE},
                {dbconn.ParamSyntax + "DEPARTMENT",obj.DEPARTMENT},
                {dbconn.ParamSyntax + "COSTCENTER",obj.COSTCENTER},
                {dbconn.ParamSyntax + "CATEGORY",obj.CATEGORY},
                {dbconn.ParamSyntax + "COMPANY",obj.COMPANY},
                {dbconn.ParamSyntax + "CPFREFERENCE",obj.CPFREFERENCE},
                {dbconn.ParamSyntax + "BATCH_GROUP", obj.BATCH_GROUP}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }


        /// <summary>
        /// Inserts the same kind of row as InsertNpl_OT_RD_SFRecalCulate, without department, cost
        /// centre, category, company or CPF reference, so those columns take whatever the table
        /// gives them by default.
        /// </summary>
        public void InsertNpl_OT_RD_SF(ModifyRecord obj, DbConnect dbconn)
        {
            String sql = "INSERT INTO P_HTRX (EMPCODE,PAYCODE,TRIAL_RUN,FCURR_CODE,SCURR_CODE,CURR_CODE,TRANSTYPE,\n" +
                         " EXCHANGE_RATE,RATE,AMT_EE,FREQUENCY,\n" +
                         " PERIOD,CYCLE,NO,OT_TYPE,DESCR,BATCH_GROUP)\n" +
                         " VALUES(@EMPCODE,@PAYCODE,@TRIAL_RUN,@FCURR_CODE,@SCURR_CODE,@CURR_CODE,@TRANSTYPE,\n" +
                         " @EXCHANGE_RATE, \n" + Query.Encrypt(obj.RATE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.AMT_EE.ToString(),dbconn.IsEncrypt)  + ",\n" +
                         " @FREQUENCY,@PERIOD,@CYCLE,@NO,@OT_TYPE,@DESCR,@BATCH_GROUP) ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO},
                {dbconn.ParamSyntax + "PAYCODE", obj.PAYCODE},
                {dbconn.ParamSyntax + "TRIAL_RUN", obj.TRIAL_RUN},
                {dbconn.ParamSyntax + "FCURR_CODE", obj.FCURR_CODE},
                {dbconn.ParamSyntax + "SCURR_CODE", obj.SCURR_CODE},
                {dbconn.ParamSyntax + "CURR_CODE", obj.CURR_CODE},
                {dbconn.ParamSyntax + "SPLIT_AMT", obj.SPLIT_AMT},
                {dbconn.ParamSyntax + "EXCHANGE_RATE", obj.EXCHANGE_RATE},
                {dbconn.ParamSyntax + "FREQUENCY", obj.FREQUENCY},
                {dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {dbconn.ParamSyntax + "NO", obj.NO},
                {dbconn.ParamSyntax + "OT_TYPE", obj.OT_TYPE},
                {dbconn.ParamSyntax + "DESCR", obj.DESCR},
                {dbconn.ParamSyntax + "TRANSTYPE", obj.TRANSTYPE},
                {dbconn.ParamSyntax + "BATCH_GROUP", obj.BATCH_GROUP}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Updates the trial flag, frequency, the three currency codes and the encrypted AMT_EE of
        /// one row chosen by ID. The rate and other amount columns are left as they are.
        /// </summary>
        public void UpdateNpl_OT_RD_SF(ModifyRecord obj, DbConnect dbconn)
        {
            String sql = "UPDATE P_HTRX SET \n" +
                         " TRIAL_RUN=@TRIAL_RUN,\n" +
                         " FREQUENCY = @FREQUENCY,\n" +
                         " SCURR_CODE = @SCURR_CODE,\n" +
                         " FCURR_CODE = @FCURR_CODE,\n" +
                         " CURR_CODE = @CURR_CODE,\n" +
                         " AMT_EE =" + Query.Encrypt(obj.AMT_EE.ToString(),dbconn.IsEncrypt) + "\n" +
                         " WHERE ID = @ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "TRIAL_RUN", obj.TRIAL_RUN},
                {dbconn.ParamSyntax + "FREQUENCY", obj.FREQUENCY},
                {dbconn.ParamSyntax + "SCURR_CODE", obj.SCURR_CODE},
                {dbconn.ParamSyntax + "FCURR_CODE", obj.FCURR_CODE},
                {dbconn.ParamSyntax + "CURR_CODE", obj.CURR_CODE},
                {dbconn.ParamSyntax + "ID", obj.ID}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Same fields as UpdateNpl_OT_RD_SF, applied to every row for the employee, period, pay
        /// code and cycle whose TRIAL_RUN is not 'T'. Rows with a NULL flag do not pass that test
        /// and are left unchanged.
        /// </summary>
        public void UpdateNpl_OT_RD_SFByKey(ModifyRecord obj, DbConnect dbconn)
        {
            String sql = "UPDATE P_HTRX SET \n" +
                         " TRIAL_RUN=@TRIAL_RUN,\n" +
                         " FREQUENCY = @FREQUENCY,\n" +
                         " SCURR_CODE = @SCURR_CODE,\n" +
                         " FCURR_CODE = @FCURR_CODE,\n" +
                         " CURR_CODE = @CURR_CODE,\n" +
                         " AMT_EE =" + Query.Encrypt(obj.AMT_EE.ToString(),dbconn.IsEncrypt) + "\n" +
                         " WHERE EMPCODE = @EMPCODE AND PERIOD=@PERIOD AND PAYCODE=@PAYCODE AND CYCLE=@CYCLE AND TRIAL_RUN <> 'T'";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "TRIAL_RUN", obj.TRIAL_RUN},
                {dbconn.ParamSyntax + "FREQUENCY", obj.FREQUENCY},
                {dbconn.ParamSyntax + "SCURR_CODE", obj.SCURR_CODE},
                {dbconn.ParamSyntax + "FCURR_CODE", obj.FCURR_CODE},
                {dbconn.ParamSyntax + "CURR_CODE", obj.CURR_CODE},
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO},
                {dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {dbconn.ParamSyntax + "PAYCODE", obj.PAYCODE},
                {dbconn.ParamSyntax + "CYCLE", obj.CYCLE}
                
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
        /// <summary>
        /// Inserts a fund contribution row whose TRANSTYPE is fixed to 'WAGES' in the SQL text. All
        /// six amount columns (AMT_EE, AMT_ER, FAMOUNT_EE, FAMOUNT_ER, CV_AMT_EE, CV_AMT_ER) are
        /// embedded through Query.Encrypt.
        /// </summary>
        public void InsertFundContribution(ModifyRecord obj, DbConnect dbconn)
        {
            String sql = " INSERT INTO P_HTRX\n" +
          "(PERIOD,CYCLE, EMPCODE, NO,PAYCODE,DEPARTMENT,COSTCENTER,CATEGORY,COMPANY,TRANSTYPE,\n" +
          " AMT_EE,AMT_ER,FAMOUNT_EE,FAMOUNT_ER,CV_AMT_EE,CV_AMT_ER,FCURR_CODE,\n" +
          " SCURR_CODE,EXCHANGE_RATE,BATCH_GROUP,TRIAL_RUN,CPFREFERENCE)\n" +
          " VALUES (@PERIOD,@CYCLE,@EMPCODE,@NO,@PAYCODE,@DEPARTMENT,@COSTCENTER,@CATEGORY,@COMPANY,'WAGES',\n" +
          Query.Encrypt(obj.AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.AMT_ER.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.FAMOUNT_EE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.FAMOUNT_ER.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.CV_AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.CV_AMT_ER.ToString(),dbconn.IsEncrypt) + ",\n" + 
                "@FCURR_CODE,@SCURR_CODE,@EXCHANGE_RATE,@BATCH_GROUP,@TRIAL_RUN,@CPFREFERENCE)";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            // NO is bound to the literal 0, so every contribution row inserted here gets sequence
            // number 0 whatever obj.NO holds.
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO},
                {dbconn.ParamSyntax + "PAYCODE", obj.PAYCODE},
                {dbconn.ParamSyntax + "DEPARTMENT", obj.DEPARTMENT},
                {dbconn.ParamSyntax + "COSTCENTER", obj.COSTCENTER},
                {dbconn.ParamSyntax + "CATEGORY", obj.CATEGORY},
                {dbconn.ParamSyntax + "COMPANY", obj.COMPANY},
                {dbconn.ParamSyntax + "TRANSTYPE", obj.TRANSTYPE},
                {dbconn.ParamSyntax + "NO", 0},
                {dbconn.ParamSyntax + "FCURR_CODE", obj.FCURR_CODE},
                {dbconn.ParamSyntax + "SCURR_CODE", obj.SCURR_CODE},
                {dbconn.ParamSyntax + "EXCHANGE_RATE", obj.EXCHANGE_RATE},
                {dbconn.ParamSyntax + "BATCH_GROUP", obj.BATCH_GROUP},
                {dbconn.ParamSyntax + "TRIAL_RUN", obj.TRIAL_RUN},
                {dbconn.ParamSyntax + "CPFREFERENCE", obj.CPFREFERENCE}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Rewrites all six encrypted amount columns of one contribution row chosen by ID; codes,
        /// period and flags stay as they are.
        /// </summary>
        public void UpdateFundContribution(ModifyRecord obj, DbConnect dbconn)
        {
            String sql = "UPDATE P_HTRX SET \n" +
                         " AMT_EE = " + Query.Encrypt(obj.AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n"+
                         " AMT_ER = " + Query.Encrypt(obj.AMT_ER.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " FAMOUNT_EE = " + Query.Encrypt(obj.FAMOUNT_EE.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " CV_AMT_EE = " + Query.Encrypt(obj.CV_AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " FAMOUNT_ER = " + Query.Encrypt(obj.FAMOUNT_ER.ToString(),dbconn.IsEncrypt) + ",\n" +
                         " CV_AMT_ER = " + Query.Encrypt(obj.CV_AMT_ER.ToString(),dbconn.IsEncrypt) + "\n" +
                         " WHERE ID = @ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "ID", obj.ID}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Deletes exactly the row whose ID matches, whatever its pay code or trial flag.
        /// </summary>
        public void DeleteFundContribution(ModifyRecord obj, DbConnect dbconn)
        {

            String sql = "DELETE FROM P_HTRX\n" +
                         " WHERE ID = @ID";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "ID", obj.ID}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Inserts a full P_HTRX row from a ModifyRecord, covering every column that GetPHtrxAll
        /// reads, so a row read there can be written back here. Its EMP_NO alias maps back to
        /// EMPCODE. Ten rate and amount values are embedded through Query.Encrypt; the rest are
        /// bound.
        /// </summary>
        public void InsertPhTrxAll(ModifyRecord obj, DbConnect dbconn)
        {
            // The ten Query.Encrypt expressions must follow @SPLIT_AMT and precede @SECTION, in
            // the same order as AMT_EE through CV_AMT_ER in the column list.
            String sql = "INSERT INTO P_HTRX\n" +
                " ([PERIOD],[CYCLE],[EMPCODE],[NO],[PAYCODE],[DEPARTMENT],[COSTCENTER],[CATEGORY],[COMPANY],[TRANSTYPE]\n" +
                " ,[CPFREFERENCE],[CPFTYPE],[CURR_CODE],[FREQUENCY],[OT_TYPE],[DESCR],[DAY],[HOUR]\n" +
                " ,[SCURR_CODE],[FCURR_CODE],[EXCHANGE_RATE],[BASE_EXCHANGE_RATE],[FACTOR],[BATCH_GROUP],[TRIAL_RUN],[SPLIT_AMT]\n" +
                " ,[AMT_EE],[AMT_ER],[RATE],[HOURLYRATE],[DAILYRATE],[DAILYAMT],[FAMOUNT_EE],[FAMOUNT_ER],[CV_AMT_EE],[CV_AMT_ER]\n" +
                " ,[SECTION],[DIVISION],[CLASSIFICATION_CODE],[ADJ_BASIC])\n" +
                " VALUES(@PERIOD,@CYCLE,@EMPCODE,@NO,@PAYCODE,@DEPARTMENT,@COSTCENTER,@CATEGORY,@COMPANY,@TRANSTYPE,\n" +
                " @CPFREFERENCE,@CPFTYPE,@CURR_CODE,@FREQUENCY,@OT_TYPE,@DESCR,@DAY,@HOUR,\n" +
                " @SCURR_CODE,@FCURR_CODE,@EXCHANGE_RATE,@BASE_EXCHANGE_RATE,@FACTOR,@BATCH_GROUP,@TRIAL_RUN,@SPLIT_AMT,\n" +
                    Query.Encrypt(obj.AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.AMT_ER.ToString(),dbconn.IsEncrypt)  + ",\n" + Query.Encrypt(obj.RATE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.HOURLYRATE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.DAILYRATE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.DAILYAMT.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.FAMOUNT_EE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.FAMOUNT_ER.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.CV_AMT_EE.ToString(),dbconn.IsEncrypt) + ",\n" + Query.Encrypt(obj.CV_AMT_ER.ToString(),dbconn.IsEncrypt) + ",\n" + 
                " @SECTION,@DIVISION,@CLASSIFICATION_CODE,@ADJ_BASIC)";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO},
                {dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {dbconn.ParamSyntax + "NO", obj.NO},
                {dbconn.ParamSyntax + "PAYCODE", obj.PAYCODE},
                {dbconn.ParamSyntax + "DEPARTMENT", obj.DEPARTMENT},
                {dbconn.ParamSyntax + "COSTCENTER", obj.COSTCENTER},
                {dbconn.ParamSyntax + "CATEGORY", obj.CATEGORY},
                {dbconn.ParamSyntax + "COMPANY", obj.COMPANY},
                {dbconn.ParamSyntax + "TRANSTYPE", obj.TRANSTYPE},
                {dbconn.ParamSyntax + "CPFREFERENCE", obj.CPFREFERENCE},
                {dbconn.ParamSyntax + "CPFTYPE", obj.CPFTYPE},
                {dbconn.ParamSyntax + "CURR_CODE", obj.CURR_CODE},
                {dbconn.ParamSyntax + "FREQUENCY", obj.FREQUENCY},
                {dbconn.ParamSyntax + "OT_TYPE", obj.OT_TYPE},
                {dbconn.ParamSyntax + "DESCR", obj.DESCR},
                {dbconn.ParamSyntax + "DAY", obj.DAY},
                {dbconn.ParamSyntax + "HOUR", obj.HOUR},
                {dbconn.ParamSyntax + "SCURR_CODE", obj.SCURR_CODE},
                {dbconn.ParamSyntax + "FCURR_CODE", obj.FCURR_CODE},
                {dbconn.ParamSyntax + "EXCHANGE_RATE", obj.EXCHANGE_RATE},
                {dbconn.ParamSyntax + "BASE_EXCHANGE_RATE", obj.BASE_EXCHANGE_RATE},
                {dbconn.ParamSyntax + "FACTOR", obj.FACTOR},
                {dbconn.ParamSyntax + "BATCH_GROUP", obj.BATCH_GROUP},
                {dbconn.ParamSyntax + "TRIAL_RUN",obj.TRIAL_RUN },
                {dbconn.ParamSyntax + "SPLIT_AMT",obj.SPLIT_AMT },
                {dbconn.ParamSyntax + "SECTION",obj.SECTION},
                {dbconn.ParamSyntax + "DIVISION",obj.DIVISION},
                {dbconn.ParamSyntax + "CLASSIFICATION_CODE",obj.CLASSIFICATION_CODE},
                {dbconn.ParamSyntax + "ADJ_BASIC",obj.ADJ_BASIC}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Reads all columns of one employee's rows for a period and cycle, with every amount and
        /// rate decrypted as dbconn.IsEncrypt selects. EMPCODE is renamed EMP_NO, and trial-run
        /// rows are not filtered out.
        /// </summary>
        public DataTable GetPHtrxAll(EmployeeQueryItem obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            String sql = "SELECT [PERIOD],[CYCLE],[EMPCODE]EMP_NO,[NO],[PAYCODE],[DEPARTMENT],[COSTCENTER],[CATEGORY],[COMPANY],[TRANSTYPE]\n" +
            " ,[CPFREFERENCE],[CPFTYPE],[CURR_CODE],[FREQUENCY],[OT_TYPE],[DESCR],[DAY],[HOUR]\n" +
            " ,[SCURR_CODE],[FCURR_CODE],[EXCHANGE_RATE],[BASE_EXCHANGE_RATE],[FACTOR],[BATCH_GROUP],[TRIAL_RUN],[SPLIT_AMT]\n" +
            " ,[SECTION],[DIVISION],[CLASSIFICATION_CODE],[ADJ_BASIC],\n" +
            " " + Query.Decrypt("AMT_EE",dbconn.IsEncrypt) + " AMT_EE, \n" +
            " " + Query.Decrypt("AMT_ER",dbconn.IsEncrypt) + " AMT_ER,\n" +
            " " + Query.Decrypt("RATE",dbconn.IsEncrypt) + " RATE, \n" +
            " " + Query.Decrypt("HOURLYRATE",dbconn.IsEncrypt) + " HOURLYRATE,\n" +
            " " + Query.Decrypt("DAILYRATE",dbconn.IsEncrypt) + " DAILYRATE,\n" +
            " " + Query.Decrypt("DAILYAMT",dbconn.IsEncrypt) + " DAILYAMT,\n" +
            " " + Query.Decrypt("FAMOUNT_EE",dbconn.IsEncrypt) + " FAMOUNT_EE,\n" +
            " " + Query.Decrypt("FAMOUNT_ER",dbconn.IsEncrypt) + " FAMOUNT_ER,\n" +
            " " + Query.Decrypt("CV_AMT_EE",dbconn.IsEncrypt) + " CV_AMT_EE,\n" +
            " " + Query.Decrypt("CV_AMT_ER",dbconn.IsEncrypt) + " CV_AMT_ER\n" +
            "  FROM P_HTRX WHERE EMPCODE = @EMPCODE AND PERIOD = @PERIOD AND CYCLE = @CYCLE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // A YEAR key is built from the first four characters of obj.Period, which must
            // therefore be at least four long. It is not referred to in this SQL text.
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD",obj.Period},
                {dbconn.ParamSyntax + "CYCLE",obj.Cycle},
                {dbconn.ParamSyntax + "YEAR",obj.Period.Substring(0,4)},
                {dbconn.ParamSyntax + "EMPCODE",obj.EmpNo} 
            };

            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Returns an employee's rows for a period and cycle. Each row is joined to that year's
        /// allowance definition, giving its description, tax and fund flags, and the trial-run
        /// filter is chosen by obj.TrialRun.
        /// </summary>
        public DataTable GetP_HtrxDataByEmpNoAndPeriodAndCycle(EmployeeQueryItem obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // The LEFT JOIN matches ALLOWNCE on the pay code and on YEAR, so rows whose code has
            // no allowance entry for that year are still returned, with NULL ALLOW_DESC, IS_TAX,
            // IS_FUND, IS_NPITEM and FACTOR_UNIT.
            String sql = "SELECT P_HTRX.PAYCODE,P_HTRX.ID,TRANSTYPE, \n" +
                "[DESC] AS ALLOW_DESC,IS_TAX, \n" +
                " IS_FUND,FCURR_CODE,SCURR_CODE,SPLIT_AMT,EXCHANGE_RATE,\n" +
                " " + Query.Decrypt("P_HTRX.RATE",dbconn.IsEncrypt) + " RATE, \n" +
                " " + Query.Decrypt("AMT_EE",dbconn.IsEncrypt) + " AMT_EE, \n" +
                " " + Query.Decrypt("AMT_ER",dbconn.IsEncrypt) + " AMT_ER,\n" +
                " " + Query.Decrypt("CV_AMT_EE",dbconn.IsEncrypt) + " CV_AMT_EE,\n" +
                " " + Query.Decrypt("CV_AMT_ER",dbconn.IsEncrypt) + " CV_AMT_ER,\n" +
                " " + Query.Decrypt("FAMOUNT_EE",dbconn.IsEncrypt) + " FAMOUNT_EE,\n" +
                " " + Query.Decrypt("FAMOUNT_ER",dbconn.IsEncrypt) + " FAMOUNT_ER,\n" +
                " " + Query.Decrypt("DAILYRATE",dbconn.IsEncrypt) + " DAILYRATE,\n" +
                " " + Query.Decrypt("HOURLYRATE",dbconn.IsEncrypt) + " HOURLYRATE,\n" +
                " FREQUENCY, CPFREFERENCE,ADJ_BASIC,[NO],OT_TYPE,[DESCR],IS_NPITEM,FACTOR_UNIT FROM P_HTRX LEFT JOIN ALLOWNCE\n" +
                " ON ALLOW_CODE = P_HTRX.PAYCODE AND [YEAR] =@YEAR ";
            sql += "\n WHERE EMPCODE = @EMPCODE AND PERIOD=@PERIOD AND CYCLE=@CYCLE";
            // TrialRun "T" returns only trial rows; any other value, including null, returns rows
            // whose flag is not 'T' or is NULL. Exactly one of the two filters is always added.
            if (obj.TrialRun != "T")
            {
                sql += "\n AND(TRIAL_RUN<>'T' OR TRIAL_RUN IS NULL)";
            }
            if (obj.TrialRun == "T")
            {
                sql += "\n AND TRIAL_RUN='T' ";
            }

            sql = sql.Replace("@", dbconn.ParamSyntax);
            // YEAR is the first four characters of the period. Example: '202405' joins allowance
            // definitions for year '2024'.
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD",obj.Period},
                {dbconn.ParamSyntax + "CYCLE",obj.Cycle},
                {dbconn.ParamSyntax + "YEAR",obj.Period.Substring(0,4)},
                {dbconn.ParamSyntax + "EMPCODE",obj.EmpNo} 
            };
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Lists the other cycles in which the employee has rows for the same period with the same
        /// trial flag. GROUP BY CYCLE makes each cycle appear once.
        /// </summary>
        public DataTable GetOtherCycle(EmployeeQueryItem obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // TRIAL_RUN = @TRIAL_RUN is an equality test, so rows whose flag is NULL never match,
            // even when obj.TrialRun is null.
            String sql = "SELECT CYCLE FROM P_HTRX WHERE PERIOD=@PERIOD AND EMPCODE=@EMPCODE AND CYCLE<>@CYCLE AND TRIAL_RUN=@TRIAL_RUN " +
                         "GROUP BY CYCLE ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD",obj.Period},
                {dbconn.ParamSyntax + "CYCLE",obj.Cycle},
                {dbconn.ParamSyntax + "TRIAL_RUN",obj.TrialRun},
                {dbconn.ParamSyntax + "EMPCODE",obj.EmpNo} 
            };
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Returns every pay-code row for an employee, period and cycle, with decrypted amounts and
        /// rates, under the same trial-run rule as GetP_HtrxDataByEmpNoAndPeriodAndCycle. No
        /// pay-code filter is applied.
        /// </summary>
        public DataTable GetCpfContributionByEmpNoAndPeriodAndCycle(EmployeeQueryItem obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            String sql = "SELECT PAYCODE,TRANSTYPE,ID, \n" +
                " " + Query.Decrypt("AMT_EE",dbconn.IsEncrypt) + " AMT_EE, \n" +
                " " + Query.Decrypt("AMT_ER",dbconn.IsEncrypt) + " AMT_ER,\n" +
                " " + Query.Decrypt("CV_AMT_EE",dbconn.IsEncrypt) + " CV_AMT_EE,\n" +
                " " + Query.Decrypt("CV_AMT_ER",dbconn.IsEncrypt) + " CV_AMT_ER,\n" +
                " " + Query.Decrypt("FAMOUNT_EE",dbconn.IsEncrypt) + " FAMOUNT_EE,\n" +
                " " + Query.Decrypt("FAMOUNT_ER",dbconn.IsEncrypt) + " FAMOUNT_ER,\n" +
                " " + Query.Decrypt("DAILYRATE",dbconn.IsEncrypt) + " DAILYRATE,\n" +
                " " + Query.Decrypt("HOURLYRATE",dbconn.IsEncrypt) + " HOURLYRATE\n" +
                " FROM P_HTRX WHERE EMPCODE = @EMPCODE AND PERIOD=@PERIOD AND CYCLE=@CYCLE";
            if (obj.TrialRun != "T")
            {
                sql += "\n AND(TRIAL_RUN<>'T' OR TRIAL_RUN IS NULL)";
            }
            if (obj.TrialRun == "T")
            {
                sql += "\n AND TRIAL_RUN='T' ";
            }

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD",obj.Period},
                {dbconn.ParamSyntax + "CYCLE",obj.Cycle},
                {dbconn.ParamSyntax + "YEAR",obj.Period.Substring(0,4)},
                {dbconn.ParamSyntax + "EMPCODE",obj.EmpNo} 
            };
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Deletes the single row with the given ID.
        /// </summary>
        public void DeleteModifyPayRecordByID(ModifyRecord obj, DbConnect dbconn)
        {

            String sql = "DELETE FROM P_HTRX\n" +
            "WHERE\n" +
            "[ID] = @ID";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "ID", obj.ID}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
            /// <summary>
            /// Deletes the employee's rows for a period and cycle except BASIC, in both trial
            /// states, so the basic pay row survives a rebuild of the rest.
            /// </summary>
            public void DeleteDataByPeriodAndCycleAndEmpNo(EmployeeQueryItem obj, DbConnect dbconn)
        {

            String sql = "DELETE FROM P_HTRX WHERE PERIOD=@PERIOD AND CYCLE=@CYCLE AND EMPCODE=@EMPCODE AND PAYCODE <> 'BASIC'";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", obj.Period},
                {dbconn.ParamSyntax + "CYCLE", obj.Cycle},
                {dbconn.ParamSyntax + "EMPCODE", obj.EmpNo}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Deletes every row of the employee for the period and cycle, BASIC included, in both
        /// trial states.
        /// </summary>
        public void DeleteAllDataByPeriodAndCycleAndEmpNo(EmployeeQueryItem obj, DbConnect dbconn)
        {

            String sql = "DELETE FROM P_HTRX WHERE PERIOD=@PERIOD AND CYCLE=@CYCLE AND EMPCODE=@EMPCODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", obj.Period},
                {dbconn.ParamSyntax + "CYCLE", obj.Cycle},
                {dbconn.ParamSyntax + "EMPCODE", obj.EmpNo}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }
        /// <summary>
        /// Deletes the employee's rows for a period and cycle except those of transaction type
        /// WAGES. Rows with a NULL TRANSTYPE also stay, since NULL &lt;&gt; 'WAGES' is not true.
        /// </summary>
        public void DeleteDataByPeriodAndCycleAndEmpNoAndNotWages(EmployeeQueryItem obj, DbConnect dbconn)
        {

            String sql = "DELETE FROM P_HTRX WHERE PERIOD=@PERIOD AND CYCLE=@CYCLE AND EMPCODE=@EMPCODE AND TRANSTYPE<>'WAGES'";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", obj.Period},
                {dbconn.ParamSyntax + "CYCLE", obj.Cycle},
                {dbconn.ParamSyntax + "EMPCODE", obj.EmpNo}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Sets one trial-run value on every row of the employee for the period and cycle. Passing
        /// a non-trial value turns a trial run into the live one, or passing 'T' does the reverse.
        /// </summary>
        public void UpdateConvertTrialRun(EmployeeQueryItem obj, DbConnect dbconn)
        {
            String sql = "UPDATE P_HTRX SET \n" +
                         " TRIAL_RUN = @TRIAL_RUN \n" +
                         " WHERE EMPCODE = @EMP_CODE AND PERIOD=@PERIOD AND CYCLE=@CYCLE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "TRIAL_RUN", obj.TrialRun},
                {dbconn.ParamSyntax + "PERIOD", obj.Period},
                {dbconn.ParamSyntax + "CYCLE", obj.Cycle},
                {dbconn.ParamSyntax + "EMP_CODE", obj.EmpNo}
                
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Reads the employee's rows for a period and cycle with decrypted amounts, rates, daily
        /// amount and ADJ_BASIC, in both trial states, for audit comparison.
        /// </summary>
        public DataTable GetDataForAuditByEmpCodePeriodCycle(EmployeeQueryItem obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            String sql = "SELECT  [PERIOD],[CYCLE],[EMPCODE]EMP_NO,[PAYCODE],[TRANSTYPE],[CURR_CODE],[FREQUENCY],[EXCHANGE_RATE],\n" +
            " " + Query.Decrypt("AMT_EE",dbconn.IsEncrypt) + " AMT_EE, \n" +
            " " + Query.Decrypt("AMT_ER",dbconn.IsEncrypt) + " AMT_ER,\n" +
            " " + Query.Decrypt("RATE",dbconn.IsEncrypt) + " RATE, \n" +
            " " + Query.Decrypt("HOURLYRATE",dbconn.IsEncrypt) + " HOURLYRATE,\n" +
            " " + Query.Decrypt("DAILYRATE",dbconn.IsEncrypt) + " DAILYRATE,\n" +
            " " + Query.Decrypt("DAILYAMT",dbconn.IsEncrypt) + " DAILYAMT,ADJ_BASIC\n" +
            "  FROM P_HTRX WHERE EMPCODE = @EMPCODE AND PERIOD = @PERIOD AND CYCLE = @CYCLE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD",obj.Period},
                {dbconn.ParamSyntax + "CYCLE",obj.Cycle},
                {dbconn.ParamSyntax + "EMPCODE",obj.EmpNo} 
            };
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }
        /// <summary>
        /// Reads decrypted employee and employer amounts for the employee's SDF, FWL and CPFEMP
        /// rows in a period and cycle, in both trial states; the list also names an empty pay code.
        /// </summary>
        public DataTable GetDataForChangeFundAuditByEmpCodePeriodCycle(EmployeeQueryItem obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            String sql = "SELECT  [PERIOD],[CYCLE],[EMPCODE]EMP_NO,[PAYCODE],[TRANSTYPE],[CURR_CODE],[FREQUENCY],[EXCHANGE_RATE],\n" +
            " " + Query.Decrypt("AMT_EE",dbconn.IsEncrypt) + " AMT_EE, \n" +
            " " + Query.Decrypt("AMT_ER",dbconn.IsEncrypt) + " AMT_ER \n" +
            "  FROM P_HTRX WHERE EMPCODE = @EMPCODE AND PERIOD = @PERIOD AND CYCLE = @CYCLE\n" +
            "  AND PAYCODE IN ('SDF','FWL','','CPFEMP')";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD",obj.Period},
                {dbconn.ParamSyntax + "CYCLE",obj.Cycle},
                {dbconn.ParamSyntax + "EMPCODE",obj.EmpNo} 
            };
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Copies department, cost centre, category, company, CPF reference, section, division and
        /// classification onto all of the employee's rows from the given period onward. This covers
        /// every cycle and trial state.
        /// </summary>
        public void UpdatePhtrxFromCareerPage(ModifyRecord obj, DbConnect dbconn)
        {
            // PERIOD >= @PERIOD compares strings. With year-month values, '202405' also updates
            // '202406' and '202501', but not '202404'.
            String sql = "UPDATE P_HTRX SET \n" +
                         "  DEPARTMENT = @DEPARTMENT,\n" +
                         "  COSTCENTER = @COSTCENTER,\n" +
                         "  CATEGORY = @CATEGORY,\n" +
                         "  COMPANY = @COMPANY,\n" +
                         "  CPFREFERENCE = @CPFREFERENCE,\n" +
                         "  SECTION = @SECTION,\n" +
                         "  DIVISION = @DIVISION,\n" +
                         "  CLASSIFICATION_CODE = @CLASSIFICATION_CODE \n" +
                         " WHERE EMPCODE = @EMPCODE AND PERIOD >= @PERIOD";
            
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "DEPARTMENT",obj.DEPARTMENT},
                {dbconn.ParamSyntax + "COSTCENTER",obj.COSTCENTER},
                {dbconn.ParamSyntax + "CATEGORY",obj.CATEGORY},
                {dbconn.ParamSyntax + "COMPANY",obj.COMPANY},
                {dbconn.ParamSyntax + "CPFREFERENCE",obj.CPFREFERENCE},
                {dbconn.ParamSyntax + "SECTION",obj.SECTION},
                {dbconn.ParamSyntax + "DIVISION",obj.DIVISION},
                {dbconn.ParamSyntax + "CLASSIFICATION_CODE",obj.CLASSIFICATION_CODE},
                {dbconn.ParamSyntax + "EMPCODE",obj.EMP_NO},
                {dbconn.ParamSyntax + "PERIOD",obj.PERIOD}
                
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Counts the employee's rows in the given cycle from the period onward; a non-zero result
        /// means payroll already exists at or after that period.
        /// </summary>
        public int HasPayrollByEmpNO(ModifyRecord obj, DbConnect dbconn)
        {
            int i = 0;
            String sql = "SELECT COUNT(EMPCODE) FROM P_HTRX WHERE EMPCODE = @EMPCODE AND PERIOD >= @PERIOD AND CYCLE = @CYCLE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO}
            };
            try { 
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref i, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return i;
        }

        /// <summary>
        /// Counts rows for one employee, period, cycle and pay code in both trial states; callers
        /// can use a non-zero count to choose between the update and insert methods.
        /// </summary>
        public int HasPayrollByKey(ModifyRecord obj, DbConnect dbconn)
        {
            int i = 0;
            String sql = "SELECT COUNT(ID) FROM P_HTRX WHERE PAYCODE = @PAYCODE AND PERIOD =@PERIOD AND CYCLE =@CYCLE AND EMPCODE=@EMPCODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", obj.PERIOD},
                {dbconn.ParamSyntax + "CYCLE", obj.CYCLE},
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO},
                {dbconn.ParamSyntax + "PAYCODE", obj.PAYCODE}
            };
            try { 
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref i, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return i;
        }

        /// <summary>
        /// Returns 1 when a row with that ID exists and 0 when it does not, assuming IDs are
        /// unique.
        /// </summary>
        public int HasPayrollByID(ModifyRecord obj, DbConnect dbconn)
        {
            int i = 0;
            String sql = "SELECT COUNT(ID) FROM P_HTRX WHERE ID=@ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "ID", obj.ID}
            };
            try { 
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref i, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return i;
        }

        /// <summary>
        /// Get lock period value by company code (an individual company or ALL)
        /// </summary>
        public Boolean GetLockPeriodValue(EmployeeQueryItem obj, DbConnect dbconn)
        {
            // strValue receives the LOCK column as text, and bValue stays false unless that text
            // reads TRUE.
            String strValue = String.Empty;
            Boolean bValue = false;
            String sql = String.Empty;

            //Individual Company Code
            if (!String.IsNullOrEmpty(obj.CompanyCode) && obj.CompanyCode.Trim().ToUpper() != "ALL" && obj.CompanyCode.Trim().ToUpper() != "NONE")
            {
                // A specific company looks up the lock row for that company, country and period.
                // The tests trim and upper-case the code, so " all " counts as ALL and "none" as
                // NONE. For an empty code or NONE neither branch runs, so sql stays an empty
                // string.
                sql = "SELECT LOCK FROM COMPANIES_COUNTRIES_LOCK WHERE \n" +
                      " COMPANY_CODE=@COMPANY_CODE AND COUNTRY=@COUNTRY AND LOCKPERIOD=@LOCKPERIOD;";
            }
            //ALL Company Code
            else if (!String.IsNullOrEmpty(obj.CompanyCode) && obj.CompanyCode.Trim().ToUpper() == "ALL")
            {
                // ALL resolves the company through the employee's own COMPANY_CODE and reads the
                // lock for that company, country and period.
                sql = "SELECT C.LOCK FROM EMPLOYEE E, COMPANIES_COUNTRIES_LOCK C \n" +
                      " WHERE C.COMPANY_CODE = E.COMPANY_CODE AND E.EMP_NO =@EMP_NO \n" +
                      " AND LOCKPERIOD=@LOCKPERIOD AND COUNTRY=@COUNTRY";
            }

            sql = sql.Replace("@", dbconn.ParamSyntax);
            // All four keys are always supplied, though each statement uses only three of them:
            // the company branch reads COMPANY_CODE and the ALL branch reads EMP_NO.
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "LOCKPERIOD", obj.Period},
                {dbconn.ParamSyntax + "COUNTRY", obj.Country},
                {dbconn.ParamSyntax + "COMPANY_CODE", obj.CompanyCode},
                {dbconn.ParamSyntax + "EMP_NO", obj.EmpNo}
            };
            try { 
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref strValue, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                // The text is trimmed and upper-cased before comparing, so "True", "true " and
                // "TRUE" all give true; any other value, or no row, leaves false.
                if (!String.IsNullOrEmpty(strValue) && strValue.Trim().ToUpper() == "TRUE") bValue = true;
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return bValue;
        }

        /// <summary>
        /// Reads IS_LOCK from the employee's YTDEMPL row for the period and cycle and reports true
        /// only when it equals 1; any other value or no row leaves false.
        /// </summary>
        public Boolean GetLockPeriodValueByEmpNo(String sCYCLE, String sPERIOD, String sEMPCODE,DbConnect dbconn)
        {
            Boolean bValue = false;
            int iLockYTDValue = 0;
            String sql = "SELECT IS_LOCK FROM YTDEMPL WHERE CYCLE = @CYCLE AND EMP_CODE = @EMP_NO AND PERIOD=@PERIOD";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", sPERIOD},
                {dbconn.ParamSyntax + "CYCLE", sCYCLE},
                {dbconn.ParamSyntax + "EMP_NO", sEMPCODE}
            };
            try { 
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref iLockYTDValue , param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                if (iLockYTDValue == 1) bValue = true;
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return bValue;
        }

        /// <summary>
        /// Returns one row per company code with the absolute employee EPF plus employer EPF for a
        /// pay code and period. Only companies in dbo.GetCycle's result for the code are included,
        /// and trial rows are excluded.
        /// </summary>
        public DataTable GetTotalEPF(DbConnect dbconn, Dictionary<String, Object> param, string tableName = null)
        {
            // These statements keep their @ markers as written; nothing rewrites them here. The
            // caller's dictionary therefore has to use keys that match the markers exactly, and
            // must hold a "Query" entry whose text is appended to the WHERE clause. A missing
            // "Query" throws KeyNotFoundException.
            string sql = "SET NOCOUNT ON;\n\n" +

            "SELECT\n" +
            "    LTRIM(RTRIM(dbo.EMPLOYEE.COMPANYCODE)) AS COMPANYCODE, ISNULL(SUM(ABS(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + ")) + SUM(" + Query.Decrypt("AMT_ER", dbconn.IsEncrypt) + "), 0) AS TotalEPF\n" +
            "FROM\n" +
            "    dbo.P_HTRX\n" +
            "    INNER JOIN dbo.EMPLOYEE ON dbo.P_HTRX.EMPCODE = dbo.EMPLOYEE.EMP_NO\n" +
            "WHERE\n" +
            "    PAYCODE = @PayCode AND PERIOD = @Period AND\n" +
            "    dbo.EMPLOYEE.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@COMPANYCODE))\n" +
            "    AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) \n" +
            "    " + param["Query"].ToString() + "\n" +
            "GROUP BY\n" +
            "    dbo.EMPLOYEE.COMPANYCODE;\n" +
            "SET NOCOUNT OFF;";

            DataTable dt = new DataTable(tableName);
            // The same dictionary, "Query" entry included, is handed to FillTable as the parameter
            // set. The DataTable takes the optional tableName, which is null when not given.
            dbconn.FillTable(sql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Sums employer EPF (EPF_EMP rows) for a period across the companies returned by
        /// dbo.GetCycle, as one row. There is no ISNULL, so no matches gives a NULL EmployerEPF,
        /// and there is no trial-run filter.
        /// </summary>
        public DataTable GetEmployerEPF(DbConnect dbconn, Dictionary<String, Object> param, string tableName = null)
        {
            string sql = "SET NOCOUNT ON;\n\n" +

            "SELECT\n" +
            "    SUM(" + Query.Decrypt("AMT_ER", dbconn.IsEncrypt) + ") AS EmployerEPF\n" +
            "FROM\n" +
            "    dbo.P_HTRX\n" +
            "    INNER JOIN dbo.EMPLOYEE ON dbo.P_HTRX.EMPCODE = dbo.EMPLOYEE.EMP_NO\n" +
            "WHERE\n" +
            "    PAYCODE = 'EPF_EMP' AND\n" +
            "    PERIOD = @Period AND\n" +
            "    dbo.EMPLOYEE.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@CompanyCode))\n" +
            "    " + param["Query"].ToString() + ";\n\n" +
            "SET NOCOUNT OFF;";

            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(sql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Sums the absolute employee EPF on EPF_EMP rows for a period across the companies from
        /// dbo.GetCycle, as one row; no matches gives NULL, and there is no trial-run filter.
        /// </summary>
        public DataTable GetEmployeeEPF(DbConnect dbconn, Dictionary<String, Object> param, string tableName = null)
        {
            string sql = "SET NOCOUNT ON\n\n" +

            "SELECT\n" +
            "    SUM(ABS(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + ")) AS EmployeeEPF\n" +
            "FROM\n" +
            "    dbo.P_HTRX\n" +
            "    INNER JOIN dbo.EMPLOYEE ON dbo.P_HTRX.EMPCODE = dbo.EMPLOYEE.EMP_NO\n" +
            "WHERE\n" +
            "    PAYCODE = 'EPF_EMP' AND\n" +
            "    PERIOD = @Period AND\n" +
            "    dbo.EMPLOYEE.COMPANYCODE IN (SELECT * FROM dbo.GetCycle(@CompanyCode))\n" +
            "    " + param["Query"].ToString() + ";\n\n" +
            "SET NOCOUNT OFF;";

            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(sql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Builds the EPF form rows: one row per employee under a CPF reference, period and
        /// company. Each row shows absolute employee EPF, employer EPF, the employee's EPF_WAGE
        /// total as MemberWage and the fund account number, ordered by name.
        /// </summary>
        public DataTable GetReportEPFFormA2(DbConnect dbconn, Dictionary<String, Object> param, string tableName = null)
        {
            // EPF_WAGE is summed per employee in a derived table and LEFT JOINed, so an employee
            // without wage rows gets NULL MemberWage. The non-zero test runs on each row before
            // grouping, and keeps a row if its own EE or ER is non-zero or the employee's wage
            // total is. FUND_AC_NO is turned from NULL into an empty string.
            string sql = "SET NOCOUNT ON;\n\n" +

            "SELECT EMP_NO, EMP_NAME, NEW_IC, P.CPFREFERENCE, SUM(ABS(" + Query.Decrypt("P.AMT_EE", dbconn.IsEncrypt) + ")) AS AMT_EE, SUM(" + Query.Decrypt("P.AMT_ER", dbconn.IsEncrypt) + ") AS AMT_ER, EPF_WAGE.AMT_EE AS MemberWage, ISNULL(FUND_AC_NO, '') AS FUND_AC_NO\n" +
            "FROM dbo.EMPLOYEE\n" +
            "INNER JOIN dbo.P_HTRX AS P ON EMP_NO = P.EMPCODE\n" +
            "LEFT JOIN\n" +
            "(\n" +
            "	SELECT EMPCODE, SUM(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + ") AS AMT_EE FROM dbo.P_HTRX WHERE CPFREFERENCE=@CPFREFERENCE AND PERIOD=@Period AND PAYCODE='EPF_WAGE' GROUP BY EMPCODE\n" +
            ") AS EPF_WAGE ON EPF_WAGE.EMPCODE = EMP_NO\n" +
            "WHERE P.CPFREFERENCE=@CPFREFERENCE AND P.PERIOD=@Period AND P.PAYCODE='EPF_EMP' AND\n" +
            "dbo.EMPLOYEE.COMPANYCODE = @COMPANYCODE\n" +
            "" + param["Query"].ToString() + "\n" +
            "AND (P.AMT_EE <> 0 OR P.AMT_ER <> 0 OR EPF_WAGE.AMT_EE <> 0)\n" +
            "GROUP BY EMP_NO, EMP_NAME, NEW_IC, P.CPFREFERENCE, EPF_WAGE.AMT_EE, FUND_AC_NO ORDER BY EMP_NAME;\n\n" +
            "SET NOCOUNT OFF;";

            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(sql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Employer EPF total for one company code, period and CPF reference, as a single row;
        /// ISNULL makes no matches return 0.
        /// </summary>
        public DataTable GetEmployerEPFByReference(DbConnect dbconn, Dictionary<String, Object> param, string tableName = null)
        {
            string sql = "SELECT\n" +
            "    ISNULL(SUM(" + Query.Decrypt("AMT_ER", dbconn.IsEncrypt) + "), 0) AS EmployerEPF\n" +
            "FROM\n" +
            "    dbo.P_HTRX\n" +
            "    INNER JOIN dbo.EMPLOYEE ON dbo.P_HTRX.EMPCODE = dbo.EMPLOYEE.EMP_NO\n" +
            "WHERE\n" +
            "    dbo.EMPLOYEE.COMPANYCODE = @COMPANYCODE AND\n" +
            "    PAYCODE = 'EPF_EMP' AND\n" +
            "    PERIOD = @Period AND\n" +
            "    CPFREFERENCE = @CPFREFERENCE\n" +
            "    " + param["Query"].ToString() + ";";

            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(sql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Absolute employee EPF total for one company, period and CPF reference, as one row;
        /// ISNULL gives 0 when nothing matches.
        /// </summary>
        public DataTable GetEmployeeEPFByReference(DbConnect dbconn, Dictionary<String, Object> param, string tableName = null)
        {
            string sql = "SELECT\n" +
            "    ISNULL(SUM(ABS(" + Query.Decrypt("AMT_EE", dbconn.IsEncrypt) + ")), 0) AS EmployeeEPF\n" +
            "FROM\n" +
            "    dbo.P_HTRX\n" +
            "    INNER JOIN dbo.EMPLOYEE ON dbo.P_HTRX.EMPCODE = dbo.EMPLOYEE.EMP_NO\n" +
            "WHERE\n" +
            "    dbo.EMPLOYEE.COMPANYCODE = @COMPANYCODE AND\n" +
            "    PAYCODE = 'EPF_EMP' AND\n" +
            "    PERIOD = @Period AND\n" +
            "    CPFREFERENCE = @CPFREFERENCE\n" +
            "    " + param["Query"].ToString() + ";";

            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(sql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Lists every distinct CPF reference in P_HTRX across all periods; param is passed to
        /// FillTable but the text uses no markers.
        /// </summary>
        public DataTable GetCpfReference(DbConnect dbconn, Dictionary<String, Object> param, string tableName = null)
        {
            string sql = "SET NOCOUNT ON;\n\n" +

            "SELECT DISTINCT CPFREFERENCE FROM dbo.P_HTRX;\n" +
            "SET NOCOUNT OFF;";

            DataTable dt = new DataTable(tableName);
            dbconn.FillTable(sql, false, ref dt, param);

            return dt;
        }

        public DataTable GetCpfReferenceByEmpCode(DbConnect dbconn, Dictionary<String, Object> param)
        {
            string sql = "SET NOCOUNT ON;\n\n" +

            "SELECT DISTINCT CPFREFERENCE FROM dbo.P_HTRX WHERE EMPCODE = @EMPCODE AND PERIOD = @PERIOD;\n" +
            "SET NOCOUNT OFF;";

            DataTable dt = new DataTable();
            dbconn.FillTable(sql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Runs the stored procedure CheckESERV for a period, passing the report condition and the
        /// three query fragments as parameter values, and returns its table. Errors surface through
        /// ErrMsg.
        /// </summary>
        public DataTable CheckESERV(Period period, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "Period", period.Value},
                {dbconn.ParamSyntax + "Condition", reportUtil.Condition},
                {dbconn.ParamSyntax + "XQuery", query.XQuery},
                {dbconn.ParamSyntax + "UQuery", query.UQuery},
                {dbconn.ParamSyntax + "WQuery", query.WQuery}
            };
            try
            {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("CheckESERV", dt ,param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists active employees of one department whose four summary pay codes in a period, cycle
        /// group total zero. The four codes are TOTAL_ALLOWANCE, TOTAL_DEDUCTION, GROSS_WAGE and
        /// NETT_WAGE. Department, nationality and race descriptions come from CODE.
        /// </summary>
        public DataTable GetInActiveEmplyeeByPeriodByDepartment(Query query, Inactive obj, DbConnect dbconn)
        {
            // The inner query sums AMT_EE per employee, period, cycle and pay code. The outer
            // query groups those sums by employee, period and cycle, and NO_OF_CYCLE counts
            // distinct cycles within that group, so it is 1 for every returned row.
            String sql = @"
 SELECT EMPCODE,PERIOD,COUNT(DISTINCT CYCLE)NO_OF_CYCLE,SUM(AMTEE)AMTEE,A.EMP_NAME,A.DEPARTMENT,A.HIRED_DATE,A.GENDER,A.NATIONALITY,A.RACE   
 	FROM 
 ( 
 	SELECT EMPCODE,P_HTRX.PERIOD,CYCLE,PAYCODE,SUM(AMT_EE ) AMTEE,EMP_NAME,CONVERT(varchar,HIRED_DATE,103)HIRED_DATE, 
 			(SELECT UPPER(RTRIM([DESC])) FROM CODE WHERE CATEGORY ='DEP' AND CODE = DEPARTMENT_CODE)DEPARTMENT,  
      EMPLOYEE.SEX AS GENDER, 
 	(SELECT UPPER(RTRIM([DESC])) FROM CODE WHERE CATEGORY ='NAT' AND CODE = NATIONAL_CODE)NATIONALITY, 
 	(SELECT UPPER(RTRIM([DESC])) FROM CODE WHERE CATEGORY ='RAC' AND CODE = RACE_CODE)RACE 
 	FROM P_HTRX,EMPLOYEE  WHERE   
 	PAYCODE IN ('TOTAL_ALLOWANCE','TOTAL_DEDUCTION', 'GROSS_WAGE','NETT_WAGE')  
 	AND EMPLOYEE.EMP_NO = P_HTRX.EMPCODE 
     AND DEPARTMENT_CODE = @DEPARTMENT_CODE
     AND EMPLOYEE.TERMINATION_STATUS = 'AC' ";

            // With code LOA, employees with any EMP_PROS row of code LOA are excluded. The TOP 1
            // subquery is correlated on the employee, so one such row is enough.
            if (obj.CODE == "LOA")
            {
                
                sql += " AND EMPLOYEE.EMP_NO NOT IN (SELECT TOP 1 EMP_PROS.EMP_NO FROM EMP_PROS WHERE EMP_PROS.EMP_NO = EMPLOYEE.EMP_NO "
                    + " AND CODE ='LOA'" //Leave Of Absence(LOA)
                    + "	ORDER BY PROGRESSION_DATE,CAREERID)";
            }
            
            // obj.PERIOD_STRING is spliced in as a bracketed predicate of its own. HAVING
            // COUNT(DISTINCT PAYCODE)=4 keeps only groups that have all four codes. Example: all
            // four summing to 0 in 202405 cycle E puts that employee, period and cycle in the
            // result.
            sql += " AND EMPLOYEE.EMP_NO<>'' " + query.XQuery + query.UQuery
                  + "\n AND  \n ( \n	" + obj.PERIOD_STRING
                  + "\n ) \n	GROUP BY EMPCODE,P_HTRX.PERIOD,CYCLE,PAYCODE"
                  + ",EMP_NAME,HIRED_DATE,DEPARTMENT_CODE,SEX,NATIONAL_CODE,RACE_CODE "
                  + "\n )A \n	GROUP BY EMPCODE,CYCLE,PERIOD,EMP_NAME"
                  + ",HIRED_DATE,A.DEPARTMENT,A.GENDER,A.NATIONALITY,A.RACE  "
                  + " \n	HAVING COUNT(DISTINCT PAYCODE)=4 AND SUM(AMTEE)=0 ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            // PAYCYCLE and PERIOD keys are supplied alongside DEPARTMENT_CODE, although the text
            // shown refers only to @DEPARTMENT_CODE.
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PAYCYCLE",obj.PAY_PERIOD},
                {dbconn.ParamSyntax + "PERIOD",obj.Period.Value},
                {dbconn.ParamSyntax + "DEPARTMENT_CODE",obj.DEPARTMENT_CODE} 
            };
            DataTable dt = new DataTable();
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Same zero-pay check as GetInActiveEmplyeeByPeriodByDepartment across all departments,
        /// ordered by period. The LOA exclusion and the PERIOD_STRING predicate work the same way.
        /// </summary>
        public DataTable GetInActiveEmplyeeByPeriodAll(Query query, Inactive obj, DbConnect dbconn)
        {
            String sql = @"
 	SELECT EMPCODE,PERIOD,COUNT(DISTINCT CYCLE)NO_OF_CYCLE,SUM(AMTEE)AMTEE,A.EMP_NAME,A.DEPARTMENT,A.HIRED_DATE,A.GENDER,A.NATIONALITY,A.RACE  
 	FROM 
 ( 
 	SELECT EMPCODE,P_HTRX.PERIOD,CYCLE,PAYCODE,SUM(AMT_EE ) AMTEE,EMP_NAME,CONVERT(varchar,HIRED_DATE,103)HIRED_DATE, 
 			(SELECT UPPER(RTRIM([DESC])) FROM CODE WHERE CATEGORY ='DEP' AND CODE = DEPARTMENT_CODE)DEPARTMENT,  
     EMPLOYEE.SEX AS GENDER, 
 	(SELECT UPPER(RTRIM([DESC])) FROM CODE WHERE CATEGORY ='NAT' AND CODE = NATIONAL_CODE)NATIONALITY, 
 	(SELECT UPPER(RTRIM([DESC])) FROM CODE WHERE CATEGORY ='RAC' AND CODE = RACE_CODE)RACE 
 	FROM P_HTRX,EMPLOYEE  WHERE   
 	PAYCODE IN ('TOTAL_ALLOWANCE','TOTAL_DEDUCTION', 'GROSS_WAGE','NETT_WAGE')  
 	AND EMPLOYEE.EMP_NO = P_HTRX.EMPCODE 
     AND EMPLOYEE.TERMINATION_STATUS = 'AC' ";

            if (obj.CODE == "LOA")
            {
                
                sql += " AND EMPLOYEE.EMP_NO NOT IN (SELECT TOP 1 EMP_PROS.EMP_NO FROM EMP_PROS WHERE EMP_PROS.EMP_NO = EMPLOYEE.EMP_NO "
                    + " AND CODE ='LOA'" //Leave Of Absence(LOA)
                    + "	ORDER BY PROGRESSION_DATE,CAREERID)";
            }
            
            sql += " AND EMPLOYEE.EMP_NO<>'' " + query.XQuery + query.UQuery
                  + "\n AND  \n ( \n	" + obj.PERIOD_STRING
                  + "\n ) \n	GROUP BY EMPCODE,P_HTRX.PERIOD,CYCLE,PAYCODE"
                  + ",EMP_NAME,HIRED_DATE,DEPARTMENT_CODE,SEX,NATIONAL_CODE,RACE_CODE "
                  + "\n )A \n	GROUP BY EMPCODE,CYCLE,PERIOD,EMP_NAME"
                  + ",HIRED_DATE,A.DEPARTMENT,A.GENDER,A.NATIONALITY,A.RACE  "
                  + " \n	HAVING COUNT(DISTINCT PAYCODE)=4 AND SUM(AMTEE)=0  ORDER BY PERIOD";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PAYCYCLE",obj.PAY_PERIOD},
                {dbconn.ParamSyntax + "PERIOD",obj.Period.Value}
            };
            DataTable dt = new DataTable();
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Runs SP_Get_Demographic for one period and cycle. The org-range strings, company,
        /// ordering and trimmed query fragments are passed as values; Period takes
        /// reportUtil.PeriodFrom.
        /// </summary>
        public DataTable LoadDemographicReport(ReportUtility reportUtil, Query query, DbConnect dbconn)
        {

            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "Period", reportUtil.PeriodFrom},
                {dbconn.ParamSyntax + "CYCLE", reportUtil.Cycle},
                {dbconn.ParamSyntax + "XQuery", query.XQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "UQuery", query.UQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "DEPFROMTO", reportUtil.DEPFROMTO},
                {dbconn.ParamSyntax + "CSTFROMTO", reportUtil.CSTFROMTO},
                {dbconn.ParamSyntax + "DIVFROMTO", reportUtil.DIVFROMTO},
                {dbconn.ParamSyntax + "SECFROMTO", reportUtil.SECFROMTO},
                {dbconn.ParamSyntax + "CATFROMTO", reportUtil.CATFROMTO},
                {dbconn.ParamSyntax + "OCUFROMTO", reportUtil.OCUFROMTO},
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company},
                {dbconn.ParamSyntax + "ORDERBY", reportUtil.OrderBy}
            };
            try
            {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("SP_Get_Demographic", dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs SP_Get_RecurrentTransaction over PeriodFrom to PeriodTo with the org ranges, cycle,
        /// ordering, company and trimmed query fragments, and returns its table.
        /// </summary>
        public DataTable LoadRecurrentReport(ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
         
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIODFROM", reportUtil.PeriodFrom},
                {dbconn.ParamSyntax + "PERIODTO", reportUtil.PeriodTo},
                {dbconn.ParamSyntax + "XQuery", query.XQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "UQuery", query.UQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "DEPFROMTO", reportUtil.DEPFROMTO},
                {dbconn.ParamSyntax + "CSTFROMTO", reportUtil.CSTFROMTO},
                {dbconn.ParamSyntax + "DIVFROMTO", reportUtil.DIVFROMTO},
                {dbconn.ParamSyntax + "SECFROMTO", reportUtil.SECFROMTO},
                {dbconn.ParamSyntax + "CATFROMTO", reportUtil.CATFROMTO},
                {dbconn.ParamSyntax + "OCUFROMTO", reportUtil.OCUFROMTO},
                {dbconn.ParamSyntax + "CYCLE", reportUtil.Cycle},
                {dbconn.ParamSyntax + "ORDERBY", reportUtil.OrderBy},
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company}
            };
            try
            {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("SP_Get_RecurrentTransaction", dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Runs SP_Get_WPR for one period (from PeriodFrom), trimmed cycle, org ranges, company,
        /// ordering, report type and year.
        /// </summary>
        public DataTable LOADWPRReport(ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", reportUtil.PeriodFrom},
                {dbconn.ParamSyntax + "XQuery", query.XQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "UQuery", query.UQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "CYCLE", reportUtil.Cycle.ToString().Trim()},
                {dbconn.ParamSyntax + "DEPFROMTO", reportUtil.DEPFROMTO},
                {dbconn.ParamSyntax + "CSTFROMTO", reportUtil.CSTFROMTO},
                {dbconn.ParamSyntax + "DIVFROMTO", reportUtil.DIVFROMTO},
                {dbconn.ParamSyntax + "SECFROMTO", reportUtil.SECFROMTO},
                {dbconn.ParamSyntax + "CATFROMTO", reportUtil.CATFROMTO},
                {dbconn.ParamSyntax + "OCUFROMTO", reportUtil.OCUFROMTO},
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company},
                {dbconn.ParamSyntax + "ORDERBY", reportUtil.OrderBy},
                {dbconn.ParamSyntax + "TYPE", reportUtil.Type},
                {dbconn.ParamSyntax + "YEAR", reportUtil.YEAR}
            };

            try
            {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("SP_Get_WPR", dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs SP_Get_Exception for one period and cycle with the org ranges, company, ordering
        /// and trimmed query fragments.
        /// </summary>
        public DataTable LOADExceptionReport(ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", reportUtil.PeriodFrom},
                {dbconn.ParamSyntax + "CYCLE", reportUtil.Cycle},
                {dbconn.ParamSyntax + "XQuery", query.XQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "UQuery", query.UQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "DEPFROMTO", reportUtil.DEPFROMTO},
                {dbconn.ParamSyntax + "CSTFROMTO", reportUtil.CSTFROMTO},
                {dbconn.ParamSyntax + "DIVFROMTO", reportUtil.DIVFROMTO},
                {dbconn.ParamSyntax + "SECFROMTO", reportUtil.SECFROMTO},
                {dbconn.ParamSyntax + "CATFROMTO", reportUtil.CATFROMTO},
                {dbconn.ParamSyntax + "OCUFROMTO", reportUtil.OCUFROMTO},
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company},
                {dbconn.ParamSyntax + "ORDERBY", reportUtil.OrderBy}
            };

            try
            {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("SP_Get_Exception", dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs SP_Get_CrewAccountability for one period with the org ranges, company, ordering,
        /// cycle and trimmed query fragments.
        /// </summary>
        public DataTable CrewAccountability(ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", reportUtil.PeriodFrom},
                {dbconn.ParamSyntax + "XQuery", query.XQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "UQuery", query.UQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "DEPFROMTO", reportUtil.DEPFROMTO},
                {dbconn.ParamSyntax + "CSTFROMTO", reportUtil.CSTFROMTO},
                {dbconn.ParamSyntax + "DIVFROMTO", reportUtil.DIVFROMTO},
                {dbconn.ParamSyntax + "SECFROMTO", reportUtil.SECFROMTO},
                {dbconn.ParamSyntax + "CATFROMTO", reportUtil.CATFROMTO},
                {dbconn.ParamSyntax + "OCUFROMTO", reportUtil.OCUFROMTO},
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company},
                {dbconn.ParamSyntax + "ORDERBY", reportUtil.OrderBy},
                {dbconn.ParamSyntax + "CYCLE", reportUtil.Cycle}
                
            };

            try
            {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("SP_Get_CrewAccountability", dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }



        /// <summary>
        /// Runs SP_Get_BonusDue for one period, cycle and year with the org ranges, company, two
        /// group-by selections and ordering.
        /// </summary>
        public DataTable LoadBonusDueReport(ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "Period", reportUtil.PeriodFrom},
                {dbconn.ParamSyntax + "CYCLE", reportUtil.Cycle},
                {dbconn.ParamSyntax + "XQuery", query.XQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "UQuery", query.UQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "DEPFROMTO", reportUtil.DEPFROMTO},
                {dbconn.ParamSyntax + "CSTFROMTO", reportUtil.CSTFROMTO},
                {dbconn.ParamSyntax + "DIVFROMTO", reportUtil.DIVFROMTO},
                {dbconn.ParamSyntax + "SECFROMTO", reportUtil.SECFROMTO},
                {dbconn.ParamSyntax + "CATFROMTO", reportUtil.CATFROMTO},
                {dbconn.ParamSyntax + "OCUFROMTO", reportUtil.OCUFROMTO},
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company},
                {dbconn.ParamSyntax + "GB1", reportUtil.GroupBy1},
                {dbconn.ParamSyntax + "GB2", reportUtil.GroupBy2},
                {dbconn.ParamSyntax + "ORDERBY", reportUtil.OrderBy},
                {dbconn.ParamSyntax + "YEAR", reportUtil.YEAR}
            };

            try
            {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("SP_Get_BonusDue", dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs SP_Get_PayJournal. Note the mapping: Period takes reportUtil.PeriodTo while PERIOD6
        /// takes PeriodFrom, and SHOWENDCYCLEONLY passes the end-cycle flag through.
        /// </summary>
        public DataTable LoadPayJournalReport(ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "Period", reportUtil.PeriodTo},
                {dbconn.ParamSyntax + "CYCLE", reportUtil.Cycle},
                {dbconn.ParamSyntax + "XQuery", query.XQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "UQuery", query.UQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "DEPFROMTO", reportUtil.DEPFROMTO},
                {dbconn.ParamSyntax + "CSTFROMTO", reportUtil.CSTFROMTO},
                {dbconn.ParamSyntax + "DIVFROMTO", reportUtil.DIVFROMTO},
                {dbconn.ParamSyntax + "SECFROMTO", reportUtil.SECFROMTO},
                {dbconn.ParamSyntax + "CATFROMTO", reportUtil.CATFROMTO},
                {dbconn.ParamSyntax + "OCUFROMTO", reportUtil.OCUFROMTO},
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company},
                {dbconn.ParamSyntax + "ORDERBY", reportUtil.OrderBy},
                {dbconn.ParamSyntax + "PERIOD6", reportUtil.PeriodFrom},
                {dbconn.ParamSyntax + "SHOWENDCYCLEONLY", reportUtil.ShowEndCycleOnly}
                
            };

            try
            {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("SP_Get_PayJournal", dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs LabourCostReport over a period range with employee and org ranges and company; no
        /// query fragments are passed.
        /// </summary>
        public DataTable LoadLabourCostReport(ReportUtility reportUtil, DbConnect dbconn)
        {
            
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PeriodFrom", reportUtil.PeriodFrom},
                {dbconn.ParamSyntax + "PeriodTo", reportUtil.PeriodTo},
                {dbconn.ParamSyntax + "EMPFROMTO", reportUtil.EMPFROMTO},
                {dbconn.ParamSyntax + "DEPFROMTO", reportUtil.DEPFROMTO},
                {dbconn.ParamSyntax + "CSTFROMTO", reportUtil.CSTFROMTO},
                {dbconn.ParamSyntax + "DIVFROMTO", reportUtil.DIVFROMTO},
                {dbconn.ParamSyntax + "SECFROMTO", reportUtil.SECFROMTO},
                {dbconn.ParamSyntax + "CATFROMTO", reportUtil.CATFROMTO},
                {dbconn.ParamSyntax + "OCUFROMTO", reportUtil.OCUFROMTO},
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company}
            };

            try
            {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("LabourCostReport", dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs SP_Get_LeaveAmount with the combined PERIODFROMTO string as PERIOD and the trimmed
        /// XQuery fragment.
        /// </summary>
        public DataTable GetLeaveAmount(ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", reportUtil.PERIODFROMTO},
                {dbconn.ParamSyntax + "XQuery", query.XQuery.ToString().Trim()}
            };

            try
            {
                dbconn.ExecuteStoredProcedure("SP_Get_LeaveAmount", dt, param);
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
        /// Runs one of two working-hour procedures with the org ranges, company, ordering and a
        /// date range formatted yyyyMMdd. Example: 5 March 2024 is sent as 20240305.
        /// </summary>
        public DataTable LoadWorkingHoursReport(ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "XQuery", query.XQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "UQuery", query.UQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "DEPFROMTO", reportUtil.DEPFROMTO},
                {dbconn.ParamSyntax + "CSTFROMTO", reportUtil.CSTFROMTO},
                {dbconn.ParamSyntax + "DIVFROMTO", reportUtil.DIVFROMTO},
                {dbconn.ParamSyntax + "SECFROMTO", reportUtil.SECFROMTO},
                {dbconn.ParamSyntax + "CATFROMTO", reportUtil.CATFROMTO},
                {dbconn.ParamSyntax + "OCUFROMTO", reportUtil.OCUFROMTO},
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company},
                {dbconn.ParamSyntax + "ORDERBY", reportUtil.OrderBy},
                {dbconn.ParamSyntax + "DATEFROM", reportUtil.startDate.ToString("yyyyMMdd")},
                {dbconn.ParamSyntax + "DATETO",reportUtil.endDate.ToString("yyyyMMdd")}
            };
            try
            {
                DataTable dt = new DataTable();
                // WorkingHourAudit runs SP_Get_WorkingHourAudit. WorkingHour and
                // WorkingHour_Summary share SP_Get_WorkingHour. Any other ReportName runs neither
                // and returns the empty table, unless ErrMsg already holds text.
                if (reportUtil.ReportName == "WorkingHourAudit") dbconn.ExecuteStoredProcedure("SP_Get_WorkingHourAudit", dt, param);
                else if (reportUtil.ReportName == "WorkingHour" || reportUtil.ReportName == "WorkingHour_Summary") dbconn.ExecuteStoredProcedure("SP_Get_WorkingHour", dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs SP_Get_OTComparison, passing PeriodFrom and PeriodTo under the names FROMDATE and
        /// TODATE together with the org ranges, company, ordering and query fragments.
        /// </summary>
        public DataTable LoadOTComparison(ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "FROMDATE", reportUtil.PeriodFrom},
                {dbconn.ParamSyntax + "TODATE", reportUtil.PeriodTo},
                {dbconn.ParamSyntax + "XQuery", query.XQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "UQuery", query.UQuery.ToString().Trim()},
                {dbconn.ParamSyntax + "DEPFROMTO", reportUtil.DEPFROMTO},
                {dbconn.ParamSyntax + "CSTFROMTO", reportUtil.CSTFROMTO},
                {dbconn.ParamSyntax + "DIVFROMTO", reportUtil.DIVFROMTO},
                {dbconn.ParamSyntax + "SECFROMTO", reportUtil.SECFROMTO},
                {dbconn.ParamSyntax + "CATFROMTO", reportUtil.CATFROMTO},
                {dbconn.ParamSyntax + "OCUFROMTO", reportUtil.OCUFROMTO},
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company},
                {dbconn.ParamSyntax + "ORDERBY", reportUtil.OrderBy}
            };
            try
            {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("SP_Get_OTComparison", dt, param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Produces a labour-cost interface file by employee or by store. The report header name
        /// chooses both the date mode, month or date, and the stored procedure.
        /// </summary>
        public DataTable LoadLaborMarketLORREVEX(PDetail pdetail, DbConnect dbconn)
        {
            string EMPNO = string.Empty;
            string dtetype = string.Empty;

            // Exactly the two "(INTERFACE FILE-M)" names give M; every other name, the two file-D
            // names included, gives D.
            dtetype = pdetail.PHeader.PHName.ToString().Trim() == "LABOUR COST REPORT BY STORE (INTERFACE FILE-M)" || pdetail.PHeader.PHName.ToString().Trim() == "LABOUR COST REPORT BY EMPLOYEE (INTERFACE FILE-M)" ? "M" : "D";
            
            // In month mode the date input is cleared, so DATEFROM is sent as an empty string and
            // the procedure works from LPERIOD.
            if (dtetype == "M") //M = Month; D = DATE;
                pdetail.DateInput = string.Empty;


            // Turns the XQuery fragment into a WHERE clause on alias R: EMPLOYEE. becomes R. and
            // every occurrence of the text AND is removed. Example: " AND EMPLOYEE.EMP_NO='A1'"
            // trims, then becomes "WHERE  R.EMP_NO='A1'". An empty fragment stays empty.
            if (pdetail.Xquery.ToString().Trim() != "")
                EMPNO = "WHERE " + pdetail.Xquery.ToString().Trim().Replace("EMPLOYEE.", "R.").Replace("AND", "");
            else
                EMPNO = pdetail.Xquery.ToString().Trim();

            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPNO", EMPNO},
                {dbconn.ParamSyntax + "DATEFROM", pdetail.DateInput.ToString().Trim()},
                {dbconn.ParamSyntax + "LPERIOD", pdetail.PHeader.PERIOD},
                {dbconn.ParamSyntax + "DateType", dtetype}
            };

            try
            {
                DataTable dt = new DataTable();
                // The two "BY EMPLOYEE" names use SP_Get_LaborCostInterfaceEMP; all others use
                // SP_Get_LaborCostInterfaceDEP.
                if (pdetail.PHeader.PHName.ToString().Trim() == "LABOUR COST REPORT BY EMPLOYEE (INTERFACE FILE-D)" || pdetail.PHeader.PHName.ToString().Trim() == "LABOUR COST REPORT BY EMPLOYEE (INTERFACE FILE-M)")
                {
                    dbconn.ExecuteStoredProcedure("SP_Get_LaborCostInterfaceEMP", dt, param);

                }
                else
                {
                    dbconn.ExecuteStoredProcedure("SP_Get_LaborCostInterfaceDEP", dt, param);

                }

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns one row per period and cycle (E or M) in a range for an employee, with BASIC,
        /// pay code 20 and LEAVEAMT side by side; missing codes read 0.
        /// </summary>
        public DataTable LoadBasicSalaryForSixMonth(String EmpNo, string FromPeriod, string ToPeriod, DbConnect dbconn)
        {
            // PIVOT groups by the derived table's other columns, EMPCODE, PERIOD and CYCLE, and
            // takes MAX(AMT_EE) for each code. Example: 202401 cycle E with BASIC 3000 and no
            // leave row gives BASIC 3000, [20] 0, LEAVEAMT 0. Two BASIC rows in one cycle keep the
            // larger, not the sum.
            String sql = "SELECT ISNULL([BASIC],0)[BASIC],ISNULL([20],0)[20],ISNULL(LEAVEAMT,0)LEAVEAMT,PERIOD,CYCLE \n " +
            " FROM \n " +
            " (  \n " +
            "   SELECT AMT_EE,PAYCODE,EMPCODE,PERIOD,CYCLE  \n " +
            "   FROM P_HTRX\n " +
            "   WHERE EMPCODE =@EMPCODE\n " +
            "   AND CYCLE IN ('E','M') AND PAYCODE IN ('BASIC','20','LEAVEAMT')   \n " +
            "   AND PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD   \n " +
            " ) D  \n " +
            " PIVOT  \n " +
            " (  \n " +
            "   MAX(AMT_EE)  \n " +
            "   FOR PAYCODE IN ([BASIC],[20],LEAVEAMT)  \n " +
            " ) PIV;  ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE", EmpNo},
                {dbconn.ParamSyntax + "FROMPERIOD", FromPeriod},
                {dbconn.ParamSyntax + "TOPERIOD", ToPeriod},
            };
            DataTable dt = new DataTable();
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Sums an employee's bonus pay codes per period and cycle (E or M) over a range.
        /// IsBonusCode is spliced into IN ('...') as-is, so several codes must arrive as A','B.
        /// </summary>
        public DataTable LoadBasicSalaryForSixMonthIsBonusOnly(String EmpNo, string FromPeriod, string ToPeriod,string IsBonusCode, DbConnect dbconn)
        {
            String sql = "SELECT SUM(AMT_EE)AMT_EE,EMPCODE,PERIOD,CYCLE \n "+
                          "FROM P_HTRX  \n "+
                          "WHERE EMPCODE = @EMPCODE \n "+
                          "AND CYCLE IN ('E','M') AND PAYCODE IN ('" + IsBonusCode + "')\n "+
                          "AND PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD\n " +
                          "GROUP BY EMPCODE,PERIOD,CYCLE ";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE", EmpNo},
                {dbconn.ParamSyntax + "FROMPERIOD", FromPeriod},
                {dbconn.ParamSyntax + "TOPERIOD", ToPeriod},
            };
            DataTable dt = new DataTable();
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Numbers an employee's bonus totals per period and cycle over a range. Numbering is by
        /// period ascending and cycle descending, so within a period M comes before E. Example:
        /// 202401 M is ID 1, 202401 E is 2, 202402 M is 3. Every numbered row is returned.
        /// </summary>
        public DataTable LoadBonusDueDetails(FilterBy obj, int PaidCycle, DbConnect dbconn)
        {
            String sql = "SELECT * FROM ( \n "+
                         " SELECT ROW_NUMBER() OVER (PARTITION BY EMPLOYEE.EMP_NO ORDER BY EMPLOYEE.EMP_NO,PERIOD ASC,CYCLE DESC) ID, \n "+
                         " PERIOD,CYCLE,SUM(AMT_EE)AMT_EE \n "+
                         " FROM dbo.P_HTRX,dbo.EMPLOYEE \n "+
                         " WHERE  CYCLE IN ('E','M') \n " +
                         " AND dbo.P_HTRX.PAYCODE IN ('" + obj.IsBonusCode + "') \n " +
                         " AND PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD \n "+
                         " AND dbo.P_HTRX.EMPCODE = dbo.EMPLOYEE.EMP_NO \n "+
                         " AND EMPLOYEE.EMP_NO =@EMP_NO \n "+
                         " GROUP BY PERIOD,EMPLOYEE.EMP_NO,CYCLE)A ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            // PAIDCYCLE is supplied, but only LoadBonusDueDetailsMs's text refers to it.
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "FROMPERIOD", obj.FromPeriod},
                {dbconn.ParamSyntax + "TOPERIOD", obj.ToPeriod},
                {dbconn.ParamSyntax + "EMP_NO", obj.EmpNo},
                {dbconn.ParamSyntax + "PAIDCYCLE", PaidCycle},
            };
            DataTable dt = new DataTable();
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Same numbered bonus totals as LoadBonusDueDetails, cut to IDs 1 through PaidCycle.
        /// Example: PaidCycle 2 keeps only the first two period and cycle entries in that order.
        /// </summary>
        public DataTable LoadBonusDueDetailsMs(FilterBy obj, int PaidCycle, DbConnect dbconn)
        {
            String sql = "SELECT * FROM ( \n " +
                         " SELECT ROW_NUMBER() OVER (PARTITION BY EMPLOYEE.EMP_NO ORDER BY EMPLOYEE.EMP_NO,PERIOD ASC,CYCLE DESC) ID, \n " +
                         " PERIOD,CYCLE,SUM(AMT_EE)AMT_EE \n " +
                         " FROM dbo.P_HTRX,dbo.EMPLOYEE \n " +
                         " WHERE  CYCLE IN ('E','M') \n " +
                         " AND dbo.P_HTRX.PAYCODE IN ('" + obj.IsBonusCode + "')  \n " +
                         " AND PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD \n " +
                         " AND dbo.P_HTRX.EMPCODE = dbo.EMPLOYEE.EMP_NO \n " +
                         " AND EMPLOYEE.EMP_NO =@EMP_NO \n " +
                         " GROUP BY PERIOD,EMPLOYEE.EMP_NO,CYCLE)A \n " +
                         " WHERE A.ID BETWEEN 1 AND @PAIDCYCLE ";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            // YEAR comes from the first four characters of obj.Period.Value, which must be at
            // least four long.
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "FROMPERIOD", obj.FromPeriod},
                {dbconn.ParamSyntax + "TOPERIOD", obj.ToPeriod},
                {dbconn.ParamSyntax + "EMP_NO", obj.EmpNo},
                {dbconn.ParamSyntax + "YEAR", obj.Period.Value.Substring(0,4)},
                {dbconn.ParamSyntax + "PAIDCYCLE", PaidCycle}
            };
            DataTable dt = new DataTable();
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
            return dt;
        }

        /// <summary>
        /// Runs SP_PAYROLL_CUSTOMIZE for a company, period range and cycle; WQuery is passed under
        /// the name HideWage.
        /// </summary>
        public DataTable LoadPayrollCustomizeReport(ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company},
                {dbconn.ParamSyntax + "Period", reportUtil.PERIODFROMTO},
                {dbconn.ParamSyntax + "Cycle", reportUtil.Cycle},
                {dbconn.ParamSyntax + "XQuery", query.XQuery},
                {dbconn.ParamSyntax + "UQuery", query.UQuery},
                {dbconn.ParamSyntax + "HideWage", query.WQuery}
            };
            try {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("SP_PAYROLL_CUSTOMIZE", dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Runs SP_PAYROLL_CUSTOMIZE_HEADER with company, period range and cycle to get the column
        /// headers matching the customised payroll report.
        /// </summary>
        public DataTable LoadPayrollCustomized_Header(ReportUtility reportUtil, DbConnect dbconn)
        {
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "COMPANY", reportUtil.Company},
                {dbconn.ParamSyntax + "Period", reportUtil.PERIODFROMTO},
                {dbconn.ParamSyntax + "CYCLE", reportUtil.Cycle}
            };
            try {
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("SP_PAYROLL_CUSTOMIZE_HEADER", dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Sums an employee's decrypted overtime, shift and rest-day amounts per transaction type
        /// and period, ordered by type. Each amount is converted to decimal(18,2) before summing.
        /// </summary>
        public DataTable getFixedAllowanceNSP(DbConnect dbconn, nsp nspObj)
        {
            // PERIODFROMTO is spliced into IN ('...') without change, so several periods must
            // arrive already joined as 202401','202402.
            string sql = "SELECT SUM(CONVERT(DECIMAL(18,2)," + Query.Decrypt("AMT_EE",dbconn.IsEncrypt) + ")) AMOUNT,TRANSTYPE,PERIOD FROM P_HTRX \n" +
                       "WHERE PERIOD IN ('" + nspObj.PERIODFROMTO + "') \n" +
                       "AND EMPCODE=" + dbconn.ParamSyntax + "EMPCODE \n" +
                       "AND TRANSTYPE IN ('OVERTIME','SHIFT','RESTDAY') \n" +
                       "GROUP BY TRANSTYPE,PERIOD ORDER BY TRANSTYPE";
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE", nspObj.EmpNo}
            };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, sqlParam);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

            } catch (Exception ex) { throw ex; }

            return dt;
        }

        /// <summary>
        /// Runs SP_CUSTOMIZE_PAYROLL_SUMMARY_REPORT with an employee range, period, cycle,
        /// ordering, the three query fragments, two group-bys and the IsEncrypt flag.
        /// </summary>
        public DataTable LoadCustomized_Payroll_Summary_Report(Period period, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "FromEmp", reportUtil.EmpFrom},
                {dbconn.ParamSyntax + "ToEmp", reportUtil.EmpTo},
                {dbconn.ParamSyntax + "Period", period.Value},
                {dbconn.ParamSyntax + "Cycle", reportUtil.Cycle},
                {dbconn.ParamSyntax + "OrderBy", reportUtil.OrderBy},
                {dbconn.ParamSyntax + "XQuery", query.XQuery},
                {dbconn.ParamSyntax + "UQuery", query.UQuery},
                {dbconn.ParamSyntax + "WQuery", query.WQuery},
                {dbconn.ParamSyntax + "GB1", reportUtil.GroupBy1},
                {dbconn.ParamSyntax + "GB2", reportUtil.GroupBy2},
                {dbconn.ParamSyntax + "IsEncrypt", dbconn.IsEncrypt}
            };
            try { 
                DataTable dt = new DataTable();
                dbconn.ExecuteStoredProcedure("SP_CUSTOMIZE_PAYROLL_SUMMARY_REPORT", dt, param); 
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
                return dt;
            } catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Overwrites AMT_EE and AMT_ER on every row matching employee, transaction type, pay code,
        /// period and cycle, in both trial states. The two decimals go through Query.Encrypt into
        /// the text.
        /// </summary>
        public void UpdateAmtEe(Decimal AmtEE, Decimal AmtER, string EmpNo, string Period, string Cycle,
                                String PayCode, String TransType, DbConnect dbconn)
        {
            string sql = "UPDATE P_HTRX SET AMT_EE = " + Query.Encrypt(AmtEE.ToString(),dbconn.IsEncrypt) + ",AMT_ER = " + Query.Encrypt(AmtER.ToString(),dbconn.IsEncrypt) + " WHERE \n" +
                         "EMPCODE=@EMPCODE AND TRANSTYPE=@TRANSTYPE AND PAYCODE=@PAYCODE AND PERIOD=@PERIOD AND CYCLE=@CYCLE";
            sql = sql.Replace("@", dbconn.ParamSyntax );
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "EMPCODE",EmpNo},
                {dbconn.ParamSyntax + "PAYCODE",PayCode},
                {dbconn.ParamSyntax + "PERIOD",Period},
                {dbconn.ParamSyntax + "CYCLE",Cycle},
                {dbconn.ParamSyntax + "TRANSTYPE",TransType}
            };

            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Returns, for one employee and period, each pay code with the sum of absolute employee
        /// and employer amounts. Example: AMT_EE of 100 and -40 give 140.
        /// </summary>
        public DataTable Open(DbConnect dbConn, GLMini glMini)
        {
            DataTable dt = new DataTable();
            string SqlStr = "Select PAYCODE, sum(abs(AMT_EE)) as AMT_EE, sum(abs(AMT_ER)) as AMT_ER from  P_HTRX where " +
                            "PERIOD = @PERIOD and EMPCODE = @EMPCODE group by PAYCODE";
            // The dictionary is built before the rewrite; that is fine, because both use the same
            // ParamSyntax prefix.
            param = new Dictionary<String, object> {
                {dbConn.ParamSyntax + "PERIOD", glMini.Period},
                {dbConn.ParamSyntax + "EMPCODE", glMini.EmpNo}
            };
            SqlStr = SqlStr.Replace("@", dbConn.ParamSyntax );
            try
            {
                dbConn.FillTable(SqlStr, false, ref dt, param);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        /// <summary>
        /// Reads all columns of an employee's rows for a period and cycle, in both trial states,
        /// from the table named by tablename after MiscDAL.RemoveAllKeyValue.
        /// </summary>
        public DataTable LoadPhTrxByPeriodAndCycle(string Period,string Cycle, string EmpNo,DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            String sql = "SELECT * FROM " + MiscDAL.RemoveAllKeyValue(PHtrxDAL.tablename) + " WHERE PERIOD=@PERIOD AND CYCLE=@CYCLE AND EMPCODE=@EMPCODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", Period},
                {dbconn.ParamSyntax + "CYCLE",Cycle},
                {dbconn.ParamSyntax + "EMPCODE",EmpNo}
            };
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            return dt;
        }

        /// <summary>
        /// Returns one row with the employee's total of ALLOW amounts for a period and cycle whose
        /// allowance definition for that year has IS_GROSS 'D'; ISNULL makes no matches 0.
        /// </summary>
        public DataTable GetNotAffectGrossAmount(string Period,string Cycle,string EmpNo,DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // ALLOW_CODE is right-trimmed before comparing with PAYCODE, so padded allowance codes
            // still match. YEAR is taken from the first four characters of Period.
            string sql = "SELECT ISNULL(SUM(AMT_EE),0)AMT_EE FROM P_HTRX,ALLOWNCE \n" +
                         "WHERE EMPCODE = @EMPCODE AND PERIOD = @PERIOD AND CYCLE =@CYCLE AND TRANSTYPE = 'ALLOW' \n" +
                         "AND RTRIM(ALLOWNCE.ALLOW_CODE) = P_HTRX.PAYCODE \n" +
                         "AND [YEAR] = @YEAR \n" +
                         "AND IS_GROSS = 'D'";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD",Period},
                {dbconn.ParamSyntax + "CYCLE",Cycle},
                {dbconn.ParamSyntax + "EMPCODE",EmpNo},
                {dbconn.ParamSyntax + "YEAR",Period.Substring(0,4)},
            };
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            return dt;
        }

        /// <summary>
        /// Delete changefund code
        /// </summary>
        public void DeleteChangeFundCode(DbConnect dbconn,String EMPCODE, String PERIOD, String CYCLE, String ISTRAIAL)
        {
            // Deletes the employee's fixed SDF, CPF and FWL rows for a period and cycle. ISTRAIAL
            // "T" removes only trial rows; any other value removes rows flagged NULL or 'F'. Rows
            // with any other flag stay in both cases.
            String sql = "DELETE FROM P_HTRX WHERE EMPCODE=@EMPCODE AND PERIOD=@PERIOD AND CYCLE=@CYCLE";

            if (ISTRAIAL == "T") sql += " AND TRIAL_RUN='T'";
            else sql += " AND (TRIAL_RUN IS NULL OR TRIAL_RUN='F')";
            sql += " AND PAYCODE IN ('FIXED_SDF', 'FIXED_CPF_EE', 'FIXED_CPF_ER', 'FIXED_FWL')";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", PERIOD},
                {dbconn.ParamSyntax + "CYCLE", CYCLE},
                {dbconn.ParamSyntax + "EMPCODE", EMPCODE}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Delete changefund code MY
        /// </summary>
        public void DeleteChangeFundCodeMY(DbConnect dbconn, String EMPCODE, String PERIOD, String CYCLE, String ISTRAIAL)
        {
            // Deletes the fixed EPF, SOCSO, voluntary and HRD rows under the same trial-run rule
            // as DeleteChangeFundCode: 'T' only for "T", otherwise NULL or 'F'.
            String sql = "DELETE FROM P_HTRX WHERE EMPCODE=@EMPCODE AND PERIOD=@PERIOD AND CYCLE=@CYCLE";

            if (ISTRAIAL == "T") sql += " AND TRIAL_RUN='T'";
            else sql += " AND (TRIAL_RUN IS NULL OR TRIAL_RUN='F')";
            sql += " AND PAYCODE IN ('FIXED_EPF_EE','FIXED_EPF_ER','FIXED_SOCSO_EE','FIXED_SOCSO_ER','FIXED_VOL_EE','FIXED_VOL_ER','FIXED_HRD')";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "PERIOD", PERIOD},
                {dbconn.ParamSyntax + "CYCLE", CYCLE},
                {dbconn.ParamSyntax + "EMPCODE", EMPCODE}
            };
            try { 
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }
            finally { param = null; }
        }

        /// <summary>
        /// Returns distinct values of the column text colName for a period and cycle list. Extra
        /// condition lines and an optional GROUP BY are appended in order. Only PERIOD is bound;
        /// colName, cycle, each condition and groupBy go into the text as given.
        /// </summary>
        public DataTable GetColumnValue(String period, String cycle, String colName, List<String> conditions, String groupBy, DbConnect dbConn)
        {
            DataTable dt = new DataTable();

            // cycle goes inside IN ('...') unchanged, so several cycles must already be joined as
            // E','M.
            String sql = "SELECT DISTINCT " + colName + " FROM P_HTRX WHERE PERIOD = " + dbConn.ParamSyntax + "PERIOD AND CYCLE IN ('" + cycle +
                         "') \n ";
            if (conditions != null) {
                // Each condition is added on its own line with no joining word, so every entry
                // must begin with AND or OR to continue the WHERE clause. A null list adds
                // nothing.
                foreach (String str in conditions) sql += str + " \n ";
            }
            // GROUP BY is added only for a non-empty groupBy, after all the conditions.
            if (!String.IsNullOrEmpty(groupBy)) sql += "GROUP BY " + groupBy + " ";
            Dictionary<String, object> sqlParam = new Dictionary<String, object> {
                {dbConn.ParamSyntax + "PERIOD", period}
            };

            try
            {
                dbConn.FillTable(sql, false, ref dt, sqlParam);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return dt;
        }

        /// <summary>
        /// Lists each row's employee, period and raw AMT_EE for one pay code and one cycle over a
        /// period range, with no summing and in both trial states.
        /// </summary>
        public DataTable GetAmountOfStaffDiscount(FilterBy obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // CYCLE binds obj.Period.sCycle as a single value with =, so only one cycle code can
            // match, unlike the IN lists used elsewhere.
            String sql = "SELECT EMPCODE,PERIOD, AMT_EE  FROM P_HTRX WHERE \n " +
                         "PERIOD BETWEEN @FROMPERIOD AND @TOPERIOD AND CYCLE = @CYCLE AND PAYCODE = @PAYCODE ";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<String, object> {
                {dbconn.ParamSyntax + "FROMPERIOD", obj.FromPeriod},
                {dbconn.ParamSyntax + "TOPERIOD", obj.ToPeriod},
                {dbconn.ParamSyntax + "CYCLE", obj.Period.sCycle},
                {dbconn.ParamSyntax + "PAYCODE", obj.Code}
            };
            try { 
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex) { throw ex; }

            return dt;
        }
        #endregion
    }
}
