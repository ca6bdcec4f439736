/*
 * Checks PayparaOverTimeDAL's insert, its Update_My by AutoID, and the per-profile load. The load
 * is expected to sort by overtime type: OT2 is inserted first, yet OT1 comes back as the first
 * row.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PayparaOverTimeDALTests
    {
        [Fact]
        public void InsertUpdate_MyThenLoadByProfileCodeInOvertimeTypeOrder()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PayparaOverTimeDAL dal = new PayparaOverTimeDAL();
            foreach (string type in new[] { "OT2", "OT1" })
            {
                PayparaOverTime ot = new PayparaOverTime();
                ot.Profile.Code = "MY01";
                ot.ottype = type;
                ot.otname = "Overtime " + type;
                ot.otrate = "1.5";
                ot.otordaddwage = "O";
                dal.Insert(ot, dbconn);
            }
            PayparaOverTime changed = new PayparaOverTime();
            changed.AutoID = "1";
            changed.otdesc = "Rest day OT";
            changed.otrate = "2";
            changed.pcb = "T";
            // AutoID 1 is the OT2 row. After sorting, the updated description, rate and pcb flag
            // therefore show in the second result row, while OT1 keeps rate 1.5 and flag O.
            dal.Update_My(changed, dbconn);
            changed.Profile.Code = "MY01";

            DataTable dt = dal.LoadPayparaOverTimeByProfileCode(changed, dbconn);

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("OT1", dt.Rows[0]["OTTYPE"]);
            Assert.Equal(1.5m, dt.Rows[0]["OT_RATE"]);
            Assert.Equal("O", dt.Rows[0]["OT_ORD_ADD_WAGE"]);
            Assert.Equal("Rest day OT", dt.Rows[1]["OT_DESC"]);
            Assert.Equal(2m, dt.Rows[1]["OT_RATE"]);
            // The object's pcb value lands in IS_PCB.
            Assert.Equal("T", dt.Rows[1]["IS_PCB"]);
        }
    }
}
