/*
 * Seeds two employees with their 202401 department and company, code and company names that have
 * trailing spaces, and four AL leave transactions. It then checks LeaveTrxDAL's leave totals
 * grouped by department or by company, one employee's list of leave days, and the per-month NSP
 * day counts from Get_Leave_Day_by_Year. In every expected amount, hours are turned into days at
 * eight hours a day.
 */
using System;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class LeaveTrxDALTests
    {
        /// <summary>
        /// E1 has two approved AL entries (1 day 4 hours, and 2 days) and one unapproved 5-day
        /// entry; E2 has 3 approved days. Only E1's department IT has a CODE description.
        /// </summary>
        private static DbConnect OpenWithLeave()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E2')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, DEPARTMENT, COMPANY) VALUES ('E1', '202401', 'IT', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, DEPARTMENT, COMPANY) VALUES ('E2', '202401', 'HR', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('IT', 'DEP', 'Information tech ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode, CompanyName) VALUES ('LRX', 'Lorrerex ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO LEAV_TRX (EMPCODE, PERIOD, [DATE], LEAVE_CODE, APPROVED, CYCLE, [DAY], [HOUR], C_L_TYPE) VALUES ('E1', '202401', '2024-01-10', 'AL', 'Y', '1', 1, 4, 'F')");
            StandInDatabase.Execute(dbconn, "INSERT INTO LEAV_TRX (EMPCODE, PERIOD, [DATE], LEAVE_CODE, APPROVED, CYCLE, [DAY], [HOUR], C_L_TYPE) VALUES ('E1', '202401', '2024-01-11', 'AL', 'Y', '1', 2, 0, 'F')");
            StandInDatabase.Execute(dbconn, "INSERT INTO LEAV_TRX (EMPCODE, PERIOD, [DATE], LEAVE_CODE, APPROVED, CYCLE, [DAY], [HOUR]) VALUES ('E1', '202401', '2024-01-12', 'AL', 'N', '1', 5, 0)");
            StandInDatabase.Execute(dbconn, "INSERT INTO LEAV_TRX (EMPCODE, PERIOD, [DATE], LEAVE_CODE, APPROVED, CYCLE, [DAY], [HOUR]) VALUES ('E2', '202401', '2024-01-15', 'AL', 'Y', '1', 3, 0)");
            return dbconn;
        }

        /// <summary>
        /// Groups by department (SearchType DEP) over the comma-separated codes in departments, for
        /// cycle 1, leave code AL and January 2024.
        /// </summary>
        private static GraphicGroup Group(string departments)
        {
            GraphicGroup group = new GraphicGroup();
            group.GroupBy.SearchType = "DEP";
            group.GroupBy.SearchParam = departments;
            group.Cycles = "1";
            group.ReportType = "AL";
            group.PeriodFrom.StartDate = new DateTime(2024, 1, 1);
            group.PeriodTo.EndDate = new DateTime(2024, 1, 31);
            return group;
        }

        [Fact]
        public void SumsApprovedLeaveDaysByDepartmentAndByCompany()
        {
            DbConnect dbconn = OpenWithLeave();
            LeaveTrxDAL dal = new LeaveTrxDAL();
            Query query = new Query();
            query.UQuery = "";
            query.XQuery = "";

            // Only IT is asked for: 1 + 4/8 + 2 = 3.5 days, with the unapproved 5 days left out,
            // and the description comes back trimmed.
            DataTable byDept = dal.LoadCodeDescriptionandSumLeavebyGraphicGroupandUXQuery(query, Group("IT"), dbconn);
            Assert.Single(byDept.Rows);
            Assert.Equal("Information tech", byDept.Rows[0]["ITEM"]);
            Assert.Equal(3.5m, Convert.ToDecimal(byDept.Rows[0]["AMT"]));

            // IT and HR both belong to LRX, so one company row totals 3.5 + 3 = 6.5, with the
            // company name trimmed.
            DataTable byCompany = dal.LoadCompanyNameandSumLeavebyGraphicGroupandUXQuery(query, Group("IT,HR"), dbconn);
            Assert.Single(byCompany.Rows);
            Assert.Equal("Lorrerex", byCompany.Rows[0]["ITEM"]);
            Assert.Equal(6.5m, Convert.ToDecimal(byCompany.Rows[0]["AMT"]));
        }

        [Fact]
        public void GetLeaveDayListsTheEmployeesApprovedLeaveOfTheCodeInThePeriod()
        {
            DbConnect dbconn = OpenWithLeave();
            Period period = new Period();
            period.Value = "202401";
            Employee employee = new Employee();
            employee.No = "E1";
            ReportUtility util = new ReportUtility();
            // The code carries a trailing space yet still matches the stored AL rows.
            util.cNSPCode = "AL ";

            DataTable dt = new LeaveTrxDAL().Get_Leave_Day(period, employee, util, dbconn);

            // Only E1's two approved entries come back, the 10 January entry first, with its day
            // and hour kept in separate columns.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("F", dt.Rows[0]["C_L_TYPE"]);
            Assert.Equal(1m, Convert.ToDecimal(dt.Rows[0]["DAY"]));
            Assert.Equal(4m, Convert.ToDecimal(dt.Rows[0]["HOUR"]));
        }

        [Fact]
        public void LeaveDayByYearSumsTheApprovedNSPLeaveOfTheLoginAndLastPeriodsByTheMonthOfItsDate()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Rows 4 to 7 each stay out of the result: December 2023 is in neither period, row 5
            // is unapproved, row 6 is AL and row 7 belongs to E2.
            StandInDatabase.Execute(dbconn, "INSERT INTO LEAV_TRX (ID, EMPCODE, [DATE], LEAVE_CODE, APPROVED, [DAY], [HOUR]) VALUES "
                + "(1, 'E1', '2024-02-05', 'NSP', 'Y', 1, 0), (2, 'E1', '2024-02-06', 'NSP', 'Y', 0.5, NULL), (3, 'E1', '2024-01-20', 'NSP', 'Y', 1, 2), "
                + "(4, 'E1', '2023-12-28', 'NSP', 'Y', 1, 0), (5, 'E1', '2024-02-07', 'NSP', 'N', 1, 0), (6, 'E1', '2024-02-08', 'AL', 'Y', 1, 0), (7, 'E2', '2024-02-05', 'NSP', 'Y', 1, 0)");
            nsp leave = new nsp();
            leave.EmpNo = "E1";
            leave.LoginPeriod = "202402";
            leave.LastPeriod = "202401";

            // TPERIOD comes from the month of DATE, since no PERIOD is stored, and each
            // transaction gives its own row, so 5 and 6 February both show 202402. DAY_COUNT is
            // DAY plus HOUR/8: row 3 gives 1 + 2/8 = 1.25, and a NULL HOUR counts as 0, which
            // leaves 0.5.
            DataTable dt = new LeaveTrxDAL().Get_Leave_Day_by_Year(leave, dbconn);

            Assert.Equal(new[] { "202402", "202402", "202401" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["TPERIOD"]));
            Assert.Equal(new[] { 1m, 0.5m, 1.25m }, dt.Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r["DAY_COUNT"])));
        }
    }
}
