/*
 * Runs CasualDAL against a database from StandInDatabase.Open. Each test seeds EMPLOYEE, CODE,
 * ALLOWNCE, CASUAL, P_HTRX and BANKTRX rows with raw SQL, then calls the DAL's insert, update,
 * load and report methods and checks the rows it returns. A Casual object carries the filters.
 * Insert, Update and the batch load take bare values, while the report loaders and the
 * company-code update take pre-quoted SQL lists such as 'D1','E2'. Several lists hold a code with
 * an unescaped apostrophe, and the tests expect those lists still to match exactly the listed
 * rows. Row counts and IDs assume each opened database starts empty.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CasualDALTests
    {
        [Fact]
        public void InsertUpdateThenLoadByBatchJoinsNamesAndDescriptions()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E1', 'Ali')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('D1', 'Dept One', 'DEP')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('S1', 'Sec One', 'SEC')");
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [DESC], [YEAR]) VALUES ('TR', 'Transport', 2024)");
            CasualDAL dal = new CasualDAL();
            // Every numeric field is a string in Casual. The asserts turn the loaded columns back
            // into decimals, so the DAL stores them as numbers.
            Casual c = new Casual { EMPCODE = "E1", PDATE = new DateTime(2024, 1, 15), PERIOD = "202401", BATCHNO = "B1", VOUCHER = "V1", DEPARTMENT_CODE = "D1", RATE = "10", HOUR = "8", AMOUNT = "80", ALLOW_CODE1 = "TR", AMOUNT1 = "5", TOTAL_AMOUNT = "85", SECTION_CODE = "S1", CYCLE = "1", COMPANYCODE = "CO1", PERIOD_OBJ = new DateTime(2024, 1, 31) };
            dal.Insert(c, dbconn);
            // Inserting the same object twice gives two CASUAL rows. The asserts read them back as
            // ID 1 and ID 2, so IDs are expected to start at 1 in an empty table.
            dal.Insert(c, dbconn);
            // Update picks its row by ID. Setting it to "2" changes only the second row, so the
            // first row must keep voucher V1, as the last assertion checks.
            c.ID = "2"; c.HOUR = "9"; c.AMOUNT = "90"; c.TOTAL_AMOUNT = "95"; c.VOUCHER = "V2";
            dal.Update(c, dbconn);

            DataTable dt = new DataTable();
            // LoadAllDataByBatchNo returns a reader rather than a table. The DataTable copies it,
            // and the join adds EMPNAME from EMPLOYEE and the *_DESC columns from CODE and
            // ALLOWNCE.
            dt.Load(dal.LoadAllDataByBatchNo(c, dbconn));

            Assert.Equal(2, dt.Rows.Count);
            DataRow r = dt.Select("ID = 2")[0];
            Assert.Equal("E1", r["EMPCODE"]);
            Assert.Equal("Ali", r["EMPNAME"]);
            Assert.Equal(new DateTime(2024, 1, 15), r["PDATE"]);
            Assert.Equal("V2", r["VOUCHER"]);
            Assert.Equal("Dept One", r["DEPARTMENT_CODE_DESC"]);
            Assert.Equal(10m, Convert.ToDecimal(r["RATE"]));
            Assert.Equal(9m, Convert.ToDecimal(r["HOUR"]));
            Assert.Equal(90m, Convert.ToDecimal(r["AMOUNT"]));
            Assert.Equal("Transport", r["ALLOW_CODE1_DESC"]);
            Assert.Equal(5m, Convert.ToDecimal(r["AMOUNT1"]));
            Assert.Equal(95m, Convert.ToDecimal(r["TOTAL_AMOUNT"]));
            Assert.Equal("Sec One", r["SECTION_CODE_DESC"]);
            Assert.Equal("CO1", r["COMPANYCODE"]);
            Assert.Equal("V1", dt.Select("ID = 1")[0]["VOUCHER"]);
        }

        [Fact]
        public void TransactionListingByDepartmentAddsUpEqualHoursAndAmounts()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E1', 'Ali')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('D1', 'Dept One', 'DEP')");
            // Two identical rows of 8 hours and 80 each. The report must sum them into one row of
            // 16 hours and 160, not drop one as a duplicate.
            StandInDatabase.Execute(dbconn, "INSERT INTO CASUAL (EMPCODE, PERIOD, CYCLE, BATCHNO, DEPARTMENT_CODE, SECTION_CODE, [HOUR], AMOUNT) VALUES ('E1', '202401', '1', 'B1', 'D1', 'S1', 8, 80), ('E1', '202401', '1', 'B1', 'D1', 'S1', 8, 80)");
            // The P_HTRX row is non-trial (TRIAL_RUN 'F') and the BANKTRX row is a CASH payment,
            // both for the same employee, period and cycle as the CASUAL rows.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, AMT_EE, AMT_ER, TRIAL_RUN) VALUES ('E1', '202401', '1', 'NETT_WAGE', 160, 0, 'F')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, PERIOD, CYCLE, BANK_ID, TRAN_AMT) VALUES ('E1', '202401', '1', 'CASH', 160)");
            // These values carry their own quotes because this report puts them straight into SQL
            // lists. A bare 202401 would not be quoted for it.
            Casual c = new Casual { PERIOD = "'202401'", CYCLE = "'1'", BATCHNO = "'B1'", DEPARTMENT_CODE = "'D1'", SECTION_CODE = "'S1'" };

            DataTable dt = new CasualDAL().LoadTransactionListingReportByDepartment(c, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal(16m, Convert.ToDecimal(dt.Rows[0]["HOUR"]));
            Assert.Equal(160m, Convert.ToDecimal(dt.Rows[0]["AMOUNT"]));
        }

        [Fact]
        public void LoadByCostCenterAndDeparmentAndDateTakesQuotedCodesWithAnApostrophe()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, WORKER_TYPE) VALUES ('E1', 'C'), ('E2', 'C'), ('E3', 'C')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('D1', 'Dept One', 'DEP'), ('O''NEIL', 'O''Neil Dept', 'DEP'), ('D3', 'Dept Three', 'DEP')");
            // Department O'NEIL is written as 'O''NEIL' in SQL. E3 in D3 is the row the filter
            // must leave out.
            StandInDatabase.Execute(dbconn, "INSERT INTO CASUAL (EMPCODE, DEPARTMENT_CODE, SECTION_CODE, [HOUR], TOTAL_AMOUNT) VALUES ('E1', 'D1', 'S1', 8, 80), ('E2', 'O''NEIL', 'S1', 4, 40), ('E3', 'D3', 'S1', 2, 20)");
            // The apostrophe inside O'NEIL is not doubled, yet the list must still match D1 and
            // O'NEIL and nothing else.
            Casual c = new Casual { DEPARTMENT_CODE = "'D1','O'NEIL'", SECTION_CODE = "'S1'" };

            DataTable dt = new DataTable();
            dt.Load(new CasualDAL().LoadByCostCenterAndDeparmentAndDate(c, dbconn));

            Assert.Equal(2, dt.Rows.Count);
            // In this result DEPARTMENT_CODE holds the CODE description rather than the code.
            // C_TOTAL_AMOUNT is each department's TOTAL_AMOUNT: 80 for D1 and 40 for O'NEIL.
            Assert.Equal(80m, Convert.ToDecimal(dt.Select("DEPARTMENT_CODE = 'Dept One'")[0]["C_TOTAL_AMOUNT"]));
            Assert.Equal(40m, Convert.ToDecimal(dt.Select("DEPARTMENT_CODE = 'O''Neil Dept'")[0]["C_TOTAL_AMOUNT"]));
        }

        [Fact]
        public void ReportsTakeQuotedDepartmentAndSectionCodesWithAnApostrophe()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, WORKER_TYPE) VALUES ('E1', 'Ali', 'C'), ('E2', 'Bea', 'C'), ('E3', 'Cal', 'C')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('D1', 'Dept One', 'DEP'), ('O''NEIL', 'O''Neil Dept', 'DEP'), ('D3', 'Dept Three', 'DEP')");
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], IS_FUND) VALUES ('TR', 2024, 'Y')");
            // Totals are E1 85, E2 43 and E3 21. E2 is also in section S'2, which has an
            // apostrophe, and E3 is in department D3, outside the filter.
            StandInDatabase.Execute(dbconn, "INSERT INTO CASUAL (EMPCODE, PDATE, PERIOD, CYCLE, BATCHNO, DEPARTMENT_CODE, SECTION_CODE, [HOUR], AMOUNT, ALLOW_CODE1, AMOUNT1, TOTAL_AMOUNT) VALUES "
                + "('E1', '2024-01-15', '202401', '1', 'B1', 'D1', 'S1', 8, 80, 'TR', 5, 85), ('E2', '2024-01-15', '202401', '1', 'B1', 'O''NEIL', 'S''2', 4, 40, 'TR', 3, 43), ('E3', '2024-01-15', '202401', '1', 'B1', 'D3', 'S1', 2, 20, 'TR', 1, 21)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, AMT_EE, AMT_ER, TRIAL_RUN) VALUES ('E1', '202401', '1', 'CPFEMP', 10, 17, 'F'), ('E2', '202401', '1', 'CPFEMP', 6, 9, 'F'), ('E3', '202401', '1', 'CPFEMP', 2, 3, 'F')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, PERIOD, CYCLE, BANK_ID, TRAN_AMT) VALUES ('E1', '202401', '1', 'CASH', 85), ('E2', '202401', '1', 'CASH', 43), ('E3', '202401', '1', 'CASH', 21)");
            // EMPCODE lists all three employees, so only the department and section lists can drop
            // E3. TempTableName and SORTBY go to the DAL with the other filters.
            Casual c = new Casual { PERIOD = "'202401'", CYCLE = "'1'", BATCHNO = "'B1'", EMPCODE = "'E1','E2','E3'", WORKERTYPE = "'C'", DEPARTMENT_CODE = "'D1','O'NEIL'", SECTION_CODE = "'S1','S'2'", TempTableName = "#CASUAL_EMP", SORTBY = "EMPCODE", PERIOD_OBJ = new DateTime(2024, 1, 31) };
            CasualDAL dal = new CasualDAL();

            // Report types 1 and 3 must give 85 + 43 = 128, for E1 and E2 only. Type 2 must give
            // 149 = 85 + 43 + 21, so E3 from department D3 is counted there as well.
            foreach (string reportType in new[] { "1", "2", "3" })
            {
                c.REPORTTYPE = reportType;
                DataTable byDate = new DataTable();
                byDate.Load(dal.LoadByDateRange(c, dbconn));
                Assert.Equal(reportType == "2" ? 149m : 128m, Convert.ToDecimal(byDate.Rows[0]["C_TOTAL_AMOUNT"]));
            }
            DataTable listing = dal.LoadTransactionListingReport(c, dbconn);
            // With SORTBY EMPCODE the listing holds E1 then E2. The codes are trimmed before
            // comparing, and E2's AMOUNT is its 40.
            Assert.Equal(new[] { "E1", "E2" }, new[] { listing.Rows[0]["EMPCODE"].ToString().Trim(), listing.Rows[1]["EMPCODE"].ToString().Trim() });
            Assert.Equal(40m, Convert.ToDecimal(listing.Rows[1]["AMOUNT"]));
            Assert.Equal(2, listing.Rows.Count);
            DataTable byDepartment = dal.LoadTransactionListingReportByDepartment(c, dbconn);
            Assert.Equal(40m, Convert.ToDecimal(byDepartment.Select("DEPARTMENT_CODE = 'O''NEIL'")[0]["AMOUNT"]));
            Assert.Equal(2, byDepartment.Rows.Count);
            DataTable summary = dal.LoadDepartmentSummaryReport(c, dbconn);
            // The summary is keyed by department description. O'Neil Dept totals E2's 43.
            Assert.Equal(43m, Convert.ToDecimal(summary.Select("DEPARTMENT_CODE_DESC = 'O''Neil Dept'")[0]["TOTAL_AMOUNT"]));
            Assert.Equal(2, summary.Rows.Count);
            DataTable fromHtrx = dal.LoadDepartmentSummaryReportFromP_HTRX(c, dbconn);
            // AMT_EE is the CPFEMP employee share of E1 and E2: 10 + 6 = 16. E3's 2 is left out.
            Assert.Equal(16m, Convert.ToDecimal(fromHtrx.Rows[0]["AMT_EE"]));
            // TR is marked IS_FUND 'Y' in ALLOWNCE, so its AMOUNT1 values appear here: 3 for
            // department O'NEIL, and two rows once E3 is filtered out.
            DataTable allowance = dal.LoadAllownceWithFundType(c, dbconn);
            Assert.Equal(3m, Convert.ToDecimal(allowance.Select("DEPARTMENT_CODE = 'O''NEIL'")[0]["AMOUNT1"]));
            Assert.Equal(2, allowance.Rows.Count);
            DataTable byBatch = dal.LoadTransactionGroupByBatch(c, dbconn);
            // Grouping by batch gives a single B1 total of 85 + 43 = 128.
            Assert.Equal(128m, Convert.ToDecimal(byBatch.Rows[0]["TOTAL_AMOUNT"]));
        }

        [Fact]
        public void UpdateCompanyCodeByEmpNoTakesTheEmployeesOfAQuotedList()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANY_CODE) VALUES ('E1', 'CO1'), ('E2', 'CO2')");
            StandInDatabase.Execute(dbconn, "INSERT INTO CASUAL (EMPCODE, PERIOD, BATCHNO) VALUES ('E1', '202401', 'B1'), ('E2', '202401', 'B1')");

            // Only EMPCODE is pre-quoted here. PERIOD and BATCHNO are bare. Each CASUAL row takes
            // the COMPANY_CODE of its own EMPLOYEE row, so E1 gets CO1 and E2 gets CO2.
            new CasualDAL().UpdateCompanyCodeByEmpNo(new Casual { EMPCODE = "'E1','E2'", PERIOD = "202401", BATCHNO = "B1" }, dbconn);

            DataTable dt = new DataTable();
            // The read passes the connection's dbTrans, so it runs under the same transaction as
            // the update.
            dbconn.FillTable("SELECT COMPANYCODE FROM CASUAL ORDER BY EMPCODE", dbconn.dbTrans, dt);
            Assert.Equal("CO1", dt.Rows[0]["COMPANYCODE"]);
            Assert.Equal("CO2", dt.Rows[1]["COMPANYCODE"]);
        }
    }
}
