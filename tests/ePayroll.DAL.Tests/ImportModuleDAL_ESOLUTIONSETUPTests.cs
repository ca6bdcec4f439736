/*
 * Two ImportModuleDAL checks. The first inserts two active employment records for one employee. It
 * checks that UPDATE_EMPLOYMENT_DEFAULT_BY_COMPANY copies probation, confirmation and effective
 * date into the earliest-ID record only. The second computes an age under a culture that writes
 * dates with dots and restores the caller's culture afterwards.
 */
using System;
using System.Data;
using System.Globalization;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ImportModuleDAL_ESOLUTIONSETUPTests
    {
        [Fact]
        public void TheCompanyDefaultsGoToTheFirstActiveEmploymentRecordOnly()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmploymentDAL employment = new EmploymentDAL();
            Employment empt = new Employment();
            empt.Employee.No = "E1";
            empt.Employment_status = "AC";
            empt.Effective_Date = new DateTime(2020, 1, 1);
            employment.InsertEmployment(empt, dbconn);
            empt.Effective_Date = new DateTime(2022, 1, 1);
            // The same object is inserted twice with a new effective date, which gives two AC
            // records for E1.
            employment.InsertEmployment(empt, dbconn);
            ImportModule import = new ImportModule();
            import.ET_OBJ.EMP_NO = "E1";
            import.ET_OBJ.PROBATION_PRD = "6";
            import.ET_OBJ.CONFIRM_ON_DATE = new DateTime(2020, 7, 1);
            import.ET_OBJ.EFFECTIVE_DATE = new DateTime(2020, 1, 2);

            new ImportModuleDAL().UPDATE_EMPLOYMENT_DEFAULT_BY_COMPANY(import, dbconn);

            DataTable rows = new DataTable();
            // Ordering by ID makes row 0 the first record inserted.
            dbconn.FillTable("SELECT * FROM EMPLOYMT ORDER BY ID", false, ref rows);
            Assert.Equal("6", rows.Rows[0]["PROBATION_PRD"]);
            Assert.Equal(new DateTime(2020, 7, 1), Convert.ToDateTime(rows.Rows[0]["CONFIRM_ON_DATE"]));
            Assert.Equal(new DateTime(2020, 1, 2), Convert.ToDateTime(rows.Rows[0]["EFFECTIVE_DATE"]));
            // CONFIRM_DUE_DATE is not set on the import object and stays DBNull.
            Assert.Equal(DBNull.Value, rows.Rows[0]["CONFIRM_DUE_DATE"]);
            Assert.Equal(DBNull.Value, rows.Rows[1]["PROBATION_PRD"]);
            Assert.Equal(new DateTime(2022, 1, 1), Convert.ToDateTime(rows.Rows[1]["EFFECTIVE_DATE"]));
        }

        [Fact]
        public void TheAgeFromTheDateOfBirthHoldsUnderACultureWithDotsInDates()
        {
            // The current culture is saved and put back in finally, so the German setting cannot
            // leak into other tests on this thread.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The period 202406 falls in the birth month of 1990-06-15, and 2024 - 1990 gives
                // the expected 34.
                double age = new ImportModuleDAL().GET_AGE_DOB(new DateTime(1990, 6, 15), "202406");

                Assert.Equal(34, age);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
