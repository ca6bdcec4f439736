/*
 * Maintains the RE_DESIGNATION_PROMO table through a DbConnect passed in by the caller. Each row
 * links an employee number to a NEW_ID and an OLD_ID, together with a promotion type and modify
 * fields. Rows can be removed by OLD_ID, NEW_ID or AUTOID, added, or rewritten either by EMP_NO or
 * by AUTOID. Each method writes SQL with @ placeholders, replaces them with the connection's
 * ParamSyntax, and binds values from the shared param dictionary keyed with the same prefix.
 * Statements run on dbconn.dbTrans, so they join the connection's current transaction. A non-blank
 * ErrMsg afterwards is raised as an exception, and param is cleared in finally.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class ReDesignationAndPromotionDAL
    {
        /// <summary>
        /// Parameter set for the statement in progress. Each method rebuilds it and nulls it in
        /// finally, so no values survive between calls.
        /// </summary>
        Dictionary<string, object> param;

        /// <summary>
        ///  This table use for interface database to this application  
        /// </summary>
        public const string tablename = "RE_DESIGNATION_PROMO";

        public ReDesignationAndPromotionDAL()
        {
        }

        /// <summary>
        /// Removes every row whose OLD_ID equals the argument, which may be none or several, since
        /// nothing here limits the match to one. Zero matches is not treated as an error.
        /// </summary>
        public void DeleteByOldID(int OldID, Lorrerex.DbUtil.DbConnect dbconn)
        {
            string SQLString = "DELETE\r\n" +
        "FROM RE_DESIGNATION_PROMO\r\n" +
        "WHERE\r\n" + 
        "[OLD_ID] = @OLD_ID";
            // Placeholder rewrite: with ParamSyntax "@" the text is unchanged, and with ":" it
            // becomes :OLD_ID. That is why the dictionary key is built from the same ParamSyntax.
            SQLString = SQLString.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "OLD_ID", OldID}
            };
            try
            {
                dbconn.ExecuteNonQuery(SQLString, dbconn.dbTrans , param);
                // Whitespace-only ErrMsg is treated as success; any other text is raised as the
                // exception message.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Works like DeleteByOldID but matches on NEW_ID, so every row carrying that new id is
        /// removed.
        /// </summary>
        public void DeleteByNewID(int NewID, Lorrerex.DbUtil.DbConnect dbconn)
        {
            string SQLString = "DELETE\r\n" +
       "FROM RE_DESIGNATION_PROMO\r\n" +
       "WHERE\r\n" +
       "[NEW_ID] = @NEW_ID";
            SQLString = SQLString.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "NEW_ID" , NewID }
            };
            try
            {
                dbconn.ExecuteNonQuery(SQLString, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Deletes by the AUTOID column, the same key UpdateByAutoID uses to find its row.
        /// </summary>
        public void DeleteByAutoID(int AutoID, Lorrerex.DbUtil.DbConnect dbconn)
        {
            string SQLString = "DELETE\r\n" +
      "FROM RE_DESIGNATION_PROMO\r\n" +
      "WHERE\r\n" +
      "[AUTOID] = @AUTOID";
            SQLString = SQLString.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                {dbconn.ParamSyntax + "AUTOID" , AutoID}
            };
            try
            {
                dbconn.ExecuteNonQuery(SQLString, dbconn.dbTrans , param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Writes six columns. AUTOID is not supplied, so its value is left to the database, and
        /// the caller does not learn it here because nothing is read back.
        /// </summary>
        public void Insert(ReDesignationAndPromo obj, Lorrerex.DbUtil.DbConnect dbconn)
        {
            string SQLString = "INSERT INTO RE_DESIGNATION_PROMO " +
"([NEW_ID]\r\n" +
" ,[OLD_ID] \r\n" +
" ,[EMP_NO] \r\n" +
" ,[PROMO_TYPE] \r\n" +
" ,[MODIFY_BY] \r\n" +
" ,[MODIFY_DATE]) \r\n" +
" VALUES(@NEW_ID,@OLD_ID,@EMP_NO,@PROMO_TYPE,@MODIFY_BY,@MODIFY_DATE)";

            SQLString = SQLString.Replace("@", dbconn.ParamSyntax);

            // Keys must match the rewritten placeholder names exactly, so each is built from
            // ParamSyntax plus the bare column name used in the VALUES list.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "NEW_ID", obj.NEW_ID},
                {dbconn.ParamSyntax + "OLD_ID", obj.OLD_ID},
                {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                {dbconn.ParamSyntax + "PROMO_TYPE" , obj.PROMO_TYPE} ,
                {dbconn.ParamSyntax + "MODIFY_BY" , obj.MODIFY_BY} ,
                {dbconn.ParamSyntax + "MODIFY_DATE" , obj.MODIFY_DATE} 
            };

            try
            {
                dbconn.ExecuteNonQuery(SQLString, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception err)
            {

                throw err;
            }
            finally
            {
                param = null;
            }
        }
        /// <summary>
        /// Rewrites NEW_ID, OLD_ID, PROMO_TYPE and the modify fields on every row with obj.EMP_NO.
        /// EMP_NO and AUTOID stay unchanged, and an employee with several rows gets the same values
        /// on all of them.
        /// </summary>
        public void UpdateByEmpNo(ReDesignationAndPromo obj, Lorrerex.DbUtil.DbConnect dbconn)
        {
            string SQLString = "\r\n UPDATE RE_DESIGNATION_PROMO\r\n" +
" SET  [NEW_ID]=@NEW_ID,\r\n" +
"      [OLD_ID]=@OLD_ID,\r\n" +
"      [PROMO_TYPE]=@PROMO_TYPE,\r\n" +
"      [MODIFY_BY]=@MODIFY_BY,\r\n" +
"      [MODIFY_DATE]=@MODIFY_DATE\r\n" +
" WHERE  [EMP_NO] = @EMP_NO ";

            SQLString = SQLString.Replace("@", dbconn.ParamSyntax);

            // EMP_NO is bound here although it appears only in the WHERE clause, not in the SET
            // list.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "NEW_ID", obj.NEW_ID},
                {dbconn.ParamSyntax + "OLD_ID", obj.OLD_ID},
                {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                {dbconn.ParamSyntax + "PROMO_TYPE" , obj.PROMO_TYPE} ,
                {dbconn.ParamSyntax + "MODIFY_BY" , obj.MODIFY_BY} ,
                {dbconn.ParamSyntax + "MODIFY_DATE" , obj.MODIFY_DATE} 
            };

            try
            {
                // A matching employee with no rows updates nothing; the affected-row count is not
                // checked, so no error is raised for that case.
                dbconn.ExecuteNonQuery(SQLString, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception err)
            {

                throw err;
            }
            finally
            {
                param = null;
            }
        }

        /// <summary>
        /// Unlike UpdateByEmpNo, this can also move a row to a different EMP_NO, because only
        /// AUTOID identifies the target row.
        /// </summary>
        public void UpdateByAutoID(ReDesignationAndPromo obj, Lorrerex.DbUtil.DbConnect dbconn)
        {
            string SQLString = "\r\n UPDATE RE_DESIGNATION_PROMO\r\n" +
" SET  [NEW_ID]=@NEW_ID,\r\n" +
"      [OLD_ID]=@OLD_ID,\r\n" +
"      [EMP_NO]=@EMP_NO,\r\n" +
"      [PROMO_TYPE]=@PROMO_TYPE,\r\n" +
"      [MODIFY_BY]=@MODIFY_BY,\r\n" +
"      [MODIFY_DATE]=@MODIFY_DATE\r\n" +
" WHERE  [AUTOID] = @AUTOID ";


            SQLString = SQLString.Replace("@", dbconn.ParamSyntax);

            // Seven parameters here against six in Insert: AUTOID is added only for the WHERE
            // clause, and the other six are written to the row.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "NEW_ID", obj.NEW_ID},
                {dbconn.ParamSyntax + "OLD_ID", obj.OLD_ID},
                {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                {dbconn.ParamSyntax + "PROMO_TYPE" , obj.PROMO_TYPE} ,
                {dbconn.ParamSyntax + "MODIFY_BY" , obj.MODIFY_BY} ,
                {dbconn.ParamSyntax + "MODIFY_DATE" , obj.MODIFY_DATE} ,
                {dbconn.ParamSyntax + "AUTOID" , obj.AUTOID}
            };

            try
            {
                // Runs on the caller's transaction, like every other statement in this class, so a
                // later rollback there undoes this update as well.
                dbconn.ExecuteNonQuery(SQLString, dbconn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            finally
            {
                param = null;
            }
        }
    }
}
