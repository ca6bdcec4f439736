/*
 * Updates one IRDX8A record by its ID, then reloads it by employee, year, record id, batch and
 * company. The test checks that text, whole-number, decimal and date values all read back as
 * written.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ValueInKindDALTests
    {
        [Fact]
        public void UpdatedBenefitsLoadForTheEmployeesYearRecordAndBatch()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO IRDX8A (EMPCODE, [YEAR], REC_ID, BATCH_IND, COMPANYCODE, OCCP_FROM) VALUES ('E1', 2024, 1, 'O', 'LRX', '2024-01-01')");
            // This second row shares employee, year and record id with the first but has batch A,
            // so the O batch filter must leave it out.
            StandInDatabase.Execute(dbconn, "INSERT INTO IRDX8A (EMPCODE, [YEAR], REC_ID, BATCH_IND, COMPANYCODE) VALUES ('E1', 2024, 1, 'A', 'LRX')");
            ValueInKindDAL dal = new ValueInKindDAL();
            IRDX8A_OBJ obj = new IRDX8A_OBJ();
            // ID 1 targets the first seeded row. The update runs with only ID and REC_ID among the
            // key fields set; the fields the load filters on are filled afterwards.
            obj.ID = "1";
            obj.REC_ID = "1";
            obj.NO_OF_DAY = "366";
            obj.ADDR1 = "1 Orchard Rd";
            obj.AV_RENT_EMPLOYER = "24000";
            obj.DRIVER = "1200.50";
            // OCCP_FROM replaces the seeded 2024-01-01 with 2024-03-01, as asserted below.
            obj.OCCP_FROM = new DateTime(2024, 3, 1);
            obj.OCCP_TO = new DateTime(2024, 12, 31);
            dal.UpdateIRDX8A(obj, dbconn);
            obj.EMPCODE = "E1";
            obj.YEAR = "2024";
            obj.BATCH_IND = "O";
            obj.COMPANYCODE = "LRX";

            DataTable dt = dal.LoadIrdx8AByEmpNoAndYear(obj, dbconn);

            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal(1, Convert.ToInt32(row["ID"]));
            Assert.Equal(366, Convert.ToInt32(row["NO_OF_DAY"]));
            Assert.Equal("1 Orchard Rd", row["ADDR1"]);
            Assert.Equal(24000m, Convert.ToDecimal(row["AV_RENT_EMPLOYER"]));
            Assert.Equal(1200.50m, Convert.ToDecimal(row["DRIVER"]));
            Assert.Equal(new DateTime(2024, 3, 1), Convert.ToDateTime(row["OCCP_FROM"]));
            Assert.Equal(new DateTime(2024, 12, 31), Convert.ToDateTime(row["OCCP_TO"]));
        }
    }
}
