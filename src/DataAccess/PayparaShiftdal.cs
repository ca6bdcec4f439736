/*
 * Reads and writes rows of the PPARA_SF table for a payroll shift parameter object, finding rows
 * by profile code or by the row's ID. Every method follows one path: write SQL with '@'
 * placeholders, swap each '@' for the connection's ParamSyntax, fill the shared param dictionary
 * with keys built the same way, run the statement on the connection's current transaction
 * (dbTrans), then raise any non-empty ErrMsg left on the connection as an exception. Since param
 * is one field reused by every method, an instance should not run two methods at the same time.
 * The caller owns the connection and its transaction; nothing here opens, commits or rolls back.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class PayparaShiftDAL
    {
        /// <summary>
        /// Holds the parameters of the call in progress; each method replaces it at the start, and
        /// all but LoadDescription set it back to null in finally.
        /// </summary>
        private Dictionary<string, object> param;
        /// <summary>
        /// Same table name that each query below writes out literally.
        /// </summary>
        public const string tablename = "PPARA_SF";

        public PayparaShiftDAL()
        {
        }

        /// <summary>
        /// Adds one row whose PROFILECODE comes from payparashift.Profile.Code, so Profile must be
        /// set or the call fails before any SQL runs. It is the only method here that writes
        /// SHIFT_STATUS and OTH1 to OTH5.
        /// </summary>
        public void Insert(PayparaShift payparashift, DbConnect dbconn)
        {
            string qry = @"INSERT INTO PPARA_SF
 ([PROFILECODE],[SHIFT_STATUS],[SHIFT_DESC],[RATE],[IS_FUND],[IS_VOLUNTARY],[IS_SOCSO],[IS_OT],[IS_NPL],[IS_TAX],[IS_GRP],[OTH1],[OTH2],[OTH3],[OTH4],[OTH5])
 Values(@PROFILECODE,@SHIFT_STATUS,@SHIFT_DESC,@RATE,@IS_FUND,@IS_VOLUNTARY,@IS_SOCSO,@IS_OT,@IS_NPL,@IS_TAX,@IS_GRP,@OTH1,@OTH2,@OTH3,@OTH4,@OTH5) ";

            // Replace swaps every '@' in the text, so '@' may appear only as a parameter prefix;
            // with ParamSyntax ":" the placeholder "@RATE" becomes ":RATE", which matches the key
            // ":RATE" built below.
            qry = qry.Replace("@", dbconn.ParamSyntax);

            // Keys use the same prefix so they line up with the rewritten placeholders; a repeated
            // key would throw while the dictionary is built, before the query runs.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "PROFILECODE", payparashift.Profile.Code},
                {dbconn.ParamSyntax + "SHIFT_STATUS", payparashift.shiftstatus},
                {dbconn.ParamSyntax + "SHIFT_DESC", payparashift.shiftname},
                {dbconn.ParamSyntax + "RATE", payparashift.rate},
                {dbconn.ParamSyntax + "IS_FUND", payparashift.fund},
                {dbconn.ParamSyntax + "IS_VOLUNTARY", payparashift.voluntary},
                {dbconn.ParamSyntax + "IS_SOCSO", payparashift.socso},
                {dbconn.ParamSyntax + "IS_OT", payparashift.ot},
                {dbconn.ParamSyntax + "IS_NPL", payparashift.npl},
                {dbconn.ParamSyntax + "IS_TAX", payparashift.tax},
                {dbconn.ParamSyntax + "IS_GRP", payparashift.grp},
                {dbconn.ParamSyntax + "OTH1", payparashift.other1},
                {dbconn.ParamSyntax + "OTH2", payparashift.other2},
                {dbconn.ParamSyntax + "OTH3", payparashift.other3},
                {dbconn.ParamSyntax + "OTH4", payparashift.other4},
                {dbconn.ParamSyntax + "OTH5", payparashift.other5}
            };

            try
            {
                // The statement joins whatever transaction dbconn.dbTrans holds, so it is kept or
                // undone together with the caller's other work.
                dbconn.ExecuteNonQuery(qry, dbconn.dbTrans, param);

                // A failure recorded in ErrMsg becomes an exception here, so the caller sees it
                // instead of carrying on as if the insert had worked.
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
                // Clearing param in finally drops the values whether the call succeeded or threw.
                param = null;
            }
        }

        /// <summary>
        /// Changes the row matched by AutoID, writing only the description, rate and six flags;
        /// PROFILECODE, SHIFT_STATUS, IS_VOLUNTARY and the OTH columns keep their stored values. If
        /// no row has that ID nothing changes and no error is raised, since the affected-row result
        /// is not checked.
        /// </summary>
        public void Update(PayparaShift payparashift, DbConnect dbconn)
        {
            string qry;

            qry = @"
 UPDATE PPARA_SF
 SET [SHIFT_DESC] = @SHIFT_DESC,
     [RATE] = @RATE,
     [IS_FUND] = @IS_FUND,
     [IS_SOCSO] = @IS_SOCSO,
     [IS_OT] = @IS_OT,
     [IS_NPL] = @IS_NPL,
     [IS_TAX] = @IS_TAX,
     [IS_GRP] = @IS_GRP
 WHERE  ID = @ID ";

            qry = qry.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "SHIFT_DESC", payparashift.shiftname},
                {dbconn.ParamSyntax + "RATE", payparashift.rate},
                {dbconn.ParamSyntax + "IS_FUND", payparashift.fund},
                {dbconn.ParamSyntax + "IS_SOCSO", payparashift.socso},
                {dbconn.ParamSyntax + "IS_OT", payparashift.ot},
                {dbconn.ParamSyntax + "IS_NPL", payparashift.npl},
                {dbconn.ParamSyntax + "IS_TAX", payparashift.tax},
                {dbconn.ParamSyntax + "IS_GRP", payparashift.grp},
                {dbconn.ParamSyntax + "ID",payparashift.AutoID}
            };

            try
            {
                dbconn.ExecuteNonQuery(qry, dbconn.dbTrans, param);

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
        /// Wider form of Update for the same ID, also writing IS_VOLUNTARY, IS_PCB, IS_PCB_FREQ,
        /// IS_SDF, IS_RD and IS_BAITULMAL. Insert does not list those last five columns, so a new
        /// row holds whatever the table supplies for them until this method runs.
        /// </summary>
        public void Update_My(PayparaShift payparashift, DbConnect dbconn)
        {
            string qry;

            qry = @"
 UPDATE PPARA_SF
 SET [SHIFT_DESC] = @SHIFT_DESC,
     [RATE] = @RATE,
     [IS_TAX] = @IS_TAX,
     [IS_FUND] = @IS_FUND,
     [IS_VOLUNTARY] = @IS_VOLUNTARY,
     [IS_SOCSO] = @IS_SOCSO,
     [IS_PCB] = @IS_PCB,
     [IS_PCB_FREQ] = @IS_PCB_FREQ,
     [IS_SDF] = @IS_SDF,
     [IS_OT] = @IS_OT,
     [IS_RD] = @IS_RD,
     [IS_GRP] = @IS_GRP,
     [IS_NPL] = @IS_NPL,
     [IS_BAITULMAL] = @IS_BAITULMAL
 WHERE  ID = @ID ";

            qry = qry.Replace("@", dbconn.ParamSyntax);

            // Every placeholder in the SET list needs a key here; one that is missing or
            // misspelled leaves the statement with an unbound parameter.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "SHIFT_DESC", payparashift.shiftname},
                {dbconn.ParamSyntax + "RATE", payparashift.rate},
                {dbconn.ParamSyntax + "IS_TAX", payparashift.tax},
                {dbconn.ParamSyntax + "IS_FUND", payparashift.fund},
                {dbconn.ParamSyntax + "IS_VOLUNTARY", payparashift.voluntary},
                {dbconn.ParamSyntax + "IS_SOCSO", payparashift.socso},
                {dbconn.ParamSyntax + "IS_PCB", payparashift.pcb},
                {dbconn.ParamSyntax + "IS_PCB_FREQ", payparashift.pcbfreq},
                {dbconn.ParamSyntax + "IS_SDF", payparashift.sdf},
                {dbconn.ParamSyntax + "IS_OT", payparashift.ot},
                {dbconn.ParamSyntax + "IS_RD", payparashift.rd},
                {dbconn.ParamSyntax + "IS_GRP", payparashift.grp},
                {dbconn.ParamSyntax + "IS_NPL", payparashift.npl},
                {dbconn.ParamSyntax + "IS_BAITULMAL", payparashift.baitulmal},
                {dbconn.ParamSyntax + "ID",payparashift.AutoID}
            };

            try
            {
                dbconn.ExecuteNonQuery(qry, dbconn.dbTrans, param);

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
        /// Removes every row for the profile code at once; a profile with no rows is not an error.
        /// </summary>
        public void DeleteByProfileCode(PayparaShift payparasf, DbConnect dbconn)
        {
            string qry;
            qry = @"DELETE FROM PPARA_SF WHERE PROFILECODE = @PROFILECODE";

            qry = qry.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "PROFILECODE", payparasf.Profile.Code}
            };

            try
            {
                dbconn.ExecuteNonQuery(qry, dbconn.dbTrans, param);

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
        /// Returns how many rows exist for the profile code, not the rows themselves; 0 means the
        /// profile has none.
        /// </summary>
        public int GetPayparaShiftByProfileCode(PayparaShift payparasf, DbConnect dbconn)
        {
            // Starts at 0 and is passed by ref, so ExecuteScalar writes the COUNT(*) result
            // straight into it.
            int count = 0;
            string qry;

            qry = " SELECT COUNT(*) FROM PPARA_SF " +
                  " WHERE PROFILECODE = @PROFILECODE";

            qry = qry.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "PROFILECODE", payparasf.Profile.Code}
            };

            try
            {
                dbconn.ExecuteScalar(qry, dbconn.dbTrans, ref count, param);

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

            return count;
        }

        /// <summary>
        /// Returns every column of every row for the profile code in a new DataTable that the
        /// caller then owns.
        /// </summary>
        public DataTable LoadPayparaShiftByProfileCode(PayparaShift payparasf, DbConnect dbconn)
        {
            DataTable table = new DataTable();
            string qry;

            qry = " SELECT * FROM PPARA_SF " +
                  " WHERE PROFILECODE = @PROFILECODE";

            qry = qry.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "PROFILECODE", payparasf.Profile.Code}
            };

            try
            {
                dbconn.FillTable(qry, dbconn.dbTrans, table, param);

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

            return table;
        }

        /// <summary>
        /// Same query as LoadPayparaShiftByProfileCode, but bound to the fixed profile code
        /// "DEFAULT" instead of one taken from an object.
        /// </summary>
        public DataTable LoadPayparaShiftByDefaultProfileCode(DbConnect dbconn)
        {
            DataTable table = new DataTable();
            string qry;

            qry = " SELECT * FROM PPARA_SF " +
                  " WHERE PROFILECODE = @PROFILECODE";

            qry = qry.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax + "PROFILECODE", "DEFAULT"}
            };

            try
            {
                dbconn.FillTable(qry, dbconn.dbTrans, table, param);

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
            return table;
        }

        /// <summary>
        /// Takes the profile code as a plain string, so no PayparaShift object is needed.
        /// </summary>
        public DataTable LoadDescription(DbConnect dbconn, string profilecode)
        {
            // rtrim strips trailing spaces from the stored description, and the alias keeps the
            // result column named Shift_desc for callers reading it by name.
            string qry = "Select rtrim(Shift_desc)Shift_desc from PPARA_SF where profilecode=@profilecode";
            qry = qry.Replace("@", dbconn.ParamSyntax);
            // The lowercase key "profilecode" matches the lowercase placeholder, so both read the
            // same after the prefix swap.
            param = new Dictionary<string, object>()
            {
                {dbconn.ParamSyntax  + "profilecode" , profilecode}
            };
            
            DataTable table = new DataTable();

            try
            {
                // FillTable loads into the table made just above, which is returned even when it
                // holds no rows.
                dbconn.FillTable(qry,dbconn.dbTrans,table,param);

                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                {
                    throw new Exception(dbconn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the finally block here leaves param set, so the
                // dictionary stays on the instance until the next call replaces it.
                throw ex;
            }
            finally
            {

            }
            return table;
        }

    }
}
