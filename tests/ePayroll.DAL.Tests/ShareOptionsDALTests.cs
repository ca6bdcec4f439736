/*
 * Exercises ShareOptionsDAL with one ShareOptions object inserted twice under two employee
 * numbers. The object is then given an INC_NO, a GRPID and new amounts and passed to
 * UpdateGRPIDByID. After that, the loads by employee, year and company and by year and company are
 * checked. Amounts go in as text and must read back as decimals.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ShareOptionsDALTests
    {
        [Fact]
        public void InsertThenUpdateGRPIDByIDAndLoadByEmployee()
        {
            DbConnect dbconn = StandInDatabase.Open();
            ShareOptions option = new ShareOptions();
            option.EMP_NO = "E1";
            option.YEAR = "2024";
            option.COMPANYCODE = "LRX";
            option.TYPE = "ESOP";
            option.COMPY_NAME = "Lorrerex";
            option.DATE_SOG = new DateTime(2023, 3, 1);
            option.PRICE_SO = "1.25";
            option.MKT_VAL_ESO = "2.5";
            option.NUM_SHARE_ACQ = "1000";
            option.GROSS_NQTE = "100";
            ShareOptionsDAL dal = new ShareOptionsDAL();
            dal.Insert(option, dbconn);
            // The same object is reused, so the second row matches the first except for EMP_NO.
            option.EMP_NO = "E2";
            dal.Insert(option, dbconn);
            // INC_NO 1 is expected to be the first row's id, so the update lands on E1's row, as
            // the load below confirms.
            option.INC_NO = "1";
            option.GRPID = "G1";
            option.GROSS_NQTE = "1250";
            option.EESOP = "1250";

            dal.UpdateGRPIDByID(option, dbconn);

            DataTable dt = dal.LoadEmpNoAndYearAndCompanyCode("E1", "2024", "LRX", dbconn);
            Assert.Single(dt.Rows);
            Assert.Equal("G1", dt.Rows[0]["GRPID"]);
            Assert.Equal(1250m, Convert.ToDecimal(dt.Rows[0]["GROSS_NQTE"]));
            Assert.Equal(1250m, Convert.ToDecimal(dt.Rows[0]["EESOP"]));
            Assert.Equal(new DateTime(2023, 3, 1), Convert.ToDateTime(dt.Rows[0]["DATE_SOG"]));
            // DATE_ESO is never set and reads back as DBNull.
            Assert.Equal(DBNull.Value, dt.Rows[0]["DATE_ESO"]);
            Assert.Equal(1.25m, Convert.ToDecimal(dt.Rows[0]["PRICE_SO"]));
            Assert.Equal(1000m, Convert.ToDecimal(dt.Rows[0]["NUM_SHARE_ACQ"]));
            Assert.Equal("Lorrerex", dt.Rows[0]["COMPY_NAME"]);
            // Both inserted rows share year and company, giving 2.
            Assert.Equal(2, dal.LoadAllByYearAndCompanyCode("2024", "LRX", dbconn).Rows.Count);
        }
    }
}
