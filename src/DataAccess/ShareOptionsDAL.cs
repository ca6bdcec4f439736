/*
 * Reads and writes share-option rows in table APPD8B through a DbConnect, which supplies the
 * parameter prefix, the current transaction and an error message. Each method writes its SQL with
 * '@' placeholders and swaps every '@' for dbconn.ParamSyntax. It then builds a dictionary keyed
 * by that same prefix plus the column name, so each key matches its placeholder. The statement
 * runs on dbconn.dbTrans, so it joins whatever transaction the caller holds. Failures come back as
 * text in dbconn.ErrMsg, and the method turns any non-blank message into an exception.
 */
using System;
using System.Collections.Generic;
using Lorrerex.eSolution.ePayroll.BO;
using System.Data;
using Lorrerex.DbUtil;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class ShareOptionsDAL
    {
        /// <summary>
        /// The queries below write APPD8B literally rather than using this constant, so a table
        /// rename has to be made in each SQL string as well.
        /// </summary>
        public const string tablename = "APPD8B";
        /// <summary>
        /// Shared by Insert and UpdateGRPIDByID, which assign it per call and clear it in finally;
        /// the two Load methods declare a local of the same name that hides it. Overlapping calls
        /// on one instance would share this field.
        /// </summary>
        Dictionary<String, Object> param;

        public ShareOptionsDAL()
        { }

        /// <summary>
        /// Returns every APPD8B row for the given year and company, or an empty table when none
        /// match.
        /// </summary>
        public DataTable LoadAllByYearAndCompanyCode(String Year, String CompanyCode, DbConnect dbconn)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();

            DataTable dtout = new DataTable();

            try
            {
                String Query;

                Query = "SELECT * FROM APPD8B WHERE [YEAR]=@YEAR AND COMPANYCODE=@COMPANYCODE " +
                     "AND COMPANYCODE=@COMPANYCODE";
                // Every '@' in the text is replaced, so the query must not contain a literal '@'.
                // With a prefix of ':', "@YEAR" becomes ":YEAR" and matches the key ParamSyntax +
                // "YEAR".
                Query = Query.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<String, Object> 
                {
                     {dbconn.ParamSyntax + "YEAR", Year}, 
                     {dbconn.ParamSyntax + "COMPANYCODE", CompanyCode}
                };
                // Fills dtout inside the caller's transaction, so rows written earlier in that
                // transaction are visible.
                dbconn.FillTable(Query, dbconn.dbTrans, dtout,param);

                // DbConnect reports errors through ErrMsg instead of throwing, so this check is
                // what surfaces a failed query; a whitespace-only message counts as success.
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

            return dtout;
        }

        /// <summary>
        /// Returns one employee's rows for a year and company, sorted by TYPE within that employee.
        /// </summary>
        public DataTable LoadEmpNoAndYearAndCompanyCode(String EmpNo, String Year, String CompanyCode, DbConnect dbconn)
        {
            Dictionary<String, Object> param = new Dictionary<String, Object>();

            DataTable dtout = new DataTable();

            try
            {
                String Query;

                Query = "SELECT * FROM APPD8B WHERE EMP_NO = @EMP_NO AND [YEAR]=@YEAR AND COMPANYCODE=@COMPANYCODE " +
                     "ORDER BY EMP_NO,[TYPE]";
                Query = Query.Replace("@", dbconn.ParamSyntax);

                param = new Dictionary<String, Object> 
                {
                     {dbconn.ParamSyntax + "EMP_NO", EmpNo},
                     {dbconn.ParamSyntax + "YEAR", Year}, 
                     {dbconn.ParamSyntax + "COMPANYCODE", CompanyCode}
                };
                dbconn.FillTable(Query, dbconn.dbTrans, dtout, param);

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

            return dtout;
        }

        /// <summary>
        /// Adds one APPD8B row built from every ShareOptions field except INC_NO, which this
        /// statement never supplies.
        /// </summary>
        public void Insert(ShareOptions obj, DbConnect dbconn)
        {
            string strInsert = "INSERT INTO APPD8B\r\n" +
                    " ([EMP_NO] \r\n" +
                    " ,[YEAR] \r\n" +
                    " ,[GRPID] \r\n" +
                    " ,[TYPE] \r\n" +
                    " ,[RCB_NO] \r\n" +
                    " ,[COMPY_NAME] \r\n" +
                    " ,[DATE_SOG] \r\n" +
                    " ,[DATE_ESO] \r\n" +
                    " ,[PRICE_SO] \r\n" +
                    " ,[MKT_VAL_SOG] \r\n" +
                    " ,[MKT_VAL_ESO] \r\n" +
                    " ,[NUM_SHARE_ACQ] \r\n" +
                    " ,[EESOP] \r\n" +
                    " ,[CSOP] \r\n" +
                    " ,[GROSS_NQTE] \r\n" +
                    " ,[GROSS_SOG] \r\n" +
                    " ,[REMARK1] \r\n" +
                    " ,[REMARK2] \r\n" +
                    " ,[SHARE_TYPE] \r\n" +
                    " ,[ERIS] \r\n" +
                    " ,[COMPANYCODE]) \r\n" +
                    " VALUES(@EMP_NO,@YEAR,@GRPID,@TYPE,@RCB_NO,@COMPY_NAME,@DATE_SOG,@DATE_ESO,@PRICE_SO,@MKT_VAL_SOG," +
                    "@MKT_VAL_ESO,@NUM_SHARE_ACQ,@EESOP,@CSOP,@GROSS_NQTE,@GROSS_SOG,@REMARK1,@REMARK2,@SHARE_TYPE,@ERIS,@COMPANYCODE)";
            strInsert = strInsert.Replace("@", dbconn.ParamSyntax);

            // The two date parameters are left out here and added below, because their value
            // depends on whether a date was set.
            param = new Dictionary<String, Object> 
                {
                    {dbconn.ParamSyntax + "EMP_NO", obj.EMP_NO},
                    {dbconn.ParamSyntax + "YEAR", obj.YEAR}, 
                    {dbconn.ParamSyntax + "GRPID", obj.GRPID}, 
                    {dbconn.ParamSyntax + "TYPE", obj.TYPE}, 
                    {dbconn.ParamSyntax + "RCB_NO", obj.RCB_NO}, 
                    {dbconn.ParamSyntax + "COMPY_NAME", obj.COMPY_NAME}, 
                    {dbconn.ParamSyntax + "PRICE_SO", obj.PRICE_SO}, 
                    {dbconn.ParamSyntax + "MKT_VAL_SOG", obj.MKT_VAL_SOG}, 
                    {dbconn.ParamSyntax + "MKT_VAL_ESO", obj.MKT_VAL_ESO}, 
                    {dbconn.ParamSyntax + "NUM_SHARE_ACQ", obj.NUM_SHARE_ACQ}, 
                    {dbconn.ParamSyntax + "EESOP", obj.EESOP}, 
                    {dbconn.ParamSyntax + "CSOP", obj.CSOP}, 
                    {dbconn.ParamSyntax + "GROSS_NQTE", obj.GROSS_NQTE}, 
                    {dbconn.ParamSyntax + "GROSS_SOG", obj.GROSS_SOG}, 
                    {dbconn.ParamSyntax + "REMARK1", obj.REMARK1}, 
                    {dbconn.ParamSyntax + "REMARK2", obj.REMARK2}, 
                    {dbconn.ParamSyntax + "SHARE_TYPE", obj.SHARE_TYPE}, 
                    {dbconn.ParamSyntax + "ERIS", obj.ERIS}, 
                    {dbconn.ParamSyntax + "COMPANYCODE", obj.COMPANYCODE}
                 };
            // An unset DateTime (default, 01/01/0001) is stored as NULL rather than as that date;
            // the same rule applies to DATE_ESO below.
            if(obj.DATE_SOG==default(DateTime))
                param.Add(dbconn.ParamSyntax + "DATE_SOG", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE_SOG", obj.DATE_SOG);

            if (obj.DATE_ESO == default(DateTime))
                param.Add(dbconn.ParamSyntax + "DATE_ESO", DBNull.Value);
            else
                param.Add(dbconn.ParamSyntax + "DATE_ESO", obj.DATE_ESO);

            try
            {
                // Runs in the caller's transaction, so the row is kept only if the caller commits.
                dbconn.ExecuteNonQuery(strInsert, dbconn.dbTrans, param);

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
        /// Rewrites GRPID, GROSS_NQTE, GROSS_SOG, EESOP, CSOP and ERIS on the single row whose
        /// INC_NO matches; all other columns stay as they were. When no row matches, nothing
        /// changes and no error is raised here.
        /// </summary>
        public void UpdateGRPIDByID(ShareOptions obj, DbConnect dbconn)
        {
            string strUpdate = "UPDATE APPD8B SET GRPID=@GRPID,GROSS_NQTE=@GROSS_NQTE,GROSS_SOG=@GROSS_SOG,EESOP=@EESOP,CSOP=@CSOP,ERIS=@ERIS WHERE INC_NO=@INC_NO";
            strUpdate = strUpdate.Replace("@", dbconn.ParamSyntax);

               param = new Dictionary<String, Object> 
                {
                    { dbconn.ParamSyntax + "GRPID", obj.GRPID } ,
                    { dbconn.ParamSyntax + "GROSS_NQTE", obj.GROSS_NQTE } ,
                    { dbconn.ParamSyntax + "GROSS_SOG", obj.GROSS_SOG } ,
                    { dbconn.ParamSyntax + "EESOP", obj.EESOP } ,
                    { dbconn.ParamSyntax + "CSOP", obj.CSOP },
                    { dbconn.ParamSyntax + "ERIS", obj.ERIS },
                    { dbconn.ParamSyntax + "INC_NO", obj.INC_NO }
                };
            try
            {
                dbconn.ExecuteNonQuery(strUpdate, dbconn.dbTrans, param);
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
    }
}
