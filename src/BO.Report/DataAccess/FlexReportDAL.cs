/*
 * Stores, deletes and reads FlexReport rows, which hold a report's name, description, format,
 * remark, code, owner, date, share flag and type. Insert copies a FlexReport object's properties
 * into the columns. The delete and load methods use only the fields they need from a FlexReport:
 * its ID, or its Type together with the owner's UserID. Each method rewrites '@' markers to
 * ParamSyntax, sets the shared param dictionary, runs on dbconn.dbTrans, clears param in finally,
 * and throws when ErrMsg is not blank.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// The single param field is replaced on every call, so one instance should only run one call
    /// at a time.
    /// </summary>
    public class FlexReportDAL
    {

        #region --Standard--

        public const string tablename = "FlexReport";
        private Dictionary<string, object> param;

        public FlexReportDAL()
        {

        }

        #endregion

        #region --Insert--

        /// <summary>
        /// REPORTID comes from the caller's flexreport.ID rather than from the database. ADD_USER
        /// is filled from flexreport.User.UserID, so User must be set.
        /// </summary>
        public void Insert(FlexReport flexreport, DbConnect dbconn)
        {
            string query =

                "insert into FlexReport (REPORTID,RPTNAME,RPTDESCR,RPTFORMAT,REMARK,RPTCODE,ADD_USER,ADD_DATE,IS_SHARE,RPTTYPE) " +
                "values(@ID,@Name,@Description,@Format,@Remark,@Code,@User,@Date,@Is_Share,@Type)";

            // The marker names are matched by name, not position. @ID fills REPORTID, @User fills
            // ADD_USER and @Type fills RPTTYPE, even though they are listed in a different style
            // from the columns.
            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "ID", flexreport.ID},
                    {dbconn.ParamSyntax + "Name",flexreport.Name},
                    {dbconn.ParamSyntax + "Description",flexreport.Description},
                    {dbconn.ParamSyntax + "Format",flexreport.Format},
                    {dbconn.ParamSyntax + "Remark",flexreport.Remark},
                    {dbconn.ParamSyntax + "Code",flexreport.Code},
                    {dbconn.ParamSyntax + "User", flexreport.User.UserID},
                    {dbconn.ParamSyntax + "Date", flexreport.Date},
                    {dbconn.ParamSyntax + "Is_Share",flexreport.IsShare},
                    {dbconn.ParamSyntax + "Type",flexreport.Type}
                };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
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

        #endregion

        #region --DeletebyID--

        /// <summary>
        /// Deletes the rows whose REPORTID equals flexreport.ID; no other property of the object is
        /// read.
        /// </summary>
        public void DeletebybyID(FlexReport flexreport, DbConnect dbconn)
        {
            string query =

                "delete from FlexReport where REPORTID=@ID";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "ID", flexreport.ID}
                };

            try
            {
                dbconn.ExecuteNonQuery(query, dbconn.dbTrans, param);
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

        #endregion

        #region --LoadbyID--

        /// <summary>
        /// Returns every column of the rows with REPORTID equal to flexreport.ID. The table is
        /// empty if the ID is unknown.
        /// </summary>
        public DataTable LoadbyID(FlexReport flexreport, DbConnect dbconn)
        {

            string query =

                "select * from FlexReport where REPORTID=@ID";

            query = query.Replace("@", dbconn.ParamSyntax);

            DataTable dt = new DataTable();

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "ID", flexreport.ID}
                };
            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, dt, param);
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

        #endregion

        #region --LoadIDandNamebyTypeandUser--

        /// <summary>
        /// Lists only ReportID and RptName for reports of flexreport.Type that were added by
        /// flexreport.User's UserID. IS_SHARE is not checked, so reports shared by other users are
        /// not included.
        /// </summary>
        public DataTable LoadIDandNamebyTypeandUser(FlexReport flexreport, DbConnect dbconn)
        {

            string query =

                "select ReportID,RptName from FlexReport where RPTTYPE=@Type and ADD_USER=@User";

            query = query.Replace("@", dbconn.ParamSyntax);

            DataTable dt = new DataTable();

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "User", flexreport.User.UserID},
                    {dbconn.ParamSyntax + "Type", flexreport.Type}
                };
            try
            {
                dbconn.FillTable(query, dbconn.dbTrans, dt, param);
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
        #endregion

    }
}
