/*
 * Checks AssetsDAL.LoadData_EmployeeAssetsResignation for an employee who has a termination date.
 * Of the two seeded assets, only the one with no DATE_RETURNED is expected back. It should come
 * back with its CODE description (category AST), its quantity and issue date, and its cost
 * reported as AMOUNT.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class AssetsDALTests
    {
        [Fact]
        public void ResignationListsTheAssetsNotReturnedByTheTerminationDate()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_DATE) VALUES ('E01', '2024-06-30')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('LAP', 'AST', 'Laptop  ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO ASSETS (EMP_CODE, ASSET_CODE, QUANTITY, DATE_ISSUED, COST) VALUES ('E01', 'LAP', 1, '2023-01-02', 4500)");
            StandInDatabase.Execute(dbconn, "INSERT INTO ASSETS (EMP_CODE, ASSET_CODE, QUANTITY, DATE_RETURNED, COST) VALUES ('E01', 'PHN', 1, '2024-06-01', 900)");
            Employee emp = new Employee();
            // Value holds the employee number already wrapped in single quotes.
            emp.Value = "'E01'";

            DataTable dt = new AssetsDAL().LoadData_EmployeeAssetsResignation(new Period(), new List<Employee> { emp }, new ReportUtility(), dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("E01", dt.Rows[0]["EMP_NO"]);
            // The description was seeded as 'Laptop  ' with trailing spaces and is expected back
            // trimmed.
            Assert.Equal("Laptop", dt.Rows[0]["DESCRIPTION"]);
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["QUANTITY"]));
            Assert.Equal(new DateTime(2023, 1, 2), dt.Rows[0]["DATE_ISSUED"]);
            Assert.Equal(4500m, dt.Rows[0]["AMOUNT"]);
        }
    }
}
