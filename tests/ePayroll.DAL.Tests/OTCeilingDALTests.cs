/*
 * Runs an OTCeiling record through insert, update, both LoadByCode overloads, load by ID and
 * delete. NewCeiling fills every field as text. The loaded table returns the money and rate fields
 * as decimals while _TO stays text.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class OTCeilingDALTests
    {
        private static OTCeiling NewCeiling(string code, string max)
        {
            OTCeiling obj = new OTCeiling();
            obj.CODE = code;
            obj.OT_CEILING_BASIC = "2000";
            obj.OT_CEILING_MAX = max;
            obj.OT_CEILING_MIN = "100";
            obj.FIXRATE = "1.5";
            obj._FROM = "0";
            obj._TO = "3000";
            obj.SALARY = "2500";
            return obj;
        }

        [Fact]
        public void InsertUpdateLoadAndDeleteCeilings()
        {
            DbConnect dbconn = StandInDatabase.Open();
            OTCeilingDAL dal = new OTCeilingDAL();
            dal.Insert(NewCeiling("A", "500"), dbconn);
            dal.Insert(NewCeiling("B", "600"), dbconn);
            OTCeiling second = NewCeiling("B", "700");
            // B was inserted second and is expected to hold ID 2. Update is given that ID together
            // with the new maximum of 700.
            second.ID = "2";
            dal.Update(second, dbconn);

            DataTable dt = dal.LoadByCode("B", dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal(2, dt.Rows[0]["ID"]);
            Assert.Equal(2000m, dt.Rows[0]["OT_CEILING_BASIC"]);
            Assert.Equal(700m, dt.Rows[0]["OT_CEILING_MAX"]);
            Assert.Equal(100m, dt.Rows[0]["OT_CEILING_MIN"]);
            Assert.Equal(1.5m, dt.Rows[0]["FIXRATE"]);
            Assert.Equal("3000", dt.Rows[0]["_TO"]);
            Assert.Equal(2500m, dt.Rows[0]["SALARY"]);
            // The overload that takes the object returns a count rather than a table, here 1 for
            // code B.
            Assert.Equal(1, dal.LoadByCode(second, dbconn));
            // The reader is disposed by the using block before Delete runs on the same connection.
            using (IDataReader reader = dal.LoadOTCeilingByID(dbconn, second))
            {
                Assert.True(reader.Read());
                Assert.Equal("B", reader["CODE"]);
            }
            dal.Delete(second, dbconn);
            DataTable left = new DataTable();
            // LoadOTCeiling returns a reader, so DataTable.Load copies it into a table. Only A
            // should remain.
            left.Load(dal.LoadOTCeiling(dbconn));
            Assert.Single(left.Rows);
            Assert.Equal("A", left.Rows[0]["CODE"]);
        }
    }
}
