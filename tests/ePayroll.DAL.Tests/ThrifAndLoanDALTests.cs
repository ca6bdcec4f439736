/*
 * Checks ThrifAndLoanDAL on one employee's thrift and loan record: insert, update by id, load and
 * delete. TOTAL is passed in by the caller: 50 + 1000 + 40 + 200 = 1290 at insert and 50 + 900.50
 * + 40 + 200 = 1190.50 after the update, and the asserts read back exactly those given values.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ThrifAndLoanDALTests
    {
        [Fact]
        public void InsertUpdateLoadAndDeleteTheEmployeesThriftAndLoan()
        {
            DbConnect dbconn = StandInDatabase.Open();
            ThrifAndLoanSetup setup = new ThrifAndLoanSetup();
            setup.CODE = "TL1";
            setup.EMP_NO = "E1";
            setup.SUBSCRIPT = "50";
            setup.LOAN = "1000";
            setup.INTEREST = "40";
            setup.DEPOSIT = "200";
            setup.TOTAL = "1290";
            setup.PERIOD = "202406";
            ThrifAndLoanDAL dal = new ThrifAndLoanDAL();
            dal.Insert(setup, dbconn);
            // Insert does not give back the new id, so ID is set to 1, the first id in an empty
            // table, for Update to find the row.
            setup.ID = "1";
            setup.LOAN = "900.50";
            setup.TOTAL = "1190.50";

            dal.Update(setup, dbconn);

            DataTable dt = dal.LoadDataForTriefAndLoan(setup, dbconn);
            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("TL1", row["CODE"]);
            Assert.Equal(50m, System.Convert.ToDecimal(row["SUBSCRIPT"]));
            // Decimal strings such as "900.50" are stored as numbers and read back as 900.50.
            Assert.Equal(900.50m, System.Convert.ToDecimal(row["LOAN"]));
            Assert.Equal(40m, System.Convert.ToDecimal(row["INTEREST"]));
            Assert.Equal(200m, System.Convert.ToDecimal(row["DEPOSIT"]));
            Assert.Equal(1190.50m, System.Convert.ToDecimal(row["TOTAL"]));
            Assert.Equal("202406", row["PERIOD"]);
            dal.Delete(setup, dbconn);
            // The same setup object drives the load after Delete, which now finds no row.
            Assert.Empty(dal.LoadDataForTriefAndLoan(setup, dbconn).Rows);
        }
    }
}
