/*
 * Checks PayparaShiftDAL's insert, Update_My and two reads for one profile. The shift name is
 * stored with trailing spaces, and LoadDescription is expected to return it trimmed.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PayparaShiftDALTests
    {
        [Fact]
        public void InsertUpdate_MyThenLoadByProfileCodeAndDescription()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PayparaShiftDAL dal = new PayparaShiftDAL();
            PayparaShift shift = new PayparaShift();
            shift.Profile.Code = "MY01";
            shift.shiftname = "Night shift  ";
            shift.rate = "10";
            shift.shiftstatus = "A";
            dal.Insert(shift, dbconn);
            // AutoID 1 is the row just inserted into the new database. The update changes the rate
            // and the baitulmal flag, and the status given at insert is still read back.
            shift.AutoID = "1";
            shift.rate = "12.5";
            shift.baitulmal = "T";

            dal.Update_My(shift, dbconn);
            DataTable dt = dal.LoadPayparaShiftByProfileCode(shift, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal(12.5m, dt.Rows[0]["RATE"]);
            Assert.Equal("T", dt.Rows[0]["IS_BAITULMAL"]);
            Assert.Equal("A", dt.Rows[0]["SHIFT_STATUS"]);
            Assert.Equal("Night shift", dal.LoadDescription(dbconn, "MY01").Rows[0]["Shift_desc"]);
        }
    }
}
