/*
 * Checks SunsetPackageTransDAL, which records sunset allowance amounts per employee and period.
 * The first test inserts a record and reads it back with employee, type and allowance descriptions
 * joined in, then marks it paid through the process-transfer update. The second builds new records
 * by totalling an employee's TMS_TRANS work hours over a date range. The third checks the
 * duplicate count on SUNSET_SETUP. Each test seeds EMPLOYEE, CODE, ALLOWNCE and SUNSET_SETUP rows
 * linked by employee type 'P', department 'D1' and allowance 'SUN'.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class SunsetPackageTransDALTests
    {
        [Fact]
        public void InsertThenGetSunsetPackageDataJoinsTheSetupOfTheEmployeesTier()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, EMP_TYPE, DEPARTMENT_CODE) VALUES ('E1', 'ALI', 'P', 'D1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, [DESC]) VALUES ('ETT', 'P', 'Permanent ')");
            // Department D1 carries MAPFIELD '2', the same value as the TIER of the SUNSET_SETUP
            // row seeded below.
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, [DESC], MAPFIELD) VALUES ('DEP', 'D1', 'Dept 1', '2')");
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], [DESC]) VALUES ('SUN', 2024, 'Sunset ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO SUNSET_SETUP (ALLOW_CODE, EMPLOYMENT_TYPE, SCHEME, TIER, AMOUNT) VALUES ('SUN', 'P', 'L', '2', 300)");
            Sunset sunset = new Sunset();
            sunset.EMP_NO = "E1";
            sunset.WORK_HOURS = "160";
            sunset.IsCheck = "F";
            sunset.ALLOW_CODE = "SUN";
            sunset.AMOUNT = "300";
            sunset.Period.Value = "202406";
            sunset.Period.Year = "2024";
            // "ALL" is passed as the employment type while the department is narrowed to D1, and
            // the single seeded employee still matches.
            sunset.EMPLOYMENT_TYPE = "ALL";
            sunset.DEPARTMENT_CODE = "D1";
            SunsetPackageTransDAL dal = new SunsetPackageTransDAL();
            dal.Insert(sunset, dbconn);

            DataTable dt = dal.GetSunsetPackageData(sunset, dbconn);

            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal(1, System.Convert.ToInt32(row["AUTOID"]));
            Assert.Equal("ALI", row["EMP_NAME"]);
            // The stored descriptions end in a space ('Permanent ', 'Sunset '), so the expected
            // values show the query trims them.
            Assert.Equal("Permanent", row["EMP_TYPE_DESC"]);
            Assert.Equal(160m, System.Convert.ToDecimal(row["WORK_HOURS"]));
            Assert.Equal(300m, System.Convert.ToDecimal(row["AMOUNT"]));
            Assert.Equal("Sunset", row["ALLOW_CODE_DESC"]);
            // After the transfer update for 202406 and E1, GetByPeriod no longer lists the record
            // and IS_PAYMENT reads 'T', so the update marks it paid and the period listing leaves
            // out paid rows.
            dal.UpdateSunsetPackageFromProcessTransfer("202406", "E1", dbconn);
            Assert.Empty(dal.GetByPeriod(sunset, dbconn).Rows);
            Assert.Equal("T", dal.LoadByAutoID(1, dbconn).Rows[0]["IS_PAYMENT"]);
        }

        [Fact]
        public void GenerateSumsTheEmployeesTimeRecordsOfTheDates()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_TYPE, DEPARTMENT_CODE) VALUES ('E1', 'P', 'D1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, MAPFIELD) VALUES ('DEP', 'D1', '2')");
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], RATE) VALUES ('SUN', 2024, 100)");
            StandInDatabase.Execute(dbconn, "INSERT INTO SUNSET_SETUP (ALLOW_CODE, EMPLOYMENT_TYPE, TIER) VALUES ('SUN', 'P', '2')");
            // Only the two June records fall inside FromDate to ToDate, so WKS is 60 + 50 = 110,
            // and the 99 hours dated 2024-07-01 are left out.
            StandInDatabase.Execute(dbconn, "INSERT INTO TMS_TRANS (EMP_NO, [DATE], WK_HRS) VALUES ('E1', '2024-06-03', 60), ('E1', '2024-06-04', 50), ('E1', '2024-07-01', 99)");
            Sunset sunset = new Sunset { EMPLOYMENT_TYPE = "ALL", DEPARTMENT_CODE = "ALL", FromDate = "2024-06-01", ToDate = "2024-06-30" };
            sunset.Period.Value = "202406";
            sunset.Period.Year = "2024";

            DataTable dt = new SunsetPackageTransDAL().GenerateSunsetPackageData(sunset, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal(110m, System.Convert.ToDecimal(dt.Rows[0]["WKS"]));
            // Newly generated rows start unpaid, with IS_PAYMENT 'F'.
            Assert.Equal("F", dt.Rows[0]["IS_PAYMENT"]);
        }

        [Fact]
        public void ChekDuplicateCountsTheSetupOfTheAllowanceTypeSchemeAndTier()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO SUNSET_SETUP (ALLOW_CODE, EMPLOYMENT_TYPE, SCHEME, TIER, AMOUNT) VALUES ('SUN', 'P', 'L', '2', 300)");
            Sunset sunset = new Sunset();
            sunset.ALLOW_CODE = "SUN";
            sunset.EMPLOYMENT_TYPE = "P";
            sunset.SCHEME = "L";
            sunset.TIER = "2";
            SunsetPackageTransDAL dal = new SunsetPackageTransDAL();

            // Only an exact match on allowance, type, scheme and tier counts: tier '2' finds the
            // seeded setup, and tier '3' gives 0.
            Assert.Equal(1, dal.ChekDuplicate(sunset, dbconn));
            sunset.TIER = "3";
            Assert.Equal(0, dal.ChekDuplicate(sunset, dbconn));
        }
    }
}
