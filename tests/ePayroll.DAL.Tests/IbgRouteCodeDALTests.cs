/*
 * Checks IbgRouteCodeDAL. The bank list is sorted by code with padding trimmed. One route code is
 * changed by ID, and the routes toward one bank code are listed with their IBG descriptions in
 * code order.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class IbgRouteCodeDALTests
    {
        [Fact]
        public void ListsBanksAndTheRouteCodesOfOneBankAndUpdatesARouteCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO IBG_LIST (IBG_CODE, IBG_DESC) VALUES ('MBB ', 'Maybank ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO IBG_LIST (IBG_CODE, IBG_DESC) VALUES ('CIMB', 'CIMB Bank')");
            StandInDatabase.Execute(dbconn, "INSERT INTO IBG_ROUTE_CODE (ID, IBG_CODE, BANK_CODE, IBG_ROUTE_CODE) VALUES (1, 'MBB ', 'HSBC', 'R1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO IBG_ROUTE_CODE (ID, IBG_CODE, BANK_CODE, IBG_ROUTE_CODE) VALUES (2, 'CIMB', 'HSBC', 'R2')");
            StandInDatabase.Execute(dbconn, "INSERT INTO IBG_ROUTE_CODE (ID, IBG_CODE, BANK_CODE, IBG_ROUTE_CODE) VALUES (3, 'CIMB', 'OCBC', 'R3')");
            IbgRouteCodeDAL dal = new IbgRouteCodeDAL();

            DataTable banks = dal.LoadBankDDL(dbconn);
            Assert.Equal(2, banks.Rows.Count);
            // 'MBB ' sorts after CIMB and comes back trimmed, as "Maybank" without its blank
            // shows.
            Assert.Equal("CIMB", banks.Rows[0]["IBG_CODE"]);
            Assert.Equal("Maybank", banks.Rows[1]["IBG_DESC"]);

            BankIBGRout rout = new BankIBGRout();
            rout.ID = "1";
            rout.IBG_ROUTE_CODE = "R9";
            // Only ID and the new route code are set, and the update finds the row by ID 1.
            dal.UpdateRouteCodeTable(rout, dbconn);

            // Routes are filtered by BANK_CODE, so OCBC's R3 is left out. MBB's row shows the R9
            // set by the update instead of R1.
            DataTable routes = dal.LoadGridView(dbconn, "HSBC");
            Assert.Equal(2, routes.Rows.Count);
            Assert.Equal("CIMB", routes.Rows[0]["IBG_CODE"]);
            Assert.Equal("CIMB Bank", routes.Rows[0]["IBG_DESC"]);
            Assert.Equal("R2", routes.Rows[0]["IBG_ROUTE_CODE"]);
            Assert.Equal("MBB", routes.Rows[1]["IBG_CODE"]);
            Assert.Equal("R9", routes.Rows[1]["IBG_ROUTE_CODE"]);
            Assert.Equal(1, System.Convert.ToInt32(routes.Rows[1]["ID"]));
        }
    }
}
