/*
 * Checks that EmployeeDAL.UpdateEmployeeFromCareer, for a MALAYSIA login with the LORREVEX
 * customisation, copies career fields from the Employee onto its EMPLOYEE row. A second row shows
 * that other employees are not touched.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_DemosTests
    {
        [Fact]
        public void UpdateEmployeeFromCareerCopiesTheCareerOfMalaysiaAndLorrevexOntoTheEmployee()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E2')");
            Employee employee = new Employee();
            employee.No = "E1";
            employee.Esetup0.LoginCountry = "MALAYSIA";
            // This pair of settings selects the path under test.
            employee.Esetup0.Customize_Company = "LORREVEX";
            employee.JobGrade.Value = "J1";
            // The cost centre comes from the first entry of the EmployeeCostCentre list.
            EmployeeCostCentre costCentre = new EmployeeCostCentre();
            costCentre.CostCentre.Value = "CC1";
            employee.EmployeeCostCentre.Add(costCentre);
            employee.Department.Value = "HR";
            // The single Company.Code is expected in both COMPANYCODE and COMPANY_CODE.
            employee.Company.Code = "LRX";
            employee.Branch.Value = "KL";
            employee.Progression.PROFESSION_CODE = "P1";
            employee.Progression.JOB_BAND_CODE = "B1";
            employee.Progression.WorkGroup = "WG";
            employee.LocationCode.Value = "LOC";
            employee.PayType.Code = "M";
            employee.Lastupdate_date = "2024-03-01";

            new EmployeeDAL().UpdateEmployeeFromCareer(employee, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM EMPLOYEE ORDER BY EMP_NO", null, dt);
            DataRow row = dt.Rows[0];
            Assert.Equal("J1", row["JOB_GRADE_CODE"]);
            Assert.Equal("CC1", row["COST_CENTRE_CODE"]);
            Assert.Equal("HR", row["DEPARTMENT_CODE"]);
            Assert.Equal("LRX", row["COMPANYCODE"]);
            Assert.Equal("LRX", row["COMPANY_CODE"]);
            Assert.Equal("KL", row["BRANCH_CODE"]);
            Assert.Equal("P1", row["PROFESSION_CODE"]);
            Assert.Equal("B1", row["JOB_BAND_CODE"]);
            Assert.Equal("WG", row["WORKGROUP"]);
            Assert.Equal("LOC", row["LOCATION_CODE"]);
            Assert.Equal("M", row["PAY_TYPE"]);
            // E2's DEPARTMENT_CODE stays null, so the update is limited to E1.
            Assert.Equal(System.DBNull.Value, dt.Rows[1]["DEPARTMENT_CODE"]);
        }
    }
}
