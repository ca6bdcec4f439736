/*
 * Exercises MvcDAL on a database opened by StandInDatabase.Open. Each test seeds CODE, profile,
 * employee and company rows with raw SQL, writes MVC amounts through InsertMvc, then reads them
 * back through the DAL's loaders on the same DbConnect. Amounts go in as text such as "100" and
 * come back as decimal column values. The tests expect dbconn.ErrMsg to be empty after each main
 * load.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class MvcDALTests
    {
        /// <summary>
        /// Writes one MVC row under profile P1. The amount is passed as text, and the tests later
        /// read it back as a decimal, so 100 goes in as "100".
        /// </summary>
        private static void InsertMvc(MvcDAL dal, DbConnect dbconn, string code, string type, string amount)
        {
            MvcNew mvc = new MvcNew();
            mvc.Profile.Code = "P1";
            mvc.Code = code;
            mvc.Type = type;
            mvc.Amount = amount;
            dal.Insert(mvc, dbconn);
        }

        [Fact]
        public void InsertedAmountsShowAgainstTheirCodesAndDeleteClearsTheProfile()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Category TEN gets two codes, T1 and T2, and CAT gets one, so the TEN load can show a
            // code that has no amount.
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, [DESC], ISACTIVE) VALUES ('TEN', 'T1', 'Tenure 1', 1), ('TEN', 'T2', 'Tenure 2', 1), ('CAT', 'C1', 'Cat 1', 1)");
            StandInDatabase.Execute(dbconn, "INSERT INTO PAYPARA1 (PROFILECODE, PROFILEDESC) VALUES ('P1', 'Default')");
            MvcDAL dal = new MvcDAL();
            InsertMvc(dal, dbconn, "T1", "T", "100");
            InsertMvc(dal, dbconn, "C1", "C", "50");
            Profile profile = new Profile();
            profile.Code = "P1";

            // LoadIsMvc lists the TEN codes with their amount for the profile. T1 carries 100 from
            // the insert above. T2 has no MVC row and is expected with a DBNull amount, so both
            // rows come back rather than only matched ones.
            DataTable tenure = dal.LoadIsMvc(profile, dbconn);

            Assert.Equal("", dbconn.ErrMsg);
            Assert.Equal(2, tenure.Rows.Count);
            Assert.Equal(100m, tenure.Select("CODE = 'T1'")[0]["MVC_AMT"]);
            Assert.Equal(System.DBNull.Value, tenure.Select("CODE = 'T2'")[0]["MVC_AMT"]);
            // LoadMvcAmount is expected to give the C1 amount of 50 in its first row, not the T1
            // amount of 100.
            Assert.Equal(50m, dal.LoadMvcAmount(profile, dbconn).Rows[0]["MVC_AMT"]);
            MvcNew cat = new MvcNew();
            cat.Profile.Code = "P1";
            cat.Type = "C";
            // Only Profile.Code and Type are set on this object. The load matches type C and
            // returns its code C1 with the profile description Default from PAYPARA1.
            DataTable desc = dal.LoadCodeandAmountandProfileDesc(cat, dbconn);
            Assert.Equal("C1", desc.Rows[0]["MVC_CODE"]);
            Assert.Equal("Default", desc.Rows[0]["PROFILEDESC"]);
            // The count covers both inserted rows for P1, T1 and C1.
            Assert.Equal(2, dal.GetTormenexMvcCountByProfileCode(profile, dbconn));
            // Deleting by profile code removes every row of P1, so the by-profile load afterwards
            // has no rows.
            dal.DeleteByProfileCode(profile, dbconn);
            Assert.Empty(dal.LoadTormenexMvcByProfileCode(profile, dbconn).Rows);
        }

        [Fact]
        public void LoadEmployeeTORMENEXMvcTakesLatestCareerOfActiveStaffInMvcTenureOutsideExcludedCategory()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // E3 is the only employee whose TERMINATION_STATUS is not AC. The test expects it to
            // be dropped even though its other data matches.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_STATUS) VALUES ('E1', 'AC'), ('E2', 'AC'), ('E3', 'TR')");
            // E1 has two careers, and career 2 (effective 2024, salary 1200) is the one expected
            // back. E2 sits in category C1, which is also inserted below as a type-C MVC code for
            // P1, and is expected to be left out.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO, CAREERID, CATEGORY, COMPANYCODE, NEW_SALARY, PAY_EFFECTIVE_DATE) VALUES "
                + "('E1', '1', 'C2', 'LRX', 1000, '2023-01-01'), ('E1', '2', 'C2', 'LRX', 1200, '2024-01-01'), ('E2', '3', 'C1', 'LRX', 900, '2024-01-01'), ('E3', '4', 'C2', 'LRX', 800, '2024-01-01')");
            // E1 moved from T0 in 2020 to T1 in 2024, so its latest employment row matches the T1
            // code inserted below.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (EMP_NO, TENURE_SERV, EFFECTIVE_DATE) VALUES ('E1', 'T0', '2020-01-01'), ('E1', 'T1', '2024-01-01'), ('E2', 'T1', '2024-01-01'), ('E3', 'T1', '2024-01-01')");
            // Links company LRX and country MY to profile P1, matching the profile.Country.Code
            // set below.
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies_Countries (CompanyCode, Country, PROFILECODE) VALUES ('LRX', 'MY', 'P1')");
            MvcDAL dal = new MvcDAL();
            InsertMvc(dal, dbconn, "T1", "T", "100");
            InsertMvc(dal, dbconn, "C1", "C", "50");
            Profile profile = new Profile();
            profile.Code = "P1";
            profile.Country.Code = "MY";

            DataTable dt = dal.LoadEmployeeTORMENEXMvc(profile, dbconn);

            Assert.Equal("", dbconn.ErrMsg);
            // Only E1 is returned, because E2 is in category C1 and E3 is not active.
            Assert.Single(dt.Rows);
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            Assert.Equal("2", dt.Rows[0]["CAREERID"]);
            Assert.Equal(1200m, dt.Rows[0]["NEW_SALARY"]);
            Assert.Equal("LRX", dt.Rows[0]["COMPANYCODE"]);
        }

        [Fact]
        public void LoadEmployeeKFCMvcTakesTheCategoryAmountOfTheProfile()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_STATUS) VALUES ('E1', 'AC')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO, CAREERID, CATEGORY, COMPANYCODE, NEW_SALARY, PAY_EFFECTIVE_DATE) VALUES ('E1', '1', 'C1', 'LRX', 1000, '2024-01-01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (EMP_NO, TENURE_SERV, EFFECTIVE_DATE) VALUES ('E1', 'T1', '2024-01-01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies_Countries (CompanyCode, Country, PROFILECODE) VALUES ('LRX', 'MY', 'P1')");
            // This is a type-C amount of 70 for C1 under another profile, P2. The expected 50
            // shows that the load takes the amount of the requested profile only.
            StandInDatabase.Execute(dbconn, "INSERT INTO TORMENEX_MVC (PROFILECODE, MVC_CODE, CODETYPE, MVC_AMT) VALUES ('P2', 'C1', 'C', 70)");
            MvcDAL dal = new MvcDAL();
            InsertMvc(dal, dbconn, "T1", "T", "100");
            InsertMvc(dal, dbconn, "C1", "C", "50");
            Profile profile = new Profile();
            profile.Code = "P1";
            profile.Country.Code = "MY";

            DataTable dt = dal.LoadEmployeeKFCMVC(profile, dbconn);

            Assert.Equal("", dbconn.ErrMsg);
            Assert.Single(dt.Rows);
            Assert.Equal(50m, dt.Rows[0]["MVC_AMT"]);
        }
    }
}
