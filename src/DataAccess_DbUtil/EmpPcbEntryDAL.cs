/*
 * Data access for the payroll monthly tax deduction (PCB) screens, issuing parameterised SQL
 * Server text through a caller-supplied DbConnect. Each method builds one SQL batch and hands it,
 * together with the caller's param dictionary, to FillTable, ExecuteNonQuery or ExecuteScalar, so
 * the dictionary must carry every @ name the batch uses. The main tables are TAXCAL_F (per-period
 * tax calculation rows), EMP_TAXREF_MY (per-employee refund and rebate entries), PCBREF_TBL_MY
 * (refund code setup), PCB_F_MY (wage bracket factors) and EMPTP2. A few methods add a temporary
 * key to the caller's dictionary and remove it again after the query, so that one dictionary can
 * be reused across calls. The class also keeps a row cursor (Rewind, then MoveNext) as instance
 * state, so one instance should not walk two tables at the same time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Lorrerex.DbUtil;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class EmpPcbEntryDAL
    {
        public DataTable TaxCalF_Get(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            // Service length counts the login month as served. With m = months from HIRED_DATE to
            // @LoginPeriod: for m = 14, m % 12 = 2, so SER_YEAR = 1 and SER_MONTH = 3; for m = 23,
            // m % 12 = 11, so SER_YEAR = 23/12 + 1 = 2 and SER_MONTH = ''. The two SELECTs are
            // combined by position, so every literal in the HEADER part lines up with the column
            // at the same place in the TRANSACTION part, and a column added to one part must be
            // added to the other. UNION also drops rows that are exact duplicates. The header puts
            // '' in PERIOD and EMPCODE, so under ORDER BY EMPCODE, PERIOD it sorts ahead of the
            // transaction rows.
            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    'TRANSACTION' AS PART, (CASE WHEN (DATEDIFF(M, HIRED_DATE,@LoginPeriod) % 12)=11 THEN (DATEDIFF(M, HIRED_DATE, @LoginPeriod) / 12)+1 ELSE (DATEDIFF(M, HIRED_DATE, @LoginPeriod) / 12) END)SER_YEAR, " +
            "\n    (CASE WHEN (DATEDIFF(M, HIRED_DATE, @LoginPeriod) % 12)=11 THEN '' ELSE (DATEDIFF(M, HIRED_DATE, @LoginPeriod) % 12)+1 END)SER_MONTH," +
            "\n    dbo.EMPLOYEE.HIRED_DATE, PERIOD, CYCLE, EMPCODE, TAX_TYPE, RTRIM(DESCRIPTION) AS DESCRIPTION, TAX_CATEGORY," +
            "\n    TAX_WAGE, TAX_EXEMPT," +
            "\n    MAX_RELIEF, EPF_RELIEF, TP1_RELIEF, CUR_RELIEF," +
            "\n    F_K, F_K1, F_K2, F_KT," +
            "\n    F_N," +
            "\n    F_Y, F_Y1, F_Y2, F_YT," +
            "\n    F_D, F_S, F_C," +
            "\n    F_ELP, F_LP1," +
            "\n    F_P, F_M, F_R, F_B, F_Z, F_X," +
            "\n    GROSS_TAX_AMT, CUR_ZAKAT_AMT, NETT_TAX_AMT, TAX_YEAR_AMT," +
            "\n    P01, P02, P03, P04, P05, P06, P07," +
            "\n    STATUS, MODIFIED_BY, MODIFIED_DATE, REMARKS" +
            "\nFROM" +
            "\n    dbo.TAXCAL_F" +
            "\n    INNER JOIN dbo.EMPLOYEE ON dbo.TAXCAL_F.EMPCODE = dbo.EMPLOYEE.EMP_NO" +
            "\nWHERE" +
            "\n    EMPCODE = @EMPCODE AND" +
            "\n    PERIOD BETWEEN @Period1 AND @Period2 AND" +
            "\n    dbo.TAXCAL_F.[STATUS] = 'A'" +

            "\n\nUNION" +

            "\n\nSELECT" +
            "\n    'HEADER' AS PART, (CASE WHEN (DATEDIFF(M, HIRED_DATE,@LoginPeriod) % 12)=11 THEN (DATEDIFF(M, HIRED_DATE,@LoginPeriod) / 12)+1 ELSE (DATEDIFF(M, HIRED_DATE,@LoginPeriod) / 12) END)SER_YEAR, " +
            "\n    (CASE WHEN (DATEDIFF(M, HIRED_DATE,@LoginPeriod) % 12)=11 THEN '' ELSE (DATEDIFF(M, HIRED_DATE,@LoginPeriod) % 12)+1 END)SER_MONTH," +
            "\n    dbo.EMPLOYEE.HIRED_DATE, '', '', '', '', '', ''," +
            "\n    0, 0," +
            "\n    0, 0, 0, 0," +
            "\n    0, 0, 0, 0," +
            "\n    0," +
            "\n    0, 0, 0, 0," +
            "\n    0, 0, 0," +
            "\n    0, 0," +
            "\n    0, 0, 0, 0, 0, 0," +
            "\n    0, 0, 0, 0," +
            "\n    0, 0, 0, 0, 0, 0, 0," +
            "\n    '', '', NULL, ''" +
            "\nFROM" +
            "\n    EMPLOYEE" +
            "\nWHERE" +
            "\n    EMP_NO = @EMPCODE" +
            "\nORDER BY" +
            "\n    EMPCODE, PERIOD" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        public DataTable TaxCalF_Get_By_EmpCode_TaxType_Period_Status(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(SUM(F_K1 + F_KT), 0) AS TOT_RELIEF" +
            "\nFROM" +
            "\n    dbo.TAXCAL_F" +
            "\nWHERE" +
            "\n    EMPCODE = @EMPCODE AND PERIOD BETWEEN @PERIOD1 AND @PERIOD2 AND TAX_TYPE = 'X' AND [STATUS] = 'A';" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Same filter as the relief total above, but sums F_Y1 + F_YT into TOT_TAX_WAGE. It
        /// returns one row, with 0 when nothing matches.
        /// </summary>
        public DataTable TaxCalF_Get_TotalTaxWage(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(SUM(F_Y1 + F_YT), 0) AS TOT_TAX_WAGE" +
            "\nFROM" +
            "\n    dbo.TAXCAL_F" +
            "\nWHERE" +
            "\n    EMPCODE = @EMPCODE AND PERIOD BETWEEN @PERIOD1 AND @PERIOD2 AND TAX_TYPE = 'X' AND [STATUS] = 'A';" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        public void TaxCalF_Save(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            // The CATCH block rolls back any open transaction, then re-raises the original message
            // at severity 16 so that the call fails on the client side instead of ending silently.
            strSql = "BEGIN TRY" +

            "\n\n    BEGIN TRAN;" +

            "\n\n        DELETE dbo.TAXCAL_F WHERE EMPCODE = @EMPCODE AND PERIOD = @PERIOD;" +

            "\n\n        INSERT INTO [dbo].[TAXCAL_F]" +
            "\n            ([EMPCODE],[PERIOD],[CYCLE],[TAX_TYPE],[DESCRIPTION],[TAX_CATEGORY],[TAX_WAGE],[MAX_RELIEF],[EPF_RELIEF],[TP1_RELIEF],[CUR_RELIEF],"+

            "\n            [F_K],[F_K1],[F_K2],[F_KT],[F_N],[F_Y],[F_Y1],[F_Y2],[F_YT],[F_D],[F_S],[F_C],[F_ELP],[F_LP1],[F_P],"+
            "\n            [F_M],[F_R],[F_B],[F_Z],[F_X],[GROSS_TAX_AMT],[CUR_ZAKAT_AMT],[NETT_TAX_AMT],[TAX_YEAR_AMT],"+

            "\n            [STATUS],[MODIFIED_BY],[MODIFIED_DATE],[REMARKS],[TAX_EXEMPT],[ADDPAY_EXEMPT],[F_DU],[F_SU],[ADDEPF],[NEGATIVE_YT],[NEGATIVE_KT]," +

            "\n            [P01],[P02],[P03],[P04],[P05],[P06],[P07])" +

            "\n        VALUES" +
            "\n            (@EMPCODE,@PERIOD,@CYCLE,@TAX_TYPE,@DESCRIPTION,@TAX_CATEGORY,@TAX_WAGE,@MAX_RELIEF,@EPF_RELIEF,@TP1_RELIEF,@CUR_RELIEF," +
            "\n            @F_K,@F_K1,@F_K2,@F_KT,@F_N,@F_Y,@F_Y1,@F_Y2,@F_YT,@F_D,@F_S,@F_C,@F_ELP,@F_LP1,@F_P," +
            "\n            @F_M,@F_R,@F_B,@F_Z,@F_X,@GROSS_TAX_AMT,@CUR_ZAKAT_AMT,@NETT_TAX_AMT,@TAX_YEAR_AMT," +
            "\n            @STATUS,@MODIFIED_BY,@MODIFIED_DATE,@REMARKS,@TAX_EXEMPT,@ADDPAY_EXEMPT,@F_DU,@F_SU,@ADDEPF,@NEGATIVE_YT,@NEGATIVE_KT," +
            "\n            @P01,@P02,@P03,@P04,@P05,@P06,@P07);" +

            "\n\n    COMMIT TRAN;" +

            "\n\nEND TRY" +
            "\nBEGIN CATCH" +
            "\n    IF(@@TRANCOUNT > 0)" +
            "\n        ROLLBACK TRAN;" +
            "\n    DECLARE @ErrMsg NVARCHAR(4000) = ERROR_MESSAGE();" +
            "\n    RAISERROR('%s', 16, 1, @ErrMsg);" +
            "\nEND CATCH";

            dbconn.ExecuteNonQuery(strSql, false, param);
        }

        public int TaxCalF_Delete_ZeroPeriod(DbConnect dbconn, Dictionary<string, object> param)
        {
            int intRowAffected = 0;

            string strSql;

            // @@ROWCOUNT is read straight after the DELETE, before any other statement can reset
            // it, and is returned as the single scalar value.
            strSql =
            "DELETE dbo.TAXCAL_F WHERE EMPCODE = @EMPCODE AND PERIOD = @PERIOD;" +
            "\nSELECT @@ROWCOUNT AS DELETED;";

            dbconn.ExecuteScalar(strSql, false, ref intRowAffected, param);

            return intRowAffected;
        }

        public DataTable Emp_TaxRef_My_Get(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ID, RTRIM(EMPCODE) AS EMPCODE, [YEAR], PERIOD, ISNULL(REFUND_CODE, '') AS REFUND_CODE, REFUND_DATE, ISNULL(AMOUNT, 0.00) AS AMOUNT, ISNULL(LTRIM(RTRIM(REMARKS)), '') AS REMARKS, ISNULL(LTRIM(RTRIM(REFERENCE)), '') AS REFERENCE, ISNULL([STATUS], '') AS [STATUS], ISNULL(LTRIM(RTRIM(APPROVAL)), '') AS APPROVAL, ISNULL(LTRIM(RTRIM(APPROVED_BY)), '') AS APPROVED_BY, APPROVED_DATE, ISNULL(LTRIM(RTRIM(MODIFIED_BY)), '') AS MODIFIED_BY, MODIFIED_DATE" +
            "\nFROM" +
            "\n    dbo.EMP_TAXREF_MY" +
            "\nWHERE" +
            "\n    EMPCODE = @EMPCODE AND" +
            "\n    [YEAR] = @YEAR;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        public DataTable GetTaxRefundCurrentDeductionAmtByCode(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(SUM(AMOUNT), 0) AS TOTAL_AMT" +
            "\nFROM" +
            "\n    EMP_TAXREF_MY" +
            "\nWHERE" +
            "\n    [YEAR] = @YEAR AND" +
            "\n    EMPCODE = @EMPCODE AND" +
            "\n    PERIOD = @LoginPeriod AND" +
            "\n    REFUND_CODE = @REFUND_CODE AND" +
            "\n    APPROVAL = @APPROVAL;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);
            return dt;
        }

        /// <summary>
        /// ID is not in the column list, so the database supplies it. All fourteen other columns
        /// must be present in param.
        /// </summary>
        public void Emp_TaxRef_My_Save(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            strSql =

            "INSERT INTO dbo.EMP_TAXREF_MY (EMPCODE, [YEAR], PERIOD, REFUND_CODE, REFUND_DATE, AMOUNT, REMARKS, REFERENCE, [STATUS], APPROVAL, APPROVED_BY, APPROVED_DATE, MODIFIED_BY, MODIFIED_DATE)" +

            "\nVALUES (@EMPCODE, @YEAR, @PERIOD, @REFUND_CODE, @REFUND_DATE, @AMOUNT, @REMARKS, @REFERENCE, @STATUS, @APPROVAL, @APPROVED_BY, @APPROVED_DATE, @MODIFIED_BY, @MODIFIED_DATE);";

            dbconn.ExecuteNonQuery(strSql, false, param);
        }

        /// <summary>
        /// Removes a single refund entry by its ID. Nothing happens when the ID does not exist.
        /// </summary>
        public void Emp_TaxRef_My_Delete(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            strSql = "DELETE dbo.EMP_TAXREF_MY WHERE ID = @ID;";

            dbconn.ExecuteNonQuery(strSql, false, param);
        }

        /// <summary>
        /// Rewrites every editable column of the entry with the given ID. EMPCODE and YEAR are left
        /// as stored, so an entry cannot be moved to another employee or year through this call.
        /// </summary>
        public void Emp_TaxRef_My_Update(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            strSql =

            "SET NOCOUNT ON;" +

            "\n\nUPDATE" +
            "\n    dbo.EMP_TAXREF_MY" +
            "\nSET" +
            "\n    PERIOD = @PERIOD, REFUND_CODE = @REFUND_CODE, REFUND_DATE = @REFUND_DATE, AMOUNT = @AMOUNT," +
            "\n    REMARKS = @REMARKS, REFERENCE = @REFERENCE, [STATUS] = @STATUS, APPROVAL = @APPROVAL, APPROVED_BY = @APPROVED_BY," +
            "\n    APPROVED_DATE = @APPROVED_DATE, MODIFIED_BY = @MODIFIED_BY, MODIFIED_DATE = @MODIFIED_DATE" +
            "\nWHERE" +
            "\n    ID = @ID;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.ExecuteNonQuery(strSql, false, param);
        }

        /// <summary>
        /// Returns the refund code setup for one year, status and category, ordered by REFUND_CODE.
        /// </summary>
        public DataTable PcbRef_Tbl_My_Get(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    YEAR," +
            "\n    REFUND_CODE," +
            "\n    [DESCRIPTION]," +
            "\n    CATEGORY," +
            "\n    [TYPE]," +
            "\n    LINE_NO," +
            "\n    MAX_REFUND," +
            "\n    [STATUS]," +
            "\n    IS_GROUP," +
            "\n    GROUP_CODE" +
            "\nFROM" +
            "\n    dbo.PCBREF_TBL_MY" +
            "\nWHERE" +
            "\n    [YEAR] = @YEAR AND [STATUS] = @STATUS AND CATEGORY = @CATEGORY" +
            "\nORDER BY" +
            "\n    [YEAR], REFUND_CODE;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        public DataTable GetPCBRefundMaxRefund(DbConnect dbconn, Dictionary<string, object> param, string REFUND_CODE)
        {
            string strSql;

            DataTable dt = new DataTable();

            param.Add("REFUND_CODE", REFUND_CODE);

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    MAX_REFUND" +
            "\nFROM" +
            "\n    dbo.PCBREF_TBL_MY" +
            "\nWHERE" +
            "\n    [YEAR] = @YEAR AND REFUND_CODE = @REFUND_CODE AND [STATUS] = 'A';" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            // Removing the temporary key lets the same dictionary be passed to another method that
            // adds REFUND_CODE.
            param.Remove("REFUND_CODE");

            return dt;
        }

        public DataTable PcbRef_Tbl_My_Get_By_RefundCode(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    YEAR," +
            "\n    REFUND_CODE," +
            "\n    [DESCRIPTION]," +
            "\n    CATEGORY," +
            "\n    [TYPE]," +
            "\n    LINE_NO," +
            "\n    MAX_REFUND," +
            "\n    [STATUS]," +
            "\n    IS_GROUP," +
            "\n    GROUP_CODE" +
            "\nFROM" +
            "\n    dbo.PCBREF_TBL_MY" +
            "\nWHERE" +
            "\n    [YEAR] = @YEAR AND" +
            "\n    [STATUS] = @STATUS AND" +
            "\n    CATEGORY = @CATEGORY AND" +
            "\n    REFUND_CODE = @REFUND_CODE" +
            "\nORDER BY" +
            "\n    [YEAR], REFUND_CODE;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        public DataTable Emp_TaxRef_My_Join_PcbRefTbl_Get_By_EmpCode_Year_Period_GroupCode(DbConnect dbconn, Dictionary<string, object> param, string GROUP_CODE)
        {
            string strSql;

            DataTable dt = new DataTable();

            param.Add("GROUP_CODE", GROUP_CODE);

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(SUM(EMP_TAXREF_MY.AMOUNT), 0) AS TOT_AMT" +
            "\nFROM" +
            "\n    EMP_TAXREF_MY" +
            "\n    INNER JOIN PCBREF_TBL_MY ON EMP_TAXREF_MY.YEAR = PCBREF_TBL_MY.YEAR AND EMP_TAXREF_MY.REFUND_CODE = PCBREF_TBL_MY.REFUND_CODE" +
            "\nWHERE" +
            "\n    EMP_TAXREF_MY.EMPCODE = @EMPCODE AND EMP_TAXREF_MY.YEAR = @YEAR AND EMP_TAXREF_MY.PERIOD = @LoginPeriod AND PCBREF_TBL_MY.GROUP_CODE = @GROUP_CODE;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            param.Remove("GROUP_CODE");

            return dt;
        }

        /// <summary>
        /// Returns one row per refund code with its current-period total, limited to approved
        /// entries whose setup row is active, non-group (IS_GROUP 'N') and of TYPE 'D'. When
        /// nothing qualifies the table is empty rather than holding a zero row, because GROUP BY
        /// yields no groups.
        /// </summary>
        public DataTable GetCurMthTaxRefundDeductionNonGroup(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    EMP_TAXREF_MY.REFUND_CODE," +
            "\n    ISNULL(SUM(EMP_TAXREF_MY.AMOUNT), 0) AS TOTAL_AMT" +
            "\nFROM" +
            "\n    EMP_TAXREF_MY" +
            "\n    INNER JOIN PCBREF_TBL_MY ON EMP_TAXREF_MY.YEAR = PCBREF_TBL_MY.YEAR AND EMP_TAXREF_MY.REFUND_CODE = PCBREF_TBL_MY.REFUND_CODE" +
            "\nWHERE" +
            "\n    EMP_TAXREF_MY.EMPCODE = @EMPCODE AND EMP_TAXREF_MY.YEAR = @YEAR AND EMP_TAXREF_MY.PERIOD = @LoginPeriod AND EMP_TAXREF_MY.APPROVAL = 'Y' AND PCBREF_TBL_MY.STATUS = 'A' AND PCBREF_TBL_MY.IS_GROUP = 'N' AND PCBREF_TBL_MY.TYPE = 'D'" +
            "\nGROUP BY" +
            "\n    EMP_TAXREF_MY.REFUND_CODE" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Reads the employee's family and disability fields used by the tax calculation. The INNER
        /// JOIN returns no row when the employee has no EMP_PAYITEM_MY record. The caller reads the
        /// columns under the alias names given here, not the stored column names. HIRED_DATE is not
        /// wrapped in ISNULL and can be DBNull.
        /// </summary>
        public DataTable Employee_Get(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(dbo.EMPLOYEE.DEPENDENT_CHILD, 0) AS DEPENDENT_CHILD," +
            "\n    ISNULL(dbo.EMPLOYEE.MARITAL_STATUS, '') AS MARITAL_STATUS," +
            "\n    ISNULL(dbo.EMPLOYEE.WIFE_WORK_STATUS, '') AS WIFE_WORK_STATUS," +
            "\n    dbo.EMPLOYEE.HIRED_DATE," +
            "\n    ISNULL(dbo.EMP_PAYITEM_MY.PCB_TYPE, '') AS PCB_TYPE," +
            "\n    ISNULL(dbo.EMP_PAYITEM_MY.DISABLE_INDVIDUAL, '') AS DISABLEDINDIVIDUAL," +
            "\n    ISNULL(dbo.EMP_PAYITEM_MY.DISABLE_SPOUSE, '') AS DISABLEDSPOUSE," +
            "\n    ISNULL(dbo.EMP_PAYITEM_MY.REF_ENDRERIOD, '') AS REF_ENDRERIOD" +

            "\nFROM" +
            "\n    dbo.EMPLOYEE" +
            "\n    INNER JOIN dbo.EMP_PAYITEM_MY ON dbo.EMPLOYEE.EMP_NO = dbo.EMP_PAYITEM_MY.EMP_NO" +
            "\nWHERE" +
            "\n    dbo.EMPLOYEE.EMP_NO = @EMPCODE;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        public DataTable Pcb_F_Get(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(MAX(F_D), 0) AS F_D, ISNULL(MAX(F_S), 0) AS F_S, ISNULL(MAX(F_C), 0) AS F_C, ISNULL(MAX(F_DU), 0) AS F_DU, ISNULL(MAX(F_SU), 0) AS F_SU, ISNULL(MAX(F_M), 0) AS F_M, ISNULL(MAX(F_R), 0) AS F_R, ISNULL(MAX(F_B), 0) AS F_B" +
            "\nFROM" +
            "\n    dbo.PCB_F_MY" +
            "\nWHERE" +
            "\n    [YEAR] = @YEAR AND" +
            "\n    TAX_CATEGORY = @TAX_CATEGORY AND" +
            "\n    (TAXWAGES_FROM <= @TAXWAGES AND TAXWAGES_TO >= @TAXWAGES);" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Totals F_LP1 over the employee's active TAX_TYPE 'X' rows in the period range, with 0
        /// when none match.
        /// </summary>
        public DataTable GetAccumulatedELPDeduction(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(SUM(F_LP1), 0) AS TOT_AMT" +
            "\nFROM" +
            "\n    dbo.TAXCAL_F" +
            "\nWHERE" +
            "\n    EMPCODE = @EMPCODE AND PERIOD BETWEEN @PERIOD1 AND @PERIOD2 AND TAX_TYPE = 'X' AND [STATUS] = 'A';" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        public DataTable GetTaxRefundAccumAmt(DbConnect dbconn, Dictionary<string, object> param, string REFUND_CODE)
        {
            string strSql;

            DataTable dt = new DataTable();

            param.Add("REFUND_CODE", REFUND_CODE);

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(SUM(AMOUNT), 0) AS TOTAL_AMT" +
            "\nFROM" +
            "\n    dbo.EMP_TAXREF_MY" +
            "\nWHERE" +
            "\n    [YEAR] = @YEAR AND" +
            "\n    EMPCODE = @EMPCODE AND" +
            "\n    PERIOD BETWEEN @PERIOD1 AND @PERIOD2 AND" +
            "\n    REFUND_CODE = @REFUND_CODE AND" +
            "\n    APPROVAL = 'Y';" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            param.Remove("REFUND_CODE");

            return dt;
        }

        public DataTable EmpTaxRefMy_Get_GroupCode(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT DISTINCT" +
            "\n    dbo.PCBREF_TBL_MY.GROUP_CODE" +
            "\nFROM" +
            "\n    dbo.EMP_TAXREF_MY" +
            "\n    INNER JOIN dbo.PCBREF_TBL_MY ON EMP_TAXREF_MY.YEAR = PCBREF_TBL_MY.YEAR AND EMP_TAXREF_MY.REFUND_CODE = PCBREF_TBL_MY.REFUND_CODE" +
            "\nWHERE" +
            "\n    EMP_TAXREF_MY.EMPCODE = @EMPCODE AND" +
            "\n    EMP_TAXREF_MY.YEAR = @YEAR AND" +
            "\n    EMP_TAXREF_MY.PERIOD <= @LoginPeriod AND" +
            "\n    EMP_TAXREF_MY.APPROVAL = 'Y' AND" +
            "\n    PCBREF_TBL_MY.STATUS = 'A' AND" +
            "\n    PCBREF_TBL_MY.IS_GROUP = 'Y' AND" +
            "\n    PCBREF_TBL_MY.TYPE = 'D';" +

            "\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Returns the distinct refund codes within one group under the same year, period,
        /// approval, status and type filters as EmpTaxRefMy_Get_GroupCode, so the two queries agree
        /// on which entries count. GROUP_CODE is added and then removed around the query.
        /// </summary>
        public DataTable GetRefundCode(DbConnect dbconn, Dictionary<string, object> param, string GROUP_CODE)
        {
            string strSql;

            DataTable dt = new DataTable();

            param.Add("GROUP_CODE", GROUP_CODE);

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT DISTINCT" +
            "\n    dbo.PCBREF_TBL_MY.REFUND_CODE" +
            "\nFROM" +
            "\n    dbo.EMP_TAXREF_MY" +
            "\n    INNER JOIN dbo.PCBREF_TBL_MY ON EMP_TAXREF_MY.YEAR = PCBREF_TBL_MY.YEAR AND EMP_TAXREF_MY.REFUND_CODE = PCBREF_TBL_MY.REFUND_CODE" +
            "\nWHERE" +
            "\n    EMP_TAXREF_MY.EMPCODE = @EMPCODE AND" +
            "\n    EMP_TAXREF_MY.YEAR = @YEAR AND" +
            "\n    EMP_TAXREF_MY.PERIOD <= @LoginPeriod AND" +
            "\n    EMP_TAXREF_MY.APPROVAL = 'Y' AND" +
            "\n    PCBREF_TBL_MY.STATUS = 'A' AND" +
            "\n    PCBREF_TBL_MY.IS_GROUP = 'Y' AND" +
            "\n    PCBREF_TBL_MY.TYPE = 'D' AND" +
            "\n    PCBREF_TBL_MY.GROUP_CODE = @GROUP_CODE;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            param.Remove("GROUP_CODE");

            return dt;
        }

        /// <summary>
        /// Sums CUR_ZAKAT_AMT over active rows whose TAX_TYPE is not 'X', the opposite split from
        /// the relief, wage and ELP totals. Rows with a NULL TAX_TYPE fail the &lt;&gt; test and
        /// are left out as well.
        /// </summary>
        public DataTable GetAccumulatedZakat(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(SUM(CUR_ZAKAT_AMT), 0) AS TOT_ZAKAT" +
            "\nFROM" +
            "\n    dbo.TAXCAL_F" +
            "\nWHERE" +
            "\n    EMPCODE = @EMPCODE AND PERIOD BETWEEN @PERIOD1 AND @PERIOD2 AND TAX_TYPE <> 'X' AND [STATUS] = 'A';" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Returns every stored column of the employee's TAXCAL_F rows for one exact period, with
        /// no status or TAX_TYPE filter. The column set follows the table, not a fixed list.
        /// </summary>
        public DataTable GetPrevEmploymentPayData(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    *" +
            "\nFROM" +
            "\n    dbo.TAXCAL_F" +
            "\nWHERE" +
            "\n    EMPCODE = @EMPCODE AND" +
            "\n    PERIOD = @PERIOD;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Totals NETT_TAX_AMT with the same non-'X', active filter as GetAccumulatedZakat, and
        /// returns 0 when nothing matches.
        /// </summary>
        public DataTable GetAccumulatedNETTPCB(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(SUM(NETT_TAX_AMT), 0) AS TOT_NETT_TAX" +
            "\nFROM" +
            "\n    dbo.TAXCAL_F" +
            "\nWHERE" +
            "\n    EMPCODE = @EMPCODE AND" +
            "\n    PERIOD BETWEEN @PERIOD1 AND @PERIOD2 AND" +
            "\n    TAX_TYPE <> 'X' AND" +
            "\n    [STATUS] = 'A';" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Totals approved current-period entries whose setup row is active, non-group, of TYPE 'R'
        /// and tagged with GROUP_CODE 'ZAKAT'. It returns one row, with 0 when there are none.
        /// </summary>
        public DataTable GetCurMthTaxRebetManualZakat(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT " +
            "\n    ISNULL(SUM(dbo.EMP_TAXREF_MY.AMOUNT), 0) AS TOTAL_AMT" +
            "\nFROM" +
            "\n    dbo.EMP_TAXREF_MY" +
            "\n    INNER JOIN dbo.PCBREF_TBL_MY ON dbo.EMP_TAXREF_MY.YEAR = dbo.PCBREF_TBL_MY.YEAR AND dbo.EMP_TAXREF_MY.REFUND_CODE = dbo.PCBREF_TBL_MY.REFUND_CODE" +
            "\nWHERE" +
            "\n    dbo.EMP_TAXREF_MY.EMPCODE = @EMPCODE AND" +
            "\n    dbo.EMP_TAXREF_MY.YEAR = @YEAR AND" +
            "\n    dbo.EMP_TAXREF_MY.PERIOD = @LoginPeriod AND" +
            "\n    dbo.EMP_TAXREF_MY.APPROVAL = 'Y' AND" +
            "\n    dbo.PCBREF_TBL_MY.STATUS = 'A' AND" +
            "\n    dbo.PCBREF_TBL_MY.IS_GROUP = 'N' AND" +
            "\n    dbo.PCBREF_TBL_MY.TYPE = 'R' AND" +
            "\n    dbo.PCBREF_TBL_MY.GROUP_CODE = 'ZAKAT';" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        public DataTable GetTaxExemption(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    dbo.ALLOWNCE.TAX_EXEMPT_CODE," +
            "\n    ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS TOT_AMT" +
            "\nFROM" +
            "\n    dbo.P_HTRX" +
            "\n    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE" +
            "\n    INNER JOIN dbo.TAXEXMP_TBL ON dbo.TAXEXMP_TBL.TAX_EXEMPT_CODE = dbo.ALLOWNCE.TAX_EXEMPT_CODE" +
            "\nWHERE" +
            "\n    dbo.P_HTRX.EMPCODE = @EMPCODE AND" +
            "\n    dbo.P_HTRX.PERIOD = @PERIOD AND" +
            "\n    dbo.ALLOWNCE.[YEAR] = @YEAR AND" +
            "\n    dbo.ALLOWNCE.IS_PCB = 'T' AND" +
            "\n    dbo.TAXEXMP_TBL.[YEAR] = @YEAR AND" +
            "\n    dbo.TAXEXMP_TBL.[STATUS] = 'A' AND" +
            "\n    dbo.TAXEXMP_TBL.[TYPE] = 'P'" +
            "\nGROUP BY" +
            "\n    dbo.ALLOWNCE.TAX_EXEMPT_CODE" +
            "\nORDER BY" +
            "\n    dbo.ALLOWNCE.TAX_EXEMPT_CODE;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        public DataTable GetTaxExemptMaxLimit(DbConnect dbconn, Dictionary<string, object> param, string TaxExemptCode)
        {
            string strSql;

            DataTable dt = new DataTable();

            param.Add("TAX_EXEMPT_CODE", TaxExemptCode);

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(MAX_EXEMPTION, 0) AS MAX_EXEMPTION" +
            "\nFROM" +
            "\n    dbo.TAXEXMP_TBL" +
            "\nWHERE" +
            "\n    [YEAR] = @YEAR AND" +
            "\n    TAX_EXEMPT_CODE = @TAX_EXEMPT_CODE AND" +
            "\n    [STATUS] = @STATUS;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            param.Remove("TAX_EXEMPT_CODE");
        
            return dt;
        }

        public DataTable GetTaxExemptAccumAmt(DbConnect dbconn, Dictionary<string, object> param, string TaxExemptCode)
        {
            string strSql;

            DataTable dt = new DataTable();

            param.Add("TAX_EXEMPT_CODE", TaxExemptCode);

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    ISNULL(SUM(dbo.P_HTRX.AMT_EE), 0) AS TOTAL_AMT" +
            "\nFROM" +
            "\n    dbo.P_HTRX" +
            "\n    INNER JOIN dbo.ALLOWNCE ON dbo.P_HTRX.PAYCODE = dbo.ALLOWNCE.ALLOW_CODE" +
            "\nWHERE" +
            "\n    dbo.ALLOWNCE.[YEAR] = @YEAR AND" +
            "\n    dbo.P_HTRX.EMPCODE = @EMPCODE AND" +
            "\n    dbo.P_HTRX.PERIOD BETWEEN @PERIOD1 AND @PERIOD2 AND" +
            "\n    dbo.ALLOWNCE.TAX_EXEMPT_CODE = @TAX_EXEMPT_CODE;" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            param.Remove("TAX_EXEMPT_CODE");

            return dt;
        }

        public DataTable EmpTp2_Get_By_EmpNo(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            DataTable dt = new DataTable();

            strSql = "SET NOCOUNT ON;" +

            "\n\nSELECT" +
            "\n    *" +
            "\nFROM" +
            "\n    dbo.EmpTp2" +
            "\nWHERE" +
            "\n    EMP_NO = @EMP_NO" +
            "\nORDER BY" +
            "\n    EMP_NO, PERIOD, [CODE];" +

            "\n\nSET NOCOUNT OFF;";

            dbconn.FillTable(strSql, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// Inserts one EMPTP2 row unless the same employee, period and code already exist. In that
        /// case it raises an error whose message text is '1', which the caller can test to tell a
        /// duplicate from other failures. REMARK is copied from the matching refund code
        /// description and stays NULL when no setup row exists for that year and code.
        /// </summary>
        public void EmpTp2_Save(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            strSql =

            "IF EXISTS(SELECT 1 FROM dbo.EMPTP2 WHERE EMP_NO = @EMP_NO AND PERIOD = @PERIOD AND [CODE] = @CODE)" +
            "\n    RAISERROR('1', 16, 1, 100);" +
            "\nELSE" +

            "\n    INSERT INTO [dbo].[EMPTP2]" +
            "\n        (EMP_NO, [YEAR], PERIOD, [CODE], AMOUNT, REMARK, CreateDate, CreateUser, ModifyDate, ModifyUser)" +
            "\n    VALUES" +
            "\n        (@EMP_NO, @YEAR, @PERIOD, @CODE, @AMOUNT, (SELECT [DESCRIPTION] FROM dbo.PCBREF_TBL_MY WHERE [YEAR] = @YEAR AND REFUND_CODE = @CODE)," +
            "\n        @CreateDate, @CreateUser, @ModifyDate, @ModifyUser);";

            dbconn.ExecuteNonQuery(strSql, false, param);
        }

        public void EmpTp2_Update(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            strSql = string.Empty;

            if (param["DuplicateChecking"].ToString() == "1")
            {
                strSql = 
                "IF EXISTS(SELECT 1 FROM dbo.EMPTP2 WHERE EMP_NO = @EMP_NO AND PERIOD = @PERIOD AND [CODE] = @CODE)" +
                "\n    RAISERROR('1', 16, 1, 100);" +
                "\nELSE\n";
            }

            // Appended after the optional IF ... ELSE prefix, so this single UPDATE becomes the
            // ELSE branch when the check is present and runs on its own otherwise. The leading
            // spaces keep the statements apart.
            strSql +=
                "    UPDATE" +
                "\n        [dbo].[EMPTP2]" +
                "\n    SET" +
                "\n        PERIOD = @PERIOD," +
                "\n        [CODE] = @CODE," +
                "\n        REMARK = (SELECT [DESCRIPTION] FROM dbo.PCBREF_TBL_MY WHERE [YEAR] = @YEAR AND REFUND_CODE = @CODE)," +
                "\n        AMOUNT = @AMOUNT, ModifyDate = @ModifyDate, ModifyUser = @ModifyUser" +
                "\n    WHERE" +
                "\n        RecId = @RecId;";

            dbconn.ExecuteNonQuery(strSql, false, param);
        }

        /// <summary>
        /// Deletes one EMPTP2 row by RecId. A RecId that does not exist affects nothing.
        /// </summary>
        public void EmpTp2_Delete(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            strSql = "DELETE" +
            "\n    [dbo].[EMPTP2]" +
            "\nWHERE" +
            "\n    [RecId] = @RecId;";

            dbconn.ExecuteNonQuery(strSql, false, param);
        }

        public void EmpTp2_Generate(DbConnect dbconn, Dictionary<string, object> param)
        {
            string strSql;

            // PERIOD is @YEAR followed by the loop month padded to two digits. STR(@i, 2)
            // right-aligns the number in two characters and REPLACE turns the leading space into a
            // zero, so month 1 gives '01' and month 12 gives '12'.
            strSql =

            "DECLARE" +
            "\n@i INT = 1;" +

            "\n\nBEGIN TRY" +

            "\n\n    BEGIN TRAN;" +

            "\n\n        DELETE dbo.EMPTP2 WHERE EMP_NO = @EMP_NO AND [YEAR] = @YEAR;" +

            "\n\n        WHILE @i <= 12" +
            "\n        BEGIN" +

            "\n\n            INSERT INTO" +
            "\n                dbo.EMPTP2 (EMP_NO, [YEAR], PERIOD, [CODE], AMOUNT, REMARK, CreateDate, CreateUser, ModifyDate, ModifyUser)" +
            "\n            VALUES" +
            "\n                (@EMP_NO, @YEAR, @YEAR + REPLACE(STR(@i, 2), SPACE(1), '0'), @CODE, @AMOUNT," +
            "\n                (SELECT [DESCRIPTION] FROM dbo.PCBREF_TBL_MY WHERE [YEAR] = @YEAR AND REFUND_CODE = @CODE)," +
            "\n                @CreateDate, @CreateUser, @ModifyDate, @ModifyUser);" +

            "\n\n            SET @i = @i + 1;" +

            "\n\n        END" +

            "\n\n    COMMIT TRAN;" +

            "\n\nEND TRY" +
            "\nBEGIN CATCH" +
            "\n    IF(@@TRANCOUNT > 0)" +
            "\n        ROLLBACK TRAN;" +
            "\n    DECLARE @ErrMsg NVARCHAR(4000) = ERROR_MESSAGE();" +
            "\n    RAISERROR('%s', 16, 1, @ErrMsg);" +
            "\nEND CATCH";

            dbconn.ExecuteNonQuery(strSql, false, param);
        }

        #region=========PskPchr
        public virtual bool LoadByKey(DbConnect dbconn, Dictionary<string, object> param, ref DataTable dt)
        {
            bool bResult = false;
            string strSql;
            strSql = "SELECT * FROM PCB_F_MY WHERE YEAR = @YEAR " +
                     "  AND TAX_CATEGORY = @TAX_CATEGORY;";

            dbconn.FillTable(strSql, false, ref dt, param);
            if (dt.Rows.Count > 0) 
            {
                DataRow row = dt.Rows[0];
                bResult = true;
            }
            return bResult;
        }
        #endregion

        #region=========FetchRow
        /// <summary>
        /// Cursor state shared by Rewind and MoveNext. It holds the row the cursor is on and the
        /// enumerator over the table's DefaultView, and both stay null until Rewind finds a
        /// non-empty view.
        /// </summary>
        private DataRow currentRow = null;        
        private IEnumerator enumerator = null;

        /// <summary>
        /// Resets the cursor and, for a non-null table with rows visible in its DefaultView, moves
        /// it onto the first row, so any sort or filter set on that view decides the order. A null
        /// or empty table leaves both fields null, which makes the next MoveNext return false.
        /// </summary>
        public void Rewind(ref DataTable dt)
        {
            currentRow = null;
            enumerator = null;
            
            if( dt != null)
            {
                if(dt.DefaultView.Count > 0)
                {
                    enumerator = dt.DefaultView.GetEnumerator();
                    enumerator.MoveNext();
                    DataRowView view = (DataRowView)enumerator.Current;
                    currentRow = view.Row;                    
                }                
            }
        }

        /// <summary>
        /// Advances to the next view row and returns true, or returns false at the end or when
        /// Rewind has not positioned the cursor. Rewind already consumes the first row, so the
        /// first MoveNext after it lands on the second: with three rows, MoveNext returns true,
        /// true, then false.
        /// </summary>
        public bool MoveNext()
        {
            bool result = false;
            if (enumerator != null && enumerator.MoveNext())
            {
                DataRowView view = (DataRowView)enumerator.Current;
                currentRow = view.Row;
                result = true;
            }

            return result;
        }

        #endregion
    }
}
