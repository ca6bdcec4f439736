/*
 * Checks PromptDAL in two ways. First, that updating one user's prompt profile item leaves another
 * user's row with the same type and code untouched. Second, that the auto-prompt queries list
 * active employees whose chosen date field falls in a range, with the date formatted as dd/MM/yyyy
 * text.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PromptDALTests
    {
        [Fact]
        public void UpdatePromptProfileItemOfAServiceItemThenLoadbyTypeandCodeandUserID()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO Prompt (RPTTYPE, REPCODE, USERID, TABLENAME, ENABLED) VALUES ('SVS', 'CONF', 'admin', 'EMPLOYEE', '0')");
            // The two rows differ only in user, so the later read for the other user shows that
            // the update is also matched on user id.
            StandInDatabase.Execute(dbconn, "INSERT INTO Prompt (RPTTYPE, REPCODE, USERID, TABLENAME, ENABLED) VALUES ('SVS', 'CONF', 'other', 'EMPLOYEE', '0')");
            PromptDAL dal = new PromptDAL();
            Prompt prompt = new Prompt();
            prompt.Type = "SVS";
            prompt.Code = "CONF";
            prompt.User.UserID = "admin";
            prompt.Enabled = "1";
            prompt.PrdMonth = "3";
            prompt.Options = "1";
            prompt.MonthValue = "6";
            prompt.RptDescr = "Confirmation due";
            prompt.FieldName = "CONFIRM_ON_DATE";

            Assert.True(dal.UpdatePromptProfileItem(prompt, dbconn));
            DataTable dt = dal.LoadbyTypeandCodeandUserID(prompt, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("1", dt.Rows[0]["ENABLED"]);
            // Month fields are given as text and are expected back as values that convert to these
            // integers.
            Assert.Equal(3, Convert.ToInt32(dt.Rows[0]["PRDMTH"]));
            Assert.Equal(6, Convert.ToInt32(dt.Rows[0]["MONTHVALUE"]));
            Assert.Equal("Confirmation due", dt.Rows[0]["REPDESC"]);
            Assert.Equal("CONFIRM_ON_DATE", dt.Rows[0]["FIELDNAME"]);
            prompt.User.UserID = "other";
            Assert.Equal("0", dal.LoadbyTypeandCodeandUserID(prompt, dbconn).Rows[0]["ENABLED"]);
        }

        [Fact]
        public void GetAutoPrompt_OTH_ByEmployeeListsActiveEmployeesWithTheDateInRange()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, DEPARTMENT_CODE, CONFIRM_ON_DATE, TERMINATION_STATUS) VALUES ('E01', 'ALI', 'HR', '2024-03-15', 'AC')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, CONFIRM_ON_DATE, TERMINATION_STATUS) VALUES ('E02', 'BOB', '2024-05-15', 'AC')");
            // Of the three employees, one has a date in the range, one has a date outside it, and
            // one is terminated (status TM). Only the first is listed.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, CONFIRM_ON_DATE, TERMINATION_STATUS, TERMINATION_DATE) VALUES ('E03', 'CHE', '2024-03-20', 'TM', '2024-03-01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, [DESC]) VALUES ('DEP', 'HR', 'Human Resource ')");
            Company company = new Company();
            company.Code = "ALL";

            DataTable dt = new PromptDAL().GetAutoPrompt_OTH_ByEmployee(company, "CONFIRM_ON_DATE", "EMPLOYEE", "2024-03-01", "2024-03-31", "", new Query(), dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("E01", dt.Rows[0]["EMP_NO"]);
            // DEPARTMENT_CODE is replaced by the CODE table's DEP description, with its trailing
            // space trimmed.
            Assert.Equal("Human Resource", dt.Rows[0]["DEPARTMENT_CODE"]);
            Assert.Equal("15/03/2024", dt.Rows[0]["CONFIRM_ON_DATE"]);
        }

        [Fact]
        public void AutoPromptsOverEmpProsTakeTheEmployeesOfTheCompany()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Company codes are crossed between the tables: E1 is LRX in EMPLOYEE but OTH in
            // EMP_PROS, and E2 is the reverse. Both queries return only E1, so the company filter
            // follows EMPLOYEE.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, TERMINATION_STATUS) VALUES ('E1', 'ALI', 'LRX', 'AC'), ('E2', 'BOB', 'OTH', 'AC')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PROS (EMP_NO, COMPANYCODE, PROGRESSION_DATE) VALUES ('E1', 'OTH', '2024-03-10'), ('E2', 'LRX', '2024-03-12')");
            Company company = new Company { Code = "LRX" };
            PromptDAL dal = new PromptDAL();

            DataTable oth = dal.GetAutoPrompt_OTH_By_EMPLOYMT_EMP_PROS(company, "PROGRESSION_DATE", "EMP_PROS", "2024-03-01", "2024-03-31", new Query(), dbconn);
            DataTable free = dal.GetAutoPrompt_Free(company, "PROGRESSION_DATE", "", "EMP_PROS", "2024-03-01", "2024-03-31", new Query(), dbconn);

            Assert.Single(oth.Rows);
            Assert.Equal("E1", oth.Rows[0]["EMP_NO"]);
            Assert.Equal("10/03/2024", oth.Rows[0]["PROGRESSION_DATE"]);
            Assert.Single(free.Rows);
            Assert.Equal("E1", free.Rows[0]["EMP_NO"]);
        }
    }
}
