/*
 * Checks that after two tiers are inserted under one wage matrix header, the first is updated and
 * the second is deleted, a filtered load of the matrix returns only the updated first tier,
 * reached through the code row that maps G1 to T1.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class WageDetailsDALTests
    {
        [Fact]
        public void TheTierOfTheMatrixLoadsAfterAnUpdateAndAnotherTiersDelete()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO WAGE_MATRIX_H (EMPLOYMENT_TYPE, SCHEME, OCCUPATION_CODE, WAGE_TYPE) VALUES ('P', 'S1', 'CLERK', 'M')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, MAPCODE) VALUES ('G1', 'TIR', 'T1')");
            WageDetailsDAL dal = new WageDetailsDAL();
            WageDetails tier = new WageDetails();
            tier.MIN_AMT = "1000";
            tier.MID_AMT = "1500";
            tier.MAX_AMT = "2000";
            tier.TIER = "T1";
            dal.Insert(tier, 1, dbconn);
            // The same object is reused, so the second insert has the same amounts and differs
            // only in tier.
            tier.TIER = "T2";
            dal.Insert(tier, 1, dbconn);
            // Assumes the header and the two detail rows were numbered 1, 1 and 2 in insertion
            // order.
            tier.ID = "1";
            tier.WAGE_ID = "1";
            tier.TIER = "T1";
            tier.MAX_AMT = "2500";
            dal.Update(tier, dbconn);
            WageDetails second = new WageDetails();
            second.ID = "2";
            second.WAGE_ID = "1";
            dal.DeleteByID(second, dbconn);
            FilterLORREVEX filter = new FilterLORREVEX();
            filter.EmploymentType = "P";
            filter.Scheme = "S1";
            filter.OccupationCode = "CLERK";
            filter.WageType = "M";
            filter.Category = "TIR";
            filter.Code = "G1";

            DataTable dt = dal.DataTable(filter, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal(1000m, Convert.ToDecimal(dt.Rows[0]["MIN_AMT"]));
            Assert.Equal(2500m, Convert.ToDecimal(dt.Rows[0]["MAX_AMT"]));
            // The test supplies no wage value, so the loaded row should hold null in WAGE.
            Assert.Equal(DBNull.Value, dt.Rows[0]["WAGE"]);
            DataTable all = new DataTable();
            // Reads the detail table without the filter, so a single row proves the second tier
            // was deleted and not just filtered out.
            dbconn.FillTable("SELECT * FROM WAGE_MATRIX_D", false, ref all);
            Assert.Single(all.Rows);
        }
    }
}
