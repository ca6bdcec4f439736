/*
 * Inserts an employment record and a later one through the termination path, then checks their
 * order, both latest-record lookups and the deletion of the termination record. A second test
 * checks that the default employment insert starts with a zero festival advance.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmploymentDALTests
    {
        [Fact]
        public void RecordsLoadNewestFirstAndTheLatestIsByEffectiveDate()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, PAY_TYPE) VALUES ('E1', 'M')");
            EmploymentDAL dal = new EmploymentDAL();
            Employment empt = new Employment();
            empt.Employee.No = "E1";
            empt.Employment_status = "AC";
            empt.Effective_Date = new DateTime(2020, 1, 1);
            empt.Tenure_serv = "PERM";
            // FcurrCode.Value is expected back as FCURR_CODE.
            empt.FcurrCode.Value = "MYR";
            empt.Probation_prd = "3";
            dal.InsertEmployment(empt, dbconn);
            empt.Employment_status = "RE";
            empt.Effective_Date = new DateTime(2024, 1, 31);
            empt.Shift_worker = "N";
            // The termination insert reuses the same object with a later effective date, a new
            // status and a shift worker flag.
            dal.InsertEmploymentFromTermination(empt, dbconn);

            DataTable both = new DataTable();
            // LoadEmploymentByEmpNo returns a reader, so it is loaded into a DataTable. Rows come
            // newest first, with PAY_TYPE taken from the EMPLOYEE row.
            both.Load(dal.LoadEmploymentByEmpNo(empt, dbconn));

            Assert.Equal(2, both.Rows.Count);
            Assert.Equal("RE", both.Rows[0]["EMPLOYMENT_STATUS"]);
            Assert.Equal("M", both.Rows[0]["PAY_TYPE"]);
            // With both records present this lookup returns 2, and after DeleteFromTermination
            // below it returns 1.
            Assert.Equal(2, dal.LoadLatestRecordByEffectiveDate(empt, dbconn));
            DataRow latest = dal.LoadLatestRecordByEmpNoOrderByEffDateAndID(empt, dbconn).Rows[0];
            Assert.Equal("RE", latest["EMPLOYMENT_STATUS"]);
            Assert.Equal("N", latest["SHIFT_WORKER"]);
            DataRow active = both.Rows[1];
            Assert.Equal("AC", active["EMPLOYMENT_STATUS"]);
            Assert.Equal("PERM", active["TENURE_SERV"]);
            Assert.Equal("MYR", active["FCURR_CODE"]);
            Assert.Equal(new DateTime(2020, 1, 1), Convert.ToDateTime(active["EFFECTIVE_DATE"]));
            // No confirmation date was set, so CONFIRM_ON_DATE reads back as DBNull.
            Assert.Equal(DBNull.Value, active["CONFIRM_ON_DATE"]);
            // Deleting the termination record is expected to leave the first record and raise no
            // error.
            dal.DeleteFromTermination(empt, dbconn);
            Assert.Equal(string.Empty, dbconn.ErrMsg);
            Assert.Equal(1, dal.LoadLatestRecordByEffectiveDate(empt, dbconn));
        }

        [Fact]
        public void ADefaultEmploymentStartsWithNoFestivalAdvance()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmploymentDAL dal = new EmploymentDAL();

            dal.InsertDefaultEmploymentDB(new EmsDetailsEmploymentItem { EmpNo = "E1", EmploymentStatus = "AC" }, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT EMP_NO, FESTIVAL_ADVANCE, EMPLOYMENT_STATUS FROM EMPLOYMT", null, dt);
            Assert.Single(dt.Rows);
            Assert.Equal("AC", dt.Rows[0]["EMPLOYMENT_STATUS"]);
            // FESTIVAL_ADVANCE is expected as a double zero, not as null.
            Assert.Equal(0d, dt.Rows[0]["FESTIVAL_ADVANCE"]);
        }
    }
}
