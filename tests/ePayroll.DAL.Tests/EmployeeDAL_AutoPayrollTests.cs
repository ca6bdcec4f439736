/*
 * Checks that EmployeeDAL.InsertEmployee and UpdateEmployee, with the login country set to
 * MALAYSIA, write a single EMPLOYEE row. The update changes the name, the IC numbers and the local
 * indicator, while the fields set only at insert keep their values. The row is read back with a
 * plain SELECT.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_AutoPayrollTests
    {
        [Fact]
        public void InsertEmployeeThenUpdateEmployeeOfMalaysiaKeepTheEmployeesFields()
        {
            DbConnect dbconn = StandInDatabase.Open();
            Employee employee = new Employee();
            employee.No = "E1";
            employee.EmpName = "Ali";
            employee.Hireddate = "2024-01-02";
            employee.Nric = "IC0";
            employee.WorkType = "FT";
            employee.Progression.PROFESSION_CODE = "P1";
            employee.Progression.JOB_BAND_CODE = "B1";
            employee.Esetup0.LoginCountry = "MALAYSIA";
            employee.LocalForeigner = "L";
            EmployeeCostCentre costCentre = new EmployeeCostCentre();
            costCentre.CostCentre.Value = "CC1";
            employee.EmployeeCostCentre.Add(costCentre);
            // A cost centre and a bank entry are added to the employee before the insert; CC1 is
            // expected in COST_CENTRE_CODE.
            employee.Bank.Add(new Bank());
            EmployeeDAL dal = new EmployeeDAL();
            dal.InsertEmployee(employee, dbconn);
            employee.EmpName = "Ali bin Abu";
            employee.Nric = "IC1";
            employee.LocalForeigner = "F";
            employee.Old_IC = "A123";

            // Nric goes into NEW_IC, Old_IC into OLD_IC and LocalForeigner into LOCAL_INDICATOR.
            // WORKER_TYPE, PROFESSION_CODE, JOB_BAND_CODE and COST_CENTRE_CODE keep the values
            // written by the insert.
            dal.UpdateEmployee(employee, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM EMPLOYEE", null, dt);
            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("E1", row["EMP_NO"]);
            Assert.Equal("Ali bin Abu", row["EMP_NAME"]);
            Assert.Equal(new System.DateTime(2024, 1, 2), row["HIRED_DATE"]);
            Assert.Equal("IC1", row["NEW_IC"]);
            Assert.Equal("A123", row["OLD_IC"]);
            Assert.Equal("F", row["LOCAL_INDICATOR"]);
            Assert.Equal("FT", row["WORKER_TYPE"]);
            Assert.Equal("P1", row["PROFESSION_CODE"]);
            Assert.Equal("B1", row["JOB_BAND_CODE"]);
            Assert.Equal("CC1", row["COST_CENTRE_CODE"]);
        }
    }
}
