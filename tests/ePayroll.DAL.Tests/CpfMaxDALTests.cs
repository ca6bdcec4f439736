/*
 * Checks CpfMaxDAL. Rows are inserted per employee and period, and one is updated.
 * LoadCpfMaxByempNoAndYear returns the employee's row for the year of its period, with EMPCODE,
 * YEAR, OWWAGE and AWWAGE as the column names.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CpfMaxDALTests
    {
        [Fact]
        public void InsertUpdateThenLoadTheYearOfThePeriod()
        {
            DbConnect dbconn = StandInDatabase.Open();
            CpfMaxDAL dal = new CpfMaxDAL();
            CPFMax max = new CPFMax { EMP_NO = "E1", PERIOD = "202403", EMP_NAME = "Ali", CPFOWWAGE = "6000", CPFAWWAGE = "1000", CPFMAX = "37740" };
            dal.Insert(max, dbconn);
            // This row falls in an earlier year, so the yearly load must leave it out.
            dal.Insert(new CPFMax { EMP_NO = "E1", PERIOD = "202301", EMP_NAME = "Ali", CPFOWWAGE = "1", CPFAWWAGE = "1", CPFMAX = "1" }, dbconn);
            max.CPFOWWAGE = "12000";
            max.CPFAWWAGE = "2500.50";
            // Update finds the row by employee and period and changes both wages. CPFMAX keeps its
            // inserted value.
            dal.Update(max, dbconn);

            // The year argument is compared with the year part of PERIOD, so only the first row
            // qualifies.
            DataTable dt = dal.LoadCpfMaxByempNoAndYear("E1", 2024, dbconn);

            Assert.Single(dt.Rows);
            DataRow r = dt.Rows[0];
            Assert.Equal("E1", r["EMPCODE"]);
            Assert.Equal(2024, Convert.ToInt32(r["YEAR"]));
            Assert.Equal("Ali", r["EMP_NAME"]);
            Assert.Equal(12000m, Convert.ToDecimal(r["OWWAGE"]));
            // The string with cents keeps its two decimals through storage.
            Assert.Equal(2500.50m, Convert.ToDecimal(r["AWWAGE"]));
            Assert.Equal(37740m, Convert.ToDecimal(r["CPFMAX"]));
        }
    }
}
