/*
 * Checks LoadData_EmployeeBenefitResignation for one terminated employee. Of two benefit rows,
 * only the car returned after the 30 June 2024 termination date is listed, with its code
 * description trimmed. The employee list carries the quoted value 'E01', and an empty Period and a
 * new ReportUtility are passed alongside it.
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
    public class BenefitDALTests
    {
        [Fact]
        public void ResignationListsTheBenefitsNotReturnedByTheTerminationDate()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_DATE) VALUES ('E01', '2024-06-30')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('CAR', 'BFF', 'Company car  ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BENEFIT (EMP_CODE, BENEFIT_CODE, QUANTITY, ISSUED_DATE, RETURN_DATE, AMOUNT) VALUES ('E01', 'CAR', 1, '2022-05-01', '2024-07-15', 80000)");
            // The phone was returned on 2024-06-01, before the termination date, and has no CODE
            // row; it is expected to drop out of the result.
            StandInDatabase.Execute(dbconn, "INSERT INTO BENEFIT (EMP_CODE, BENEFIT_CODE, QUANTITY, RETURN_DATE, AMOUNT) VALUES ('E01', 'PHN', 1, '2024-06-01', 900)");
            Employee emp = new Employee();
            // The value carries its own single quotes, unlike EMP_NO in the inserted row.
            emp.Value = "'E01'";

            DataTable dt = new BenefitDAL().LoadData_EmployeeBenefitResignation(new Period(), new List<Employee> { emp }, new ReportUtility(), dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("E01", dt.Rows[0]["EMP_NO"]);
            // The code description was stored as 'Company car  ' with trailing spaces; the
            // expected value has none.
            Assert.Equal("Company car", dt.Rows[0]["DESCRIPTION"]);
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["QUANTITY"]));
            Assert.Equal(new DateTime(2024, 7, 15), dt.Rows[0]["RETURN_DATE"]);
            Assert.Equal(80000m, dt.Rows[0]["AMOUNT"]);
        }
    }
}
