/*
 * Checks CostctrDAL.GetCOSTCTR for one employee and period. It returns each cost-centre split row
 * with the code description, department and percentage, plus EV_COST_CENTRE. Here EV_COST_CENTRE
 * is null for the centre named on the employee's EMPSERV row and holds the centre for the other
 * split. When the percentages don't reach 100, or the employee has no split, a message goes to
 * GLErrorLog and nothing is thrown.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CostctrDALTests
    {
        [Fact]
        public void GetCOSTCTRReturnsTheSplitAndLogsAPercentageNotOf100()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Only CODE rows of category CST describe cost centres. CC2 has no such row.
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('CC1', 'Head Office', 'CST')");
            StandInDatabase.Execute(dbconn, "INSERT INTO COSTCTR (EMPCODE, PERIOD, COST_CENTRE, DEPARTMENT, D_PERCENT) VALUES ('E1', '202401', 'CC1', 'D1', 60)");
            // 60 + 30 = 90, short of 100, which is what logs the percentage message for E1.
            StandInDatabase.Execute(dbconn, "INSERT INTO COSTCTR (EMPCODE, PERIOD, COST_CENTRE, DEPARTMENT, D_PERCENT) VALUES ('E1', '202401', 'CC2', 'D1', 30)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, COST_CENTRE) VALUES ('E1', '202401', 'CC1')");
            Employee employee = new Employee();
            employee.No = "E1";

            DataTable dt = new CostctrDAL().GetCOSTCTR(employee, new Period { Value = "202401" }, dbconn);

            Assert.Equal(2, dt.Rows.Count);
            DataRow own = dt.Select("COST_CENTRE = 'CC1'")[0];
            Assert.Equal(System.DBNull.Value, own["EV_COST_CENTRE"]);
            Assert.Equal("Head Office", own["DESC"]);
            Assert.Equal("D1", own["DEPARTMENT"]);
            Assert.Equal(60m, System.Convert.ToDecimal(own["D_PERCENT"]));
            Assert.Equal("CC2", dt.Select("COST_CENTRE = 'CC2'")[0]["EV_COST_CENTRE"]);
            employee.No = "E2";
            // E2 has no COSTCTR rows, so the result is empty and the "not assigned" message is
            // logged.
            Assert.Empty(new CostctrDAL().GetCOSTCTR(employee, new Period { Value = "202401" }, dbconn).Rows);
            DataTable log = new DataTable();
            // Sorting by text puts the "Check…" message before the "Cost…" message, which fixes
            // the row order asserted below.
            dbconn.FillTable("SELECT ErrorDescription FROM GLErrorLog ORDER BY ErrorDescription", dbconn.dbTrans, log);
            Assert.Equal(2, log.Rows.Count);
            Assert.Equal("Check your Cost Centre Percentage of Employee: E1 And Period: 202401", log.Rows[0][0]);
            Assert.Equal("Cost Centre is not assigned for Employee: E2 And Period: 202401", log.Rows[1][0]);
        }
    }
}
