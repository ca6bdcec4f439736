/*
 * Builds the working tables that payslip reports print from and reads them back, on a SQL Server
 * database reached through DbConnect. PrepareData empties PAYSLIP, PAYSLIP_CYB,
 * PAYSLIP_CYCLEGROSSCPF, PAYSLIPDM_MVC, PAYSLIP_PAYMENTMODE and TMP_BANK_RPT. It refills PAYSLIP
 * from two stored procedures, then walks each selected employee to add MVC text, page fillers,
 * cycle totals, summary, leave and bank lines. The report getters only select from those tables,
 * so PrepareData must run first against the same database. Every method reassigns the shared param
 * field, and sSQL rewrites reportUtil.OrderBy, which PaySlipReport_PDF then reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Keeps no per-report state beyond the param dictionary. Each public method takes its
    /// DbConnect, and most pass dbconn.dbTrans along with every statement they send.
    /// </summary>
    public class PayslipDAL
    {
        /// <summary>
        /// Parameter set for the next database call, rebuilt by almost every method just before
        /// use. Keys are dbconn.ParamSyntax plus a name, matching the placeholders after each SQL
        /// string has its "@" signs replaced with ParamSyntax; both sides must be built the same
        /// way or the names will not line up. Because it is an instance field, overlapping calls on
        /// one PayslipDAL instance would replace each other's parameters. getLeaveInfo sets it to
        /// null in its finally block.
        /// </summary>
        Dictionary<string, object> param;

        /// <summary>
        /// Public table name equal to the PAYSLIP working table that PrepareData clears and
        /// rebuilds and that PaySlipReport and GET_DistinctEMP read.
        /// </summary>
        public const string tablename = "PAYSLIP";

        /// <summary>
        /// Leaves param null; each method assigns it before its first use.
        /// </summary>
        public PayslipDAL()
        {
        }

        /// <summary>
        /// Stores one employee's payslip document in TPAYSLIP for the given period and cycle, keyed
        /// by reportUtil.EmpNo and cycle.sCycle, with USERID fixed to 'USER'. Returns whatever
        /// ExecuteNonQuery reports, and an exception from the call reaches the caller.
        /// </summary>
        public Boolean Save_PDF_TO_SQL(Period period, Cycle cycle, ReportUtility reportUtil, DbConnect dbconn)
        {
            // reportUtil.sPdfData is spliced into the VALUES list as raw SQL text rather than
            // bound, so it must already be a value expression the server accepts. The "@"
            // replacement on the next line runs over the whole string, data included, so any "@"
            // inside sPdfData is rewritten as well.
            string xSQL = "INSERT INTO TPAYSLIP(EMPCODE, PERIOD, CYCLE, USERID, TPAYSLIP) VALUES(@EmpID,@Period,@Cycle,'USER'," + reportUtil.sPdfData + ")";
            // Placeholders are written with "@" and then swapped for the connection's ParamSyntax;
            // the dictionary keys below carry the same prefix so the names match.
            xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EmpID", reportUtil.EmpNo);
            param.Add(dbconn.ParamSyntax + "Cycle", cycle.sCycle);
            param.Add(dbconn.ParamSyntax + "Period", period.Value);

            try
            {
                bool xResult = dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans, param);
			    return xResult;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Removes stored TPAYSLIP documents for one period and cycle, limited to employees whose
        /// EMPLOYEE.COMPANYCODE equals company.Code. The cycle filter uses cycle.CycleAlias,
        /// whereas Save_PDF_TO_SQL writes cycle.sCycle, so rows match only when those two
        /// properties hold the same text for a cycle.
        /// </summary>
        public void Delete_Tpayslip(Company company, Cycle cycle, Period period, DbConnect dbconn)
        {
            string xSQL = string.Empty;

            try
            {
                xSQL = "DELETE FROM TPAYSLIP WHERE PERIOD = @Period AND CYCLE=@CycleAlias AND EMPCODE in (SELECT EMP_NO from EMPLOYEE WHERE COMPANYCODE= @CompanyCode);";
                xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>();
                param.Add(dbconn.ParamSyntax + "Period", period.Value);
                param.Add(dbconn.ParamSyntax + "CycleAlias", cycle.CycleAlias);
                param.Add(dbconn.ParamSyntax + "CompanyCode", company.Code);

                dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans, param);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same delete as Delete_Tpayslip, narrowed further by query.XQuery, which is appended
        /// straight after the join condition TPAYSLIP.EMPCODE=EMPLOYEE.EMP_NO. XQuery must
        /// therefore start with a connective such as AND and may refer to TPAYSLIP and EMPLOYEE
        /// columns. An empty XQuery leaves only the join, so the period, cycle and company filters
        /// alone decide.
        /// </summary>
        public void Delete_Tpayslip_Xquery(Company company, Cycle cycle, Period period, Query query, DbConnect dbconn)
        {
            string xSQL = string.Empty;

            try
            {
                xSQL = "DELETE FROM TPAYSLIP WHERE PERIOD = @Period AND CYCLE=@CycleAlias AND EMPCODE in (SELECT EMP_NO from TPAYSLIP,EMPLOYEE WHERE TPAYSLIP.EMPCODE=EMPLOYEE.EMP_NO" + query.XQuery + ") AND EMPCODE in (SELECT EMP_NO from EMPLOYEE WHERE COMPANYCODE= @CompanyCode);";
                xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>();
                param.Add(dbconn.ParamSyntax + "Period", period.Value);
                param.Add(dbconn.ParamSyntax + "CycleAlias", cycle.CycleAlias);
                param.Add(dbconn.ParamSyntax + "CompanyCode", company.Code);

                dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans, param);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Rebuilds all payslip working tables for one period, cycle and employee selection and
        /// returns a DataSet of intermediate tables. The order matters: tables are emptied, PAYSLIP
        /// is filled by the left and right procedures and merged, and each employee in dtEmployee
        /// then gets MVC text, page padding, cycle gross/CPF lines, summary, leave and bank rows.
        /// Finally, descriptions and paging are applied over the whole table. DetailRecordsPerPage
        /// is written back through ref only when PrintChecking is false. A non-empty dbconn.ErrMsg
        /// after a checked step is raised as an Exception.
        /// </summary>
        public DataSet PrepareData(Period period, Cycle cycle, Company company, ReportUtility reportUtil, Query query, ref int DetailRecordsPerPage, DbConnect dbconn)
        {
            // Column list of the employee query. The FROM clause is appended after the merge loop,
            // once the company decides which tables join in.
            string xSQL = "SELECT DISTINCT EMPLOYEE.EMP_NO, EMPLOYEE.EMP_NAME, EMPLOYEE.HIRED_DATE, EMPLOYEE.PAY_TYPE ";
            string xPayType = string.Empty;
            // Employee selection fragment shared by the stored procedures (as @GroupQuery text)
            // and by the employee query. sSQL contributes "AND EMPLOYEE.EMP_NO IN(FromToQuery)"
            // and also rewrites reportUtil.OrderBy in place; for example, "EMP_NAME" becomes
            // "EMPLOYEE.EMP_NAME, ". A second sSQL call on the same reportUtil finds no matching
            // case and leaves that text alone.
            string xGroupQuery = sSQL(reportUtil) + query.XQuery + query.UQuery + GetWQuery(query);
            
            // Clears PAYSLIP and resets its identity seed to 0 so new rows start from the low end
            // again. The merge loop below updates PAYSLIP by the ID it reads from dtLeft and also
            // indexes dtLeft with ID - 1. It therefore relies on IDs counting up from 1 in the
            // same order as the rows of dtLeft.
            dbconn.ExecuteNonQuery("DELETE FROM PAYSLIP; DBCC CHECKIDENT (PAYSLIP, RESEED, 0)", dbconn.dbTrans);
            // A non-empty ErrMsg after the call is treated as failure and stops the preparation
            // before the next table is touched; the same check follows most later steps.
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            dbconn.ExecuteNonQuery("DELETE FROM PAYSLIP_CYB; DBCC CHECKIDENT (PAYSLIP_CYB, RESEED, 0)", dbconn.dbTrans);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            dbconn.ExecuteNonQuery("DELETE FROM TMP_BANK_RPT", dbconn.dbTrans);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            dbconn.ExecuteNonQuery("DELETE FROM PAYSLIP_PAYMENTMODE", dbconn.dbTrans);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

            dbconn.ExecuteNonQuery("DELETE FROM PAYSLIP_CYCLEGROSSCPF", dbconn.dbTrans);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

            dbconn.ExecuteNonQuery("DELETE FROM PAYSLIPDM_MVC", dbconn.dbTrans);

            // The per-employee tables below are filled and then removed and re-added under the
            // same name on every pass. After the loop, the DataSet holds dtLeft, dtRight,
            // dtEmployee and only the last employee's copies of the others.
            DataSet xDS = new DataSet();
            DataTable dtLeft = new DataTable("dtLeft");
            DataTable dtRight = new DataTable("dtRight");
            DataTable dtEmployee = new DataTable("dtEmployee");

            DataTable dtDMPaySlipMVC = new DataTable("dtDMPaySlipMVC");
            DataTable dtEmpPros = new DataTable("dtEmpPros");
            DataTable dtAdjustPaySlip = new DataTable("dtAdjustPaySlip");
            DataTable dtCycleGrossCPF = new DataTable("dtCycleGrossCPF");
            DataTable dtPaySlipYTD = new DataTable("dtPaySlipYTD");
            DataTable dtCPFWages = new DataTable("dtCPFWages");
            DataTable dtSDFFWL = new DataTable("dtSDFFWL");
            DataTable dtEmpTrx = new DataTable("dtEmpTrx");

            int DecPlace;

            // Decimal places sent to the procedures. The one company name this method tests
            // throughout (the special company below) gets 2 when EnableRateFreqBasic is "1" and 3
            // otherwise; every other company gets 2. For example, the special name with
            // EnableRateFreqBasic "0" gives 3.
            if (reportUtil.EnableRateFreqBasic == "1" && company.Name == "TORMENEX")
                DecPlace = 2;
            else if (!string.IsNullOrEmpty(company.Name) && company.Name == "TORMENEX")
                DecPlace = 3;
            else
                DecPlace = 2;

            // One parameter set serves both the left and the right procedure. Several of its
            // values are SQL fragments chosen by report flags rather than data.
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            param.Add(dbconn.ParamSyntax + "xPERIOD", period.XPeriod);
            param.Add(dbconn.ParamSyntax + "GroupQuery", xGroupQuery);
            // The two label texts differ only in letter case between the special company and the
            // rest.
            param.Add(dbconn.ParamSyntax + "DESC1", !string.IsNullOrEmpty(company.Name) && company.Name == "TORMENEX" ? "Basic Wage" : "BASIC WAGE");
            param.Add(dbconn.ParamSyntax + "DESC2", !string.IsNullOrEmpty(company.Name) && company.Name == "TORMENEX" ? "CPF Employee" : "EMPLOYEE CPF");
            param.Add(dbconn.ParamSyntax + "Cycle", cycle.cCycles);
            // PrintZeroPayEmployee is a bool, so its ToString() is "True" or "False" and never
            // empty. The flag alone therefore picks between keeping only zero-pay rows and only
            // non-zero rows. The same holds for the three QUERYZEROPAY fragments below.
            param.Add(dbconn.ParamSyntax + "PrintZeroPayEmployee", !string.IsNullOrEmpty(reportUtil.PrintZeroPayEmployee.ToString()) && reportUtil.PrintZeroPayEmployee ? "HAVING SUM(P_HTRX.AMT_EE) = 0" : "HAVING SUM(P_HTRX.AMT_EE) <> 0");
            param.Add(dbconn.ParamSyntax + "DECIMALPLACES", DecPlace);
            param.Add(dbconn.ParamSyntax + "PROFILE", reportUtil.profilecode);
            param.Add(dbconn.ParamSyntax + "QUERYZEROPAY", !string.IsNullOrEmpty(reportUtil.PrintZeroPayEmployee.ToString()) && reportUtil.PrintZeroPayEmployee ? "AND P_HTRX.AMT_EE=0 " : "AND P_HTRX.AMT_EE <> 0");
            param.Add(dbconn.ParamSyntax + "QUERYZEROPAY_ALW", !string.IsNullOrEmpty(reportUtil.PrintZeroPayEmployee.ToString()) && reportUtil.PrintZeroPayEmployee ? "HAVING SUM(P_HTRX.AMT_EE) = 0" : "AND P_HTRX.AMT_EE > 0");
            param.Add(dbconn.ParamSyntax + "QUERYZEROPAY_DEDU", !string.IsNullOrEmpty(reportUtil.PrintZeroPayEmployee.ToString()) && reportUtil.PrintZeroPayEmployee ? "HAVING SUM(P_HTRX.AMT_EE) = 0" : "AND P_HTRX.AMT_EE < 0");
            // SUMALLOW and GROUPBY are chosen by the same flag and must stay paired. With SumAllow
            // true, the amount is summed and no grouping text is added. With false, the raw AMT_EE
            // is selected and ",P_HTRX.AMT_EE" is supplied as extra grouping text. SumAllow is a
            // bool, so its ToString() is never null.
            param.Add(dbconn.ParamSyntax + "SUMALLOW", reportUtil.SumAllow.ToString() != null && reportUtil.SumAllow ? "SUM(P_HTRX.AMT_EE)" : "P_HTRX.AMT_EE");
            // When IncludeBenefitInKind is false, the fragment keeps only ALLOWNCE rows whose
            // IS_NPITEM is NULL or anything other than 'T'; when it is true, the fragment is
            // empty.
            param.Add(dbconn.ParamSyntax + "EXCLUDEBIK", reportUtil.IncludeBenefitInKind ? "" : "AND (ALLOWNCE.IS_NPITEM IS NULL OR ALLOWNCE.IS_NPITEM NOT IN('T')) ");
            param.Add(dbconn.ParamSyntax + "GROUPBY", reportUtil.SumAllow.ToString() != null && reportUtil.SumAllow ? "" : ",P_HTRX.AMT_EE");

            // The special company uses its own left-side procedure. Both variants receive the same
            // parameters and fill dtLeft.
            if (company.Name == "TORMENEX")
            {
                dbconn.ExecuteStoredProcedure("sp_PayslipLeft_TORMENEX", dtLeft, param);
            }
            else
            {
                dbconn.ExecuteStoredProcedure("sp_PayslipLeft", dtLeft, param);
            }
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            // The right-side procedure runs with the same parameters and fills dtRight with the
            // lines to place beside the left-side ones.
            dbconn.ExecuteStoredProcedure("sp_PayslipRight", dtRight, param);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            // Right-side rows are sorted on RATE2 so they are merged in that order. ToTable()
            // returns a copy that keeps the table name "dtRight", which the loop below looks up.
            DataView dv = new DataView(dtRight);
            dv.Sort = "RATE2";

            xDS.Tables.Add(dtLeft);
            xDS.Tables.Add(dv.ToTable());


            int xUSERID = 0;

            // Merges right-side lines into left-side rows. For each right row, in RATE2 order, the
            // first left row of the same EMP_NO whose DESC2 is still NULL receives the right-side
            // columns. A right row with no free left row becomes a PAYSLIP row of its own. For
            // example, an employee with 3 left rows and 5 right rows ends with the first 3 right
            // lines filled into those rows plus 2 new rows.
            for (int i = 0; i < xDS.Tables["dtRight"].Rows.Count; i++)
            {
                // DESC2 IS NULL picks left rows not yet paired. The in-memory DESC2 written below
                // is what makes a row count as paired for later right rows.
                DataRow[] dr = xDS.Tables["dtLeft"].Select("EMP_NO='" + xDS.Tables["dtRight"].Rows[i]["EMP_NO"] + "' and DESC2 IS NULL");
                if (dr.Length > 0)
                {
                    string xpSQL = "UPDATE PAYSLIP SET HOURS2=@HOURS2,DAYS2=@DAYS2,DESC2=@DESC2,RATE2=@RATE2,AMT2=@AMT2,TYPE2=@TYPE2,ITEMTYPE2=@ITEMTYPE2 WHERE ID=@ID AND EMP_NO=@EMP_NO";
                    xpSQL = xpSQL.Replace("@", dbconn.ParamSyntax);

                    // Named xUSERID but holds the PAYSLIP ID of the left row being paired. It is
                    // used both as the UPDATE key and to locate the row in dtLeft.
                    xUSERID = Convert.ToInt32(dr[0]["ID"]);
                    // Marks the row as paired in memory by writing the trimmed DESC2. Even an
                    // empty text is not NULL, so the row drops out of later Select calls. The ID -
                    // 1 index assumes row k of dtLeft carries ID k + 1.
                    xDS.Tables["dtLeft"].Rows[xUSERID - 1]["DESC2"] = xDS.Tables["dtRight"].Rows[i]["DESC2"].ToString().Trim();

                    param = new Dictionary<string, object>();
                    param.Add(dbconn.ParamSyntax + "ID", xUSERID);
                    param.Add(dbconn.ParamSyntax + "EMP_NO", xDS.Tables["dtRight"].Rows[i]["EMP_NO"].ToString().Trim());
                    // Values are sent as trimmed strings, and the database converts them to the
                    // column types.
                    param.Add(dbconn.ParamSyntax + "HOURS2", xDS.Tables["dtRight"].Rows[i]["HOURS2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "DAYS2", xDS.Tables["dtRight"].Rows[i]["DAYS2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "DESC2", xDS.Tables["dtRight"].Rows[i]["DESC2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "RATE2", xDS.Tables["dtRight"].Rows[i]["RATE2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "AMT2", xDS.Tables["dtRight"].Rows[i]["AMT2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "TYPE2", xDS.Tables["dtRight"].Rows[i]["TYPE2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "ITEMTYPE2", xDS.Tables["dtRight"].Rows[i]["ITEMTYPE2"].ToString().Trim());

                    dbconn.ExecuteNonQuery(xpSQL, dbconn.dbTrans, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                }
                else
                {
                    // An unpaired right line becomes a PAYSLIP row with only the right-side
                    // columns filled. It takes USERID, PERIOD and CYCLE from the right row itself.
                    string xppSQL = "INSERT INTO PAYSLIP (USERID,PERIOD,CYCLE,EMP_NO,HOURS2,DAYS2,DESC2,RATE2,AMT2,TYPE2,ITEMTYPE2) VALUES (@USERID,@PERIOD,@CYCLE,@EMP_NO,@HOURS2,@DAYS2,@DESC2,@RATE2,@AMT2,@TYPE2,@ITEMTYPE2)";
                    xppSQL = xppSQL.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>();
                    param.Add(dbconn.ParamSyntax + "USERID", xDS.Tables["dtRight"].Rows[i]["USERID"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "PERIOD", xDS.Tables["dtRight"].Rows[i]["PERIOD"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "CYCLE", xDS.Tables["dtRight"].Rows[i]["CYCLE"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "EMP_NO", xDS.Tables["dtRight"].Rows[i]["EMP_NO"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "HOURS2", xDS.Tables["dtRight"].Rows[i]["HOURS2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "DAYS2", xDS.Tables["dtRight"].Rows[i]["DAYS2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "DESC2", xDS.Tables["dtRight"].Rows[i]["DESC2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "RATE2", xDS.Tables["dtRight"].Rows[i]["RATE2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "AMT2", xDS.Tables["dtRight"].Rows[i]["AMT2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "TYPE2", xDS.Tables["dtRight"].Rows[i]["TYPE2"].ToString().Trim());
                    param.Add(dbconn.ParamSyntax + "ITEMTYPE2", xDS.Tables["dtRight"].Rows[i]["ITEMTYPE2"].ToString().Trim());

                    dbconn.ExecuteNonQuery(xppSQL, dbconn.dbTrans, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                }
            }

            // The special company joins only P_HTRX and filters on the unqualified PERIOD. Other
            // companies also join EMPSERV, add its COMPANY column and filter on EMPSERV.PERIOD.
            // DISTINCT collapses an employee's many transaction rows into one row per distinct
            // combination of the selected columns.
            if (company.Name == "TORMENEX")
            {
                xSQL = xSQL + "FROM EMPLOYEE EMPLOYEE INNER JOIN P_HTRX ON EMPLOYEE.EMP_NO = P_HTRX.EMPCODE WHERE PERIOD=@Period " + xGroupQuery;
            }
            else
            {
                xSQL = xSQL + ", EMPSERV.COMPANY FROM EMPLOYEE EMPLOYEE INNER JOIN P_HTRX ON EMPLOYEE.EMP_NO = P_HTRX.EMPCODE " +
                       "INNER JOIN EMPSERV EMPSERV ON EMPSERV.EMP_NO = EMPLOYEE.EMP_NO WHERE EMPSERV.PERIOD=@Period " + xGroupQuery;
            }

            // Runs after xGroupQuery is appended, so any "@" inside the selection fragments is
            // rewritten too.
            xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Period", period.Value);

            // Each dtEmployee row (per employee and, for other companies, per distinct EMPSERV
            // company) drives one pass of the loop below.
            dbconn.FillTable(xSQL, dbconn.dbTrans, dtEmployee, param);
            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
            xDS.Tables.Add(dtEmployee);


            // Statements in this loop are limited to the current employee unless noted. Some
            // cleanup statements run over the whole PAYSLIP or PAYSLIP_CYB table on every pass.
            foreach (DataRow EmpRow in xDS.Tables["dtEmployee"].Rows)
            {
                string NVC1Desc = string.Empty;
                // Reads TENURE_SERV into NVC1Desc. It is only compared with "PT" later, when the
                // cycle filter for the special company's gross/CPF lines is chosen.
                xSQL = "SELECT TENURE_SERV FROM  EMPLOYMT WHERE EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' AND EFFECTIVE_DATE <= '" + period.XPeriod + "'";
                dbconn.ExecuteScalar(xSQL, dbconn.dbTrans, ref NVC1Desc);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                double xMBS = 0;
                double xMVC = 0;
                double xBWage = 0;
                double xMVCMax = 0;
                double BaseMBS = 0;

                // Only No and EmpName are set on this Employee; it carries them into the later
                // queries and the bank lines.
                Employee mEmployee = new Employee();
                mEmployee.No = EmpRow["EMP_NO"].ToString().Trim();
                mEmployee.EmpName = EmpRow["EMP_NAME"].ToString().Trim();
                xPayType = EmpRow["PAY_TYPE"].ToString().Trim();

                // Sums the employee's BASIC, NVC and BASICNVC wage amounts for the period,
                // filtered by company and by cycle.cCycles, which is a whole predicate such as
                // "CYCLE IN ('E', 'M', 'B', 'S')". Trial-run rows are excluded. The HAVING clause
                // keeps zero or non-zero sums according to PrintZeroPayEmployee.
                xSQL = "SELECT P_HTRX.PAYCODE, SUM(P_HTRX.AMT_EE) AS AMT ";
                xSQL = xSQL + "FROM P_HTRX P_HTRX WHERE P_HTRX.PAYCODE IN('BASIC', 'NVC', 'BASICNVC') " +
                               "AND P_HTRX.TRANSTYPE = 'WAGES' AND P_HTRX.PERIOD=@Period " + GetCompanyQuery("P_HTRX", company) +
                               "AND " + cycle.cCycles + " AND P_HTRX.EMPCODE=@EMPCODE " +
                               "AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY P_HTRX.PAYCODE ";
                if (reportUtil.PrintZeroPayEmployee)
                    xSQL = xSQL + "HAVING SUM(P_HTRX.AMT_EE) = 0";
                else
                    xSQL = xSQL + "HAVING SUM(P_HTRX.AMT_EE) <> 0";

                xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>();
                param.Add(dbconn.ParamSyntax + "Period", period.Value);
                param.Add(dbconn.ParamSyntax + "EMPCODE", mEmployee.No);

                dbconn.FillTable(xSQL, dbconn.dbTrans, dtDMPaySlipMVC, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                // Removing first is required because adding a DataTable that already belongs to
                // the DataSet throws.
                if (xDS.Tables.Contains("dtDMPaySlipMVC")) xDS.Tables.Remove("dtDMPaySlipMVC");
                xDS.Tables.Add(dtDMPaySlipMVC);

                // Only the BASIC sum is read from the result; a NULL amount counts as 0.
                foreach (DataRow Dr in xDS.Tables["dtDMPaySlipMVC"].Rows)
                {
                    if (Dr["PAYCODE"].ToString().Trim() == "BASIC")
                    {
                        xBWage = Convert.ToDouble(Convert.IsDBNull(Dr["AMT"]) ? 0 : Dr["AMT"]);
                    }
                }

                double xNewSalary = 0;
                // Takes the EMP_PROS career in effect at period.XPeriod, meaning the one with the
                // latest PAY_EFFECTIVE_DATE not after it. It reads that career's NVC accumulation,
                // cap and new salary, each defaulting to 0. With no such career the table is empty
                // and all figures stay 0.
                xSQL = "SELECT TOP 1 ISNULL(NVCACCUM, 0) AS NVC, ISNULL(NVCMAX, 0) AS NVCMAX, ISNULL(NEW_SALARY, 0) AS NEW_SALARY FROM EMP_PROS " +
                       "WHERE EMP_PROS.CAREERID = (SELECT TOP 1 X.CAREERID FROM EMP_PROS X WHERE X.PAY_EFFECTIVE_DATE <= @XPeriod AND X.EMP_NO=@EMP_NO ORDER BY X.PAY_EFFECTIVE_DATE DESC)";

                xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>();
                param.Add(dbconn.ParamSyntax + "XPeriod", period.XPeriod);
                param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);

                dbconn.FillTable(xSQL, dbconn.dbTrans, dtEmpPros, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                if (xDS.Tables.Contains("dtEmpPros")) xDS.Tables.Remove("dtEmpPros");
                xDS.Tables.Add(dtEmpPros);


                // Derives the split shown on the payslip: BaseMBS is 100 minus NVCMAX, and xMBS is
                // NEW_SALARY minus the NVC amount. For example, NEW_SALARY 3000, NVCMAX 20 and NVC
                // 600 give BaseMBS 80 and xMBS 2400.
                foreach (DataRow Dr in xDS.Tables["dtEmpPros"].Rows)
                {
                    xNewSalary = Convert.ToDouble(Convert.IsDBNull(Dr["NEW_SALARY"]) ? 0 : Dr["NEW_SALARY"]);
                    xMVCMax = Convert.ToDouble(Convert.IsDBNull(Dr["NVCMAX"]) ? 0 : Dr["NVCMAX"]);
                    BaseMBS = 100 - xMVCMax;
                    xMVC = Convert.ToDouble(Convert.IsDBNull(Dr["NVC"]) ? 0 : Dr["NVC"]);
                    xMBS = xNewSalary - xMVC;
                }

                // Numbers are formatted with "#,##0.00" in the current culture. The example above
                // gives "Monthly Basic Salary 3,000.00" and "MVC (20.00%)  600.00  MBS (80.00%)
                // 2,400.00".
                string strFactorUnit = string.Empty;
                strFactorUnit = "Monthly Basic Salary " + xNewSalary.ToString("#,##0.00");

                string strFactorUnit2 = string.Empty;
                strFactorUnit2 = "MVC (" + xMVCMax.ToString("#,##0.00") + "%)  " + xMVC.ToString("#,##0.00") + "  MBS (" + BaseMBS.ToString("#,##0.00") + "%)  " + xMBS.ToString("#,##0.00");

                // When the cycle predicate lists only 'B' or only 'S', both texts are blanked.
                if (cycle.cCycles.Trim() == "CYCLE IN ('B', 'B', 'B', 'B')" || cycle.cCycles.Trim() == "CYCLE IN ('S', 'S', 'S', 'S')")
                {
                    strFactorUnit = "";
                    strFactorUnit2 = "";
                }

                // Writes one PAYSLIPDM_MVC row per pass, with CYCLE 'E' and ODR 0; with a zero NVC
                // amount, both text columns are empty. The texts are spliced in as literals. SQLDM
                // reads them back as MVC_DESC and MTHBASIC_DESC for the special company code.
                if (xMVC == 0)
                    xSQL = "INSERT INTO PAYSLIPDM_MVC(EMP_NO, [CYCLE], [DESC], ODR, DESC0) VALUES('" + EmpRow["EMP_NO"].ToString().Trim() + "','E','',0, '')";
                else
                    xSQL = "INSERT INTO PAYSLIPDM_MVC(EMP_NO, [CYCLE], [DESC], ODR, DESC0) VALUES('" + EmpRow["EMP_NO"].ToString().Trim() + "','E','" + strFactorUnit2 + "',0,'" + strFactorUnit + "')";
                dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                // MvcOpt decides how the employee's PAYSLIP lines labelled "  - MVC" and "  - BASE
                // WAGE" are presented; both labels have two leading spaces and are matched
                // exactly. TYPE1 is matched against the employee's PAY_TYPE. Any value other than
                // "0" to "4" leaves the lines unchanged.
                switch (reportUtil.MvcOpt.Trim())
                {
                    case "0":
                        // Option 0 relabels the MVC line as "INCLUDING MVC ( ... )" with its own
                        // RATE1 between the brackets. The next statement finds that line only by
                        // its new "INCLUDI" prefix to blank RATE1, so it must run after the
                        // relabel. Base-wage lines are then dropped.
                        xSQL = "UPDATE PAYSLIP SET DESC1='INCLUDING MVC ( ' + (SELECT RATE1 FROM PAYSLIP WHERE EMP_NO=P.EMP_NO AND TYPE1='" + xPayType + "' AND DESC1='  - MVC') + ' )' " +
                                "FROM PAYSLIP P WHERE TYPE1='" + xPayType + "' AND DESC1='  - MVC' AND EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' ";
                        dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                        xSQL = "UPDATE PAYSLIP SET RATE1='' WHERE TYPE1='" + xPayType + "' AND DESC1 LIKE 'INCLUDI%' AND EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' ";
                        dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                        xSQL = "DELETE FROM PAYSLIP WHERE DESC1='  - BASE WAGE' AND EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' ";
                        dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        break;

                    case "1":
                        // Options 1 and 2 drop the employee's base-wage line only when the
                        // employee has no MVC line, so the base wage stays listed whenever an MVC
                        // line exists.
                        xSQL = "DELETE FROM PAYSLIP WHERE DESC1='  - BASE WAGE' AND EMP_NO NOT IN(SELECT EMP_NO FROM PAYSLIP WHERE DESC1='  - MVC') AND EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' ";
                        dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        break;

                    case "2":
                        xSQL = "DELETE FROM PAYSLIP WHERE DESC1='  - BASE WAGE' AND EMP_NO NOT IN(SELECT EMP_NO FROM PAYSLIP WHERE DESC1='  - MVC') AND EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' ";
                        dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                        // Option 2 adds the MVC share of basic pay to the MVC label: the MVC RATE1
                        // divided by the AMT1 of the line labelled 'BASIC WAGE', times 100,
                        // rounded to 0 places. For RATE1 600 and AMT1 3000 the label becomes "  -
                        // MVC ( 20.00% ) ", because the rounded money value converts to text with
                        // two decimals.
                        xSQL = "UPDATE PAYSLIP SET DESC1='  - MVC ( ' + CONVERT(varchar, ROUND(((SELECT CONVERT(money, RATE1) FROM PAYSLIP" + "\n" +
                               "                         WHERE EMP_NO=P.EMP_NO AND TYPE1='" + xPayType + "' AND DESC1='  - MVC') /" + "\n" +
                               "                         (SELECT CONVERT(money, AMT1) FROM PAYSLIP " + "\n" +
                               "                          WHERE EMP_NO=P.EMP_NO AND TYPE1='" + xPayType + "' AND DESC1='BASIC WAGE') * 100), 0)) + '% ) ' " + "\n" +
                               "FROM PAYSLIP P WHERE TYPE1='" + xPayType + "' AND DESC1='  - MVC' AND EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' ";
                        dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        break;

                    // Option 3 drops both the "  - MVC" and "  - BASE WAGE" lines instead of
                    // relabelling them.
                    case "3":
                        xSQL = "DELETE FROM PAYSLIP WHERE DESC1='  - MVC' OR DESC1='  - BASE WAGE' AND EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' ";
                        dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        break;

                    // Option 4 rewrites the MVC label as "INCLUSIVE OF n% MVC" using the same
                    // ratio as option 2, for example "INCLUSIVE OF 20.00% MVC". It then blanks
                    // RATE1 on that line, found by its new prefix and so only after the relabel,
                    // and drops the base-wage lines.
                    case "4":
                        xSQL = "UPDATE PAYSLIP" + "\n" +
                               "SET DESC1='INCLUSIVE OF ' + CONVERT(varchar, ROUND(((SELECT CONVERT(money, RATE1) FROM PAYSLIP" + "\n" +
                               "                         WHERE EMP_NO=P.EMP_NO AND TYPE1='" + xPayType + "' AND DESC1='  - MVC') / " +
                               "                         (SELECT CONVERT(money, AMT1) FROM PAYSLIP " +
                               "                          WHERE EMP_NO=P.EMP_NO AND TYPE1='" + xPayType + "' AND DESC1='BASIC WAGE') * 100), 0)) + '% MVC' " +
                               "FROM PAYSLIP P WHERE TYPE1='" + xPayType + "' AND DESC1='  - MVC' AND EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' ";
                        dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                        xSQL = "UPDATE PAYSLIP SET RATE1='' WHERE TYPE1='" + xPayType + "' AND DESC1 LIKE 'INCLUSI%' AND EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' ";
                        dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                        xSQL = "DELETE FROM PAYSLIP WHERE DESC1='  - BASE WAGE' AND EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' ";
                        dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                        break;
                }

                // Clears FACTOR_UNIT on every PAYSLIP row whose TYPE1 is not 'B' or 'C', across
                // all employees; repeating it on each pass gives the same result.
                xSQL = "UPDATE PAYSLIP SET FACTOR_UNIT=NULL WHERE TYPE1 NOT IN('B','C');";
                dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                // In zero-pay printing, lines where both amounts are zero or NULL are removed,
                // except lines whose DESC1 starts with BASIC and the 'Z' filler lines. DAYS and
                // HOURS are then zeroed and the right half of the BASIC lines cleared. Both
                // statements cover the whole table, and the TYPE1 <> 'Z' guard keeps filler rows
                // already added for earlier employees.
                if (reportUtil.PrintZeroPayEmployee)
                {
                    xSQL = "DELETE FROM PAYSLIP" + "\n" +
                          "WHERE (AMT1 = 0 OR AMT1 IS NULL) AND (AMT2 = 0 OR AMT2 IS NULL) AND UPPER(LEFT(DESC1, 5)) <> 'BASIC' AND TYPE1 <> 'Z'";
                    dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                    xSQL = "UPDATE PAYSLIP" + "\n" +
                           "SET DAYS=0.00, HOURS=0.00, HOURS2=NULL, DAYS2=NULL, DESC2=NULL,     RATE2=NULL, AMT2=NULL, ITEMTYPE2=NULL WHERE UPPER(LEFT(DESC1, 5)) = 'BASIC' AND TYPE1 <> 'Z'";
                    dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                }

                // Pads the employee's lines to whole pages. The special company uses 10 lines per
                // page for dot-matrix and 15 otherwise; every other company gets 10 whatever
                // PrintSize says.
                if (!reportUtil.PrintChecking)
                {
                    if (company.Name == "TORMENEX")
                    {
                        if (reportUtil.PrintDotMatrix)
                            DetailRecordsPerPage = 10;
                        else
                            DetailRecordsPerPage = 15;
                    }
                    else
                        DetailRecordsPerPage = reportUtil != null && !string.IsNullOrEmpty(reportUtil.PrintSize) && reportUtil.PrintSize.Trim() == "4.0" ? 10 : 10;


                    // Counts this employee's PAYSLIP lines per USERID and PERIOD, so each such
                    // group is padded separately.
                    xSQL = "SELECT USERID, PERIOD, EMP_NO, COUNT(EMP_NO) AS REC_AMT FROM PAYSLIP" + "\n" +
                       "WHERE EMP_NO='" + EmpRow["EMP_NO"].ToString().Trim() + "' GROUP BY USERID, PERIOD, EMP_NO";

                    dbconn.FillTable(xSQL, dbconn.dbTrans, dtAdjustPaySlip);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                    if (xDS.Tables.Contains("dtAdjustPaySlip")) xDS.Tables.Remove("dtAdjustPaySlip");
                    xDS.Tables.Add(dtAdjustPaySlip);

                    foreach (DataRow Drow in dtAdjustPaySlip.Rows)
                    {
                        // Adds enough filler lines to reach the next multiple of
                        // DetailRecordsPerPage. For example, 23 lines at 10 per page leave 23 % 10
                        // = 3, so 10 - 3 = 7 fillers bring the count to 30. A count already at a
                        // multiple gets none.
                        if (Convert.ToInt32(Drow["REC_AMT"].ToString()) % DetailRecordsPerPage != 0)
                        {
                            int newRecords = DetailRecordsPerPage - (Convert.ToInt32(Drow["REC_AMT"].ToString()) % DetailRecordsPerPage);
                            for (int i = 0; i <= newRecords - 1; i++)
                            {
                                // Filler lines carry TYPE1 'Z', which the zero-pay cleanup skips,
                                // and an empty DESC1, which keeps them out of the closing AMT2
                                // update.
                                xSQL = "INSERT INTO PAYSLIP(USERID, PERIOD, EMP_NO, DESC1, TYPE1) VALUES(@USERID,@PERIOD,@EMP_NO,'','Z')";

                                xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                                param = new Dictionary<string, object>();
                                param.Add(dbconn.ParamSyntax + "USERID", Drow["USERID"].ToString().Trim());
                                param.Add(dbconn.ParamSyntax + "PERIOD", Drow["PERIOD"].ToString().Trim());
                                param.Add(dbconn.ParamSyntax + "EMP_NO", Drow["EMP_NO"].ToString().Trim());


                                dbconn.ExecuteNonQuery(xSQL, false, param);
                                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                            }
                        }
                    }
                }

                // Builds the YTD month list used by non-special companies: every month from 1 to
                // period.Month of period.Year, as quoted codes. For month "3" of a year Y it is
                // 'Y01','Y02','Y03'.
                string xPeriodList = string.Empty;
                xPeriodList = GetPeriodList(period.Year, period.Month);

                // For the special company only, writes four PAYSLIP_CYCLEGROSSCPF lines per
                // employee showing gross wage and employee CPF per cycle, plus their total.
                if (company.Name == "TORMENEX")
                {
                    string xDesc = string.Empty;

                    string D_EMP_NO = string.Empty;
                    double D_GROSS_WAGE = 0;
                    double D_CPFEMP = 0;

                    double D_GROSS_WAGE_ALL = 0;
                    double D_CPFEMP_ALL = 0;

                    string xDefCycle = string.Empty;

                    // Maps the report's cycle predicate to the cycles to total. The full set or
                    // all-'E' becomes "CYCLE IN ('E', 'M', 'B', 'S')", and the three listed mixed
                    // sets are kept as given. Any other predicate becomes the all-'X' list, which
                    // matches only CYCLE 'X'.
                    if (NVC1Desc.Trim() == "PT")
                    {
                        if (cycle.cCycles.Trim() == "CYCLE IN ('E', 'M', 'B', 'S')" || cycle.cCycles.Trim() == "CYCLE IN ('E', 'E', 'E', 'E')")
                        {
                            xDefCycle = "CYCLE IN ('E', 'M', 'B', 'S')";
                        }
                        else if (cycle.cCycles.Trim() == "CYCLE IN ('E', 'B', 'B', 'B')" || cycle.cCycles.Trim() == "CYCLE IN ('E', 'S', 'S', 'S')" || cycle.cCycles.Trim() == "CYCLE IN ('E', 'B', 'S', 'S')")
                        {
                            xDefCycle = cycle.cCycles.Trim();
                        }
                        else
                        {
                            xDefCycle = "CYCLE IN ('X', 'X', 'X', 'X')";
                        }
                    }
                    else
                    {
                        if (cycle.cCycles.Trim() == "CYCLE IN ('E', 'M', 'B', 'S')" || cycle.cCycles.Trim() == "CYCLE IN ('E', 'E', 'E', 'E')")
                        {
                            xDefCycle = "CYCLE IN ('E', 'M', 'B', 'S')";
                        }
                        else if (cycle.cCycles.Trim() == "CYCLE IN ('E', 'B', 'B', 'B')" || cycle.cCycles.Trim() == "CYCLE IN ('E', 'S', 'S', 'S')" || cycle.cCycles.Trim() == "CYCLE IN ('E', 'B', 'S', 'S')")
                        {
                            xDefCycle = cycle.cCycles.Trim();
                        }
                        else
                        {
                            xDefCycle = "CYCLE IN ('X', 'X', 'X', 'X')";
                        }
                    }


                    // Returns one row per cycle of the employee's period, with that cycle's
                    // GROSS_WAGE sum and its absolute CPFEMP sum; trial runs are excluded. A sum
                    // with no matching rows comes back NULL.
                    xSQL = "SELECT DISTINCT P_HTRX.EMPCODE, P_HTRX.CYCLE," + "\n" +
                       "       (SELECT SUM(X.AMT_EE) FROM P_HTRX X " + "\n" +
                       "        WHERE X.EMPCODE = P_HTRX.EMPCODE AND X.PERIOD=P_HTRX.PERIOD AND X.CYCLE = P_HTRX.CYCLE " + "\n" +
                       "        AND X.TRANSTYPE = P_HTRX.TRANSTYPE AND X.PAYCODE = 'GROSS_WAGE' " + "\n" +
                       "        AND (X.TRIAL_RUN <> 'T' OR X.TRIAL_RUN IS NULL)) AS GROSS_WAGE," + "\n" +
                       "       (SELECT Abs(SUM(X.AMT_EE)) FROM P_HTRX X " + "\n" +
                       "        WHERE X.EMPCODE = P_HTRX.EMPCODE AND X.PERIOD=P_HTRX.PERIOD AND X.CYCLE = P_HTRX.CYCLE " + "\n" +
                       "        AND X.TRANSTYPE = P_HTRX.TRANSTYPE AND X.PAYCODE = 'CPFEMP' " + "\n" +
                       "        AND (X.TRIAL_RUN <> 'T' OR X.TRIAL_RUN IS NULL)) AS CPFEMP " + "\n" +
                       "FROM P_HTRX P_HTRX WHERE P_HTRX.TRANSTYPE = 'WAGES' " + "\n" +
                       "AND P_HTRX.PAYCODE IN('GROSS_WAGE','CPFEMP') " + "\n" +
                       "AND P_HTRX.PERIOD =@Period  " + GetCompanyQuery("P_HTRX", company) + "\n" +
                       "AND " + xDefCycle + " AND P_HTRX.EMPCODE=@EMPCODE " +
                       "AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY P_HTRX.EMPCODE, P_HTRX.PERIOD, P_HTRX.CYCLE, P_HTRX.TRANSTYPE";

                    xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>();
                    param.Add(dbconn.ParamSyntax + "Period", period.Value);
                    param.Add(dbconn.ParamSyntax + "EMPCODE", mEmployee.No);

                    dbconn.FillTable(xSQL, dbconn.dbTrans, dtCycleGrossCPF, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                    if (xDS.Tables.Contains("dtCycleGrossCPF")) xDS.Tables.Remove("dtCycleGrossCPF");
                    xDS.Tables.Add(dtCycleGrossCPF);

                    // D_EMP_NO starts empty on every pass, so the first result row inserts the
                    // four placeholder lines S, B, M and F with ODR 1 to 4, and later rows only
                    // update them. With no result rows, no lines are written.
                    foreach (DataRow DRow in xDS.Tables["dtCycleGrossCPF"].Rows)
                    {
                        if (D_EMP_NO.Trim() != EmpRow["EMP_NO"].ToString().Trim())
                        {
                            D_EMP_NO = EmpRow["EMP_NO"].ToString().Trim();
                            xSQL = "INSERT INTO PAYSLIP_CYCLEGROSSCPF(EMP_NO, [CYCLE], [DESC], ODR) VALUES('" + D_EMP_NO.Trim() + "','S','',1); " +
                                   "INSERT INTO PAYSLIP_CYCLEGROSSCPF(EMP_NO, [CYCLE], [DESC], ODR) VALUES('" + D_EMP_NO.Trim() + "','B','',2); " +
                                   "INSERT INTO PAYSLIP_CYCLEGROSSCPF(EMP_NO, [CYCLE], [DESC], ODR) VALUES('" + D_EMP_NO.Trim() + "','M','',3); " +
                                   "INSERT INTO PAYSLIP_CYCLEGROSSCPF(EMP_NO, [CYCLE], [DESC], ODR) VALUES('" + D_EMP_NO.Trim() + "','F','',4); ";

                            dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        }

                        // A NULL sum converts to an empty string and is read as 0.
                        D_GROSS_WAGE = Convert.ToDouble(string.IsNullOrEmpty(DRow["GROSS_WAGE"].ToString().Trim()) ? "0" : DRow["GROSS_WAGE"].ToString());
                        D_CPFEMP = Convert.ToDouble(string.IsNullOrEmpty(DRow["CPFEMP"].ToString().Trim()) ? "0" : DRow["CPFEMP"].ToString());

                        // The running totals are written to the F line after every row, so it ends
                        // with the totals over all returned cycles. For example, rows E (2000
                        // gross, 400 CPF) and M (1000, 200) set M to "(Mid Mth: Gross Wage =
                        // 1,000.00, CPF Ee = 200.00)" and F to "(Full Mth: Gross Wage = 3,000.00,
                        // CPF Ee = 600.00)". Cycle E has no line of its own.
                        D_GROSS_WAGE_ALL = D_GROSS_WAGE_ALL + D_GROSS_WAGE;
                        D_CPFEMP_ALL = D_CPFEMP_ALL + D_CPFEMP;

                        // The text ends with ")" and each cycle prefix below opens with "(", so
                        // the pair closes.
                        xDesc = "Gross Wage = " + D_GROSS_WAGE.ToString("#,##0.00") + ", CPF Ee = " + D_CPFEMP.ToString("#,##0.00") + ")";
                        if (DRow["CYCLE"].ToString().Trim() == "S")
                        {
                            xSQL = "UPDATE PAYSLIP_CYCLEGROSSCPF SET [DESC]='(Special: " + xDesc + "' WHERE EMP_NO='" + D_EMP_NO.Trim() + "' AND CYCLE='S'";
                            dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        }
                        else if (DRow["CYCLE"].ToString().Trim() == "B")
                        {
                            xSQL = "UPDATE PAYSLIP_CYCLEGROSSCPF SET [DESC]='(Bonus: " + xDesc + "' WHERE EMP_NO='" + D_EMP_NO.Trim() + "' AND CYCLE='B'";
                            dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        }
                        else if (DRow["CYCLE"].ToString().Trim() == "M")
                        {
                            xSQL = "UPDATE PAYSLIP_CYCLEGROSSCPF SET [DESC]='(Mid Mth: " + xDesc + "' WHERE EMP_NO='" + D_EMP_NO.Trim() + "' AND CYCLE='M'";
                            dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        }

                        xDesc = "Gross Wage = " + D_GROSS_WAGE_ALL.ToString("#,##0.00") + ", CPF Ee = " + D_CPFEMP_ALL.ToString("#,##0.00") + ")";
                        xSQL = "UPDATE PAYSLIP_CYCLEGROSSCPF SET [DESC]='(Full Mth: " + xDesc + "' WHERE EMP_NO='" + D_EMP_NO.Trim() + "' AND CYCLE='F'";
                        dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                    }
                }

                // Builds the PAYSLIP_CYB summary for the normal payslip: wage totals with YTD
                // values, then optional leave lines. The special company's YTD subqueries use only
                // the current period, so its YTD equals the period total across all cycles. Other
                // companies sum over the month list built above.
                if (!reportUtil.PrintChecking)
                {
                    xSQL = "SELECT 'USER', P_HTRX.PERIOD, P_HTRX.EMPCODE, P_HTRX.PAYCODE, SUM(P_HTRX.AMT_EE) AS AMT_EE, SUM(P_HTRX.AMT_ER) AS AMT_ER, " + "\n" +
                           "(SELECT SUM(X.AMT_EE) FROM P_HTRX X WHERE X.TRANSTYPE = P_HTRX.TRANSTYPE AND X.PAYCODE = P_HTRX.PAYCODE ";

                    if (company.Name == "TORMENEX")
                        xSQL = xSQL + "AND X.PERIOD = P_HTRX.PERIOD ";
                    else
                        xSQL = xSQL + "AND X.PERIOD IN(" + xPeriodList + ") ";

                    xSQL = xSQL + "AND X.EMPCODE = P_HTRX.EMPCODE AND (X.TRIAL_RUN <> 'T' OR X.TRIAL_RUN IS NULL)) " +
                                  "AS YTD_AMT_EE, (SELECT SUM(X.AMT_ER) FROM P_HTRX X WHERE X.TRANSTYPE = P_HTRX.TRANSTYPE AND X.PAYCODE = P_HTRX.PAYCODE ";

                    xSQL = xSQL + (company.Name == "TORMENEX" ? "AND X.PERIOD = P_HTRX.PERIOD " : "AND X.PERIOD IN(" + xPeriodList + ") ");

                    xSQL = xSQL + "AND X.EMPCODE = P_HTRX.EMPCODE AND (X.TRIAL_RUN <> 'T' OR X.TRIAL_RUN IS NULL)) " +
                                  "AS YTD_AMT_ER FROM P_HTRX P_HTRX WHERE " +
                                  "P_HTRX.TRANSTYPE = 'WAGES' AND P_HTRX.PAYCODE IN('NETT_WAGE','GROSS_WAGE','CPF_WAGE','CPFEMP','FWL') " + "\n" +
                                  "AND P_HTRX.PERIOD = @Period " + GetCompanyQuery("P_HTRX", company) + "\n" +
                                  "AND " + cycle.cCycles + " AND P_HTRX.EMPCODE=@EMPCODE" + "\n" +
                                  "AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY P_HTRX.PAYCODE, P_HTRX.PERIOD, P_HTRX.EMPCODE, P_HTRX.TRANSTYPE";

                    xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>();
                    param.Add(dbconn.ParamSyntax + "Period", period.Value);
                    param.Add(dbconn.ParamSyntax + "EMPCODE", mEmployee.No);

                    dbconn.FillTable(xSQL, dbconn.dbTrans, dtPaySlipYTD, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                    if (xDS.Tables.Contains("dtPaySlipYTD")) xDS.Tables.Remove("dtPaySlipYTD");
                    xDS.Tables.Add(dtPaySlipYTD);

                    // Reorders a copy of the summary rows into the print sequence NETT_WAGE,
                    // GROSS_WAGE, CPF_WAGE, FWL, CPFEMP. The special company omits FWL, so its FWL
                    // row is dropped, like any pay code outside the list.
                    DataTable dtYTDCopy = xDS.Tables["dtPaySlipYTD"].Copy();
                    List<string> lstPayCode = new List<string>();
                    lstPayCode.Add("NETT_WAGE");
                    lstPayCode.Add("GROSS_WAGE");
                    lstPayCode.Add("CPF_WAGE");
                    if (company.Name != "TORMENEX") lstPayCode.Add("FWL");
                    lstPayCode.Add("CPFEMP");
                    DataTable dtYTDOrdered = SwapRows(dtYTDCopy, lstPayCode, "PAYCODE").Copy();

                    // Declared inside the employee loop, so the CPF figures start at 0 for each
                    // employee and stay 0 if no CPFEMP row comes back.
                    decimal ee, er, yee, yer;
                    ee = 0;
                    er = 0;
                    yee = 0;
                    yer = 0;

                    foreach (DataRow DRow in dtYTDOrdered.Rows)
                    {
                        xSQL = "INSERT INTO PAYSLIP_CYB(USERID, PERIOD, EMP_NO, [DESC], CUR_AMT, YTD_AMT, ODR) VALUES(";
                        xSQL = xSQL + "'USER', @Period, @EMP_NO, ";
                        if (DRow["PAYCODE"].ToString().Trim() == "CPFEMP")
                        {
                            // Math.Abs makes the employee figures positive whatever sign P_HTRX
                            // stores; employer figures keep their sign. An empty value counts as
                            // 0.
                            ee = (DRow["AMT_EE"] != null && !string.IsNullOrEmpty(DRow["AMT_EE"].ToString())) ? Math.Abs(Convert.ToDecimal(DRow["AMT_EE"].ToString())) : 0;
                            er = (DRow["AMT_ER"] != null && !string.IsNullOrEmpty(DRow["AMT_ER"].ToString())) ? Convert.ToDecimal(DRow["AMT_ER"].ToString()) : 0;
                            yee = (DRow["YTD_AMT_EE"] != null && !string.IsNullOrEmpty(DRow["YTD_AMT_EE"].ToString())) ? Math.Abs(Convert.ToDecimal(DRow["YTD_AMT_EE"].ToString())) : 0;
                            yer = (DRow["YTD_AMT_ER"] != null && !string.IsNullOrEmpty(DRow["YTD_AMT_ER"].ToString())) ? Convert.ToDecimal(DRow["YTD_AMT_ER"].ToString()) : 0;                        

                            // Only the special company inserts separate CPF lines here: "CPF
                            // Employee" with both amounts negated (ODR 2) and "CPF Employer" (ODR
                            // 3). For other companies the CPFEMP row inserts nothing itself; its
                            // figures feed the CPF/FWL update after the loop.
                            if (company.Name == "TORMENEX")
                            {
                                string xSQLOri = string.Empty;
                                // Keeps the shared INSERT prefix so the employer line can be built
                                // from it after the employee line is sent.
                                xSQLOri = xSQL;
                                xSQL = xSQL + "'" + (!string.IsNullOrEmpty(company.Name) && company.Name == "TORMENEX" ? "CPF Employee" : "EMPLOYEE CPF") + "', " +
                                      "(-1) * " + DRow["AMT_EE"].ToString() + ", (-1) * " + DRow["YTD_AMT_EE"].ToString() + ", 2)";
                                xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                                param = new Dictionary<string, object>();
                                param.Add(dbconn.ParamSyntax + "Period", period.Value);
                                param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);

                                dbconn.ExecuteNonQuery(xSQL, false, param);
                                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }


                                xSQL = xSQLOri;
                                xSQL = xSQL + "'CPF Employer', " + DRow["AMT_ER"].ToString() + ", " + DRow["YTD_AMT_ER"].ToString() + ", 3)";

                                dbconn.ExecuteNonQuery(xSQL, false, param);
                                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                            }
                        }
                        else
                        {
                            // Labels are upper case when PrintSize is "4.0" and mixed case
                            // otherwise. The ODR values 5, 4, 1 and 1 set the print order within
                            // the summary. Amounts are spliced as text straight from the row.
                            if (DRow["PAYCODE"].ToString().Trim() == "NETT_WAGE")
                                xSQL = xSQL + (reportUtil.PrintSize == "4.0" ? "'NETT PAY', " : "'Nett Pay', ") + DRow["AMT_EE"].ToString() + ", " + DRow["YTD_AMT_EE"].ToString() + ", 5)";
                            else if (DRow["PAYCODE"].ToString().Trim() == "GROSS_WAGE")
                                xSQL = xSQL + (reportUtil.PrintSize == "4.0" ? "'GROSS WAGE', " : "'Gross Wage', ") + DRow["AMT_EE"].ToString() + ", " + DRow["YTD_AMT_EE"].ToString() + ", 4)";
                            else if (DRow["PAYCODE"].ToString().Trim() == "CPF_WAGE")
                                xSQL = xSQL + (reportUtil.PrintSize == "4.0" ? "'CPF WAGE', " : "'CPF Wage', ") + DRow["AMT_EE"].ToString() + ", " + DRow["YTD_AMT_EE"].ToString() + ", 1)";
                            else if (DRow["PAYCODE"].ToString().Trim() == "FWL")
                                xSQL = xSQL + (reportUtil.PrintSize == "4.0" ? "'CPF/FWL', " : "'CPF/FWL', ") + DRow["AMT_EE"].ToString() + ", " + DRow["YTD_AMT_EE"].ToString() + ", 1)";

                            xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                            param = new Dictionary<string, object>();
                            param.Add(dbconn.ParamSyntax + "Period", period.Value);
                            param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);

                            dbconn.ExecuteNonQuery(xSQL, false, param);
                            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        }
                    }

                    // For non-special companies, the CPF/FWL line is overwritten with employee
                    // plus employer CPF, both current and YTD, but only when both current figures
                    // are non-zero. For example, ee 200 and er 340 give CUR_AMT 540. The special
                    // company has no CPF/FWL line, so the update matches nothing.
                    if (ee != 0 && er != 0)
                    {
                        xSQL = "UPDATE PAYSLIP_CYB SET CUR_AMT=" + Convert.ToString(ee + er) + ", YTD_AMT=" + Convert.ToString(yee + yer) + "WHERE USERID='USER' AND PERIOD=@Period AND EMP_NO=@EMP_NO AND [DESC]='CPF/FWL'";
                        xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                        param = new Dictionary<string, object>();
                        param.Add(dbconn.ParamSyntax + "Period", period.Value);
                        param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);

                        dbconn.ExecuteNonQuery(xSQL, false, param);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                    }

                    // Annual leave line. getLeaveInfo with "C" gives leave taken this month, "Y"
                    // the TXTAKE figure at month 12, and "B" the TXENTITLE figure; these go into
                    // CUR_AMT, YTD_AMT and BAL_AMT with ODR 6. The line is skipped when the three
                    // add up to 0 or less. HIRED_DATE is parsed from its text, so an empty hire
                    // date makes Convert.ToDateTime throw.
                    if (reportUtil.PrintAnnuLeave)
                    {
                        double xTXTOTAL = getLeaveInfo(xDS, period, mEmployee.No, "ANNU", "C", Convert.ToDateTime(EmpRow["HIRED_DATE"].ToString().Trim()), dbconn);
                        double xTXENTITLE = getLeaveInfo(xDS, period, mEmployee.No, "ANNU", "Y", Convert.ToDateTime(EmpRow["HIRED_DATE"].ToString().Trim()), dbconn);
                        double xTXBALANCE = getLeaveInfo(xDS, period, mEmployee.No, "ANNU", "B", Convert.ToDateTime(EmpRow["HIRED_DATE"].ToString().Trim()), dbconn);

                        if (xTXTOTAL + xTXENTITLE + xTXBALANCE > 0)
                        {
                            // The three figures are spliced into VALUES as text, so they take the
                            // current culture's number format.
                            xSQL = "INSERT INTO PAYSLIP_CYB(USERID, PERIOD, EMP_NO, [DESC], CUR_AMT, YTD_AMT, BAL_AMT, ODR) VALUES(@USER,@Period,@EMP_NO,@DESC," +
                                   xTXTOTAL + "," +
                                   xTXENTITLE + "," +
                                   xTXBALANCE + ", 6)";

                            xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                            param = new Dictionary<string, object>();
                            param.Add(dbconn.ParamSyntax + "USER", "USER");
                            param.Add(dbconn.ParamSyntax + "Period", period.Value);
                            param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);
                            param.Add(dbconn.ParamSyntax + "DESC", reportUtil.PrintSize != "4.0" ? "Annual Leave" : "ANNUAL LEAVE");


                            dbconn.ExecuteNonQuery(xSQL, false, param);
                            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        }
                    }

                    // Sick leave follows the same pattern, with leave code "SICK", the fixed
                    // description "SICK" and ODR 7.
                    if (reportUtil.PrintSickLeave)
                    {
                        double xTXTOTAL = getLeaveInfo(xDS, period, mEmployee.No, "SICK", "C", Convert.ToDateTime(EmpRow["HIRED_DATE"].ToString().Trim()), dbconn);
                        double xTXENTITLE = getLeaveInfo(xDS, period, mEmployee.No, "SICK", "Y", Convert.ToDateTime(EmpRow["HIRED_DATE"].ToString().Trim()), dbconn);
                        double xTXBALANCE = getLeaveInfo(xDS, period, mEmployee.No, "SICK", "B", Convert.ToDateTime(EmpRow["HIRED_DATE"].ToString().Trim()), dbconn);
                        if (xTXTOTAL + xTXENTITLE + xTXBALANCE > 0)
                        { 
                        xSQL = "INSERT INTO PAYSLIP_CYB(USERID, PERIOD, EMP_NO, [DESC], CUR_AMT, YTD_AMT, BAL_AMT, ODR) VALUES(@USER,@Period,@EMP_NO,@DESC," +
                                   xTXTOTAL + "," +
                                   xTXENTITLE + "," +
                                   xTXBALANCE + ", 7)";

                        xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                        param = new Dictionary<string, object>();
                        param.Add(dbconn.ParamSyntax + "USER", "USER");
                        param.Add(dbconn.ParamSyntax + "Period", period.Value);
                        param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);
                        param.Add(dbconn.ParamSyntax + "DESC", "SICK");


                        dbconn.ExecuteNonQuery(xSQL, false, param);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        }
                    }

                    // Zeroes YTD_AMT on every PAYSLIP_CYB row, not just this employee's, when YTD
                    // printing is off.
                    if (!reportUtil.PrintYTDAmt)
                    {
                        dbconn.ExecuteNonQuery("UPDATE PAYSLIP_CYB SET YTD_AMT=0", dbconn.dbTrans);
                        if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                    }

                }
                else
                {
                    // Checking mode writes a two-sided summary instead, with USERID 'LEFT' or
                    // 'RIGHT' naming the column each line belongs to. This first line totals the
                    // employee's ALLOW transactions with positive amounts (zero amounts in
                    // zero-pay mode) as an absolute value under "Total Allowance".
                    xSQL = "INSERT INTO PAYSLIP_CYB(USERID, PERIOD, EMP_NO, [DESC], CUR_AMT) SELECT 'LEFT', P_HTRX.PERIOD, P_HTRX.EMPCODE, 'Total Allowance', ABS(ISNULL(SUM(P_HTRX.AMT_EE), 0)) FROM " +
                           "P_HTRX P_HTRX WHERE P_HTRX.PERIOD = @Period " + GetCompanyQuery("P_HTRX", company) +
                           "AND " + cycle.cCycles + " AND P_HTRX.EMPCODE=@EMPCODE " +
                           "AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) AND P_HTRX.TRANSTYPE = 'ALLOW' ";
                    if (reportUtil.PrintZeroPayEmployee)
                        xSQL = xSQL + "AND P_HTRX.AMT_EE=0 ";
                    else
                        xSQL = xSQL + "AND P_HTRX.AMT_EE > 0 ";
                    xSQL = xSQL + "GROUP BY P_HTRX.PERIOD, P_HTRX.EMPCODE ";

                    xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>();
                    param.Add(dbconn.ParamSyntax + "Period", period.Value);
                    param.Add(dbconn.ParamSyntax + "EMPCODE", mEmployee.No);


                    dbconn.ExecuteNonQuery(xSQL, false, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                    // PREPARE LHS
                    xSQL = "SELECT 'USER', P_HTRX.PERIOD, P_HTRX.EMPCODE, P_HTRX.PAYCODE, SUM(P_HTRX.AMT_EE) AS AMT_EE, " + "\n" +
                           "SUM(P_HTRX.AMT_ER) AS AMT_ER, " + "\n" +
                           "(SELECT SUM(X.AMT_EE) FROM P_HTRX X WHERE X.TRANSTYPE = P_HTRX.TRANSTYPE AND X.PAYCODE = P_HTRX.PAYCODE ";
                    // Unlike the normal summary, YTD here for non-special companies also matches
                    // the cycle, so each YTD figure covers the listed months of the same cycle
                    // only.
                    if (company.Name == "TORMENEX")
                    {
                        xSQL = xSQL + "AND X.PERIOD = P_HTRX.PERIOD ";
                    }
                    else
                    {
                        xSQL = xSQL + "AND X.PERIOD IN(" + xPeriodList + ") " +
                               "AND X.CYCLE = P_HTRX.CYCLE ";
                    }

                    xSQL = xSQL + "AND X.EMPCODE = P_HTRX.EMPCODE AND (X.TRIAL_RUN <> 'T' OR X.TRIAL_RUN IS NULL)) AS YTD_AMT_EE, " + "\n" +
                           "(SELECT SUM(X.AMT_ER) FROM P_HTRX X WHERE X.TRANSTYPE = P_HTRX.TRANSTYPE AND X.PAYCODE = P_HTRX.PAYCODE ";
                    if (company.Name == "TORMENEX")
                    {
                        xSQL = xSQL + "AND X.PERIOD = P_HTRX.PERIOD ";
                    }
                    else
                    {
                        xSQL = xSQL + "AND X.PERIOD IN(" + xPeriodList + ") " +
                               "AND X.CYCLE = P_HTRX.CYCLE ";
                    }
                    xSQL = xSQL + "AND X.EMPCODE = P_HTRX.EMPCODE AND (X.TRIAL_RUN <> 'T' OR X.TRIAL_RUN IS NULL)) AS YTD_AMT_ER " + "\n" +
                           "FROM P_HTRX P_HTRX WHERE " + "\n" +
                           "P_HTRX.TRANSTYPE = 'WAGES' AND P_HTRX.PAYCODE IN('NETT_WAGE','GROSS_WAGE','CPFEMP') " + "\n" +
                           "AND P_HTRX.PERIOD = @Period " + GetCompanyQuery("P_HTRX", company) + "\n" +
                           "AND " + cycle.cCycles + " AND P_HTRX.EMPCODE=@EMPCODE" + "\n" +
                           "AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY P_HTRX.PAYCODE, P_HTRX.PERIOD, P_HTRX.CYCLE, P_HTRX.EMPCODE, P_HTRX.TRANSTYPE";

                    xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>();
                    param.Add(dbconn.ParamSyntax + "Period", period.Value);
                    param.Add(dbconn.ParamSyntax + "EMPCODE", mEmployee.No);

                    // The grouping includes CYCLE, so an employee paid in several cycles gets one
                    // row per pay code and cycle.
                    dbconn.FillTable(xSQL, dbconn.dbTrans, dtPaySlipYTD, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                    if (xDS.Tables.Contains("dtPaySlipYTD")) xDS.Tables.Remove("dtPaySlipYTD");
                    xDS.Tables.Add(dtPaySlipYTD);

                    // CPFEMP goes to the right column as "CPF Employer" with the employer amounts;
                    // NETT_WAGE and GROSS_WAGE go to the left column with the employee amounts. No
                    // ODR is set here, and PaySlipCheckSumm orders these lines by EMP_NO and ID.
                    foreach (DataRow DRow in xDS.Tables["dtPaySlipYTD"].Rows)
                    {
                        xSQL = "INSERT INTO PAYSLIP_CYB(USERID, PERIOD, EMP_NO, [DESC], CUR_AMT, YTD_AMT) VALUES(";
                        if (DRow["PAYCODE"].ToString().Trim() == "CPFEMP")
                        {
                            xSQL = xSQL + "@USERID, @Period, @EMPCODE, ";
                            xSQL = xSQL + "@DESC, " + DRow["AMT_ER"].ToString() + ", " + DRow["YTD_AMT_ER"].ToString() + ")";
                            xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                            param = new Dictionary<string, object>();
                            param.Add(dbconn.ParamSyntax + "USERID", "RIGHT");
                            param.Add(dbconn.ParamSyntax + "Period", period.Value);
                            param.Add(dbconn.ParamSyntax + "EMPCODE", mEmployee.No);
                            param.Add(dbconn.ParamSyntax + "DESC", "CPF Employer");
                            
                            dbconn.ExecuteNonQuery(xSQL, false, param);
                            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        }
                        else
                        {
                            xSQL = xSQL + "@USERID, @Period, @EMPCODE, ";
                            if (DRow["PAYCODE"].ToString().Trim() == "NETT_WAGE")
                                xSQL = xSQL + "'Nett Pay', ";
                            else if (DRow["PAYCODE"].ToString().Trim() == "GROSS_WAGE")
                                xSQL = xSQL + "'Gross Wage', ";
                            xSQL = xSQL + DRow["AMT_EE"].ToString() + ", " + DRow["YTD_AMT_EE"].ToString() + ")";

                            xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                            param = new Dictionary<string, object>();
                            param.Add(dbconn.ParamSyntax + "USERID", "LEFT");
                            param.Add(dbconn.ParamSyntax + "Period", period.Value);
                            param.Add(dbconn.ParamSyntax + "EMPCODE", mEmployee.No);


                            dbconn.ExecuteNonQuery(xSQL, false, param);
                            if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                        }
                    }

                    // Sums the employee's ALLOW transactions per ALLOWNCE.IS_FUND for the period
                    // year, as absolute values.
                    xSQL = "SELECT ALLOWNCE.IS_FUND, ABS(ISNULL(SUM(P_HTRX.AMT_EE), 0)) AS AMT_EE FROM P_HTRX P_HTRX, ALLOWNCE ALLOWNCE" + "\n" +
                           "WHERE ALLOWNCE.ALLOW_CODE=P_HTRX.PAYCODE AND ALLOWNCE.[YEAR] = @Year AND P_HTRX.PERIOD = @Period " + GetCompanyQuery("P_HTRX", company) +
                           "AND " + cycle.cCycles + " AND P_HTRX.EMPCODE=@EMPCODE " +
                           "AND P_HTRX.TRANSTYPE=@Ttype " +
                           "AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY ALLOWNCE.IS_FUND";

                    xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>();
                    param.Add(dbconn.ParamSyntax + "Year", period.Year);
                    param.Add(dbconn.ParamSyntax + "Period", period.Value);
                    param.Add(dbconn.ParamSyntax + "EMPCODE", mEmployee.No);
                    param.Add(dbconn.ParamSyntax + "Ttype", "ALLOW");


                    dbconn.FillTable(xSQL, dbconn.dbTrans, dtCPFWages, param);
                    if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                    if (xDS.Tables.Contains("dtCPFWages")) xDS.Tables.Remove("dtCPFWages");
                    xDS.Tables.Add(dtCPFWages);

                    // O and A amounts are added to gTOT; N is listed but left out of it. For O
                    // 2000, A 500 and N 300, the lines are 2000, 500 and 300, and the total line
                    // reads "2500.0" because gTOT is formatted with one decimal. Other IS_FUND
                    // values get no line.
                    double gTOT = 0;
                    foreach (DataRow DRow in xDS.Tables["dtCPFWages"].Rows)
                    {
                        xSQL = "INSERT INTO PAYSLIP_CYB(USERID, PERIOD, EMP_NO, [DESC], CUR_AMT) VALUES(@USERID, @Period,@EMP_NO, ";
                        if (DRow["IS_FUND"].ToString().Trim() == "O")
                        {
                            gTOT = gTOT + Convert.ToDouble(DRow["AMT_EE"]);
                            xSQL = xSQL + "@DESC, " + DRow["AMT_EE"].ToString() + ")";
                            xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                            param = new Dictionary<string, object>();
                            param.Add(dbconn.ParamSyntax + "USERID", "LEFT");
                            param.Add(dbconn.ParamSyntax + "Period", period.Value);
                            param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);
                            param.Add(dbconn.ParamSyntax + "DESC", "Ordinary CPF Wage");


                            dbconn.ExecuteNonQuery(xSQL, false, param);
                        }
                        else if (DRow["IS_FUND"].ToString().Trim() == "A")
                        {
                            gTOT = gTOT + Convert.ToDouble(DRow["AMT_EE"]);
                            xSQL = xSQL + "@DESC, " + DRow["AMT_EE"].ToString() + ")";
                            xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                            param = new Dictionary<string, object>();
                            param.Add(dbconn.ParamSyntax + "USERID", "LEFT");
                            param.Add(dbconn.ParamSyntax + "Period", period.Value);
                            param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);
                            param.Add(dbconn.ParamSyntax + "DESC", "Additional CPF Wage");

                            dbconn.ExecuteNonQuery(xSQL, false, param);
                        }
                        else if (DRow["IS_FUND"].ToString().Trim() == "N")
                        {
                            xSQL = xSQL + "@DESC, " + DRow["AMT_EE"].ToString() + ")";
                            xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                            param = new Dictionary<string, object>();
                            param.Add(dbconn.ParamSyntax + "USERID", "LEFT");
                            param.Add(dbconn.ParamSyntax + "Period", period.Value);
                            param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);
                            param.Add(dbconn.ParamSyntax + "DESC", "Non CPF Wage");


                            dbconn.ExecuteNonQuery(xSQL, false, param);
                        }
                    }

                    // The total line is written even when gTOT is 0, giving "0.0".
                    xSQL = "INSERT INTO PAYSLIP_CYB(USERID, PERIOD, EMP_NO, [DESC], CUR_AMT) VALUES(@USERID , @Period, @EMP_NO, ";
                    xSQL = xSQL + "@DESC , " + gTOT.ToString("##0.0") + ")";
                    xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>();
                    param.Add(dbconn.ParamSyntax + "USERID", "LEFT");
                    param.Add(dbconn.ParamSyntax + "Period", period.Value);
                    param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);
                    param.Add(dbconn.ParamSyntax + "DESC", "Total CPF Wage ( O + A )");

                    dbconn.ExecuteNonQuery(xSQL, false, param);

                    // PREPARE RHS
                    xSQL = "INSERT INTO PAYSLIP_CYB(USERID, PERIOD, EMP_NO, [DESC], CUR_AMT) SELECT @USERID, P_HTRX.PERIOD, P_HTRX.EMPCODE, @DESC, ABS(ISNULL(SUM(P_HTRX.AMT_EE), 0)) FROM " +
                            "P_HTRX P_HTRX WHERE P_HTRX.PERIOD = @Period " + GetCompanyQuery("P_HTRX", company) +
                            "AND " + cycle.cCycles + " AND P_HTRX.EMPCODE=@EMPCODE " +
                            "AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) AND P_HTRX.TRANSTYPE=@Ttype ";
                    // Totals ALLOW transactions with negative amounts (zero amounts in zero-pay
                    // mode) as an absolute value under "Total Deduction" in the right column.
                    if (reportUtil.PrintZeroPayEmployee)
                        xSQL = xSQL + "AND P_HTRX.AMT_EE=0 ";
                    else
                        xSQL = xSQL + "AND P_HTRX.AMT_EE < 0 ";

                    xSQL = xSQL + "GROUP BY P_HTRX.PERIOD, P_HTRX.EMPCODE ";
                    xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>();
                    param.Add(dbconn.ParamSyntax + "USERID", "RIGHT");
                    param.Add(dbconn.ParamSyntax + "Period", period.Value);
                    param.Add(dbconn.ParamSyntax + "EMPCODE", mEmployee.No);
                    param.Add(dbconn.ParamSyntax + "DESC", "Total Deduction");
                    param.Add(dbconn.ParamSyntax + "Ttype", "ALLOW");


                    dbconn.ExecuteNonQuery(xSQL, false, param);

                    // Lists SDF and FWL wage transactions separately in the right column, each
                    // labelled with its own pay code.
                    xSQL = "SELECT @USERID, P_HTRX.PERIOD, P_HTRX.EMPCODE, P_HTRX.PAYCODE, ABS(ISNULL(SUM(P_HTRX.AMT_EE), 0)) AS AMT_EE FROM " +
                           "P_HTRX P_HTRX WHERE P_HTRX.PERIOD = @Period " + GetCompanyQuery("P_HTRX", company) +
                           "AND " + cycle.cCycles + " AND P_HTRX.EMPCODE=@EMPCODE " +
                           "AND P_HTRX.TRANSTYPE=@Ttype " +
                           "AND P_HTRX.PAYCODE IN('SDF', 'FWL') AND (P_HTRX.TRIAL_RUN <> 'T' OR P_HTRX.TRIAL_RUN IS NULL) GROUP BY P_HTRX.PERIOD, P_HTRX.EMPCODE, P_HTRX.PAYCODE ";

                    xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>();
                    param.Add(dbconn.ParamSyntax + "USERID", "RIGHT");
                    param.Add(dbconn.ParamSyntax + "Period", period.Value);
                    param.Add(dbconn.ParamSyntax + "EMPCODE", mEmployee.No);
                    param.Add(dbconn.ParamSyntax + "Ttype", "WAGES");


                    dbconn.FillTable(xSQL, dbconn.dbTrans, dtSDFFWL, param);
                    if (xDS.Tables.Contains("dtSDFFWL")) xDS.Tables.Remove("dtSDFFWL");
                    xDS.Tables.Add(dtSDFFWL);
                    // Writes one right-column line per pay code found; if neither code appears,
                    // nothing is written.
                    foreach (DataRow DRow in xDS.Tables["dtSDFFWL"].Rows)
                    {
                        xSQL = "INSERT INTO PAYSLIP_CYB(USERID, PERIOD, EMP_NO, [DESC], CUR_AMT) VALUES(@USERID, @Period, @EMP_NO, @DESC, " + DRow["AMT_EE"].ToString() + ")";
                        xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                        param = new Dictionary<string, object>();
                        param.Add(dbconn.ParamSyntax + "USERID", "RIGHT");
                        param.Add(dbconn.ParamSyntax + "Period", period.Value);
                        param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);
                        param.Add(dbconn.ParamSyntax + "DESC", DRow["PAYCODE"].ToString().Trim());

                        dbconn.ExecuteNonQuery(xSQL, false, param);
                    }
                }

                // Runs in both modes. It lists the employee's BANKTRX payouts for the period and
                // cycles in TMP_BANK_RPT and records one payment mode; rows with an amount of 0 or
                // less are ignored.
                string cBank = string.Empty;
                xSQL = "SELECT DISTINCT B.BANK_AC_NO, B.BANK_ID, ISNULL(SUM(TRAN_AMT), 0) AS AMT " +
                       "FROM BANKTRX B " +
                       "WHERE B.PERIOD = @Period AND " + cycle.cCycles + " AND B.EMP_NO=@EMP_NO " +
                       "GROUP BY B.BANK_AC_NO, B.BANK_ID";

                xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>();
                param.Add(dbconn.ParamSyntax + "Period", period.Value);
                param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);

                dbconn.FillTable(xSQL, dbconn.dbTrans, dtEmpTrx, param);

                if (xDS.Tables.Contains("dtEmpTrx")) xDS.Tables.Remove("dtEmpTrx");
                xDS.Tables.Add(dtEmpTrx);

                // The payment mode keeps the strongest kind seen, ranking Bank over Cash over
                // Cheque, whatever the row order. For example, a CHEQ row and a CASH row give
                // "Cash"; adding any other bank ID gives "Bank".
                foreach (DataRow DRow in xDS.Tables["dtEmpTrx"].Rows)
                {
                    // Cheque and cash rows are stored with an empty account number and the literal
                    // type. VALUES without a column list relies on TMP_BANK_RPT's column order.
                    if (DRow["BANK_ID"].ToString().Trim() == "CHEQ" && Convert.ToDouble(DRow["AMT"]) > 0)
                    {
                        xSQL = "INSERT INTO TMP_BANK_RPT VALUES(@EMP_NO,@EMP_NAME,'',@TYPE,@AMT)";
                        xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                        param = new Dictionary<string, object>();
                        param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);
                        param.Add(dbconn.ParamSyntax + "EMP_NAME", mEmployee.EmpName);
                        param.Add(dbconn.ParamSyntax + "Type", "CHEQ");
                        param.Add(dbconn.ParamSyntax + "AMT", DRow["AMT"]);

                        dbconn.ExecuteNonQuery(xSQL, false, param);
                        if (cBank != "Bank" && cBank != "Cash")
                        {
                            cBank = "Cheque";
                        }
                    }

                    if (DRow["BANK_ID"].ToString().Trim() == "CASH" && Convert.ToDouble(DRow["AMT"]) > 0)
                    {
                        xSQL = "INSERT INTO TMP_BANK_RPT VALUES(@EMP_NO,@EMP_NAME,'',@TYPE,@AMT)";
                        xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                        param = new Dictionary<string, object>();
                        param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);
                        param.Add(dbconn.ParamSyntax + "EMP_NAME", mEmployee.EmpName);
                        param.Add(dbconn.ParamSyntax + "Type", "CASH");
                        param.Add(dbconn.ParamSyntax + "AMT", DRow["AMT"]);

                        dbconn.ExecuteNonQuery(xSQL, false, param);
                        if (cBank != "Bank")
                        {
                            cBank = "Cash";
                        }
                    }

                    // Any other bank ID is listed with its account number and bank ID and always
                    // sets the mode to "Bank".
                    if (DRow["BANK_ID"].ToString().Trim() != "CHEQ" && DRow["BANK_ID"].ToString().Trim() != "CASH" && Convert.ToDouble(DRow["AMT"]) > 0)
                    {
                        xSQL = "INSERT INTO TMP_BANK_RPT VALUES(@EMP_NO,@EMP_NAME,@BANK_AC_NO,@BANK_ID,@AMT)";
                        xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                        param = new Dictionary<string, object>();
                        param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);
                        param.Add(dbconn.ParamSyntax + "EMP_NAME", mEmployee.EmpName);
                        param.Add(dbconn.ParamSyntax + "BANK_AC_NO", DRow["BANK_AC_NO"].ToString().Trim());
                        param.Add(dbconn.ParamSyntax + "BANK_ID", DRow["BANK_ID"].ToString().Trim());
                        param.Add(dbconn.ParamSyntax + "AMT", DRow["AMT"]);

                        dbconn.ExecuteNonQuery(xSQL, false, param);
                        cBank = "Bank";
                    }
                }
                // With no positive payout there is no PAYSLIP_PAYMENTMODE row, so PAYMENT_MODE in
                // the report queries comes back NULL for that employee.
                if (cBank.Trim() != "")
                {
                    xSQL = "INSERT INTO PAYSLIP_PAYMENTMODE VALUES(@EMP_NO,@PaymentMode)";
                    xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                    param = new Dictionary<string, object>();
                    param.Add(dbconn.ParamSyntax + "EMP_NO", mEmployee.No);
                    param.Add(dbconn.ParamSyntax + "PaymentMode", cBank);

                    dbconn.ExecuteNonQuery(xSQL, false, param);
                }

            }//EmpRow

            // After all employees are padded, the same page size is chosen again and passed to
            // PayslipSetPagingRecords as NoOfRecords; in checking mode this step is skipped.
            if (!reportUtil.PrintChecking)
            {
                if (company.Name == "TORMENEX")
                {
                    if (reportUtil.PrintDotMatrix)
                        DetailRecordsPerPage = 10;
                    else
                        DetailRecordsPerPage = 15;
                }
                else
                    DetailRecordsPerPage = reportUtil != null && !string.IsNullOrEmpty(reportUtil.PrintSize) && reportUtil.PrintSize.Trim() == "4.0" ? 10 : 10;

                //PayslipSetPagingRecords
                param = new Dictionary<string, object>();
                param.Add(dbconn.ParamSyntax + "NoOfRecords", DetailRecordsPerPage);
                dbconn.ExecuteStoredProcedure("PayslipSetPagingRecords", param);
            }

            // Replaces allowance codes in DESC1 with their descriptions for the period year. Lines
            // whose DESC1 is not an ALLOW_CODE of that year keep their text.
            xSQL = "UPDATE PAYSLIP SET DESC1=ALLOWNCE.[DESC] FROM ALLOWNCE " +
                      "WHERE ALLOWNCE.ALLOW_CODE=PAYSLIP.DESC1 AND ALLOWNCE.[YEAR]=@Year";

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Year", period.Year);

            xSQL = xSQL.Replace("@", dbconn.ParamSyntax);
            dbconn.ExecuteNonQuery(xSQL, false, param);
            // Applies the same mapping to DESC2, except that in normal mode the special company
            // keeps the codes CDAC, MOSQ, EUCF and SINDA unchanged.
            if (!reportUtil.PrintChecking && company.Name == "TORMENEX")
            {
                xSQL = "UPDATE PAYSLIP SET DESC2=ALLOWNCE.[DESC] FROM ALLOWNCE " +
                       "WHERE ALLOWNCE.ALLOW_CODE=PAYSLIP.DESC2 AND ALLOWNCE.[YEAR]=@Year AND PAYSLIP.DESC2 NOT IN('CDAC','MOSQ','EUCF','SINDA')";
            }
            else
            {
                xSQL = "UPDATE PAYSLIP SET DESC2=ALLOWNCE.[DESC] FROM ALLOWNCE " +
                       "WHERE ALLOWNCE.ALLOW_CODE=PAYSLIP.DESC2 AND ALLOWNCE.[YEAR]=@Year";
            }

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Year", period.Year);

            xSQL = xSQL.Replace("@", dbconn.ParamSyntax);
            dbconn.ExecuteNonQuery(xSQL, false, param);

            // Sets AMT2 to 0 on lines that have a description but no right-side amount; fillers
            // have an empty DESC1 and keep NULL.
            xSQL = "UPDATE PAYSLIP SET AMT2=0 WHERE DESC1<>'' AND AMT2 IS NULL";
            dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);

            // Drops bank lines with an amount of exactly 0.
            xSQL = "DELETE FROM TMP_BANK_RPT WHERE AMOUNT=0;";
            dbconn.ExecuteNonQuery(xSQL, dbconn.dbTrans);

            // The payslip content itself lives in the database tables; the DataSet only carries
            // the intermediate tables described above.
            return xDS;
        }

        /// <summary>
        /// Reads the prepared PAYSLIP lines for printing, joined to EMPLOYEE and filtered by the
        /// same selection fragments as PrepareData. Organisational fields come from the employee's
        /// P_HTRX rows for the period when present, otherwise from the EMPLOYEE record. Address,
        /// remarks, logo, payment mode and bank columns come from subqueries. Rows are ordered by
        /// PAYSLIP ID, then TYPE1.
        /// </summary>
        public DataTable PaySlipReport(Company company, Cycle cycle, Period period, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            DataTable xDt = new DataTable();
            string cRealSQL = string.Empty;
            string cCycle = string.Empty;
            string cCycle2 = string.Empty;

            // An sCycle of "M" sets sCycle1 to 'M' and leaves sCycle2 empty; any other cycle sets
            // sCycle2 to 'E' and leaves sCycle1 empty. Each CASE below tries P_HTRX rows of
            // sCycle1, then sCycle2, then any cycle other than 'E' and 'M', and only then the
            // EMPLOYEE column. So for cycle "M", the company comes from an 'M' transaction when
            // one exists.
            if (!string.IsNullOrEmpty(cycle.sCycle) && cycle.sCycle.Trim().ToUpper() == "M")
                cCycle = "M";
            else
                cCycle2 = "E";

            // printEmpRate decides whether RATE1 and RATE2 come from PAYSLIP or are replaced by
            // the text '0.00'.
            if (reportUtil.printEmpRate)
            {
                // ADDR1 and ADDR2 come from the newest type '6' address by ADDRESSID. ADDR3 joins
                // Address3 and Postal with a space only when Address3 is non-empty, so Address3
                // "A" with Postal "B" gives "A B", and an empty Address3 gives just "B". REMARKS
                // comes from the EMP_PROS row with the latest PAY_EFFECTIVE_DATE not after
                // xPeriod.
                cRealSQL = "SELECT P.EMP_NO, EMPLOYEE.EMP_NAME AS N_EMP_NAME, EMPLOYEE.SUPERVISOR_CODE, EMPLOYEE.SECTION_CODE, EMPLOYEE.BRANCH_CODE, " +
                        "EMPLOYEE.DIVISION_CODE, EMPLOYEE.OCCUPATION_CODE, (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='OCU' AND C.CODE=EMPLOYEE.OCCUPATION_CODE) AS OCU_DESC, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E')) " +
                        "ELSE EMPLOYEE.COMPANYCODE END COMPANYCODE, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT COMPANYNAME FROM Companies WHERE COMPANYCODE IN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT COMPANYNAME FROM Companies WHERE COMPANYCODE IN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT COMPANYNAME FROM Companies WHERE COMPANYCODE IN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E'))) " +
                        "ELSE (SELECT COMPANYNAME FROM Companies WHERE COMPANYCODE=EMPLOYEE.COMPANYCODE) END COMPANY_NAME, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E')) " +
                        "ELSE EMPLOYEE.DEPARTMENT_CODE END DEPARTMENT_CODE, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='DEP' AND C.CODE IN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='DEP' AND C.CODE IN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='DEP' AND C.CODE IN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E'))) " +
                        "ELSE (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='DEP' AND C.CODE=EMPLOYEE.DEPARTMENT_CODE) END DEPT_DESC, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT TOP 1 COSTCENTER FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT TOP 1 COSTCENTER FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT TOP 1 COSTCENTER FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E')) " +
                        "ELSE EMPLOYEE.COST_CENTRE_CODE END COST_CENTRE_CODE, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E')) " +
                        "ELSE EMPLOYEE.CATEGORY_CODE END CATEGORY_CODE, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='CAT' AND C.CODE IN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='CAT' AND C.CODE IN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='CAT' AND C.CODE IN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E'))) " +
                        "ELSE (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='CAT' AND C.CODE=EMPLOYEE.CATEGORY_CODE) END CAT_DESC, " +
                        "(SELECT DISTINCT TOP 1 V.NEW_SALARY FROM EMPSERV V WHERE V.EMP_NO=EMPLOYEE.EMP_NO) AS NEW_SALARY, P.PERIOD, P.HOURS, P.DAYS, " +
                        "P.DESC1, P.RATE1, P.AMT1, P.HOURS2, P.DAYS2, P.DESC2, P.RATE2, P.AMT2, " +
                        "(SELECT TOP 1 Address1 FROM Addresses WHERE AddressType='6' AND EMP_NO=P.EMP_NO ORDER BY ADDRESSID DESC) AS ADDR1,  " +
                        "(SELECT TOP 1 Address2 FROM Addresses WHERE AddressType='6' AND EMP_NO=P.EMP_NO ORDER BY ADDRESSID DESC) AS ADDR2,  " +
                        "(SELECT TOP 1 (CASE WHEN ISNULL(Address3, '') = '' THEN '' ELSE LTRIM(RTRIM(Address3)) + ' ' END) + " +
                        "(CASE WHEN ISNULL(Postal, '') = '' THEN '' ELSE LTRIM(RTRIM(Postal)) END) FROM Addresses WHERE AddressType='6' " +
                        "AND EMP_NO=P.EMP_NO ORDER BY ADDRESSID DESC) AS ADDR3, " +
                        "(SELECT TOP 1 X.REMARKS FROM EMP_PROS X WHERE X.PAY_EFFECTIVE_DATE <= @xPeriod AND X.EMP_NO=P.EMP_NO " +
                        "ORDER BY X.PAY_EFFECTIVE_DATE DESC) REMARKS, P.ITEMTYPE1, P.ITEMTYPE2, EMPLOYEE.MESSAGE1, EMPLOYEE.MESSAGE2, P.PAGE, P.LASTPAGE, P.CYCLE, " +
                        "(SELECT Photograph FROM Companies WHERE CompanyCode=(SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=P.PERIOD AND EMPCODE=P.EMP_NO)) AS LOGO, " +
                        "(SELECT PAYMENT_MODE FROM PAYSLIP_PAYMENTMODE WHERE EMP_NO=P.EMP_NO) AS PAYMENT_MODE " + SQLDM(company) + ", P.TYPE1, P.TYPE2, P.FACTOR_UNIT " +
                        "FROM PAYSLIP P INNER JOIN EMPLOYEE ON P.EMP_NO=EMPLOYEE.EMP_NO " +
                        "WHERE EMPLOYEE.EMP_NO <> '' " +
                        sSQL(reportUtil) + query.XQuery + query.UQuery + GetWQuery(query) +
                        "ORDER BY  P.[ID], P.TYPE1; ";
            }
            else
            {
                // Rates are hidden in this branch: RATE1 and RATE2 are the constant text '0.00'.
                cRealSQL = "SELECT P.EMP_NO, EMPLOYEE.EMP_NAME AS N_EMP_NAME, EMPLOYEE.SUPERVISOR_CODE, EMPLOYEE.SECTION_CODE, EMPLOYEE.BRANCH_CODE, " +
                        "EMPLOYEE.DIVISION_CODE, EMPLOYEE.OCCUPATION_CODE, (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='OCU' AND C.CODE=EMPLOYEE.OCCUPATION_CODE) AS OCU_DESC, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E')) " +
                        "ELSE EMPLOYEE.COMPANYCODE END COMPANYCODE, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT COMPANYNAME FROM Companies WHERE COMPANYCODE IN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT COMPANYNAME FROM Companies WHERE COMPANYCODE IN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT COMPANYNAME FROM Companies WHERE COMPANYCODE IN (SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E'))) " +
                        "ELSE (SELECT COMPANYNAME FROM Companies WHERE COMPANYCODE=EMPLOYEE.COMPANYCODE) END COMPANY_NAME, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E')) " +
                        "ELSE EMPLOYEE.DEPARTMENT_CODE END DEPARTMENT_CODE, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='DEP' AND C.CODE IN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='DEP' AND C.CODE IN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='DEP' AND C.CODE IN (SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E'))) " +
                        "ELSE (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='DEP' AND C.CODE=EMPLOYEE.DEPARTMENT_CODE) END DEPT_DESC, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT TOP 1 COSTCENTER FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT TOP 1 COSTCENTER FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT TOP 1 COSTCENTER FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E')) " +
                        "ELSE EMPLOYEE.COST_CENTRE_CODE END COST_CENTRE_CODE, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E')) " +
                        "ELSE EMPLOYEE.CATEGORY_CODE END CATEGORY_CODE, " +
                        "CASE WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle1) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='CAT' AND C.CODE IN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle1)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE=@sCycle2) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='CAT' AND C.CODE IN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE=@sCycle2)) " +
                        "WHEN (SELECT COUNT(*) FROM P_HTRX WHERE P_HTRX.PERIOD = @Period " +
                        " AND P_HTRX.EMPCODE=EMPLOYEE.EMP_NO AND P_HTRX.CYCLE NOT IN ('E', 'M')) > 0 " +
                        "THEN (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='CAT' AND C.CODE IN (SELECT TOP 1 CATEGORY FROM P_HTRX WHERE PERIOD=@Period " +
                        " AND EMPCODE=P.EMP_NO AND CYCLE NOT IN ('M', 'E'))) " +
                        "ELSE (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='CAT' AND C.CODE=EMPLOYEE.CATEGORY_CODE) END CAT_DESC, " +
                        "(SELECT DISTINCT TOP 1 V.NEW_SALARY FROM EMPSERV V WHERE V.EMP_NO=EMPLOYEE.EMP_NO) AS NEW_SALARY, P.PERIOD, P.HOURS, P.DAYS, " +
                        "P.DESC1, '0.00' RATE1, P.AMT1, P.HOURS2, P.DAYS2, P.DESC2, '0.00' RATE2, P.AMT2, " +
                        "(SELECT TOP 1 Address1 FROM Addresses WHERE AddressType='6' AND EMP_NO=P.EMP_NO ORDER BY ADDRESSID DESC) AS ADDR1,  " +
                        "(SELECT TOP 1 Address2 FROM Addresses WHERE AddressType='6' AND EMP_NO=P.EMP_NO ORDER BY ADDRESSID DESC) AS ADDR2,  " +
                        "(SELECT TOP 1 (CASE WHEN ISNULL(Address3, '') = '' THEN '' ELSE LTRIM(RTRIM(Address3)) + ' ' END) + " +
                        "(CASE WHEN ISNULL(Postal, '') = '' THEN '' ELSE LTRIM(RTRIM(Postal)) END) FROM Addresses WHERE AddressType='6' " +
                        "AND EMP_NO=P.EMP_NO ORDER BY ADDRESSID DESC) AS ADDR3, " +
                        "(SELECT TOP 1 X.REMARKS FROM EMP_PROS X WHERE X.PAY_EFFECTIVE_DATE <= @xPeriod AND X.EMP_NO=P.EMP_NO " +
                        "ORDER BY X.PAY_EFFECTIVE_DATE DESC) REMARKS, P.ITEMTYPE1, P.ITEMTYPE2, EMPLOYEE.MESSAGE1, EMPLOYEE.MESSAGE2, P.PAGE, P.LASTPAGE, P.CYCLE, " +
                        "(SELECT Photograph FROM Companies WHERE CompanyCode=(SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=P.PERIOD AND EMPCODE=P.EMP_NO)) AS LOGO, " +
                        "(SELECT PAYMENT_MODE FROM PAYSLIP_PAYMENTMODE WHERE EMP_NO=P.EMP_NO) AS PAYMENT_MODE " + SQLDM(company) + ", P.TYPE1, P.TYPE2, P.FACTOR_UNIT " +
                        "FROM PAYSLIP P INNER JOIN EMPLOYEE ON P.EMP_NO=EMPLOYEE.EMP_NO " +
                        "WHERE EMPLOYEE.EMP_NO <> '' " +
                        sSQL(reportUtil) + query.XQuery + query.UQuery + GetWQuery(query) +
                        "ORDER BY  P.[ID], P.TYPE1; ";
            }

            // One placeholder replacement covers every @Period, @sCycle1, @sCycle2 and @xPeriod
            // occurrence in the long text.
            cRealSQL = cRealSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Period", period.Value);
            param.Add(dbconn.ParamSyntax + "sCycle1", cCycle);
            param.Add(dbconn.ParamSyntax + "sCycle2", cCycle2);
            param.Add(dbconn.ParamSyntax + "xPeriod", period.XPeriod);

            try
            {
                dbconn.FillTable(cRealSQL, dbconn.dbTrans, xDt, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xDt;
        }

        /// <summary>
        /// Reads one employee's prepared PAYSLIP lines for a single-employee document. The inner
        /// join to EMP_PROS keeps only the career in effect at xPeriod, so an employee with no
        /// EMP_PROS row on or before that date returns no rows. Company, department and logo come
        /// from the first P_HTRX row of the period. Unlike ADDR1 and ADDR2, ADDR3 also requires
        /// ISDEFAULT 'T'.
        /// </summary>
        public DataTable PaySlipReport_PDF(Company company, Cycle cycle, Period period, ReportUtility reportUtil, Query query, Employee employee, DbConnect dbconn)
        {
            DataTable xDt = new DataTable();
            string cRealSQL = string.Empty;
            // ORDER BY begins with reportUtil.OrderBy, which sSQL, called earlier in this same
            // expression, has already turned into a column list ending in ", ". An empty OrderBy
            // leaves just "P.[ID], P.TYPE1". A code sSQL does not know stays as written, so it
            // must itself be a column list ending in a comma.
            cRealSQL = "SELECT (SELECT CompanyName FROM Companies WHERE CompanyCode=(SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=P.PERIOD AND EMPCODE=P.EMP_NO)) AS COMPANY_NAME, P.EMP_NO, " +
                        "EMPLOYEE.EMP_NAME AS N_EMP_NAME, EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.COST_CENTRE_CODE, EMPLOYEE.SUPERVISOR_CODE, EMPLOYEE.CATEGORY_CODE, " +
                        "(SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=P.PERIOD AND EMPCODE=P.EMP_NO) AS COMPANYCODE, EMPLOYEE.SECTION_CODE, EMPLOYEE.BRANCH_CODE, EMPLOYEE.DIVISION_CODE, " +
                        "EMPLOYEE.OCCUPATION_CODE, (SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='CAT' AND C.CODE=EMPLOYEE.CATEGORY_CODE) AS CAT_DESC, " +
                        "(SELECT C.[DESC] FROM CODE C WHERE C.CATEGORY='OCU' AND C.CODE=EMPLOYEE.OCCUPATION_CODE) AS OCU_DESC, (SELECT C.[DESC] FROM " +
                        "CODE C WHERE C.CATEGORY='DEP' AND C.CODE=(SELECT TOP 1 DEPARTMENT FROM P_HTRX WHERE PERIOD=P.PERIOD AND EMPCODE=P.EMP_NO)) AS DEPT_DESC, (SELECT DISTINCT TOP 1 V.NEW_SALARY " +
                        "FROM EMPSERV V WHERE V.EMP_NO=EMPLOYEE.EMP_NO) AS NEW_SALARY, P.PERIOD, P.HOURS, P.DAYS, P.DESC1, P.RATE1, P.AMT1, " +
                        "P.HOURS2, P.DAYS2, P.DESC2, P.RATE2, P.AMT2, (SELECT TOP 1 Address1 FROM Addresses WHERE AddressType='6' AND EMP_NO=P.EMP_NO ORDER " +
                        "BY ADDRESSID DESC) AS ADDR1, (SELECT TOP 1 Address2 FROM Addresses WHERE AddressType='6' AND EMP_NO=P.EMP_NO ORDER BY ADDRESSID DESC) " +
                        "AS ADDR2, (SELECT TOP 1 (CASE WHEN ISNULL(Address3, '') = '' THEN '' ELSE LTRIM(RTRIM(Address3)) + ' ' END) + " +
                        "(CASE WHEN ISNULL(Postal, '') = '' THEN '' ELSE LTRIM(RTRIM(Postal)) END) FROM Addresses WHERE ISDEFAULT = 'T' AND AddressType='6' AND EMP_NO=P.EMP_NO " +
                        "ORDER BY ADDRESSID DESC) AS ADDR3, R.REMARKS, P.ITEMTYPE1, P.ITEMTYPE2, EMPLOYEE.MESSAGE1, EMPLOYEE.MESSAGE2, P.PAGE, P.LASTPAGE, P.CYCLE, " +
                        "(SELECT Photograph FROM Companies WHERE CompanyCode=(SELECT TOP 1 COMPANY FROM P_HTRX WHERE PERIOD=P.PERIOD AND EMPCODE=P.EMP_NO)) AS LOGO, " +
                        "(SELECT PAYMENT_MODE FROM PAYSLIP_PAYMENTMODE WHERE EMP_NO=P.EMP_NO) AS PAYMENT_MODE " + SQLDM(company) + " , P.TYPE1, P.TYPE2, P.FACTOR_UNIT " +
                        "FROM PAYSLIP P INNER JOIN EMPLOYEE EMPLOYEE ON P.EMP_NO=EMPLOYEE.EMP_NO INNER JOIN EMP_PROS R ON P.EMP_NO=R.EMP_NO WHERE " +
                        "R.CAREERID = (SELECT TOP 1 X.CAREERID FROM EMP_PROS X WHERE X.PAY_EFFECTIVE_DATE <= @xPeriod AND X.EMP_NO=P.EMP_NO ORDER BY X.PAY_EFFECTIVE_DATE DESC) " + sSQL(reportUtil) + " AND P.EMP_NO=@EMP_NO " +
                        query.XQuery + query.UQuery + GetWQuery(query) + " ORDER BY " + reportUtil.OrderBy + "P.[ID], P.TYPE1";

            cRealSQL = cRealSQL.Replace("@", dbconn.ParamSyntax);

            // Only xPeriod and EMP_NO are bound; the other lookups correlate on P.PERIOD instead
            // of a period parameter.
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "xPeriod", period.XPeriod);
            param.Add(dbconn.ParamSyntax + "EMP_NO", employee.No);

            
            try
            {
                dbconn.FillTable(cRealSQL, dbconn.dbTrans, xDt, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xDt;
        }

        /// <summary>
        /// Returns the left-column lines of the checking summary built by PrepareData, ordered by
        /// employee and then by insertion ID.
        /// </summary>
        public DataTable PaySlipCheckSumm(string Type,DbConnect dbconn)
        {
            DataTable xDt = new DataTable();
            try
            {
                dbconn.FillTable("SELECT * FROM PAYSLIP_CYB WHERE USERID='LEFT' ORDER BY EMP_NO, [ID]",dbconn.dbTrans, xDt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xDt;
        }

        /// <summary>
        /// Returns every TMP_BANK_RPT line written by the last PrepareData run.
        /// </summary>
        public DataTable GetAllFromTMP_Bank_RPT(DbConnect dbconn)
        {
            DataTable xDt = new DataTable();
            try
            {
                dbconn.FillTable("SELECT * FROM TMP_BANK_RPT",dbconn.dbTrans, xDt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xDt;
        }

        /// <summary>
        /// Passes PrintBankPayAmt to SP_GET_PAYSLIP_BANK_SPLIT as 'T' or 'F' and returns the rows
        /// the procedure fills.
        /// </summary>
        public DataTable GET_PAYSLIP_BANK_SPLIT(ReportUtility reportUtil, DbConnect dbconn)
        {
            DataTable xDt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "SHOW_BANK", reportUtil.PrintBankPayAmt ? "T" : "F");

            try
            {
                bool xResult = dbconn.ExecuteStoredProcedure("SP_GET_PAYSLIP_BANK_SPLIT", xDt, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xDt;
        }

        /// <summary>
        /// Field is appended as the second sort key after EMP_NO; for example, "ODR" gives "ORDER
        /// BY EMP_NO, ODR". It is raw SQL text, so it must be a column name or list.
        /// </summary>
        public DataTable GETPaySlipCYBReport(string Field, DbConnect dbconn)
        {
            DataTable xDt = new DataTable();
            try
            {
                dbconn.FillTable("SELECT * FROM PAYSLIP_CYB ORDER BY EMP_NO, " + Field, dbconn.dbTrans, xDt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xDt;
        }

        /// <summary>
        /// ODR sorts each employee's lines as S, B, M, F, the values 1 to 4 that PrepareData
        /// assigns.
        /// </summary>
        public DataTable GETPaySlipCGCReport(DbConnect dbconn)
        {
            DataTable xDt = new DataTable();
            try
            {
                dbconn.FillTable("SELECT * FROM PAYSLIP_CYCLEGROSSCPF ORDER BY EMP_NO, [ODR]", dbconn.dbTrans, xDt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xDt;
        }

        /// <summary>
        /// Lists, once each and in EMP_NO order, every employee with at least one PAYSLIP line
        /// whose USERID is 'USER'.
        /// </summary>
        public DataTable GET_DistinctEMP(DbConnect dbconn)
        {
            DataTable xDt = new DataTable();
            try
            {
                dbconn.FillTable("SELECT DISTINCT EMP_NO FROM PAYSLIP WHERE USERID='USER' ORDER BY EMP_NO", dbconn.dbTrans, xDt);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xDt;
        }

        #region Query
        /// <summary>
        /// Builds the extra columns appended after PAYMENT_MODE in the report queries; the text
        /// starts with a comma. BANK_AC_NO is the account of the employee's largest non-cash,
        /// non-cheque BANKTRX payout in the period. BANK_NUM joins BANK_ID and BANK_BRANCH from
        /// EMP_BNK for that bank, taking the highest PERCENT_. The remaining BANK_* columns are
        /// empty text. The MVC columns are added when company.Code equals the special name, whereas
        /// PrepareData tests company.Name.
        /// </summary>
        private string SQLDM(Company company)
        {
            string sSQL = string.Empty;
            try
            {
                if (company.Code == "TORMENEX")
                {
                    sSQL = ", (SELECT TOP 1 BANK_AC_NO FROM BANKTRX WHERE BANK_AC_NO NOT IN('CASH', 'CHEQ') AND BANKTRX.PERIOD=P.PERIOD AND EMP_NO=P.EMP_NO ORDER BY TRAN_AMT DESC) AS BANK_AC_NO " +
                            ", (SELECT TOP 1 (BANK_ID + BANK_BRANCH) BANK FROM EMP_BNK WHERE EMP_NO=P.EMP_NO AND BANK_ID NOT IN ('CASH', 'CHEQ') AND BANK_ID IN " +
                            "(SELECT TOP 1 BANK_ID FROM BANKTRX WHERE BANK_AC_NO NOT IN('CASH', 'CHEQ') AND BANKTRX.PERIOD=P.PERIOD AND EMP_NO=P.EMP_NO ORDER BY TRAN_AMT DESC) ORDER BY PERCENT_ DESC) BANK_NUM, " +
                            "'' BANK_AMT1, " +
                            "'' BANK_AC_NO2, " +
                            "'' BANK_NUM2, " +
                            "'' BANK_AMT2, " +
                            "'' BANK_AC_NO3, " +
                            "'' BANK_NUM3, " +
                            "'' BANK_AMT3 ";
                    // Reads back the two texts that PrepareData stored in PAYSLIPDM_MVC.
                    sSQL = sSQL + ", (SELECT TOP 1 [DESC] FROM PAYSLIPDM_MVC WHERE EMP_NO=P.EMP_NO) AS MVC_DESC " +
                            ", (SELECT TOP 1 [DESC0] FROM PAYSLIPDM_MVC WHERE EMP_NO=P.EMP_NO) AS MTHBASIC_DESC ";
                }
                else
                {
                    sSQL = ", (SELECT TOP 1 BANK_AC_NO FROM BANKTRX WHERE BANK_AC_NO NOT IN('CASH', 'CHEQ') AND BANKTRX.PERIOD=P.PERIOD AND EMP_NO=P.EMP_NO ORDER BY TRAN_AMT DESC) AS BANK_AC_NO " +
                            ", (SELECT TOP 1 (BANK_ID + BANK_BRANCH) BANK FROM EMP_BNK WHERE EMP_NO=P.EMP_NO AND BANK_ID NOT IN ('CASH', 'CHEQ') AND BANK_ID IN " +
                            "(SELECT TOP 1 BANK_ID FROM BANKTRX WHERE BANK_AC_NO NOT IN('CASH', 'CHEQ') AND BANKTRX.PERIOD=P.PERIOD AND EMP_NO=P.EMP_NO ORDER BY TRAN_AMT DESC) ORDER BY PERCENT_ DESC) BANK_NUM, " +
                            "'' BANK_AMT1, " +
                            "'' BANK_AC_NO2, " +
                            "'' BANK_NUM2, " +
                            "'' BANK_AMT2, " +
                            "'' BANK_AC_NO3, " +
                            "'' BANK_NUM3, " +
                            "'' BANK_AMT3 ";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return sSQL;
        }
        /// <summary>
        /// Returns the employee filter "AND EMPLOYEE.EMP_NO IN(FromToQuery) ", so FromToQuery must
        /// be a list or subquery valid inside IN. As a side effect, it maps reportUtil.OrderBy
        /// codes to column lists ending in ", "; for example, "DCE" becomes
        /// "EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.CATEGORY_CODE, P.EMP_NO, ". An unknown code stays as
        /// it was.
        /// </summary>
        private string sSQL(ReportUtility reportUtil)
        {
            string xSQL = string.Empty;
            try
            {                                
                xSQL = "AND EMPLOYEE.EMP_NO IN(" + reportUtil.FromToQuery + ") ";
                switch (reportUtil.OrderBy.Trim())
                {
                    case "EMP_NO":
                        reportUtil.OrderBy = "P.EMP_NO, ";
                        break;
                    case "EMP_NAME":
                        reportUtil.OrderBy = "EMPLOYEE.EMP_NAME, ";
                        break;
                    case "DEP_CODE":
                        reportUtil.OrderBy = "EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.EMP_NAME, ";
                        break;
                    case "COSTCENTER_CODE":
                        reportUtil.OrderBy = "EMPLOYEE.COST_CENTRE_CODE, EMPLOYEE.EMP_NAME, ";
                        break;
                    case "CATEGORY_CODE":
                        reportUtil.OrderBy = "EMPLOYEE.CATEGORY_CODE, EMPLOYEE.EMP_NAME, ";
                        break;
                    case "DCE":
                        reportUtil.OrderBy = "EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.CATEGORY_CODE, P.EMP_NO, ";
                        break;
                    case "CDE":
                        reportUtil.OrderBy = "EMPLOYEE.COMPANYCODE, EMPLOYEE.DEPARTMENT_CODE, P.EMP_NO, ";
                        break;
                    case "DSB":
                        reportUtil.OrderBy = "EMPLOYEE.DEPARTMENT_CODE, EMPLOYEE.SECTION_CODE, EMPLOYEE.BRANCH_CODE, P.EMP_NO, ";
                        break;
                    case "DE":
                        reportUtil.OrderBy = "EMPLOYEE.DEPARTMENT_CODE, P.EMP_NO, ";
                        break;
                    case "DIV_CODE":
                        reportUtil.OrderBy = "EMPLOYEE.DIVISION_CODE, P.EMP_NO, ";
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
            return xSQL;
        }
        /// <summary>
        /// Returns a wage-hiding fragment. "Y" adds EMPLOYEE.EMP_NO IS NULL, which no row of an
        /// inner join on EMP_NO can satisfy, so the result is empty. "Q" keeps only employees for
        /// whom EMPLOYEE.EMP_NO &lt;&gt; '' combined with WQuery is false; for example, WQuery "
        /// AND X" excludes rows where X holds. Any other value adds nothing.
        /// </summary>
        private string GetWQuery(Query query)
        {
            string xWQuery = string.Empty;
            try
            {
                if (query.WageQuery == "Y")
                    xWQuery = " AND EMPLOYEE.EMP_NO IS NULL ";
                else if (query.WageQuery == "Q")
                    xWQuery = " AND NOT (EMPLOYEE.EMP_NO <> '' " + query.WQuery + ") ";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xWQuery;
        }
        /// <summary>
        /// Returns "AND alias.COMPANY='CODE' " with the code upper-cased, or an empty string when
        /// the code is "ALL" in any case or blank. For alias "P_HTRX" and code "ab" it gives "AND
        /// P_HTRX.COMPANY='AB' ", and the trailing space lets callers append the next AND directly.
        /// An empty alias drops the prefix.
        /// </summary>
        private string GetCompanyQuery(string tableAlias, Company company)
        {
            string xQuery = string.Empty;
            try
            {
                if (company.Code.ToUpper() == "ALL" || company.Code.Trim() == "")
                    xQuery = "";
                else
                    xQuery = "AND " + (tableAlias.Trim() == "" ? "" : tableAlias.Trim() + ".") + "COMPANY='" + company.Code.ToUpper() + "' ";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xQuery;
        }
        /// <summary>
        /// Lists months 1 to LPeriodMonth of LPeriodYear as quoted, zero-padded codes joined by
        /// commas, for use inside IN(...). For year text Y and month "3" it yields
        /// 'Y01','Y02','Y03'; month "0" gives an empty string.
        /// </summary>
        private string GetPeriodList(string LPeriodYear, string LPeriodMonth)
        {
            string xPeriodList = string.Empty;
            try
            {
                // j runs from 0 to month - 1, and j + 1 is written with a leading zero when below
                // 10. The month text must parse as a number, or Convert.ToInt16 throws.
                for (int i = Convert.ToInt16(LPeriodMonth), j = 0; j < i; j++)
                {
                    xPeriodList = xPeriodList + "'" + LPeriodYear + (j + 1 < 10 ? "0" + (j + 1).ToString() : (j + 1).ToString()) + "',";
                }
                // Cuts the trailing comma left by the loop.
                if (xPeriodList.Length > 0) { xPeriodList = xPeriodList.Substring(0, xPeriodList.Length - 1); }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xPeriodList;
        }
        #endregion

        /// <summary>
        /// Returns a new table with dt's columns whose rows follow the order of lst: all rows
        /// matching the first code, then the second, and so on, each group kept in its original
        /// order. Rows whose key is blank or not in lst are left out, so for lst A, B and rows B,
        /// C, A the result is A, B.
        /// </summary>
        private DataTable SwapRows(DataTable dt, List<string> lst, string sColumnKey)
        {
            DataTable dt2;
            try
            {
                // Clone copies only the columns, so matching rows are added one by one with
                // ImportRow, which keeps their values and row state.
                dt2 = dt.Clone();
                for (int p = 0; p < lst.Count; p++)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        string xPAYCODE = (dt.Rows[i][sColumnKey] != null && !string.IsNullOrEmpty(dt.Rows[i][sColumnKey].ToString())) ? dt.Rows[i][sColumnKey].ToString().Trim() : string.Empty;
                        if (!string.IsNullOrEmpty(xPAYCODE) && lst[p].Trim() == xPAYCODE)
                        {
                            dt2.ImportRow(dt.Rows[i]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt2;
        }

        /// <summary>
        /// Returns the year of the leave anniversary period as text. With Apply false, it reads
        /// year and month from sLockingPeriod, which must be at least six characters in
        /// year-then-two-digit-month form. With Apply true, it uses dtNow and moves one month on
        /// when dtNow is in the hire month and its day text compares after the hire day. The year
        /// steps back by one when it differs from the hire year and the hire month comes later in
        /// the year.
        /// </summary>
        private string Anniversary(DateTime dtHired_Date, string sLockingPeriod, DateTime dtNow, bool Apply)
        {
            try
            {
                string hireY = dtHired_Date.Year.ToString();
                string hireM = dtHired_Date.Month.ToString();
                string hireD = dtHired_Date.Day.ToString();

                string atY;
                string atM;
                string atD;
                atD = null;

                if (Apply == true)
                {
                    atY = dtNow.Year.ToString();
                    atM = dtNow.Month.ToString();
                    atD = dtNow.Day.ToString();
                    if (string.Compare(atD, hireD) > 0 && atM == hireM)
                    {
                        dtNow = dtNow.AddMonths(1);
                        atY = dtNow.Year.ToString();
                        atM = dtNow.Month.ToString();
                    }
                }
                else
                {
                    atM = sLockingPeriod.Substring(4, 2);
                    atY = sLockingPeriod.Substring(0, 4);
                }

                // For hire month 7 and a locking period of month 03 in a later year Y, the
                // anniversary has not yet come round, so Y - 1 is returned; with hire month 2 the
                // result stays Y. Within the hire year itself there is no step back.
                if (hireY != atY)
                {
                    if (Convert.ToInt32(hireM) > Convert.ToInt32(atM))
                    {
                        atY = (Convert.ToInt32(atY) - 1).ToString();
                    }
                }

                return atY;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns one leave figure for an employee, chosen by doType and rounded to 2 places. It
        /// finds the leave set covering the first day of the period and works out the leave year
        /// and the month number within it, switching to an anniversary basis for prorate methods A,
        /// Z and B. It then reads that month's EMP_LVTX row and picks the matching field; a missing
        /// EMP_LVTX row gives 0. A period with no covering LEAVESET row makes Rows[0] throw.
        /// </summary>
        private double getLeaveInfo(DataSet ds, Period period, string cEmpCode, string cLeaveCode, string doType, DateTime cHiredDate, DbConnect dbconn)
        {
            string xSQL;
            string xEmpLV, xEmpLVMonth, xEmpLVYear, xAnniversay, xProrateMethod;
            double cTXTOTAL, cTXENTITLE, cTXTAKE, cTXBALANCE;
            double dReturn = 0;
            DateTime xStart;
            DataTable dtLeaveSet = new DataTable("dtLeaveSet");
            DataTable dtEmpLVTX = new DataTable("dtEmpLVTX");
            try
            {
                //1) Get the Leave Period Year (cEmpLv).
                xSQL = "SELECT PERIOD, START_DATE, PRORATE_METHOD FROM LEAVESET WHERE @Period BETWEEN START_DATE AND END_DATE";

                xSQL = xSQL.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object>();
                // The date is built as year-month-01 from the period's text fields, so its exact
                // form depends on how Period holds the month.
                param.Add(dbconn.ParamSyntax + "Period", period.Year + "-" + period.Month + "-01");


                dbconn.FillTable(xSQL, dbconn.dbTrans, dtLeaveSet, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }

                if (ds.Tables.Contains("dtLeaveSet")) ds.Tables.Remove("dtLeaveSet");
                ds.Tables.Add(dtLeaveSet);

                // Only the first returned row is read; its PERIOD is the default leave year and
                // its START_DATE gives the default start year and month.
                xEmpLV = ds.Tables["dtLeaveSet"].Rows[0]["PERIOD"].ToString().Trim();
                xStart = Convert.ToDateTime(ds.Tables["dtLeaveSet"].Rows[0]["START_DATE"].ToString().Trim());
                xProrateMethod = ds.Tables["dtLeaveSet"].Rows[0]["PRORATE_METHOD"].ToString().Trim();
                xEmpLVYear = xStart.Year.ToString();
                xEmpLVMonth = xStart.Month.ToString();

                // For prorate methods A, Z and B, the leave year starts in the hire month, and its
                // year comes from Anniversary, with period.Value as the locking period.
                if ((xProrateMethod == "A" || xProrateMethod == "Z" || xProrateMethod == "B"))
                {
                    xEmpLVMonth = cHiredDate.Month.ToString();
                    xEmpLV = Anniversary(cHiredDate, period.Value, DateTime.Now, false);
                    xEmpLVYear = xEmpLV;
                    xAnniversay = xEmpLV;
                }
                // Month index within the leave year, counting the start month as 1. A leave year
                // starting in month 11 of year Y with a period in month 2 of Y+1 gives (Y+1)*12+2
                // - (Y*12+11) + 1 = 4, written as "04"; values above 9 are written without
                // padding.
                int iMonths = Convert.ToInt16(period.Year) * 12 + Convert.ToInt16(period.Month) - (Convert.ToInt16(xEmpLVYear) * 12 + Convert.ToInt16(xEmpLVMonth)) + 1;
                if (iMonths > 9)
                {
                    xEmpLVMonth = iMonths.ToString().Trim();
                }
                else
                {
                    xEmpLVMonth = "0" + iMonths.ToString().Trim();
                }
                // doType "Y" always reads the month-12 row, the last month of the leave year.
                if (doType == "Y") xEmpLVMonth = "12";

                // The YEAR column is matched against the same value as FIN_PERIOD.
                xAnniversay = xEmpLV;
                xSQL = "SELECT TXTOTAL, TXENTITLE, TXTAKE, TXBALANCE FROM EMP_LVTX WHERE " +
                       "FIN_PERIOD='" + xEmpLV + "' AND EMPCODE='" + cEmpCode + "' AND LEAVE_CODE='" + cLeaveCode + "' AND [YEAR]='" + xAnniversay + "' AND [MONTH]='" + xEmpLVMonth + "'";

                dbconn.FillTable(xSQL, dbconn.dbTrans, dtEmpLVTX, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) { throw new Exception(dbconn.ErrMsg.Trim()); }
                if (ds.Tables.Contains("dtEmpLVTX")) ds.Tables.Remove("dtEmpLVTX");
                ds.Tables.Add(dtEmpLVTX);

                if (ds.Tables["dtEmpLVTX"].Rows.Count > 0)
                {
                    cTXTOTAL = Convert.ToDouble(string.IsNullOrEmpty(ds.Tables["dtEmpLVTX"].Rows[0]["TXTOTAL"].ToString().Trim()) ? "0" : ds.Tables["dtEmpLVTX"].Rows[0]["TXTOTAL"].ToString().Trim());
                    cTXENTITLE = Convert.ToDouble(string.IsNullOrEmpty(ds.Tables["dtEmpLVTX"].Rows[0]["TXENTITLE"].ToString().Trim()) ? "0" : ds.Tables["dtEmpLVTX"].Rows[0]["TXENTITLE"].ToString().Trim());
                    cTXTAKE = Convert.ToDouble(string.IsNullOrEmpty(ds.Tables["dtEmpLVTX"].Rows[0]["TXTAKE"].ToString().Trim()) ? "0" : ds.Tables["dtEmpLVTX"].Rows[0]["TXTAKE"].ToString().Trim());
                    cTXBALANCE = Convert.ToDouble(string.IsNullOrEmpty(ds.Tables["dtEmpLVTX"].Rows[0]["TXBALANCE"].ToString().Trim()) ? "0" : ds.Tables["dtEmpLVTX"].Rows[0]["TXBALANCE"].ToString().Trim());
                }
                else
                {
                    cTXTOTAL = 0;
                    cTXENTITLE = 0;
                    cTXTAKE = 0;
                    cTXBALANCE = 0;
                }

                //3) Match the type: C/Y/T...
                if (doType == "T")
                {
                    dReturn = cTXTOTAL;
                }
                else if (doType == "E")
                {
                    dReturn = cTXENTITLE;
                }
                else if (doType == "X") //Taken						
                {
                    dReturn = cTXTAKE;
                }
                else if (doType == "Y") //Taken
                {
                    // "Y" returns TXTAKE from the month-12 row forced above.
                    dReturn = cTXTAKE;
                }
                else if (doType == "Z") //Balance
                {
                    dReturn = cTXBALANCE;
                }
                else if (doType == "B") //Entitlement
                {
                    dReturn = cTXENTITLE;
                }
                else if (doType == "C") //Taken this Month
                {
                    // "C" gives the leave taken in this month alone: this month's cumulative
                    // TXTAKE minus the previous month's. For TXTAKE 5 now and 3 last month it
                    // returns 2. In month 1 the cumulative value is returned as is, and a missing
                    // previous row counts as 0.
                    if (!(Convert.ToInt16(xEmpLVMonth) == 1))
                    {
                        int nLMonth = Convert.ToInt16(xEmpLVMonth) - 1;
                        xSQL = "SELECT TXTAKE FROM EMP_LVTX WHERE " +
                               "FIN_PERIOD='" + xEmpLV + "' AND EMPCODE='" + cEmpCode + "' AND LEAVE_CODE='" + cLeaveCode + "' AND [YEAR]='" + xAnniversay + "' AND [MONTH]='" + (nLMonth > 9 ? nLMonth.ToString().Trim() : "0" + nLMonth.ToString().Trim()) + "'";
                        string cOutValue = "";
                        dbconn.ExecuteScalar(xSQL, dbconn.dbTrans, ref cOutValue);
                        dReturn = (cTXTAKE - (Convert.ToDouble(string.IsNullOrEmpty(cOutValue) ? "0" : cOutValue)));
                    }
                    else dReturn = cTXTAKE;
                }

                dReturn = Math.Round(dReturn, 2);

                return dReturn;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Leaves param null, so a caller must rebuild it before its next database call;
                // PrepareData assigns a new dictionary before each later use.
                param = null;
            }
        }

        /// <summary>
        /// Hands the report selection to the PAYSLIP_MULTI procedure and returns the table it
        /// fills. The parameters are the period, cycle, employee range, a fixed "2" for decimals,
        /// the profile, the connection's IsEncrypt flag and the three query fragments.
        /// </summary>
        public DataTable PrepareData_Multi(Period period, Cycle cycle, ReportUtility reportUtil, Query query,DbConnect dbconn)
        {
            DataTable dtPaySlipMulti = new DataTable();

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            param.Add(dbconn.ParamSyntax + "Cycle", cycle.sCycle);
            param.Add(dbconn.ParamSyntax + "FromEmployee", reportUtil.EmpFrom);
            param.Add(dbconn.ParamSyntax + "ToEmployee", reportUtil.EmpTo);
            param.Add(dbconn.ParamSyntax + "Decimal","2");
            param.Add(dbconn.ParamSyntax + "PROFILE", reportUtil.profilecode);
            param.Add(dbconn.ParamSyntax + "Encrypt", dbconn.IsEncrypt);
            param.Add(dbconn.ParamSyntax + "HideWage", query.WQuery);
            param.Add(dbconn.ParamSyntax + "XQuery", query.XQuery);
            param.Add(dbconn.ParamSyntax + "UQuery", query.UQuery);


            dbconn.ExecuteStoredProcedure("PAYSLIP_MULTI", dtPaySlipMulti, param);

            return dtPaySlipMulti;
        }

        /// <summary>
        /// Sends the same parameter set as PrepareData_Multi to GET_WAGES1.
        /// </summary>
        public DataTable GetWage1(Period period, Cycle cycle, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            param.Add(dbconn.ParamSyntax + "Cycle", cycle.sCycle);
            param.Add(dbconn.ParamSyntax + "FromEmployee", reportUtil.EmpFrom);
            param.Add(dbconn.ParamSyntax + "ToEmployee", reportUtil.EmpTo);
            param.Add(dbconn.ParamSyntax + "Decimal","2");
            param.Add(dbconn.ParamSyntax + "PROFILE", reportUtil.profilecode);
            param.Add(dbconn.ParamSyntax + "Encrypt", dbconn.IsEncrypt);
            param.Add(dbconn.ParamSyntax + "HideWage", query.WQuery);
            param.Add(dbconn.ParamSyntax + "XQuery", query.XQuery);
            param.Add(dbconn.ParamSyntax + "UQuery", query.UQuery);

            dbconn.ExecuteStoredProcedure("GET_WAGES1", dt, param);
            return dt;
        }

        /// <summary>
        /// Sends the same parameter set again to GET_WAGES2.
        /// </summary>
        public DataTable GetWage2(Period period, Cycle cycle, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            param.Add(dbconn.ParamSyntax + "Cycle", cycle.sCycle);
            param.Add(dbconn.ParamSyntax + "FromEmployee", reportUtil.EmpFrom);
            param.Add(dbconn.ParamSyntax + "ToEmployee", reportUtil.EmpTo);
            param.Add(dbconn.ParamSyntax + "Decimal", "2");
            param.Add(dbconn.ParamSyntax + "PROFILE", reportUtil.profilecode);
            param.Add(dbconn.ParamSyntax + "Encrypt", dbconn.IsEncrypt);
            param.Add(dbconn.ParamSyntax + "HideWage", query.WQuery);
            param.Add(dbconn.ParamSyntax + "XQuery", query.XQuery);
            param.Add(dbconn.ParamSyntax + "UQuery", query.UQuery);

            dbconn.ExecuteStoredProcedure("GET_WAGES2", dt, param);
            return dt;
        }

        /// <summary>
        /// Sends the same parameter set to Get_Bank.
        /// </summary>
        public DataTable GetBank(Period period, Cycle cycle, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            param.Add(dbconn.ParamSyntax + "Cycle", cycle.sCycle);
            param.Add(dbconn.ParamSyntax + "FromEmployee", reportUtil.EmpFrom);
            param.Add(dbconn.ParamSyntax + "ToEmployee", reportUtil.EmpTo);
            param.Add(dbconn.ParamSyntax + "Decimal", "2");
            param.Add(dbconn.ParamSyntax + "PROFILE", reportUtil.profilecode);
            param.Add(dbconn.ParamSyntax + "Encrypt", dbconn.IsEncrypt);
            param.Add(dbconn.ParamSyntax + "HideWage", query.WQuery);
            param.Add(dbconn.ParamSyntax + "XQuery", query.XQuery);
            param.Add(dbconn.ParamSyntax + "UQuery", query.UQuery);

            dbconn.ExecuteStoredProcedure("Get_Bank", dt, param);

            return dt;
        }

        /// <summary>
        /// Reads the two payslip messages for the report's profile from PAYPARA1. A null
        /// profilecode is sent as an empty string, and with no matching row the table comes back
        /// empty.
        /// </summary>
        public DataTable GetPayslipMessage(ReportUtility reportUtil, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSQL = "SELECT TOP 1 P.PAY_MESSAGE1, P.PAY_MESSAGE2 FROM PAYPARA1 P WHERE PROFILECODE = @PROFILE";
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PROFILE", reportUtil.profilecode ?? string.Empty);

            dbconn.FillTable(strSQL, dbconn.dbTrans, dt, param);

            return dt;

        }

        /// <summary>
        /// Passes the period, employee range, leave flags and query fragments to the GetLeave
        /// procedure; unlike the wage getters, it sends no cycle or profile.
        /// </summary>
        public DataTable GetLeave(Period period, ReportUtility reportUtil, Query query, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PERIOD", period.Value);
            param.Add(dbconn.ParamSyntax + "FromEmployee", reportUtil.EmpFrom);
            param.Add(dbconn.ParamSyntax + "ToEmployee", reportUtil.EmpTo);
            // The leave flags are bools, so the procedure receives the text "True" or "False".
            param.Add(dbconn.ParamSyntax + "ANNU_LEV", reportUtil.PrintAnnuLeave.ToString());
            param.Add(dbconn.ParamSyntax + "SICK_LEV", reportUtil.PrintSickLeave.ToString());
            param.Add(dbconn.ParamSyntax + "Decimal", "2");
            param.Add(dbconn.ParamSyntax + "HideWage", query.WQuery);
            param.Add(dbconn.ParamSyntax + "XQuery", query.XQuery);
            param.Add(dbconn.ParamSyntax + "UQuery", query.UQuery);

            dbconn.ExecuteStoredProcedure("GetLeave", dt, param);
            return dt;
        }
    }
}
