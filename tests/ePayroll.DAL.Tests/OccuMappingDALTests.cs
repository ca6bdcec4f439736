/*
 * Checks OccuMappingDAL. LoadOccupation returns the active CODE rows of a category that OCCU_MAP
 * links to a given code and map type. Update writes MAP_CODE3 on one mapping, and
 * DeleteByCodeAndCategory removes a mapping by its second code and map type.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class OccuMappingDALTests
    {
        [Fact]
        public void LoadOccupationGivesTheActiveCodesMappedToTheCodeAndUpdateSetsCode3()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, [DESC], ISACTIVE) VALUES ('OCU', 'O1', 'Clerk', 1), ('OCU', 'O2', 'Driver', 0), ('OCU', 'O3', 'Cook', 1)");
            // ET1 maps to O1 and O2, but O2 is inactive in CODE, and O3 belongs to ET2, so only O1
            // is expected.
            StandInDatabase.Execute(dbconn, "INSERT INTO OCCU_MAP (MAP_CODE1, MAP_CODE2, MAP_TYPE) VALUES ('ET1', 'O1', 'ETT_OCU'), ('ET1', 'O2', 'ETT_OCU'), ('ET2', 'O3', 'ETT_OCU')");
            OccuMappingDAL dal = new OccuMappingDAL();
            WageHeader header = new WageHeader();
            header.OccuMap.Code = "ET1";
            header.OccuMap.mapType = "ETT_OCU";
            header.Category = "OCU";

            DataTable dt = dal.LoadOccupation(header, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("O1", dt.Rows[0]["CODE"]);
            Assert.Equal("Clerk", dt.Rows[0]["CODEDESC"]);
            OccuMap map = new OccuMap();
            map.Code = "ET1";
            map.Code2 = "O1";
            map.Code3 = "G5";
            dal.Update(map, dbconn);
            // Removes the ET1-to-O2 mapping, leaving ET1 with the single O1 row updated above.
            dal.DeleteByCodeAndCategory("O2", "ETT_OCU", dbconn);
            DataTable left = new DataTable();
            // Reads OCCU_MAP directly through FillTable, passing the connection's own dbTrans.
            dbconn.FillTable("SELECT * FROM OCCU_MAP WHERE MAP_CODE1 = 'ET1'", dbconn.dbTrans, left);
            Assert.Single(left.Rows);
            Assert.Equal("G5", left.Rows[0]["MAP_CODE3"]);
        }
    }
}
