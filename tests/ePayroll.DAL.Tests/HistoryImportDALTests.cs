/*
 * Checks HistoryImportDAL, which records salary imports per user. Two users import the same
 * employee, and the rows are read back raw. They are also read as a history joined to EMPLOYEE and
 * EMP_PROS for name, scale and progression code. Deletion by user leaves the other user's import
 * untouched.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class HistoryImportDALTests
    {
        /// <summary>
        /// The amounts and dates are strings here. The reads show them coming back as numbers.
        /// </summary>
        private static HistoryImport Import(string user, string emp, string career)
        {
            HistoryImport import = new HistoryImport();
            import.USERID = user;
            import.EMP_NO = emp;
            import.CAREER_ID = career;
            import.IMPORT_SALARY = "5000.50";
            import.CAPPED_SALARY = "4800";
            import.NEW_SALARY = "4800";
            import.IMPORT_DATE = "2024-01-31";
            return import;
        }

        [Fact]
        public void InsertsReadsWithEmployeeProgressionAndDeletesByUser()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // The padded values 'E1 ', 'Ann ' and 'S1 ' must match import EMP_NO "E1" and come
            // back as "E1", "Ann" and "S1".
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, SEX, NATIONAL_CODE) VALUES ('E1 ', 'Ann ', 'F', 'MY')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO, CAREERID, CODE, SALARY_SCALE) VALUES ('E1 ', '7', 'PROMO', 'S1 ')");
            HistoryImportDAL dal = new HistoryImportDAL();
            dal.Insert(Import("U1", "E1", "7"), dbconn);
            dal.Insert(Import("U2", "E1", "7"), dbconn);

            // Only USERID is needed for this lookup. IMPORT_SALARY "5000.50" and CAREER_ID "7"
            // return as numeric values.
            DataRow mine = dal.GetByUserID(Import("U1", null, null), dbconn).Rows[0];
            Assert.Equal("E1", mine["EMP_NO"]);
            Assert.Equal(5000.50m, System.Convert.ToDecimal(mine["IMPORT_SALARY"]));
            Assert.Equal(7, System.Convert.ToInt32(mine["CAREER_ID"]));

            // CAREER_ID 7 ties the import to the EMP_PROS row that supplies CODE and SALARY_SCALE.
            DataTable history = dal.GetImportHistoryByUserId(Import("U1", null, null), dbconn);
            Assert.Single(history.Rows);
            Assert.Equal("E1", history.Rows[0]["EMP_NO"]);
            Assert.Equal("Ann", history.Rows[0]["EMP_NAME"]);
            Assert.Equal("S1", history.Rows[0]["SALARY_SCALE"]);
            Assert.Equal("PROMO", history.Rows[0]["CODE"]);
            Assert.Equal(4800m, System.Convert.ToDecimal(history.Rows[0]["CAPPED_SALARY"]));

            dal.DeleteByUserId(Import("U1", null, null), dbconn);
            Assert.Empty(dal.GetByUserID(Import("U1", null, null), dbconn).Rows);
            Assert.Single(dal.GetByUserID(Import("U2", null, null), dbconn).Rows);
        }
    }
}
