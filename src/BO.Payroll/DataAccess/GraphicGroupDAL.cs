/*
 * Saves, changes, removes and lists Graphic_Group rows. Each row stores one group's chart
 * settings: a search type and parameter, a chart type, options, a range and a period span. Insert
 * and Update take the values from a GraphicGroup object and its nested GroupProfileMaster and
 * GroupBy objects. Update and Delete find a row by its ID, and LoadByGroupProfileMasterCode lists
 * the rows for one group code. Each call rewrites '@' markers to ParamSyntax, fills the shared
 * param dictionary, runs on dbconn.dbTrans, and raises any non-blank ErrMsg as an Exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;


namespace Lorrerex.eSolution.ePayroll.DAL
{
    /// <summary>
    /// All methods share the one param field, so concurrent calls on a single instance would
    /// overwrite each other's parameters.
    /// </summary>
    public class GraphicGroupDAL
    {
        #region --Standard--

        public const string tablename = "Graphic_Group";
        private Dictionary<string, object> param;

        public GraphicGroupDAL()
        {

        }

        #endregion

        #region --Insert--

        /// <summary>
        /// The column names differ from the property names. GroupId comes from
        /// GroupProfileMaster.Code, Code from GroupBy.SearchType, Detail from GroupBy.SearchParam,
        /// Options from ReportType and Range from Cycles. ID is not supplied here, yet Update and
        /// Delete locate rows by it.
        /// </summary>
        public void Insert(GraphicGroup graphicgroup, DbConnect dbconn)
        {
            string query =

            "INSERT INTO Graphic_Group " +
            "([GroupId],[Code],[Detail],[ChartType],[Options],[Range],[PeriodFrom],[PeriodTo]) " +
            "Values(@GroupId,@Code,@Detail,@ChartType,@Options,@Range,@PeriodFrom,@PeriodTo) ";

            query = query.Replace("@", dbconn.ParamSyntax);

            // PeriodFrom.Value and PeriodTo.Value are read while this dictionary is built, which
            // happens outside the try block, so any exception they raise skips the finally.
            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "GroupId", graphicgroup.GroupProfileMaster.Code},
                    {dbconn.ParamSyntax + "Code",graphicgroup.GroupBy.SearchType},
                    {dbconn.ParamSyntax + "Detail",graphicgroup.GroupBy.SearchParam},
                    {dbconn.ParamSyntax + "ChartType",graphicgroup.ChartType},
                    {dbconn.ParamSyntax + "Options",graphicgroup.ReportType},
                    {dbconn.ParamSyntax + "Range",graphicgroup.Cycles},
                    {dbconn.ParamSyntax + "PeriodFrom",graphicgroup.PeriodFrom.Value},
                    {dbconn.ParamSyntax + "PeriodTo",graphicgroup.PeriodTo.Value}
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

        #region --Update--

        /// <summary>
        /// Rewrites every stored column, including GroupId, on the row whose ID equals
        /// graphicgroup.ID. If no row has that ID, nothing changes and no error is raised.
        /// </summary>
        public void Update(GraphicGroup graphicgroup, DbConnect dbconn)
        {
            string query =

            "Update Graphic_Group set [GroupId]=@GroupId,[Code]=@Code,[Detail]=@Detail,[ChartType]=@ChartType,[Options]=@Options,[Range]=@Range,[PeriodFrom]=@PeriodFrom,[PeriodTo]=@PeriodTo " +
            "where ID=@ID";

            query = query.Replace("@", dbconn.ParamSyntax);

            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "GroupId", graphicgroup.GroupProfileMaster.Code},
                    {dbconn.ParamSyntax + "Code",graphicgroup.GroupBy.SearchType},
                    {dbconn.ParamSyntax + "Detail",graphicgroup.GroupBy.SearchParam},
                    {dbconn.ParamSyntax + "ChartType",graphicgroup.ChartType},
                    {dbconn.ParamSyntax + "Options",graphicgroup.ReportType},
                    {dbconn.ParamSyntax + "Range",graphicgroup.Cycles},
                    {dbconn.ParamSyntax + "PeriodFrom",graphicgroup.PeriodFrom.Value},
                    {dbconn.ParamSyntax + "PeriodTo",graphicgroup.PeriodTo.Value},
                    {dbconn.ParamSyntax + "ID",graphicgroup.ID}
                   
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

        #region --Delete--

        /// <summary>
        /// Removes the single row with graphicgroup.ID; T-SQL accepts DELETE without FROM. No other
        /// field of graphicgroup is read.
        /// </summary>
        public void Delete(GraphicGroup graphicgroup, DbConnect dbconn)
        {
            string query =

                "delete Graphic_Group where ID=@ID";

            query = query.Replace("@", dbconn.ParamSyntax);


            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "ID", graphicgroup.ID}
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

        #region --LoadByGroupProfileMasterCode--

        /// <summary>
        /// Returns all columns of every Graphic_Group row whose GroupId equals the master's Code,
        /// or an empty table if there are none. There is no finally block here, so param keeps this
        /// dictionary after the call.
        /// </summary>
        public DataTable LoadByGroupProfileMasterCode(GroupProfileMaster groupprofilemaster, DbConnect dbconn)
        {
            DataTable dt = new DataTable();

            string query =

                "SELECT * FROM Graphic_Group " +
                "WHERE [GroupId] = @GroupId";

            query = query.Replace("@", dbconn.ParamSyntax);


            param = new Dictionary<string, object>()
                { 
                    {dbconn.ParamSyntax + "GroupId", groupprofilemaster.Code}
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

            return dt;
        }

        #endregion

    }
}
