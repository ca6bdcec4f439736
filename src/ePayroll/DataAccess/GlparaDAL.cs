/*
 * Reads and updates GLPARA, a table of code, key and parameter rows used for GL settings. Each
 * method builds its SQL with dbconn.ParamSyntax placeholders, fills the shared param field, runs
 * the command, turns a non-empty dbconn.ErrMsg into an exception, and clears param in finally.
 * Lookups read by code and key, by the fixed HEADER3 key, or by a fixed set of keys. The
 * cost-centre list merges GLPARA CST_BS rows with CODE entries of category CST, and the single
 * update writes one parameter to every row sharing a key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.DbUtil;
using System.Data;
using System.Data.SqlClient;
using Lorrerex.Tools;
using ObjectLayer;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class GlparaDAL
    {
        /// <summary>
        ///  Table name = GLPARA
        /// </summary>
        public const string tablename = "GLPARA";
        /// <summary>
        /// Rebuilt at the start of each parameterised call and set to null in finally, so it
        /// carries no value from one call to the next.
        /// </summary>
        Dictionary<string, object> param;

        #region constructor

        public GlparaDAL()
        {
        }

        #endregion

        #region Controller Methods
        #region GLPara_GetByID
        /// <summary>
        /// Get GLPara data
        /// </summary>
        /// <param name="dbconn">Database connection</param>
        /// <param name="GLObj">Object GL</param>
        /// <returns>DataTable of GLPara</returns>
        public DataTable GLPara_GetByID(BO.GL GLObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string strComm = @"SELECT * FROM GLPARA WHERE CODE =@CODE AND [KEY]=@KEY ORDER BY CODE";

            strComm = strComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "CODE", GLObj.CODE},
                { dbconn.ParamSyntax + "KEY", GLObj.KEY }
            };

            #region error infrm
            try
            {
                dbconn.FillTable(strComm, dbconn.dbTrans, dt, param);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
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
            #endregion

            return dt;
        }
        #endregion

        /// <summary>
        /// Returns KEY, DESC and PARAMETER of the HEADER3 rows for the given code, in ID order. A
        /// null CODE is sent as an empty string.
        /// </summary>
        public DataTable GetGLHeader(GL glObj, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strCmd = "SELECT [KEY],[DESC],[PARAMETER] from GLPARA WHERE CODE=@CODE and [KEY]='HEADER3' ORDER BY ID  ";

            strCmd = strCmd.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "CODE", (object)glObj.CODE ?? "" }
            };

            #region error infrm
            try
            {
                dbconn.FillTable(strCmd, dbconn.dbTrans, dt, param);                

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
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
            #endregion

            return dt;
        }

        #region GLPara_GetBy_CST_BS

        /// <summary>
        /// Get GLPara data for Cost Centre & Branch
        /// </summary>
        /// <param name="dbconn">Database connection</param>
        /// <returns>DataTable of GLPara</returns>
        public DataTable GLPara_GetBy_CST_BS( DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            // UNION drops duplicate trimmed CODE/DESC pairs, so a cost centre listed in both
            // tables with the same description appears once. The query takes no parameters, so
            // param is never set here.
            string strComm = @"SELECT RTRIM(PARAMETER) CODE,RTRIM([DESC]) [DESC] from GLPARA WHERE [KEY]='CST_BS' 
UNION SELECT RTRIM(CODE)CODE,RTRIM([DESC]) [DESC] FROM Code WHERE CATEGORY='CST'";

           
            #region error infrm
            try
            {
                dbconn.FillTable(strComm, dbconn.dbTrans, dt);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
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
            #endregion

            return dt;
        }

        #endregion

        /// <summary>
        /// Returns a single PARAMETER column for the rows whose KEY is Server, UserID, Password or
        /// Source. KEY itself is not selected and the query has no ORDER BY.
        /// </summary>
        public DataTable GLPara_GetConnection(DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            #region error infrm
            try
            {
                dbconn.FillTable("SELECT PARAMETER FROM GLPARA WHERE [KEY] IN ('Server','UserID','Password','Source')", dbconn.dbTrans, dt);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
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
            #endregion

            return dt;
        }

        /// <summary>
        /// Writes glObj.SEQ into PARAMETER for every GLPARA row with the given KEY, whatever its
        /// CODE. A null SEQ or KEY becomes an empty string.
        /// </summary>
        public void GLPARA_UpdateByKey(GL glObj, DbConnect dbconn)
        {
            string strComm = "Update GLPARA SET PARAMETER=@PARAMETER Where [KEY]=@KEY";

            strComm = strComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "PARAMETER", (object)glObj.SEQ ?? "" },
                { dbconn.ParamSyntax + "KEY", (object)glObj.KEY ?? "" }
            };

            #region error infrm
            try
            {
                // Uses the overload that takes false as its second argument rather than
                // dbconn.dbTrans. The returned flag is not read; failure is found through ErrMsg.
                bool success = dbconn.ExecuteNonQuery(strComm, false, param);

                if (string.IsNullOrEmpty(dbconn.ErrMsg.Trim()) == false)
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
            #endregion
        }
        #endregion
    }
}
