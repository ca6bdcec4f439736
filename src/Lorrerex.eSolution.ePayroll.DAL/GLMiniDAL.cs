/*
 * Reads, deletes, inserts and updates rows of the GLMINI table through a DbConnect passed to every
 * call. The filtered Open overload and Delete both build their WHERE clause from whichever members
 * of a GLMini object are set. IsPayElementExists reuses that Open to test for a row with a given
 * employee, period and allowance code. Delete, Insert and Update run under the connection's
 * dbTrans, while both Open overloads call a FillTable overload that is given false instead. In
 * every method, a non-empty ErrMsg on the connection after execution is raised as an exception.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Collections.Generic;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class GLMiniDAL
    {
        public const string tablename = "GLMINI";
        /// <summary>
        /// Filled by the method that is running. Open by employee and period, Delete, Insert and
        /// Update set it back to null in finally, while the filtered Open does not.
        /// </summary>
        Dictionary<string, object> param;

        #region Open
        /// <summary>
        /// Returns all columns of the rows for one employee and period, without the join and
        /// category restriction used by the other overload.
        /// </summary>
        public DataTable Open(DbConnect dbConn, string empNo, string period)
        {
            DataTable data = new DataTable();

            string strSql = "SELECT * FROM GLMINI where EMP_NO=@EMP_NO and PERIOD=@PERIOD";
            strSql = strSql.Replace("@", dbConn.ParamSyntax);
            param = new Dictionary<string, object>() { 
                {dbConn.ParamSyntax+"EMP_NO", empNo},
                {dbConn.ParamSyntax+"PERIOD", period}
            };

            try
            {
                dbConn.FillTable(strSql, false, ref data, param);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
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
            return data;
        }
        #endregion
        #region Open-2
        public DataTable Open(DbConnect dbConn, GLMini glMini)
        {
            DataTable data = new DataTable();

            // Joins each GLMINI row to GLHEADER_NEW on ALLOW_CODE and keeps only the category that
            // sorts first among GLHEADER_NEW's categories (TOP 1 over the grouped, ascending
            // list). CATEGORY comes from the outer-joined side, so a GLMINI row with no header
            // match has a NULL CATEGORY, fails the IN test, and is dropped too. Several text
            // columns are right-trimmed and aliased back to their own names.
            string strSql = "SELECT " +
                              "GLMINI.[ID] ID, " +
                              "[EMP_NO], " +
                              "[PERIOD], " +
                              "rtrim(GLMINI.[ALLOW_CODE]) ALLOW_CODE, " +
                              "DESCRIPTION, " +
                              "rtrim([POST_KEY]) POST_KEY, " +
                              "[ACC_CODE], [AMT_DR], " +
                              "[AMT_CR], " +
                              "rtrim([TAX_CODE]) TAX_CODE, " +
                              "rtrim([ASSIGNMENT]) ASSIGNMENT, " +
                              "rtrim([TEXT]) TEXT, " +
                              "[COST_CENTRE], " +
                              "rtrim([BUSINESS_AREA]) BUSINESS_AREA," +
                              "rtrim(GLMINI.[FUNCTIONAL_AREA]) FUNCTIONAL_AREA, " +
                              "[BASELINE_DATE] FROM GLMINI LEFT OUTER JOIN GLHEADER_NEW ON GLMINI.ALLOW_CODE=GLHEADER_NEW.ALLOW_CODE where CATEGORY in (select top 1 CATEGORY from GLHEADER_NEW group by CATEGORY ORDER BY CATEGORY) ";

            // A null filter skips this block: no criteria are added, no ORDER BY is added, and the
            // FillTable overload without parameters is used. The result is every row of that first
            // category.
            if (glMini != null)
            {
                param = new Dictionary<string, object>();
                #region Filter
                // The base query already has a WHERE, so each criterion is appended with "and".
                // For example, EmpNo "E01", Period "202401", AllowCode "", ID 0 and every other
                // member null add only "and EMP_NO=@EMP_NO and PERIOD=@PERIOD" before "order by
                // ALLOW_CODE".
                if (glMini.AccountCode != null)
                {
                    strSql += " and ACC_CODE=@ACC_CODE";
                    param.Add(dbConn.ParamSyntax + "ACC_CODE", glMini.AccountCode);
                }
                // EmpNo, Period and AllowCode are compared with string.Empty, so only an empty
                // string skips them. A null still adds the clause and binds null.
                if (glMini.AllowCode != string.Empty)
                {
                    // Qualified with GLMINI because GLHEADER_NEW, which is in the join, also has
                    // an ALLOW_CODE column.
                    strSql += " and GLMINI.ALLOW_CODE=@ALLOW_CODE";
                    param.Add(dbConn.ParamSyntax + "ALLOW_CODE", glMini.AllowCode);
                }
                if (glMini.Assignment != null)
                {
                    strSql += " and ASSIGNMENT=@ASSIGNMENT";
                    param.Add(dbConn.ParamSyntax + "ASSIGNMENT", glMini.Assignment);
                }
                if (glMini.BaselineDate != null)
                {
                    strSql += " and BASELINE_DATE=@BASELINE_DATE";
                    param.Add(dbConn.ParamSyntax + "BASELINE_DATE", glMini.BaselineDate);
                }
                if (glMini.BusinessArea != null)
                {
                    strSql += " and BUSINESS_AREA=@BUSINESS_AREA";
                    param.Add(dbConn.ParamSyntax + "BUSINESS_AREA", glMini.BusinessArea);
                }
                if (glMini.CostCentre != null)
                {
                    strSql += " and COST_CENTRE=@COST_CENTRE";
                    param.Add(dbConn.ParamSyntax + "COST_CENTRE", glMini.CostCentre);
                }
                if (glMini.CreditAmount != null)
                {
                    strSql += " and AMT_CR=@AMT_CR";
                    param.Add(dbConn.ParamSyntax + "AMT_CR", glMini.CreditAmount);
                }
                if (glMini.DebitAmount != null)
                {
                    strSql += " and AMT_DR=@AMT_DR";
                    param.Add(dbConn.ParamSyntax + "AMT_DR", glMini.DebitAmount);
                }
                if (glMini.EmpNo != string.Empty)
                {
                    strSql += " and EMP_NO=@EMP_NO";
                    param.Add(dbConn.ParamSyntax + "EMP_NO", glMini.EmpNo);
                }
                if (glMini.FunctionalArea != null)
                {
                    strSql += " and GLMINI.FUNCTIONAL_AREA=@FUNCTIONAL_AREA";
                    param.Add(dbConn.ParamSyntax + "FUNCTIONAL_AREA", glMini.FunctionalArea);
                }
                // An ID of 0 means no ID filter.
                if (glMini.ID != 0)
                {
                    strSql += " and GLMINI.ID=@ID";
                    param.Add(dbConn.ParamSyntax + "ID", glMini.ID);
                }
                if (glMini.Period != string.Empty)
                {
                    strSql += " and PERIOD=@PERIOD";
                    param.Add(dbConn.ParamSyntax + "PERIOD", glMini.Period);
                }
                if (glMini.PostingKey != null)
                {
                    strSql += " and POST_KEY=@POST_KEY";
                    param.Add(dbConn.ParamSyntax + "POST_KEY", glMini.PostingKey);
                }
                if (glMini.TaxCode != null)
                {
                    strSql += " and TAX_CODE=@TAX_CODE";
                    param.Add(dbConn.ParamSyntax + "TAX_CODE", glMini.TaxCode);
                }
                if (glMini.Text != null)
                {
                    strSql += " and TEXT=@TEXT";
                    param.Add(dbConn.ParamSyntax + "TEXT", glMini.Text);
                }
                #endregion
                //     Sorter

                strSql += " order by ALLOW_CODE";

                //param
                strSql = strSql.Replace("@", dbConn.ParamSyntax);

                // The "@"-to-prefix swap just above must come after every appended clause. A
                // clause added later would keep raw "@" placeholders that no longer match the
                // prefixed keys.
                try
                {
                    dbConn.FillTable(strSql, false, ref data, param);
                    if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbConn.ErrMsg.Trim());
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                try
                {
                    dbConn.FillTable(strSql, false, ref data);
                    if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                    {
                        throw new Exception(dbConn.ErrMsg.Trim());
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return data;
        }

        #endregion
        #region Delete
        /// <summary>
        /// Removes the GLMINI rows that match, combined with AND, whichever of ID, EmpNo, Period,
        /// AllowCode and AccountCode pass their checks. When glMini is null, or none of those
        /// members passes, the statement stays "DELETE GLMINI" with no WHERE and removes every row
        /// of the table.
        /// </summary>
        public bool Delete(DbConnect dbConn, GLMini glMini = null)
        {
            string strSql = "DELETE GLMINI";
            // Marker that tells whether a WHERE has been added yet: the first criterion appends
            // "where" and later ones append "and". For example, ID 0, EmpNo "E01", Period "",
            // AllowCode "A1" and AccountCode null give "DELETE GLMINI where EMP_NO=@EMP_NO and
            // ALLOW_CODE=@ALLOW_CODE".
            string where = "where";
            bool recordsAffected = false;

            if (glMini != null)
            {
                param = new Dictionary<string, object>();
                if (glMini.ID != 0)
                {
                    strSql = strSql.Contains(where) ? strSql + " and ID=@ID" : strSql + " " + where + " ID=@ID";
                    param.Add(dbConn.ParamSyntax + "ID", glMini.ID);
                }
                if (glMini.EmpNo != string.Empty)
                {
                    strSql = strSql.Contains(where) ? strSql + " and EMP_NO=@EMP_NO" : strSql + " " + where + " EMP_NO=@EMP_NO";
                    param.Add(dbConn.ParamSyntax + "EMP_NO", glMini.EmpNo);
                }
                if (glMini.Period != string.Empty)
                {
                    strSql = strSql.Contains(where) ? strSql + " and PERIOD=@PERIOD" : strSql + " " + where + " PERIOD=@PERIOD";
                    param.Add(dbConn.ParamSyntax + "PERIOD", glMini.Period);
                }
                if (glMini.AllowCode != string.Empty)
                {
                    strSql = strSql.Contains(where) ? strSql + " and ALLOW_CODE=@ALLOW_CODE" : strSql + " " + where + " ALLOW_CODE=@ALLOW_CODE";
                    param.Add(dbConn.ParamSyntax + "ALLOW_CODE", glMini.AllowCode);
                }
                if (glMini.AccountCode != null)
                {
                    strSql = strSql.Contains(where) ? strSql + " and ACC_CODE=@ACC_CODE" : strSql + " " + where + " ACC_CODE=@ACC_CODE";
                    param.Add(dbConn.ParamSyntax + "ACC_CODE", glMini.AccountCode);
                }
                // Needed only inside this branch, since the unfiltered statement has no
                // placeholders.
                strSql = strSql.Replace("@", dbConn.ParamSyntax);
            }
            try
            {
                // Returns whatever ExecuteNonQuery reports, run under the connection's dbTrans.
                recordsAffected = dbConn.ExecuteNonQuery(strSql, dbConn.dbTrans, param);

                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
                return recordsAffected;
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
        #region Insert
        /// <summary>
        /// Writes one new row whose fourteen non-ID columns are taken straight from glMini, with
        /// each value bound as it stands. The ID column is not supplied.
        /// </summary>
        public bool Insert(DbConnect dbConn, GLMini glMini)
        {
            string strSql = "INSERT INTO GLMINI ("
            + "EMP_NO, " +
            "PERIOD, " +
            "ALLOW_CODE, " +
            "POST_KEY, " +
            "ACC_CODE, " +
            "AMT_DR, " +
            "AMT_CR, " +
            "TAX_CODE, " +
            "ASSIGNMENT, " +
            "TEXT, " +
            "COST_CENTRE, " +
            "BUSINESS_AREA, " +
            "FUNCTIONAL_AREA, " +
            "BASELINE_DATE " +
            " )" +
            "VALUES" +
            "(@EMP_NO, " +
            "@PERIOD, @ALLOW_CODE, @POST_KEY, @ACC_CODE, @AMT_DR, @AMT_CR, @TAX_CODE, @ASSIGNMENT, @TEXT, @COST_CENTRE, @BUSINESS_AREA, @FUNCTIONAL_AREA, @BASELINE_DATE)";

            bool recordsAffected = false;
            param = new Dictionary<string, object>() { 
                {dbConn.ParamSyntax+"EMP_NO", glMini.EmpNo},
                {dbConn.ParamSyntax+"PERIOD", glMini.Period},
                {dbConn.ParamSyntax+"ALLOW_CODE", glMini.AllowCode},
                {dbConn.ParamSyntax+"POST_KEY", glMini.PostingKey},
                {dbConn.ParamSyntax+"ACC_CODE", glMini.AccountCode},
                {dbConn.ParamSyntax+"AMT_DR", glMini.DebitAmount},
                {dbConn.ParamSyntax+"AMT_CR", glMini.CreditAmount},
                {dbConn.ParamSyntax+"TAX_CODE", glMini.TaxCode},
                {dbConn.ParamSyntax+"ASSIGNMENT", glMini.Assignment},
                {dbConn.ParamSyntax+"TEXT", glMini.Text},
                {dbConn.ParamSyntax+"COST_CENTRE", glMini.CostCentre},
                {dbConn.ParamSyntax+"BUSINESS_AREA", glMini.BusinessArea},
                {dbConn.ParamSyntax+"FUNCTIONAL_AREA", glMini.FunctionalArea},
                {dbConn.ParamSyntax+"BASELINE_DATE", glMini.BaselineDate}
            };
            strSql = strSql.Replace("@", dbConn.ParamSyntax);
            try
            {
                recordsAffected = dbConn.ExecuteNonQuery(strSql, dbConn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
                return recordsAffected;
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
        #region Update
        /// <summary>
        /// Overwrites every column except ID in the row whose ID equals glMini.ID. A caller
        /// changing one field must therefore pass back all the others, because any member left
        /// unset is written as it stands.
        /// </summary>
        public bool Update(DbConnect dbConn, GLMini glMini)
        {
            #region strSql
            string strSql = @"UPDATE GLMINI SET 
 EMP_NO=@EMP_NO,
 PERIOD=@PERIOD,
 ALLOW_CODE=@ALLOW_CODE,
 POST_KEY=@POST_KEY,
 ACC_CODE=@ACC_CODE,
 AMT_DR=@AMT_DR,
 AMT_CR=@AMT_CR,
 TAX_CODE=@TAX_CODE,
 ASSIGNMENT=@ASSIGNMENT,
 TEXT=@TEXT,
 COST_CENTRE=@COST_CENTRE,
 BUSINESS_AREA=@BUSINESS_AREA,
 FUNCTIONAL_AREA=@FUNCTIONAL_AREA,
 BASELINE_DATE=@BASELINE_DATE
 WHERE ID=@ID"; 
            #endregion

            bool recordsAffected = false;
            param = new Dictionary<string, object>() { 
                {dbConn.ParamSyntax+"EMP_NO", glMini.EmpNo},
                {dbConn.ParamSyntax+"PERIOD", glMini.Period},
                {dbConn.ParamSyntax+"ALLOW_CODE", glMini.AllowCode},
                {dbConn.ParamSyntax+"POST_KEY", glMini.PostingKey},
                {dbConn.ParamSyntax+"ACC_CODE", glMini.AccountCode},
                {dbConn.ParamSyntax+"AMT_DR", glMini.DebitAmount},
                {dbConn.ParamSyntax+"AMT_CR", glMini.CreditAmount},
                {dbConn.ParamSyntax+"TAX_CODE", glMini.TaxCode},
                {dbConn.ParamSyntax+"ASSIGNMENT", glMini.Assignment},
                {dbConn.ParamSyntax+"TEXT", glMini.Text},
                {dbConn.ParamSyntax+"COST_CENTRE", glMini.CostCentre},
                {dbConn.ParamSyntax+"BUSINESS_AREA", glMini.BusinessArea},
                {dbConn.ParamSyntax+"FUNCTIONAL_AREA", glMini.FunctionalArea},
                {dbConn.ParamSyntax+"BASELINE_DATE", glMini.BaselineDate},
                {dbConn.ParamSyntax+"ID", glMini.ID}
            };
            strSql = strSql.Replace("@", dbConn.ParamSyntax);
            try
            {
                recordsAffected = dbConn.ExecuteNonQuery(strSql, dbConn.dbTrans, param);
                if (!string.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
                return recordsAffected;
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

        /// <summary>
        /// Checks for a GLMINI row by employee, period and allowance code through the filtered
        /// Open. It therefore inherits that query's restriction to the first category: a row with
        /// no matching GLHEADER_NEW entry in that category counts as absent.
        /// </summary>
        public bool IsPayElementExists(DbConnect dbConn, GLMini glMini)
        {
            // Only three members are copied into a new GLMini, and the rest keep that class's
            // defaults. Open adds a filter for any default that passes its null, empty-string or
            // zero check.
            DataTable dt = Open(dbConn, new GLMini { EmpNo = glMini.EmpNo, Period = glMini.Period, AllowCode = glMini.AllowCode });
            if (dt != null && dt.Rows.Count > 0)
                return true;
            return false;
        }
    }
}
