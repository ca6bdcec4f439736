/*
 * Checks that ImportModuleDAL.UPDATE_EMPSERV rewrites the service row that INSERT_EMPSERV created
 * for the same employee and period, instead of adding a second row. A single EMPPROS_OBJ is
 * inserted, then changed in place and passed to the update. The result is read back through
 * EmpServDAL, so the check crosses from the import DAL to a second DAL class.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ImportModuleDAL_StatutorySchemesTests
    {
        [Fact]
        public void AnImportedServiceRowIsUpdatedWithTheResignDateOfItsCode()
        {
            // Each test opens its own connection, so rows from other tests do not affect the
            // single-row assertion below.
            DbConnect dbconn = StandInDatabase.Open();
            ImportModuleDAL dal = new ImportModuleDAL();
            EMPPROS_OBJ pros = new EMPPROS_OBJ();
            pros.EMP_NO = "E1";
            pros.PERIOD = "202403";
            pros.CODE = "PROMO";
            pros.OLD_SALARY = "3000";
            pros.INCREMENT_AMT = "500";
            pros.NEW_SALARY = "3500";
            pros.DEPARTMENT = "HR";
            pros.COMPANY = "LRX";
            pros.AGE = "30";
            pros.PROGRESSION_DATE = new DateTime(2024, 3, 1);
            dal.INSERT_EMPSERV(pros, dbconn);
            // EMP_NO and PERIOD are left as inserted, and Assert.Single shows that the update
            // matched that row rather than creating one.
            pros.CODE = "RESIGNED";
            pros.CREATION_DATE = "2024-03-31";
            pros.NEW_SALARY = "0";
            pros.OLD_DEPARTMENT = "HR";
            pros.DEPARTMENT = "EXIT";
            dal.UPDATE_EMPSERV(pros, dbconn);

            DataTable dt = new EmpServDAL().LoadDataByEmpNoAndPeriod("E1", "202403", dbconn);

            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("RESIGNED", row["CODE"]);
            Assert.Equal(0m, Convert.ToDecimal(row["NEW_SALARY"]));
            // OLD_SALARY is still 3000 on the object, so the stored value keeps the inserted
            // amount.
            Assert.Equal(3000m, Convert.ToDecimal(row["OLD_SALARY"]));
            Assert.Equal("EXIT", row["DEPARTMENT"]);
            Assert.Equal("HR", row["OLD_DEPARTMENT"]);
            // CREATION_DATE on the object is read back as RESIGN_CREATION_DATE, and
            // PROGRESSION_DATE as EFFECTIVE_DATE. The column names differ from the property names.
            Assert.Equal(new DateTime(2024, 3, 31), Convert.ToDateTime(row["RESIGN_CREATION_DATE"]));
            Assert.Equal(new DateTime(2024, 3, 1), Convert.ToDateTime(row["EFFECTIVE_DATE"]));
        }
    }
}
