/*
 * Checks several EmployeeDAL members on the EMPLOYEE table: the transfer update with the search by
 * employment type and department, storing a photo, the list of employees who have an IRAS form,
 * the blank fund levy check and the emergency contact read. Each test seeds only the rows it
 * needs. It reads back either through the method under test or through a plain SELECT.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_DALTests
    {
        [Fact]
        public void UpdateTransferLORREVEXMovesTheEmployeeIntoTheDepartmentItIsThenFoundIn()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, DEPARTMENT_CODE, EMP_TYPE) VALUES ('E1', 'Ali', 'HR', 'P')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, DEPARTMENT_CODE, EMP_TYPE, PAY_GROUP) VALUES ('E2', 'Bala', 'HR', 'P', 'G1')");
            ReDesignationAndPromo transfer = new ReDesignationAndPromo();
            transfer.EMP_NO = "E2";
            transfer.DEP = "IT";
            transfer.EMP_TYPE = "C";
            transfer.CST = "CC1";
            transfer.DIV = "D1";
            transfer.OCU = "ENG";
            transfer.SEC = "S1";
            transfer.PayType = "M";
            transfer.IsSemiMonth = "N";
            transfer.MidMonthPercent = "0";
            transfer.MODIFY_DATE = "2024-03-01";
            EmployeeDAL dal = new EmployeeDAL();

            // Moves E2 to department IT and employment type C, and writes its cost centre,
            // division, occupation, section and pay type; PAY_GROUP keeps its seeded G1.
            dal.UpdateTransferLORREVEX(transfer, dbconn);
            // UpdatePhoto stores the bytes in PHOTOGRAPH, and they are read back unchanged below.
            dal.UpdatePhoto("E2", new byte[] { 1, 2, 3 }, dbconn);

            EmployeeSearchParam search = new EmployeeSearchParam();
            search.Year = "2024";
            search.StartDate = "2024-01-01";
            search.EndDate = "2024-12-31";
            FilterBy filter = new FilterBy();
            filter.Department = "IT";
            filter.EmploymentType = "C";
            // E1 stays in HR with type P, so the IT and C filters return E2 alone within the 2024
            // search dates.
            DataTable dt = dal.GetEmpNoByEmploymentTypeAndDepartment(search, filter, dbconn);
            Assert.Single(dt.Rows);
            Assert.Equal("E2", dt.Rows[0]["EMP_NO"]);
            // EMP_NAME is returned as the name followed by the employee number in brackets, padded
            // before the closing bracket.
            Assert.Equal("Bala [E2 ]", dt.Rows[0]["EMP_NAME"]);
            DataTable row = new DataTable();
            dbconn.FillTable("SELECT * FROM EMPLOYEE WHERE EMP_NO = 'E2'", null, row);
            Assert.Equal("CC1", row.Rows[0]["COST_CENTRE_CODE"]);
            Assert.Equal("D1", row.Rows[0]["DIVISION_CODE"]);
            Assert.Equal("ENG", row.Rows[0]["OCCUPATION_CODE"]);
            Assert.Equal("S1", row.Rows[0]["SECTION_CODE"]);
            Assert.Equal("M", row.Rows[0]["PAY_TYPE"]);
            Assert.Equal("G1", row.Rows[0]["PAY_GROUP"]);
            Assert.Equal(new byte[] { 1, 2, 3 }, row.Rows[0]["PHOTOGRAPH"]);
        }

        [Fact]
        public void LoadEmpNoAndNameForEmailIrasWithNoCompanyOrGroupListsThoseWithTheForm()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E1', 'Ali', 'ACME')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E2', 'Bee', 'ACME')");
            StandInDatabase.Execute(dbconn, "INSERT INTO E_IRAS (EMPNO, [YEAR], [TYPE]) VALUES ('E1', 2024, '1')");
            Period period = new Period { FirstDateOfYear = "2024-01-01", Year = "2024" };

            // The empty categories and company apply no filter; E2 has no E_IRAS row for 2024 and
            // is left out.
            DataTable dt = new EmployeeDAL().LoadEmpNoAndNameForEmailIras("1", new Category(), new Category(), new Company(), period, new Query(), dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("E1", dt.Rows[0]["CODE"]);
            // An E_IRAS row of TYPE '1' is reported as IR8A.
            Assert.Equal("IR8A", dt.Rows[0]["IRAS"]);
        }

        [Fact]
        public void GetEmployeeFundLevyBlankCountsTheEmployeeWithoutAFundLevy()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, FUND_LEVY) VALUES ('E1', ''), ('E2', 'CDAC')");
            EmployeeDAL dal = new EmployeeDAL();

            // Returns 1 for an employee whose FUND_LEVY is empty and 0 for one that has a value.
            Assert.Equal(1, dal.GetEmployeeFundLevyBlank("E1", dbconn));
            Assert.Equal(0, dal.GetEmployeeFundLevyBlank("E2", dbconn));
        }

        [Fact]
        public void GetEmployeeAddressByEmpNoGivesTheEmergencyContactsIdBesideTheSecondContact()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMERGENCY_CONTACT2, EMG_ID) VALUES ('E1', 'SITI', '800101-01-5555')");

            // The address query returns EMG_ID alongside EMERGENCY_CONTACT2.
            DataRow row = new EmployeeDAL().GetEmployeeAddressByEmpNo("E1", dbconn).Rows[0];

            Assert.Equal("800101-01-5555", row["EMG_ID"]);
            Assert.Equal("SITI", row["EMERGENCY_CONTACT2"]);
        }
    }
}
