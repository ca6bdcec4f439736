/*
 * Writes imported payroll records (benefit and leave scheme changes, terminations, employee
 * allowances and career progression rows) and reads back allowance and latest progression rows,
 * all through the caller's DbConnect and its current transaction dbconn.dbTrans. Each method
 * writes its SQL with '@' placeholders, swaps them for dbconn.ParamSyntax, and fills the
 * class-level param dictionary with keys carrying the same prefix, turning most DateTime.MinValue
 * dates into database NULL. Money amounts are not bound as parameters; they are spliced into the
 * SQL text through Query.Encrypt or Query.Encrypt_Audit with dbconn.IsEncrypt, and the reader
 * unwraps them with the matching Decrypt calls. DbConnect reports failures through ErrMsg, so each
 * method turns a non-empty ErrMsg into an exception, and param is reset to null in finally once
 * the statement has run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public partial class ImportModuleDAL
    {
        /// <summary>
        /// Adds one LEV_BEF_SCHEME row for obj, with IS_DELETE always "0"; commit or rollback is
        /// left to whoever owns dbconn.dbTrans.
        /// </summary>
        public void INSERT_BENEFIT_SCHEME(LEV_BEF_SCHEME obj, DbConnect dbconn)
        {
           
            // Placeholders are written with '@' and rewritten below, so the same text serves
            // whatever parameter prefix the connection uses.
            string sql = @"INSERT INTO LEV_BEF_SCHEME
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
            // Replaces every '@' with the connection's prefix; with ParamSyntax ":" the text reads
            // ":EMP_NO", which matches the dictionary keys built the same way.
            sql = sql.Replace("@", dbconn.ParamSyntax);
            // Keys must equal the placeholder names after the swap. BF_EFF_DATE is left out here
            // and added below once its null mapping is chosen, so that key is added exactly once.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                {dbconn.ParamSyntax + "BENEFIT_SCHEME", obj.BENEFIT_SCHEME},
                {dbconn.ParamSyntax + "OLD_BF_SCHEME", obj.OLD_BF_SCHEME},
                {dbconn.ParamSyntax + "TYPE", obj.TYPE},
                {dbconn.ParamSyntax + "IS_DELETE","0"}
            };
            // DateTime.MinValue means "no date" and is stored as NULL rather than as year 1.
            if (obj.BF_EFF_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "BF_EFF_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "BF_EFF_DATE", obj.BF_EFF_DATE);
            }
            try
            {
                // Runs inside the caller's transaction. Failures are reported through ErrMsg, so
                // the call is followed by a check of ErrMsg.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                // Trim makes a whitespace-only ErrMsg count as success.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the one raised from ErrMsg above, propagates to the
                // caller after finally has cleared param.
                throw ex;
            }
            finally
            {
                // Drops the reference to this call's values. Each method builds its own dictionary
                // before using param.
                param = null;
            }
        }

        /// <summary>
        /// Records a leave scheme change for obj.EMP_NO in LV_EMP_PROMOTE and, where the database
        /// has the table, copies the same row into LV_PROMOTE. Both statements share one parameter
        /// set and one transaction.
        /// </summary>
        public void INSERT_LEAVE_PROMOTE(LEV_BEF_SCHEME obj, DbConnect dbconn)
        {
            
            // In this table the employee column is EMPCODE, bound from obj.EMP_NO.
            string sql = @"INSERT INTO LV_EMP_PROMOTE
(
[EMPCODE],
[LEAVE_SCHEME],
[EFFECTIVE_DATE],
[FK_LV]
)
Values( 
@EMPCODE,
@LEAVE_SCHEME,
@EFFECTIVE_DATE,
@FK_LV
)";

            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMPCODE", obj.EMP_NO},
                {dbconn.ParamSyntax + "LEAVE_SCHEME", obj.LEAVE_SCHEME},
                {dbconn.ParamSyntax + "FK_LV", obj.FK_LV}
            };
            // The date comes from LV_EFF_DATE, not BF_EFF_DATE, even though both are on the same
            // LEV_BEF_SCHEME object.
            if (obj.LV_EFF_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFECTIVE_DATE", obj.LV_EFF_DATE);
            }

            // The INFORMATION_SCHEMA.TABLES test lets this batch run on databases without
            // LV_PROMOTE; there it inserts nothing.
            string sql1 = @"IF (EXISTS (SELECT * 
 FROM INFORMATION_SCHEMA.TABLES 
 WHERE TABLE_NAME = 'LV_PROMOTE')) 
BEGIN 
INSERT INTO LV_PROMOTE
(
[EMPCODE],
[LEAVE_SCHEME],
[EFFECTIVE_DATE],
[FK_LV]
)
Values( 
@EMPCODE,
@LEAVE_SCHEME,
@EFFECTIVE_DATE,
@FK_LV
)
 END";
            // The second statement gets the same prefix swap, so it can reuse the param dictionary
            // unchanged.
            sql1 = sql1.Replace("@", dbconn.ParamSyntax);


            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // Runs only after the first insert reported no error. If this one fails, the
                // LV_EMP_PROMOTE row has already been written in dbconn.dbTrans and its fate rests
                // with the transaction owner.
                dbconn.ExecuteNonQuery(sql1, dbconn.dbTrans, param);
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
        /// Inserts one TERMINATION row and returns its new identity through TerminationID.
        /// </summary>
        public void INSERT_TERMINATION(TERMINATION_OBJ obj, ref int TerminationID, DbConnect dbconn)
        {
            
            // The trailing SELECT CAST(scope_identity() AS int) returns the identity generated by
            // this insert in the same scope. Identities created by triggers on other tables are
            // therefore not picked up.
            string sql = @"INSERT INTO TERMINATION
 ([NOTICE_PRD], 
 [REASON_TERMINATE_CODE], 
 [TERMINATION_DATE], 
 [LAST_PAYMENT_DATE],
 [SERVICE_YEAR], 
 [AGE], 
 [EMP_NO]) 
 VALUES  (@NOTICE_PRD, 
 @REASON_TERMINATE_CODE, 
 @TERMINATION_DATE, 
 @LAST_PAYMENT_DATE,
 @SERVICE_YEAR, 
 @AGE, 
 @EMP_NO);SELECT CAST(scope_identity() AS int) ";
            
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                    {dbconn.ParamSyntax + "NOTICE_PRD", obj.NOTICE_PRD},
                    {dbconn.ParamSyntax + "REASON_TERMINATE_CODE", obj.REASON_TERMINATE_CODE},
                    {dbconn.ParamSyntax + "SERVICE_YEAR", obj.SERVICE_YEAR},
                    {dbconn.ParamSyntax + "AGE", obj.AGE},
                    {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO}
            };
            // Each date gets the MinValue-to-NULL mapping on its own. For example, a set
            // termination date with LAST_PAYMENT_DATE unset stores one date and one NULL.
            if (obj.TERMINATION_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "TERMINATION_DATE", obj.TERMINATION_DATE);
            }
            if (obj.LAST_PAYMENT_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "LAST_PAYMENT_DATE", obj.LAST_PAYMENT_DATE);
            }
            try
            {
                // ExecuteScalar writes the scalar result into TerminationID by reference. The
                // ErrMsg check that follows turns a reported failure into an exception.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref TerminationID, param);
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

        #region EMP_ALW
        /// <summary>
        /// Inserts one EMP_ALW allowance row. The three amount columns are sent inside the SQL text
        /// and the other columns as parameters.
        /// </summary>
        public void INSERT_EMPALW(EMP_ALW_OBJECT obj, DbConnect dbconn)
        {

            // AMT, TAMT and INCREMENTAL are converted with ToString and passed through
            // Query.Encrypt with dbconn.IsEncrypt. Whatever that returns becomes the VALUES
            // expression, so each one must stay at the same position as its column in the list
            // above.
            string sql = @"INSERT INTO EMP_ALW
 ([EMP_NO], 
 [ALLOW_CODE], 
 [IS_PCB], 
 [CURR_CODE], 
 [REPAYMENT_TIMES], 
 [AMT], 
 [EFFDATE], 
 [STARTDATE], 
 [ENDDATE], 
 [IS_PAY_MONTHLY], 
 [TAMT], 
 [INCREMENTAL], 
 [DESCRIPTION]) 
 VALUES      (@EMP_NO, 
 @ALLOW_CODE, 
 @IS_PCB, 
 @CURR_CODE, 
 @REPAYMENT_TIMES, 
 " + Query.Encrypt(obj.AMT.ToString(), dbconn.IsEncrypt) + @",
 @EFFDATE, 
 @STARTDATE, 
 @ENDDATE, 
 @IS_PAY_MONTHLY, 
 " + Query.Encrypt(obj.TAMT.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.INCREMENTAL.ToString(), dbconn.IsEncrypt) + @",
 @DESCRIPTION) ";

            // The swap runs after the Encrypt results are spliced in, so it rewrites every '@' in
            // the full text, not only the placeholders.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // ALLOW_CODE is upper-cased and trimmed on insert, so " ot1 " is stored as "OT1".
            // UPDATE_EMPALW and LOAD_EMP_ALW_BY_KEY pass the code as given.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                {dbconn.ParamSyntax + "ALLOW_CODE", obj.ALLOW_CODE.ToUpper().Trim()},
                {dbconn.ParamSyntax + "IS_PCB", obj.IS_PCB},                
                {dbconn.ParamSyntax + "CURR_CODE", obj.CURR_CODE},
                {dbconn.ParamSyntax + "REPAYMENT_TIMES", obj.REPAYMENT_TIMES},                
                {dbconn.ParamSyntax + "IS_PAY_MONTHLY", obj.IS_PAY_MONTHLY},
                {dbconn.ParamSyntax + "DESCRIPTION", obj.DESCRIPTION}               
            };

            // The three dates are mapped independently. An allowance can, for example, carry a
            // STARTDATE while ENDDATE is stored as NULL.
            if (obj.EFFDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", obj.EFFDATE);
            }
            if (obj.STARTDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", obj.STARTDATE);
            }
            if (obj.ENDDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", obj.ENDDATE);
            }
            try
            {
                // Same transaction and ErrMsg handling as the other writers.
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        /// Rewrites every editable column of the EMP_ALW row whose ALLOWANCEID equals obj.ID.
        /// EMP_NO is never changed, and if no row has that ID nothing is updated.
        /// </summary>
        public void UPDATE_EMPALW(EMP_ALW_OBJECT obj, DbConnect dbconn)
        {
            // Amounts are spliced as Query.Encrypt results, using the same ToString conversion as
            // INSERT_EMPALW.
            string sql = @" UPDATE EMP_ALW
 SET    [ALLOW_CODE] = @ALLOW_CODE,
 [DESCRIPTION] = @DESCRIPTION,
 [IS_PCB] = @IS_PCB,
 [CURR_CODE] = @CURR_CODE,
 [REPAYMENT_TIMES] = @REPAYMENT_TIMES,
 [AMT] = " + Query.Encrypt(obj.AMT.ToString(), dbconn.IsEncrypt) + @",
 [EFFDATE] = @EFFDATE,
 [STARTDATE] = @STARTDATE,
 [ENDDATE] = @ENDDATE,
 [IS_PAY_MONTHLY] = @IS_PAY_MONTHLY,
 [TAMT] = " + Query.Encrypt(obj.TAMT.ToString(), dbconn.IsEncrypt) + @",
 [INCREMENTAL] = " + Query.Encrypt(obj.INCREMENTAL.ToString(), dbconn.IsEncrypt) + @"
 WHERE  [ALLOWANCEID] = @ALLOWANCEID";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Unlike the insert, ALLOW_CODE is bound without ToUpper or Trim.
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "ALLOW_CODE", obj.ALLOW_CODE},
                {dbconn.ParamSyntax + "IS_PCB", obj.IS_PCB},               
                {dbconn.ParamSyntax + "CURR_CODE", obj.CURR_CODE},
                {dbconn.ParamSyntax + "REPAYMENT_TIMES", obj.REPAYMENT_TIMES},              
                {dbconn.ParamSyntax + "IS_PAY_MONTHLY", obj.IS_PAY_MONTHLY},
                {dbconn.ParamSyntax + "DESCRIPTION", obj.DESCRIPTION},   
                {dbconn.ParamSyntax + "ALLOWANCEID", obj.ID}              
            };

            // Uses the same MinValue-to-NULL mapping as the insert, so an unset date on obj clears
            // the stored one.
            if (obj.EFFDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", obj.EFFDATE);
            }
            if (obj.STARTDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", obj.STARTDATE);
            }
            if (obj.ENDDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "ENDDATE", obj.ENDDATE);
            }
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        /// Returns the EMP_ALW rows that match employee, allowance code, effective date and start
        /// date. The table is empty when nothing matches.
        /// </summary>
        public DataTable LOAD_EMP_ALW_BY_KEY(EMP_ALW_OBJECT obj, DbConnect dbconn)
        {
            DataTable tbl = new DataTable();
            string sql = @" SELECT * FROM EMP_ALW WHERE EMP_NO=@EMP_NO AND 
 ALLOW_CODE=@ALLOW_CODE AND EFFDATE=@EFFDATE AND STARTDATE=@STARTDATE";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                {dbconn.ParamSyntax + "ALLOW_CODE", obj.ALLOW_CODE}
            };

            // An unset date becomes NULL, and "EFFDATE = NULL" is never true in SQL. An unset date
            // on obj therefore returns no rows, even when stored rows have NULL dates.
            if (obj.EFFDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "EFFDATE", obj.EFFDATE);
            }
            if (obj.STARTDATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "STARTDATE", obj.STARTDATE);
            }
            try
            {
                // FillTable loads the result into tbl. On a reported error the exception keeps tbl
                // from being returned.
                dbconn.FillTable(sql, dbconn.dbTrans, tbl, param);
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

            return tbl;
        }
        #endregion

        /// <summary>
        /// Inserts one EMP_PROS career progression row. The column list and the VALUES list are
        /// built as two parallel chains of fragments so that optional wage columns can be left out.
        /// </summary>
        public void INSERT_EMPPROS_COMPLETE(EMPPROS_OBJ obj, DbConnect dbconn)
        {            

            // Each fragment ends with a comma so the next one can be appended, and only the last
            // fragment closes the list. Column and value fragments must be added under the same
            // conditions and in the same order, or their counts and positions stop matching.
            string sql = @" INSERT INTO EMP_PROS
 ([EMP_NO],
 [CODE],
 [DEPARTMENT],
 [SALARY_SCALE],
 [SECTION],
 [JOBGRADE],
 [CATEGORY],
 [OCCUPATION],
 [GRADE],
 [COST_CENTRE],
 [DIVISION],
 [CLASSIFICATION_CODE],
 [COMPANYCODE],";

            // With IS_HIDE_WAGE set, the salary and NVC columns are left out of the insert and
            // take their database defaults. Counting the fragments gives 26 columns when wages are
            // hidden, 35 when they are shown, and 47 when the EXTRA_SALARY columns are added too.
            if (!obj.IS_HIDE_WAGE)
            {
                sql += @"
 [OLD_SALARY],
 [INCREMENT_AMT],
 [NEW_SALARY],";
            }
            sql += @"
 [SALTYPE],
 [PERCENTAMT],
 [REASONS],
 [REMARKS],
 [IS_DELETE],
 [CREATION_DATE],
 [LASTUPDATEDATE],";
            if (!obj.IS_HIDE_WAGE)
            {
                sql += @"
 [NVC],
 [NVCACCUM],
 [NVCPERCENT],
 [AIPERCENT],
 [ANNUALINC],
 [NVCMAX],";
            }
            sql += @"
 [PROGRESSION_DATE],
 [PAY_EFFECTIVE_DATE],
 [INCRE_REVIEW_DATE],
 [NEXT_INCR_DATE],";
            // The twelve EXTRA_SALARY columns need both IS_KFC_APPLICATION and visible wages. When
            // wages are hidden they are left out even if IS_KFC_APPLICATION is set.
            if (obj.IS_KFC_APPLICATION && !obj.IS_HIDE_WAGE)
            {
                sql += @"[EXTRA_SALARY1],
  [EXTRA_SALARY2],
  [EXTRA_SALARY3],
  [EXTRA_SALARY4],
  [EXTRA_SALARY5],
  [EXTRA_SALARY6],
  [EXTRA_SALARY7],
  [EXTRA_SALARY8],
  [EXTRA_SALARY9],
  [EXTRA_SALARY10],
  [EXTRA_SALARY11],
  [EXTRA_SALARY12],";
            }
            // SALARY_SCALE goes through Query.Encrypt_Audit on every path. The wage amounts use
            // Query.Encrypt and are skipped when hidden.
            sql += @"
 [PAY_GROUP],[TER_ID])
 VALUES (@EMP_NO,
 @CODE,
 @DEPARTMENT,
 " + Query.Encrypt_Audit(obj.SALARY_SCALE, dbconn.IsEncrypt) + @",
 @SECTION,
 @JOBGRADE,
 @CATEGORY,
 @OCCUPATION,
 @GRADE,
 @COST_CENTRE,
 @DIVISION,
 @CLASSIFICATION_CODE,
 @COMPANYCODE,";

            // These three values line up with OLD_SALARY, INCREMENT_AMT and NEW_SALARY, which were
            // added above under the same condition.
            if (!obj.IS_HIDE_WAGE)
            {
                sql +=@"
 " + Query.Encrypt(obj.OLD_SALARY.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.INCREMENT_AMT.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.NEW_SALARY.ToString(),dbconn.IsEncrypt) + @",";
            }
            sql += @"
 @SALTYPE,
 @PERCENTAMT,
 @REASONS,
 @REMARKS,
 @IS_DELETE,
 @CREATION_DATE,
 @LASTUPDATEDATE,";
            // Matches the six columns above in the same order: NVC, NVCACCUM, NVCPERCENT,
            // AIPERCENT, ANNUALINC, NVCMAX.
            if (!obj.IS_HIDE_WAGE)
            {
                sql += @"
" + Query.Encrypt(obj.NVC.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.NVCACCUM.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.NVCPERCENT.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.AIPERCENT.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.ANNUALINC.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.NVCMAX.ToString(),dbconn.IsEncrypt) + @",";
            }
            sql += @"
 @PROGRESSION_DATE,
 @PAY_EFFECTIVE_DATE,
 @INCRE_REVIEW_DATE,
 @NEXT_INCR_DATE,";
            // Uses the same condition as the column block, so these twelve values line up with
            // EXTRA_SALARY1 to EXTRA_SALARY12.
            if (obj.IS_KFC_APPLICATION && !obj.IS_HIDE_WAGE)
            {
                sql +=@"
" + Query.Encrypt(obj.EXTRA_SALARY1.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.EXTRA_SALARY2.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.EXTRA_SALARY3.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.EXTRA_SALARY4.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.EXTRA_SALARY5.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.EXTRA_SALARY6.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.EXTRA_SALARY7.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.EXTRA_SALARY8.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.EXTRA_SALARY9.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.EXTRA_SALARY10.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.EXTRA_SALARY11.ToString(), dbconn.IsEncrypt) + @",
 " + Query.Encrypt(obj.EXTRA_SALARY12.ToString(),dbconn.IsEncrypt) + @",";
            }
            // Closes both the values list and the statement. PAY_GROUP and TER_ID are written on
            // every path.
            sql += @"
 @PAY_GROUP,@TER_ID)";

            // The swap runs once, after all fragments, including the encrypted ones, have been
            // joined.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // COST_CENTRE is bound from obj.COSTCENTRE. CREATION_DATE and LASTUPDATEDATE are
            // passed as they are, without the MinValue-to-NULL mapping used for the four dates
            // below.
            param = new Dictionary<string, object>
            {                
                 {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                {dbconn.ParamSyntax + "CODE", obj.CODE},
                {dbconn.ParamSyntax + "DEPARTMENT", obj.DEPARTMENT},
                {dbconn.ParamSyntax + "SECTION", obj.SECTION},
                {dbconn.ParamSyntax + "JOBGRADE", obj.JOBGRADE},
                {dbconn.ParamSyntax + "CATEGORY", obj.CATEGORY},
                {dbconn.ParamSyntax + "OCCUPATION", obj.OCCUPATION},
                {dbconn.ParamSyntax + "GRADE", obj.GRADE},
                {dbconn.ParamSyntax + "COST_CENTRE", obj.COSTCENTRE},
                {dbconn.ParamSyntax + "DIVISION", obj.DIVISION}, 
                {dbconn.ParamSyntax + "CLASSIFICATION_CODE", obj.CLASSIFICATION_CODE},
                {dbconn.ParamSyntax + "COMPANYCODE", obj.COMPANYCODE},                              
                {dbconn.ParamSyntax + "SALTYPE", obj.SALTYPE}, 
                {dbconn.ParamSyntax + "PERCENTAMT", obj.PERCENTAMT}, 
                {dbconn.ParamSyntax + "REASONS", obj.REASONS},
                {dbconn.ParamSyntax + "REMARKS", obj.REMARKS},
                {dbconn.ParamSyntax + "IS_DELETE", "0"}, 
                {dbconn.ParamSyntax + "CREATION_DATE", obj.CREATION_DATE},
                {dbconn.ParamSyntax + "LASTUPDATEDATE", obj.LASTUPDATEDATE},
                {dbconn.ParamSyntax + "PAY_GROUP", obj.PAY_GROUP},    
                {dbconn.ParamSyntax + "TER_ID", obj.TER_ID}
            };

            // Each of the four progression dates becomes NULL when unset.
            if (obj.PROGRESSION_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "PROGRESSION_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "PROGRESSION_DATE", obj.PROGRESSION_DATE);
            }
            if (obj.PAY_EFFECTIVE_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "PAY_EFFECTIVE_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "PAY_EFFECTIVE_DATE", obj.PAY_EFFECTIVE_DATE);
            }


            if (obj.INCRE_REVIEW_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "INCRE_REVIEW_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "INCRE_REVIEW_DATE", obj.INCRE_REVIEW_DATE);
            }
            if (obj.NEXT_INCR_DATE == DateTime.MinValue)
            {
                param.Add(dbconn.ParamSyntax + "NEXT_INCR_DATE", DBNull.Value);
            }
            else
            {
                param.Add(dbconn.ParamSyntax + "NEXT_INCR_DATE", obj.NEXT_INCR_DATE);
            }

            // Same transaction and ErrMsg handling as the other writers.
            try
            {
                dbconn.ExecuteNonQuery(sql, dbconn.dbTrans, param);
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
        /// Returns at most one row, the employee's EMP_PROS record with the latest
        /// PAY_EFFECTIVE_DATE, or an empty table when the employee has none.
        /// </summary>
        public DataTable LOAD_TOP_EMP_PROS_BY_EMP_NO(EMPPROS_OBJ obj, DbConnect dbconn)
        {
            string sql = @"";
            DataTable tbl = new DataTable();
            // Each stored amount is wrapped in Query.Decrypt (SALARY_SCALE in Query.Decrypt_Audit)
            // and aliased back to its own column name, so callers read the same names whatever
            // dbconn.IsEncrypt is. If two rows share a PAY_EFFECTIVE_DATE, the one with the higher
            // CAREERID wins. SQL Server sorts NULL dates last under DESC.
            sql = @"SELECT TOP 1 CODE,DEPARTMENT," + Query.Decrypt_Audit("SALARY_SCALE", dbconn.IsEncrypt) + @" SALARY_SCALE,SECTION,JOBGRADE,CATEGORY,OCCUPATION,GRADE,COST_CENTRE,DIVISION,CLASSIFICATION_CODE,COMPANYCODE,INCRE_REVIEW_DATE,NEXT_INCR_DATE," + Query.Decrypt("NEW_SALARY", dbconn.IsEncrypt) + @" NEW_SALARY," + Query.Decrypt("OLD_SALARY", dbconn.IsEncrypt) + @" OLD_SALARY," + Query.Decrypt("INCREMENT_AMT", dbconn.IsEncrypt) + @" INCREMENT_AMT,SALTYPE,PERCENTAMT,IS_DELETE,PAY_GROUP," + Query.Decrypt("NVC", dbconn.IsEncrypt) + @" NVC," + Query.Decrypt("NVCACCUM", dbconn.IsEncrypt) + @" NVCACCUM," + Query.Decrypt("NVCPERCENT", dbconn.IsEncrypt) + @" NVCPERCENT," + Query.Decrypt("AIPERCENT", dbconn.IsEncrypt) + @" AIPERCENT," + Query.Decrypt("ANNUALINC", dbconn.IsEncrypt) + @" ANNUALINC," + Query.Decrypt("NVCMAX", dbconn.IsEncrypt) + @" NVCMAX," + Query.Decrypt("EXTRA_SALARY1", dbconn.IsEncrypt) + @" EXTRA_SALARY1," + Query.Decrypt("EXTRA_SALARY2", dbconn.IsEncrypt) + @" EXTRA_SALARY2," + Query.Decrypt("EXTRA_SALARY3", dbconn.IsEncrypt) + @" EXTRA_SALARY3," + Query.Decrypt("EXTRA_SALARY4", dbconn.IsEncrypt) + @" EXTRA_SALARY4," + Query.Decrypt("EXTRA_SALARY5", dbconn.IsEncrypt) + @" EXTRA_SALARY5," + Query.Decrypt("EXTRA_SALARY6", dbconn.IsEncrypt) + @" EXTRA_SALARY6," + Query.Decrypt("EXTRA_SALARY7", dbconn.IsEncrypt) + @" EXTRA_SALARY7," + Query.Decrypt("EXTRA_SALARY8", dbconn.IsEncrypt) + @" EXTRA_SALARY8," + Query.Decrypt("EXTRA_SALARY9", dbconn.IsEncrypt) + @" EXTRA_SALARY9," + Query.Decrypt("EXTRA_SALARY10", dbconn.IsEncrypt) + @" EXTRA_SALARY10," + Query.Decrypt("EXTRA_SALARY11", dbconn.IsEncrypt) + @" EXTRA_SALARY11," + Query.Decrypt("EXTRA_SALARY12", dbconn.IsEncrypt) + @" EXTRA_SALARY12," + Query.Decrypt("GROSS_PAY", dbconn.IsEncrypt) + @" GROSS_PAY FROM  EMP_PROS  WHERE EMP_NO = @EMP_NO ORDER BY PAY_EFFECTIVE_DATE DESC,CAREERID DESC";

            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>
            {                
                {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO}
            };
            try
            {
                // Runs on the caller's transaction, so a row inserted by INSERT_EMPPROS_COMPLETE
                // on the same dbconn is visible here before commit.
                dbconn.FillTable(sql, dbconn.dbTrans, tbl, param);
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
            return tbl;
        }
        
    }
}
