/*
 * Reads and writes the LEV_BEF_SCHEME rows that record an employee's leave-scheme or
 * benefit-scheme assignments, each with its effective date and the scheme it replaced. Every
 * method follows the same pattern. It writes SQL with '@' placeholders, rewrites them to
 * dbconn.ParamSyntax, fills the shared param dictionary and runs the statement on dbconn.dbTrans.
 * A non-empty dbconn.ErrMsg becomes an exception, and param is cleared in finally. Leave and
 * benefit rows are written by separate insert/update pairs that touch only their own columns, and
 * a default DateTime effective date is stored as NULL. Calls on one instance share param, so they
 * must not overlap.
 */
using System;
using System.Collections.Generic;
using Lorrerex.DbUtil;
using System.Data;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
   public class LeaveBenefitSchemeDAL
    {
        public const string tablename = "LEV_BEF_SCHEME";
        /// <summary>
        /// Holds the parameter map for the call in progress. Each method assigns a fresh dictionary
        /// and sets it back to null in finally, so values never carry over from one call into the
        /// next.
        /// </summary>
        Dictionary<string, object> param = null;
        public LeaveBenefitSchemeDAL() { }
        /// <summary>
        /// Returns every scheme row for obj.Employee.No, sorted by leave and then benefit effective
        /// date, newest first. STATE and SHIFT_WORKER come from the employee's EMPLOYMT row with
        /// the highest ID. Each CASE has no ELSE, so the fixed placeholder date comes back as NULL.
        /// When Employee.Country is exactly "SINGAPORE" (a case-sensitive comparison), an extra
        /// PR_LEVEL column from the latest EMPMISC row is spliced in, so the returned table's
        /// columns depend on the country. LBS.ID is in the GROUP BY, so rows with different IDs are
        /// never merged.
        /// </summary>
        public DataTable LoadLeaveAndBenefitByEmpNo(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string sqlSelect = @"SELECT LBS.ID, 
 LBS.EMP_NO, 
 [TYPE],LEAVE_SCHEME,BENEFIT_SCHEME,ACTION_CODE,
 CASE 
     WHEN LV_EFF_DATE <> '1900-01-01' THEN LV_EFF_DATE 
 END AS LV_EFF_DATE, 
 CASE 
     WHEN BF_EFF_DATE <> '1900-01-01' THEN BF_EFF_DATE 
 END AS BF_EFF_DATE, 
 OLD_LV_SCHEME, 
 OLD_BF_SCHEME, 
 (SELECT TOP 1 [STATE] FROM EMPLOYMT WHERE EMP_NO = LBS.EMP_NO ORDER BY ID DESC) [STATE], 
 (SELECT TOP 1 [SHIFT_WORKER] FROM EMPLOYMT WHERE EMP_NO = LBS.EMP_NO ORDER BY ID DESC)SHIFT_WORKER " + (obj.Employee.Country == "SINGAPORE" ? @", 
 (SELECT TOP 1 PR_LEVEL FROM EMPMISC WHERE EMP_NO = LBS.EMP_NO ORDER BY ID DESC)PR_LEVEL " : "") + @"
 FROM LEV_BEF_SCHEME LBS 
 WHERE LBS.EMP_NO= @EMP_NO 
 GROUP BY LBS.EMP_NO, 
          LBS.ID, 
          LBS.EMP_NO, 
          [TYPE],LEAVE_SCHEME,BENEFIT_SCHEME,ACTION_CODE,
          LV_EFF_DATE, 
          BF_EFF_DATE , 
          OLD_LV_SCHEME, 
          OLD_BF_SCHEME 
 ORDER BY LV_EFF_DATE DESC,BF_EFF_DATE DESC";
            // Every '@' in the text is replaced, and here the only ones are placeholders. With a
            // ParamSyntax of ":", for example, "@EMP_NO" becomes ":EMP_NO", which matches the
            // dictionary key built below.
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMP_NO",obj.Employee.No}
             
            };
            DataTable dt = new DataTable();
            try
            {
                dbconn.FillTable(sqlSelect, dbconn.dbTrans, dt, param);
                // Failures are read from dbconn.ErrMsg after the call, and a non-empty trimmed
                // message is raised as an exception so the caller sees the failure.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { param = null; }
            return dt;
        }
        /// <summary>
        /// Counts the rows that match employee number, TYPE and leave effective date exactly.
        /// BF_EFF_DATE is not compared. The date is sent as given, without the default-to-NULL
        /// mapping that the insert and update methods apply. The COUNT(*) result is written into
        /// rowsAffected by ref and returned, so 0 means no matching row.
        /// </summary>
        public int GetCountByNoAndEffDate(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            int rowsAffected = 0;
            string sqlSelect = @"SELECT COUNT(*) FROM LEV_BEF_SCHEME WHERE EMP_NO =@EMP_NO AND LV_EFF_DATE=@LV_EFF_DATE AND TYPE=@TYPE ";
            sqlSelect = sqlSelect.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMP_NO",obj.Employee.No},
                 {dbconn.ParamSyntax+"LV_EFF_DATE",obj.LV_EFF_DATE},
                  {dbconn.ParamSyntax+"TYPE",obj.TYPE}
             
            };
            DataTable dt = new DataTable();
            try
            {
                dbconn.ExecuteScalar(sqlSelect, dbconn.dbTrans, ref rowsAffected, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { param = null; }
            return rowsAffected;
        }
        /// <summary>
        /// Inserts a leave-only row with IS_DELETE set to "0", leaving the benefit columns out. The
        /// batch ends with SELECT CAST(scope_identity() AS int), which yields the identity
        /// generated by this INSERT in the same scope. ExecuteScalar writes that into rowsAffected,
        /// so the value returned is the new row's ID, not a row count.
        /// </summary>
        public int InsertLeaveScheme(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            int rowsAffected = 0;
            string sqlinsert = @"INSERT INTO LEV_BEF_SCHEME
 ([EMP_NO],
 [LEAVE_SCHEME],
 [ACTION_CODE],
 [LV_EFF_DATE],
 [OLD_LV_SCHEME],
 [TYPE],
 [IS_DELETE])
 VALUES 
 (@EMP_NO,
 @LEAVE_SCHEME,
 @ACTION_CODE,
 @LV_EFF_DATE,
 @OLD_LV_SCHEME,
 @TYPE,
 @IS_DELETE);SELECT CAST(scope_identity() AS int)";
            sqlinsert = sqlinsert.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMP_NO",obj.Employee.No},
                {dbconn.ParamSyntax+"LEAVE_SCHEME",obj.LEAVE_SCHEME},
                {dbconn.ParamSyntax+"ACTION_CODE",obj.ActionCode},
                {dbconn.ParamSyntax+"OLD_LV_SCHEME",obj.OLD_LV_SCHEME},
                {dbconn.ParamSyntax+"TYPE",obj.TYPE},
                {dbconn.ParamSyntax+"IS_DELETE","0"}
             
            };
            // new DateTime() is the default DateTime value and stands for "no date". It is sent as
            // DBNull so the column is stored as NULL, which LoadLeaveAndBenefitByEmpNo passes
            // through as NULL. Adding the key after the initializer is fine because dictionary
            // order does not matter.
            if (obj.LV_EFF_DATE == new DateTime())
            {
                param.Add(dbconn.ParamSyntax + "LV_EFF_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LV_EFF_DATE", obj.LV_EFF_DATE);
            }
            try
            {
                dbconn.ExecuteScalar(sqlinsert, dbconn.dbTrans, ref rowsAffected, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { param = null; }
            return rowsAffected;
        }
        /// <summary>
        /// Overwrites the leave columns of the row whose ID is obj.ID. EMP_NO, TYPE, IS_DELETE and
        /// the benefit columns keep their values. If no row has that ID, the statement changes
        /// nothing, and no error is raised here because the affected-row result is not checked.
        /// </summary>
        public void UpdateLeaveScheme(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string sqlupdate = @"UPDATE LEV_BEF_SCHEME
 SET          [LEAVE_SCHEME] = @LEAVE_SCHEME,
              [ACTION_CODE] = @ACTION_CODE,
              [LV_EFF_DATE] = @LV_EFF_DATE,
              [OLD_LV_SCHEME] = @OLD_LV_SCHEME
 WHERE		 [ID] = @ID";
            sqlupdate = sqlupdate.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                
                {dbconn.ParamSyntax+"LEAVE_SCHEME",obj.LEAVE_SCHEME},
                {dbconn.ParamSyntax+"ACTION_CODE",obj.ActionCode},
                {dbconn.ParamSyntax+"OLD_LV_SCHEME",obj.OLD_LV_SCHEME},
                {dbconn.ParamSyntax+"ID",obj.ID}
             
            };
            // Uses the same mapping as the insert, so clearing the date on an update stores NULL.
            if (obj.LV_EFF_DATE == new DateTime())
            {
                param.Add(dbconn.ParamSyntax + "LV_EFF_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LV_EFF_DATE", obj.LV_EFF_DATE);
            }
            try
            {
                dbconn.ExecuteNonQuery(sqlupdate, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { param = null; }
        }
     
        /// <summary>
        /// Inserts a benefit-only row with IS_DELETE set to "0". LEAVE_SCHEME, ACTION_CODE and
        /// LV_EFF_DATE are not written. Unlike InsertLeaveScheme, it runs ExecuteNonQuery and
        /// returns nothing, so the caller does not learn the new row's ID.
        /// </summary>
        public void InsertBenefitScheme(LeaveBenefitScheme obj,DbConnect dbconn)
        {
            string sqlinsert = @"INSERT INTO LEV_BEF_SCHEME
 ([EMP_NO],
  [BENEFIT_SCHEME],
  [BF_EFF_DATE],
  [OLD_BF_SCHEME],
  [TYPE],
  [IS_DELETE])
  VALUES (@EMP_NO,
  @BENEFIT_SCHEME,
  @BF_EFF_DATE,
  @OLD_BF_SCHEME,
  @TYPE,
  @IS_DELETE)";
            sqlinsert = sqlinsert.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMP_NO",obj.Employee.No},
                {dbconn.ParamSyntax+"BENEFIT_SCHEME",obj.BENEFIT_SCHEME},
                {dbconn.ParamSyntax+"OLD_BF_SCHEME",obj.OLD_BF_SCHEME},
                {dbconn.ParamSyntax+"TYPE",obj.TYPE},
                {dbconn.ParamSyntax+"IS_DELETE","0"}
             
            };
            // A default BF_EFF_DATE is stored as NULL, matching the leave-date handling in
            // InsertLeaveScheme.
            if (obj.BF_EFF_DATE == new DateTime())
            {
                param.Add(dbconn.ParamSyntax + "BF_EFF_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "BF_EFF_DATE", obj.BF_EFF_DATE);
            }
            
            try
            {
                dbconn.ExecuteNonQuery(sqlinsert, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Overwrites only BENEFIT_SCHEME, BF_EFF_DATE and OLD_BF_SCHEME on the row with obj.ID.
        /// ACTION_CODE is left untouched, unlike in UpdateLeaveScheme.
        /// </summary>
        public void UpdateBenefitScheme(LeaveBenefitScheme obj,DbConnect dbconn)
        {
            string sqlupdate = @"UPDATE LEV_BEF_SCHEME
 SET          [BENEFIT_SCHEME] = @BENEFIT_SCHEME,
              [BF_EFF_DATE] = @BF_EFF_DATE,
              [OLD_BF_SCHEME] = @OLD_BF_SCHEME
 WHERE		 [ID] = @ID";
            sqlupdate = sqlupdate.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                
                {dbconn.ParamSyntax+"BENEFIT_SCHEME",obj.BENEFIT_SCHEME},
                {dbconn.ParamSyntax+"OLD_BF_SCHEME",obj.OLD_BF_SCHEME},
                 {dbconn.ParamSyntax+"ID",obj.ID}
             
            };
            if (obj.BF_EFF_DATE == new DateTime())
            {
                param.Add(dbconn.ParamSyntax + "BF_EFF_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "BF_EFF_DATE", obj.BF_EFF_DATE);
            }
            try
            {
                dbconn.ExecuteNonQuery(sqlupdate, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { param = null; }
        }
        /// <summary>
        /// Removes the single row with obj.ID from the table with a DELETE statement, rather than
        /// setting its IS_DELETE column.
        /// </summary>
        public void DeleteByID(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string sqlDelete = @"DELETE
FROM LEV_BEF_SCHEME
WHERE
[ID] = @ID";
            sqlDelete = sqlDelete.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"ID",obj.ID}
            };
            try
            {
                dbconn.ExecuteNonQuery(sqlDelete, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { param = null; }
        }
        /// <summary>
        /// Removes every row for obj.Employee.No, whether it is a leave row or a benefit row, so it
        /// clears the employee's whole scheme history.
        /// </summary>
        public void DeleteByEmpNo(LeaveBenefitScheme obj, DbConnect dbconn)
        {
            string sqlDelete = @"DELETE
FROM LEV_BEF_SCHEME
WHERE
[EMP_NO] = @EMP_NO";
            sqlDelete = sqlDelete.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"EMP_NO",obj.Employee.No}
            };
            try
            {
                dbconn.ExecuteNonQuery(sqlDelete, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally { param = null; }
        }
    }
}
