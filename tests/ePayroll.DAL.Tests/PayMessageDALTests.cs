/*
 * Checks that PayMessageDAL keys messages by employee code and period. It inserts one message for
 * two consecutive periods, updates the remarks of one key, then loads by key and counts
 * duplicates.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PayMessageDALTests
    {
        [Fact]
        public void InsertUpdateByKeyThenLoadByKeyAndChekDuplicate()
        {
            DbConnect dbconn = StandInDatabase.Open();
            PayMessageDAL dal = new PayMessageDAL();
            PayMessage message = new PayMessage();
            message.EMPCODE = "E01";
            message.Period.Value = "202403";
            message.REMARK1 = "Hello";
            dal.Insert(message, dbconn);
            message.Period.Value = "202404";
            dal.Insert(message, dbconn);
            message.REMARK1 = "Happy Raya";
            message.REMARK2 = "Bonus paid";

            // The message's period is now 202404, so only that row gets the new remarks, and the
            // 202403 row keeps "Hello".
            dal.UpdateByKey(message, dbconn);
            DataTable dt = dal.LoadByKey(message, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("Happy Raya", dt.Rows[0]["REMARK1"]);
            Assert.Equal("Bonus paid", dt.Rows[0]["REMARK2"]);
            message.Period.Value = "202403";
            Assert.Equal("Hello", dal.LoadByKey(message, dbconn).Rows[0]["REMARK1"]);
            // ChekDuplicate gives 1 for a key that already exists once.
            Assert.Equal(1, dal.ChekDuplicate(message, dbconn));
        }
    }
}
