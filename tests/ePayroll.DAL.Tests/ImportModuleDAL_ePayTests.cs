/*
 * Tests ImportModuleDAL reads and writes for cost-centre splits and career rows. The first test
 * lays down splits with EmployeeCostCentreDAL.Insert and changes one period through the import
 * DAL. It then compares the read from that period onwards with the read across all periods. The
 * second test reads earlier career rows while dropping a column named by the caller.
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
            // One split object is reused, and only Period.Value changes before each Insert. This
            // gives E1 cost centre CC1 in January, February and March.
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
            // Two rows come back, February and March: the read starts at obj.PERIOD and leaves
            // January out.
            Assert.Equal(2, dt.Rows.Count);
            DataRow feb = dt.Select("PERIOD = '202402'")[0];
            Assert.Equal("CC9", feb["COST_CENTRE"]);
            Assert.Equal("OPS", feb["DEPARTMENT"]);
            // March keeps CC1, so the update changed only its own period, February, to CC9 and
            // OPS.
            Assert.Equal("CC1", dt.Select("PERIOD = '202403'")[0]["COST_CENTRE"]);
            // LoadCostCenterByEmpNo returns all three periods whatever obj.PERIOD holds.
            Assert.Equal(3, dal.LoadCostCenterByEmpNo(obj, dbconn).Rows.Count);
        }

        [Fact]
        public void ThePreviousCareerRowsAreReadLatestFirstWithoutTheExcludedColumn()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E1 has career rows dated 2023-01, 2024-01 and 2024-06. C4 belongs to E2.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (CAREERID, EMP_NO, PAY_EFFECTIVE_DATE, NEW_SALARY) VALUES ('C1', 'E1', '2023-01-01', 3000), ('C2', 'E1', '2024-01-01', 3500), ('C3', 'E1', '2024-06-01', 4000), ('C4', 'E2', '2023-06-01', 2000)");
            EMPPROS_OBJ obj = new EMPPROS_OBJ();
            obj.EMP_NO = "E1";
            obj.EXCLUDE_COL = "NEW_SALARY";
            obj.PAY_EFFECTIVE_DATE = new DateTime(2024, 6, 1);

            DataTable dt = new ImportModuleDAL().GET_PREVIOUS_EXCLUDE_IMPORT_COLUMN(obj, dbconn);

            // C3 is dated on PAY_EFFECTIVE_DATE itself, so it is not returned. C2 and C1 follow
            // latest first, and C4 is left out as another employee's row.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("C2", dt.Rows[0]["CAREERID"]);
            Assert.Equal("C1", dt.Rows[1]["CAREERID"]);
            // EXCLUDE_COL names a column that is dropped from the result.
            Assert.False(dt.Columns.Contains("NEW_SALARY"));
        }
    }
}
