/*
 * Exercises IncomeTaxReportDAL. Its methods take a DbConnect and a dictionary whose keys are
 * dbconn.ParamSyntax followed by a parameter name. The first test saves, reads and deletes the EA
 * benefit-in-kind header and its per-allowance detail rows. The other tests seed allowance setup,
 * payroll history and tax tables directly. They check which periods, years and tax flags the
 * report sums include, and that a row set up for several years or having several pay lines is
 * counted only once.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class IncomeTaxReportDALTests
    {
        /// <summary>
        /// Builds the full set of EA amount parameters set to zero, with only EA01AMT varied, for
        /// one employee in 2024. Every key carries the connection's parameter prefix, so the same
        /// dictionary fits the DAL's parameterised SQL.
        /// </summary>
        private static Dictionary<string, object> Benefit(DbConnect dbconn, string emp, decimal ea01)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            foreach (string name in new[] { "EA01AMT", "EA02AMT", "EA03AMT", "EA04AMT", "EA05AMT", "EA06AMT", "EA07AMT", "EA08AMT", "EA09AMT", "EA10AMT", "EA11AMT", "EA12AMT", "EA13AMT", "EA14AMT", "EA15AMT", "EA16AMT", "EA17AMT", "EA18AMT", "EA19AMT", "EA20AMT", "EA21AMT", "EA22AMT", "EA23AMT", "EA24AMT", "EA25AMT", "EA22EPFAMT", "EA22TAXAMT", "EA23EPFAMT", "EA23TAXAMT", "EAPCBAMT", "EACP38AMT", "EAZAKATAMT", "EACPFAMT" })
                param[dbconn.ParamSyntax + name] = 0m;
            // This overrides the zero set in the loop, so each call gets a distinct EA01AMT.
            param[dbconn.ParamSyntax + "EA01AMT"] = ea01;
            param[dbconn.ParamSyntax + "EMPCODE"] = emp;
            param[dbconn.ParamSyntax + "YEAR"] = 2024;
            // The car and payment fields are fixed so the update below can be checked by changing
            // one of them.
            param[dbconn.ParamSyntax + "CAR_ISSUE_DATE"] = "2020-05-01";
            param[dbconn.ParamSyntax + "CAR_YEAR"] = 2020;
            param[dbconn.ParamSyntax + "CAR_TYPE"] = "SEDAN";
            param[dbconn.ParamSyntax + "CAR_MODEL"] = "Saga";
            param[dbconn.ParamSyntax + "ADDRESS"] = "KL";
            param[dbconn.ParamSyntax + "PERIHAL_PEMBAYARAN"] = "Bonus";
            return param;
        }

        [Fact]
        public void BenefitsInKindAndTheirDetailAreSavedReadAndDeleted()
        {
            DbConnect dbconn = StandInDatabase.Open();
            IncomeTaxReportDAL dal = new IncomeTaxReportDAL();
            // Two employees are saved for the same year, so the per-year read can be checked both
            // before and after deleting one of them.
            dal.EABenefit_Insert(dbconn, Benefit(dbconn, "E1", 100m));
            dal.EABenefit_Insert(dbconn, Benefit(dbconn, "E2", 200m));
            // The update keeps the same employee and year but changes the amount to 150 and the
            // car model.
            Dictionary<string, object> changed = Benefit(dbconn, "E1", 150m);
            changed[dbconn.ParamSyntax + "CAR_MODEL"] = "Vios";
            dal.EABenefit_Update(dbconn, changed);
            // This dictionary also serves as the key for the reads and the delete. EMPCODE and
            // YEAR choose the employee, and LoginYear is passed as well.
            Dictionary<string, object> detail = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "EMPCODE", "E1" }, { dbconn.ParamSyntax + "YEAR", 2024 }, { dbconn.ParamSyntax + "LoginYear", 2024 },
                { dbconn.ParamSyntax + "ALLOWANCE_CODE", "CAR" }, { dbconn.ParamSyntax + "ALLOWANCE_CODE_DESC", "Car benefit" }, { dbconn.ParamSyntax + "AMOUNT", 150m }
            };
            dal.EABenefitDetail_Insert(dbconn, detail);
            // An empty ErrMsg shows that every write before this point succeeded.
            Assert.Equal(string.Empty, dbconn.ErrMsg);

            // The read shows the updated amount and car model, and PERIHAL_PEMBAYARAN kept from
            // the insert.
            DataRow row = dal.EABenefit_GetByEmpNo(dbconn, detail).Rows[0];
            Assert.Equal(150m, System.Convert.ToDecimal(row["EA01AMT"]));
            Assert.Equal("Vios", row["CAR_MODEL"]);
            Assert.Equal("Bonus", row["PERIHAL_PEMBAYARAN"]);
            // Both employees' headers are returned for the year.
            Assert.Equal(2, dal.EABenefit_GetByYear(dbconn, detail).Rows.Count);
            DataRow car = dal.EABenefitDetail_Get(dbconn, detail).Rows[0];
            Assert.Equal("Car benefit", car["ALLOWANCE_CODE_DESC"]);
            Assert.Equal(150m, System.Convert.ToDecimal(car["AMOUNT"]));

            // Deleting E1 removes both the header and its detail rows. E2's header stays, so the
            // per-year read drops to one row.
            dal.EABenefit_Delete(dbconn, detail);
            Assert.Empty(dal.EABenefit_GetByEmpNo(dbconn, detail).Rows);
            Assert.Empty(dal.EABenefitDetail_Get(dbconn, detail).Rows);
            Assert.Single(dal.EABenefit_GetByYear(dbconn, detail).Rows);
        }

        [Fact]
        public void TaxableAllowancesAreSummedOverThePeriodsAndIr8aTotalled()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // TRAVEL is taxable (IS_TAX 1) and MEAL is not.
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], IS_TAX) VALUES ('TRAVEL', 2024, 1)");
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], IS_TAX) VALUES ('MEAL', 2024, 0)");
            // EMPCODE is stored with a trailing space, and the results return it trimmed as E1.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1 ', '202401', 'TRAVEL', 100)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1 ', '202403', 'TRAVEL', 50)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1 ', '202404', 'TRAVEL', 70)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1 ', '202402', 'MEAL', 30)");
            // The IR8AR row has a GROSSWAGE of 1000 and a few non-zero EA amounts, and the
            // remaining columns are zero.
            StandInDatabase.Execute(dbconn, "INSERT INTO IR8AR (EMPCODE, GROSSWAGE, EA02_AMT, EA03_AMT, EA04_AMT, EA05_AMT, EA06_AMT, EA07_AMT, EA08_AMT, EA09_AMT, EA10_AMT, EA11_AMT, EA12_AMT, EA14_AMT, EA15_AMT, EA16_AMT, EA17_AMT, EA18_AMT, EA19_AMT, EA20_AMT, EA21_AMT, EA22_AMT, EA23_AMT, EA25_AMT, EA26_AMT, EA27_AMT) VALUES ('E1 ', 1000, 1, 0, 0, 5, 0, 0, 0, 0, 0, 0, 0, 0, 0, 7, 2, 0, 0, 0, 0, 0, 0, 9, 3, 0)");
            IncomeTaxReportDAL dal = new IncomeTaxReportDAL();
            // Period1 and Period3 mark the start and end of the range.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "Period1", "202401" }, { dbconn.ParamSyntax + "Period3", "202403" }, { dbconn.ParamSyntax + "LoginYear", 2024 }
            };

            DataTable allowances = dal.GetAllowance(dbconn, param);
            Assert.Single(allowances.Rows);
            Assert.Equal("E1", allowances.Rows[0]["EMPCODE"]);
            Assert.Equal("TRAVEL", allowances.Rows[0]["PAYCODE"]);
            // Only TRAVEL is summed: 100 in 202401 plus 50 in 202403 gives 150. The 202404 amount
            // lies past Period3, and MEAL is not taxable.
            Assert.Equal(150m, System.Convert.ToDecimal(allowances.Rows[0]["SUM_OF_ALLOWANCE"]));

            DataRow ir8a = dal.GetIR8AR(dbconn, param).Rows[0];
            Assert.Equal("E1", ir8a["EMPCODE"]);
            // TotalTax is the gross wage of 1000 plus 18 taken from the EA amount columns.
            Assert.Equal(1018m, System.Convert.ToDecimal(ir8a["TotalTax"]));
            Assert.Equal(12m, System.Convert.ToDecimal(ir8a["LIFE_STYLE"]));
            // EA25_AMT is returned on its own with the stored 9.
            Assert.Equal(9m, System.Convert.ToDecimal(ir8a["EA25_AMT"]));
        }

        [Fact]
        public void ZakatAndTaxAccumulationCountAnAllowanceSetUpForSeveralYearsOnce()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // ZAKAT and TRAVEL are each set up for both 2023 and 2024, so a join on the allowance
            // code alone would match every pay line twice.
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], IS_ZAKAT, TAX_EXEMPT_CODE) VALUES ('ZAKAT', 2023, 'T', NULL), ('ZAKAT', 2024, 'T', NULL), ('TRAVEL', 2023, 'F', 'TE1'), ('TRAVEL', 2024, 'F', 'TE1')");
            // The exemption code also exists for both years.
            StandInDatabase.Execute(dbconn, "INSERT INTO TAXEXMP_TBL (TAX_EXEMPT_CODE, [YEAR]) VALUES ('TE1', 2023), ('TE1', 2024)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202401', 'ZAKAT', 50), ('E1', '202402', 'ZAKAT', 50), ('E1', '202401', 'TRAVEL', 100)");
            IncomeTaxReportDAL dal = new IncomeTaxReportDAL();
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "Period1", "202401" }, { dbconn.ParamSyntax + "Period2", "202403" }, { dbconn.ParamSyntax + "Period3", "202403" }, { dbconn.ParamSyntax + "LoginYear", 2024 }
            };

            // The two ZAKAT lines give 50 + 50 = 100. If both setup years matched, the result
            // would be 200.
            Assert.Equal(100m, System.Convert.ToDecimal(dal.GetZAKAT(dbconn, param).Rows[0]["SUM_OF_ZAKAT"]));
            DataTable accum = dal.GetTaxAccumForFormEReferenceReport(dbconn, param);
            Assert.Single(accum.Rows);
            Assert.Equal("TE1", accum.Rows[0]["TAX_EXEMPT_CODE"]);
            // TRAVEL's 100 is counted once under TE1, although TE1 and TRAVEL each exist for two
            // years.
            Assert.Equal(100m, System.Convert.ToDecimal(accum.Rows[0]["ACCUM_AMT"]));
        }

        [Fact]
        public void TaxableOvertimeIsTheOvertimeOfTaxCodes1To21()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // IS_TAX holds the tax code as text. The codes are 5, 12 and 30, and only the first
            // two are between 1 and 21.
            StandInDatabase.Execute(dbconn, "INSERT INTO PPARA_OT (OT_DESC, IS_TAX) VALUES ('OT5', '5'), ('OT12', '12'), ('OT30', '30')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202401', 'OT5', 100), ('E1', '202401', 'OT12', 40), ('E1', '202401', 'OT30', 7)");
            Dictionary<string, object> param = new Dictionary<string, object> { { dbconn.ParamSyntax + "Period1", "202401" }, { dbconn.ParamSyntax + "Period2", "202412" } };

            // With "TAX" as the third argument, only overtime whose code falls in the taxable
            // range is summed.
            DataTable dt = new IncomeTaxReportDAL().GetOTForFormEReferenceReport(dbconn, param, "TAX");

            // 100 + 40 = 140. OT30's 7 is left out because its code is 30.
            Assert.Equal(140m, System.Convert.ToDecimal(dt.Rows[0]["SUM_OT_AMT"]));
        }

        [Fact]
        public void Pcb22CountsTheTaxOfAPeriodOnceWhateverTheNumberOfItsPayLines()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Both allowances carry tax code 22, so period 202401 has two qualifying pay lines.
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR], IS_TAX) VALUES ('ARREARS', 2024, 22), ('BACKPAY', 2024, 22)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202401', 'ARREARS', 300), ('E1', '202401', 'BACKPAY', 200), ('E1', '202402', 'ARREARS', 100)");
            // Each period has one TAXCAL row. The sums below come from these rows, not from the
            // pay lines.
            StandInDatabase.Execute(dbconn, "INSERT INTO TAXCAL (EMPCODE, PERIOD, B_PCB_WAGE, B_FINAL_TAX, TOTAL_TAX) VALUES ('E1', '202401', 500, 50, 60), ('E1', '202402', 100, 10, 12)");
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { dbconn.ParamSyntax + "Period1", "202401" }, { dbconn.ParamSyntax + "Period3", "202403" }, { dbconn.ParamSyntax + "LoginYear", 2024 }
            };

            DataRow row = new IncomeTaxReportDAL().GetPCB22(dbconn, param).Rows[0];

            // 500 + 100 = 600. Counting 202401 once per pay line would give 1100.
            Assert.Equal(600m, System.Convert.ToDecimal(row["B_PCB_WAGE"]));
            // B_TAX is the sum of B_FINAL_TAX, 50 + 10 = 60.
            Assert.Equal(60m, System.Convert.ToDecimal(row["B_TAX"]));
            // B_TAX2 is the sum of TOTAL_TAX, 60 + 12 = 72. Double-counting 202401 would give 132.
            Assert.Equal(72m, System.Convert.ToDecimal(row["B_TAX2"]));
        }
    }
}
