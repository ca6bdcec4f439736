/*
 * Exercises ReDesignationAndPromotionDAL on a database from StandInDatabase.Open. Two promotion
 * rows are inserted, the second is rewritten through UpdateByAutoID and the first is removed
 * through DeleteByOldID. RE_DESIGNATION_PROMO is then read back with raw SQL. NewPromo sets every
 * field the inserts and the update need, so each call differs only in the ids and the type.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ReDesignationAndPromotionDALTests
    {
        private static ReDesignationAndPromo NewPromo(string oldId, string newId)
        {
            ReDesignationAndPromo promo = new ReDesignationAndPromo();
            promo.OLD_ID = oldId;
            promo.NEW_ID = newId;
            promo.EMP_NO = "E01";
            promo.PROMO_TYPE = "P";
            promo.MODIFY_BY = "admin";
            promo.MODIFY_DATE = "2024-03-01";
            return promo;
        }

        [Fact]
        public void InsertUpdateByAutoIDThenDeleteByOldIDLeavesTheOtherRow()
        {
            DbConnect dbconn = StandInDatabase.Open();
            ReDesignationAndPromotionDAL dal = new ReDesignationAndPromotionDAL();
            dal.Insert(NewPromo("1", "2"), dbconn);
            dal.Insert(NewPromo("2", "3"), dbconn);
            ReDesignationAndPromo changed = NewPromo("2", "4");
            // AUTOID 2 is the id the final assertions expect the second insert to have received,
            // so UpdateByAutoID must change that row alone. Its OLD_ID of 2 keeps it out of
            // DeleteByOldID(1).
            changed.AUTOID = "2";
            changed.PROMO_TYPE = "R";

            dal.UpdateByAutoID(changed, dbconn);
            dal.DeleteByOldID(1, dbconn);

            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM RE_DESIGNATION_PROMO", dbconn.dbTrans, dt);
            Assert.Single(dt.Rows);
            Assert.Equal(2, Convert.ToInt32(dt.Rows[0]["AUTOID"]));
            Assert.Equal(4, Convert.ToInt32(dt.Rows[0]["NEW_ID"]));
            Assert.Equal("R", dt.Rows[0]["PROMO_TYPE"]);
            // MODIFY_DATE was set as text but must read back equal to a DateTime, so the column
            // holds a date value rather than the string.
            Assert.Equal(new DateTime(2024, 3, 1), dt.Rows[0]["MODIFY_DATE"]);
        }
    }
}
