/*
 * Covers BonusDueAWSDAL in two ways. One test writes bonus-due rows and reads them back filtered
 * by period, cycle, employment type and payment flag. The other picks employees whose next AWS
 * date falls within a period range. NewBonus fills every field with fixed values, so only the
 * employee differs. The first test relies on the inserted rows taking ids 1 and 2 in insert order,
 * since UpdateBonusDueByID is called with id 1.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class BonusDueAWSDALTests
    {
        /// <summary>
        /// All values are strings, including amounts and dates, which the load later returns as
        /// typed columns such as decimal and DateTime.
        /// </summary>
        private static BonusDue NewBonus(string empNo)
        {
            BonusDue bonus = new BonusDue();
            bonus.EMP_NO = empNo;
            bonus.WORK_PAID_PERIOD = "12";
            bonus.TOTAL_WAGE = "36000";
            bonus.BONUS_DUE_AMT = "3000";
            bonus.IS_PAYMENT = "Y";
            bonus.BONUS_CODE = "AWS";
            bonus.PERIOD = "202412";
            bonus.CYCLE = "M";
            bonus.AWS_DATE = "2024-12-01";
            bonus.CAREERID = "7";
            return bonus;
        }

        [Fact]
        public void InsertUpdateBonusDueByIDThenLoadBonusDueAmountOfTheEmploymentType()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Only E01's type MRRT has a CODE entry under category ETT, which supplies the
            // description checked later; E02 is HRRT.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, EMP_TYPE, OCCUPATION_CODE) VALUES ('E01', 'ALI', 'MRRT', 'CLK')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, EMP_TYPE, OCCUPATION_CODE) VALUES ('E02', 'BOB', 'HRRT', 'CLK')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, [DESC]) VALUES ('ETT', 'MRRT', 'Monthly rated')");
            BonusDueAWSDAL dal = new BonusDueAWSDAL();
            dal.Insert(NewBonus("E01"), dbconn);
            dal.Insert(NewBonus("E02"), dbconn);
            // Changes row 1, E01's, to payment Y, code AWS2 and amount 3250.5 for 202412 cycle M,
            // and leaves E02's row as inserted.
            dal.UpdateBonusDueByID(1, "Y", "AWS2", 3250.5m, "202412", "M", dbconn);
            FilterBy filter = new FilterBy();
            filter.Period.Value = "202412";
            filter.Period.sCycle = "M";
            filter.EmploymentType = "MRRT";
            // IsPayment is given with its surrounding quotes, while EmploymentType and the period
            // are bare.
            filter.IsPayment = "'Y'";

            DataTable dt = dal.LoadBonusDueAmount(filter, dbconn);

            // E02 is excluded by its type HRRT, so one row remains; it shows the updated code and
            // amount alongside the wage and work period from the insert.
            Assert.Single(dt.Rows);
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["AUTOID"]));
            Assert.Equal("ALI", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal("Monthly rated", dt.Rows[0]["EMP_TYPE_DESC"]);
            Assert.Equal(12, Convert.ToInt32(dt.Rows[0]["WORK_PAID_PERIOD"]));
            Assert.Equal(36000m, dt.Rows[0]["TOTAL_WAGE"]);
            Assert.Equal(3250.5m, dt.Rows[0]["BONUS_DUE_AMT"]);
            Assert.Equal("AWS2", dt.Rows[0]["BONUS_CODE"]);
            Assert.Equal(new DateTime(2024, 12, 1), dt.Rows[0]["AWS_DATE"]);
        }

        [Fact]
        public void GetElegibleEmployeeForBonusTakesEachEmployeesLatestCareerDueInThePeriods()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E01', 'ALI')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E02', 'BOB')");
            // E01 has two career rows in 2024, the later on 1 April; E02's only row falls in
            // February 2025, outside 202401 to 202412.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (CAREERID, EMP_NO, EMPLOYMENT_TYPE, NEXT_AWS_DATE) VALUES ('1', 'E01', 'HRRT', '2024-03-01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (CAREERID, EMP_NO, EMPLOYMENT_TYPE, NEXT_AWS_DATE) VALUES ('2', 'E01', 'HRRT', '2024-04-01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (CAREERID, EMP_NO, EMPLOYMENT_TYPE, NEXT_AWS_DATE) VALUES ('3', 'E02', 'HRRT', '2025-02-01')");
            FilterBy filter = new FilterBy();
            filter.Period.Value = "202403";
            filter.FromPeriod = "202401";
            filter.ToPeriod = "202412";
            // EmploymentType HR is expected to select these HRRT careers, and Department ALL is
            // expected not to narrow the result, since neither employee has a department.
            filter.EmploymentType = "HR";
            filter.Department = "ALL";

            DataTable dt = new BonusDueAWSDAL().GetElegibleEmployeeForBonus(filter, "", dbconn);

            // Only E01's latest career, id 2, is returned; its 2024-04-01 date becomes
            // NOW_AWS_DATE and NEXT_AWS_DATE is one year on, 2025-04-01.
            Assert.Single(dt.Rows);
            Assert.Equal("2", dt.Rows[0]["CAREERID"].ToString());
            Assert.Equal("ALI", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal(new DateTime(2024, 4, 1), dt.Rows[0]["NOW_AWS_DATE"]);
            Assert.Equal(new DateTime(2025, 4, 1), dt.Rows[0]["NEXT_AWS_DATE"]);
        }
    }
}
