/*
 * Holds two EmployeeDAL checks, each on its own database from StandInDatabase seeded with only the
 * rows it needs. The first writes Indonesian statutory fields from an Employee and reads them back
 * through LoadStatutoryIndonesia under their column names. The second runs LoadManPowerReport with
 * no grouping over a single employee and expects one department row with its worked hours.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_EvleRexTests
    {
        [Fact]
        public void UpdateStatutoryIndonesiaIsReadBackByLoadStatutoryIndonesia()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Only the key exists before the update, so every value read back has to come from
            // UpdateStatutoryIndonesia.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            Employee employee = new Employee();
            employee.No = "E1";
            employee.Fund_acc_no = "F1";
            employee.Dependent_child = "2";
            employee.Income_tax_ac_no = "NPWP1";
            employee.Jamsos_ee = "Y";
            employee.Jamsos_er = "N";
            employee.Jamsos_it = "Y";
            // The test expects LocalForeigner back in the NK_NO column.
            employee.LocalForeigner = "L";
            employee.Tax_status = "K2";
            employee.Job_title_tax = "MGR";
            // Expatriate, JpEmployee and JpEmployer are expected back as IS_EXPATRIATE, JP_EE and
            // JP_ER.
            employee.Expatriate = "N";
            employee.Jkn_ee = "Y";
            employee.Jkn_er = "Y";
            employee.JpEmployee = "N";
            employee.JpEmployer = "Y";
            EmployeeDAL dal = new EmployeeDAL();

            dal.UpdateStatutoryIndonesia(employee, dbconn);

            // LoadStatutoryIndonesia returns a table, and only its first row is checked.
            DataRow row = dal.LoadStatutoryIndonesia(employee, dbconn).Rows[0];
            Assert.Equal("F1", row["FUND_AC_NO"]);
            Assert.Equal("2", row["DEPENDENT_CHILD"]);
            Assert.Equal("NPWP1", row["INCOME_TAX_AC_NO"]);
            Assert.Equal("Y", row["JAMSOS_EE"]);
            Assert.Equal("N", row["JAMSOS_ER"]);
            Assert.Equal("Y", row["JAMSOS_IT"]);
            Assert.Equal("L", row["NK_NO"]);
            Assert.Equal("K2", row["TAX_STATUS"]);
            Assert.Equal("MGR", row["JOB_TITLE_TAX"]);
            Assert.Equal("N", row["IS_EXPATRIATE"]);
            Assert.Equal("Y", row["JKN_EE"]);
            Assert.Equal("Y", row["JKN_ER"]);
            Assert.Equal("N", row["JP_EE"]);
            Assert.Equal("Y", row["JP_ER"]);
        }

        [Fact]
        public void LoadManPowerReportWithoutGroupingGivesTheWorkedHoursByDepartment()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, PAY_TYPE, PAY_GROUP) VALUES ('E1', 'Ali', 'M', 'G1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, DEPARTMENT) VALUES ('E1', '202403', 'HR')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('HR', 'DEP', 'Human Resource')");
            StandInDatabase.Execute(dbconn, "INSERT INTO PayGroupMaster (PAYGROUP, [YEAR], WorkingHours) VALUES ('G1', 2024, 8)");
            // FREQUENCY 20 on the BASIC pay code, with the pay group's 8 working hours for 2024,
            // gives 20 × 8 = 160, the hours asserted below for both Earn_H and TOTALL_H.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, FREQUENCY, AMT_EE) VALUES ('E1', '202403', 'BASIC', 20, 3000)");
            Period period = new Period();
            period.Value = "202403";
            period.Year = "2024";
            ReportUtility reportUtil = new ReportUtility();
            // Both group keys are empty, which is the ungrouped case this test covers; rows are
            // expected per department.
            reportUtil.GroupBy1 = "";
            reportUtil.GroupBy2 = "";
            reportUtil.startDate = new System.DateTime(2024, 3, 1);
            reportUtil.endDate = new System.DateTime(2024, 3, 31);

            DataTable dt = new EmployeeDAL().LoadManPowerReport(period, reportUtil, new Profile(), new Query(), dbconn);

            // ErrMsg is checked first so that a failed query shows up as an error, not as a
            // missing row.
            Assert.Equal(string.Empty, dbconn.ErrMsg);
            Assert.Single(dt.Rows);
            // The department is labelled with its CODE description, as HR (Human Resource).
            Assert.Equal("HR (Human Resource)", dt.Rows[0]["department"]);
            Assert.Equal(160m, System.Convert.ToDecimal(dt.Rows[0]["Earn_H"]));
            Assert.Equal(160m, System.Convert.ToDecimal(dt.Rows[0]["TOTALL_H"]));
        }
    }
}
