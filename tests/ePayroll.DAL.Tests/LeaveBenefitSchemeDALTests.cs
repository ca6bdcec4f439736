/*
 * Exercises LeaveBenefitSchemeDAL end to end for one employee: it inserts a leave (LV) scheme and
 * a benefit (BF) scheme, updates each by ID, and then counts, loads and deletes them. Loaded rows
 * also carry STATE, SHIFT_WORKER and PR_LEVEL, so EMPLOYMT and EMPMISC rows are seeded first.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class LeaveBenefitSchemeDALTests
    {
        /// <summary>
        /// Country is fixed to SINGAPORE for every scheme; passing a null type is how the later
        /// loads get both the LV and the BF row at once.
        /// </summary>
        private static LeaveBenefitScheme Scheme(string emp, string type)
        {
            LeaveBenefitScheme scheme = new LeaveBenefitScheme();
            scheme.Employee.No = emp;
            scheme.Employee.Country = "SINGAPORE";
            scheme.TYPE = type;
            return scheme;
        }

        [Fact]
        public void LeaveAndBenefitSchemesAreSavedCountedLoadedAndDeleted()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (ID, EMP_NO, [STATE], SHIFT_WORKER) VALUES (1, 'E1', 'JHR', 'N')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (ID, EMP_NO, [STATE], SHIFT_WORKER) VALUES (2, 'E1', 'SGR', 'Y')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPMISC (ID, EMP_NO, PR_LEVEL) VALUES (1, 'E1', 3)");
            LeaveBenefitSchemeDAL dal = new LeaveBenefitSchemeDAL();
            LeaveBenefitScheme leave = Scheme("E1", "LV");
            leave.LEAVE_SCHEME = "A";
            leave.ActionCode = "NEW";
            leave.LV_EFF_DATE = new DateTime(2024, 1, 1);
            // Only the return value of the leave insert is checked, and it must be one row
            // written.
            Assert.Equal(1, dal.InsertLeaveScheme(leave, dbconn));
            LeaveBenefitScheme benefit = Scheme("E1", "BF");
            benefit.BENEFIT_SCHEME = "B1";
            benefit.BF_EFF_DATE = new DateTime(2024, 2, 1);
            dal.InsertBenefitScheme(benefit, dbconn);
            // IDs 1 and 2 assume the two inserts were numbered in that order; each update keeps
            // the previous scheme next to the new one in the OLD_ field.
            leave.ID = "1";
            leave.LEAVE_SCHEME = "B";
            leave.OLD_LV_SCHEME = "A";
            dal.UpdateLeaveScheme(leave, dbconn);
            benefit.ID = "2";
            benefit.BENEFIT_SCHEME = "B2";
            benefit.OLD_BF_SCHEME = "B1";
            dal.UpdateBenefitScheme(benefit, dbconn);

            Assert.Equal(1, dal.GetCountByNoAndEffDate(leave, dbconn));
            DataTable dt = dal.LoadLeaveAndBenefitByEmpNo(Scheme("E1", null), dbconn);
            Assert.Equal(2, dt.Rows.Count);
            DataRow lv = dt.Select("TYPE = 'LV'")[0];
            Assert.Equal("B", lv["LEAVE_SCHEME"]);
            Assert.Equal("A", lv["OLD_LV_SCHEME"]);
            // The ACTION_CODE set at insert survives the update.
            Assert.Equal("NEW", lv["ACTION_CODE"]);
            Assert.Equal(new DateTime(2024, 1, 1), Convert.ToDateTime(lv["LV_EFF_DATE"]));
            // Of E1's two EMPLOYMT rows, the one with ID 2 supplies STATE and SHIFT_WORKER.
            Assert.Equal("SGR", lv["STATE"]);
            Assert.Equal("Y", lv["SHIFT_WORKER"]);
            Assert.Equal(3, Convert.ToInt32(lv["PR_LEVEL"]));
            DataRow bf = dt.Select("TYPE = 'BF'")[0];
            Assert.Equal("B2", bf["BENEFIT_SCHEME"]);
            Assert.Equal("B1", bf["OLD_BF_SCHEME"]);
            Assert.Equal(new DateTime(2024, 2, 1), Convert.ToDateTime(bf["BF_EFF_DATE"]));
            // A benefit row has no leave effective date, so LV_EFF_DATE reads back as DBNull.
            Assert.Equal(DBNull.Value, bf["LV_EFF_DATE"]);

            // DeleteByID removes only the leave row (ID 1); DeleteByEmpNo then clears whatever E1
            // has left.
            dal.DeleteByID(leave, dbconn);
            Assert.Single(dal.LoadLeaveAndBenefitByEmpNo(Scheme("E1", null), dbconn).Rows);
            dal.DeleteByEmpNo(Scheme("E1", null), dbconn);
            Assert.Empty(dal.LoadLeaveAndBenefitByEmpNo(Scheme("E1", null), dbconn).Rows);
        }
    }
}
