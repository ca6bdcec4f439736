/*
 * Covers EmployeeCostCentreDAL, which stores an employee's per-period split over cost centres in
 * COSTCTR. The loads join CODE rows of category CST for the cost-centre description. One test
 * inserts two splits, updates the department of one, reloads them and runs the allocation check
 * over a period range. The other uses the Update overload that takes an Allowance and checks that
 * it writes ALLOWNCE while leaving COSTCTR rows as they were.
 */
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
            // The same object is inserted twice, changing only cost centre and percent. That gives
            // 60 + 30 = 90 percent for period 202401, with IDs 1 and 2.
            dal.Insert(split, dbconn);
            split.CostCentre.Value = "CC2";
            split.percent = "30";
            dal.Insert(split, dbconn);
            split.department.Value = "OPS";
            // The asserts show this update reaches only the CC2 row, which was last inserted and
            // has ID 2. The CC1 row keeps HR.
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
            // With the range 202401 to 202412, CheckAllocate returns period 202401, whose splits
            // add up to 90 rather than 100.
            Assert.Equal("202401", dal.CheckAllocate(split, dbconn).Rows[0]["PERIOD"]);
        }

        [Fact]
        public void UpdateOfAnAllowanceWritesTheAllowanceRowAndLeavesTheSplitsAlone()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ID, ALLOW_CODE, [DESC], [YEAR]) VALUES (7, 'TRN', 'Transport', 2024)");
            StandInDatabase.Execute(dbconn, "INSERT INTO COSTCTR (EMPCODE, PERIOD, COST_CENTRE, D_PERCENT) VALUES ('E1', '202401', 'CC1', 100)");
            Allowance allowance = new Allowance();
            allowance.AutoID = "7";
            allowance.Code = "TRN";
            allowance.Desc = "Travel";
            allowance.Tax = "1";

            // AutoID 7 picks the ALLOWNCE row. Desc replaces Transport, and Tax "1" is stored in
            // IS_TAX as 1.
            new EmployeeCostCentreDAL().Update(allowance, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT [DESC], IS_TAX FROM ALLOWNCE WHERE ID = 7", false, ref dt);
            Assert.Equal("Travel", dt.Rows[0]["DESC"]);
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["IS_TAX"]));
            DataTable split = new DataTable();
            // The COSTCTR row seeded before the update must still hold CC1.
            dbconn.FillTable("SELECT COST_CENTRE FROM COSTCTR", false, ref split);
            Assert.Equal("CC1", split.Rows[0]["COST_CENTRE"]);
        }
    }
}
