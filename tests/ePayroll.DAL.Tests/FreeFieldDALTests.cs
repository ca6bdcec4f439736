/*
 * Checks FreeFieldDAL reads of FREEFIELD rows selected by line number, and a caption update by ID.
 * It also looks up a free field through a REPORTCODE_M code. Line builds a FreeField that carries
 * only a line number. The lists passed to LoadFreeFieldMin and LoadFreeFieldMax choose which rows
 * come back.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class FreeFieldDALTests
    {
        private static FreeField Line(string line)
        {
            FreeField field = new FreeField();
            field.Line = line;
            return field;
        }

        [Fact]
        public void LoadsByLinesStrippingBracketsUpdatesCaptionAndFindsFieldOfReportCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO FREEFIELD (ID, CTLFIELD, DESCRIPTION, CAPTION, LINE) VALUES (1, 'FIELD2', '<Race>', '<Race>', 1)");
            StandInDatabase.Execute(dbconn, "INSERT INTO FREEFIELD (ID, CTLFIELD, DESCRIPTION, CAPTION, LINE) VALUES (2, 'NUM1', 'Age', 'Age', 2)");
            StandInDatabase.Execute(dbconn, "INSERT INTO FREEFIELD (ID, CTLFIELD, DESCRIPTION, CAPTION, LINE) VALUES (3, 'BOOL1', 'Flag', 'Flag', 3)");
            StandInDatabase.Execute(dbconn, "INSERT INTO REPORTCODE_M (CodeType, Code) VALUES ('MISC', 'CHAR2')");
            FreeFieldDAL dal = new FreeFieldDAL();

            // LINE values 1 and 3 give two rows. The angle brackets around '<Race>' are removed
            // from both DESCRIPTION and CAPTION.
            DataTable min = dal.LoadFreeFieldMin(new List<FreeField> { Line("1"), Line("3") }, dbconn);
            Assert.Equal(2, min.Rows.Count);
            DataRow race = min.Select("ID = 1")[0];
            Assert.Equal("FIELD2", race["CTLFIELD"]);
            Assert.Equal("Race", race["DESCRIPTION"]);
            Assert.Equal("Race", race["CAPTION"]);
            Assert.Equal(3, dal.LoadFreeFieldMax(new List<FreeField> { Line("1"), Line("3"), Line("2"), Line("4") }, dbconn).Rows.Count);

            FreeField caption = new FreeField();
            caption.ID = "1";
            caption.Caption = "Ethnic";
            dal.Update(caption, dbconn);

            // Report code CHAR2 leads to the FIELD2 row. The caption read back is the 'Ethnic'
            // written by Update, not the seeded '<Race>'.
            DataTable byCode = dal.GetFreeFieldByReportCode("CHAR2", dbconn);
            Assert.Single(byCode.Rows);
            Assert.Equal("Ethnic", byCode.Rows[0]["CAPTION"]);
            Assert.Equal("FIELD2", byCode.Rows[0]["CTLFIELD"]);
        }
    }
}
