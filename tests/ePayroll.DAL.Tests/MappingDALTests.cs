/*
 * Walks MappingDAL through insert, update, load by category, and delete by category and by
 * mapping. Insert writes the new MID back onto each Mapping object, numbering the first mapping 1
 * and the second 2.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class MappingDALTests
    {
        [Fact]
        public void InsertUpdateLoadAndDeleteMappingsOfACategory()
        {
            DbConnect dbconn = StandInDatabase.Open();
            MappingDAL dal = new MappingDAL();
            Mapping first = new Mapping();
            first.Category.ID = "1";
            first.FirstValue = "A";
            first.SecondValue = "B";
            dal.Insert(first, dbconn);
            Mapping second = new Mapping();
            second.Category.ID = "2";
            second.FirstValue = "C";
            dal.Insert(second, dbconn);
            first.SecondValue = "Z";
            // Changes only the first mapping's SecondValue; loading category 1 then returns just
            // this row, with MID 1, A and Z.
            dal.Update(first, dbconn);

            DataTable dt = dal.Load(first.Category, dbconn);

            Assert.Equal(2, second.MID);
            Assert.Single(dt.Rows);
            Assert.Equal(1, System.Convert.ToInt32(dt.Rows[0]["MID"]));
            Assert.Equal("A", dt.Rows[0]["FirstValue"]);
            Assert.Equal("Z", dt.Rows[0]["SecondValue"]);
            // Deletes every mapping of category 2 and then the first mapping itself, after which
            // the Load overload without a category returns nothing.
            dal.Delete(second.Category, dbconn);
            dal.Delete(first, dbconn);
            Assert.Empty(dal.Load(dbconn).Rows);
        }
    }
}
