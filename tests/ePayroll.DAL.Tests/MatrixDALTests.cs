/*
 * Saves three matrices, two under group G1 and one named M1 under G2. It then checks that update,
 * load, count and delete by name and group touch only the G1/M1 matrix, while loads by group see
 * every matrix of that group.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class MatrixDALTests
    {
        /// <summary>
        /// Each axis and row takes a SearchType and a SearchParam, which read back as a column
        /// named after the axis or row and a second one with Data appended, e.g. AxisX is X and
        /// AxisXData is XP.
        /// </summary>
        private static Matrix NewMatrix(string group, string name)
        {
            Matrix matrix = new Matrix();
            matrix.GroupProfileMaster.Code = group;
            matrix.Name = name;
            matrix.Description = "D";
            matrix.AxisX.SearchType = "X";
            matrix.AxisX.SearchParam = "XP";
            matrix.AxisY.SearchType = "Y";
            matrix.RowA.SearchType = "A";
            matrix.RowB.SearchParam = "BP";
            return matrix;
        }

        [Fact]
        public void InsertUpdateCountLoadAndDeleteByNameAndGroup()
        {
            DbConnect dbconn = StandInDatabase.Open();
            MatrixDAL dal = new MatrixDAL();
            Matrix matrix = NewMatrix("G1", "M1");
            dal.Insert(matrix, dbconn);
            dal.Insert(NewMatrix("G1", "M2"), dbconn);
            dal.Insert(NewMatrix("G2", "M1"), dbconn);
            matrix.Description = "New";
            matrix.RowA.SearchParam = "AP";
            // Updates the Description and RowA's SearchParam of G1/M1; the matrix with the same
            // name under G2 keeps Descr D, which is checked at the end.
            dal.UpdatebyNameandGroupProfileMasterCode(matrix, dbconn);

            DataTable dt = dal.LoadbyNameandGroupProfileMasterCode(matrix, dbconn);

            // Only G1/M1 comes back even though M1 also exists in G2, and fields that were not
            // changed keep their inserted values.
            Assert.Single(dt.Rows);
            Assert.Equal("New", dt.Rows[0]["Descr"]);
            Assert.Equal("X", dt.Rows[0]["AxisX"]);
            Assert.Equal("XP", dt.Rows[0]["AxisXData"]);
            Assert.Equal("Y", dt.Rows[0]["AxisY"]);
            Assert.Equal("A", dt.Rows[0]["RowA"]);
            Assert.Equal("AP", dt.Rows[0]["RowAData"]);
            Assert.Equal("BP", dt.Rows[0]["RowBData"]);
            Assert.Equal(1, dal.GetRowCountbyNameandGroupProfileMasterCode(matrix, dbconn));
            // G1 holds M1 and M2.
            Assert.Equal(2, dal.LoadbyGroupProfileMasterCode(matrix.GroupProfileMaster, dbconn).Rows.Count);
            dal.DeletebyNameandGroupProfileMasterCode(matrix, dbconn);
            Assert.Equal(0, dal.GetRowCountbyNameandGroupProfileMasterCode(matrix, dbconn));
            Assert.Equal("D", dal.LoadbyGroupProfileMasterCode(new GroupProfileMaster { Code = "G2" }, dbconn).Rows[0]["Descr"]);
        }
    }
}
