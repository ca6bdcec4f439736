/*
 * Builds the data for a payroll payslip report and maintains a few employee records, all through
 * the DbConnect passed in. Each payslip loader turns the ReportUtility, Period, Cycle and Query
 * into a parameter dictionary keyed by dbconn.ParamSyntax plus a name, stores it in the
 * class-level param field, runs one stored procedure into a new DataTable and returns that table.
 * The header, mid, earning, deduction, year-to-date, leave and bank sections are separate calls.
 * Some loaders switch to a different procedure based on the report name, the cycle string or the
 * access token's customization value. The other methods run inline SQL, several inside
 * dbconn.dbTrans, and turn a non-blank dbconn.ErrMsg into an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class.BaseClass;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class EmployeeDAL
    {
        /// <summary>
        /// load payslip employee by SG
        /// </summary>
        public DataTable loadPayslipEMP_SG(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn
            , AccessTokenDB accesstoken)
        {
            // HEADER (EMPLOYEE INFORMATION)
            string cyclequery = string.Empty;
            // fullmth is sent as the FullMonth parameter and holds "T" or "F" as a string flag
            // rather than a bool.
            string fullmth = string.Empty;

            // A single week cycle "1" to "5" becomes a one-value SQL fragment, so "3" gives "AND
            // WEEKNUMBER IN('3')". Any other value, such as a multi-cycle "E','M", falls to "AND
            // WEEKNUMBER IN('0','1')". The fragment travels as the WeekNumber parameter value, not
            // as part of a SQL string built here.
            if (cycle.sCycle == "1" || cycle.sCycle == "2" || cycle.sCycle == "3" || cycle.sCycle == "4" || cycle.sCycle == "5")
                cyclequery = "AND WEEKNUMBER IN('" + cycle.sCycle + "')";
            else
                cyclequery = "AND WEEKNUMBER IN('0','1')";

            // Multi-cycle values use the quote-comma form seen elsewhere in this class, so "E','M"
            // contains both letters and gives "T". "M" alone gives "F". This is a substring test,
            // so any cycle string containing both letters in any order also yields "T".
            if (cycle.sCycle.Contains("E") && cycle.sCycle.Contains("M"))
                fullmth = "T";
            else
                fullmth = "F";

            // The stored procedure fills this table with the header rows. The same table is
            // returned to the caller.
            DataTable dtPayslipHeader = new DataTable();
            // Replaces the shared param field. Flags go as upper-cased strings, and the casual-pay
            // start and end dates go as yyyy-MM-dd text, so the procedure gets fixed-format
            // strings rather than DateTime values.
            param = new Dictionary<string, object> {    
                { dbconn.ParamSyntax + "COMPANY",reportUtil.Company},
                { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},
                { dbconn.ParamSyntax + "PERIOD",period.Value},
                { dbconn.ParamSyntax + "CYCLE",cycle.sCycle},                
                { dbconn.ParamSyntax + "FullMonth",fullmth},
                { dbconn.ParamSyntax + "PayCycle", reportUtil.EPayCycle },
                { dbconn.ParamSyntax + "CYC_DESC", cycle.Name},
                { dbconn.ParamSyntax + "G_MESSAGE",reportUtil.PrintGlobalMessage},
                { dbconn.ParamSyntax + "PRINTZEROPAY", reportUtil.PrintZeroPayEmployee.ToString().ToUpper()},
                { dbconn.ParamSyntax + "ORDERBY", reportUtil.OrderBy},
                { dbconn.ParamSyntax + "HideWage",query.WageQuery},
                { dbconn.ParamSyntax + "WeekNumber",cyclequery },
                { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt},
                 { dbconn.ParamSyntax + "CasualLabor",reportUtil.Condition},
                 { dbconn.ParamSyntax + "CasualPayment", reportUtil.METHOD},
                 { dbconn.ParamSyntax + "CASUAL_PAY_FROM",reportUtil.startDate.ToString("yyyy-MM-dd")},
                 { dbconn.ParamSyntax + "CASUAL_PAY_TO",reportUtil.endDate.ToString("yyyy-MM-dd")},

        };
            // Both branches send the same table and parameters. The access token's
            // Customize_Company decides which header procedure runs.
            bool bRslt = false;
            // customization
            if (accesstoken.Customize_Company == "CHEERS")

                bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_EMPLOYEE_CHEERS", dtPayslipHeader, param);
            else
                bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_EMPLOYEE", dtPayslipHeader, param);

            return dtPayslipHeader;
        }

        /// <summary>
        /// Reads code and photograph for every row in COMPANIES with no filter, so the caller must
        /// pick the row for the company being printed.
        /// </summary>
        public DataTable loadCompanyLogoPayslip(DbConnect dbconn)
        {
            DataTable dtLogo = new DataTable();

            // Plain SQL with no parameters, so the shared param field is not touched here.
            string strSql = "SELECT CompanyCode,PHOTOGRAPH FROM COMPANIES";

            dbconn.OpenTable(strSql, dtLogo);
            return dtLogo;
        }

        /// <summary>
        /// load payslip mid
        /// </summary>
        public DataTable loadPayslipMid(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn)
        {
            // Mid-section loader; its dictionary differs from loadPayslipMid_SG even though both
            // can call PAYSLIP_MID.
            DataTable dtPayslipMid = new DataTable();
            // Sends BenefitInKind and SUM_ALW as given, plus both group-by settings: GroupBy as
            // GROUPBY and D_GroupBy as GROUPBY_R. Also sends COMPANY, ISEXP and query.WageQuery as
            // HideWage.
            param = new Dictionary<string, object> {
                    { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},
                    { dbconn.ParamSyntax + "PERIOD",period.Value},
                    { dbconn.ParamSyntax + "CYCLE",cycle.sCycle},
                    { dbconn.ParamSyntax + "BENEFIT_IN_KIND", reportUtil.BenefitInKind},
                    { dbconn.ParamSyntax + "DECIMAL", reportUtil.DECIMAL},
                    { dbconn.ParamSyntax + "SUM_AMT_EE", reportUtil.SUM_ALW},                    
                    { dbconn.ParamSyntax + "GROUPBY", reportUtil.GroupBy},
                    { dbconn.ParamSyntax + "GROUPBY_R", reportUtil.D_GroupBy },
                    { dbconn.ParamSyntax + "PROFILE",reportUtil.profilecode},
                    { dbconn.ParamSyntax + "COMPANY",reportUtil.Company},
                    { dbconn.ParamSyntax + "ISEXP",reportUtil.PayslipExpire},
                    { dbconn.ParamSyntax + "Line", reportUtil.noOfLine},
                    { dbconn.ParamSyntax + "MVC",reportUtil.MvcOpt},
                    { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt},
                    { dbconn.ParamSyntax + "HideWage", query.WageQuery }, 
                    { dbconn.ParamSyntax + "ZeroPay", reportUtil.PrintZeroPayEmployee.ToString ()},
                     { dbconn.ParamSyntax + "PrintCPFType", reportUtil.PrintCPFType},
                };
            // Always PAYSLIP_MID with no alternative procedure; the table is returned as filled.
            bool bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_MID", dtPayslipMid, param);

            return dtPayslipMid;
        }
        /// <summary>
        /// load payslip mid SG
        /// </summary>
        public DataTable loadPayslipMid_SG(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn)
        {
            // Variant of the mid loader that differs in its parameter names and flag formats.
            DataTable dtPayslipMid = new DataTable();
            // Unlike loadPayslipMid, this sends upper-cased flags for benefit in kind, CPF type
            // and same-allowance summing. It takes HideWage from query.WQuery rather than
            // WageQuery, and it sends no COMPANY or group-by values.
            param = new Dictionary<string, object> {
                    { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},
                    { dbconn.ParamSyntax + "PERIOD",period.Value},
                    { dbconn.ParamSyntax + "CYCLE",cycle.sCycle},
                    { dbconn.ParamSyntax + "PRINT_BENEFIT_IN_KIND", reportUtil.IncludeBenefitInKind.ToString().ToUpper()},
                    { dbconn.ParamSyntax + "DECIMAL", reportUtil.DECIMAL},
                    { dbconn.ParamSyntax + "PROFILE",reportUtil.profilecode},
                    { dbconn.ParamSyntax + "Line", reportUtil.noOfLine},
                    { dbconn.ParamSyntax + "MVC",reportUtil.MvcOpt},
                    { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt},
                    { dbconn.ParamSyntax + "HideWage", query.WQuery }, 
                    { dbconn.ParamSyntax + "CasualLabor",reportUtil.Condition},
                    { dbconn.ParamSyntax + "PRINTZEROPAY", reportUtil.PrintZeroPayEmployee.ToString()},
                    { dbconn.ParamSyntax + "PRINTCPFTYPE", reportUtil.PrintCPFType.ToString().ToUpper()},
                    { dbconn.ParamSyntax + "SUM_SAME_ALW", reportUtil.SumAllow.ToString().ToUpper()},
             };
            bool bRslt = false;
            // The alternative mid procedure runs only when the report name matches and the cycle
            // is exactly one of four strings that begin with E','M. Any other order, such as
            // "M','E", or any other cycle falls to PAYSLIP_MID.
            if (reportUtil.Name == "ZENREMEX" && (cycle.sCycle == "E','M" || cycle.sCycle == "E','M','S" || cycle.sCycle == "E','M','B" || cycle.sCycle == "E','M','B','S"))
            {
                bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_MID_ZENREMEX", dtPayslipMid, param);
            }
            else
            {
                bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_MID", dtPayslipMid, param);
            }



            return dtPayslipMid;
        }


        /// <summary>
        /// load payslip earning
        /// </summary>
        public DataTable loadPayslipLeft(ReportUtility reportUtil, Period period, Cycle cycle, DbConnect dbconn)
        {
            // Earning side of the payslip, shown on the left.
            DataTable dtPayItemLeft = new DataTable();
            // Uses GroupBy for grouping, whereas loadPayslipRight sends D_GroupBy under the same
            // GROUPBY key.
            param = new Dictionary<string, object> {
                    { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},            
                    { dbconn.ParamSyntax + "PERIOD",period.Value},
                    { dbconn.ParamSyntax + "CYCLE",cycle.sCycle},
                    { dbconn.ParamSyntax + "BENEFIT_IN_KIND", reportUtil.BenefitInKind},
                    { dbconn.ParamSyntax + "DECIMAL", reportUtil.DECIMAL},
                    { dbconn.ParamSyntax + "SUM_AMT_EE", reportUtil.SUM_ALW},
                    { dbconn.ParamSyntax + "GROUPBY", reportUtil.GroupBy},           
                    { dbconn.ParamSyntax + "PROFILE",reportUtil.profilecode},
                    { dbconn.ParamSyntax + "Line", reportUtil.noOfLine},
                    { dbconn.ParamSyntax + "MVC",reportUtil.MvcOpt},
                    { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt}
                   
                };
            // The parameters reach PAYSLIP_LEFT unchanged; no company or expiry value is sent.
            bool bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_LEFT", dtPayItemLeft, param);
            return dtPayItemLeft;
        }
        /// <summary>
        /// load payslip deduction
        /// </summary>
        public DataTable loadPayslipRight(ReportUtility reportUtil, Period period, Cycle cycle, DbConnect dbconn)
        {
            // Deduction side of the payslip, shown on the right.
            DataTable dtPayItemRight = new DataTable();
            // Adds COMPANY and ISEXP, which the left loader does not send, and omits MVC.
            param = new Dictionary<string, object> {
                    { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},            
                    { dbconn.ParamSyntax + "PERIOD",period.Value},
                    { dbconn.ParamSyntax + "CYCLE",cycle.sCycle},
                    { dbconn.ParamSyntax + "BENEFIT_IN_KIND", reportUtil.BenefitInKind},
                    { dbconn.ParamSyntax + "DECIMAL", reportUtil.DECIMAL},
                    { dbconn.ParamSyntax + "SUM_AMT_EE", reportUtil.SUM_ALW},
                    { dbconn.ParamSyntax + "GROUPBY", reportUtil.D_GroupBy},
                    { dbconn.ParamSyntax + "PROFILE",reportUtil.profilecode},
                    { dbconn.ParamSyntax + "COMPANY",reportUtil.Company},
                    { dbconn.ParamSyntax + "ISEXP",reportUtil.PayslipExpire},
                    { dbconn.ParamSyntax + "Line", reportUtil.noOfLine},
                    { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt}
                };
            // Returns the deduction rows as filled by PAYSLIP_RIGHT.
            bool bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_RIGHT", dtPayItemRight, param);
            return dtPayItemRight;
        }

        /// <summary>
        /// load payslip cyb
        /// </summary>
        public DataTable loadPayslipCYB(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn)
        {
            // Year-to-date block for the non-SG payslip, with no procedure variants.
            DataTable dtYTD = new DataTable();
            // HideWage comes from query.WageQuery here, whereas loadPayslipCYB_SG uses WQuery.
            param = new Dictionary<string, object> {
                        { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},
                        { dbconn.ParamSyntax + "PERIOD",period.Value},
                        { dbconn.ParamSyntax + "CYCLE",cycle.sCycle},
                        { dbconn.ParamSyntax + "COMPANY",reportUtil.Company},
                        { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt},
                        { dbconn.ParamSyntax + "HideWage", query.WageQuery },
                        { dbconn.ParamSyntax + "LEAVECODE",reportUtil.LeaveCode}
                };
            // Always PAYSLIP_YTD; no cycle rewriting or customization applies in this loader.
            bool bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_YTD", dtYTD, param);
            return dtYTD;
        }
        /// <summary>
        /// load payslip cyb
        /// </summary>
        public DataTable loadPayslipCYB_SG(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn
            , AccessTokenDB accesstoken)
        {
            // SG year-to-date loader, which picks one of four procedures.
            DataTable dtYTD = new DataTable();
            // The base dictionary is shared by every branch below, and some branches edit it in
            // place before running their procedure.
            param = new Dictionary<string, object> {
                    { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},
                    { dbconn.ParamSyntax + "PERIOD",period.Value},
                    { dbconn.ParamSyntax + "CYCLE",cycle.sCycle},
                    { dbconn.ParamSyntax + "COMPANY",reportUtil.Company},
                    { dbconn.ParamSyntax + "LEAVECODE",reportUtil.LeaveCode},
                    { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt},
                    { dbconn.ParamSyntax + "HideWage", query.WQuery }
            };
            // The branches are checked in order, so the report-name and cycle match wins over the
            // leave-enhancement flag, and both win over the token customization.
            bool bRslt = true;
            // Applies the same four exact cycle strings that select the alternative mid procedure.
            if (reportUtil.Name == "ZENREMEX" && (cycle.sCycle == "E','M" || cycle.sCycle == "E','M','S" || cycle.sCycle == "E','M','B" || cycle.sCycle == "E','M','B','S"))
            {
                // Drops the M cycle from the list for the year-to-date query: "E','M','S" becomes
                // "E','S" and "E','M','B','S" becomes "E','B','S". Plain "E','M" reaches the last
                // else and becomes "E". The edit uses the literal key "@CYCLE".
                if (cycle.sCycle == "E','M','S") param["@CYCLE"] = "E','S";
                else if (cycle.sCycle == "E','M','B") param["@CYCLE"] = "E','B";
                else if (cycle.sCycle == "E','M','B','S") param["@CYCLE"] = "E','B','S";
                else param["@CYCLE"] = "E";
                bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_YTD_ZENREMEX", dtYTD, param);

            }
            else if (reportUtil.MELRETRALeaveEnhancement && reportUtil.FORMAT == "A4")
            {
                // Needs both the enhancement flag and FORMAT equal to "A4"; with any other format,
                // the customization check below is tried next.
                bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_YTD_MELRETRA", dtYTD, param);
            }
            //customization
            else if (accesstoken.Customize_Company == "CHEERS")
            {
                // The customized procedure gets only EMPCODE, PERIOD, CYCLE, IsEncrypt and
                // HideWage. The company and leave-code entries are removed by their literal "@"
                // keys before the call.
                param.Remove("@COMPANY");
                param.Remove("@LEAVECODE");
                bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_YTD_CHEERS", dtYTD, param);
            }
            else
            {
                // Default path, used when none of the three conditions above holds.
                bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_YTD", dtYTD, param);
            }
            

            return dtYTD;
        }


        //customization
        public DataTable loadPayslipEarning_CHEERS(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn)
        {
            // Earnings for the customized payslip, called separately from the left and right
            // loaders.
            DataTable dt = new DataTable();
            // Sends five values: employee, period, cycle, query.WQuery as HideWage, and the
            // encryption flag.
            param = new Dictionary<string, object> {
                    { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},
                    { dbconn.ParamSyntax + "PERIOD",period.Value},
                    { dbconn.ParamSyntax + "CYCLE",cycle.sCycle},
                    { dbconn.ParamSyntax + "HideWage", query.WQuery },
                    { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt}
        };
            // Any value set here is replaced by the procedure's result on the next line.
            bool bRslt = true;
            bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_EARNING_CHEERS", dt, param);

            return dt;
        }


        /// <summary>
        /// load payslip leave
        /// </summary>
        public DataTable loadPayslipLeave(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn)
        {
            // Leave block; it sends no cycle even though a Cycle is passed in.
            DataTable dtPayslipLeave = new DataTable();
            // Sends FORMAT so the procedure gets the report layout, alongside the leave code.
            param = new Dictionary<string, object> {
                    { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},
                    { dbconn.ParamSyntax + "PERIOD",period.Value},
                    { dbconn.ParamSyntax + "LEAVECODE", reportUtil.LeaveCode},
                    { dbconn.ParamSyntax + "FORMAT", reportUtil.FORMAT},                  
                    { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt},
                    { dbconn.ParamSyntax + "HideWage", query.WageQuery},
        };

            // The leave rows are returned as filled.
            bool bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_LEAVE", dtPayslipLeave, param);

            return dtPayslipLeave;
        }

        /// <summary>
        /// load  payslip bank
        /// </summary>
        public DataTable loadPayslipBank(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn)
        {
            // Bank details for the non-SG payslip.
            DataTable dtPayslipBank = new DataTable();
            // Uses the same report-name and four-cycle match as the other alternative branches.
            if (reportUtil.Name == "ZENREMEX" && (cycle.sCycle == "E','M" || cycle.sCycle == "E','M','S" || cycle.sCycle == "E','M','B" || cycle.sCycle == "E','M','B','S"))
            {
                // Drops M as loadPayslipCYB_SG does, for example "E','M','B" becomes "E','B", but
                // assigns cycle.sCycle itself. If Cycle is a class, the caller's object keeps the
                // shortened value after this call.
                if (cycle.sCycle == "E','M','S") cycle.sCycle = "E','S";
                else if (cycle.sCycle == "E','M','B") cycle.sCycle = "E','B";
                else if (cycle.sCycle == "E','M','B','S") cycle.sCycle = "E','B','S";
                else cycle.sCycle = "E";
            }
            
            // Built after the rewrite, so CYCLE carries the shortened list.
            param = new Dictionary<string, object> {
                    { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},
                    { dbconn.ParamSyntax + "PERIOD",period.Value},
                    { dbconn.ParamSyntax + "CYCLE", cycle.sCycle },
                    { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt},
                    { dbconn.ParamSyntax + "HideWage", query.WageQuery}
        };
            // Same PAYSLIP_BANK procedure as loadPayslipBank_SG, but here HideWage comes from
            // query.WageQuery.
            bool bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_BANK", dtPayslipBank, param);
            return dtPayslipBank;
        }



        /// <summary>
        /// load payslip mid
        /// </summary>
        public DataTable loadPayslipMidMth(ReportUtility reportUtil, Period period, Query query, DbConnect dbconn)
        {
            // Month-level mid section; it takes no cycle and runs one fixed, customer-specific
            // procedure.
            DataTable dtPayslipMidMth = new DataTable();
            // Only employee, period, encryption flag and query.WageQuery are sent.
            param = new Dictionary<string, object> {
                    { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},
                    { dbconn.ParamSyntax + "PERIOD",period.Value},
                    { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt},
                    { dbconn.ParamSyntax + "HideWage", query.WageQuery}
        };
            // The table is returned as the procedure fills it.
            bool bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_MIDMTH_ZENREMEX", dtPayslipMidMth, param);
            return dtPayslipMidMth;
        }


        /// <summary>
        /// load payslip bank sg
        /// </summary>
        public DataTable loadPayslipBank_SG(ReportUtility reportUtil, Period period, Cycle cycle, Query query, DbConnect dbconn)
        {
            // SG bank loader; it sends the cycle unmodified.
            DataTable dtPayslipBank = new DataTable();
            // HideWage comes from query.WQuery, which is the only difference in inputs from
            // loadPayslipBank apart from the cycle rewrite.
            param = new Dictionary<string, object> {
                    { dbconn.ParamSyntax + "EMPCODE", reportUtil.EmpNo},
                    { dbconn.ParamSyntax + "PERIOD",period.Value},
                    { dbconn.ParamSyntax + "CYCLE",cycle.sCycle},
                    { dbconn.ParamSyntax + "IsEncrypt",dbconn.IsEncrypt},
                    { dbconn.ParamSyntax + "HideWage", query.WQuery }
            };
            // Same procedure as the non-SG bank loader.
            bool bRslt = dbconn.ExecuteStoredProcedure("PAYSLIP_BANK", dtPayslipBank, param);
            return dtPayslipBank;
        }
        /// <summary>
        /// Writes the pass and permit fields of one EMPLOYEE row from paramEE. All six date keys
        /// checked below must exist, or the indexer throws KeyNotFoundException.
        /// </summary>
        public void StatutorySave(DbConnect dbconn, Dictionary<string, object> paramEE)
        {
            // A blank date becomes DBNull.Value, so the column is set to NULL instead of receiving
            // an empty string. A null value in the dictionary would throw at ToString before this
            // check.
            if (paramEE["FWL_TO_PR_DATE"].ToString() == string.Empty)
            {
                paramEE["FWL_TO_PR_DATE"] = DBNull.Value;
            }
            // Same blank-to-NULL rule for the PR approval date.
            if (paramEE["PR_APPROVE_DATE"].ToString() == string.Empty)
            {
                paramEE["PR_APPROVE_DATE"] = DBNull.Value;
            }
            // Same blank-to-NULL rule for NTL_DATE.
            if (paramEE["NTL_DATE"].ToString() == string.Empty)
            {
                paramEE["NTL_DATE"] = DBNull.Value;
            }
            // Same blank-to-NULL rule for the pass issue date.
            if (paramEE["EMP_PASS_ISSUE_DATE"].ToString() == string.Empty)
            {
                paramEE["EMP_PASS_ISSUE_DATE"] = DBNull.Value;
            }
            // Same blank-to-NULL rule for the pass expiry date.
            if (paramEE["EMP_PASS_EXPIRY"].ToString() == string.Empty)
            {
                paramEE["EMP_PASS_EXPIRY"] = DBNull.Value;
            }
            // Same blank-to-NULL rule for the pass cancel date, the last of the six; the remaining
            // keys are passed as given.
            if (paramEE["EMP_PASS_CANCEL"].ToString() == string.Empty)
            {
                paramEE["EMP_PASS_CANCEL"] = DBNull.Value;
            }

            // Sets twelve columns on the row whose EMP_NO matches, so paramEE must also supply
            // EMP_NO and the six non-date values.
            string strSql = @"UPDATE dbo.EMPLOYEE SET
EMP_PASS_AC_NO = @EMP_PASS_AC_NO,
WP_TYPE = @WP_TYPE,
EP_TYPE = @EP_TYPE,
RENEWAL = @RENEWAL,
FWL_TO_PR_DATE = @FWL_TO_PR_DATE,
PR_APPROVE_DATE = @PR_APPROVE_DATE,
NTL_DATE = @NTL_DATE,
EMP_PASS_ISSUE_DATE = @EMP_PASS_ISSUE_DATE,
WORKPERMIT_DURATION = @WORKPERMIT_DURATION,
EMP_PASS_EXPIRY = @EMP_PASS_EXPIRY,
EMP_PASS_CANCEL = @EMP_PASS_CANCEL,
FUND_LEVY = @FUND_LEVY
WHERE
EMP_NO = @EMP_NO";

            // Runs inside dbconn.dbTrans and commits nothing, so the save depends on the caller
            // ending that transaction.
            dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, paramEE);
        }
        /// <summary>
        /// Get employee infomation by emp no.
        /// </summary>
        public DataTable GetEmpByEmpNo(DbConnect dbconn, Dictionary<string, object> param)
        {
            // Inner join on EMP_NO: an employee with no EMP_PAYITEM_MY row returns an empty table.
            // The named E columns are selected again after SELECT *.
            string strSql = @"SELECT *,
 E.EMP_PASS_AC_NO, 
 E.WP_TYPE,
 E.EP_TYPE,
 E.RENEWAL,
 E.FWL_TO_PR_DATE,
 E.PR_APPROVE_DATE,
 E.NTL_DATE,
 E.EMP_PASS_ISSUE_DATE,
 E.WORKPERMIT_DURATION,
 E.EMP_PASS_EXPIRY,
 E.EMP_PASS_CANCEL 
 FROM EMP_PAYITEM_MY,EMPLOYEE E
 WHERE E.EMP_NO = EMP_PAYITEM_MY.EMP_NO AND E.EMP_NO = @EMP_NO";
            // Filled through FillTable without dbconn.dbTrans, so the read does not run inside the
            // open transaction.
            DataTable result = new DataTable();
            dbconn.FillTable(strSql, false, ref result, param);
            return result;
        }

        /// <summary>
        /// Lists employee numbers that have a termination date or a last payment date on or before
        /// the given date.
        /// </summary>
        public DataTable LoadNonActiveEmployees(DateTime TerminationDate, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // '1900-01-01' is excluded on both columns, so that stored value never counts as a
            // real date here. A row qualifies if either condition holds.
            string strSql = "SELECT EMP_NO FROM EMPLOYEE WHERE (TERMINATION_DATE <= @TERMINATION_DATE AND TERMINATION_DATE <> '1900-01-01' )\r\n OR (LAST_PAYMENT_DATE <= @TERMINATION_DATE AND LAST_PAYMENT_DATE <> '1900-01-01')";

            // Swaps every "@" for dbconn.ParamSyntax so the placeholders match the dictionary keys
            // built below.
            strSql = strSql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object> {
                    { dbconn.ParamSyntax + "TERMINATION_DATE",TerminationDate }
                };
            // The catch rethrows and the finally clears the shared param field whether or not the
            // query fails.
            try
            {
                dbconn.FillTable(strSql, dbconn.dbTrans, ref dt, param);

                // After the call, a non-blank ErrMsg on the connection becomes an exception
                // carrying the trimmed message.
                if (!(string.IsNullOrEmpty(dbconn.ErrMsg.Trim())))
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
        /// Lists employees still relevant to the period's year, using a local param that hides the
        /// class field.
        /// </summary>
        public DataTable LoadCurrentYearEmpNo(Period period, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();

            try
            {
                // Keeps rows with a non-empty EMP_NO whose last payment date falls inside the
                // year, is NULL, is '1900-01-01', or is in a later year. Only employees last paid
                // before the year are left out.
                string strSql = "SELECT RTRIM(EMP_NO)EMP_NO, LAST_PAYMENT_DATE  FROM EMPLOYEE\r\n"
            + " WHERE EMP_NO<>'' \r\n"
            + " AND (LAST_PAYMENT_DATE BETWEEN @StartDate AND @EndDate OR LAST_PAYMENT_DATE IS NULL \r\n"
            + " OR LAST_PAYMENT_DATE = '1900-01-01' OR @Year <YEAR(LAST_PAYMENT_DATE))";

                // Same placeholder swap as LoadNonActiveEmployees; the query uses three
                // parameters.
                strSql = strSql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object> {
                        { dbconn.ParamSyntax + "Year",period.Year }
                        ,{ dbconn.ParamSyntax + "StartDate",period.FirstDateOfYear }
                        ,{ dbconn.ParamSyntax + "EndDate",period.LastDateOfYear }
                    };
                // Runs inside dbconn.dbTrans, so it sees changes not yet committed on that
                // transaction.
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);

                // A non-blank ErrMsg is raised as an exception and rethrown by the catch below.
                if (!(string.IsNullOrEmpty(dbconn.ErrMsg.Trim())))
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
        /// Returns the hired date of one employee.
        /// </summary>
        public DateTime GetHiredDateByEmpNo(string EMP_NO, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();

            try
            {
                // Selects a single column, which the return statement reads by position.
                string strSql = "SELECT HIRED_DATE FROM EMPLOYEE WHERE EMP_NO = @EMP_NO";

                strSql = strSql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object> {
                        { dbconn.ParamSyntax + "EMP_NO",EMP_NO }
                    };
                // Runs inside dbconn.dbTrans like the other lookups in this class.
                dbconn.FillTable(strSql, dbconn.dbTrans, dt, param);

                if (!(string.IsNullOrEmpty(dbconn.ErrMsg.Trim())))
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

            // Reads row 0, column 0. With no matching employee, Rows[0] throws
            // IndexOutOfRangeException, and a NULL hired date makes Convert.ToDateTime throw
            // InvalidCastException.
            return Convert.ToDateTime(dt.Rows[0][0]);
        }

        /// <summary>
        /// Copies the two mid-deduction flags from PAYPARA1 onto one employee in both EMPLOYEE and
        /// EMP_PAYITEM_MY.
        /// </summary>
        public void UpdateEmpCol(Dictionary<string, object> param, DbConnect dbconn)
        {
            // Two UPDATE statements sent as one batch. PAYPARA1 appears with no join condition, so
            // each statement takes its DEDUCT_MID_CPF and DEDUCT_MID_SOCSO values from that table
            // for the row whose EMP_NO matches.
            string strSql = @"UPDATE
    dbo.EMPLOYEE
SET
    IS_MID_DEDUCT_EPF = dbo.PAYPARA1.DEDUCT_MID_CPF,
    IS_MID_DEDUCT_SOCSO = dbo.PAYPARA1.DEDUCT_MID_SOCSO
FROM
    dbo.PAYPARA1
WHERE
    dbo.EMPLOYEE.EMP_NO = @EMP_NO



UPDATE
    dbo.EMP_PAYITEM_MY
SET
    IS_MID_DEDUCT_EPF = dbo.PAYPARA1.DEDUCT_MID_CPF,
    IS_MID_DEDUCT_SOCSO = dbo.PAYPARA1.DEDUCT_MID_SOCSO
FROM
    dbo.PAYPARA1
WHERE
    dbo.EMP_PAYITEM_MY.EMP_NO = @EMP_NO";

            // Uses the literal @EMP_NO with no ParamSyntax swap, inside dbconn.dbTrans. Nothing is
            // committed here.
            dbconn.ExecuteNonQuery(strSql, dbconn.dbTrans, param);

            // Unlike the lookups, this method has no try block, so the exception goes straight to
            // the caller.
            if (!(string.IsNullOrEmpty(dbconn.ErrMsg.Trim())))
            {
                throw new Exception(dbconn.ErrMsg.Trim());
            }
        }

        /// <summary>
        /// Maps an integer ID column value to the employee number.
        /// </summary>
        public string GetEmployeeNumberByIC(int identity, DbConnect dbconn)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            // Starts as string.Empty and is returned as is unless ExecuteScalar assigns a value
            // through the ref argument.
            string EMP_NO = string.Empty;

            try
            {
                string strSql = "SELECT EMP_NO FROM EMPLOYEE WHERE ID =@ID";

                strSql = strSql.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<string, object> {
                        { dbconn.ParamSyntax + "ID",identity }
                    };
                // Reads a single value inside dbconn.dbTrans and writes it into EMP_NO.
                dbconn.ExecuteScalar(strSql, dbconn.dbTrans, ref EMP_NO, param);

                // A non-blank ErrMsg becomes an exception and is rethrown by the catch below.
                if (!(string.IsNullOrEmpty(dbconn.ErrMsg.Trim())))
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

            // Returns whatever ExecuteScalar left in EMP_NO.
            return EMP_NO;
        }




    }
}
