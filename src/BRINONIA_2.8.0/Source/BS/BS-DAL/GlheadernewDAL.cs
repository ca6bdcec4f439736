/*
 * Reads and writes the GLHEADER_NEW rows that pair an allowance or pay code, optionally within a
 * category, with a debit and a credit account. Each read joins those accounts to GLCODE to get a
 * description and a GL type. Get_GLHeaderNew looks at the GL object's code, its line settings, its
 * pay code and the sign of its employee or employer amount to decide whether the two accounts are
 * read the other way round, and reports that choice through its ref IsSwap flag. GetGLTypeOfGLCode
 * later reads that flag to build the same orientation. Every query writes placeholders with "@",
 * replaces them with the connection's ParamSyntax and passes a dictionary held in the shared param
 * field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.Class;
namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// The class holds one mutable field shared by all its methods, so overlapping calls on a
    /// single instance would overwrite each other's parameter dictionary.
    /// </summary>
    public class GlheadernewDAL   
    {
        /// <summary>
        /// The SQL text in this class spells GLHEADER_NEW out directly and does not read this
        /// constant, so changing the constant alone changes no query.
        /// </summary>
        public const string tablename = "GLHEADER_NEW";

        /// <summary>
        /// Each method that runs a parameterised statement replaces this dictionary with a new one
        /// just before running it, so no values carry from one call into the next. Keys are
        /// ParamSyntax plus the placeholder name that follows "@" in the SQL.
        /// </summary>
        private Dictionary<string, object> param = null;

        /// <summary>
        /// Translates a pay code into the allowance code stored for Indonesian setups. Codes are
        /// matched after trimming, but an unmatched code is returned exactly as given, untrimmed.
        /// Example: with Country "INDONESIA", "CPFER" gives "JHT_ER", "FWL" gives "Function" and
        /// "BONUS" stays "BONUS". For any other country the input comes back unchanged.
        /// </summary>
        private string INDO_Mapping(BO.GL glObj, string CODE)
        {
            // The country test is an exact, case-sensitive string comparison, so a value of
            // "Indonesia" leaves every code unmapped.
            if (glObj.Country == "INDONESIA")
            {
                switch (CODE.Trim())
                {
                    case "SDF":
                        return "JST";
                    case "FWL":
                        return "Function";
                    case "CPFEE":
                        return "JHT_EE";
                    case "CPFER":
                        return "JHT_ER";
                    case "JKNEE":
                        return "JKN_EE";
                    case "JKNER":
                        return "JKN_ER";
                    case "JMPEE":
                        return "JP_EE";
                    case "JMPER":
                        return "JP_ER";
                    default:
                        return CODE;
                }
            }
            else
            {
                return CODE;
            }
            
        }
        /// <summary>
        /// Returns the header rows for the GL object's pay code, with debit and credit account
        /// codes, their descriptions and GL types, plus blank GLCODE, DEBIT_CREDIT, LINE and
        /// similar columns. When the pay code and amount sign call for it, CR_ACCOUNT is read as
        /// the debit, DR_ACCOUNT as the credit, and IsSwap is set to true. In the unswapped case
        /// IsSwap is never assigned, so a caller reusing a variable that already holds true keeps
        /// true.
        /// </summary>
        public DataTable Get_GLHeaderNew(ref bool IsSwap, BO.GL glObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSQL = string.Empty;
            
            // Simple-layout branch, taken for the CHEER, GB, DDW, BS or BMWL codes and for any
            // code without GL lines. It returns DRBREAK and CRBREAK as stored and, for BS only,
            // the cost centre and functional area columns. The other branch adds line descriptions
            // looked up from GLLINE instead.
            if (glObj.CODE == "CHEER" || glObj.CODE == "GB" || glObj.CODE == "DDW" ||
                glObj.CODE == "BS" || glObj.CODE == "BMWL"
                || !glObj.HasGLLine)
            {
                // Employer-side codes (CPFER, JKNER, SDF, FWL) swap when AMTER is negative.
                // Employee-side codes (CPFEE, JKNEE, CDAC, MOSQ, SINDA, EUCF) swap when AMTEE is
                // positive. A zero amount has sign 0, matches neither test and falls to the
                // unswapped else. Example: PAYCODE "CPFER" with AMTER -120.50 gives Math.Sign -1,
                // so this query runs and IsSwap becomes true; with AMTER 120.50 the final else
                // runs.
                if ((glObj.PAYCODE == "CPFER" || glObj.PAYCODE == "JKNER") && Math.Sign(Convert.ToDecimal(glObj.AMTER)) < 0)
                {
                    // Only the account codes and their GLCODE descriptions and types trade places
                    // here, with GC2 now describing the debit side. DRCtr, CRCtr, DRProfit,
                    // CRProfit, the break columns and the BS cost-centre columns keep their stored
                    // sides. The CATEGORY filter is added only for BS, BMWL or when
                    // HasGLHeaderCategory is set; otherwise rows for the pay code in every
                    // category are returned.
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc, DRCtr, CRCtr, DRProfit, CRProfit,DRBREAK,CRBREAK " +
                                      (glObj.CODE == "BS" ? ",DR_COSTCTR,CR_COSTCTR,FUNCTIONAL_AREA " : "") +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "BMWL" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode";
                

                    IsSwap = true;
                }
                else if ((glObj.PAYCODE == "CPFEE" || glObj.PAYCODE == "JKNEE") && Math.Sign(Convert.ToDecimal(glObj.AMTEE)) > 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc, DRCtr, CRCtr, DRProfit, CRProfit,DRBREAK,CRBREAK " +
                                      (glObj.CODE == "BS" ? ",DR_COSTCTR,CR_COSTCTR,FUNCTIONAL_AREA " : "") +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "BMWL" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode"; 

                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "SDF" && Math.Sign(Convert.ToDecimal(glObj.AMTER)) < 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc , DRCtr, CRCtr, DRProfit, CRProfit,DRBREAK,CRBREAK " +
                                      (glObj.CODE == "BS" ? ",DR_COSTCTR,CR_COSTCTR,FUNCTIONAL_AREA " : "") +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "BMWL" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode"; 

                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "FWL" && Math.Sign(Convert.ToDecimal(glObj.AMTER)) < 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc , DRCtr, CRCtr, DRProfit, CRProfit,DRBREAK,CRBREAK " +
                                      (glObj.CODE == "BS" ? ",DR_COSTCTR,CR_COSTCTR,FUNCTIONAL_AREA " : "") +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "BMWL" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode"; 

                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "CDAC" && Math.Sign(Convert.ToDecimal(glObj.AMTEE)) > 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc , DRCtr, CRCtr, DRProfit, CRProfit,DRBREAK,CRBREAK " +
                                      (glObj.CODE == "BS" ? ",DR_COSTCTR,CR_COSTCTR,FUNCTIONAL_AREA " : "") +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "BMWL" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode"; 

                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "MOSQ" && Math.Sign(Convert.ToDecimal(glObj.AMTEE)) > 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc , DRCtr, CRCtr, DRProfit, CRProfit,DRBREAK,CRBREAK " +
                                      (glObj.CODE == "BS" ? ",DR_COSTCTR,CR_COSTCTR,FUNCTIONAL_AREA " : "") +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "BMWL" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode"; 
                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "SINDA" && Math.Sign(Convert.ToDecimal(glObj.AMTEE)) > 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc , DRCtr, CRCtr, DRProfit, CRProfit,DRBREAK,CRBREAK " +
                                      (glObj.CODE == "BS" ? ",DR_COSTCTR,CR_COSTCTR,FUNCTIONAL_AREA " : "") +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "BMWL" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode"; 
                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "EUCF" && Math.Sign(Convert.ToDecimal(glObj.AMTEE)) > 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc , DRCtr, CRCtr, DRProfit, CRProfit,DRBREAK,CRBREAK " +
                                      (glObj.CODE == "BS" ? ",DR_COSTCTR,CR_COSTCTR,FUNCTIONAL_AREA " : "") +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "BMWL" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode"; 

                    IsSwap = true;
                }
                else
                {
                    // Default orientation: DR_ACCOUNT is the debit and CR_ACCOUNT the credit, each
                    // described through its own GLCODE join. IsSwap is left untouched here.
                    strSQL = "SELECT CATEGORY, DR_ACCOUNT GLCODE_DR, GC1.[DESC] GLCODE_DR_DESC, GC1.GLTYPE GLCODE_DR_GLTYPE, " +
                       "CR_ACCOUNT GLCODE_CR, GC2.[DESC] GLCODE_CR_DESC, GC2.GLTYPE GLCODE_CR_GLTYPE, " +
                       "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc , DRCtr, CRCtr, DRProfit, CRProfit,DRBREAK,CRBREAK " +
                        (glObj.CODE == "BS" ? ",DR_COSTCTR,CR_COSTCTR,FUNCTIONAL_AREA " : "") +
                       "FROM GLHEADER_NEW GHN " +
                       "LEFT JOIN GLCODE GC1 " +
                       "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                       "LEFT JOIN GLCODE GC2 " +
                       "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                       "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "BMWL" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode"; 
                }

                // Both keys are always supplied, even when the WHERE clause has no Category
                // placeholder, and a null Category becomes an empty string. The pay code passes
                // through INDO_Mapping, so an Indonesian "JKNEE" is looked up as "JKN_EE". The
                // amount tests above still compare the unmapped PAYCODE.
                param = new Dictionary<string, object>
                {
                    { dbconn.ParamSyntax + "Category", glObj.Category ?? string.Empty },
                    { dbconn.ParamSyntax + "Paycode", INDO_Mapping(glObj, glObj.PAYCODE) }
                };
            }
            else
            {
                // Line-aware branch with the same swap rules. Each row also carries DRBreak and
                // CRBreak plus DRLineDesc and CRLineDesc, taken by subquery from a GLLINE row
                // whose ID matches DRLineID or CRLineID; with no match the description is NULL.
                // Here the category filter depends on BS, STAD or HasGLHeaderCategory.
                if ((glObj.PAYCODE == "CPFER" || glObj.PAYCODE == "JKNER") && Math.Sign(Convert.ToDecimal(glObj.AMTER)) < 0)
                {
                    // When swapped, the line descriptions still follow DRLineID and CRLineID as
                    // stored; only the accounts and their GL descriptions and types are exchanged.
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc, DRCtr, CRCtr, DRProfit, CRProfit, " +
                                     "DRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.DRLineID) DRLineDesc, " +
                                     "CRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.CRLineID) CRLineDesc " +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "STAD" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode";

                    // As in the first branch, IsSwap is set after the query text in every swapped
                    // case.
                    IsSwap = true;
                }
                else if ((glObj.PAYCODE == "CPFEE" || glObj.PAYCODE == "JKNEE") && Math.Sign(Convert.ToDecimal(glObj.AMTEE)) > 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc, DRCtr, CRCtr, DRProfit, CRProfit , " +
                                     "DRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.DRLineID) DRLineDesc, " +
                                     "CRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.CRLineID) CRLineDesc " +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "STAD" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode";

                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "SDF" && Math.Sign(Convert.ToDecimal(glObj.AMTER)) < 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc, DRCtr, CRCtr, DRProfit, CRProfit ," +
                                     "DRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.DRLineID) DRLineDesc, " +
                                     "CRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.CRLineID) CRLineDesc " +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "STAD" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode";

                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "FWL" && Math.Sign(Convert.ToDecimal(glObj.AMTER)) < 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc, DRCtr, CRCtr, DRProfit, CRProfit ," +
                                     "DRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.DRLineID) DRLineDesc, " +
                                     "CRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.CRLineID) CRLineDesc " +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "STAD" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode";
                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "CDAC" && Math.Sign(Convert.ToDecimal(glObj.AMTEE)) > 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc, DRCtr, CRCtr, DRProfit, CRProfit ," +
                                     "DRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.DRLineID) DRLineDesc, " +
                                     "CRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.CRLineID) CRLineDesc " +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "STAD" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode";
                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "MOSQ" && Math.Sign(Convert.ToDecimal(glObj.AMTEE)) > 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc, DRCtr, CRCtr, DRProfit, CRProfit ," +
                                     "DRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.DRLineID) DRLineDesc, " +
                                     "CRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.CRLineID) CRLineDesc " +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "STAD" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode";
                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "SINDA" && Math.Sign(Convert.ToDecimal(glObj.AMTEE)) > 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc, DRCtr, CRCtr, DRProfit, CRProfit ," +
                                     "DRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.DRLineID) DRLineDesc, " +
                                     "CRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.CRLineID) CRLineDesc " +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "STAD" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode";
                    IsSwap = true;
                }
                else if (glObj.PAYCODE == "EUCF" && Math.Sign(Convert.ToDecimal(glObj.AMTEE)) > 0)
                {
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                     "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                     "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc, DRCtr, CRCtr, DRProfit, CRProfit ," +
                                      "DRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.DRLineID) DRLineDesc, " +
                                      "CRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.CRLineID) CRLineDesc " +
                                     "FROM GLHEADER_NEW GHN " +
                                     "LEFT JOIN GLCODE GC1 " +
                                     "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                     "LEFT JOIN GLCODE GC2 " +
                                     "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                     "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "STAD" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode";
                    IsSwap = true;
                }
                else
                {
                    // Unswapped line-aware query; IsSwap keeps the caller's value.
                    strSQL = "SELECT CATEGORY, DR_ACCOUNT GLCODE_DR, GC1.[DESC] GLCODE_DR_DESC, GC1.GLTYPE GLCODE_DR_GLTYPE, " +
                       "CR_ACCOUNT GLCODE_CR, GC2.[DESC] GLCODE_CR_DESC, GC2.GLTYPE GLCODE_CR_GLTYPE, " +
                       "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc, DRCtr, CRCtr, DRProfit, CRProfit ," +
                        "DRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.DRLineID) DRLineDesc, " +
                        "CRBreak, (SELECT TOP 1 [DESC] FROM GLLINE WHERE GLLINE.ID=GHN.CRLineID) CRLineDesc " +
                       "FROM GLHEADER_NEW GHN " +
                       "LEFT JOIN GLCODE GC1 " +
                       "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                       "LEFT JOIN GLCODE GC2 " +
                       "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                       "WHERE  " + ((glObj.CODE == "BS" || glObj.CODE == "STAD" || glObj.HasGLHeaderCategory) ? "CATEGORY = @Category AND" : "") + " ALLOW_CODE = @PayCode";
                }

                // Same parameter set as the simple-layout branch, including the mapped pay code
                // and the empty-string default for Category.
                param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "Category", glObj.Category ?? string.Empty},
                    {dbconn.ParamSyntax + "Paycode", INDO_Mapping(glObj, glObj.PAYCODE) }
                }; 
            }

            // Replaces every "@" in the assembled SQL with the connection's parameter prefix so
            // the placeholders match the dictionary keys built with ParamSyntax. It runs once
            // after the branches, so each query variant is converted exactly once.
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            // The fill runs with the connection's current dbTrans, and the table is returned as
            // filled.
            dbconn.FillTable(strSQL, dbconn.dbTrans, dt, param);

            return dt;
        }

        /// <summary>
        /// Fetches full GLHEADER_NEW rows for an allowance code, using Allow_Code as given, with no
        /// Indonesian mapping and no account swap. For CHEER and GB the category is ignored, so the
        /// rows for that code in every category come back; for other codes only the matching
        /// category is read. Example: CODE "GB" with Allow_Code "TRANS" returns the TRANS rows of
        /// all categories.
        /// </summary>
        public DataTable GLHeaderNew_GetByCategoryAllow_Code(BO.GL glObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSQL = string.Empty;
            if (glObj.CODE == "CHEER" || glObj.CODE == "GB")
                strSQL = "SELECT * FROM GLHEADER_NEW WHERE ALLOW_CODE = @AllowCode";
            else
                strSQL = "SELECT * FROM GLHEADER_NEW WHERE CATEGORY = @Category AND ALLOW_CODE = @AllowCode";
            // A null Category or Allow_Code is sent as an empty string, which matches only columns
            // holding empty text, not NULL columns.
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "Category", glObj.Category ?? string.Empty },
                { dbconn.ParamSyntax + "AllowCode", glObj.Allow_Code ?? string.Empty }
            };
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            dbconn.FillTable(strSQL, dbconn.dbTrans, dt, param);
            return dt;
        }

        /// <summary>
        /// Returns every header row and column, unfiltered and without parameters, read within the
        /// connection's dbTrans.
        /// </summary>
        public DataTable GLHeaderNew_GetAll(BO.GL glObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSQL = "SELECT * FROM GLHEADER_NEW";
            dbconn.FillTable(strSQL, dbconn.dbTrans, dt);
            return dt;
        }
        
        /// <summary>
        /// Builds the header query in the orientation the caller's IsSwap already records, rather
        /// than working it out from amounts; Get_GLHeaderNew is the method in this class that sets
        /// that flag. When the flag is true, CR_ACCOUNT is read as the debit and DR_ACCOUNT as the
        /// credit, together with their GLCODE descriptions and types. Unlike Get_GLHeaderNew, the
        /// pay code is not passed through INDO_Mapping and no Ctr, Profit or Break columns are
        /// returned.
        /// </summary>
        public DataTable GetGLTypeOfGLCode(ref bool IsSwap, BO.GL glObj, ref DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strSQL = string.Empty;
            // CHEER and GB match on pay code alone, while every other code also requires CATEGORY
            // to match.
            if (glObj.CODE == "CHEER" || glObj.CODE == "GB")
            {
                // IsSwap is only read in this method and never assigned, so the ref hands the
                // caller's value back unchanged.
                if (IsSwap)
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                         "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                         "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc " +
                                         "FROM GLHEADER_NEW GHN " +
                                         "LEFT JOIN GLCODE GC1 " +
                                         "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                         "LEFT JOIN GLCODE GC2 " +
                                         "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                         "WHERE ALLOW_CODE = @PayCode";
                else
                    strSQL = "SELECT CATEGORY, DR_ACCOUNT GLCODE_DR, GC1.[DESC] GLCODE_DR_DESC, GC1.GLTYPE GLCODE_DR_GLTYPE, " +
                                         "CR_ACCOUNT GLCODE_CR, GC2.[DESC] GLCODE_CR_DESC, GC2.GLTYPE GLCODE_CR_GLTYPE, " +
                                         "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc " +
                                         "FROM GLHEADER_NEW GHN " +
                                         "LEFT JOIN GLCODE GC1 " +
                                         "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                         "LEFT JOIN GLCODE GC2 " +
                                         "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                         "WHERE ALLOW_CODE = @PayCode";
            }
            else
            {
                // The same two orientations as above, with an added CATEGORY filter.
                if (IsSwap)
                    strSQL = "SELECT CATEGORY, CR_ACCOUNT GLCODE_DR, GC2.[DESC] GLCODE_DR_DESC, GC2.GLTYPE GLCODE_DR_GLTYPE, " +
                                         "DR_ACCOUNT GLCODE_CR, GC1.[DESC] GLCODE_CR_DESC, GC1.GLTYPE GLCODE_CR_GLTYPE, " +
                                         "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc " +
                                         "FROM GLHEADER_NEW GHN " +
                                         "LEFT JOIN GLCODE GC1 " +
                                         "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                         "LEFT JOIN GLCODE GC2 " +
                                         "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                         "WHERE CATEGORY =@Category AND ALLOW_CODE = @PayCode";
                else
                    strSQL = "SELECT CATEGORY, DR_ACCOUNT GLCODE_DR, GC1.[DESC] GLCODE_DR_DESC, GC1.GLTYPE GLCODE_DR_GLTYPE, " +
                                         "CR_ACCOUNT GLCODE_CR, GC2.[DESC] GLCODE_CR_DESC, GC2.GLTYPE GLCODE_CR_GLTYPE, " +
                                         "'' GLCODE, '' [GLCodeDesc], '' DEBIT_CREDIT, '' GLTYPE , '' LINE, '' LineDesc " +
                                         "FROM GLHEADER_NEW GHN " +
                                         "LEFT JOIN GLCODE GC1 " +
                                         "ON GHN.DR_ACCOUNT = GC1.GLCODE " +
                                         "LEFT JOIN GLCODE GC2 " +
                                         "ON GHN.CR_ACCOUNT = GC2.GLCODE " +
                                         "WHERE CATEGORY =@Category AND ALLOW_CODE = @PayCode";
            }
            // Both keys are supplied in either case, and a null Category or PAYCODE becomes an
            // empty string.
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "Category", glObj.Category ?? string.Empty },
                { dbconn.ParamSyntax + "PayCode", glObj.PAYCODE ?? string.Empty }
            };
            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            // Any failure from the fill reaches the caller as an exception; nothing is handled
            // here.
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, param);
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            return dt;
        }

        /// <summary>
        /// Lists each distinct ALLOW_CODE once, taking the description from the row with the lowest
        /// ID for that code and sorting by code. Example: rows ID 3 (ALW1, "Meal") and ID 7 (ALW1,
        /// "Meal allowance") produce one ALW1 row with "Meal". Rows with a NULL ALLOW_CODE drop
        /// out, because the join's equality never matches NULL.
        /// </summary>
        public DataTable GetAllAllowCodesAndDesc(DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            const string strSQL = @"SELECT H.ALLOW_CODE, H.DESCRIPTION FROM GLHEADER_NEW H INNER JOIN (SELECT ALLOW_CODE, MIN(ID) AS ID FROM GLHEADER_NEW GROUP BY ALLOW_CODE) P ON H.ALLOW_CODE = P.ALLOW_CODE AND P.ID = H.ID ORDER BY H.ALLOW_CODE";

            dbconn.FillTable(strSQL, dbconn.dbTrans, dt);

            return dt;
        }

        /// <summary>
        /// Uses the same lowest-ID pick narrowed to one code. The filter applies after the join, so
        /// the description still comes from that code's first row by ID, and an unknown code
        /// returns an empty table. The argument is passed without null coalescing, unlike the other
        /// lookups.
        /// </summary>
        public DataTable GetAllAllowCodesAndDesc(DbConnect dbconn, string allowCode)
        {
            DataTable dt = new DataTable();

            string strSQL = @"SELECT H.ALLOW_CODE, H.DESCRIPTION FROM GLHEADER_NEW H INNER JOIN (SELECT ALLOW_CODE, MIN(ID) AS ID FROM GLHEADER_NEW GROUP BY ALLOW_CODE) P ON H.ALLOW_CODE = P.ALLOW_CODE AND P.ID = H.ID WHERE H.ALLOW_CODE = @AllowCode ORDER BY H.ALLOW_CODE";

            // Replaces the shared dictionary with a single key matching the @AllowCode placeholder
            // after prefix conversion.
            param = new Dictionary<string, object>
                {
                    {dbconn.ParamSyntax + "AllowCode", allowCode}
                }; 

            strSQL = strSQL.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(strSQL, dbconn.dbTrans, dt, param);
            }
            catch (Exception ex)
            {
                throw (ex);
            }

            return dt;
        }

        /// <summary>
        /// Inserts one header row, with GLID choosing the column set. Every statement writes the
        /// sixteen shared columns; BS adds DR_COSTCTR, CR_COSTCTR and FUNCTIONAL_AREA, and BMWL
        /// adds ShowAllowDesc. The result is whatever ExecuteNonQuery returns, and failures reach
        /// the caller as exceptions.
        /// </summary>
        public bool Insert_GLHeaderNew(BO.GLHeaderNew glHeader, DbConnect dbConn)
        {
            DataTable dt = new DataTable();
            string strSQL = "INSERT INTO GLHEADER_NEW (CATEGORY, ALLOW_CODE, [DESCRIPTION], DR_ACCOUNT, CR_ACCOUNT, [CHANGES], CREATEDUSERID, CREATEDDATE,DRCtr,CRCtr,DRProfit,CRProfit,DRBreak,DRLineID,CRBreak,CRLineID) VALUES (@Category, @AllowCode, @Description, @DrAccount, @CrAccount, @Changes, @CreatedUserId, @CreatedDate, @DrCtr, @CrCtr, @DrProfit, @CrProfit, @DrBreak, @DrLineId, @CrBreak, @CrLineId)";

            // Holds the sixteen values for the base statement. The branches below only add keys,
            // so these names must stay in step with the VALUES list of each statement.
            param = new Dictionary<string, object>
            {
                { dbConn.ParamSyntax + "Category", glHeader.Category},
                { dbConn.ParamSyntax + "AllowCode", glHeader.AllowCode },
                { dbConn.ParamSyntax + "Description", glHeader.Description },
                { dbConn.ParamSyntax + "DrAccount", glHeader.DRAccount },
                { dbConn.ParamSyntax + "CrAccount", glHeader.CRAccount },
                { dbConn.ParamSyntax + "Changes", glHeader.Changes},
                { dbConn.ParamSyntax + "CreatedUserId", glHeader.CreatedUserId},
                { dbConn.ParamSyntax + "CreatedDate", glHeader.CreatedDate},
                { dbConn.ParamSyntax + "DrCtr", glHeader.DRCtr},
                { dbConn.ParamSyntax + "CrCtr", glHeader.CRCtr},
                { dbConn.ParamSyntax + "DrProfit", glHeader.DRProfit},
                { dbConn.ParamSyntax + "CrProfit", glHeader.CRProfit},
                { dbConn.ParamSyntax + "DrBreak", glHeader.DRBreak},
                { dbConn.ParamSyntax + "DrLineId", glHeader.DRLineId},
                { dbConn.ParamSyntax + "CrBreak", glHeader.CRBreak},
                { dbConn.ParamSyntax + "CrLineId", glHeader.CRLineId}
            };

            // Any GLID other than BS or BMWL keeps the base statement and dictionary unchanged.
            if (glHeader != null && glHeader.GLID == "BS")
            {
                // Extends the column list with the cost centres and functional area, taken from
                // DRCostCentre, CRCostCentre and FunctionalArea on the object.
                strSQL = "INSERT INTO GLHEADER_NEW (CATEGORY, ALLOW_CODE, [DESCRIPTION], DR_ACCOUNT, CR_ACCOUNT, [CHANGES], CREATEDUSERID, CREATEDDATE,DRCtr,CRCtr,DRProfit,CRProfit,DRBreak,DRLineID,CRBreak,CRLineID,DR_COSTCTR,CR_COSTCTR,FUNCTIONAL_AREA) VALUES (@Category, @AllowCode, @Description, @DrAccount, @CrAccount, @Changes, @CreatedUserId, @CreatedDate, @DrCtr, @CrCtr, @DrProfit, @CrProfit, @DrBreak, @DrLineId, @CrBreak, @CrLineId, @DrCostCtr, @CrCostCtr, @FunctionalArea)";
                param.Add(dbConn.ParamSyntax + "DrCostCtr", glHeader.DRCostCentre);
                param.Add(dbConn.ParamSyntax + "CrCostCtr", glHeader.CRCostCentre);
                param.Add(dbConn.ParamSyntax + "FunctionalArea", glHeader.FunctionalArea);
            }
            else if (glHeader != null && glHeader.GLID == "BMWL")
            {
                // BMWL stores the ShowAllowDesc flag, which IsAssignmentSet later reads back.
                strSQL = "INSERT INTO GLHEADER_NEW (CATEGORY, ALLOW_CODE, [DESCRIPTION], DR_ACCOUNT, CR_ACCOUNT, [CHANGES], CREATEDUSERID, CREATEDDATE,DRCtr,CRCtr,DRProfit,CRProfit,DRBreak,DRLineID,CRBreak,CRLineID,ShowAllowDesc) VALUES (@Category, @AllowCode, @Description, @DrAccount, @CrAccount, @Changes, @CreatedUserId, @CreatedDate, @DrCtr, @CrCtr, @DrProfit, @CrProfit, @DrBreak, @DrLineId, @CrBreak, @CrLineId, @ShowAllowDesc)";
                param.Add(dbConn.ParamSyntax + "ShowAllowDesc", glHeader.ShowAllowDesc);
            }
            // Converted after the branch so that whichever statement was chosen gets the
            // connection's parameter prefix.
            strSQL = strSQL.Replace("@", dbConn.ParamSyntax);

            try
            {
                return dbConn.ExecuteNonQuery(strSQL, true, param);
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reports whether ShowAllowDesc is "Y" for a category and allowance code. The value is
        /// trimmed but compared case-sensitively, so " Y " counts while "y" or "N" do not. No row,
        /// or a NULL value, gives false.
        /// </summary>
        public bool IsAssignmentSet(BO.GLHeaderNew glHeader, DbConnect dbConn)
        {
            DataTable dt = new DataTable();
            // Filters on both category and allowance code; if several rows match, only the first
            // one the query returns is examined.
            string strSQL = @"  SELECT ShowAllowDesc FROM GLHEADER_NEW WHERE CATEGORY = @Category AND ALLOW_CODE = @AllowCode";
            param = new Dictionary<string, object>
            {
                { dbConn.ParamSyntax + "Category", glHeader.Category },
                { dbConn.ParamSyntax + "AllowCode", glHeader.AllowCode }
            };
            
            strSQL = strSQL.Replace("@", dbConn.ParamSyntax);
            try
            {
                dbConn.FillTable(strSQL, dbConn.dbTrans, dt, param);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The tests stop at the first false one, so Rows[0] is read only when a row exists and
            // ToString is called only on a non-NULL value.
            return (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["ShowAllowDesc"] != DBNull.Value && dt.Rows[0]["ShowAllowDesc"].ToString().Trim() == "Y");
        }        
    }
}
