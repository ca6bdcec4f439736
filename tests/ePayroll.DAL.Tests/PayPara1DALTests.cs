/*
 * Checks that PayPara1DAL.Insert writes a SystemSetting's nested profile, rest-day, currency and
 * query fields to PAYPARA1 columns. The result is read back with LoadByProfileCode and counted
 * with GetPayparaCountByProfileCode.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PayPara1DALTests
    {
        [Fact]
        public void InsertAMalaysianProfileThenLoadByProfileCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PayPara1DAL dal = new PayPara1DAL();
            SystemSetting setting = new SystemSetting();
            setting.Profile.Code = "MY01";
            setting.Profile.Name = "Malaysia HQ";
            setting.Profile.PayparaRestDay.restdayfund = "Y";
            setting.dateformat = "dd/MM/yyyy";
            setting.message1 = "Thank you";
            setting.localcurrency.Value = "MYR";
            // msomax goes in as text and must come back as the decimal 4000, so the column is
            // numeric.
            setting.msomax = "4000";
            setting.Query.Country = "MALAYSIA";
            setting.EpfNoRound = "Y";
            dal.Insert(setting, dbconn);
            // The load and the count receive a separate Profile that carries only the code, so
            // both look up by profile code alone.
            Profile profile = new Profile();
            profile.Code = "MY01";

            DataTable dt = dal.LoadByProfileCode(profile, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("Malaysia HQ", dt.Rows[0]["PROFILEDESC"]);
            Assert.Equal("dd/MM/yyyy", dt.Rows[0]["G_DATEFORMAT"]);
            Assert.Equal("Thank you", dt.Rows[0]["PAY_MESSAGE1"]);
            Assert.Equal("MYR", dt.Rows[0]["LOCAL_CURR_CODE"]);
            Assert.Equal(4000m, dt.Rows[0]["MSOMAX"]);
            Assert.Equal("Y", dt.Rows[0]["RESTDAY_FUND"]);
            Assert.Equal("Y", dt.Rows[0]["EPF_NO_ROUND"]);
            Assert.Equal(1, dal.GetPayparaCountByProfileCode(profile, dbconn));
        }
    }
}
