/*
 * Exercises EmpPcbEntryDAL against a database opened separately by each test, with seed rows
 * inserted by raw SQL where a method reads other tables. Saves go in as parameter dictionaries and
 * results come back as DataTables. The tests check both the returned rows and dbconn.ErrMsg, which
 * is empty after a successful statement and holds the database's message after a failed one. They
 * cover replacing a tax-calculation row by period, the TP2 refund rows and their yearly
 * generation, the service year and month in the TaxCalF_Get header, and an oversized remark.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmpPcbEntryDALTests
    {
        /// <summary>
        /// Builds the parameter set TaxCalF_Save takes for employee E1 and one period. Every name
        /// in the space-separated list is added with 0m, so the list must hold no repeats or
        /// Dictionary.Add throws. Only F_Y1 and F_YT carry the amounts a test varies.
        /// </summary>
        private static Dictionary<string, object> TaxCal(string period, decimal y1, decimal yt)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            foreach (string name in ("TAX_WAGE MAX_RELIEF EPF_RELIEF TP1_RELIEF CUR_RELIEF F_K F_K1 F_K2 F_KT F_N F_Y F_Y2 F_D F_S F_C F_ELP F_LP1 F_P F_M F_R F_B F_Z F_X"
                + " GROSS_TAX_AMT CUR_ZAKAT_AMT NETT_TAX_AMT TAX_YEAR_AMT TAX_EXEMPT ADDPAY_EXEMPT F_DU F_SU ADDEPF NEGATIVE_YT NEGATIVE_KT P01 P02 P03 P04 P05 P06 P07").Split(' '))
                param.Add(name, 0m);
            param.Add("EMPCODE", "E1");
            param.Add("PERIOD", period);
            param.Add("CYCLE", "1");
            param.Add("TAX_TYPE", "X");
            param.Add("DESCRIPTION", "Prior employment");
            param.Add("TAX_CATEGORY", "1");
            param.Add("STATUS", "A");
            param.Add("MODIFIED_BY", "admin");
            param.Add("MODIFIED_DATE", new DateTime(2024, 1, 31));
            param.Add("REMARKS", "");
            // F_Y1 and F_YT are not in the list above, so the indexer adds them here; it would
            // also overwrite a zero if they were ever put in the list.
            param["F_Y1"] = y1;
            param["F_YT"] = yt;
            return param;
        }

        [Fact]
        public void SavingAPeriodAgainReplacesItsRowInTheTaxWageTotal()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EmpPcbEntryDAL dal = new EmpPcbEntryDAL();
            dal.TaxCalF_Save(dbconn, TaxCal("202401", 1000m, 50m));
            dal.TaxCalF_Save(dbconn, TaxCal("202402", 2000m, 0m));
            // Saves 202401 a second time with new amounts; the assertions below expect this to
            // replace the first 202401 row rather than add another one.
            dal.TaxCalF_Save(dbconn, TaxCal("202401", 1500m, 25m));

            Dictionary<string, object> range = new Dictionary<string, object> { { "EMPCODE", "E1" }, { "PERIOD1", "202401" }, { "PERIOD2", "202412" } };
            DataTable dt = dal.TaxCalF_Get_TotalTaxWage(dbconn, range);

            Assert.Equal(string.Empty, dbconn.ErrMsg);
            // 3525 is 1500 + 25 for the replaced 202401 row plus 2000 + 0 for 202402, so the total
            // adds F_Y1 and F_YT over the periods in range. Had the first 202401 save survived,
            // the total would be 4575.
            Assert.Equal(3525m, Convert.ToDecimal(dt.Rows[0]["TOT_TAX_WAGE"]));
            DataTable row = dal.GetPrevEmploymentPayData(dbconn, new Dictionary<string, object> { { "EMPCODE", "E1" }, { "PERIOD", "202401" } });
            Assert.Single(row.Rows);
            Assert.Equal("Prior employment", row.Rows[0]["DESCRIPTION"]);
            Assert.Equal(1500m, Convert.ToDecimal(row.Rows[0]["F_Y1"]));
        }

        [Fact]
        public void Tp2RowsTakeTheRefundDescriptionAndRefuseADuplicateCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO PCBREF_TBL_MY ([YEAR], REFUND_CODE, [DESCRIPTION], [STATUS]) VALUES (2024, 'D1', 'Medical', 'A')");
            EmpPcbEntryDAL dal = new EmpPcbEntryDAL();
            Dictionary<string, object> tp2 = new Dictionary<string, object> { { "EMP_NO", "E1" }, { "YEAR", "2024" }, { "PERIOD", "202403" }, { "CODE", "D1" }, { "AMOUNT", 300m },
                { "CreateDate", new DateTime(2024, 3, 1) }, { "CreateUser", "admin" }, { "ModifyDate", new DateTime(2024, 3, 1) }, { "ModifyUser", "admin" } };
            // The first save succeeds. The second keeps the same employee, year, period and code
            // and changes only AMOUNT to 999; it must leave a message in ErrMsg and keep the
            // stored AMOUNT at 300.
            dal.EmpTp2_Save(dbconn, tp2);
            Assert.Equal(string.Empty, dbconn.ErrMsg);
            tp2["AMOUNT"] = 999m;
            dal.EmpTp2_Save(dbconn, tp2);
            Assert.NotEqual(string.Empty, dbconn.ErrMsg);

            DataTable dt = dal.EmpTp2_Get_By_EmpNo(dbconn, tp2);

            Assert.Single(dt.Rows);
            // REMARK comes back as the DESCRIPTION of the PCBREF_TBL_MY row seeded above for
            // refund code D1 and year 2024.
            Assert.Equal("Medical", dt.Rows[0]["REMARK"]);
            Assert.Equal(300m, Convert.ToDecimal(dt.Rows[0]["AMOUNT"]));
            Assert.Equal("202403", dt.Rows[0]["PERIOD"]);
            // Generate expands the entry to twelve rows, the twelfth for 202412. Its amount is
            // 999, the value still in the dictionary after the refused save, not the stored 300.
            dal.EmpTp2_Generate(dbconn, tp2);
            dt = dal.EmpTp2_Get_By_EmpNo(dbconn, tp2);
            Assert.Equal(12, dt.Rows.Count);
            Assert.Equal("202412", dt.Rows[11]["PERIOD"]);
            Assert.Equal(999m, Convert.ToDecimal(dt.Rows[11]["AMOUNT"]));
        }

        [Fact]
        public void TaxCalFGetCountsTheServiceMonthOfTheTwelfthMonthAsNone()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, HIRED_DATE) VALUES ('E1', '2023-02-01')");
            Dictionary<string, object> param = new Dictionary<string, object> { { "EMPCODE", "E1" }, { "LoginPeriod", "2024-01-01" }, { "Period1", "202401" }, { "Period2", "202412" } };

            // CASE WHEN months % 12 = 11 THEN '' ELSE months % 12 + 1 END is an int: the '' is 0
            DataRow header = new EmpPcbEntryDAL().TaxCalF_Get(dbconn, param).Rows[0];

            // E1 was hired 2023-02-01 and is viewed from January 2024, so it is in its twelfth
            // month of service; SER_MONTH reads 0 while SER_YEAR reads 1.
            Assert.Equal(1, header["SER_YEAR"]);
            Assert.Equal(0, header["SER_MONTH"]);
        }

        [Fact]
        public void ASaveThatTheTableRefusesLeavesItsErrorInErrMsg()
        {
            DbConnect dbconn = StandInDatabase.Open();
            Dictionary<string, object> param = TaxCal("202401", 1000m, 50m);
            // 201 characters is more than the REMARKS column takes, so the insert fails. The test
            // expects TaxCalF_Save to report that failure through ErrMsg rather than throw.
            param["REMARKS"] = new string('x', 201);

            new EmpPcbEntryDAL().TaxCalF_Save(dbconn, param);

            Assert.Contains("truncated", dbconn.ErrMsg);
        }
    }
}
