/*
 * Seeds member purchases in PM_MEM_PURCH_V. It checks that GetGpAmount sums GP_AMT for the given
 * national ID, with BGN_DT inside the date range and cents kept. LoadDataByExternalTable returns
 * the whole view unfiltered.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ExternalTablesDALTests
    {
        [Fact]
        public void PurchasesOfTheMemberWithinTheDatesAreSummedWithTheirCents()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO PM_MEM_PURCH_V (NATIONAL_ID, BGN_DT, GP_AMT) VALUES ('800101015555', '2024-01-10', 100.25)");
            StandInDatabase.Execute(dbconn, "INSERT INTO PM_MEM_PURCH_V (NATIONAL_ID, BGN_DT, GP_AMT) VALUES ('800101015555', '2024-01-20', 50.50)");
            StandInDatabase.Execute(dbconn, "INSERT INTO PM_MEM_PURCH_V (NATIONAL_ID, BGN_DT, GP_AMT) VALUES ('800101015555', '2024-02-01', 70)");
            StandInDatabase.Execute(dbconn, "INSERT INTO PM_MEM_PURCH_V (NATIONAL_ID, BGN_DT, GP_AMT) VALUES ('900101015555', '2024-01-15', 30)");
            ExternalTablesDAL dal = new ExternalTablesDAL();

            // Only the two January rows of 800101015555 count: 100.25 + 50.50 = 150.75. The
            // February row and the other member's row are left out.
            double amount = dal.GetGpAmount("800101015555", new DateTime(2024, 1, 1), new DateTime(2024, 1, 31), dbconn);

            Assert.Equal(150.75, amount);
            DataTable all = dal.LoadDataByExternalTable(ExternalTablesDAL.tablePurchased, dbconn);
            Assert.Equal(4, all.Rows.Count);
        }
    }
}
