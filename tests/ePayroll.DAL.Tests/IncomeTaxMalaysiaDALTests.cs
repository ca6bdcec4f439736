/*
 * Checks two IncomeTaxMalaysiaDAL report queries. Each takes a DbConnect and a dictionary of named
 * filters and returns a DataTable. Both tests pass the same keys: wage hiding, date range, year,
 * employee range, a comma-separated company list, period, extra query text and sort column. Each
 * test first asserts that dbconn.ErrMsg is empty, because a failed query is reported there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class IncomeTaxMalaysiaDALTests
    {
        [Fact]
        public void SummaryListsTheActiveTaxOfTheEmployeesOfTheCompaniesInTheList()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // The three employees belong to three different companies. Only two of those companies
            // are in the filter list below.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E1', 'Ali', 'LRX'), ('E2', 'Badrul', 'ACM'), ('E3', 'Chong', 'OTH')");
            // The X-status row for E2 has large values so that its exclusion shows in the totals.
            // E3's company is not in the list.
            StandInDatabase.Execute(dbconn, "INSERT INTO TAXCAL_F (EMPCODE, PERIOD, [STATUS], TAX_WAGE, NETT_TAX_AMT) VALUES "
                + "('E1', '202402', 'A', 5000, 120), ('E2', '202402', 'A', 4000, 80), ('E3', '202402', 'A', 6000, 200), ('E2', '202402', 'X', 9000, 999)");
            // COMPANYCODE holds two codes in one comma-separated string. Query and WQuery are
            // empty, so no extra condition is added.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "IsHideWage", "N" }, { "StartDate", new DateTime(2024, 2, 1) }, { "EndDate", new DateTime(2024, 2, 29) }, { "Year", 2024 },
                { "EmpFrom", "E1" }, { "EmpTo", "E9" }, { "COMPANYCODE", "LRX,ACM" }, { "Period", "202402" }, { "Query", "" }, { "WQuery", "" }, { "SortBy", "EMP_NO" }
            };

            DataTable dt = new IncomeTaxMalaysiaDAL().GetIncomeTaxSummary(dbconn, param);

            Assert.Equal("", dbconn.ErrMsg);
            // Only E1 and E2 remain, in EMP_NO order as requested by SortBy.
            Assert.Equal(new[] { "E1", "E2" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["EMP_NO"]));
            // E2's tax is 80 from the active row, not 999 from the X-status row.
            Assert.Equal(new[] { 120m, 80m }, dt.Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r["NETT_TAX_AMT"])));
        }

        [Fact]
        public void DetailCalculationsCurrentValueTakesTheRateAsAPercentLikeThePCBValue()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E1', 'Ali', 'LRX')");
            // The row has F_R 13, GROSS_TAX_AMT 216 and no zakat, and it is the only row for this
            // employee and period.
            StandInDatabase.Execute(dbconn, "INSERT INTO TAXCAL_F (EMPCODE, PERIOD, [STATUS], TAX_TYPE, F_K, F_K1, F_K2, F_KT, F_N, F_P, F_M, F_R, F_B, F_Z, F_X, GROSS_TAX_AMT, CUR_ZAKAT_AMT) VALUES "
                + "('E1', '202404', 'A', 'N', 0, 0, 0, 0, 8, 55800, 50000, 13, 1800, 0, 610, 216, 0)");
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "IsHideWage", "N" }, { "StartDate", new DateTime(2024, 4, 1) }, { "EndDate", new DateTime(2024, 4, 30) }, { "Year", 2024 },
                { "EmpFrom", "E1" }, { "EmpTo", "E9" }, { "COMPANYCODE", "LRX" }, { "Period", "202404" }, { "Query", "" }, { "WQuery", "" }, { "SortBy", "EMP_NO" }
            };

            DataTable dt = new IncomeTaxMalaysiaDAL().GetIncomeTaxDetailCalculation(dbconn, param);

            Assert.Equal("", dbconn.ErrMsg);
            Assert.Single(dt.Rows);
            // PCBValue comes out as the gross tax of 216.
            Assert.Equal(216m, Convert.ToDecimal(dt.Rows[0]["PCBValue"]));
            // CurrentValue must equal PCBValue. Scaling the rate differently from the PCBValue
            // calculation would move it away from 216.
            Assert.Equal(216m, Convert.ToDecimal(dt.Rows[0]["CurrentValue"]));
        }
    }
}
