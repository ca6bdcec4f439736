/*
 * Reads GL output templates: Open selects the template table's columns for the given object,
 * filters them by the caller's conditions, and returns the rows in a DataTable, raising any
 * dbConn.ErrMsg text as an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.Class;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class GLOutputTemplateDAL
    {
        public GLOutputTemplateDAL()
        {
        }      

        public DataTable Open(GLOutputTemplate glOutputTemplate, List<QI> conditions, DbConnect dbConn)
        {
            //Custom sql builder
            CustomSqlBuilder<GLOutputTemplate> oSB = new CustomSqlBuilder<GLOutputTemplate>();

            //Table name
            oSB.TableName = ObjectModelCollectionHelper.GetTableName(typeof(GLOutputTemplate));

            //Get the columns to select
            List<string> columns = ObjectModelCollectionHelper.GetColumns<GLOutputTemplate>(glOutputTemplate);
            
            // With no columns, neither Select nor Where is added, and a null or empty conditions
            // list gives an unfiltered select.
            if (columns != null && columns.Count() > 0)
            {
                oSB.Select(columns.ToArray());

                if (conditions != null && conditions.Count > 0)
                {
                    oSB.Where(conditions.ToArray());
                } 
            }

            // Every "@" in the built SQL becomes dbConn.ParamSyntax before FillTable runs it with
            // oSB.sqlParameters.
            string strQuery = oSB.Sql;

            //Replace the syntax
            strQuery = strQuery.Replace("@", dbConn.ParamSyntax);

            DataTable oTable = new DataTable();

            try
            {
                dbConn.FillTable(strQuery, false, ref oTable, oSB.sqlParameters);
                if (!String.IsNullOrEmpty(dbConn.ErrMsg.Trim()))
                {
                    throw new Exception(dbConn.ErrMsg.Trim());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return oTable;
        }
       
    }
}
