/*
 * Reads and updates IRDX8A rows that hold an occupation period, an address and a set of valuation
 * columns for one employee and year. LoadIrdx8AByEmpNoAndYear selects records by five matching
 * keys and returns the ID column, which UpdateIRDX8A then uses as its only WHERE key. Both methods
 * rewrite '@' to dbconn.ParamSyntax, run inside dbconn.dbTrans and raise a non-blank ErrMsg as an
 * exception. UpdateIRDX8A writes an unset occupation date as database NULL instead of DateTime's
 * default value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data.SqlClient;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class ValueInKindDAL
    {
        /// <summary>
        /// Name of the table that both methods read and write.
        /// </summary>
        public const string tablename = "IRDX8A";
        /// <summary>
        /// Used by UpdateIRDX8A. The load method declares its own local variable of the same name
        /// instead.
        /// </summary>
        private Dictionary<string, object> param;
        public ValueInKindDAL()
        { }
        /**********************
         * 
         * Load 
         * 
         * **********************/
        /// <summary>
        /// This method is to load IRDX8A data
        /// </summary>
        public DataTable LoadIrdx8AByEmpNoAndYear(IRDX8A_OBJ obj, DbConnect dbconn)
        {
            // This local hides the field, so the load method never touches the shared field. It is
            // replaced at the parameter step below and cleared in finally.
            Dictionary<string, object> param = new Dictionary<string, object>();
            DataTable dt = new DataTable();
            try
            {
                // All five filters must match. YEAR is bracketed in the WHERE clause to quote it
                // as a column name, and ID is selected so the caller can pass it back to
                // UpdateIRDX8A.
                string sqlCmd = @"SELECT EMPCODE, 
 YEAR, 
 REC_ID, 
 OCCP_FROM, 
 OCCP_TO, 
 NO_OF_DAY, 
 ADDR1, 
 ADDR2, 
 ADDR3, 
 POSTAL, 
 FURNITURE_INDICATOR, 
 NO_OF_EMP_SHARE, 
 VALUE_OF_FURNITURE, 
 AV_RENT_EMPLOYER, 
 FURNITURE_VALUE, 
 FURNITURE_RENT, 
 AV_RENT_EMPLOYEE, 
 RESIDENCE_VALUE, 
 PUBLICUTILITIES, 
 PAGER, 
 GOLFBAG, 
 SERVANT, 
 UPKEEP, 
 TEL, 
 SUITCASE, 
 CAMERA, 
 DRIVER, 
 ID FROM IRDX8A WHERE EMPCODE = @EMPCODE AND [YEAR]=@YEAR
 AND REC_ID=@REC_ID AND BATCH_IND=@BATCH_IND AND COMPANYCODE=@COMPANYCODE";
                // Rewrites each '@' placeholder to the connection's prefix so it matches the
                // prefixed keys built next.
                sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);
                // Replaces the empty dictionary created above, and its keys use the same prefix
                // the SQL was just rewritten to.
                param = new Dictionary<string, object> { { dbconn.ParamSyntax + "EMPCODE", obj.EMPCODE }
                                                     ,{dbconn.ParamSyntax + "YEAR",obj.YEAR }
                                                     ,{dbconn.ParamSyntax + "REC_ID",obj.REC_ID}
                                                     ,{dbconn.ParamSyntax + "BATCH_IND",obj.BATCH_IND}
                                                     ,{dbconn.ParamSyntax + "COMPANYCODE",obj.COMPANYCODE}
                                                   };
                // Fills dt within the caller's transaction on this connection.
                dbconn.FillTable(sqlCmd, dbconn.dbTrans, dt, param);
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception excp)
            {
                throw excp;
            }
            finally
            {
                param = null;
            }
            return dt;
        }

        /// <summary>
        /// UPDATE IRDX8A
        /// </summary>
        public void UpdateIRDX8A(IRDX8A_OBJ obj, DbConnect dbconn)
        {
            // Keyed only on ID. EMPCODE, YEAR, BATCH_IND and COMPANYCODE are not in the SET list
            // and keep their stored values, while REC_ID can change.
            string sqlCmd = @"UPDATE IRDX8A SET REC_ID=@REC_ID,
 NO_OF_DAY=@NO_OF_DAY,
 ADDR1=@ADDR1,
 ADDR2=@ADDR2,
 ADDR3=@ADDR3,
 POSTAL=@POSTAL,
 FURNITURE_INDICATOR=@FURNITURE_INDICATOR,
 NO_OF_EMP_SHARE=@NO_OF_EMP_SHARE,
 VALUE_OF_FURNITURE=@VALUE_OF_FURNITURE,
 AV_RENT_EMPLOYER=@AV_RENT_EMPLOYER,
 FURNITURE_VALUE=@FURNITURE_VALUE,
 FURNITURE_RENT=@FURNITURE_RENT,
 AV_RENT_EMPLOYEE=@AV_RENT_EMPLOYEE,
 RESIDENCE_VALUE=@RESIDENCE_VALUE,
 PUBLICUTILITIES=@PUBLICUTILITIES,
 PAGER=@PAGER,
 GOLFBAG=@GOLFBAG,
 SERVANT=@SERVANT,
 UPKEEP=@UPKEEP,
 TEL=@TEL,
 SUITCASE=@SUITCASE,
 CAMERA=@CAMERA,
 DRIVER=@DRIVER, OCCP_FROM=@OCCP_FROM, OCCP_TO=@OCCP_TO WHERE ID=@ID";
           sqlCmd = sqlCmd.Replace("@", dbconn.ParamSyntax);
           // The two occupation dates are left out of this initializer and added below, because
           // the value sent depends on whether each date was set.
           param = new Dictionary<string, object> { {dbconn.ParamSyntax +"ID", obj.ID }
                                                     ,{dbconn.ParamSyntax+"REC_ID", obj.REC_ID }
                                                     ,{dbconn.ParamSyntax+"NO_OF_DAY", obj.NO_OF_DAY }
                                                     ,{dbconn.ParamSyntax+"ADDR1", obj.ADDR1 }
                                                     ,{dbconn.ParamSyntax+"ADDR2", obj.ADDR2 }
                                                     ,{dbconn.ParamSyntax+"ADDR3", obj.ADDR3 }
                                                     ,{dbconn.ParamSyntax+"POSTAL", obj.POSTAL }
                                                     ,{dbconn.ParamSyntax+"FURNITURE_INDICATOR", obj.FURNITURE_INDICATOR }
                                                     ,{dbconn.ParamSyntax+"NO_OF_EMP_SHARE", obj.NO_OF_EMP_SHARE }
                                                     ,{dbconn.ParamSyntax+"VALUE_OF_FURNITURE", obj.VALUE_OF_FURNITURE }
                                                     ,{dbconn.ParamSyntax+"AV_RENT_EMPLOYER",obj.AV_RENT_EMPLOYER }
                                                     ,{dbconn.ParamSyntax+"FURNITURE_VALUE",obj.FURNITURE_VALUE }
                                                     ,{dbconn.ParamSyntax+"FURNITURE_RENT",obj.FURNITURE_RENT}
                                                     ,{dbconn.ParamSyntax+"AV_RENT_EMPLOYEE",obj.AV_RENT_EMPLOYEE}
                                                     ,{dbconn.ParamSyntax+"RESIDENCE_VALUE",obj.RESIDENCE_VALUE}
                                                     ,{dbconn.ParamSyntax+"PUBLICUTILITIES",obj.PUBLICUTILITIES}
                                                     ,{dbconn.ParamSyntax+"PAGER",obj.PAGER}
                                                     ,{dbconn.ParamSyntax+"GOLFBAG",obj.GOLFBAG}
                                                     ,{dbconn.ParamSyntax+"SERVANT",obj.SERVANT}
                                                     ,{dbconn.ParamSyntax+"UPKEEP",obj.UPKEEP}
                                                     ,{dbconn.ParamSyntax+"TEL",obj.TEL}
                                                     ,{dbconn.ParamSyntax+"SUITCASE",obj.SUITCASE}
                                                     ,{dbconn.ParamSyntax+"CAMERA",obj.CAMERA}
                                                     ,{dbconn.ParamSyntax+"DRIVER",obj.DRIVER}
                                                   };
           // An unset DateTime equals default(DateTime), that is DateTime.MinValue, which would
           // otherwise be sent as a real date. It is sent as DBNull instead, so the column becomes
           // NULL.
           if (obj.OCCP_FROM == default(DateTime))
           {
               param.Add(dbconn.ParamSyntax + "OCCP_FROM", DBNull.Value);
           }
           else
           {
               param.Add(dbconn.ParamSyntax + "OCCP_FROM", obj.OCCP_FROM);
           }
           // Same rule for the end date, checked separately, so one date can be NULL while the
           // other keeps its value.
           if (obj.OCCP_TO == default(DateTime))
           {
               param.Add(dbconn.ParamSyntax + "OCCP_TO", DBNull.Value);
           }
           else
           {
               param.Add(dbconn.ParamSyntax + "OCCP_TO", obj.OCCP_TO);
           }
           try
            {
                // Runs in the caller's transaction on this connection, so the update commits or
                // rolls back with it.
                dbconn.ExecuteNonQuery(sqlCmd, dbconn.dbTrans, param);
                // Turns a non-blank, trimmed ErrMsg into an exception, so callers see a failed
                // update as a thrown error.
                if (!String.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
            }
            catch (Exception excp)
            {
                throw excp;
            }
            finally
            {
                param = null;
            }
        }
    }
}
