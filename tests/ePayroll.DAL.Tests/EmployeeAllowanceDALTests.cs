/*
 * Drives EmployeeAllowanceDAL through an insert, an update and a load of one employee allowance
 * row. EMPLOYEE, CODE and ALLOWNCE rows are seeded so the load can join in the category and
 * allowance details. The update finds the row by AutoID, and the load returns display-ready
 * columns such as the formatted category and YES for the month flag.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeAllowanceDALTests
    {
        [Fact]
        public void InsertedThenUpdatedAllowanceLoadsWithItsCodeAndCategory()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, CATEGORY_CODE) VALUES ('E1', 'EX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY, IS_XMONTH) VALUES ('EX', 'Executive', 'CAT', '1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], [DESC], IS_PRORATE, IS_FORMULA) VALUES ('TRANS', 2024, 'Transport', 'T', 'F')");
            EmployeeAllowanceDAL dal = new EmployeeAllowanceDAL();
            Employee emp = new Employee();
            emp.No = "E1";
            // The code is padded and in lower case on insert; the update below sets it to TRANS
            // before anything is read back.
            emp.Allow_code = " trans ";
            emp.Allow_desc = "Transport";
            emp.Amt = "150.50";
            emp.Total_amount = "0";
            emp.Incremental = "0";
            emp.Is_paymonthly = "T";
            emp.EffDate = new DateTime(2024, 1, 1);
            dal.InsertEmpAlw(emp, dbconn);
            // AutoID 1 is the id the insert gave the row, read back below as ALLOWANCEID. It
            // identifies the row that UpdateEmpAlw changes.
            emp.AutoID = "1";
            emp.Allow_code = "TRANS";
            emp.Amt = "200";
            emp.EndDate = new DateTime(2024, 12, 31);
            dal.UpdateEmpAlw(emp, dbconn);
            // Period.Year matches the 2024 ALLOWNCE row, the row that supplies IS_PRORATE 'T'.
            emp.Period.Year = "2024";

            DataTable dt = dal.LoadEmployeeAllowanceByEmpNo(emp, "", dbconn);

            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal(1, Convert.ToInt32(row["ALLOWANCEID"]));
            Assert.Equal("TRANS", row["ALLOW_CODE"]);
            Assert.Equal("Transport", row["ALLOWDESC"]);
            Assert.Equal("T", row["IS_PRORATE"]);
            // CATEGORY_CODE combines the CODE row's description with its code in brackets, and
            // IS_XMONTH '1' there comes back as YES.
            Assert.Equal("Executive [ EX ]", row["CATEGORY_CODE"]);
            Assert.Equal("YES", row["IS_XMONTH"]);
            Assert.Equal("END", row["CYCLE"]);
            Assert.Equal(200m, Convert.ToDecimal(row["AMT"]));
            Assert.Equal(new DateTime(2024, 1, 1), Convert.ToDateTime(row["EFFDATE"]));
            Assert.Equal(new DateTime(2024, 12, 31), Convert.ToDateTime(row["ENDDATE"]));
            Assert.Equal(DBNull.Value, row["STARTDATE"]);
            Assert.Equal(1, dal.AllowanceCodeCount(new Allowance { Code = "TRANS" }, dbconn));
        }
    }
}
