/*
 * Tests the report queries of BankSubmissionDAL. Each query takes a connection and a dictionary of
 * named parameters and returns a DataTable. The seeded rows spread one period's figures across
 * EMPLOYEE, EMPSERV, P_HTRX, EMP_BNK and BANKTRX, and each test checks how a query sums or pivots
 * them: income tax paycodes, EPF, SOCSO, IBG bank transfers and the DBSI bank total. Several tests
 * assert that dbconn.ErrMsg is empty, because the connection reports a query error there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DataAccess;
using Lorrerex.DbUtil;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class BankSubmissionDALTests
    {
        [Fact]
        public void LHDNQuerySumsEachEmployeesPCBAndCP38OfThePeriod()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, NEW_IC, NATIONAL_CODE) VALUES ('E01', 'ALI', '800101', 'MAL')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, NATIONAL_CODE) VALUES ('E02', 'BOB', 'GBR')");
            // E02's NATIONAL_CODE, GBR, is looked up in CODE under category NAT, and that row's
            // METHOD, UK, is expected as E02's NATIONAL. E01, with MAL, is expected to be flagged
            // ISMALAYSIAN Y.
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CATEGORY, CODE, METHOD) VALUES ('NAT', 'GBR', 'UK')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PAYITEM_MY (EMP_NO, INCOME_TAX_AC_NO) VALUES ('E01', 'SG123')");
            foreach (string emp in new[] { "E01", "E02" })
                StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD) VALUES ('" + emp + "', '202403')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E01', '202403', 'PCB', 100)");
            // CP39 (20) is expected to be summed with PCB (100) into SumPCB, giving 120.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E01', '202403', 'CP39', 20)");
            // This row is marked TRIAL_RUN T and is expected to be left out; if it were counted,
            // SumPCB would be 1119.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE, TRIAL_RUN) VALUES ('E01', '202403', 'PCB', 999, 'T')");
            // E02's CP38 amount of 50 goes to SumCP38, and its SumPCB is 0 rather than null,
            // because Convert.ToDecimal of DBNull would throw.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E02', '202403', 'CP38', 50)");
            Dictionary<string, object> param = new Dictionary<string, object> { { "LoginPeriod", "202403" }, { "Query", "" } };

            DataTable dt = new BankSubmissionDAL().LHDNQuery(dbconn, param);

            Assert.Equal(string.Empty, dbconn.ErrMsg);
            Assert.Equal(2, dt.Rows.Count);
            // Rows are expected in employee order, with E01 first.
            Assert.Equal("ALI", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal("SG123", dt.Rows[0]["INCOME_TAX_AC_NO"]);
            Assert.Equal(120m, Convert.ToDecimal(dt.Rows[0]["SumPCB"]));
            Assert.Equal(0m, Convert.ToDecimal(dt.Rows[0]["SumCP38"]));
            Assert.Equal("Y", dt.Rows[0]["ISMALAYSIAN"]);
            Assert.Equal(0m, Convert.ToDecimal(dt.Rows[1]["SumPCB"]));
            Assert.Equal(50m, Convert.ToDecimal(dt.Rows[1]["SumCP38"]));
            Assert.Equal("UK", dt.Rows[1]["NATIONAL"]);
        }

        [Fact]
        public void IBG_MAYBANK_QueryPivotsTheBankPaymentsWithTheirIbgRouteCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E01', 'ALI')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD) VALUES ('E01', '202403')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PAYITEM_MY (EMP_NO) VALUES ('E01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID, BANK_BRANCH, BANK_AC_NO, PERCENT_) VALUES ('E01', 'MBB', 'KL1', '111', 100)");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKMASTER (BANK_ID, BANK_BRANCH, IBG_BANKCODE) VALUES ('MBB', 'KL1', 'MBBEMYKL')");
            // The route code is reached through two lookups. The employee's bank and branch, MBB
            // and KL1, give the BANKMASTER IBG_BANKCODE, and that code together with the group
            // MAYBANK gives IBG_ROUTE_CODE 27010.
            StandInDatabase.Execute(dbconn, "INSERT INTO IBG_ROUTE_CODE (BANK_CODE, IBG_CODE, IBG_ROUTE_CODE) VALUES ('MAYBANK', 'MBBEMYKL', '27010')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, PERIOD, BANK_ID, BANK_AC_NO, TRAN_AMT) VALUES ('E01', '202403', 'MBB', '111', 2500)");
            // IBG_BANK_GROUP has to equal the BANK_CODE of the IBG_ROUTE_CODE row for the route
            // code to be found.
            Dictionary<string, object> param = new Dictionary<string, object> { { "LoginPeriod", "202403" }, { "IBG_BANK_GROUP", "MAYBANK" }, { "Query", "" } };

            DataTable dt = new BankSubmissionDAL().IBG_MAYBANK_Query(dbconn, param);

            Assert.Equal(string.Empty, dbconn.ErrMsg);
            Assert.Single(dt.Rows);
            Assert.Equal("E01", dt.Rows[0]["EMPCODE"]);
            Assert.Equal("27010", dt.Rows[0]["IBG_ROUTE_CODE"]);
            Assert.Equal(2500.0, Convert.ToDouble(dt.Rows[0]["NETT_WAGE"]));
            // The employee has no cash transaction, so the pivoted CASH column is expected to be
            // null rather than 0.
            Assert.Equal(DBNull.Value, dt.Rows[0]["CASH"]);
        }

        [Fact]
        public void EpfQueriesKeepTheEmployeeWithoutVoluntaryEpfAndTotalTheEmployeeColumn()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E01', 'ALI')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD) VALUES ('E01', '202403')");
            // EPF_EMP carries the employee share as a negative AMT_EE (-110) and the employer
            // share of 130, while TOTAL_EPF holds 240. No voluntary EPF paycode is seeded, yet the
            // employee must still appear in both results, each totalling 240.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE, AMT_EE, AMT_ER) VALUES ('E01', '202403', 'M', 'EPF_EMP', -110, 130), ('E01', '202403', 'M', 'TOTAL_EPF', 240, 0), ('E01', '202403', 'M', 'EPF_WAGE', 1000, 0)");
            BankSubmissionDAL dal = new BankSubmissionDAL();

            DataTable epf = dal.EPFQuery_Copy(dbconn, new Dictionary<string, object> { { "LoginPeriod", "202403" }, { "CYCLE", "M" } });
            // GetKWSP takes a period range, Period1 to Period2, and 202401 to 202403 contains the
            // seeded 202403 rows.
            DataTable kwsp = dal.GetKWSP(dbconn, new Dictionary<string, object> { { "Period1", "202401" }, { "Period2", "202403" } });

            Assert.Single(epf.Rows);
            Assert.Equal(240m, Convert.ToDecimal(epf.Rows[0]["TOTALEPF"]));
            Assert.Single(kwsp.Rows);
            Assert.Equal(240m, Convert.ToDecimal(kwsp.Rows[0]["TOTAL_EPF"]));
        }

        [Fact]
        public void TaxSocsoAndBankSumsCountTheServiceRowOfThePeriodOnly()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANY_CODE) VALUES ('E01', 'ALI', 'LRX')");
            // E01 has two EMPSERV rows, 202402 and 202403. The sums are expected as though only
            // the 202403 row joined; CP39A, for example, would read 200 if both rows joined.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD, USERID) VALUES ('E01', '202402', 'SUPPORT'), ('E01', '202403', 'SUPPORT')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE, AMT_ER) VALUES ('E01', '202403', 'CP39A', 100, 0), ('E01', '202403', 'CP38A', -40, 0), ('E01', '202403', 'SOCSO_EMP', -20, 30)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID) VALUES ('E01', '9999')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, PERIOD, TRXID, BANK_AMT) VALUES ('E01', '202403', 1, 2500)");
            Dictionary<string, object> param = new Dictionary<string, object> { { "LoginPeriod", "202403" }, { "YEAR", 2024 }, { "CompanyCode", "LRX" }, { "Query", "" } };
            BankSubmissionDAL dal = new BankSubmissionDAL();

            // The CP39A amount (100) and the CP38A amount (-40) are each expected from their own
            // header query, with the CP38A sum keeping its minus sign.
            Assert.Equal(100m, Convert.ToDecimal(dal.CP39AHeaderAmountQuery(dbconn, param).Rows[0]["SUM_OF_AMOUNT"]));
            Assert.Equal(-40m, Convert.ToDecimal(dal.CP39AHeaderCP38AmountQuery(dbconn, param).Rows[0]["SUM_OF_AMOUNT"]));
            // CP39AQuery's 60 is both paycodes together: 100 + (-40).
            Assert.Equal(60m, Convert.ToDecimal(dal.CP39AQuery(dbconn, param).Rows[0]["SUM_OF_AMOUNT"]));
            DataRow socso = dal.EONSQuery(dbconn, param).Rows[0];
            // SOCSO_EMP's AMT_ER of 30 is expected as ERSOCSO, and its AMT_EE of -20 comes back as
            // the positive SOCSO value 20.
            Assert.Equal(30m, Convert.ToDecimal(socso["ERSOCSO"]));
            Assert.Equal(20m, Convert.ToDecimal(socso["SOCSO"]));
            // DBSIReport_Get takes its period under the key PERIOD rather than LoginPeriod, and
            // NET_WAGES is expected to be E01's BANKTRX BANK_AMT of 2500.
            DataTable dbsi = dal.DBSIReport_Get(dbconn, new Dictionary<string, object> { { "PERIOD", "202403" } });
            Assert.Single(dbsi.Rows);
            Assert.Equal(2500.0, Convert.ToDouble(dbsi.Rows[0]["NET_WAGES"]));
        }

        [Fact]
        public void GetAllowanceLoadsTheAllowances()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR]) VALUES ('TPT', 2024)");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID) VALUES ('E01', 'MBB')");

            // With an empty parameter dictionary, the single seeded ALLOWNCE row is expected back.
            DataTable dt = new BankSubmissionDAL().Get_Allowance(dbconn, new Dictionary<string, object>());

            Assert.Single(dt.Rows);
            Assert.Equal("TPT", dt.Rows[0]["ALLOW_CODE"]);
        }
    }
}
