/*
 * Checks PHeaderDAL in two areas: PHeader rows with their PLogic, and TEMPLATE_TABLE column
 * descriptions. The header rows are loaded by run, by name and automation, and by run with
 * CUSTOMIZE_COMPANY set. The Insert helper and OpenWithLogics set up the headers. LoadbyRun
 * returns the header on the BANK logic and LoadbyRunE the one on EMPLOYEE IMPORT. With
 * CUSTOMIZE_COMPANY set, LoadbyRun reaches the template date control through the header's detail
 * and condition. The template tests show trimming, ordering and per-table updates of column text.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PHeaderDALTests
    {
        /// <summary>
        /// Inserts a header with PHRun D and PHAutomated Y under logic plid. Insert sets PHID on
        /// the returned object, so the first call gets 1 and the second 2.
        /// </summary>
        private static PHeader Insert(PHeaderDAL dal, DbConnect dbconn, string name, int plid)
        {
            PHeader pheader = new PHeader();
            pheader.PHName = name;
            pheader.PHFileName = name + ".txt";
            pheader.PHAutomated = "Y";
            pheader.PHRun = "D";
            pheader.PLogic.PLID = plid;
            dal.Insert(pheader, dbconn);
            return pheader;
        }

        private static DbConnect OpenWithLogics()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Seeds two logics, BANK then EMPLOYEE IMPORT, which the tests refer to as PLID 1 and
            // 2.
            StandInDatabase.Execute(dbconn, "INSERT INTO PLogic (PLName) VALUES ('BANK'), ('EMPLOYEE IMPORT')");
            return dbconn;
        }

        [Fact]
        public void InsertUpdateAndLoadByRunSplitsTheImportLogics()
        {
            DbConnect dbconn = OpenWithLogics();
            PHeaderDAL dal = new PHeaderDAL();
            PHeader bank = Insert(dal, dbconn, "Bank", 1);
            PHeader import = Insert(dal, dbconn, "Import", 2);
            bank.PHFileName = "bank2.txt";
            dal.Update(bank, dbconn);

            // Only Bank is expected here. Import, whose logic is EMPLOYEE IMPORT, is returned by
            // LoadbyRunE instead.
            DataTable dt = dal.LoadbyRun(bank, dbconn);

            Assert.Equal(2, import.PHID);
            Assert.Single(dt.Rows);
            Assert.Equal(1, dt.Rows[0]["PHID"]);
            Assert.Equal("Bank", dt.Rows[0]["PHName"]);
            Assert.Equal("bank2.txt", dt.Rows[0]["PHFileName"]);
            // With no CUSTOMIZE_COMPANY set and no template detail seeded, TDDATECONTROL comes
            // back as F.
            Assert.Equal("F", dt.Rows[0]["TDDATECONTROL"]);
            Assert.Equal("Import", dal.LoadbyRunE(bank, dbconn).Rows[0]["PHName"]);
            Assert.Single(dal.LoadbyNameandAutomated(import, dbconn).Rows);
            // Deleting by the import header's PLogic removes that header. Deleting bank by its
            // PHID removes the other, so Load then has no rows.
            dal.Delete(import.PLogic, dbconn);
            dal.Delete(bank, dbconn);
            Assert.Empty(dal.Load(dbconn).Rows);
        }

        [Fact]
        public void LoadbyRunForLorrevexTakesTheDateControlOfTheDetailsTemplate()
        {
            DbConnect dbconn = OpenWithLogics();
            // Condition 3 belongs to template 7, whose TDetail carries date control T. Both
            // headers get a detail on condition 3 below.
            StandInDatabase.Execute(dbconn, "INSERT INTO TCondition (TCID, THID) VALUES (3, 7)");
            StandInDatabase.Execute(dbconn, "INSERT INTO TDetail (THID, TDDATECONTROL) VALUES (7, 'T')");
            PHeaderDAL dal = new PHeaderDAL();
            PHeader bank = Insert(dal, dbconn, "Bank", 1);
            Insert(dal, dbconn, "Import", 2);
            StandInDatabase.Execute(dbconn, "INSERT INTO PDetail (PHID, TCID) VALUES (1, 3), (2, 3)");
            // With CUSTOMIZE_COMPANY set, LoadbyRun still returns only Bank. The row now carries
            // the TCID of its detail and the date control T from the template detail instead of F.
            bank.CUSTOMIZE_COMPANY = "LORREVEX";

            DataTable dt = dal.LoadbyRun(bank, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("Bank", dt.Rows[0]["PHName"]);
            Assert.Equal(3, dt.Rows[0]["TCID"]);
            Assert.Equal("T", dt.Rows[0]["TDDATECONTROL"]);
        }

        [Fact]
        public void TemplateTableColumnsInsertLoadAndDelete()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PHeaderDAL dal = new PHeaderDAL();
            // The column and description carry trailing spaces, and the load returns them trimmed
            // as EMP_NO and Employee No.
            dal.InsertTemplateTable(new TEMPLATE_TABLE { TABLE_NAME = "EMPLOYEE", TABLE_COLUMN = "EMP_NO ", COLUMN_DESC = "Employee No " }, dbconn);
            dal.InsertTemplateTable(new TEMPLATE_TABLE { TABLE_NAME = "EMPLOYEE", TABLE_COLUMN = "EMP_NAME", COLUMN_DESC = "Name" }, dbconn);

            DataTable dt = dal.LoadTemplateTableByTable("EMPLOYEE", dbconn);

            Assert.Equal(2, dt.Rows.Count);
            // Columns come back sorted by name, so EMP_NAME precedes EMP_NO regardless of insert
            // order.
            Assert.Equal("EMP_NAME", dt.Rows[0]["column_name"]);
            Assert.Equal("EMP_NO", dt.Rows[1]["column_name"]);
            Assert.Equal("Employee No", dt.Rows[1]["CODESHOW"]);
            // ID 1 is the EMP_NO row inserted first, and one row is left for EMPLOYEE afterwards.
            dal.DeleteTemplateTableByID(new TEMPLATE_TABLE { ID = "1" }, dbconn);
            Assert.Single(dal.LoadTemplateTable(new TEMPLATE_TABLE { TABLE_NAME = "EMPLOYEE" }, dbconn).Rows);
            // Deleting by table name removes every remaining EMPLOYEE row.
            dal.DeleteTemplateTableByTemplateID(new TEMPLATE_TABLE { TABLE_NAME = "EMPLOYEE" }, dbconn);
            Assert.Empty(dal.LoadTemplateTable(new TEMPLATE_TABLE { TABLE_NAME = "EMPLOYEE" }, dbconn).Rows);
        }

        [Fact]
        public void UpdateTemplateTableSavesTheDescriptionOfThatTablesColumnOnly()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PHeaderDAL dal = new PHeaderDAL();
            dal.InsertTemplateTable(new TEMPLATE_TABLE { TABLE_NAME = "EMPLOYEE", TABLE_COLUMN = "EMP_NO", COLUMN_DESC = "Employee No" }, dbconn);
            dal.InsertTemplateTable(new TEMPLATE_TABLE { TABLE_NAME = "EMP_BNK", TABLE_COLUMN = "EMP_NO", COLUMN_DESC = "Employee" }, dbconn);

            // EMP_NO exists under both EMPLOYEE and EMP_BNK. The update names EMPLOYEE, and the
            // EMP_BNK description is expected to stay unchanged.
            dal.UpdateTemplateTable(new TEMPLATE_TABLE { TABLE_NAME = "EMPLOYEE", TABLE_COLUMN = "EMP_NO", COLUMN_DESC = "Staff No" }, dbconn);

            Assert.Equal("Staff No", dal.LoadTemplateTableByTable("EMPLOYEE", dbconn).Rows[0]["CODESHOW"]);
            Assert.Equal("Employee", dal.LoadTemplateTableByTable("EMP_BNK", dbconn).Rows[0]["CODESHOW"]);
        }
    }
}
