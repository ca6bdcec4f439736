using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeCostCentreDALTests
    {
        [Fact]
        public void SplitsOfThePeriodLoadWithTheCostCentreNameAndFlagAnIncompleteAllocation()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('CC1', 'Head office', 'CST')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('CC2', 'Plant', 'CST')");
            EmployeeCostCentreDAL dal = new EmployeeCostCentreDAL();
            EmployeeCostCentre split = new EmployeeCostCentre();
            split.Employee.No = "E1";
            split.Period.Value = "202401";
            split.department.Value = "HR";
            split.CostCentre.Value = "CC1";
            split.percent = "60";
            // These are two splits for the same employee and period, 60% and 30%, and they take
            // IDs 1 and 2.
            dal.Insert(split, dbconn);
            split.CostCentre.Value = "CC2";
            split.percent = "30";
            dal.Insert(split, dbconn);
            split.department.Value = "OPS";
            // Only the split the object now names, CC2, moves to OPS. CC1 keeps HR.
            dal.UpdateCostCtrl(split, dbconn);

            DataTable dt = dal.LoadByEmpNoAndPeriod(split, dbconn);

            Assert.Equal(2, dt.Rows.Count);
            DataRow plant = dt.Select("Costcentre = 'CC2'")[0];
            Assert.Equal("Plant", plant["DESC"]);
            Assert.Equal(30m, Convert.ToDecimal(plant["Percent"]));
            Assert.Equal("OPS", plant["DEPARTMENT"]);
            Assert.Equal(2, Convert.ToInt32(plant["ID"]));
            Assert.Equal("HR", dt.Select("Costcentre = 'CC1'")[0]["DEPARTMENT"]);
            split.Periodstart = "202401";
            split.Periodend = "202412";
            // 60 + 30 = 90, short of 100, so 202401 is returned as an incompletely allocated
            // period.
            Assert.Equal("202401", dal.CheckAllocate(split, dbconn).Rows[0]["PERIOD"]);
        }
    }
}
