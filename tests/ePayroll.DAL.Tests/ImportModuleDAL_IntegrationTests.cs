/*
 * Checks two ImportModuleDAL calls against employment history. An active record from 2020 and a
 * retired record from 2024 are inserted. UPDATE_EFFECTIVE_DATE must move only the active record to
 * 2019, and LOAD_TOP_EMPLOYMENT_BY_EMP_NO must still return the retired one.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ImportModuleDAL_IntegrationTests
    {
        [Fact]
        public void AnImportedHireDateMovesOnlyTheActiveRecordAndTheTopRecordStaysTheLatest()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmploymentDAL employment = new EmploymentDAL();
            Employment empt = new Employment();
            empt.Employee.No = "E1";
            empt.Employment_status = "AC";
            empt.Effective_Date = new DateTime(2020, 1, 1);
            employment.InsertEmployment(empt, dbconn);
            empt.Employment_status = "RE";
            empt.Effective_Date = new DateTime(2024, 1, 31);
            // Tenure_serv is set only before the second insert, so PERM marks the RE record.
            empt.Tenure_serv = "PERM";
            employment.InsertEmployment(empt, dbconn);
            ImportModuleDAL dal = new ImportModuleDAL();
            EMPLOYMENT_OBJ obj = new EMPLOYMENT_OBJ();
            obj.EMP_NO = "E1";
            obj.EFFECTIVE_DATE = new DateTime(2019, 6, 1);

            dal.UPDATE_EFFECTIVE_DATE(obj, dbconn);

            DataTable top = dal.LOAD_TOP_EMPLOYMENT_BY_EMP_NO(obj, dbconn);
            // The top record is still the RE one from 2024, since moving the AC date back does not
            // change which record is latest.
            Assert.Equal("RE", top.Rows[0]["EMPLOYMENT_STATUS"]);
            Assert.Equal("PERM", top.Rows[0]["TENURE_SERV"]);
            DataTable rows = new DataTable();
            dbconn.FillTable("SELECT EFFECTIVE_DATE FROM EMPLOYMT ORDER BY ID", false, ref rows);
            Assert.Equal(new DateTime(2019, 6, 1), Convert.ToDateTime(rows.Rows[0]["EFFECTIVE_DATE"]));
            // The RE record keeps 2024-01-31, which shows the update did not touch it.
            Assert.Equal(new DateTime(2024, 1, 31), Convert.ToDateTime(rows.Rows[1]["EFFECTIVE_DATE"]));
        }
    }
}
