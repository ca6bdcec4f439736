/*
 * Checks that work groups load with surrounding spaces removed and in upper case, leaving no error
 * message on the connection.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class WorkGroupDALTests
    {
        [Fact]
        public void WorkGroupsLoadTrimmedInUpperCase()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Both columns have trailing spaces and lower case, which the load is expected to
            // strip and raise: 'day  ' becomes DAY.
            StandInDatabase.Execute(dbconn, "INSERT INTO TMS_WORKGROUP (WORKGROUP, WORKGROUP_DESC) VALUES ('day  ', 'Day shift ')");

            DataTable dt = new WorkGroupDAL().Get(dbconn);

            Assert.Equal(string.Empty, dbconn.ErrMsg);
            Assert.Single(dt.Rows);
            Assert.Equal("DAY", dt.Rows[0]["WORKGROUP"]);
            Assert.Equal("DAY SHIFT", dt.Rows[0]["WORKGROUP_DESC"]);
        }
    }
}
