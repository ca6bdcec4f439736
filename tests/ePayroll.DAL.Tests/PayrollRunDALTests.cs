/*
 * Checks that SetDataToP_HtrxTrax and SetDataToP_Htrx move an employee's P_HTRX rows to the Trax
 * table and back. It then checks that GetPhtrxDataByPeriodCycleAndEmpCode returns a DataSet
 * holding P_HTRX and BANKTRX tables. Each call receives the connection by ref, and the test reads
 * failures from its ErrMsg after every step.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PayrollRunDALTests
    {
        [Fact]
        public void P_HtrxIsKeptInTheTraxTableAndPutBackForTheRun()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (PERIOD, CYCLE, EMPCODE, PAYCODE, AMT_EE, TRANSTYPE) VALUES ('202403', 'M', 'E01', 'BASIC', 3000, 'WAGES')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (PERIOD, CYCLE, EMPCODE, PAYCODE, AMT_EE, TRANSTYPE) VALUES ('202402', 'M', 'E01', 'OT15', 120, 'OVERTIME')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (PERIOD, CYCLE, EMPCODE, PAYCODE, AMT_EE, TRANSTYPE) VALUES ('202402', 'M', 'E01', 'BASIC', 2900, 'WAGES')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (PERIOD, CYCLE, EMP_NO, BANK_ID, TRAN_AMT) VALUES ('202403', 'M', 'E01', 'MBB', 3000)");
            PayrollRunDAL dal = new PayrollRunDAL();

            dal.SetDataToP_HtrxTrax(ref dbconn, "202403", "202402", "E01", false);
            Assert.Equal("", dbconn.ErrMsg);
            // P_HTRX is emptied between the two calls, so any row found afterwards must have been
            // put back by SetDataToP_Htrx.
            StandInDatabase.Execute(dbconn, "DELETE FROM P_HTRX");
            dal.SetDataToP_Htrx(ref dbconn, "202403", "202402", "E01", false);
            Assert.Equal("", dbconn.ErrMsg);
            DataSet ds = dal.GetPhtrxDataByPeriodCycleAndEmpCode(ref dbconn, "202403", "E01", "M", "F");

            Assert.Equal("", dbconn.ErrMsg);
            DataTable phtrx = ds.Tables["P_HTRX"];
            Assert.Single(phtrx.Rows);
            Assert.Equal("BASIC", phtrx.Rows[0]["PAYCODE"]);
            Assert.Equal(3000m, phtrx.Rows[0]["AMT_EE"]);
            Assert.Single(ds.Tables["BANKTRX"].Rows);
            DataTable lastPeriod = new DataTable();
            // After the restore, period 202402 holds only the OT15 row and not the BASIC row that
            // was seeded for it.
            dbconn.FillTable("SELECT PAYCODE FROM P_HTRX WHERE PERIOD = '202402'", dbconn.dbTrans, lastPeriod);
            Assert.Single(lastPeriod.Rows);
            Assert.Equal("OT15", lastPeriod.Rows[0]["PAYCODE"]);
        }
    }
}
