/*
 * Reads and updates per-employee bank payment rows in the BANKTRX table and turns them into
 * Monetary lists or raw DataTables for payroll bank reports and bank export files. Each method
 * builds a SQL string, swaps every '@' for the connection's parameter prefix, fills a parameter
 * dictionary keyed with that same prefix, and runs it through DbConnect. A non-blank dbconn.ErrMsg
 * after the call is turned into an exception. Several loaders first total each employee's
 * NETT_WAGE wage amount from P_HTRX and keep only employees whose total is non-zero. The caller's
 * Query fragments, company, cycle and sort choice shape the WHERE and ORDER BY clauses.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no connection of its own; every method takes the DbConnect to run against, and the
    /// only instance state is the parameter dictionary below.
    /// </summary>
    public class BankTrxDAL
    {
        /// <summary>
        /// Replaced by a new dictionary on every call and passed to DbConnect;
        /// UpdateBankTransAmount sets it back to null when it finishes.
        /// </summary>
        Dictionary<string, object> param;
        /// <summary>
        /// Used only by GetBankIDandBankACNObyEMP; the other statements name BANKTRX directly.
        /// </summary>
        public const string tablename = "BANKTRX";
        /// <summary>
        /// Returns BANK_ID and BANK_AC_NO rows for one employee, period and cycle, leaving out CASH
        /// and CHEQ rows and putting the highest TRXID first. An empty table means no matching row.
        /// </summary>
        public DataTable GetBankIDandBankACNObyEMP(Period period, Cycle cycle, string EMP_NO, DbConnect dbconn)
        {
            DataTable result = new DataTable();

            try
            {
                // The cycle goes in as a single parameter value inside IN(...), so it matches only
                // rows whose CYCLE equals cycle.sCycle exactly.
                string sqlstr = "SELECT BANK_ID,BANK_AC_NO " +
                                "FROM " + tablename + " WHERE EMP_NO = @EMPNO AND PERIOD = @Period AND CYCLE IN(@Cycle) AND BANK_ID NOT IN('CASH','CHEQ') " +
                                "ORDER BY TRXID DESC ";
                // The parameter keys are built with the same ParamSyntax prefix, so after this
                // swap every placeholder in the text has a matching dictionary key.
                sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>()
                        {
                            {dbconn.ParamSyntax+"EMPNO",EMP_NO},
                            {dbconn.ParamSyntax+"Period",period.Value},
                            {dbconn.ParamSyntax+"Cycle",cycle.sCycle}
                        };

                dbconn.FillTable(sqlstr, false, ref result, param);
                // Failures are read from dbconn.ErrMsg after the call; a message that is blank
                // after trimming counts as success.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new System.Exception(dbconn.ErrMsg.Trim());
                }

                return result;
            }
            catch (System.Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// Lists net bank amounts for one bank ID in a period, one Monetary per employee and
        /// account, limited to employees whose NETT_WAGE total in P_HTRX is non-zero. Returns an
        /// empty list when no row matches.
        /// </summary>
        public List<Monetary> LoadbyTTbyPeriodandCycles(Bank bank, Query query, Cycle cycle, Period period, Company company, ReportUtility reportUtility, DbConnect dbconn)
        {
            List<Monetary> LstMonetary = new List<Monetary>();
            DataTable dt = new DataTable();
            try
            {
                // Builds a two-statement batch. The table variable collects each employee's summed
                // AMT_EE for the NETT_WAGE wage pay code, and the SELECT joins BANKTRX to it so
                // that only employees with a non-zero total are listed. The cycle.sCycle text is
                // spliced in right after a table prefix, so it has to read as a whole condition
                // there. The branch lookup matches account numbers with hyphens removed, so
                // '123-456' and '123456' are treated as the same account, while the percent lookup
                // compares them as stored. The caller's UQuery, XQuery and WQuery fragments are
                // appended as they are, so each one has to start with AND.
                string sqlstr = "DECLARE @TEMP TABLE (EMPCODE VARCHAR(MAX),AMOUNT FLOAT)\r\n" +
                                " INSERT INTO @TEMP\r\n" +
                                " SELECT EMPCODE,SUM(AMT_EE) AS AMT_EE FROM P_HTRX WHERE\r\n" +
                                " P_HTRX.PERIOD IN ( @Period) AND\r\n" +
                                " P_HTRX." + cycle.sCycle + " AND P_HTRX.PAYCODE = 'NETT_WAGE' AND P_HTRX.TRANSTYPE = 'WAGES'\r\n" +
                                " GROUP BY EMPCODE \r\n\r\n" +
                                " SELECT EMP_NO,EMP_NAME,SUM(Amount) Amount,BANK_BRANCH,PERCENT_,BANK_AC_NO,BANK_ID FROM ( \r\n " +
                                " SELECT BANKTRX.EMP_NO , \r\n       EMPLOYEE.EMP_NAME," +
                                "COALESCE(SUM(" + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + "), 0) Amount, \r\n" +
                                "(SELECT TOP 1 EMP_BNK.BANK_BRANCH FROM EMP_BNK WHERE EMP_BNK.BANK_ID=BANKTRX.BANK_ID AND REPLACE(EMP_BNK.BANK_AC_NO,'-','')=REPLACE(BANKTRX.BANK_AC_NO,'-','') AND EMP_BNK.EMP_NO=BANKTRX.EMP_NO) BANK_BRANCH, \r\n" +
                                "(SELECT TOP 1 EMP_BNK.PERCENT_ FROM EMP_BNK WHERE EMP_BNK.BANK_ID=BANKTRX.BANK_ID AND EMP_BNK.BANK_AC_NO=BANKTRX.BANK_AC_NO AND EMP_BNK.EMP_NO=BANKTRX.EMP_NO) PERCENT_, BANKTRX.BANK_AC_NO , BANKTRX.BANK_ID " +
                                " FROM BANKTRX inner join @TEMP T ON T.EMPCODE=EMP_NO inner join EMPLOYEE " +
                                " on " +
                                " BANKTRX.EMP_NO = EMPLOYEE.EMP_NO \r\n" +
                                " where " +
                                " T.AMOUNT<>0 AND BANKTRX.PERIOD=@Period \r\n" +
                                " and BANKTRX.BANK_ID = @BANK_ID AND BANKTRX." + cycle.sCycle + " \r\n" +
                                query.UQuery + "\r\n" +
                                query.XQuery + "\r\n" +
                                query.WQuery + "\r\n";
                // When the code is "ALL" the company condition is left out, but the CompanyCode
                // parameter is still passed below.
                if (company.Code != "ALL")
                    sqlstr += "AND EMPLOYEE.COMPANYCODE=@CompanyCode \r\n";

                // The inner query groups by period, cycle and employee columns. The outer GROUP BY
                // folds those rows into one per employee, branch, percent and account. For
                // example, rows of 300 and 200 for the same account in two cycles come out as one
                // row of 500.
                sqlstr += "GROUP BY BANKTRX.EMP_NO, BANKTRX.PERIOD, BANKTRX.CYCLE, BANKTRX.BANK_ID, BANKTRX.BANK_AC_NO, \r\n" +
                         "         EMPLOYEE.EMP_NAME, EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.CATEGORY_CODE, EMPLOYEE.COST_CENTRE_CODE, EMPLOYEE.SECTION_CODE, EMPLOYEE.DIVISION_CODE, EMPLOYEE.COMPANYCODE \r\n" +
                         ")A GROUP BY EMP_NO,EMP_NAME,BANK_BRANCH,PERCENT_,BANK_AC_NO,BANK_ID ";
                // Sort 2 orders by employee number, 1 by name then number, and 0 by account
                // number. Any other value leaves the result unordered.
                switch (reportUtility.Sort)
                {
                    case 2:
                        sqlstr += " ORDER BY A.EMP_NO,BANK_ID DESC ";
                        break;
                    case 1:
                        sqlstr += " ORDER BY A.EMP_NAME,A.EMP_NO,BANK_ID DESC ";
                        break;
                    case 0:
                        sqlstr += " ORDER BY BANK_AC_NO,BANK_ID DESC ";
                        break;
                }
                sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

                // Only Period, BANK_ID and CompanyCode are bound. The cycle condition and the
                // Query fragments are already part of the SQL text.
                param = new Dictionary<string, object>()
                        {
                            {dbconn.ParamSyntax+"Period",period.Value},
                            {dbconn.ParamSyntax+"BANK_ID",bank.Bank_ID},
                            {dbconn.ParamSyntax+"CompanyCode",company.Code}
                        };

                dbconn.FillTable(sqlstr, false, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new System.Exception(dbconn.ErrMsg.Trim());
                }

                // No rows leaves the list empty rather than null.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        Monetary objMonetary = new Monetary();
                        // Bank_ID is copied from the bank argument rather than read from the row,
                        // and the Bank points back at its Monetary. The Employee = { No = ... }
                        // initializer sets No on the Employee object the new Bank already holds,
                        // so the Bank constructor has to create one, or this throws. The casts
                        // unbox, so Amount and PERCENT_ have to arrive as doubles. NULL values
                        // become 0 or "".
                        objMonetary.Bank = new Bank
                        {
                            Monetary = objMonetary,
                            Amount = dr["Amount"] == System.DBNull.Value ? 0 : (double)dr["Amount"],
                            Bank_ID = bank.Bank_ID,
                            Bank_Branch = dr["BANK_BRANCH"] == System.DBNull.Value ? "" : (string)dr["BANK_BRANCH"],
                            Bank_Ac_No = dr["BANK_AC_NO"] == System.DBNull.Value ? "" : (string)dr["BANK_AC_NO"],
                            Percent_ = dr["PERCENT_"] == System.DBNull.Value ? 0 : (double)dr["PERCENT_"],
                            Employee = { No = dr["EMP_NO"] == System.DBNull.Value ? "" : (string)dr["EMP_NO"] }
                        };
                        LstMonetary.Add(objMonetary);
                    }
                }
            }
            catch (System.Exception err)
            {
                throw err;
            }
            return LstMonetary;
        }
        /// <summary>
        /// Runs the same query and mapping as LoadbyTTbyPeriodandCycles, filtered to the bank ID
        /// passed in, and returns one Monetary per employee and account with a non-zero NETT_WAGE
        /// total.
        /// </summary>
        public List<Monetary> LoadbyCashChequebyPeriodandCycles(Bank bank, Query query, Cycle cycle, Period period, Company company, ReportUtility reportUtility, DbConnect dbconn)
        {
            List<Monetary> LstMonetary = new List<Monetary>();
            DataTable dt = new DataTable();
            try
            {
                // The P_HTRX net wage totals go into the table variable first. The join on them
                // drops employees whose total is zero before the BANKTRX amounts for this bank ID
                // are summed.
                string sqlstr = "DECLARE @TEMP TABLE (EMPCODE VARCHAR(MAX),AMOUNT FLOAT)\r\n" +
                                " INSERT INTO @TEMP\r\n" +
                                " SELECT EMPCODE,SUM(AMT_EE) AS AMT_EE FROM P_HTRX WHERE\r\n" +
                                " P_HTRX.PERIOD IN ( @Period) AND\r\n" +
                                " P_HTRX." + cycle.sCycle + " AND P_HTRX.PAYCODE = 'NETT_WAGE' AND P_HTRX.TRANSTYPE = 'WAGES'\r\n" +
                                " GROUP BY EMPCODE \r\n\r\n" +
                                " SELECT EMP_NO,EMP_NAME,SUM(Amount) Amount,BANK_BRANCH,PERCENT_,BANK_AC_NO,BANK_ID FROM ( \r\n " +
                                " SELECT BANKTRX.EMP_NO , \r\n       EMPLOYEE.EMP_NAME," +
                                "COALESCE(SUM(" + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + "), 0) Amount, \r\n" +
                                "(SELECT TOP 1 EMP_BNK.BANK_BRANCH FROM EMP_BNK WHERE EMP_BNK.BANK_ID=BANKTRX.BANK_ID AND REPLACE(EMP_BNK.BANK_AC_NO,'-','')=REPLACE(BANKTRX.BANK_AC_NO,'-','') AND EMP_BNK.EMP_NO=BANKTRX.EMP_NO) BANK_BRANCH, \r\n" +
                                "(SELECT TOP 1 EMP_BNK.PERCENT_ FROM EMP_BNK WHERE EMP_BNK.BANK_ID=BANKTRX.BANK_ID AND EMP_BNK.BANK_AC_NO=BANKTRX.BANK_AC_NO AND EMP_BNK.EMP_NO=BANKTRX.EMP_NO) PERCENT_, BANKTRX.BANK_AC_NO , BANKTRX.BANK_ID " +
                                " FROM BANKTRX inner join @TEMP T ON T.EMPCODE=EMP_NO inner join EMPLOYEE " +
                                " on " +
                                " BANKTRX.EMP_NO = EMPLOYEE.EMP_NO \r\n" +
                                " where " +
                                " T.AMOUNT<>0 AND BANKTRX.PERIOD=@Period \r\n" +
                                " and BANKTRX.BANK_ID = @BANK_ID AND BANKTRX." + cycle.sCycle + " \r\n" +
                                query.UQuery + "\r\n" +
                                query.XQuery + "\r\n" +
                                query.WQuery + "\r\n";
                // The company condition is added only for a specific company code. "ALL" leaves
                // every company in.
                if (company.Code != "ALL")
                    sqlstr += "AND EMPLOYEE.COMPANYCODE=@CompanyCode \r\n";

                sqlstr += "GROUP BY BANKTRX.EMP_NO, BANKTRX.PERIOD, BANKTRX.CYCLE, BANKTRX.BANK_ID, BANKTRX.BANK_AC_NO, \r\n" +
                         "         EMPLOYEE.EMP_NAME, EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.CATEGORY_CODE, EMPLOYEE.COST_CENTRE_CODE, EMPLOYEE.SECTION_CODE, EMPLOYEE.DIVISION_CODE, EMPLOYEE.COMPANYCODE \r\n" +
                         ")A GROUP BY EMP_NO,EMP_NAME,BANK_BRANCH,PERCENT_,BANK_AC_NO,BANK_ID ";
                // Sort values 0 to 2 pick account, name or employee-number order; any other value
                // leaves out ORDER BY.
                switch (reportUtility.Sort)
                {
                    case 2:
                        sqlstr += " ORDER BY A.EMP_NO,BANK_ID DESC ";
                        break;
                    case 1:
                        sqlstr += " ORDER BY A.EMP_NAME,A.EMP_NO,BANK_ID DESC ";
                        break;
                    case 0:
                        sqlstr += " ORDER BY BANK_AC_NO,BANK_ID DESC ";
                        break;
                }
                // Must run after the whole statement, including the company and sort clauses, has
                // been assembled, so that every placeholder gets the prefix.
                sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>()
                        {
                            {dbconn.ParamSyntax+"Period",period.Value},
                            {dbconn.ParamSyntax+"BANK_ID",bank.Bank_ID},
                            {dbconn.ParamSyntax+"CompanyCode",company.Code}
                        };

                dbconn.FillTable(sqlstr, false, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new System.Exception(dbconn.ErrMsg.Trim());
                }

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        Monetary objMonetary = new Monetary();
                        // Amount and PERCENT_ are unboxed straight to double and NULLs become 0.
                        // Bank_ID comes from the argument, not from the row.
                        objMonetary.Bank = new Bank
                        {
                            Monetary = objMonetary,
                            Amount = dr["Amount"] == System.DBNull.Value ? 0 : (double)dr["Amount"],
                            Bank_ID = bank.Bank_ID,
                            Bank_Branch = dr["BANK_BRANCH"] == System.DBNull.Value ? "" : (string)dr["BANK_BRANCH"],
                            Bank_Ac_No = dr["BANK_AC_NO"] == System.DBNull.Value ? "" : (string)dr["BANK_AC_NO"],
                            Percent_ = dr["PERCENT_"] == System.DBNull.Value ? 0 : (double)dr["PERCENT_"],
                            Employee = { No = dr["EMP_NO"] == System.DBNull.Value ? "" : (string)dr["EMP_NO"] }
                        };
                        LstMonetary.Add(objMonetary);
                    }
                }
            }
            catch (System.Exception err)
            {
                throw err;
            }
            return LstMonetary;
        }
        /// <summary>
        /// Lists net amounts for every bank account other than CASH, CHEQ and TT for the period,
        /// one Monetary per employee and account, with negative totals reported as zero.
        /// </summary>
        public List<Monetary> LoadBankExcludeCashChequeandTTbyPeriodandCycles(Query query, Cycle cycle,
            Period period, Company company, ReportUtility reportUtility, DbConnect dbconn)
        {
            List<Monetary> LstMonetary = new List<Monetary>();
            DataTable dt = new DataTable();
            try
            {
                // Differs from the single-bank loaders only in its BANK_ID condition: it excludes
                // CASH, CHEQ and TT instead of matching one bank, so no BANK_ID parameter is
                // bound.
                string sqlstr = "DECLARE @TEMP TABLE (EMPCODE VARCHAR(MAX),AMOUNT FLOAT)\r\n" +
                                " INSERT INTO @TEMP\r\n" +
                                " SELECT EMPCODE,SUM(AMT_EE) AS AMT_EE FROM P_HTRX WHERE\r\n" +
                                " P_HTRX.PERIOD IN ( @Period) AND\r\n" +
                                " P_HTRX." + cycle.sCycle + " AND P_HTRX.PAYCODE = 'NETT_WAGE' AND P_HTRX.TRANSTYPE = 'WAGES'\r\n" +
                                " GROUP BY EMPCODE \r\n\r\n" +
                                " SELECT EMP_NO,EMP_NAME,SUM(Amount) Amount,BANK_BRANCH,PERCENT_,BANK_AC_NO,BANK_ID FROM ( \r\n " +
                                " SELECT BANKTRX.EMP_NO , \r\n       EMPLOYEE.EMP_NAME," +
                                "COALESCE(SUM(" + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + "), 0) Amount, \r\n" +
                                "(SELECT TOP 1 EMP_BNK.BANK_BRANCH FROM EMP_BNK WHERE EMP_BNK.BANK_ID=BANKTRX.BANK_ID AND REPLACE(EMP_BNK.BANK_AC_NO,'-','')=REPLACE(BANKTRX.BANK_AC_NO,'-','') AND EMP_BNK.EMP_NO=BANKTRX.EMP_NO) BANK_BRANCH, \r\n" +
                                "(SELECT TOP 1 EMP_BNK.PERCENT_ FROM EMP_BNK WHERE EMP_BNK.BANK_ID=BANKTRX.BANK_ID AND EMP_BNK.BANK_AC_NO=BANKTRX.BANK_AC_NO AND EMP_BNK.EMP_NO=BANKTRX.EMP_NO) PERCENT_, BANKTRX.BANK_AC_NO , BANKTRX.BANK_ID " +
                                " FROM BANKTRX inner join @TEMP T ON T.EMPCODE=EMP_NO inner join EMPLOYEE " +
                                " on " +
                                " BANKTRX.EMP_NO = EMPLOYEE.EMP_NO \r\n" +
                                " where " +
                                " T.AMOUNT<>0 AND BANKTRX.PERIOD=@Period \r\n" +
                                " and BANKTRX.BANK_ID NOT IN('CASH', 'CHEQ', 'TT') AND BANKTRX." + cycle.sCycle + " \r\n" +
                                query.UQuery + "\r\n" +
                                query.XQuery + "\r\n" +
                                query.WQuery + "\r\n";
                // The company condition is skipped for "ALL"; otherwise it is ANDed after the
                // caller's fragments and before the GROUP BY.
                if (company.Code != "ALL")
                    sqlstr += "AND EMPLOYEE.COMPANYCODE=@CompanyCode \r\n";

                sqlstr += "GROUP BY BANKTRX.EMP_NO, BANKTRX.PERIOD, BANKTRX.CYCLE, BANKTRX.BANK_ID, BANKTRX.BANK_AC_NO, \r\n" +
                         "         EMPLOYEE.EMP_NAME, EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.CATEGORY_CODE, EMPLOYEE.COST_CENTRE_CODE, EMPLOYEE.SECTION_CODE, EMPLOYEE.DIVISION_CODE, EMPLOYEE.COMPANYCODE \r\n" +
                         ")A GROUP BY EMP_NO,EMP_NAME,BANK_BRANCH,PERCENT_,BANK_AC_NO,BANK_ID ";
                switch (reportUtility.Sort)
                {
                    case 2:
                        sqlstr += " ORDER BY A.EMP_NO,BANK_ID DESC ";
                        break;
                    case 1:
                        sqlstr += " ORDER BY A.EMP_NAME,A.EMP_NO,BANK_ID DESC ";
                        break;
                    case 0:
                        sqlstr += " ORDER BY BANK_AC_NO,BANK_ID DESC ";
                        break;
                }
                // Every '@' in the batch is replaced, the table variable name included, before the
                // parameters are bound.
                sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>()
                        {
                            {dbconn.ParamSyntax+"Period",period.Value},
                            {dbconn.ParamSyntax+"CompanyCode",company.Code}
                        };

                dbconn.FillTable(sqlstr, false, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new System.Exception(dbconn.ErrMsg.Trim());
                }

                if (dt.Rows.Count > 0)
                {
                    // Each row becomes a Monetary built through its Bank constructor, with Bank_ID
                    // read from the row because several banks can appear. The nested ternary
                    // clamps the amount at zero: -50.0 becomes 0.0, while 120.5 stays 120.5, and
                    // NULL becomes 0.
                    LstMonetary.AddRange(dt.Rows.Cast<System.Data.DataRow>().Select(rows => new Monetary(new Bank
                    {
                        Amount = rows["Amount"] == System.DBNull.Value ? 0 : (double)rows["Amount"] < 0.0 ? 0.0 : (double)rows["Amount"],
                        Bank_ID = rows["BANK_ID"] == System.DBNull.Value ? "" : (string)rows["BANK_ID"],
                        Bank_Branch = rows["BANK_BRANCH"] == System.DBNull.Value ? "" : (string)rows["BANK_BRANCH"],
                        Bank_Ac_No = rows["BANK_AC_NO"] == System.DBNull.Value ? "" : (string)rows["BANK_AC_NO"],
                        Percent_ = rows["PERCENT_"] == System.DBNull.Value ? 0 : (double)rows["PERCENT_"],
                        Employee = { No = rows["EMP_NO"] == System.DBNull.Value ? "" : (string)rows["EMP_NO"] }
                    })));
                }
            }
            catch (System.Exception err)
            {
                throw err;
            }
            return LstMonetary;
        }
        /// <summary>
        /// Returns one Monetary per employee with the period's bank transfer total split into
        /// negative, bank, cash, cheque and TT amounts plus their net sum, along with the
        /// employee's organisational codes and descriptions.
        /// </summary>
        public List<Monetary> LoadAllbyPeriodandCycles(Query query, Cycle cycle, Period period, Company company,
            ReportUtility reportUtility, DbConnect dbconn)
        {
            List<Monetary> LstMonetary = new List<Monetary>();
            DataTable dt = new DataTable();
            try
            {
                // The UNION branches each put one kind of amount into its own column and zeros in
                // the others: negative rows of any bank, positive rows outside CASH, CHEQ and TT,
                // and positive CASH, CHEQ and TT rows. The outer SUMs then add these per employee.
                // For example, -100 negative, 900 bank and 200 cheque give NETTPAY 1000. Each code
                // description comes from a lookup on CODE by category. The company name is
                // returned only if the company is listed under @Country in COMPANIES_COUNTRIES,
                // otherwise it is NULL. The period and cycle filters apply to the grouped rows A,
                // after the branches have been summed.
                string sqlstr = "SELECT EMPLOYEE.EMP_NO,\r\n" +
                                " EMPLOYEE.EMP_NAME, EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.CATEGORY_CODE, EMPLOYEE.COST_CENTRE_CODE, EMPLOYEE.SECTION_CODE, EMPLOYEE.DIVISION_CODE, EMPLOYEE.COMPANYCODE, \r\n" +
                                " (SELECT[DESC] FROM CODE WHERE CATEGORY = 'DEP' AND CODE = EMPLOYEE.DEPARTMENT_CODE) AS DEPDESC,\r\n" +
                                " (SELECT[DESC] FROM CODE WHERE CATEGORY = 'CAT' AND CODE = EMPLOYEE.CATEGORY_CODE) AS CATDESC,\r\n" +
                                " (SELECT[DESC] FROM CODE WHERE CATEGORY = 'CST' AND CODE = EMPLOYEE.COST_CENTRE_CODE) AS CSTDESC,\r\n" +
                                " (SELECT[DESC] FROM CODE WHERE CATEGORY = 'SEC' AND CODE = EMPLOYEE.SECTION_CODE) AS SECDESC,\r\n" +
                                " (SELECT[DESC] FROM CODE WHERE CATEGORY = 'DIV' AND CODE = EMPLOYEE.DIVISION_CODE) AS DIVDESC,\r\n" +
                                " (select CompanyName as CODEDESC From COMPANIES where COMPANYCODE in(select COMPANYCODE FROM COMPANIES_COUNTRIES where COUNTRY=@Country) and CompanyCode=EMPLOYEE.COMPANYCODE) AS COMDESC,\r\n" +
                                " SUM(NEGATIVE_AMT)NEGATIVEAMT, SUM(BANK_AMT)BANKAMT, SUM(CASH_AMT)CASHAMT, SUM(CHEQUE_AMT)CHEQAMT, SUM(TT_AMT)TTAMT,\r\n" +
                                " SUM(NEGATIVE_AMT) + SUM(BANK_AMT) + SUM(CASH_AMT) + SUM(CHEQUE_AMT) + SUM(TT_AMT) AS NETTPAY\r\n" +
                                " FROM(\r\n" +
                                " SELECT\r\n" +
                                " SUM(" + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + ")NEGATIVE_AMT, 0 BANK_AMT, 0 CASH_AMT, 0 CHEQUE_AMT, 0 TT_AMT, EMP_NO, PERIOD, CYCLE\r\n" +
                                " FROM BANKTRX WHERE " + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + " < 0\r\n" +
                                " GROUP BY BANKTRX.EMP_NO, PERIOD, CYCLE\r\n" +
                                " UNION\r\n" +
                                " SELECT 0, SUM(" + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + ")BANK_AMT, 0, 0, 0, EMP_NO, PERIOD, CYCLE\r\n" +
                                " FROM BANKTRX WHERE " + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + " > 0 AND BANK_ID NOT IN('CASH', 'CHEQ', 'TT')\r\n" +
                                " GROUP BY BANKTRX.EMP_NO, PERIOD, CYCLE\r\n" +
                                " UNION\r\n" +
                                " SELECT 0, 0, SUM(" + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + ")BANK_AMT, 0, 0, EMP_NO, PERIOD, CYCLE\r\n" +
                                " FROM BANKTRX WHERE " + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + " > 0 AND BANK_ID IN('CASH')\r\n" +
                                " GROUP BY BANKTRX.EMP_NO, PERIOD, CYCLE\r\n" +
                                " UNION\r\n" +
                                " SELECT 0, 0, 0, SUM(" + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + ")BANK_AMT, 0, EMP_NO, PERIOD, CYCLE\r\n" +
                                " FROM BANKTRX WHERE " + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + " > 0 AND BANK_ID IN('CHEQ')\r\n" +
                                " GROUP BY BANKTRX.EMP_NO, PERIOD, CYCLE\r\n" +
                                " UNION\r\n" +
                                " SELECT 0, 0, 0, 0, SUM(" + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + ")BANK_AMT, EMP_NO, PERIOD, CYCLE\r\n" +
                                " FROM BANKTRX WHERE " + Query.Decrypt("TRAN_AMT", dbconn.IsEncrypt) + " > 0 AND BANK_ID IN('TT')\r\n" +
                                " GROUP BY BANKTRX.EMP_NO, PERIOD, CYCLE\r\n" +
                                " ) A LEFT JOIN EMPLOYEE " +
                                " ON A.EMP_NO = EMPLOYEE.EMP_NO\r\n" +
                                " WHERE " +
                                " A.PERIOD =@Period AND\r\n" +
                                " A." + cycle.sCycle + "\r\n" +
                                query.UQuery + query.XQuery + query.WQuery;
                // The company filter follows the caller's fragments and is skipped for "ALL".
                if (company.Code != "ALL")
                    sqlstr += "\r\n AND EMPLOYEE.COMPANYCODE=@CompanyCode";

                // The GROUP BY lists every non-aggregated EMPLOYEE column selected, and the
                // description subqueries depend only on those columns.
                sqlstr += "\r\n GROUP BY EMPLOYEE.EMP_NO,\r\n" +
                         " EMPLOYEE.EMP_NAME, EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.CATEGORY_CODE, EMPLOYEE.COST_CENTRE_CODE, EMPLOYEE.SECTION_CODE, EMPLOYEE.DIVISION_CODE, EMPLOYEE.COMPANYCODE";
                // Only sort values 2 (employee number) and 1 (name then number) add ORDER BY here.
                // Every other value, 0 included, returns rows unordered.
                switch (reportUtility.Sort)
                {
                    case 2:
                        sqlstr += " ORDER BY EMPLOYEE.EMP_NO ";
                        break;
                    case 1:
                        sqlstr += " ORDER BY EMPLOYEE.EMP_NAME,EMPLOYEE.EMP_NO ";
                        break;
                }
                sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);

                // Country is read through company.CompanyCountry.Country, so those objects have to
                // be populated even when the company code is "ALL".
                param = new Dictionary<string, object>()
                        {
                            {dbconn.ParamSyntax+"Period",period.Value},
                            {dbconn.ParamSyntax+"CompanyCode",company.Code},
                            {dbconn.ParamSyntax+"Country",company.CompanyCountry.Country.Code}
                        };

                dbconn.FillTable(sqlstr, false, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new System.Exception(dbconn.ErrMsg.Trim());
                }

                if (dt.Rows.Count > 0)
                {
                    // Each row's Bank gets the employee details and the non-negative BANKAMT. The
                    // other four totals and the net pay go on the Monetary itself.
                    LstMonetary.AddRange(dt.Rows.Cast<DataRow>().Select(rows =>
                    {
                        // The employee record comes from a LEFT JOIN, so any of its columns may be
                        // NULL; each one becomes "". The single cost centre entry carries the
                        // employee's cost centre code and description.
                        Monetary objMonetary = new Monetary(new Bank
                        {
                            Amount = rows["BANKAMT"] == System.DBNull.Value ? 0 : (double)rows["BANKAMT"] < 0.0 ? 0.0 : (double)rows["BANKAMT"],
                            Employee = {No = rows["EMP_NO"] == System.DBNull.Value ? "" : (string)rows["EMP_NO"],
                                EmpName = rows["EMP_NAME"] == System.DBNull.Value ? "" : (string)rows["EMP_NAME"],
                                Department = new Code { CODE = rows["DEPARTMENT_CODE"] == System.DBNull.Value ? "" : (string)rows["DEPARTMENT_CODE"], Description = rows["DEPDESC"] == System.DBNull.Value ? "" : (string)rows["DEPDESC"] }, 
                                Category = new Code { CODE = rows["CATEGORY_CODE"] == System.DBNull.Value ? "" : (string)rows["CATEGORY_CODE"], Description = rows["CATDESC"] == System.DBNull.Value ? "" : (string)rows["CATDESC"] }, 
                                Section = new Code { CODE = rows["SECTION_CODE"] == System.DBNull.Value ? "" : (string)rows["SECTION_CODE"], Description = rows["SECDESC"] == System.DBNull.Value ? "" : (string)rows["SECDESC"] }, 
                                Division = new Code { CODE = rows["DIVISION_CODE"] == System.DBNull.Value ? "" : (string)rows["DIVISION_CODE"], Description = rows["DIVDESC"] == System.DBNull.Value ? "" : (string)rows["DIVDESC"] }, 
                                Company=new Company{Code= rows["COMPANYCODE"] == System.DBNull.Value ? "" : (string)rows["COMPANYCODE"], Description = rows["COMDESC"] == System.DBNull.Value ? "" : (string)rows["COMDESC"]},
                                EmployeeCostCentre = new List<EmployeeCostCentre>()
                                {
                                    new EmployeeCostCentre()
                                    {
                                        CostCentre = new Code { CODE = rows["COST_CENTRE_CODE"] == System.DBNull.Value ? "" : (string)rows["COST_CENTRE_CODE"], Description = rows["CSTDESC"] == System.DBNull.Value ? "" : (string)rows["CSTDESC"] }
                                    }
                                }
                            } });
                        // Unlike the bank amount, these totals are not clamped at zero;
                        // NEGATIVEAMT in particular is expected to be zero or below.
                        objMonetary.TtAmount = rows["TTAMT"] == System.DBNull.Value ? 0 : (double)rows["TTAMT"];
                        objMonetary.CashAmount = rows["CASHAMT"] == System.DBNull.Value ? 0 : (double)rows["CASHAMT"];
                        objMonetary.ChequeAmount = rows["CHEQAMT"] == System.DBNull.Value ? 0 : (double)rows["CHEQAMT"];
                        objMonetary.NegativeAmount = rows["NEGATIVEAMT"] == System.DBNull.Value ? 0 : (double)rows["NEGATIVEAMT"];
                        // NETTPAY is the sum of all five totals, negatives included, so it can be
                        // lower than the bank amount alone.
                        objMonetary.TotalAmount = rows["NETTPAY"] == System.DBNull.Value ? 0 : (double)rows["NETTPAY"];
                        return objMonetary;
                    }));
                }
            }
            catch (System.Exception err)
            {
                throw err;
            }
            return LstMonetary;
        }
        /// <summary>
        /// Returns the raw DataTable for a bank export file: per employee, period, bank and
        /// account, the summed TRAN_AMT as NETT_WAGE, with employee details and the EMP_BNK
        /// reference, code, branch and percent. Which banks are included and the row order both
        /// depend on bankExport.Code.
        /// </summary>
        public DataTable LoadBankExportDetail(BankExport bankExport, Query query, Cycle cycle, Period period, Company company,
            ReportUtility reportUtility, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                #region Extra Q Query
                string xQuery = query.XQuery;
                string uQuery = query.UQuery;

                string wageQ = query.WageQuery;
                string WQuery = query.WQuery;
                // WageQuery changes how the caller's WQuery is used. "Y" replaces it with an
                // EMP_NO IS NULL condition, "N" drops it, and "Q" negates it together with a
                // non-blank employee check. For example, " AND EMPLOYEE.DEPARTMENT_CODE='X'"
                // becomes " AND NOT (EMPLOYEE.EMP_NO <> '' AND EMPLOYEE.DEPARTMENT_CODE='X') ".
                // Any other value keeps WQuery as it is.
                if (wageQ == "Y")
                    WQuery = " AND EMPLOYEE.EMP_NO IS NULL ";
                else if (wageQ == "Q")
                    WQuery = " AND NOT (EMPLOYEE.EMP_NO <> '' " + WQuery + ") ";
                else if ((wageQ == "N"))
                    WQuery = "";

                // The fragments are joined in X, U, W order and appended after the bank condition,
                // so each one has to begin with AND.
                string strExtraQuery = xQuery + uQuery + WQuery;
                #endregion

                #region Combine Sort
                string strSortQuery = string.Empty;
                // Sort 0 orders by employee number and 1 by name. Any other value groups rows by
                // bank, branch and account: DBSL leaves out the period key, and SWA gets no ORDER
                // BY at all because strSortQuery stays empty.
                switch (reportUtility.Sort)
                {
                    case 0:
                        strSortQuery = "EMPLOYEE.[EMP_NO] ";
                        break;
                    case 1:
                        strSortQuery = "EMPLOYEE.[EMP_NAME] ";
                        break;
                    default:
                        // BANK_BRANCH here is the alias of the branch subquery in the SELECT list,
                        // which ORDER BY is allowed to use.
                        if ((bankExport.Code != "SWA")&&(bankExport.Code != "DBSL"))
                        {
                            strSortQuery = "BANKTRX.[BANK_ID], BANK_BRANCH, BANKTRX.[PERIOD], BANKTRX.[BANK_AC_NO], EMPLOYEE.[EMP_NAME]";
                        }
                        else if (bankExport.Code == "DBSL")
                        {
                            strSortQuery = "BANKTRX.[BANK_ID], BANK_BRANCH, BANKTRX.[BANK_AC_NO], EMPLOYEE.[EMP_NAME]";
                        }
                        break;
                }
                #endregion

                #region BankSt
                string bankSt;
                // Picks which BANK_ID values the export includes. POSB takes only POSB rows, POSB2
                // adds two more IDs, and POSB3 takes everything except CASH, CHEQ, HOLD and RESI.
                // Any other export code also excludes POSB.
                switch (bankExport.Code)
                {
                    case "POSB":
                        bankSt = "(BANKTRX.[BANK_ID] = 'POSB') ";
                        break;
                    case "POSB2":
                        bankSt = "((BANKTRX.[BANK_ID] = 'POSB') OR (BANKTRX.[BANK_ID] = '7171') OR (BANKTRX.[BANK_ID] = '9812')) ";
                        break;
                    case "POSB3":
                        bankSt = "(BANKTRX.[BANK_ID] <> 'CASH' AND BANKTRX.[BANK_ID] <> 'CHEQ' AND BANKTRX.[BANK_ID] <> 'HOLD' AND BANKTRX.[BANK_ID] <> 'RESI') ";
                        break;
                    default:
                        bankSt = "(BANKTRX.[BANK_ID] <> 'POSB' AND BANKTRX.[BANK_ID] <> 'CASH' AND BANKTRX.[BANK_ID] <> 'CHEQ' AND BANKTRX.[BANK_ID] <> 'HOLD' AND BANKTRX.[BANK_ID] <> 'RESI') ";
                        break;
                }
                #endregion

                #region SqlString
                // EMPLOYEE and BANKTRX are listed in FROM as a comma join; the EMP_NO match is
                // added as a WHERE condition below. Each EMP_BNK lookup takes the TOP 1 row
                // matching bank, account and employee, so duplicate EMP_BNK rows yield just one
                // value.
                string sqlstr = "SELECT BANKTRX.[PERIOD], BANKTRX.[EMP_NO] AS EMPCODE, SUM(" + Query.Decrypt("BANKTRX.TRAN_AMT", dbconn.IsEncrypt) + ") AS [NETT_WAGE], \r\n" +
                                " EMPLOYEE.[EMP_NAME], EMPLOYEE.[EMP_NO], EMPLOYEE.[PAY_GROUP], EMPLOYEE.[NEW_IC], EMPLOYEE.[INCOME_TAX_AC_NO], EMPLOYEE.[DEPARTMENT_CODE], \r\n" +
                                " (SELECT TOP 1 EMP_BNK.[REFERENCE_NO] FROM EMP_BNK WHERE EMP_BNK.BANK_ID=BANKTRX.BANK_ID AND EMP_BNK.BANK_AC_NO=BANKTRX.BANK_AC_NO AND EMP_BNK.EMP_NO=BANKTRX.EMP_NO) AS [REFERENCE_NO], \r\n" +
                                " EMPLOYEE.[COST_CENTRE_CODE], EMPLOYEE.[IS_SOCSO_OLD], EMPLOYEE.[PR_APPROVE_DATE], EMPLOYEE.[FUND_LEVY], \r\n" +
                                " EMPLOYEE.[INC_DATE], EMPLOYEE.[TERMINATION_DATE], EMPLOYEE.[LAST_PAYMENT_DATE], EMPLOYEE.[HIRED_DATE], \r\n" +
                                " BANKTRX.[BANK_ID], BANKTRX.[BANK_AC_NO], \r\n" +
                                " (SELECT TOP 1 EMP_BNK.[BANK_CODE] FROM EMP_BNK WHERE EMP_BNK.BANK_ID=BANKTRX.BANK_ID AND EMP_BNK.BANK_AC_NO=BANKTRX.BANK_AC_NO AND EMP_BNK.EMP_NO=BANKTRX.EMP_NO) AS [BANK_CODE], \r\n" +
                                " (SELECT TOP 1 EMP_BNK.[BANK_BRANCH] FROM EMP_BNK WHERE EMP_BNK.BANK_ID=BANKTRX.BANK_ID AND EMP_BNK.BANK_AC_NO=BANKTRX.BANK_AC_NO AND EMP_BNK.EMP_NO=BANKTRX.EMP_NO) AS [BANK_BRANCH], \r\n" +
                                " (SELECT TOP 1 EMP_BNK.[PERCENT_] FROM EMP_BNK WHERE EMP_BNK.BANK_ID=BANKTRX.BANK_ID AND EMP_BNK.BANK_AC_NO=BANKTRX.BANK_AC_NO AND EMP_BNK.EMP_NO=BANKTRX.EMP_NO) AS [PERCENT_], \r\n" +
                                " COMPANYCODE \r\n" +
                                "FROM EMPLOYEE, BANKTRX \r\n";
                // "WHERE 1=1" for ALL lets every later condition start with AND whether or not the
                // company filter is present.
                sqlstr += company.Code != "ALL" ? "WHERE (EMPLOYEE.COMPANYCODE=@CompanyCode) \r\n" : "WHERE 1=1 \r\n";
                
                // Rows whose amount is zero are dropped before grouping. The cycle.sCycle text is
                // appended right after BANKTRX.CYCLE, so here it has to complete a comparison on
                // that column.
                sqlstr += "AND " + Query.Decrypt("BANKTRX.TRAN_AMT", dbconn.IsEncrypt) + " !=0 \r\n" +
                         "AND BANKTRX.EMP_NO = EMPLOYEE.EMP_NO \r\n" +
                         "AND BANKTRX.PERIOD=@Period \r\n" +
                         "AND BANKTRX.CYCLE" + cycle.sCycle + " \r\n" +
                         "AND " + bankSt + "\r\n" +
                         strExtraQuery + " \r\n" +
                         "GROUP BY BANKTRX.[EMP_NO], BANKTRX.[PERIOD], BANKTRX.BANK_ID, BANKTRX.BANK_AC_NO, \r\n" +
                         "         EMPLOYEE.[EMP_NAME], EMPLOYEE.[EMP_NO], EMPLOYEE.[PAY_GROUP], EMPLOYEE.[NEW_IC], EMPLOYEE.[INCOME_TAX_AC_NO], \r\n" +
                         "         EMPLOYEE.[DEPARTMENT_CODE], EMPLOYEE.[COST_CENTRE_CODE], EMPLOYEE.[IS_SOCSO_OLD], EMPLOYEE.[PR_APPROVE_DATE], EMPLOYEE.[FUND_LEVY], \r\n" +
                         "         EMPLOYEE.[INC_DATE], EMPLOYEE.[TERMINATION_DATE], EMPLOYEE.[LAST_PAYMENT_DATE], EMPLOYEE.[HIRED_DATE], COMPANYCODE \r\n" +
                         (string.IsNullOrEmpty(strSortQuery) ? "" : "ORDER BY " + strSortQuery);
                sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
                param = new Dictionary<string, object>()
                    {
                        {dbconn.ParamSyntax+"Period",period.Value},
                        {dbconn.ParamSyntax+"CompanyCode",company.Code}
                    };
                // CompanyCode is bound even when the ALL branch leaves it out of the SQL.
                dbconn.FillTable(sqlstr, false, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new System.Exception(dbconn.ErrMsg.Trim());
                }
                #endregion
                return dt;
            }
            catch (System.Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// Returns every BANKTRX column for one bank ID, period and cycle, restricted to employees
        /// in empInList who also have a P_HTRX row for that period and cycle.
        /// </summary>
        public DataTable LoadBankTrxByAccNo(string bankId, Period period, Cycle cycle, string empInList, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            try
            {
                #region SqlString
                // cycle.sCycle is wrapped in single quotes, so here it is a single cycle value.
                // empInList becomes the body of IN (...) as is, so the caller has to pass an
                // already formatted, quoted, comma-separated list. An empty list gives IN () and
                // the statement fails.
                string sqlstr = "SELECT * FROM BANKTRX WHERE BANK_ID = @BankID AND CYCLE IN ('" + cycle.sCycle + "') " +
                                "AND PERIOD = @Period AND EMP_NO IN (SELECT DISTINCT EMPCODE FROM P_HTRX " +
                                "WHERE PERIOD = @Period AND CYCLE IN ('" + cycle.sCycle + "') AND EMPCODE IN (" + empInList + "))";
                sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
                // The bank ID is trimmed before binding so trailing spaces do not stop an equality
                // match.
                param = new Dictionary<string, object>()
                {
                    {dbconn.ParamSyntax+"BankID",bankId.Trim()},
                    {dbconn.ParamSyntax+"Period",period.Value}
                };
                dbconn.FillTable(sqlstr, false, ref dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new System.Exception(dbconn.ErrMsg.Trim());
                }
                #endregion

                return dt;
            }
            catch (System.Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// Overwrites both TRAN_AMT and BANK_AMT with TransAmount on the employee's rows for the
        /// given period and cycle, inside the connection's current transaction.
        /// </summary>
        public void UpdateBankTransAmount(string EmpNo, string Period, string Cycle, double TransAmount, DbConnect dbconn)
        {
            // Both columns take the same placeholder value. Rows where either amount is zero are
            // left untouched, so an employee whose rows are all zero is not updated, and every
            // non-zero row for that employee, period and cycle gets the same amount.
            string sqlstr = "UPDATE BANKTRX SET TRAN_AMT=@TRAN_AMT,BANK_AMT=@TRAN_AMT \r\n" +
                            " WHERE EMP_NO =@EMP_NO AND PERIOD=@PERIOD AND CYCLE=@CYCLE \r\n" +
                            " AND (TRAN_AMT<> 0 AND BANK_AMT <>0)";
            sqlstr = sqlstr.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
                        {
                            {dbconn.ParamSyntax+"TRAN_AMT",TransAmount},
                            {dbconn.ParamSyntax+"BANK_AMT",TransAmount},
                            {dbconn.ParamSyntax+"EMP_NO",EmpNo},
                            {dbconn.ParamSyntax+"PERIOD",Period},
                            {dbconn.ParamSyntax+"CYCLE",Cycle}
                            
                        };
            try
            {
                // Runs under dbconn.dbTrans, so the change is committed or rolled back with the
                // caller's transaction rather than on its own.
                dbconn.ExecuteNonQuery(sqlstr, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new System.Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (System.Exception err)
            {
                throw err;
            }
            finally
            {
                // Clears the shared dictionary whether the update succeeded or threw.
                param = null;
            }
        }
    }
}
