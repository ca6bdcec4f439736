/*
 * Tests the year-to-date CPF wage queries and the single-row load and update on YTDEMPL. The Ytd
 * helper writes one YTDEMPL row and a matching EMPSERV row, so each employee and period has a
 * company. The report query is bounded by the first and last entries of the period and employee
 * lists. The load by employee, period and cycle fills the object's own properties, which the
 * update then uses by ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class YTDEmployeeDALTests
    {
        private static void Ytd(DbConnect dbconn, string emp, string period, string company, int ow)
        {
            // Each row gets cycle 1, a fixed additional wage of 100 and an actual AW paid of 50;
            // only the ordinary wage varies.
            StandInDatabase.Execute(dbconn, "INSERT INTO YTDEMPL (EMP_CODE, PERIOD, CYCLE, CPFOWWAGE, CPFAWWAGE, ACTUAL_AW_PAID) VALUES ('" + emp + "', '" + period + "', 1, " + ow + ", 100, 50)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, COMPANY) VALUES ('" + emp + "', '" + period + "', '" + company + "')");
        }

        [Fact]
        public void TheCompanysCpfWagesAreSummedPerEmployeeOverThePeriods()
        {
            DbConnect dbconn = StandInDatabase.Open();
            Ytd(dbconn, "E1", "202401", "LRX", 1000);
            Ytd(dbconn, "E1", "202402", "LRX", 1200);
            // Period 202403 falls outside the 202401–202402 range, and E2 belongs to company
            // OTHER, so neither is summed.
            Ytd(dbconn, "E1", "202403", "LRX", 9000);
            Ytd(dbconn, "E2", "202401", "OTHER", 3000);
            Cycle cycle = new Cycle();
            cycle.sCycle = "1";
            Company company = new Company();
            company.Code = "LRX";
            ReportUtility report = new ReportUtility();
            report.GroupBy1 = "";
            report.GroupBy2 = "";
            Period from = new Period();
            from.Value = "202401";
            Period to = new Period();
            to.Value = "202402";
            Employee first = new Employee();
            first.Value = "E1";
            Employee last = new Employee();
            last.Value = "E9";

            DataTable dt = new YTDEmployeeDAL().YTDEMPL(cycle, company, report, new List<Period> { from, to }, new List<Employee> { first, last }, dbconn);

            // Only E1 remains. Its ordinary wage sums to 1000 + 1200 = 2200, its additional wage
            // to 100 + 100 = 200, and its actual AW paid to 50 + 50 = 100.
            Assert.Single(dt.Rows);
            Assert.Equal("E1", dt.Rows[0]["EMP_CODE"]);
            Assert.Equal(2200m, Convert.ToDecimal(dt.Rows[0]["CPFOWWAGE"]));
            Assert.Equal(200m, Convert.ToDecimal(dt.Rows[0]["CPFAWWAGE"]));
            Assert.Equal(100m, Convert.ToDecimal(dt.Rows[0]["ACTUAL_AW_PAID"]));
            // RTRIM of a FLOAT amount writes it as SQL Server does: 1200, not 1200.0
            DataTable pivot = new YTDEmployeeDAL().GetPivotYTD(new Query(), new List<Period> { from, to }, dbconn);
            // The pivot takes an empty Query and the same period range, and the 202402 row's
            // CPFOWWAGE is compared as text.
            Assert.Equal("1200", pivot.Select("PERIOD = '202402'")[0]["CPFOWWAGE"]);
        }

        [Fact]
        public void TheRowsAmountsAndCycleReadBackAndUpdateByItsID()
        {
            DbConnect dbconn = StandInDatabase.Open();
            Ytd(dbconn, "E0", "202401", "LRX", 500);
            Ytd(dbconn, "E1", "202401", "LRX", 1000);
            YTDEmployeeDAL ytd = new YTDEmployeeDAL();
            Assert.True(ytd.LoadByKey("E1", "202401", "1", dbconn));
            // E1's row was inserted second, after E0, hence ID 2; CPFOWWAGE is read back as a
            // double.
            Assert.Equal(2, ytd.ID);
            Assert.Equal("1", ytd.CYCLE);
            Assert.Equal(1000d, ytd.CPFOWWAGE);

            // The update is keyed by ID and takes ordinary wage, additional wage and actual AW
            // paid in that argument order, as the reload confirms.
            ytd.UpdateYtdByID(ytd.ID, 1100m, 200m, 60m, dbconn);

            // A fresh object is loaded so the values come from the table, not from the first
            // object's fields.
            YTDEmployeeDAL updated = new YTDEmployeeDAL();
            updated.LoadByKey("E1", "202401", "1", dbconn);
            Assert.Equal(1100d, updated.CPFOWWAGE);
            Assert.Equal(200d, updated.CPFAWWAGE);
            Assert.Equal(60d, updated.ACTUAL_AW_PAID);
        }

        [Fact]
        public void ALoadOnTheSameObjectReadsTheNewRow()
        {
            DbConnect dbconn = StandInDatabase.Open();
            Ytd(dbconn, "E0", "202401", "LRX", 500);
            Ytd(dbconn, "E1", "202401", "LRX", 1000);
            YTDEmployeeDAL ytd = new YTDEmployeeDAL();
            ytd.LoadByKey("E0", "202401", "1", dbconn);

            // Loading E1 after E0 into the same object must replace E0's 500 with 1000 and leave
            // RowCount at 1.
            Assert.True(ytd.LoadByKey("E1", "202401", "1", dbconn));

            Assert.Equal(1000d, ytd.CPFOWWAGE);
            Assert.Equal(1, ytd.RowCount);
        }

        [Fact]
        public void TheCpfWagesGroupByTheSecondFieldWhenItIsTheOnlyOne()
        {
            DbConnect dbconn = StandInDatabase.Open();
            Ytd(dbconn, "E1", "202401", "LRX", 1000);
            StandInDatabase.Execute(dbconn, "UPDATE EMPSERV SET DEPARTMENT = 'HR'");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, [DESC]) VALUES ('HR', 'DEP', 'Human Resource')");
            Cycle cycle = new Cycle();
            cycle.sCycle = "1";
            ReportUtility report = new ReportUtility();
            report.GroupBy1 = "";
            // Only the second group-by field, DEP, is set. The result still reports it in the GB1
            // column, as the code followed by its CODE description in brackets.
            report.GroupBy2 = "DEP";
            Period period = new Period();
            period.Value = "202401";
            Employee first = new Employee();
            first.Value = "E1";

            // Passing the same period and the same employee twice narrows each range to one value,
            // and an empty Company is passed.
            DataTable dt = new YTDEmployeeDAL().YTDEMPL(cycle, new Company(), report, new List<Period> { period, period }, new List<Employee> { first, first }, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("HR (Human Resource)", dt.Rows[0]["GB1"]);
        }
    }
}
