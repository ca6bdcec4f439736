/*
 * Checks EmpMiscDAL's free fields. Default rows are inserted for two employees. The text and
 * indicator fields, the number and date fields, and the code fields of one employee are then
 * written by three separate update calls. LoadFreeFieldMiscDataMin reads that employee's values
 * back.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmpMiscDALTests
    {
        [Fact]
        public void FreeFieldsSavedForTheEmployeeLoadBackWithTheCodes()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmpMiscDAL dal = new EmpMiscDAL();
            EmployeeMisc misc = new EmployeeMisc();
            misc.Employee.No = "E1";
            misc.IsIr21 = "N";
            misc.LastUpdateDate = "2024-01-31";
            // The same object is reused for both defaults, and only the employee number changes
            // between the inserts.
            dal.InsertDefaultEmpMisc(misc, dbconn);
            misc.Employee.No = "E2";
            dal.InsertDefaultEmpMisc(misc, dbconn);
            misc.Employee.No = "E1";
            misc.CHAR1 = "Blue";
            misc.BOOLEAN2 = "Y";
            misc.NUMERIC3 = "12.5";
            misc.DATE1 = new DateTime(2024, 5, 6);
            misc.CODE4 = "C4";
            // The fields are split by kind across three update calls, and all three run before the
            // load.
            dal.UpdateFreeFieldDescAndIndicatorValueMin(misc, dbconn);
            dal.UpdateFreeFieldNumAndDateValueMin(misc, dbconn);
            dal.UpdateCodeMin(misc, dbconn);

            Employee emp = new Employee();
            emp.No = "E1";
            emp.EmpMisc.IsCodeAndDescription = true;
            DataTable dt = dal.LoadFreeFieldMiscDataMin(emp, dbconn);

            // Only E1's row comes back, although E2 also has a default row.
            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("Blue", row["CHAR1"]);
            Assert.Equal("Y", row["BOOLEAN2"]);
            Assert.Equal(12.5m, Convert.ToDecimal(row["NUMERIC3"]));
            Assert.Equal(new DateTime(2024, 5, 6), Convert.ToDateTime(row["DATE1"]));
            // DATE2 was never set, so it loads as null.
            Assert.Equal(DBNull.Value, row["DATE2"]);
            Assert.Equal("C4", row["CODE4"]);
        }
    }
}
