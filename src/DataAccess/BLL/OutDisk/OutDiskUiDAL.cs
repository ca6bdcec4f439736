/*
 * Reads the UI component settings of an OUTDSK_UI code. One method fetches a single component's
 * value into the OutDisk passed in. The other turns each component row of the code into a new
 * OutDisk holding its label, value and combo list, sorted by component.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class OutDiskUiDAL
    {
        public const string Tablename = "OUTDSK_UI";
        private Dictionary<string, object> _param;

        /// <summary>
        /// outDisk.Component must be set, since its CODE is the filter and its Description receives
        /// the value; only the first matching row is used, and with no match Description is left
        /// unchanged and false is returned.
        /// </summary>
        public bool LoadComponentValuebyCodeandComponent(ref OutDisk outDisk, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlstring = "SELECT COMPONENTVALUE FROM OUTDSK_UI WHERE CODE=@Code AND COMPONENT=@Component";
            sqlstring = sqlstring.Replace("@", dbconn.ParamSyntax);
            _param = new Dictionary<string, object>() 
                    { 
                        {dbconn.ParamSyntax + "Code", outDisk.Code},
                        {dbconn.ParamSyntax + "Component", outDisk.Component.CODE}                    };
            try
            {
                dbconn.FillTable(sqlstring, dbconn.dbTrans, dt, _param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                if (dt.Rows.Count > 0)
                {
                    outDisk.Component.Description = dt.Rows[0][0].ToString();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// outDisks is assigned before the query runs; it stays empty and false is returned when
        /// the code has no rows.
        /// </summary>
        public bool LoadbyCode(OutDisk outDisk, out List<OutDisk> outDisks, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string sqlstring = "SELECT Component, LABELTEXT, COMPONENTVALUE, COMBOLIST, COMBOVALUE FROM OUTDSK_UI WHERE CODE=@Code ORDER BY COMPONENT";
            sqlstring = sqlstring.Replace("@", dbconn.ParamSyntax);
            _param = new Dictionary<string, object>() 
                    { 
                        {dbconn.ParamSyntax + "Code", outDisk.Code}
                    };
            try
            {
                outDisks = new List<OutDisk>();
                dbconn.FillTable(sqlstring, dbconn.dbTrans, dt, _param);
                if (!string.IsNullOrEmpty(dbconn.ErrMsg.Trim()))
                    throw new Exception(dbconn.ErrMsg.Trim());
                if (dt.Rows.Count > 0)
                {
                    // Each row becomes one OutDisk with the caller's Code: COMBOVALUE and
                    // COMBOLIST fill Combo's CODE and Description, Component and COMPONENTVALUE
                    // fill Component's. DataRow column lookup by name ignores case when there is
                    // no exact match, so "LabelText" finds the LABELTEXT column.
                    outDisks.AddRange(dt.Rows.Cast<DataRow>().Select(rows => new OutDisk { Code = outDisk.Code, Combo = new Code { CODE = rows["COMBOVALUE"].ToString(), Description = rows["COMBOLIST"].ToString() }, Component = new Code { CODE = rows["Component"].ToString(), Description = rows["COMPONENTVALUE"].ToString() }, LabelText = rows["LabelText"].ToString() }));
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
