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
            Assert.Equal(1, dal.Insert(header, dbconn));
            header.OCCUPATION_CODE = "DRIVER";
            int second = dal.Insert(header, dbconn);
            header.WAGE_ID = second.ToString();
            header.WAGE_TYPE = "H";
            dal.Update(header, dbconn);
            WageDetails tier = new WageDetails();
            tier.MIN_AMT = "800";
            tier.MAX_AMT = "1200";
            tier.TIER = "T1";
            new WageDetailsDAL().Insert(tier, second, dbconn);

            DataTable dt = dal.GetWageDataByOcuupationAndEmploymentAndScheme(header, dbconn);

            Assert.Equal(2, second);
            Assert.Single(dt.Rows);
            Assert.Equal(2, Convert.ToInt32(dt.Rows[0]["WAGE_ID"]));
            Assert.Equal("H", dt.Rows[0]["WAGE_TYPE"]);
            Assert.Equal("T1", dt.Rows[0]["TIER"]);
            Assert.Equal(1200m, Convert.ToDecimal(dt.Rows[0]["MAX_AMT"]));
        }
    }
}
