/*
 * Checks that ImportModuleDAL.UPDATE_COSTCTRL replaces the cost-centre split of one employee and
 * period, and that the two load methods cover different ranges. Three consecutive periods are
 * seeded through EmployeeCostCentreDAL and the import updates the middle one. A load by employee
 * and period is then compared with a load by employee alone.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ImportModuleDAL_ePayTests
    {
        [Fact]
        public void AnImportedCostCentreReplacesThePeriodsSplitAndLoadsFromThatPeriodOn()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmployeeCostCentreDAL costs = new EmployeeCostCentreDAL();
            EmployeeCostCentre split = new EmployeeCostCentre();
            split.Employee.No = "E1";
            split.CostCentre.Value = "CC1";
            split.department.Value = "HR";
            split.percent = "100";
            // One EmployeeCostCentre object is reused and only Period changes between inserts.
            // This gives one 100 percent CC1/HR row for each of the three periods.
            foreach (string period in new[] { "202401", "202402", "202403" })
            {
                split.Period.Value = period;
                costs.Insert(split, dbconn);
            }
            ImportModuleDAL dal = new ImportModuleDAL();
            COSTCTR_OBJ obj = new COSTCTR_OBJ();
            obj.EMPCODE = "E1";
            obj.PERIOD = "202402";
            obj.COST_CENTRE = "CC9";
            obj.DEPARTMENT = "OPS";
            obj.D_PERCENT = "100";

            dal.UPDATE_COSTCTRL(obj, dbconn);

            DataTable dt = dal.LOAD_COSTCENTER_BY_EMP_NO_AND_PERIOD(obj, dbconn);
            // Loading by employee and period 202402 returns the updated period and the later one
            // but not the earlier one, so the period acts as a lower bound.
            Assert.Equal(2, dt.Rows.Count);
            DataRow feb = dt.Select("PERIOD = '202402'")[0];
            Assert.Equal("CC9", feb["COST_CENTRE"]);
            Assert.Equal("OPS", feb["DEPARTMENT"]);
            // The later period keeps CC1, so the update changed only the period it was given.
            Assert.Equal("CC1", dt.Select("PERIOD = '202403'")[0]["COST_CENTRE"]);
            // Loading by employee alone still returns three rows, which shows that the update
            // replaced the middle row instead of adding one.
            Assert.Equal(3, dal.LoadCostCenterByEmpNo(obj, dbconn).Rows.Count);
        }
    }
}
