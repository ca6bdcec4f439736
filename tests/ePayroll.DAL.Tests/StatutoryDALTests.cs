/*
 * Checks that StatutoryDAL writes and reads statutory values against a fresh database from
 * StandInDatabase.Open, seeding the lookup rows each query needs with raw SQL first. One test
 * inserts a company's value, updates it, then reloads it by company and code. One checks that the
 * company lookup matches on country name. One sends a single set of rate fields through Update and
 * expects them in the EPF, SDF and PAYPARA1 tables. The last checks the country-wide listing when
 * the query object is empty.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class StatutoryDALTests
    {
        [Fact]
        public void InsertThenUpdateTransValueAndLoadItByCompanyAndCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Seeds the Statutory_Codes row with the same code and country that the inserted value
            // is set against.
            StandInDatabase.Execute(dbconn, "INSERT INTO Statutory_Codes (CODE, Country) VALUES ('CFUND_NO', 'MALAYSIA')");
            Statutory statutory = new Statutory();
            statutory.Company.Code = "LRX";
            statutory.Company.CompanyCountry.Country.Name = "MALAYSIA";
            statutory.StatutoryCode.Code = "CFUND_NO";
            statutory.StatutoryCode.Country.Name = "MALAYSIA";
            statutory.StatutoryCode.Description = "EPF No";
            statutory.TransValue = "001234";
            statutory.ControlName = "txtEPF";
            StatutoryDAL dal = new StatutoryDAL();
            dal.Insert(statutory, dbconn);
            // Only TransValue changes before the update, so company, code and country still
            // identify the row written by Insert.
            statutory.TransValue = "009876";

            dal.UpdateTransValuebyTransTypeandCompanyandCountry(statutory, dbconn);

            DataTable dt = dal.LoadTransValuebyCompanyandStatutoryCode(statutory, dbconn);
            Assert.Single(dt.Rows);
            Assert.Equal("009876", dt.Rows[0]["TransValue"]);
            // ID 1 and a single row show that the update changed the inserted row and did not add
            // a second one.
            Assert.Equal(1, System.Convert.ToInt32(dt.Rows[0]["ID"]));
        }

        [Fact]
        public void LoadbyCompanyFindsTheRowsOfTheCompanysCountryName()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO Statutory_Codes (CODE, Country) VALUES ('CFUND_NO', 'MALAYSIA')");
            StandInDatabase.Execute(dbconn, "INSERT INTO STATUTORY (TRANSVALUE, COMPANYCODE, TRANSTYPE, Country) VALUES ('001234', 'LRX', 'CFUND_NO', 'MALAYSIA')");
            Company company = new Company();
            company.Code = "LRX";
            // The country code "MY" differs from the stored 'MALAYSIA' while the name matches, so
            // finding the row shows the lookup uses the country name.
            company.CompanyCountry.Country.Code = "MY";
            company.CompanyCountry.Country.Name = "MALAYSIA";

            DataTable dt = new StatutoryDAL().LoadbyCompany(company, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("001234", dt.Rows[0]["TRANSVALUE"]);
        }

        [Fact]
        public void UpdateOfTheEPFRatesAlsoUpdatesSDFAndPaypara1()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // The EPF row is for age type 'A' and year 2024, which LoadEPF later selects through
            // the LoginYear parameter.
            StandInDatabase.Execute(dbconn, "INSERT INTO EPF (EPF_AGE_TYPE, EPF_DESC, [YEAR]) VALUES ('A', 'Below 60', 2024)");
            // The SDF row spans 202401 to 202412, so period 202406 falls inside it both for the
            // update and for LoadSDF.
            StandInDatabase.Execute(dbconn, "INSERT INTO SDF (PERIODSTART, PERIODEND, SDF) VALUES ('202401', '202412', 1)");
            StandInDatabase.Execute(dbconn, "INSERT INTO PAYPARA1 (PCB_BY_FORMULA) VALUES ('0')");
            Statutory rates = new Statutory();
            // Each property lands in a differently named column, as the asserts below show: AGETO
            // goes to AGE_TO, SALARY1 to SALARY_TO1, EMPER1 to EMP_ER1, HRDP to SDF, MAXSALARY to
            // SDF_MAX, MINCONTRI to SDF_MIN and INCLUDECODE to CP39_IN_NETT_TAX_AMT.
            rates.AgeType = "A";
            rates.DESCRIPTION = "Under 60";
            rates.AGEFROM = "0";
            rates.AGETO = "59";
            rates.SALARY1 = "5000";
            rates.EMPER1 = "13";
            rates.EMPER2 = "12";
            rates.EMPEE1 = "11";
            rates.EMPEE2 = "9";
            rates.HRDP = "0.5";
            rates.MAXSALARY = "10";
            rates.MINCONTRI = "2";
            rates.PCB_BY_FORMULA = "1";
            rates.INCLUDECODE = "Y";
            StatutoryDAL dal = new StatutoryDAL();

            dal.Update(rates, dbconn, "EPF", "202406", null);

            // The parameter key is prefixed with dbconn.ParamSyntax, the same way the other DAL
            // calls in these tests pass named SQL parameters.
            DataRow epf = dal.LoadEPF(null, dbconn, "A", new System.Collections.Generic.Dictionary<string, object> { { dbconn.ParamSyntax + "LoginYear", "2024" } }).Rows[0];
            Assert.Equal("Under 60", epf["EPF_DESC"]);
            Assert.Equal(59, System.Convert.ToInt32(epf["AGE_TO"]));
            Assert.Equal(5000m, System.Convert.ToDecimal(epf["SALARY_TO1"]));
            Assert.Equal(13m, System.Convert.ToDecimal(epf["EMP_ER1"]));
            Assert.Equal(9m, System.Convert.ToDecimal(epf["EMP_EE2"]));
            DataRow sdf = dal.LoadSDF(null, dbconn, "202406").Rows[0];
            Assert.Equal(0.5m, System.Convert.ToDecimal(sdf["SDF"]));
            Assert.Equal(10m, System.Convert.ToDecimal(sdf["SDF_MAX"]));
            Assert.Equal(2m, System.Convert.ToDecimal(sdf["SDF_MIN"]));
            DataRow paypara = dal.LoadPaypara1(null, dbconn).Rows[0];
            Assert.Equal("1", paypara["PCB_BY_FORMULA"]);
            Assert.Equal("Y", paypara["CP39_IN_NETT_TAX_AMT"]);
        }

        [Fact]
        public void LoadAllTransValueByCountryWithNoCompanySelectedListsEveryCompany()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // One statutory value for company ACME under type IRASNO in SINGAPORE, with ACME
            // present in Companies and given a single employee.
            StandInDatabase.Execute(dbconn, "INSERT INTO STATUTORY (TRANSVALUE, COMPANYCODE, TRANSTYPE, Country) VALUES ('IR1', 'ACME', 'IRASNO', 'SINGAPORE')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode) VALUES ('ACME')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANY_CODE) VALUES ('E1', 'ACME')");
            Country country = new Country();
            // Code is compared with the row's Country column and Type with its TRANSTYPE, which is
            // why both hold those stored values.
            country.Code = "SINGAPORE";
            country.Type = "IRASNO";

            DataTable dt = new StatutoryDAL().LoadAllTransValueByCountry(country, new Query(), dbconn);

            Assert.Single(dt.Rows);
            // With an empty Query no company filter applies, and the value comes back with a
            // bracketed suffix, here "[1]", while TRANSCOMP pairs it with the company code as "IR1
            // [ ACME ]".
            Assert.Equal("IR1[1]", dt.Rows[0]["TRANSVALUE"]);
            Assert.Equal("IR1 [ ACME ]", dt.Rows[0]["TRANSCOMP"]);
        }
    }
}
