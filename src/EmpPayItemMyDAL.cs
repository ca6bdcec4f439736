/*
 * Reads and writes the per-employee statutory payroll row in EMP_PAYITEM_MY and the per-period
 * child records in EMPCHILD. Most methods take a dictionary whose keys match the @ names in the
 * SQL, run it on dbconn.dbTrans, and turn a non-empty dbconn.ErrMsg into an exception.
 * SaveEpayrollPage and LoadEparollMy build their own dictionary and rewrite '@' to
 * dbconn.ParamSyntax. An EMP_PAYITEM_MY row must exist, via one of the insert methods, before the
 * UPDATE methods change anything. Saving or updating a child record also copies TotalEligible into
 * DEPENDENT_CHILD.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;
namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class EmpPayItemMyDAL
    {
        public const string tablename = "EMP_PAYITEM_MY";

        public EmpPayItemMyDAL()
        {
            
        }

        #region Insert EmpPayItemMy
        /// <summary>
        /// Inserts the 21 listed columns from param entries of the same names; columns not listed
        /// get their table defaults or NULL.
        /// </summary>
        public void InsertEmpPayItemMal(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sql = @"INSERT INTO EMP_PAYITEM_MY
 (EMP_NO,EPF_CLASS,TAX_STATUS,NEW_IC,OLD_IC, 
 EPFCHECK,EPF_VOLNTRY_DESC,SOCSO_CLASS,
 IS_CHG_SOCSO,IS_SOCSO_FIRST,UNION_WORKER,
 IS_EA_OLD,
 IS_BNK_OLD,
 IS_SOCSO_OLD,
 IS_ASB_OLD,
 IS_EPF_OLD,
 IS_CP22A_OLD,
 PCB_TYPE,DISABLE_INDVIDUAL,DISABLE_SPOUSE,IS_PCB)
 VALUES(@EMP_NO,@EPF_CLASS,@TAX_STATUS,@NEW_IC,@OLD_IC, 
 @EPFCHECK,@EPF_VOLNTRY_DESC,@SOCSO_CLASS,
 @IS_CHG_SOCSO,@IS_SOCSO_FIRST,@UNION_WORKER,
 @IS_EA_OLD,
 @IS_BNK_OLD,
 @IS_SOCSO_OLD,
 @IS_ASB_OLD,
 @IS_EPF_OLD,
 @IS_CP22A_OLD,
 @PCB_TYPE,@DISABLE_INDVIDUAL,@DISABLE_SPOUSE,@IS_PCB)";
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                // A failure reported through dbconn.ErrMsg becomes an exception, so callers see it
                // as a thrown error.
                if (dbconn.ErrMsg.Trim() != string.Empty) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Creates a row holding only EMP_NO so the later UPDATE methods have a row to change.
        /// </summary>
        public void InsertEmpPayItemEmpNoMAL(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sql = @"INSERT INTO EMP_PAYITEM_MY
 (EMP_NO)
 VALUES(@EMP_NO)";
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (dbconn.ErrMsg.Trim() != string.Empty) throw new Exception(dbconn.ErrMsg.Trim());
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
        #region Update Tetapan Majikan
        /// <summary>
        /// Sets the employer SOCSO, EPF and income tax numbers for one employee. If no row has that
        /// EMP_NO, nothing changes and no error is raised.
        /// </summary>
        public void UpdateEmployerStatutory(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sql = @"UPDATE EMP_PAYITEM_MY SET ER_SOCSO_AC_NO=@ER_SOCSO_AC_NO,ER_EPF_ACC=@ER_EPF_ACC,ER_INCO_NO=@ER_INCO_NO WHERE EMP_NO=@EMP_NO";
            dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
            if (dbconn.ErrMsg.Trim() != string.Empty) throw new Exception(dbconn.ErrMsg.Trim());
        }
        #endregion
        #region SaveEmpPayItemMy
        /// <summary>
        /// Changes the caller's dictionary before running the UPDATE: an empty arrival date becomes
        /// DBNull, IS_FOREIGN_TAX is added, and the two voluntary-rate values are rewritten.
        /// </summary>
        public void SaveEmpPayItemMy(DbConnect dbconn, Dictionary<string, object> param)
        {
            // An empty arrival date is stored as NULL instead of being converted from empty text.
            if (param["IMMIGRATION_ARRIVAL_DATE"].ToString() == string.Empty)
            {
                param["IMMIGRATION_ARRIVAL_DATE"] = DBNull.Value;
            }
            // PCB_TYPE is trimmed first, so "NRES " still gives "T" and any other value gives "F".
            // Dictionary.Add throws if IS_FOREIGN_TAX is already present, for example when the
            // same dictionary is passed in a second time.
            if (param["PCB_TYPE"].ToString().Trim() == "NRES") param.Add("IS_FOREIGN_TAX", "T"); else param.Add("IS_FOREIGN_TAX", "F");

            string sql = @"UPDATE EMP_PAYITEM_MY
 SET PCB_TYPE = @PCB_TYPE,
 NREP_ENDPERIOD = @NREP_ENDPERIOD,
 REF_ENDRERIOD = @REF_ENDRERIOD,
 DISABLE_INDVIDUAL = @DISABLE_INDVIDUAL,
 DISABLE_SPOUSE = @DISABLE_SPOUSE,
 ER_INCO_NO = @ER_INCO_NO,
 TAX_STATUS = @TAX_STATUS,
 INCOME_TAX_AC_NO = @INCOME_TAX_AC_NO,
 INCOME_TAX_BRCH = @INCOME_TAX_BRCH,
 AGE_UNDER_1 = @AGE_UNDER_1,
 AGE_UNDER_2 = @AGE_UNDER_2,
 AGE_OVER_1 = @AGE_OVER_1,
 AGE_OVER_2 = @AGE_OVER_2,
 AGE_STD_1 = @AGE_STD_1,
 AGE_STD_2 = @AGE_STD_2,
 DISABLE_1 = @DISABLE_1,
 DISABLE_2 = @DISABLE_2,
 DISABLE_STD_1 = @DISABLE_STD_1,
 DISABLE_STD_2 = @DISABLE_STD_2,
 DEPENDENT_CHILD = @DEPENDENT_CHILD,
 EPF_CLASS = @EPF_CLASS,
 EPF_AC_NO = @EPF_AC_NO,
 ER_EPF_ACC = @ER_EPF_ACC,
 EPFCHECK = @EPFCHECK,
 EPF_INITIAL = @EPF_INITIAL,
 EPF_NK_NO = @EPF_NK_NO,
 EPF_VOLNTRY_DESC = @EPF_VOLNTRY_DESC,
 EPF_VOLNTRY_ER_PREC = @EPF_VOLNTRY_ER_PREC,
 EPF_VOLNTRY_EE_PREC = @EPF_VOLNTRY_EE_PREC,
 UNION_JOIN = @UNION_JOIN,
 UNION_LEFT = @UNION_LEFT,
 UNION_WORKER = @UNION_WORKER,
 SOCSO_CLASS = @SOCSO_CLASS,
 IS_CHG_SOCSO = @IS_CHG_SOCSO,
 SOCSO_AC_NO = @SOCSO_AC_NO,
 SOCSO_SSN = @SOCSO_SSN,
 ER_SOCSO_AC_NO = @ER_SOCSO_AC_NO,
 SOCSO_RACE_CODE = @SOCSO_RACE_CODE,
 IS_SOCSO_FIRST = @IS_SOCSO_FIRST,
 IS_EA_OLD = @IS_EA_OLD,
 IS_BNK_OLD = @IS_BNK_OLD,
 IS_SOCSO_OLD = @IS_SOCSO_OLD,
 IS_ASB_OLD = @IS_ASB_OLD,
 IS_EPF_OLD = @IS_EPF_OLD,
 IS_CP22A_OLD = @IS_CP22A_OLD,
 ASB_AC_NO = @ASB_AC_NO,
 TABUNG_HAJI_AC_NO = @TABUNG_HAJI_AC_NO,
 ZAKAT_AC_NO = @ZAKAT_AC_NO,
 PTPTN_AC_NO = @PTPTN_AC_NO,
 IS_FOREIGN_TAX = @IS_FOREIGN_TAX,
 FOMEMA_AC_NO = @FOMEMA_AC_NO,
 IMMIGRATION_FILE_NO = @IMMIGRATION_FILE_NO,
 IMMIGRATION_NATIONAL_CODE = @IMMIGRATION_NATIONAL_CODE,
 IMMIGRATION_ARRIVAL_DATE = @IMMIGRATION_ARRIVAL_DATE WHERE EMP_NO = @EMP_NO";

            // Removes thousands separators, so "1,250.50" becomes "1250.50". The values are only
            // read at execution, so doing this after the SQL text is built is fine.
            if (param.ContainsKey("EPF_VOLNTRY_ER_PREC")) param["EPF_VOLNTRY_ER_PREC"] = param["EPF_VOLNTRY_ER_PREC"].ToString().Replace(",", "");
            if (param.ContainsKey("EPF_VOLNTRY_EE_PREC")) param["EPF_VOLNTRY_EE_PREC"] = param["EPF_VOLNTRY_EE_PREC"].ToString().Replace(",", "");

            dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);

            if (dbconn.ErrMsg.Trim() != string.Empty) throw new Exception(dbconn.ErrMsg.Trim());
        }
        #endregion
        #region SaveEpayrollPage

        /// <summary>
        /// Writes four flags from the Employee object for the employee identified by obj.No.
        /// </summary>
        public void SaveEpayrollPage(DbConnect dbconn, Employee obj)
        {
            string sql = @"UPDATE EMP_PAYITEM_MY
 SET IS_HRD=@IS_HRD,IS_PCB=@IS_PCB,IS_MID_DEDUCT_EPF=@IS_MID_DEDUCT_EPF,IS_MID_DEDUCT_SOCSO=@IS_MID_DEDUCT_SOCSO WHERE EMP_NO = @EMP_NO";
            // Both the SQL text and the dictionary keys use dbconn.ParamSyntax, so they stay
            // matched; if ParamSyntax is "@", the text is unchanged.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            Dictionary<string, object> param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "IS_HRD", obj.IS_HRD },
                {dbconn.ParamSyntax + "IS_PCB", obj.Is_pcb },
                {dbconn.ParamSyntax + "IS_MID_DEDUCT_EPF", obj.IS_MID_DEDUCT_EPF },
                {dbconn.ParamSyntax + "IS_MID_DEDUCT_SOCSO", obj.IS_MID_DEDUCT_SOCSO },
                {dbconn.ParamSyntax + "EMP_NO", obj.No }
            };
            dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
            if (dbconn.ErrMsg.Trim() != string.Empty) throw new Exception(dbconn.ErrMsg.Trim());
        }
        #endregion
        #region LoadEparollMy
        /// <summary>
        /// Returns IS_HRD and IS_PCB for one employee, or an empty table if there is no row.
        /// </summary>
        public DataTable LoadEparollMy(DbConnect dbconn, string EmpNo)
        {
            DataTable dt = new DataTable();
            string sql = @"SELECT IS_HRD,IS_PCB FROM EMP_PAYITEM_MY WHERE EMP_NO=@EMP_NO";
            Dictionary<string, object> param = new Dictionary<string, object> {
                { dbconn.ParamSyntax + "EMP_NO", EmpNo },
            };
            sql = sql.Replace("@", dbconn.ParamSyntax);
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (dbconn.ErrMsg.Trim() != string.Empty) throw new Exception(dbconn.ErrMsg.Trim());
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
        #region UpdateEmpPayItem
        /// <summary>
        /// Copies the employer EPF account into EMPLOYEE.EMPLOYER_CPF_REF. It needs only EMP_NO and
        /// ER_EPF_ACC, so the dictionary passed to SaveEmpPayItemMy also fits.
        /// </summary>
        public void SaveEmployeeEmpPayItemMy(DbConnect dbconn, Dictionary<string, object> param)
        {
            string sql = @"UPDATE EMPLOYEE
 SET EMPLOYER_CPF_REF = @ER_EPF_ACC  WHERE EMP_NO = @EMP_NO";
            dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
            if (dbconn.ErrMsg.Trim() != string.Empty) throw new Exception(dbconn.ErrMsg.Trim());
        }
        #endregion
        #region
        /// <summary>
        /// Returns every period's child record for the employee. NOCOUNT suppresses row-count
        /// messages around the SELECT.
        /// </summary>
        public DataTable GetEmpChildByEmpNo(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query = @"SET NOCOUNT ON;

SELECT * FROM EMPCHILD WHERE EMP_NO = @EMP_NO;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();

            dbconn.FillTable(query, false, ref dt, param);

            return dt;
        }

        /// <summary>
        /// SaveEmpChild refuses a second row for the same EMP_NO and PERIOD, so this normally
        /// returns at most one row.
        /// </summary>
        public DataTable GetEmpChildByEmpNoPeriod(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query = @"SET NOCOUNT ON;

SELECT * FROM EMPCHILD WHERE EMP_NO = @EMP_NO AND PERIOD = @PERIOD;

SET NOCOUNT OFF;";

            DataTable dt = new DataTable();

            dbconn.FillTable(query, false, ref dt, param);

            return dt;
        }

        public void SaveEmpChild(DbConnect dbconn, Dictionary<string, object> param)
        {
            // The existence check raises a severity-11 error instead of inserting. When the record
            // is new, the insert and the DEPENDENT_CHILD update run in the same batch.
            string query = @"IF EXISTS(SELECT 1 FROM EMPCHILD WHERE EMP_NO = @EMP_NO AND PERIOD = @PERIOD)
BEGIN
    RAISERROR('Duplicate record is not allowed.', 11, 1, 100);
END
ELSE
BEGIN
    INSERT INTO dbo.EMPCHILD
        (EMP_NO, [YEAR], PERIOD, ChildA100, ChildA50, ChildB100, ChildB50, ChildC100, ChildC50, ChildD100, ChildD50, ChildE100, ChildE50, TotalEligible)
    VALUES
        (@EMP_NO, @YEAR, @PERIOD, @ChildA100, @ChildA50, @ChildB100, @ChildB50, @ChildC100, @ChildC50, @ChildD100, @ChildD50, @ChildE100, @ChildE50, @TotalEligible);

    UPDATE EMP_PAYITEM_MY SET DEPENDENT_CHILD = @TotalEligible WHERE EMP_NO = @EMP_NO;
END";
            dbconn.ExecuteNonQuery(query, false, param);
        }

        public void UpdateEmpChild(DbConnect dbconn, Dictionary<string, object> param)
        {
            // The second statement runs even if no EMPCHILD row matched, so DEPENDENT_CHILD can
            // change without a child record.
            string query = @"UPDATE dbo.EMPCHILD SET ChildA100 = @ChildA100, ChildA50 = @ChildA50, ChildB100 = @ChildB100, ChildB50 = @ChildB50, ChildC100 = @ChildC100, ChildC50 = @ChildC50, ChildD100 = @ChildD100, ChildD50 = @ChildD50, ChildE100 = @ChildE100, ChildE50 = @ChildE50, TotalEligible = @TotalEligible WHERE EMP_NO = @EMP_NO AND PERIOD = @PERIOD;

UPDATE EMP_PAYITEM_MY SET DEPENDENT_CHILD = @TotalEligible WHERE EMP_NO = @EMP_NO;";
            dbconn.ExecuteNonQuery(query, false, param);
        }

        public void DeleteEmpChild(DbConnect dbconn, Dictionary<string, object> param)
        {
            // Leaves DEPENDENT_CHILD as it was; UpdateDepChildToEmpPayItem sets it separately.
            string query = @"DELETE dbo.EMPCHILD WHERE EMP_NO = @EMP_NO AND PERIOD = @PERIOD;";

            dbconn.ExecuteNonQuery(query, false, param);
        }

        public void UpdateDepChildToEmpPayItem(DbConnect dbconn, Dictionary<string, object> param)
        {
            string query = @"UPDATE EMP_PAYITEM_MY SET DEPENDENT_CHILD = @TotalEligible WHERE EMP_NO = @EMP_NO;";
            dbconn.ExecuteNonQuery(query, false, param);
        }
        #endregion
    }
}
