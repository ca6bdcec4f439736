/*
 * Exercises BonusDueDAL across bonus-due rows, employment-type bonus mappings, career AWS dates
 * and deletion by period. Each test seeds the employee, career or bonus rows it needs and runs one
 * write or delete. It then reads the table back, either through a BonusDueDAL load or directly
 * with FillTable. Several tests depend on auto ids following insert order, so that id 1 names the
 * first row written.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class BonusDueDALTests
    {
        [Fact]
        public void InsertUpdateIsPaymentByIDThenLoadBonusDueAmountByDepartment()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, EMP_TYPE, DEPARTMENT_CODE, OCCUPATION_CODE) VALUES ('E01', 'ALI', 'MRRT', 'HR', 'CLK')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, EMP_TYPE, DEPARTMENT_CODE, OCCUPATION_CODE) VALUES ('E02', 'BOB', 'MRRT', 'IT', 'CLK')");
            BonusDueDAL dal = new BonusDueDAL();
            // Two unpaid rows for 202412 cycle M are written, E01 first so that it takes AUTOID 1.
            foreach (string empNo in new[] { "E01", "E02" })
            {
                BonusDue bonus = new BonusDue();
                bonus.EMP_NO = empNo;
                bonus.IS_PAYMENT = "N";
                bonus.PERIOD = "202412";
                bonus.CYCLE = "M";
                bonus.CAREERID = "7";
                dal.Insert(bonus, dbconn);
            }
            BonusDue paid = new BonusDue();
            paid.AUTOID = "1";
            paid.IS_PAYMENT = "Y";
            paid.BONUS_DUE_AMT = "3000";
            paid.TOTAL_WAGE = "36000";
            paid.WORK_PAID_PERIOD = "12";
            // Only the fields set here are given; the update is expected to mark row 1 paid and
            // fill in its amount, wage and work period, leaving E02's row unpaid.
            dal.UpdateIsPaymentByID(paid, dbconn);
            FilterBy filter = new FilterBy();
            filter.Period.Value = "202412";
            filter.Period.sCycle = "M";
            // Department HR, type MRRT and paid Y together admit only E01, since E02 is in IT and
            // still unpaid.
            filter.Department = "HR";
            filter.EmploymentType = "MRRT";
            filter.IsPayment = "'Y'";

            DataTable dt = dal.LoadBonusDueAmountByDepartment(filter, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("E01", dt.Rows[0]["EMP_NO"]);
            Assert.Equal(12, Convert.ToInt32(dt.Rows[0]["WORK_PAID_PERIOD"]));
            Assert.Equal(36000m, dt.Rows[0]["TOTAL_WAGE"]);
            Assert.Equal(3000m, dt.Rows[0]["BONUS_DUE_AMT"]);
            Assert.Equal("Y", dt.Rows[0]["IS_PAYMENT"]);
        }

        [Fact]
        public void BonusMappingIsInsertedUpdatedAndLoadedByEmploymentType()
        {
            DbConnect dbconn = StandInDatabase.Open();
            BonusDueDAL dal = new BonusDueDAL();
            BonusMapping map = new BonusMapping();
            map.EMP_TYPE = "MRRT";
            map.BONU_CODE = "AWS";
            // One mapping for MRRT is written with code AWS and then rewritten to BONUS through
            // the same object; the load expects a single MRRT row carrying BONUS, not a second
            // row.
            dal.InsertBonuMapping(map, dbconn);
            map.BONU_CODE = "BONUS";

            dal.UpdateBonuMappingByEmpType(map, dbconn);
            DataTable dt = dal.LoadBonMapingbyID("MRRT", dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("BONUS", dt.Rows[0]["BONU_CODE"]);
        }

        [Fact]
        public void UpdateCareerBonusDateByCareerIDChangesTheCareerRowOfTheBonus()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Both career rows hold the old date, and CAREERID 1 belongs to E02 while 7 belongs to
            // E01; the bonus carries AUTOID 1 and CAREERID 7, so the two rows show which id the
            // update is keyed on.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (CAREERID, EMP_NO, AWS_DATE) VALUES ('1', 'E02', '2023-12-31'), ('7', 'E01', '2023-12-31')");
            BonusDue bonus = new BonusDue();
            bonus.AUTOID = "1";
            bonus.CAREERID = "7";
            bonus.AWS_DATE = "2024-12-31";
            bonus.NEXT_AWS_DATE = "2025-12-31";

            new BonusDueDAL().UpdateCareerBonusDateByCareerID(bonus, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT AWS_DATE FROM EMP_PROS ORDER BY CAREERID", null, dt);
            // Ordered by CAREERID, row 1 keeps 2023-12-31 and row 7 takes the bonus's AWS_DATE of
            // 2024-12-31.
            Assert.Equal(new DateTime(2023, 12, 31), dt.Rows[0]["AWS_DATE"]);
            Assert.Equal(new DateTime(2024, 12, 31), dt.Rows[1]["AWS_DATE"]);
        }

        [Fact]
        public void DeleteByPeriodAndIsPayOfMSKeepsTheOtherDepartmentsOccupationRows()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E01 is an HR clerk on MRRT, and E02 is an IT employee on HRRT with occupation
            // M-TITE; both have unpaid 202412 bonus rows.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_TYPE, DEPARTMENT_CODE, OCCUPATION_CODE) VALUES ('E01', 'MRRT', 'HR', 'CLK'), ('E02', 'HRRT', 'IT', 'M-TITE')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BONUS_DUE (EMP_NO, PERIOD, IS_PAYMENT) VALUES ('E01', '202412', 'N'), ('E02', '202412', 'N')");
            FilterBy filter = new FilterBy();
            filter.Period.Value = "202412";
            filter.Department = "HR";
            // Type MS with department HR, period 202412 and unpaid N is expected to delete E01's
            // row only.
            filter.EmploymentType = "MS";
            filter.IsPayment = "N";

            new BonusDueDAL().DeleteByPeriodAndIsPay(filter, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT EMP_NO FROM BONUS_DUE", null, dt);
            // E02's row remains, the one in department IT.
            Assert.Single(dt.Rows);
            Assert.Equal("E02", dt.Rows[0]["EMP_NO"]);
        }
    }
}
