/*
 * Checks PHtrxDAL against P_HTRX and related tables. Modified pay records are inserted, updated,
 * loaded with their allowance, counted and deleted. CPF sums and counts are taken per reference
 * and pay type, and six months of pay codes are spread into one row per period and cycle. The
 * bonus and total loaders group their rows. Each test seeds its own rows with raw SQL and checks
 * the returned tables or scalars.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PHtrxDALTests
    {
        /// <summary>
        /// All fields are text, and the test later reads AMT_EE, FAMOUNT_EE and FREQUENCY as
        /// decimals, so "120.5" comes back as 120.5m and "2" as 2m. Every record is for E1 in
        /// 202401, cycle M.
        /// </summary>
        private static ModifyRecord NewRecord(string paycode, string amount, string trialRun)
        {
            ModifyRecord obj = new ModifyRecord();
            obj.EMP_NO = "E1";
            obj.PAYCODE = paycode;
            obj.TRIAL_RUN = trialRun;
            obj.PERIOD = "202401";
            obj.CYCLE = "M";
            obj.TRANSTYPE = "ALLOW";
            obj.RATE = "0";
            obj.AMT_EE = amount;
            obj.CV_AMT_EE = amount;
            obj.FAMOUNT_EE = amount;
            obj.EXCHANGE_RATE = "1";
            obj.FREQUENCY = "2";
            obj.CPFREFERENCE = "R1";
            return obj;
        }

        [Fact]
        public void ModifiedRecordsInsertUpdateAndLoadWithTheirAllowance()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], [DESC], IS_TAX, IS_FUND) VALUES ('TPT', 2024, 'Transport', 1, 'Y')");
            PHtrxDAL dal = new PHtrxDAL();
            // TPT goes in as a non-trial row (F) and MEAL as a trial-run row (T), so the TrialRun
            // filter picks one or the other.
            dal.InsertModifyRecrod(NewRecord("TPT", "100", "F"), dbconn);
            dal.InsertModifyRecrod(NewRecord("MEAL", "50", "T"), dbconn);
            ModifyRecord changed = NewRecord("TPT", "120.5", "F");
            // The TPT record, inserted first, is expected to hold ID 1. The update changes its
            // amount to 120.5.
            changed.ID = "1";
            dal.UpdateModifyRecord(changed, dbconn);
            EmployeeQueryItem item = new EmployeeQueryItem { EmpNo = "E1", Period = "202401", Cycle = "M", TrialRun = "F" };

            // Rows are matched on employee, period, cycle and trial run. ALLOW_DESC and IS_FUND
            // come from the ALLOWNCE row of pay code TPT.
            DataTable dt = dal.GetP_HtrxDataByEmpNoAndPeriodAndCycle(item, dbconn);

            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("TPT", row["PAYCODE"]);
            Assert.Equal(1, row["ID"]);
            Assert.Equal("Transport", row["ALLOW_DESC"]);
            Assert.Equal("Y", row["IS_FUND"]);
            Assert.Equal(120.5m, row["AMT_EE"]);
            Assert.Equal(120.5m, row["FAMOUNT_EE"]);
            Assert.Equal(2m, row["FREQUENCY"]);
            Assert.Equal("R1", row["CPFREFERENCE"]);
            item.TrialRun = "T";
            // With TrialRun set to T, the MEAL row is returned instead.
            Assert.Equal("MEAL", dal.GetP_HtrxDataByEmpNoAndPeriodAndCycle(item, dbconn).Rows[0]["PAYCODE"]);
            // The count covers both E1 rows, trial and non-trial.
            Assert.Equal(2, dal.HasPayrollByEmpNO(changed, dbconn));
            dal.DeleteModifyPayRecordByID(changed, dbconn);
            // After ID 1 is deleted, one record remains for period 202401.
            Assert.Equal(1, dal.GetRecordCount(new Period { Value = "202401" }, dbconn));
        }

        [Fact]
        public void CpfContributionSumsAndCountsTheEmployeesOfTheReferenceAndPayTypes()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1'), ('E2')");
            // The R1 rows outside trial run are E1 (-100 + 170), E2 with a NULL trial run (-50 +
            // 80) and an E1 SDF row of zero. The R2 row and the trial-run row each net to zero as
            // well.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, CPFREFERENCE, AMT_EE, AMT_ER, TRIAL_RUN) VALUES "
                + "('E1', '202401', 'M', 'CPFEMP', 'R1', -100, 170, 'F'), ('E2', '202401', 'M', 'CPFEMP', 'R1', -50, 80, NULL), "
                + "('E2', '202401', 'M', 'CPFEMP', 'R2', -1, 1, 'F'), ('E1', '202401', 'M', 'CPFEMP', 'R1', -9, 9, 'T'), ('E1', '202401', 'M', 'SDF', 'R1', 0, 0, 'F')");
            PHtrxDAL dal = new PHtrxDAL();
            List<PayType> paytypes = new List<PayType> { new PayType { Code = "CPFEMP" }, new PayType { Code = "SDF" } };
            Statutory statutory = new Statutory { TransValue = "R1" };
            Period period = new Period { Value = "202401" };

            // Adding AMT_EE and AMT_ER for the listed pay types under reference R1 in 202401 gives
            // 70 + 30 = 100.
            Assert.Equal(100d, dal.SumofAmountEEandERbyPayTypeandStatutoryandQueryandPeriod(paytypes, statutory, new Query(), period, dbconn));
            // Three R1 rows outside trial run cover E1 and E2, and the expected count is 2.
            Assert.Equal(2, dal.CountPayCodeAndPeriodandCpfReference(paytypes, statutory, new Query(), period, dbconn));
        }

        [Fact]
        public void LoadBasicSalaryForSixMonthGivesAPeriodAndCycleARowWithItsPayCodes()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E1 has BASIC and pay code 20 in 202401, BASIC and OT in 202402, and BASIC in 202407.
            // The last row belongs to E2.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, AMT_EE) VALUES "
                + "('E1', '202401', 'M', 'BASIC', 3000), ('E1', '202401', 'M', '20', 150), ('E1', '202402', 'M', 'BASIC', 3100), "
                + "('E1', '202402', 'M', 'OT', 99), ('E1', '202407', 'M', 'BASIC', 9), ('E2', '202401', 'M', 'BASIC', 8)");

            // The range 202401 to 202406 leaves out 202407, giving one row each for 202401 and
            // 202402.
            DataTable dt = new PHtrxDAL().LoadBasicSalaryForSixMonth("E1", "202401", "202406", dbconn);

            Assert.Equal(2, dt.Rows.Count);
            DataRow january = dt.Select("PERIOD = '202401'")[0];
            Assert.Equal(3000m, System.Convert.ToDecimal(january["BASIC"]));
            // Each pay code becomes a column of the period's row. A missing code shows 0, such as
            // 20 in 202402 and LEAVEAMT here.
            Assert.Equal(150m, System.Convert.ToDecimal(january["20"]));
            Assert.Equal(0m, System.Convert.ToDecimal(january["LEAVEAMT"]));
            Assert.Equal("M", january["CYCLE"]);
            Assert.Equal(0m, System.Convert.ToDecimal(dt.Select("PERIOD = '202402'")[0]["20"]));
        }

        [Fact]
        public void UpdateAmtEEByIDChangesThatProcessRowOnly()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX_TRAX (EMPCODE, PAYCODE, AMT_EE) VALUES ('E1', 'BASIC', 3000), ('E1', 'OT', 100)");

            // With Is_process set, the change is expected in P_HTRX_TRAX. AutoID 2 names the
            // second seeded row, the OT one, and BASIC stays 3000.
            new PHtrxDAL().Update_AmtEE_ID(new PHtrx { Is_process = true, AutoID = "2", AMTEE = "150" }, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT AMT_EE FROM P_HTRX_TRAX ORDER BY ID", null, dt);
            Assert.Equal(3000m, dt.Rows[0]["AMT_EE"]);
            Assert.Equal(150m, dt.Rows[1]["AMT_EE"]);
        }

        [Fact]
        public void CpfTotalOfThePeriodAndBonusDueByCycleSumTheirRows()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD) VALUES ('E1', '202401')");
            // The CPF row pairs AMT_EE 100 with AMT_ER 170. The BONUS rows fall in 202403 cycle M
            // (100 and 200) and 202406 cycle E (300).
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, CPFREFERENCE, AMT_EE, AMT_ER) VALUES "
                + "('E1', '202401', 'M', 'CPF', 'R1', 100, 170), ('E1', '202403', 'M', 'BONUS', NULL, 100, 0), ('E1', '202403', 'M', 'BONUS', NULL, 200, 0), ('E1', '202406', 'E', 'BONUS', NULL, 300, 0)");
            PHtrxDAL dal = new PHtrxDAL();
            PHtrx cpf = new PHtrx { CpfReference = "R1" };
            cpf.Period.Value = "202401";

            DataRow total = dal.CPF_Total(cpf, dbconn).Rows[0];
            Assert.Equal(1, System.Convert.ToInt32(total["ctEmp"]));
            // One employee is counted, with 100 + 170 = 270 across the two totals.
            Assert.Equal(270m, System.Convert.ToDecimal(total["totCPFEMPEE"]) + System.Convert.ToDecimal(total["totCPFEMPER"]));
            FilterBy filter = new FilterBy { IsBonusCode = "BONUS", FromPeriod = "202401", ToPeriod = "202412", EmpNo = "E1" };
            filter.Period.Value = "202412";
            // Two rows come back: 202403 M, where 100 + 200 sum to 300, and 202406 E with its
            // single 300.
            DataTable bonus = dal.LoadBonusDueDetailsMs(filter, 2, dbconn);
            Assert.Equal(2, bonus.Rows.Count);
            Assert.Equal(300m, System.Convert.ToDecimal(bonus.Rows[0]["AMT_EE"]));
            Assert.Equal("202406", bonus.Rows[1]["PERIOD"]);
        }
    }
}
