/*
 * Exercises SetupDAL on SETUP rows keyed by EMPID. One employee is added from an Employee object
 * and another from plain values. The first is changed by two different updates, checked, and then
 * deleted while the second stays.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class SetupDALTests
    {
        [Fact]
        public void InsertUpdateAndDeleteTheEmployeesSetupRow()
        {
            DbConnect dbconn = StandInDatabase.Open();
            Employee employee = new Employee();
            employee.No = "E1";
            employee.EmpName = "ALI";
            employee.LOGIN_DB = "LRX";
            employee.Email = "ali@lrx.my";
            SetupDAL dal = new SetupDAL();
            dal.InsertSetupFromEMS(employee, dbconn);
            dal.InsertSetupFromEMSDB("E2", "SITI", "LRX", "siti@lrx.my", dbconn);
            employee.EmpName = "ALI BIN ABU";
            employee.LOGIN_DB = "LRX2";
            // UpdateSetupFromDetail is expected to write the name and LOGIN_DB, and
            // UpdateSetupFromEMS the email.
            dal.UpdateSetupFromDetail(employee, dbconn);
            employee.Email = "abu@lrx.my";
            dal.UpdateSetupFromEMS(employee, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT EMPNAME, EMPCOM, SUBCOM FROM SETUP WHERE EMPID = 'E1'", dbconn.dbTrans, dt);
            Assert.Equal("ALI BIN ABU", dt.Rows[0]["EMPNAME"]);
            Assert.Equal("LRX2", dt.Rows[0]["EMPCOM"]);
            // EMPCOM took the new LOGIN_DB while SUBCOM still holds the value given at insert, so
            // the detail update does not write SUBCOM.
            Assert.Equal("LRX", dt.Rows[0]["SUBCOM"]);
            Assert.Equal("abu@lrx.my", dal.LoadEmployeeSetupEmail(employee, dbconn).Rows[0]["REPEMAIL"]);
            // IsEmployeeInSetup gives 1 while the row exists and 0 after the delete. The other
            // employee's row survives the delete.
            Assert.Equal(1, dal.IsEmployeeInSetup(employee, dbconn));

            dal.DeleteSetupFromDetail(employee, dbconn);

            Assert.Equal(0, dal.IsEmployeeInSetup(employee, dbconn));
            Assert.Equal(1, dal.IsEMSInSetupDB("E2", dbconn));
        }
    }
}
