/*
 * Checks two EmployeeDAL methods. One writes a set of payroll and contact fields onto one EMPLOYEE
 * row by employee number, and the E_PASS value can then be read back through
 * LoadEmpNoNameAndEPass. The other reads E_IRAS forms for a year, filtered by a pre-quoted
 * employee list and a type list, and labels each form type.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_AtCloudTests
    {
        [Fact]
        public void UpdateEmployeeForOtheFieldsByEmpNoLorrevexSetsTheFieldsOfThatEmployeeOnly()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E1', 'Ali')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E2', 'Bala')");
            Employee employee = new Employee();
            employee.No = "E1";
            employee.Employer_cpf_ref = "200012345A";
            employee.PayType.Code = "M";
            employee.Is_semi_month = "Y";
            employee.MidMonthPercent = "40";
            employee.Progression.WorkGroup = "WG1";
            employee.EPass = "S1234567";
            employee.BatchNo = "B1";
            employee.Address.Email = "ali@example.com";
            EmployeeDAL dal = new EmployeeDAL();

            // The update maps Employer_cpf_ref, PayType.Code, Is_semi_month, MidMonthPercent,
            // Progression.WorkGroup, EPass, BatchNo and Address.Email onto the EMPLOYEE columns
            // checked below. It chooses the row by employee.No.
            dal.UpdateEmployeeForOtheFieldsByEmpNoLorrevex(employee, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM EMPLOYEE ORDER BY EMP_NO", null, dt);
            DataRow row = dt.Rows[0];
            Assert.Equal("200012345A", row["EMPLOYER_CPF_REF"]);
            Assert.Equal("M", row["PAY_TYPE"]);
            Assert.Equal("Y", row["IS_SEMI_MTH"]);
            Assert.Equal(40m, System.Convert.ToDecimal(row["MID_MTH_PERCENT"]));
            Assert.Equal("WG1", row["WORKGROUP"]);
            Assert.Equal("S1234567", row["E_PASS"]);
            Assert.Equal("B1", row["BATCH_NO"]);
            Assert.Equal("ali@example.com", row["EMAIL_AC_NO"]);
            // E2 must be left untouched, so its E_PASS stays NULL.
            Assert.Equal(System.DBNull.Value, dt.Rows[1]["E_PASS"]);
            DataTable passes = dal.LoadEmpNoNameAndEPass(new Query(), dbconn);
            Assert.Equal("S1234567", passes.Select("EMP_NO = 'E1'")[0]["E_PASS"]);
        }

        [Fact]
        public void GetEIrasByYearReadsTheFormsOfAPreQuotedEmployeeListHoldingAnApostrophe()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E1', 'Ali'), ('O''NEIL', 'Neil'), ('E3', 'Chan')");
            StandInDatabase.Execute(dbconn, "INSERT INTO E_IRAS (EMPNO, [YEAR], [TYPE], REPORT) VALUES ('E1', 2024, '1', 0x01), ('O''NEIL', 2024, '2', 0x02), ('O''NEIL', 2024, '3', 0x03), ('E3', 2024, '1', 0x04)");
            // EMPNO arrives fully quoted with O'NEIL's apostrophe not doubled. TYPE lacks its
            // outer quotes, so the DAL supplies them. Types 1 and 2 match, which drops O'NEIL's
            // type 3 form, and E3 is outside the list: two rows in all.
            EIrasItems items = new EIrasItems { EMPNO = "'E1','O'NEIL'", TYPE = "1','2" };
            items.Period.Year = "2024";

            DataTable dt = new EmployeeDAL().GetEIrasByYear(items, dbconn);

            Assert.Equal(2, dt.Rows.Count);
            // The IRAS column names the form by type: type 2 must read IR8S and type 1 IR8A.
            Assert.Equal("IR8S", dt.Select("EMP_NO = 'O''NEIL'")[0]["IRAS"]);
            Assert.Equal("IR8A", dt.Select("EMP_NO = 'E1'")[0]["IRAS"]);
        }
    }
}
