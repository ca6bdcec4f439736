/*
 * Checks that EmpServDAL writes employee service-history rows into EMPSERV from an
 * EmployeeProgression and reads them back. The progression carries its Employee, whose Period
 * value sets the PERIOD of each written row, so one object is reused and saved again under new
 * periods. The tests cover the latest-record query with the service length filled in by
 * UpdateServiceYearAndMonth, the PAYMENT_DATE and OLD_COMPANY columns, and the EMPSERV read
 * filtered by an employee list and a period.
 */
using System;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmpServDALTests
    {
        [Fact]
        public void AnInsertedProgressionIsTheLatestRecordWithItsServiceLength()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, HIRED_DATE) VALUES ('E1', 'Ali', '2020-01-15')");
            EmpServDAL dal = new EmpServDAL();
            EmployeeProgression pro = new EmployeeProgression();
            pro.Employee.No = "E1";
            pro.Employee.Myage = "30";
            pro.Employee.Company.Code = "LRX";
            pro.Employee.Department.Value = "HR";
            // COST_CENTRE is read from the first EmployeeCostCentre entry, so the list gets one
            // entry before its CostCentre is set.
            pro.Employee.EmployeeCostCentre.Add(new EmployeeCostCentre());
            pro.Employee.EmployeeCostCentre[0].CostCentre.Value = "CC1";
            pro.Code = "REJOIN";
            pro.Status_update = "2024-02-01";
            pro.Newslary = 5000;
            pro.Oldsalary = 4000;
            pro.Incrementsalary = 1000;
            pro.GrossWage = "5200";
            pro.JOB_BAND_CODE = "B2";
            pro.ProgressionDate = new DateTime(2024, 2, 1);
            pro.Employee.Period.Value = "202401";
            // The same progression is saved for 202401 and then for 202402;
            // LoadLatestRecordByEmpNo is expected to return the 202402 row first.
            dal.InsertEmpServ(pro, dbconn);
            pro.Employee.Period.Value = "202402";
            dal.InsertEmpServ(pro, dbconn);
            // Fills the service-length columns of E1's 202402 row. They are read back below as 4
            // years and 2 months from the seeded 2020-01-15 hiring date.
            dal.UpdateServiceYearAndMonth("E1", "202402", dbconn);

            DataTable dt = dal.LoadLatestRecordByEmpNo(pro.Employee, dbconn);

            DataRow row = dt.Rows[0];
            Assert.Equal("202402", row["PERIOD"]);
            Assert.Equal(5000m, Convert.ToDecimal(row["NEW_SALARY"]));
            Assert.Equal(4000m, Convert.ToDecimal(row["OLD_SALARY"]));
            Assert.Equal(1000m, Convert.ToDecimal(row["INCREMENT_SALARY"]));
            Assert.Equal("CC1", row["COST_CENTRE"]);
            Assert.Equal("HR", row["DEPARTMENT"]);
            Assert.Equal("LRX", row["COMPANY"]);
            Assert.Equal(new DateTime(2024, 2, 1), Convert.ToDateTime(row["EFFECTIVE_DATE"]));
            // PayeffectiveDate is never set in this test, and InsertEmpServ leaves PAYMENT_DATE
            // null; the next test shows InsertEmpServAll writing it.
            Assert.Equal(DBNull.Value, row["PAYMENT_DATE"]);
            Assert.Equal(new DateTime(2024, 2, 1), Convert.ToDateTime(row["REJOIN_CREATION_DATE"]));
            Assert.Equal(4, Convert.ToInt32(row["LEN_OF_SVS_YRS"]));
            Assert.Equal(2, Convert.ToInt32(row["LEN_OF_SVS_MTH"]));
            // LoadDataByEmpNoAndPeriod reads a single period, and its JOB_BAND_CODE holds the B2
            // set on the progression.
            Assert.Equal("B2", dal.LoadDataByEmpNoAndPeriod("E1", "202402", dbconn).Rows[0]["JOB_BAND_CODE"]);
            pro.Employee.Period.Value = "202403";
            dal.InsertEmpServAll(pro, dbconn);
            Assert.Equal("4000", dal.LoadDataByEmpNoAndPeriod("E1", "202403", dbconn).Rows[0]["OLD_SCALE"]); // the double 4000 as SQL Server writes it
        }

        [Fact]
        public void InsertEmpServAllAndUpdateEmpServWriteThePaymentDateAndTheOldCompany()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmpServDAL dal = new EmpServDAL();
            EmployeeProgression pro = new EmployeeProgression();
            pro.Employee.No = "E1";
            pro.Employee.Period.Value = "202403";
            pro.Employee.Company.Code = "LRX";
            pro.Employee.EmployeeCostCentre.Add(new EmployeeCostCentre());
            pro.OldCompany = "OLD";
            pro.PayeffectiveDate = new DateTime(2024, 3, 1);

            // InsertEmpServAll stores PayeffectiveDate as PAYMENT_DATE, and UpdateEmpServ then
            // writes OldCompany into OLD_COMPANY of the same E1/202403 row.
            dal.InsertEmpServAll(pro, dbconn);
            Assert.Equal(new DateTime(2024, 3, 1), Convert.ToDateTime(dal.LoadDataByEmpNoAndPeriod("E1", "202403", dbconn).Rows[0]["PAYMENT_DATE"]));
            dal.UpdateEmpServ(pro, dbconn);
            Assert.Equal("OLD", dal.LoadDataByEmpNoAndPeriod("E1", "202403", dbconn).Rows[0]["OLD_COMPANY"]);
        }

        [Fact]
        public void EmpservOfAnotherGLTypeReadsTheEmployeesOfTheListInThePeriod()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, DEPARTMENT) VALUES ('E1', '202402', 'IT'), ('E2', '202402', 'HR'), ('E3', '202402', 'FIN'), ('E1', '202401', 'OLD')");
            GL gl = new GL();
            gl.GLTYPE = "C";
            ReportUtility report = new ReportUtility();
            // EmpNo holds a comma-separated list with a space after the comma. E3 is outside the
            // list and E1's 202401 row is outside the period, so both are left out.
            report.EmpNo = "E1, E2";
            Period period = new Period();
            period.Value = "202402";

            DataTable dt = new EmpServDAL().EMPSERV(gl, report, period, dbconn);

            // The departments are sorted before comparing, so the order in which the query returns
            // rows does not affect the test.
            Assert.Equal(new[] { "IT", "HR" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["DEPARTMENT"]).OrderByDescending(d => d));
        }
    }
}
