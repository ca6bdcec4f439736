/*
 * Exercises IncomeTaxDAL, which keeps tax bands as Cfund objects with a year, company and
 * category, and which also builds a listing of a company's employees with gross pay and tax. The
 * first test covers band insert, update and delete, and how the load methods filter differently.
 * The second covers yearly initialization and copying default bands from the NONE company. The
 * third builds the employee listing from the employee, employment, payroll-history and code
 * tables.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class IncomeTaxDALTests
    {
        /// <summary>
        /// Builds a band. FROM_SALARY, TO_SALARY and RATE are read back as the FM_AMOUNT, TO_AMOUNT
        /// and _PERCENT columns.
        /// </summary>
        private static Cfund Band(string year, string company, string cat, string from, string to, string rate)
        {
            Cfund fund = new Cfund();
            fund.Period.Year = year;
            fund.Companycode = company;
            fund.CAT = cat;
            fund.FROM_SALARY = from;
            fund.TO_SALARY = to;
            fund.RATE = rate;
            return fund;
        }

        [Fact]
        public void InsertsLoadsUpdatesAndDeletesTaxBands()
        {
            DbConnect dbconn = StandInDatabase.Open();
            IncomeTaxDAL dal = new IncomeTaxDAL();
            dal.Insert(Band("2024", "LRX", "JIT", "0", "5000", "5"), dbconn);
            dal.Insert(Band("2024", "LRX", "TAX", "5000", "10000", "10"), dbconn);
            dal.Insert(Band("2024", "OTHER", "TAX", "0", "9000", "7"), dbconn);

            // LoadAll filters by year and company, so it returns both LRX bands, JIT and TAX.
            Assert.Equal(2, dal.LoadAll(Band("2024", "LRX", null, null, null, null), dbconn).Rows.Count);
            // LoadAllByKey filters by year and category across companies, so it returns the LRX
            // and OTHER TAX bands.
            Assert.Equal(2, dal.LoadAllByKey(Band("2024", null, "TAX", null, null, null), dbconn).Rows.Count);
            // With the same year and company as LoadAll, LoadIncomeTax returns only one of the two
            // LRX bands, so it applies a further restriction.
            Assert.Single(dal.LoadIncomeTax(Band("2024", "LRX", null, null, null, null), dbconn).Rows);
            Cfund changed = Band("2024", "LRX", "TAX", "6000", "12000", "12.5");
            // ID 2 is the second insert, which assumes IDs are numbered from 1 in insert order.
            changed.ID = "2";
            dal.Update(changed, dbconn);

            DataRow row = dal.LoadAllByYearCatCom(Band("2024", "LRX", "TAX", null, null, null), dbconn).Rows[0];
            Assert.Equal(6000m, System.Convert.ToDecimal(row["FM_AMOUNT"]));
            Assert.Equal(12000m, System.Convert.ToDecimal(row["TO_AMOUNT"]));
            // The fractional rate 12.5 reads back exactly.
            Assert.Equal(12.5m, System.Convert.ToDecimal(row["_PERCENT"]));

            dal.Delete(changed, dbconn);
            // After the changed band is deleted, no LRX TAX band is left for 2024.
            Assert.Empty(dal.LoadAllByYearCatCom(Band("2024", "LRX", "TAX", null, null, null), dbconn).Rows);
        }

        [Fact]
        public void InitializeCopiesLastYearsBandsAndDefaultCopiesTheNoneCompanys()
        {
            DbConnect dbconn = StandInDatabase.Open();
            IncomeTaxDAL dal = new IncomeTaxDAL();
            dal.Insert(Band("2023", "NONE", "TAX", "0", "5000", "5"), dbconn);
            dal.Insert(Band("2023", "NONE", "JIT", "5000", "9000", "8"), dbconn);
            dal.Insert(Band("2024", "NONE", "OLD", "0", "1", "1"), dbconn);
            Period period = new Period();
            period.IniYear = "2024";

            // For IniYear 2024, InitializeIncomeTax copies the two bands from the year before and
            // returns the number copied, which is 2.
            Assert.Equal(2, dal.InitializeIncomeTax(period, dbconn));
            // The 2024 OLD band that already existed is gone, so initialization clears the target
            // year before copying.
            Assert.Empty(dal.LoadAllByKey(Band("2024", null, "OLD", null, null, null), dbconn).Rows);

            // InsertDefaultIncomeTax copies the year's NONE bands to the given company. The JIT
            // band arrives with its lower bound of 5000 and its rate of 8.
            dal.InsertDefaultIncomeTax(Band("2024", "LRX", null, null, null, null), dbconn);
            DataTable dt = dal.LoadAllByYearCatCom(Band("2024", "LRX", "JIT", null, null, null), dbconn);
            Assert.Single(dt.Rows);
            Assert.Equal(5000m, System.Convert.ToDecimal(dt.Rows[0]["FM_AMOUNT"]));
            Assert.Equal(8m, System.Convert.ToDecimal(dt.Rows[0]["_PERCENT"]));
        }

        [Fact]
        public void DaftarBuktiListsTheCompanysEmployeesWithGrossAndTax()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Of the two employees, only E1 has a tax account number and a national code. E2's
            // TENURE_SERV is NONE.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANY_CODE, INCOME_TAX_AC_NO, NATIONAL_CODE) VALUES ('E1', 'Budi', 'ID1', 'NP1', 'ID')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANY_CODE) VALUES ('E2', 'Adi', 'ID1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (EMP_NO, TENURE_SERV, LASTUPDATEDATE) VALUES ('E1', '21-100-01', '2024-01-01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (EMP_NO, TENURE_SERV, LASTUPDATEDATE) VALUES ('E2', 'NONE', '2024-01-01')");
            // E1 has GROSS_WAGE 9000 and INCO 450 in 202401, plus INCO 99 in 202312, which falls
            // outside the requested period.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202401', 'GROSS_WAGE', 9000)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202401', 'INCO', 450)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, PAYCODE, AMT_EE) VALUES ('E1', '202312', 'INCO', 99)");
            // National code ID maps to IDN, which appears in the result as KODENEGARA.
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, CATEGORY, MAPCODE) VALUES ('ID', 'NAT', 'IDN')");

            // Both employees of company ID1 are listed, including E2, who has no payroll history.
            DataTable dt = new IncomeTaxDAL().Load_Daftar_Bukti_PPh_2126("202401", "ID1", dbconn);

            Assert.Equal(2, dt.Rows.Count);
            // E2 is listed before E1, so the rows are not ordered by employee number. NOMOR2 is a
            // six-digit running number in row order.
            Assert.Equal("Adi", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal("000001", dt.Rows[0]["NOMOR2"]);
            // A TENURE_SERV of NONE gives an empty CODEPAJAK, and having no history gives BRUTO 0
            // rather than null.
            Assert.Equal("", dt.Rows[0]["CODEPAJAK"]);
            Assert.Equal(0m, System.Convert.ToDecimal(dt.Rows[0]["BRUTO"]));
            DataRow budi = dt.Rows[1];
            Assert.Equal("000002", budi["NOMOR2"]);
            Assert.Equal("NP1", budi["NPWP"]);
            Assert.Equal("21-100-01", budi["CODEPAJAK"]);
            Assert.Equal(9000m, System.Convert.ToDecimal(budi["BRUTO"]));
            // DIPOTONG counts only the 202401 INCO amount; the 99 from 202312 is left out.
            Assert.Equal(450m, System.Convert.ToDecimal(budi["DIPOTONG"]));
            Assert.Equal("IDN", budi["KODENEGARA"]);
        }
    }
}
