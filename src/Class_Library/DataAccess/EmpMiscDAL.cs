/*
 * Reads and writes per-employee rows of the EMPMISC table, keyed by EMP_NO, through a DbConnect
 * handle passed into each call. Every method follows one pattern: build SQL with @ placeholders,
 * rewrite them to the connection's ParamSyntax prefix, fill the shared param dictionary with keys
 * carrying that prefix, run the statement on dbconn.dbTrans, and raise a non-blank dbconn.ErrMsg
 * as an exception. Free-field columns come in numbered groups named CHAR, DATE, BOOLEAN, NUMERIC
 * and CODE. The Min methods cover numbers 1 to 10; the Max updates cover 11 to 20, while the Max
 * load reads 1 to 20. The param field is rebuilt at the start of each call and set to null in
 * finally, so it only holds the parameters of the call in progress.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

using Lorrerex.eSolution.ePayroll.BO;

using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// Holds no state beyond the param field. Callers create an instance and pass a DbConnect into
    /// each method, and that object decides the parameter prefix, the transaction and how errors
    /// come back.
    /// </summary>
    public class EmpMiscDAL
    {
        /// <summary>
        /// Parameter map for the statement being built. Keys are ParamSyntax plus the column name,
        /// and values are what DbConnect binds. Each method assigns a fresh dictionary, and its
        /// finally block sets the field back to null whether the statement succeeded or threw.
        /// </summary>
        private Dictionary<string, object> param;

        /// <summary>
        /// Name of the table that every statement in this class reads or writes.
        /// </summary>
        public const string tablename = "EMPMISC";

        /// <summary>
        /// Creates the EMPMISC row for an employee, filling only the five listed columns; every
        /// other column gets whatever the database supplies for an insert that omits it. Returns 0
        /// when the insert completes. Failures reach the caller as an exception rather than as a
        /// return value.
        /// </summary>
        public int InsertDefaultEmpMisc(EmployeeMisc empmisc, DbConnect dbconn)
        {
            int result = 0;

            string sql =
@"INSERT INTO EMPMISC
        ([EMP_NO],[IR21],[DEMERIT_INDICATOR],[NO_SDF],[LASTUPDATEDATE])
  VALUES(@EMP_NO,@IR21,@DEMERIT_INDICATOR,@NO_SDF, @LASTUPDATEDATE)";

            // Swaps each @ for the connection's own placeholder prefix so one SQL text serves
            // whatever provider DbConnect wraps. For a prefix of ':' the text would read :EMP_NO,
            // and the dictionary keys below use the same prefix, so the names still match. The SQL
            // text therefore must not contain any other @ characters.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            // The number is read from the nested Employee object, so empmisc.Employee must be
            // populated before this call.
            param.Add(dbconn.ParamSyntax + "EMP_NO", empmisc.Employee.No);
            param.Add(dbconn.ParamSyntax + "IR21", empmisc.IsIr21);
            param.Add(dbconn.ParamSyntax + "DEMERIT_INDICATOR", empmisc.DemeritIndicator);
            param.Add(dbconn.ParamSyntax + "NO_SDF", empmisc.No_sdf);
            // LASTUPDATEDATE is bound exactly as the object holds it. Unlike the DATE columns in
            // UpdateFreeFieldNumAndDateValueMin, no default-date test turns it into NULL.
            param.Add(dbconn.ParamSyntax + "LASTUPDATEDATE", empmisc.LastUpdateDate);

            try
            {
                // Runs inside whatever transaction the connection holds in dbTrans. Commit or
                // rollback is left to the caller, so this insert becomes permanent together with
                // the caller's other work.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                // DbConnect can report a failure through ErrMsg instead of throwing. A message
                // still non-blank after the call is raised here with its trimmed text, which puts
                // both kinds of failure on the same catch path.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                result = 1;
                // The catch only rethrows, so the exception reaches the caller. The finally block
                // still clears param on this path.
                throw ex;
            }
            finally
            {
                param = null;
            }
            return result;
        }

        /// <summary>
        /// Sets LOCKED, ACCESSNUM and ACCESSDATE to NULL for the one employee whose EMP_NO equals
        /// No; no other column of that row changes. An unknown number matches no row, and the
        /// method does not check how many rows were affected.
        /// </summary>
        public void SetLockandAccessDateandAccessNotoNullbyCode(string No, DbConnect dbconn)
        {
            string sql = @"
 UPDATE EMPMISC
 SET  [LOCKED]=null,
      [ACCESSNUM]=null,
      [ACCESSDATE]=null
 WHERE  [EMP_NO] = @EMP_NO ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EMP_NO", No);

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Copies the demerit indicator and last-update date from an Employment object onto the
        /// employee's EMPMISC row. Only DEMERIT_INDICATOR and LASTUPDATEDATE change, and the row is
        /// located through empt.Employee.No.
        /// </summary>
        public void UpdateEmpMiscByEmployment(Employment empt, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPMISC
 SET DEMERIT_INDICATOR=@DEMERIT_INDICATOR,
 LASTUPDATEDATE = @LASTUPDATEDATE 
 WHERE EMP_NO = @EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "DEMERIT_INDICATOR", empt.Demerit_indicator);
            param.Add(dbconn.ParamSyntax + "LASTUPDATEDATE", empt.LastUpdateDate);
            param.Add(dbconn.ParamSyntax + "EMP_NO", empt.Employee.No);

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Returns at most one row for the employee in obj.Employee.No. It holds EMPLOYEE columns,
        /// UNION_JOIN and UNION_LEFT from EMPLOYMT, and NO_SDF from EMPMISC.
        /// </summary>
        public DataTable LoadEmpMiscByEmpNo(EmployeeMisc obj, DbConnect dbconn)
        {
            // The comma-separated FROM list, combined with the two EMP_NO conditions in WHERE,
            // acts as an inner join. An employee missing from either EMPLOYMT or EMPMISC therefore
            // yields an empty table, not a row with blanks. TOP 1 keeps a single row when the join
            // produces several, and with no ORDER BY the database chooses which one.
            string sql = @" SELECT TOP 1 E.VOLNTRY_DESC, 
 E.CATEGORY, 
 E.NK_NO, 
 E.FUND_CLASS, 
 E.IS_SOCSO_OLD, 
 E.ER_VOLNTRY_FUND, 
 E.EE_VOLNTRY_FUND, 
 E.SERVICE_POINT, 
 E.SERVICE_CODE, 
 E.CORPID, 
 E.POINT_AMT, 
 E.TOTAL_SERVAMT, 
 E.SVS_PERIOD, 
 E.SVS_PERCENT, 
 E.CVP_SCHEME, 
 E.INC_DATE, 
 ET.UNION_JOIN, 
 ET.UNION_LEFT, 
 EC.NO_SDF,
 E.LOCATION_CODE 
 FROM   EMPLOYEE E, 
 EMPLOYMT ET, 
 EMPMISC EC 
 WHERE  ET.EMP_NO = E.EMP_NO 
 AND EC.EMP_NO = E.EMP_NO 
 AND E.EMP_NO = @EMP_NO ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.Employee.No);

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                param = null;
            }

            // The table is returned even when it has no rows, so callers must check Rows.Count
            // before reading the first row.
            return dt;
        }

        /// <summary>
        /// Returns EMP_NO and CHAR1 for a list of employees given in reportUtil.EmpNo as one
        /// comma-separated string. Each list item becomes its own numbered parameter, so the
        /// numbers are bound rather than written into the SQL, and the IN list grows with the
        /// number of items.
        /// </summary>
        public DataTable GetGL_FreeField(ReportUtility reportUtil, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            param = new Dictionary<string, object>();
            List<string> names = new List<string>();
            // A null EmpNo is treated as an empty string. Split then returns one empty item, which
            // gives a single parameter holding an empty string and an IN list that matches only an
            // EMP_NO equal to the empty string.
            string[] items = (reportUtil.EmpNo ?? string.Empty).Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                // The names are built with ParamSyntax already in front, so this method needs no @
                // replacement. Example: for 'E1', 'E2' the items are 'E1' and 'E2', the second
                // with a leading space. They become parameters EMP_NO0 and EMP_NO1 with values E1
                // and E2, each name carrying the prefix.
                string name = dbconn.ParamSyntax + "EMP_NO" + i;
                names.Add(name);
                param.Add(name, UnquoteListItem(items[i]));
            }

            // Only the generated parameter names go into the SQL text; the employee numbers
            // themselves are bound as values. An employee listed twice still returns one row per
            // matching EMPMISC row, because IN matches on value.
            string sql = "SELECT EMP_NO,CHAR1 FROM EMPMISC where EMP_NO in (" + string.Join(",", names) + ")";
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Turns one list item into a bare value. It trims surrounding spaces first. Only when the
        /// result is at least two characters long and starts and ends with a single quote does it
        /// remove those quotes and collapse each doubled quote into one. Example: 'AB''C' gives
        /// AB'C and an unquoted A1 stays A1. A lone quote is under two characters and is returned
        /// unchanged, while two quotes side by side give an empty string.
        /// </summary>
        private static string UnquoteListItem(string item)
        {
            string value = item.Trim();
            if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'"))
                value = value.Substring(1, value.Length - 2).Replace("''", "'");
            return value;
        }

        /// <summary>
        /// Writes only NO_SDF for the employee in obj.Employee.No. The insert methods set the same
        /// column when the row is first created.
        /// </summary>
        public void UpdateEmpMisc(EmployeeMisc obj, DbConnect dbconn)
        {
            string sql = @" UPDATE EMPMISC 
 SET    [NO_SDF] = @NO_SDF 
  WHERE  [EMP_NO] = @EMP_NO  ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "NO_SDF", obj.No_sdf);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.Employee.No);

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Writes only the IR21 column, from obj.IsIr21, for the employee in obj.Employee.No;
        /// nothing else in the row changes.
        /// </summary>
        public void UpdateIsIR21(EmployeeMisc obj, DbConnect dbconn)
        {
            string sql = @" UPDATE EMPMISC 
 SET    [IR21] = @IR21 
  WHERE  [EMP_NO] = @EMP_NO  ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "IR21", obj.IsIr21);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.Employee.No);

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Loads the first ten of each free-field group for one employee: CHAR, DATE, BOOLEAN and
        /// NUMERIC 1 to 10, forty columns in all. When obj.EmpMisc.IsCodeAndDescription is true,
        /// CODE1 to CODE10 are added for fifty columns. The shape of the returned table depends on
        /// that flag, and obj.EmpMisc must be set before the call.
        /// </summary>
        public DataTable LoadFreeFieldMiscDataMin(Employee obj, DbConnect dbconn)
        {
            // The optional CODE list is joined in as fixed column names before the @ replacement
            // runs, so the flag changes only which columns are read, not the parameters.
            string sql = @"SELECT [CHAR1],[CHAR2],[CHAR3],[CHAR4],[CHAR5],[CHAR6],[CHAR7],[CHAR8],[CHAR9],[CHAR10] 
 ,[DATE1],[DATE2],[DATE3],[DATE4],[DATE5],[DATE6],[DATE7],[DATE8],[DATE9],[DATE10]
 ,[BOOLEAN1],[BOOLEAN2],[BOOLEAN3],[BOOLEAN4],[BOOLEAN5],[BOOLEAN6],[BOOLEAN7],[BOOLEAN8],[BOOLEAN9],[BOOLEAN10]
 ,[NUMERIC1],[NUMERIC2],[NUMERIC3],[NUMERIC4],[NUMERIC5],[NUMERIC6],[NUMERIC7],[NUMERIC8],[NUMERIC9],[NUMERIC10] " + (obj.EmpMisc.IsCodeAndDescription ? ",[CODE1],[CODE2],[CODE3],[CODE4],[CODE5],[CODE6],[CODE7],[CODE8],[CODE9],[CODE10]" : "") + @"
  FROM EMPMISC WHERE EMP_NO=@EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            // Here the employee number comes straight from obj.No, because this method takes an
            // Employee. The update methods take an EmployeeMisc and read obj.Employee.No instead.
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.No);

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Works like the Min load but covers numbers 1 to 20 of each group: eighty columns, or one
        /// hundred when IsCodeAndDescription adds CODE1 to CODE20. An unknown EMP_NO returns an
        /// empty table.
        /// </summary>
        public DataTable LoadFreeFieldMiscDataMax(Employee obj, DbConnect dbconn)
        {
            string sql = @"SELECT [CHAR1],[CHAR2],[CHAR3],[CHAR4],[CHAR5],[CHAR6],[CHAR7],[CHAR8],[CHAR9],[CHAR10] 
 ,[CHAR11],[CHAR12],[CHAR13],[CHAR14],[CHAR15],[CHAR16],[CHAR17],[CHAR18],[CHAR19],[CHAR20]
 ,[DATE1],[DATE2],[DATE3],[DATE4],[DATE5],[DATE6],[DATE7],[DATE8],[DATE9],[DATE10]
 ,[DATE11],[DATE12],[DATE13],[DATE14],[DATE15],[DATE16],[DATE17],[DATE18],[DATE19],[DATE20]
 ,[BOOLEAN1],[BOOLEAN2],[BOOLEAN3],[BOOLEAN4],[BOOLEAN5],[BOOLEAN6],[BOOLEAN7],[BOOLEAN8],[BOOLEAN9],[BOOLEAN10]
 ,[BOOLEAN11],[BOOLEAN12],[BOOLEAN13],[BOOLEAN14],[BOOLEAN15],[BOOLEAN16],[BOOLEAN17],[BOOLEAN18],[BOOLEAN19],[BOOLEAN20]
 ,[NUMERIC1],[NUMERIC2],[NUMERIC3],[NUMERIC4],[NUMERIC5],[NUMERIC6],[NUMERIC7],[NUMERIC8],[NUMERIC9],[NUMERIC10] 
 ,[NUMERIC11],[NUMERIC12],[NUMERIC13],[NUMERIC14],[NUMERIC15],[NUMERIC16],[NUMERIC17],[NUMERIC18],[NUMERIC19],[NUMERIC20]" + 
   (obj.EmpMisc.IsCodeAndDescription ? @",[CODE1],[CODE2],[CODE3],[CODE4],[CODE5],[CODE6],[CODE7],[CODE8],[CODE9],[CODE10],[CODE11],[CODE12],[CODE13],[CODE14],[CODE15],[CODE16],[CODE17],[CODE18],[CODE19],[CODE20]" : "") + @"
   FROM EMPMISC WHERE EMP_NO=@EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.No);

            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Writes CHAR1 to CHAR10 and BOOLEAN1 to BOOLEAN10 in one statement. All twenty columns
        /// are overwritten with whatever the matching properties hold, so a property the caller did
        /// not fill still replaces the stored value. Numbers 11 to 20 are written by the Max
        /// method, so changing all twenty of each group takes both calls.
        /// </summary>
        public void UpdateFreeFieldDescAndIndicatorValueMin(EmployeeMisc obj, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPMISC
 SET [CHAR1] = @CHAR1
 ,[CHAR2] = @CHAR2
 ,[CHAR3] = @CHAR3
 ,[CHAR4] = @CHAR4
 ,[CHAR5] = @CHAR5
 ,[CHAR6] = @CHAR6
 ,[CHAR7] = @CHAR7
 ,[CHAR8] = @CHAR8
 ,[CHAR9] = @CHAR9
 ,[CHAR10] = @CHAR10
 ,[BOOLEAN1] = @BOOLEAN1
 ,[BOOLEAN2] = @BOOLEAN2
 ,[BOOLEAN3] = @BOOLEAN3
 ,[BOOLEAN4] = @BOOLEAN4
 ,[BOOLEAN5] = @BOOLEAN5
 ,[BOOLEAN6] = @BOOLEAN6
 ,[BOOLEAN7] = @BOOLEAN7
 ,[BOOLEAN8] = @BOOLEAN8
 ,[BOOLEAN9] = @BOOLEAN9
 ,[BOOLEAN10] = @BOOLEAN10 
 WHERE EMP_NO = @EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "CHAR1", obj.CHAR1);
            param.Add(dbconn.ParamSyntax + "CHAR2", obj.CHAR2);
            param.Add(dbconn.ParamSyntax + "CHAR3", obj.CHAR3);
            param.Add(dbconn.ParamSyntax + "CHAR4", obj.CHAR4);
            param.Add(dbconn.ParamSyntax + "CHAR5", obj.CHAR5);
            param.Add(dbconn.ParamSyntax + "CHAR6", obj.CHAR6);
            param.Add(dbconn.ParamSyntax + "CHAR7", obj.CHAR7);
            param.Add(dbconn.ParamSyntax + "CHAR8", obj.CHAR8);
            param.Add(dbconn.ParamSyntax + "CHAR9", obj.CHAR9);
            param.Add(dbconn.ParamSyntax + "CHAR10", obj.CHAR10);
            param.Add(dbconn.ParamSyntax + "BOOLEAN1", obj.BOOLEAN1);
            param.Add(dbconn.ParamSyntax + "BOOLEAN2", obj.BOOLEAN2);
            param.Add(dbconn.ParamSyntax + "BOOLEAN3", obj.BOOLEAN3);
            param.Add(dbconn.ParamSyntax + "BOOLEAN4", obj.BOOLEAN4);
            param.Add(dbconn.ParamSyntax + "BOOLEAN5", obj.BOOLEAN5);
            param.Add(dbconn.ParamSyntax + "BOOLEAN6", obj.BOOLEAN6);
            param.Add(dbconn.ParamSyntax + "BOOLEAN7", obj.BOOLEAN7);
            param.Add(dbconn.ParamSyntax + "BOOLEAN8", obj.BOOLEAN8);
            param.Add(dbconn.ParamSyntax + "BOOLEAN9", obj.BOOLEAN9);
            param.Add(dbconn.ParamSyntax + "BOOLEAN10", obj.BOOLEAN10);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.Employee.No);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Counterpart of the Min update for CHAR11 to CHAR20 and BOOLEAN11 to BOOLEAN20. It leaves
        /// columns 1 to 10 as they are, whereas LoadFreeFieldMiscDataMax reads 1 to 20.
        /// </summary>
        public void UpdateFreeFieldDescAndIndicatorValueMax(EmployeeMisc obj, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPMISC
 SET [CHAR11] = @CHAR11
 ,[CHAR12] = @CHAR12
 ,[CHAR13] = @CHAR13
 ,[CHAR14] = @CHAR14
 ,[CHAR15] = @CHAR15
 ,[CHAR16] = @CHAR16
 ,[CHAR17] = @CHAR17
 ,[CHAR18] = @CHAR18
 ,[CHAR19] = @CHAR19
 ,[CHAR20] = @CHAR20
 ,[BOOLEAN11] = @BOOLEAN11
 ,[BOOLEAN12] = @BOOLEAN12
 ,[BOOLEAN13] = @BOOLEAN13
 ,[BOOLEAN14] = @BOOLEAN14
 ,[BOOLEAN15] = @BOOLEAN15
 ,[BOOLEAN16] = @BOOLEAN16
 ,[BOOLEAN17] = @BOOLEAN17
 ,[BOOLEAN18] = @BOOLEAN18
 ,[BOOLEAN19] = @BOOLEAN19
 ,[BOOLEAN20] = @BOOLEAN20 
 WHERE EMP_NO = @EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "CHAR11", obj.CHAR11);
            param.Add(dbconn.ParamSyntax + "CHAR12", obj.CHAR12);
            param.Add(dbconn.ParamSyntax + "CHAR13", obj.CHAR13);
            param.Add(dbconn.ParamSyntax + "CHAR14", obj.CHAR14);
            param.Add(dbconn.ParamSyntax + "CHAR15", obj.CHAR15);
            param.Add(dbconn.ParamSyntax + "CHAR16", obj.CHAR16);
            param.Add(dbconn.ParamSyntax + "CHAR17", obj.CHAR17);
            param.Add(dbconn.ParamSyntax + "CHAR18", obj.CHAR18);
            param.Add(dbconn.ParamSyntax + "CHAR19", obj.CHAR19);
            param.Add(dbconn.ParamSyntax + "CHAR20", obj.CHAR20);
            param.Add(dbconn.ParamSyntax + "BOOLEAN11", obj.BOOLEAN11);
            param.Add(dbconn.ParamSyntax + "BOOLEAN12", obj.BOOLEAN12);
            param.Add(dbconn.ParamSyntax + "BOOLEAN13", obj.BOOLEAN13);
            param.Add(dbconn.ParamSyntax + "BOOLEAN14", obj.BOOLEAN14);
            param.Add(dbconn.ParamSyntax + "BOOLEAN15", obj.BOOLEAN15);
            param.Add(dbconn.ParamSyntax + "BOOLEAN16", obj.BOOLEAN16);
            param.Add(dbconn.ParamSyntax + "BOOLEAN17", obj.BOOLEAN17);
            param.Add(dbconn.ParamSyntax + "BOOLEAN18", obj.BOOLEAN18);
            param.Add(dbconn.ParamSyntax + "BOOLEAN19", obj.BOOLEAN19);
            param.Add(dbconn.ParamSyntax + "BOOLEAN20", obj.BOOLEAN20);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.Employee.No);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Writes DATE1 to DATE10 and NUMERIC1 to NUMERIC10 for the employee in obj.Employee.No.
        /// Every one of the twenty columns is overwritten. NUMERIC values get no special test, so a
        /// zero is written as zero.
        /// </summary>
        public void UpdateFreeFieldNumAndDateValueMin(EmployeeMisc obj, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPMISC
 SET 
  [DATE1] = @DATE1
 ,[DATE2] = @DATE2
 ,[DATE3] = @DATE3
 ,[DATE4] = @DATE4
 ,[DATE5] = @DATE5
 ,[DATE6] = @DATE6
 ,[DATE7] = @DATE7
 ,[DATE8] = @DATE8
 ,[DATE9] = @DATE9
 ,[DATE10] = @DATE10
 ,[NUMERIC1] = @NUMERIC1
 ,[NUMERIC2] = @NUMERIC2
 ,[NUMERIC3] = @NUMERIC3
 ,[NUMERIC4] = @NUMERIC4
 ,[NUMERIC5] = @NUMERIC5
 ,[NUMERIC6] = @NUMERIC6
 ,[NUMERIC7] = @NUMERIC7
 ,[NUMERIC8] = @NUMERIC8
 ,[NUMERIC9] = @NUMERIC9
 ,[NUMERIC10] = @NUMERIC10  WHERE EMP_NO = @EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "NUMERIC1", obj.NUMERIC1);
            param.Add(dbconn.ParamSyntax + "NUMERIC2", obj.NUMERIC2);
            param.Add(dbconn.ParamSyntax + "NUMERIC3", obj.NUMERIC3);
            param.Add(dbconn.ParamSyntax + "NUMERIC4", obj.NUMERIC4);
            param.Add(dbconn.ParamSyntax + "NUMERIC5", obj.NUMERIC5);
            param.Add(dbconn.ParamSyntax + "NUMERIC6", obj.NUMERIC6);
            param.Add(dbconn.ParamSyntax + "NUMERIC7", obj.NUMERIC7);
            param.Add(dbconn.ParamSyntax + "NUMERIC8", obj.NUMERIC8);
            param.Add(dbconn.ParamSyntax + "NUMERIC9", obj.NUMERIC9);
            param.Add(dbconn.ParamSyntax + "NUMERIC10", obj.NUMERIC10);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.Employee.No);
            // A DATE property still equal to default(DateTime), the same value as
            // DateTime.MinValue, counts as no date and is bound as DBNull, so the column is stored
            // as NULL. Any other value is written as given. Example: DATE1 never assigned becomes
            // NULL, while DATE2 set to a real date is stored unchanged. The blocks that follow
            // repeat this test for DATE2 to DATE10.
            if (obj.DATE1 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE1", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE1", obj.DATE1);
            if (obj.DATE2 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE2", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE2", obj.DATE2);
            if (obj.DATE3 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE3", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE3", obj.DATE3);
            if (obj.DATE4 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE4", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE4", obj.DATE4);
            if (obj.DATE5 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE5", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE5", obj.DATE5);
            if (obj.DATE6 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE6", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE6", obj.DATE6);
            if (obj.DATE7 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE7", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE7", obj.DATE7);
            if (obj.DATE8 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE8", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE8", obj.DATE8);
            if (obj.DATE9 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE9", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE9", obj.DATE9);
            if (obj.DATE10 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE10", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE10", obj.DATE10);

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Counterpart for DATE11 to DATE20 and NUMERIC11 to NUMERIC20, with the same rule that a
        /// default DateTime is written as NULL. Columns 1 to 10 are not touched.
        /// </summary>
        public void UpdateFreeFieldNumAndDateValueMax(EmployeeMisc obj, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPMISC
 SET 
  [DATE11] = @DATE11
 ,[DATE12] = @DATE12
 ,[DATE13] = @DATE13
 ,[DATE14] = @DATE14
 ,[DATE15] = @DATE15
 ,[DATE16] = @DATE16
 ,[DATE17] = @DATE17
 ,[DATE18] = @DATE18
 ,[DATE19] = @DATE19
 ,[DATE20] = @DATE20
 ,[NUMERIC11] = @NUMERIC11
 ,[NUMERIC12] = @NUMERIC12
 ,[NUMERIC13] = @NUMERIC13
 ,[NUMERIC14] = @NUMERIC14
 ,[NUMERIC15] = @NUMERIC15
 ,[NUMERIC16] = @NUMERIC16
 ,[NUMERIC17] = @NUMERIC17
 ,[NUMERIC18] = @NUMERIC18
 ,[NUMERIC19] = @NUMERIC19
 ,[NUMERIC20] = @NUMERIC20  WHERE EMP_NO = @EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "NUMERIC11", obj.NUMERIC11);
            param.Add(dbconn.ParamSyntax + "NUMERIC12", obj.NUMERIC12);
            param.Add(dbconn.ParamSyntax + "NUMERIC13", obj.NUMERIC13);
            param.Add(dbconn.ParamSyntax + "NUMERIC14", obj.NUMERIC14);
            param.Add(dbconn.ParamSyntax + "NUMERIC15", obj.NUMERIC15);
            param.Add(dbconn.ParamSyntax + "NUMERIC16", obj.NUMERIC16);
            param.Add(dbconn.ParamSyntax + "NUMERIC17", obj.NUMERIC17);
            param.Add(dbconn.ParamSyntax + "NUMERIC18", obj.NUMERIC18);
            param.Add(dbconn.ParamSyntax + "NUMERIC19", obj.NUMERIC19);
            param.Add(dbconn.ParamSyntax + "NUMERIC20", obj.NUMERIC20);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.Employee.No);
            // The same default-date test as in the Min method, repeated for each of DATE11 to
            // DATE20.
            if (obj.DATE11 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE11", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE11", obj.DATE11);
            if (obj.DATE12 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE12", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE12", obj.DATE12);
            if (obj.DATE13 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE13", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE13", obj.DATE13);
            if (obj.DATE14 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE14", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE14", obj.DATE14);
            if (obj.DATE15 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE15", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE15", obj.DATE15);
            if (obj.DATE16 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE16", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE16", obj.DATE16);
            if (obj.DATE17 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE17", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE17", obj.DATE17);
            if (obj.DATE18 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE18", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE18", obj.DATE18);
            if (obj.DATE19 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE19", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE19", obj.DATE19);
            if (obj.DATE20 == new DateTime())
                param.Add(dbconn.ParamSyntax + "DATE20", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE20", obj.DATE20);

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Writes only AWS_IND, taken from obj.AWS_IND, for the employee in obj.Employee.No.
        /// </summary>
        public void UpdateAWSIndicatorByEmpNo(EmployeeMisc obj, DbConnect dbconn)
        {
            string sql = @" UPDATE EMPMISC 
 SET    [AWS_IND] = @AWS_IND 
  WHERE  [EMP_NO] = @EMP_NO  ";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "AWS_IND", obj.AWS_IND);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.Employee.No);

            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Writes CODE1 to CODE10 for one employee in one statement, overwriting each column with
        /// the matching property. The loads return these columns only when IsCodeAndDescription is
        /// true.
        /// </summary>
        public void UpdateCodeMin(EmployeeMisc obj, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPMISC
 SET [CODE1] = @CODE1
 ,[CODE2] = @CODE2
 ,[CODE3] = @CODE3
 ,[CODE4] = @CODE4
 ,[CODE5] = @CODE5
 ,[CODE6] = @CODE6
 ,[CODE7] = @CODE7
 ,[CODE8] = @CODE8
 ,[CODE9] = @CODE9
 ,[CODE10] = @CODE10
 WHERE EMP_NO = @EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "CODE1", obj.CODE1);
            param.Add(dbconn.ParamSyntax + "CODE2", obj.CODE2);
            param.Add(dbconn.ParamSyntax + "CODE3", obj.CODE3);
            param.Add(dbconn.ParamSyntax + "CODE4", obj.CODE4);
            param.Add(dbconn.ParamSyntax + "CODE5", obj.CODE5);
            param.Add(dbconn.ParamSyntax + "CODE6", obj.CODE6);
            param.Add(dbconn.ParamSyntax + "CODE7", obj.CODE7);
            param.Add(dbconn.ParamSyntax + "CODE8", obj.CODE8);
            param.Add(dbconn.ParamSyntax + "CODE9", obj.CODE9);
            param.Add(dbconn.ParamSyntax + "CODE10", obj.CODE10);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.Employee.No);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Writes CODE11 to CODE20. Together with UpdateCodeMin it covers the full CODE range that
        /// LoadFreeFieldMiscDataMax can return.
        /// </summary>
        public void UpdateCodeMax(EmployeeMisc obj, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPMISC
 SET [CODE11] = @CODE11
 ,[CODE12] = @CODE12
 ,[CODE13] = @CODE13
 ,[CODE14] = @CODE14
 ,[CODE15] = @CODE15
 ,[CODE16] = @CODE16
 ,[CODE17] = @CODE17
 ,[CODE18] = @CODE18
 ,[CODE19] = @CODE19
 ,[CODE20] = @CODE20
 WHERE EMP_NO = @EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "CODE11", obj.CODE11);
            param.Add(dbconn.ParamSyntax + "CODE12", obj.CODE12);
            param.Add(dbconn.ParamSyntax + "CODE13", obj.CODE13);
            param.Add(dbconn.ParamSyntax + "CODE14", obj.CODE14);
            param.Add(dbconn.ParamSyntax + "CODE15", obj.CODE15);
            param.Add(dbconn.ParamSyntax + "CODE16", obj.CODE16);
            param.Add(dbconn.ParamSyntax + "CODE17", obj.CODE17);
            param.Add(dbconn.ParamSyntax + "CODE18", obj.CODE18);
            param.Add(dbconn.ParamSyntax + "CODE19", obj.CODE19);
            param.Add(dbconn.ParamSyntax + "CODE20", obj.CODE20);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.Employee.No);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Sets the PR_LEVEL column of the employee's EMPMISC row from the scheme's PR_GEN
        /// property. The employee comes from obj.Employee.No, so obj.Employee must be set.
        /// </summary>
        public void UpdateLeaveScheme(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPMISC
 SET    [PR_LEVEL] = @PR_LEVEL
 WHERE  [EMP_NO] = @EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "PR_LEVEL", obj.PR_GEN);
            param.Add(dbconn.ParamSyntax + "EMP_NO", obj.Employee.No);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
        /// Runs the same five-column insert as InsertDefaultEmpMisc, with the same return and error
        /// rules. It takes its values from an EmsDetailEmpMiscItem, whose employee number is the
        /// flat EmpNo property instead of a nested Employee. The two SQL texts are identical, so a
        /// change to the column list has to be made in both.
        /// </summary>
        public int InsertDefaultEmpMiscDB(EmsDetailEmpMiscItem empmisc, DbConnect dbconn)
        {
            int result = 0;

            string sql = @"INSERT INTO EMPMISC
        ([EMP_NO],[IR21],[DEMERIT_INDICATOR],[NO_SDF],[LASTUPDATEDATE])
  VALUES(@EMP_NO,@IR21,@DEMERIT_INDICATOR,@NO_SDF, @LASTUPDATEDATE)";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "EMP_NO", empmisc.EmpNo);
            param.Add(dbconn.ParamSyntax + "IR21", empmisc.Ir21);
            param.Add(dbconn.ParamSyntax + "DEMERIT_INDICATOR", empmisc.DemeritIndicator);
            param.Add(dbconn.ParamSyntax + "NO_SDF", empmisc.NoSdf);
            param.Add(dbconn.ParamSyntax + "LASTUPDATEDATE", empmisc.LastUpdateDate);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception ex)
            {
                result = 1;
                throw ex;
            }
            finally
            {
                param = null;
            }
            return result;
        }
        /// <summary>
        /// Sets only CHAR1 for the employee EmpNo, using plain strings instead of an EmployeeMisc
        /// object. Unlike UpdateFreeFieldDescAndIndicatorValueMin, it leaves the other CHAR and
        /// BOOLEAN columns as they are.
        /// </summary>
        public void UpdateChar1(string Char1, string EmpNo, DbConnect dbconn)
        {
            string sql = @"UPDATE EMPMISC
 SET    [CHAR1] = @CHAR1
 WHERE  [EMP_NO] = @EMP_NO";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "CHAR1", Char1);
            param.Add(dbconn.ParamSyntax + "EMP_NO", EmpNo);
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim())) throw new Exception(dbconn.ErrMsg.Trim());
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
    }
}
