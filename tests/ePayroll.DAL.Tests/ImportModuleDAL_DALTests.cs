/*
 * Checks that ImportModuleDAL can insert an employee allowance, find it again by key, and update
 * it through the ALLOWANCEID read back from that lookup.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ImportModuleDAL_DALTests
    {
        [Fact]
        public void AnImportedAllowanceIsFoundByItsKeyAndUpdatedByItsId()
        {
            DbConnect dbconn = StandInDatabase.Open();
            ImportModuleDAL dal = new ImportModuleDAL();
            EMP_ALW_OBJECT alw = new EMP_ALW_OBJECT();
            alw.EMP_NO = "E1";
            // The code goes in as " trans" and is looked up as "TRANS", so the test needs the
            // leading blank and the case to be ignored between the two.
            alw.ALLOW_CODE = " trans";
            alw.AMT = "150";
            alw.TAMT = "0";
            alw.INCREMENTAL = "0";
            alw.IS_PAY_MONTHLY = "T";
            alw.DESCRIPTION = "Transport";
            alw.EFFDATE = new DateTime(2024, 1, 1);
            alw.STARTDATE = new DateTime(2024, 1, 1);
            dal.INSERT_EMPALW(alw, dbconn);
            alw.ALLOW_CODE = "TRANS";

            DataTable found = dal.LOAD_EMP_ALW_BY_KEY(alw, dbconn);
            alw.ID = found.Rows[0]["ALLOWANCEID"].ToString();
            alw.AMT = "175.5";
            alw.ENDDATE = new DateTime(2024, 12, 31);
            dal.UPDATE_EMPALW(alw, dbconn);

            // found was filled before the update, so it still shows the inserted 150. The fresh
            // lookup below shows 175.5.
            Assert.Single(found.Rows);
            Assert.Equal(150m, Convert.ToDecimal(found.Rows[0]["AMT"]));
            DataRow row = dal.LOAD_EMP_ALW_BY_KEY(alw, dbconn).Rows[0];
            Assert.Equal(175.5m, Convert.ToDecimal(row["AMT"]));
            Assert.Equal("Transport", row["DESCRIPTION"]);
            Assert.Equal(new DateTime(2024, 12, 31), Convert.ToDateTime(row["ENDDATE"]));
            // REPAYMENT_TIMES is never set and stays DBNull.
            Assert.Equal(DBNull.Value, row["REPAYMENT_TIMES"]);
        }
    }
}
