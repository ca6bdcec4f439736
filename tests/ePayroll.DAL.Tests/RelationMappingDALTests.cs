/*
 * Checks that RelationMappingDAL.Insert writes the new row's id into RID of the object it is
 * given, because Update and Delete are later called with those same objects and must find their
 * rows. Two EMPLOYEE.EMP_NO mappings go in. The second gets a new second column name and is
 * updated, the first is deleted, and Load must return only the changed second row.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class RelationMappingDALTests
    {
        private static RelationMapping NewMapping(string secondTable)
        {
            RelationMapping mapping = new RelationMapping();
            mapping.RFirstTableName = "EMPLOYEE";
            mapping.RFirstColumnName = "EMP_NO";
            mapping.RSecondTableName = secondTable;
            mapping.RSecondColumnName = "EMP_NO";
            return mapping;
        }

        [Fact]
        public void InsertSetsTheNewIDWhichUpdateAndDeleteUse()
        {
            DbConnect dbconn = StandInDatabase.Open();
            RelationMappingDAL dal = new RelationMappingDAL();
            RelationMapping first = NewMapping("EMP_PROS");
            RelationMapping second = NewMapping("EMP_BNK");
            dal.Insert(first, dbconn);
            dal.Insert(second, dbconn);
            second.RSecondColumnName = "EMPCODE";

            dal.Update(second, dbconn);
            dal.Delete(first, dbconn);
            DataTable dt = dal.Load(dbconn);

            // RID 1 and 2 expect ids to start at 1 and rise by one per insert in the schema that
            // Open creates.
            Assert.Equal(1, first.RID);
            Assert.Equal(2, second.RID);
            Assert.Single(dt.Rows);
            Assert.Equal("EMP_BNK", dt.Rows[0]["RSecondTableName"]);
            Assert.Equal("EMPCODE", dt.Rows[0]["RSecondColumnName"]);
        }
    }
}
