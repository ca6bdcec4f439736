/*
 * Checks TranningDAL.LoadData_EmployeeTranningResignation, which lists training bonds of the
 * chosen employees who have a termination date. For company "SAMHSACSHR" the rows come from
 * LRN_TRANS and LRN_TRANS_BOND. For any other company they come from TRAINING, with descriptions
 * from CODE category 'ED'. Each test passes an empty Period and chooses employees through
 * Employee.Value.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class TranningDALTests
    {
        /// <summary>
        /// Wraps one employee whose Value holds the employee number already in quotes, such as
        /// "'E1'", in a list.
        /// </summary>
        private static List<Employee> Employees(string value)
        {
            Employee employee = new Employee();
            employee.Value = value;
            return new List<Employee> { employee };
        }

        [Fact]
        public void ListsTheTrainingsWhoseBondOutlastsTheResignation()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_DATE) VALUES ('E1', '2024-06-30')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_DATE) VALUES ('E2', '2024-06-30')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, [DESC]) VALUES ('ED', 'MBA', 'Master of Business ')");
            // E1's MBA bond ends on 2026-12-31, after the 2024-06-30 termination, so it is listed;
            // the OLD course ended in 2020 and has no bond, so it is not.
            StandInDatabase.Execute(dbconn, "INSERT INTO TRAINING (EMP_CODE, COURSE_CODE, END_DATE, BOND_STARTDATE, BOND_ENDDATE, SPONSER) VALUES ('E1', 'MBA', '2025-01-31', '2024-01-01', '2026-12-31', 20000)");
            StandInDatabase.Execute(dbconn, "INSERT INTO TRAINING (EMP_CODE, COURSE_CODE, END_DATE) VALUES ('E1', 'OLD', '2020-01-31')");
            // E2 is terminated too but not in the list passed below, so this training is left out.
            StandInDatabase.Execute(dbconn, "INSERT INTO TRAINING (EMP_CODE, COURSE_CODE) VALUES ('E2', 'MBA')");
            ReportUtility util = new ReportUtility();
            util.Company = "LRX";

            DataTable dt = new TranningDAL().LoadData_EmployeeTranningResignation(new Period(), Employees("'E1'"), util, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            Assert.Equal("MBA", dt.Rows[0]["COURSE_CODE"]);
            // The stored 'Master of Business ' comes back trimmed.
            Assert.Equal("Master of Business", dt.Rows[0]["DESCRIPTION"]);
            Assert.Equal(new System.DateTime(2024, 1, 1), System.Convert.ToDateTime(dt.Rows[0]["BOND_STARTDATE"]));
            Assert.Equal(new System.DateTime(2026, 12, 31), System.Convert.ToDateTime(dt.Rows[0]["BOND_ENDDATE"]));
            Assert.Equal(20000m, System.Convert.ToDecimal(dt.Rows[0]["SPONSER"]));
        }

        [Fact]
        public void ForSAMHSACSHRTheBondsComeFromTheLearningTablesOfThoseWhoLeft()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_DATE) VALUES ('E1', '2024-06-30')");
            StandInDatabase.Execute(dbconn, "INSERT INTO LRN_TRANS (EMP_NO, COURSE_CODE, COURSE_FEE) VALUES ('E1', 'MBA', 15000)");
            // E2 has no termination date and is not listed, so the CPA course is left out.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E2')");
            StandInDatabase.Execute(dbconn, "INSERT INTO LRN_TRANS (EMP_NO, COURSE_CODE, COURSE_FEE) VALUES ('E2', 'CPA', 9000)");
            // Bond ID 1 is expected to belong to E1's MBA entry, which supplies BOND_ENDDATE
            // 2025-12-31, while COURSE_FEE supplies SPONSER.
            StandInDatabase.Execute(dbconn, "INSERT INTO LRN_TRANS_BOND (ID, START_DATE, END_DATE) VALUES (1, '2024-01-01', '2025-12-31')");
            ReportUtility util = new ReportUtility();
            util.Company = "SAMHSACSHR";

            DataTable dt = new TranningDAL().LoadData_EmployeeTranningResignation(new Period(), Employees("'E1'"), util, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            // On this path DESCRIPTION holds the course code itself, "MBA".
            Assert.Equal("MBA", dt.Rows[0]["DESCRIPTION"]);
            Assert.Equal(new System.DateTime(2025, 12, 31), System.Convert.ToDateTime(dt.Rows[0]["BOND_ENDDATE"]));
            Assert.Equal(15000m, System.Convert.ToDecimal(dt.Rows[0]["SPONSER"]));
        }

        [Fact]
        public void ForSAMHSACSHROnlyTheListedEmployeesBondsAreGiven()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_DATE) VALUES ('E1', '2024-06-30')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, TERMINATION_DATE) VALUES ('E2', '2024-06-30')");
            // No LRN_TRANS_BOND rows exist in this test, and a row is still returned for the
            // chosen employee.
            StandInDatabase.Execute(dbconn, "INSERT INTO LRN_TRANS (EMP_NO, COURSE_CODE) VALUES ('E1', 'MBA')");
            StandInDatabase.Execute(dbconn, "INSERT INTO LRN_TRANS (EMP_NO, COURSE_CODE) VALUES ('E2', 'CPA')");
            ReportUtility util = new ReportUtility();
            util.Company = "SAMHSACSHR";

            // Both employees are terminated, but only E2 is listed, so only the CPA course comes
            // back.
            DataTable dt = new TranningDAL().LoadData_EmployeeTranningResignation(new Period(), Employees("'E2'"), util, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("CPA", dt.Rows[0]["DESCRIPTION"]);
        }
    }
}
