/*
 * Checks FormulaCodeDAL on three formula rows. It counts by allowance code and reads the highest
 * VAID. It also lists all formulas with description and year, and deletes every formula of an
 * allowance code. NewFormula fills the allowance fields, so only VAID and code vary between calls.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class FormulaCodeDALTests
    {
        private static FormulaCode NewFormula(string vaid, string code)
        {
            FormulaCode formula = new FormulaCode();
            formula.VAID = vaid;
            formula.Allowance.Code = code;
            formula.Allowance.Desc = "Desc " + code;
            formula.Allowance.Period.Year = "2024";
            return formula;
        }

        [Fact]
        public void InsertCountsLoadsLatestVaidAndDeletesByCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            FormulaCodeDAL dal = new FormulaCodeDAL();
            dal.Insert(NewFormula("VA002", "OT"), dbconn);
            dal.Insert(NewFormula("VA001", "OT"), dbconn);
            dal.Insert(NewFormula("VA010", "ALW"), dbconn);

            Assert.Equal(2, dal.CountByAllowanceCode(NewFormula(null, "OT").Allowance, dbconn));
            // VA010 is the highest of VA001, VA002 and VA010, and it is returned without its VA
            // prefix as "010".
            Assert.Equal("010", dal.GetLatestVAIDFromForumlaCode(dbconn).Rows[0]["VAID"]);
            DataTable all = dal.LoadFormulaCode(dbconn);
            Assert.Equal(3, all.Rows.Count);
            // VA001 leads the list although VA002 was inserted before it.
            Assert.Equal("VA001", all.Rows[0]["VAID"]);
            Assert.Equal("Desc OT", all.Rows[0]["DESCRIPTION"]);
            Assert.Equal("2024", all.Rows[0]["YEAR"].ToString());

            // Both OT formulas are removed, which leaves only the ALW row.
            dal.Delete(NewFormula(null, "OT").Allowance, dbconn);
            Assert.Equal(0, dal.CountByAllowanceCode(NewFormula(null, "OT").Allowance, dbconn));
            Assert.Single(dal.LoadFormulaCode(dbconn).Rows);
        }
    }
}
