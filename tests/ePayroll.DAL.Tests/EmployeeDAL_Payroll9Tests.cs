/*
 * Checks that UpdateEmployeeDB rewrites personal fields from an EmployeeInserItem and changes
 * NEW_IC because IsChangeNric is true. It also checks that RFUND_CODE1 and a photograph stored
 * earlier through UpdatePhoto are left as they were.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_Payroll9Tests
    {
        [Fact]
        public void UpdateEmployeeDBChangesThePersonalDataAndTheNricOnlyWhenAsked()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, NEW_IC, RFUND_CODE1) VALUES ('E1', 'Old', 'IC0', 'R0')");
            EmployeeInserItem item = new EmployeeInserItem();
            item.EItem.EmpNo = "E1";
            item.EItem.EmpName = "New";
            // Hireddate is given as a string, yet HIRED_DATE is expected back as a DateTime for 2
            // January 2024.
            item.EItem.Hireddate = "2024-01-02";
            item.EItem.Spoken3 = "EN";
            item.EItem.MAIDEN_NAME = "Abu";
            item.EItem.Nric = "IC1";
            item.FundAccNo = "F1";
            item.EPass = "S1";
            // RfundCode1 is set to R1, but the test expects the seeded R0 to remain after the
            // update.
            item.RfundCode1 = "R1";
            item.IsChangeNric = true;
            EmployeeDAL dal = new EmployeeDAL();
            // The photo is written before the update so that the last assertion can show
            // UpdateEmployeeDB does not overwrite PHOTOGRAPH.
            dal.UpdatePhoto("E1", new byte[] { 1, 2 }, dbconn);

            dal.UpdateEmployeeDB(item, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM EMPLOYEE", null, dt);
            DataRow row = dt.Rows[0];
            Assert.Equal("New", row["EMP_NAME"]);
            Assert.Equal(new System.DateTime(2024, 1, 2), row["HIRED_DATE"]);
            Assert.Equal("EN", row["SPOKEN_3"]);
            Assert.Equal("Abu", row["MAIDEN_NAME"]);
            Assert.Equal("IC1", row["NEW_IC"]);
            Assert.Equal("F1", row["FUND_AC_NO"]);
            Assert.Equal("S1", row["E_PASS"]);
            Assert.Equal("R0", row["RFUND_CODE1"]);
            Assert.Equal(new byte[] { 1, 2 }, row["PHOTOGRAPH"]);
        }
    }
}
