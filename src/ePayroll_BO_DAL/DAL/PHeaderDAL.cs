/*
 * Reads and writes payroll header rows in the PHeader table, plus code/display pairs in
 * PTEMPLATETABLE, through a caller-supplied DbConnect. Every method follows the same steps. It
 * builds SQL with '@' placeholders and rewrites them to dbconn.ParamSyntax. It fills the shared
 * param map with values from the business object. It runs the statement with dbconn.dbTrans. It
 * turns any non-empty dbconn.ErrMsg into an exception. Inserts write the generated identity back
 * onto the object, and loads return a new DataTable. The caller owns the connection and chooses
 * the transaction.
 */
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PHeaderDAL
    {
        /// <summary>
        /// Parameter map shared by every method of the instance. Each call replaces it before
        /// running its statement and clears it in finally, so it only holds values during one call
        /// and one instance should serve one call at a time.
        /// </summary>
        Dictionary<string, object> param;
        /// <summary>
        /// Public name of the table. The SQL strings below spell PHeader out literally, so renaming
        /// the table means changing both this constant and every statement.
        /// </summary>
        public const string tablename = "PHeader";
        public PHeaderDAL()
        { }


        public void Insert(PHeader pheader, DbConnect dbconn)
        {
            // The trailing SELECT SCOPE_IDENTITY() makes the batch return the identity generated
            // by this INSERT, which becomes the new PHID.
            string sql = "INSERT INTO PHeader (PHName,PHFileName,PHAutomated,PLID,PHRun) Values (@PHName,@PHFileName,@PHAutomated,@PLID,@PHRun) ";
            sql += " Select SCOPE_IDENTITY();";
            // Replaces every '@' in the text, so the parameter style follows the connection. For
            // example, if ParamSyntax were ':', "@PHName" becomes ":PHName", matching the
            // dictionary key built below. A literal '@' inside the SQL would be rewritten too.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // Keys use the same ParamSyntax prefix as the rewritten SQL, so names line up.
            // pheader.PLogic must be non-null, or reading PLID throws before the try block runs.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PHName",pheader.PHName},
                {dbconn.ParamSyntax+"PHFileName",pheader.PHFileName},
                {dbconn.ParamSyntax+"PHAutomated",pheader.PHAutomated},
                {dbconn.ParamSyntax+"PLID",pheader.PLogic.PLID},
                {dbconn.ParamSyntax+"PHRun",pheader.PHRun},
            };

            int result = 0;
            try
            {
                // The scalar result comes back through the ref argument into result, which starts
                // at 0.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref result, param);
                // Errors are reported by DbConnect through ErrMsg. A non-empty trimmed message is
                // raised as an exception, so callers see a single failure path.
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }

                // PHID is assigned only after the error check passes, so a failed insert leaves
                // the object's previous PHID untouched.
                pheader.PHID = result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on both success and failure, so the shared map never keeps values from a
                // finished call.
                param = null;
            }
        }

        public void Update(PHeader pheader, DbConnect dbconn)
        {
            // Overwrites all five data columns of the row matched by PHID. The affected row count
            // is not checked, so an unknown PHID changes nothing without raising an error here.
            string sql = "Update PHeader Set PHName=@PHName,PHFileName=@PHFileName,PHAutomated=@PHAutomated,PLID=@PLID,PHRun=@PHRun where PHID=@PHID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PHID",pheader.PHID},
                {dbconn.ParamSyntax+"PHName",pheader.PHName},
                {dbconn.ParamSyntax+"PHFileName",pheader.PHFileName},
                {dbconn.ParamSyntax+"PHAutomated",pheader.PHAutomated},
                {dbconn.ParamSyntax+"PLID",pheader.PLogic.PLID},
                {dbconn.ParamSyntax+"PHRun",pheader.PHRun},
            };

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

        public void Delete(PHeader pheader, DbConnect dbconn)
        {
            // Removes the single header identified by pheader.PHID; only that property of the
            // object is read.
            string sql = "Delete From PHeader WHERE PHID=@PHID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PHID",pheader.PHID}
            };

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
        public void Delete(PLogic plogic, DbConnect dbconn)
        {
            // Removes every header whose PLID matches the given logic, which can be zero, one or
            // many rows.
            string sql = "Delete From PHeader WHERE PLID=@PLID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PLID",plogic.PLID},
            };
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



        public DataTable Load(DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Has no placeholders, so there is no ParamSyntax rewrite and no parameter map is
            // passed.
            string sql = "Select * From PHeader";
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt);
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
            return dt;
        }

        public DataTable LoadbyRun(PHeader pheader, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sql = string.Empty;
            // When CUSTOMIZE_COMPANY equals the one value checked here, headers are joined through
            // PDetail, TCondition and TDetail. A header then appears once per distinct TCID and
            // TDDATECONTROL pair, and headers with no matching detail rows are dropped by the
            // inner joins. TDDATECONTROL falls back to 'F' when null. Otherwise every header
            // column is returned with a constant TDDATECONTROL of 'F', so both shapes expose that
            // column.
            if(pheader.CUSTOMIZE_COMPANY=="LORREVEX")
                sql = "SELECT DISTINCT PH.PHID,PH.PHName,PH.PHFileName,PH.PLID,PH.PHRun,PH.PHAutomated,PD.TCID,ISNULL(TD.TDDATECONTROL,'F')TDDATECONTROL\r\n FROM PHeader PH INNER JOIN PDetail PD ON PH.PHID=PD.PHID INNER JOIN TCondition TC ON PD.TCID=TC.TCID INNER JOIN TDetail TD ON TD.THID=TC.THID\r\n where PHRun=@PHRun AND PH.PLID IN (SELECT PLID FROM PLogic WHERE (PLName <> 'EMPLOYEE IMPORT' AND PLName <> 'PAY HISTORY'))";
            else
                sql = "Select *,'F' AS TDDATECONTROL From PHeader where PHRun=@PHRun AND PLID IN (SELECT PLID FROM PLogic WHERE (PLName <> 'EMPLOYEE IMPORT' AND PLName <> 'PAY HISTORY'))";
            // Applies to whichever query was chosen; both use only the PHRun placeholder.
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PHRun",pheader.PHRun}
            };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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
            return dt;
        }
        public DataTable LoadbyRunE(PHeader pheader, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Returns the complement of LoadbyRun's logic filter: only headers whose PLogic name
            // is one of the two excluded there. A header whose PLID has no PLogic row matches
            // neither method.
            string sql = "Select * From PHeader where PHRun=@PHRun AND PLID IN (SELECT PLID FROM PLogic WHERE (PLName = 'EMPLOYEE IMPORT'  OR PLName = 'PAY HISTORY'))";                
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PHRun",pheader.PHRun}
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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
            return dt;
        }

        public DataTable LoadbyNameandAutomated(PHeader pheader, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Both name and automated flag must match, so the same name under a different flag is
            // not returned.
            string sql = "Select * From PHeader where PHName=@PHName and PHAutomated=@PHAutomated";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PHName",pheader.PHName},
                {dbconn.ParamSyntax+"PHAutomated",pheader.PHAutomated}
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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
            return dt;
        }

        public DataTable Load(PHeader pheader, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Looks up one header by PHID; the result has zero or one row when PHID is the table's
            // identity key.
            string sql = "Select * From PHeader where PHID=@PHID";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"PHID",pheader.PHID}
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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
            return dt;
        }

        //GET DATA
        public int LoadDataByTableAndColumn(TEMPLATE_TABLE obj, DbConnect dbconn)
        {
            // Stays 0 unless ExecuteScalar writes a value through the ref argument.
            int id =0;
            string sql = "Select * From PTEMPLATETABLE where TABLE_NAME=@TABLE_NAME AND CODE=@CODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            // The object's TABLE_COLUMN fills the CODE column and COLUMN_DESC fills CODESHOW. This
            // mapping is the same in every PTEMPLATETABLE method below.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"TABLE_NAME",obj.TABLE_NAME},
                {dbconn.ParamSyntax+"CODE",obj.TABLE_COLUMN},
            };

            try
            {
                // The query selects every column, and the scalar read fills id from that result.
                dbconn.ExecuteScalar(sql, dbconn.dbTrans, ref id, param);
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
            return id;
        }
        public DataTable LoadTemplateTable(TEMPLATE_TABLE obj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Returns every PTEMPLATETABLE row for one table name, with no ordering specified.
            string sql = "Select * From PTEMPLATETABLE where TABLE_NAME=@TABLE_NAME";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"TABLE_NAME",obj.TABLE_NAME}
            };

            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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
            return dt;
        }



        //INSERT,UPDATE,DELETE DATA
        public void InsertTemplateTable(TEMPLATE_TABLE obj, DbConnect dbconn)
        {
            // Adds one code/display pair for a table name. The identity select is appended, but
            // ExecuteNonQuery is used, so obj.ID is not assigned here.
            string sql = "INSERT INTO PTEMPLATETABLE (TABLE_NAME,CODE,CODESHOW) Values (@TABLE_NAME,@CODE,@CODESHOW) ";
            sql += " Select SCOPE_IDENTITY();";
            sql = sql.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"TABLE_NAME",obj.TABLE_NAME},
                {dbconn.ParamSyntax+"CODE",obj.TABLE_COLUMN},
                {dbconn.ParamSyntax+"CODESHOW",obj.COLUMN_DESC},
            };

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

        public void UpdateTemplateTable(TEMPLATE_TABLE obj, DbConnect dbconn)
        {
            // Only the display text changes; the row is found by the table name and code pair, and
            // no match means no change.
            string sql = "Update PTEMPLATETABLE Set CODESHOW=@CODESHOW where TABLE_NAME=@TABLE_NAME AND CODE=@CODE";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"CODE",obj.TABLE_COLUMN},
                {dbconn.ParamSyntax+"TABLE_NAME",obj.TABLE_NAME},
                {dbconn.ParamSyntax+"CODESHOW",obj.COLUMN_DESC},
            };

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

        public void DeleteTemplateTableByTemplateID(TEMPLATE_TABLE obj, DbConnect dbconn)
        {
            // Clears every PTEMPLATETABLE row for the object's table name, not just one entry.
            string sql = "Delete From PTEMPLATETABLE WHERE TABLE_NAME=@TABLE_NAME";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"TABLE_NAME",obj.TABLE_NAME}
            };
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

        public void DeleteTemplateTableByID(TEMPLATE_TABLE obj, DbConnect dbconn)
        {
            // Removes one row by its ID; only obj.ID is read.
            string sql = "Delete From PTEMPLATETABLE WHERE ID=@ID";
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"ID",obj.ID}
            };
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

        //GENERAL FUNCTION
        public DataTable LoadTemplateTableByTable(string stablename , DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            // Trims trailing spaces from code and display text and returns the code as
            // column_name. All rows share the filtered TABLE_NAME, so the ORDER BY effectively
            // sorts by column_name.
            string sql = "select rtrim(CODE)column_name,rtrim(CODESHOW)CODESHOW from PTEMPLATETABLE  where TABLE_NAME=@TABLE_NAME order by table_name,column_name";   
            sql = sql.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax+"TABLE_NAME",stablename}
            };
            try
            {
                dbconn.FillTable(sql, dbconn.dbTrans, dt, param);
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
            return dt;
        }
    }
}
