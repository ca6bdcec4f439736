/*
 * Tests wage headers and their tier rows. Inserting headers returns sequential ids, and a tier is
 * attached to a header through that id. Tiers are then found in three ways: by occupation,
 * employment type and scheme; by department through a CODE mapping; or as a pivot with one row per
 * occupation.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class WageHeaderDALTests
    {
        [Fact]
        public void AnInsertedHeaderGivesItsIdToItsTiersWhichLoadByOccupationAndScheme()
        {
            DbConnect dbconn = StandInDatabase.Open();
            WageHeaderDAL dal = new WageHeaderDAL();
            WageHeader header = new WageHeader();
            header.EMPLOYMENT_TYPE = "P";
            header.SCHEME = "S1";
            header.OCCUPATION_CODE = "CLERK";
            header.WAGE_TYPE = "M";
            // The first header in the empty table gets id 1; the second insert, with occupation
            // DRIVER, gets 2.
            Assert.Equal(1, dal.Insert(header, dbconn));
            header.OCCUPATION_CODE = "DRIVER";
            int second = dal.Insert(header, dbconn);
            header.WAGE_ID = second.ToString();
            header.WAGE_TYPE = "H";
            // The update is keyed by WAGE_ID, set just above from the second id, and changes the
            // wage type from M to H.
            dal.Update(header, dbconn);
            WageDetails tier = new WageDetails();
            tier.MIN_AMT = "800";
            tier.MAX_AMT = "1200";
            tier.TIER = "T1";
            // The tier is attached to header 2 by passing that id to the details insert.
            new WageDetailsDAL().Insert(tier, second, dbconn);

            // The header still holds occupation DRIVER, so only header 2 and its single tier T1
            // match.
            DataTable dt = dal.GetWageDataByOcuupationAndEmploymentAndScheme(header, dbconn);

            Assert.Equal(2, second);
            Assert.Single(dt.Rows);
            Assert.Equal(2, Convert.ToInt32(dt.Rows[0]["WAGE_ID"]));
            Assert.Equal("H", dt.Rows[0]["WAGE_TYPE"]);
            Assert.Equal("T1", dt.Rows[0]["TIER"]);
            Assert.Equal(1200m, Convert.ToDecimal(dt.Rows[0]["MAX_AMT"]));
            // no education code set: no filter on it
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, MAPCODE) VALUES ('IT', 'DEP', 'T1')");
            // The CODE row maps department IT, in category DEP, to tier T1, whose MIN_AMT of 800
            // is expected.
            header.DEPARTMENT = "IT";
            Assert.Equal(800m, Convert.ToDecimal(dal.GetSalaryRangeByDepartmentTier(header, dbconn).Rows[0]["MIN_AMT"]));
        }
        [Fact]
        public void TheMatrixPivotsEachTiersMinMidAndMaxIntoOneRowPerOccupation()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO OCCU_MAP (MAP_TYPE, MAP_CODE1, MAP_CODE2, MAP_CODE3) VALUES ('GRP_OCU', 'G1', 'CLERK', 'J1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY, IsActive) VALUES ('CLERK', 'Clerk', 'OCU', 1)");
            WageHeaderDAL dal = new WageHeaderDAL();
            WageHeader header = new WageHeader();
            header.EMPLOYMENT_TYPE = "P";
            header.SCHEME = "S1";
            header.OCCUPATION_CODE = "CLERK";
            header.WAGE_TYPE = "M";
            int id = dal.Insert(header, dbconn);
            WageDetails tier = new WageDetails();
            // Two tiers go on the same header: tier 1 with 1000/1500/2000, and tier 2 with the
            // same min and mid but a max of 3000.
            tier.TIER = "1";
            tier.MIN_AMT = "1000";
            tier.MID_AMT = "1500";
            tier.MAX_AMT = "2000";
            new WageDetailsDAL().Insert(tier, id, dbconn);
            tier.TIER = "2";
            tier.MAX_AMT = "3000";
            new WageDetailsDAL().Insert(tier, id, dbconn);
            // Map type GRP_OCU with code G1 selects the OCCU_MAP row that links group G1 to
            // occupation CLERK and job grade J1. CodeType OCU takes the CLERK description from
            // CODE.
            header.OccuMap.Code = "G1";
            header.OccuMap.mapType = "GRP_OCU";
            header.CodeType = "OCU";

            DataTable dt = dal.GetWageDetailsByTypeAndEmploymentTypeAndScheme(header, dbconn);

            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("Clerk", row["CODEDESC"]);
            Assert.Equal("J1", row["JOBGRADE"]);
            Assert.Equal(1000m, Convert.ToDecimal(row["MIN_1"]));
            Assert.Equal(2000m, Convert.ToDecimal(row["MAX_1"]));
            Assert.Equal(3000m, Convert.ToDecimal(row["MAX_2"]));
            // No tier 3 was inserted, so its column exists but holds DBNull.
            Assert.Equal(DBNull.Value, row["MIN_3"]);
        }
    }
}
