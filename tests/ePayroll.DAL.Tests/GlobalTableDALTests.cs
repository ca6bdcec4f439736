/*
 * Checks GlobalTableDAL reads of GTABLE field definitions for one table, with a code type joined
 * from CATEGORYTABLE, and a lookup by NO. It also checks that Audit writes one AuditItem into
 * AUDITMAIN. The two tests are independent, and each opens its own connection.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GlobalTableDALTests
    {
        [Fact]
        public void LoadsFieldsOfATableWithTheirCodeTypeAndByNo()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO GTABLE (NO, ID, FIELD_NAME, FIELD_DESC, TABLE_NAME, FIELD_TYPE, FIELD_LENGTH) VALUES ('1', 10, 'RACE', 'race ', 'EMPLOYEE', 'C', '20')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GTABLE (NO, ID, FIELD_NAME, FIELD_DESC, TABLE_NAME, FIELD_TYPE, FIELD_LENGTH) VALUES ('2', 11, 'AGE', 'Age', 'EMPLOYEE', 'N', '3')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GTABLE (NO, ID, FIELD_NAME, FIELD_DESC, TABLE_NAME) VALUES ('3', 12, 'X', 'Other', 'COMPANY')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CATEGORYTABLE (ID, CODE, CODE_COMPLETE1) VALUES (1, 'RACE_CODE', 'RACE')");
            GlobalTableDAL dal = new GlobalTableDAL();

            // The COMPANY row is left out, so two EMPLOYEE fields remain.
            DataTable dt = dal.Load("EMPLOYEE", dbconn);

            Assert.Equal(2, dt.Rows.Count);
            DataRow race = dt.Select("NO = '1'")[0];
            // FIELD_DESC 'race ' comes back as 'RACE', trimmed and upper-cased, and ID stays
            // numeric.
            Assert.Equal("RACE", race["FIELD_DESC"]);
            Assert.Equal(10, System.Convert.ToInt32(race["ID"]));
            // RACE matches CATEGORYTABLE through CODE_COMPLETE1, giving code type RACE_CODE. AGE
            // has no match and gets an empty string, not DBNull.
            Assert.Equal("RACE_CODE", race["CODETYPE"]);
            Assert.Equal("", dt.Select("NO = '2'")[0]["CODETYPE"]);
            // LoadByNo takes NO as text and returns the field's raw columns, including its type
            // and length.
            DataRow age = dal.LoadByNo("2", dbconn).Rows[0];
            Assert.Equal("EMPLOYEE", age["TABLE_NAME"]);
            Assert.Equal("AGE", age["FIELD_NAME"]);
            Assert.Equal("N", age["FIELD_TYPE"]);
            Assert.Equal("3", age["FIELD_LENGTH"]);
        }

        [Fact]
        public void AuditWritesTheItemToAuditMain()
        {
            DbConnect dbconn = StandInDatabase.Open();
            AuditItem item = new AuditItem();
            item.Operation = "U";
            item.Description = "Edit field";
            item.UserID = "ADMIN";
            item.Empno = "E1";
            item.Period = "202401";
            item.Cycle = "M";
            item.TableName = "EMPLOYEE";
            item.FieldName = "RACE";
            // Old and new values are passed wrapped in single quotes; AUDITMAIN stores them
            // without those quotes.
            item.OldValue = "'C'";
            item.NewValue = "'M'";

            new GlobalTableDAL().Audit(item, dbconn);

            DataTable dt = new DataTable();
            // The audit row is read straight through the connection, with FillTable filling dt by
            // ref from raw SQL.
            dbconn.FillTable("SELECT * FROM AUDITMAIN", false, ref dt);
            DataRow row = dt.Rows[0];
            Assert.Equal("ADMIN", row["USERID"]);
            Assert.Equal("E1", row["EMP_NO"]);
            Assert.Equal("U", row["OP"]);
            Assert.Equal("Edit field", row["OP_DESC"]);
            Assert.Equal("202401", row["PERIOD"]);
            Assert.Equal("M", row["CYCLE"]);
            Assert.Equal("RACE", row["FIELDNAME"]);
            Assert.Equal("C", row["OLD_VALUE"]);
            Assert.Equal("M", row["NEW_VALUE"]);
        }
    }
}
