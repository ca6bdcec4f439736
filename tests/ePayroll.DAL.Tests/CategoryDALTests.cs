/*
 * Checks three CategoryDAL operations: renaming a category's description, listing the active
 * categories and reading a category's group and completion codes. Two ORG categories are seeded,
 * DEP active with T and SEC inactive with F, and some of their values carry trailing spaces.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CategoryDALTests
    {
        [Fact]
        public void UpdateThenLoadActiveCategoriesAndTheirCodes()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO CATEGORYTABLE (CODE, CODEDESC, ISACTIVE, GROUPCODE, CODE_COMPLETE1, CODE_COMPLETE2) VALUES ('DEP', 'Dept', 'T', 'ORG  ', 'DEPARTMENT_CODE ', 'DEPT_DESC')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CATEGORYTABLE (CODE, CODEDESC, ISACTIVE, GROUPCODE, CODE_COMPLETE1, CODE_COMPLETE2) VALUES ('SEC', 'Section', 'F', 'ORG', 'SECTION_CODE', 'SEC_DESC')");
            CategoryDAL dal = new CategoryDAL();

            // The new description is the first argument and the code the second; its trailing
            // spaces are expected to be gone when it is read back.
            dal.update("Department  ", "DEP", dbconn);

            Assert.Equal("Department", dal.LoadDescriptionByCode("DEP", dbconn).Rows[0]["CODEDESC"]);
            // Only ISACTIVE 'T' counts as active, so SEC is left out.
            DataTable active = dal.LoadCategory(dbconn);
            Assert.Single(active.Rows);
            Assert.Equal("DEP", active.Rows[0]["CODE"]);
            DataRow codes = dal.LoadGroupCodeCodeComplete1AndCodeComplete2ByCode(new Category { Code = "DEP" }, dbconn).Rows[0];
            // GROUPCODE and CODE_COMPLETE1 were stored with trailing spaces and are expected back
            // trimmed.
            Assert.Equal("ORG", codes["GROUPCODE"]);
            Assert.Equal("DEPARTMENT_CODE", codes["CODE_COMPLETE1"]);
            Assert.Equal("DEPT_DESC", codes["CODE_COMPLETE2"]);
        }
    }
}
