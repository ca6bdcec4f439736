/*
 * Round-trips an allowance mapping through AllowMappingDAL. Insert stores the mapping, Update
 * changes the amount of the row whose ID is set by hand, and LoadByEmpTypeAndPayType filters by
 * employee type, pay type and year. That load also joins the ALLOWNCE row of that year to supply
 * the allowance description.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class AllowMappingDALTests
    {
        [Fact]
        public void InsertUpdateThenLoadByEmpTypeAndPayTypeNamesTheAllowanceOfTheYear()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], [DESC]) VALUES ('TRP', 2024, 'Transport')");
            AllowMappingDAL dal = new AllowMappingDAL();
            AllowMapping map = new AllowMapping();
            map.EMPTYPE = "P";
            map.PAYTYPE = "M";
            map.ALLOW_CODE = "TRP";
            map.ALLOWTYPE = "A";
            map.AMOUNT = "150";
            map.EFFDATE = new DateTime(2024, 1, 1);
            dal.Insert(map, dbconn);
            // Update selects its row by ID, and 1 is taken to be the id given to the first row
            // inserted.
            map.ID = "1";
            map.AMOUNT = "175.5";

            dal.Update(map, dbconn);
            DataTable dt = dal.LoadByEmpTypeAndPayType("P", "M", "2024", dbconn);

            Assert.Single(dt.Rows);
            // The seeded description Transport is expected in upper case as ALLOW_DESC. AMOUNT,
            // set as the string "175.5", comes back as a decimal, and ENDDATE, which was never
            // set, comes back as DBNull.
            Assert.Equal("TRANSPORT", dt.Rows[0]["ALLOW_DESC"]);
            Assert.Equal(175.5m, dt.Rows[0]["AMOUNT"]);
            Assert.Equal(new DateTime(2024, 1, 1), dt.Rows[0]["EFFDATE"]);
            Assert.Equal(DBNull.Value, dt.Rows[0]["ENDDATE"]);
            Assert.Equal("A", dt.Rows[0]["ALLOWTYPE"]);
        }
    }
}
