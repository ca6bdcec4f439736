/*
 * Reads an employee's cost-centre split for one period, and within the same SQL batch records
 * problems with it in GLErrorLog. The batch runs three steps in order. It logs a message when the
 * percentages do not total exactly 100, and logs another when no rows exist. It then returns the
 * rows with each cost centre's description and an EV_COST_CENTRE column used for ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using ObjectLayer;
using Lorrerex.Tools;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class CostctrDAL
    {
        public const string tablename = "COSTCTR";
        Dictionary<string, object> param;

        #region constructor
        public CostctrDAL()
        {
        }
        #endregion

        /// <summary>
        /// Returns one row per COSTCTR entry for the employee and period. EV_COST_CENTRE is NULL
        /// for the row whose cost centre matches the EMPSERV record, and SQL Server sorts NULLs
        /// first in ascending order, so that row comes first. With no EMPSERV row, the LEFT JOIN
        /// leaves every row with its own code.
        /// </summary>
        public DataTable GetCOSTCTR(Employee employee, Period period, DbConnect dbconn)
        {
            DataTable dt = new DataTable();
            string strComm = "";

            // With no COSTCTR rows, @D_PERCENT stays NULL and both comparisons are unknown, so the
            // first block logs nothing; the NOT EXISTS block then logs the unassigned message
            // instead. A 60/40 split sums to 100 and logs nothing, while 60/30 logs the percentage
            // message.
            strComm = "DECLARE @D_PERCENT DECIMAL(10,5)" + Environment.NewLine
                    + "SELECT @D_PERCENT = SUM(D_PERCENT) FROM COSTCTR C WHERE C.EMPCODE = @EMPCODE AND C.PERIOD = @PERIOD GROUP BY C.EMPCODE, C.PERIOD" + Environment.NewLine + Environment.NewLine
                    + "IF (@D_PERCENT > 100 OR @D_PERCENT < 100)" + Environment.NewLine
                    + "BEGIN" + Environment.NewLine
                    + "    INSERT INTO GLErrorLog (ErrorDescription) VALUES ('Check your Cost Centre Percentage of Employee: ' + CONVERT(NVARCHAR(MAX), @EMPCODE) + ' And Period: ' + CONVERT(NVARCHAR(MAX), @PERIOD))" + Environment.NewLine
                    + "END" + Environment.NewLine + Environment.NewLine
                    + "IF NOT EXISTS (SELECT C.EMPCODE, C.PERIOD, C.COST_CENTRE, C.D_PERCENT FROM COSTCTR C WHERE C.EMPCODE = @EMPCODE AND C.PERIOD = @PERIOD)" + Environment.NewLine
                    + "BEGIN" + Environment.NewLine
                    + "    INSERT INTO GLErrorLog (ErrorDescription) VALUES ('Cost Centre is not assigned for Employee: ' + CONVERT(NVARCHAR(MAX), @EMPCODE) + ' And Period: ' + @PERIODTEXT)" + Environment.NewLine
                    + "END" + Environment.NewLine + Environment.NewLine
                    + "SELECT C.EMPCODE, C.PERIOD, " + Environment.NewLine
                    + "CASE WHEN EV.COST_CENTRE = C.COST_CENTRE THEN NULL ELSE C.COST_CENTRE END AS EV_COST_CENTRE," + Environment.NewLine
                    + "C.COST_CENTRE,(select TOP 1 [DESC] from CODE where category='CST' and code=C.COST_CENTRE) [DESC],C.DEPARTMENT, C.D_PERCENT" + Environment.NewLine
                    + "FROM COSTCTR C LEFT JOIN EMPSERV EV on C.EMPCODE = EV.EMP_NO and C.PERIOD = EV.PERIOD " + Environment.NewLine
                    + "WHERE C.EMPCODE = @EMPCODE AND C.PERIOD = @PERIOD ORDER BY EV_COST_CENTRE" + Environment.NewLine;

            // Every @ in the text becomes dbconn.ParamSyntax, so the placeholders match the
            // dictionary keys built below.
            strComm = strComm.Replace("@", dbconn.ParamSyntax);
            param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMPCODE", employee.No},
                { dbconn.ParamSyntax + "PERIOD", period.Value },
                { dbconn.ParamSyntax + "PERIODTEXT", (object)period.ToString() ?? "" }
            };

            // A false result becomes an exception carrying the trimmed dbconn.ErrMsg.
            bool ret = dbconn.FillTable(strComm, dbconn.dbTrans, dt, param);
            if (!ret)
                throw new Exception(dbconn.ErrMsg.Trim());
            return dt;
        }
    }
}
