/*
 * Checks CompanyDAL. It covers inserting and updating a company, then loading it joined with one
 * address type and its country profile. It also lists company codes by country and runs the
 * common-law report for a company code holding an apostrophe. Addresses and Companies_Countries
 * rows are seeded by SQL, while Companies rows come from the DAL in the first test and from SQL in
 * the others.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CompanyDALTests
    {
        [Fact]
        public void InsertUpdateThenLoadTheCompanyWithItsAddressAndProfile()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO Addresses (CompanyCode, AddressType, Address1, Postal, Country) VALUES ('LRX', 'C', '1 Jalan Ampang', '50450', 'MALAYSIA')");
            // LRX has two address types, C and M. The load must pick only the one named in
            // Address.Type, which is why a single row is expected.
            StandInDatabase.Execute(dbconn, "INSERT INTO Addresses (CompanyCode, AddressType, Address1) VALUES ('LRX', 'M', 'PO Box 1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies_Countries (CompanyCode, Country, PROFILECODE) VALUES ('LRX', 'MALAYSIA', 'P1')");
            CompanyDAL dal = new CompanyDAL();
            Company company = new Company { Code = "LRX", Name = "Lorrerex", RegistrationNumber = "123-A", WebsiteAddress = "lrx.my", Description = "HQ" };
            dal.Insert(company, dbconn);
            company.Name = "Lorrerex Sdn Bhd";
            company.Photograph = "logo.png";
            // Update writes the new Name and Photograph. RegistrationNumber, WebsiteAddress and
            // Description must keep the values set by Insert.
            dal.Update(company, dbconn);
            // The address type is set only after Insert and Update, so it acts purely as a filter
            // for the load.
            company.Address.Type = "C";

            DataTable dt = dal.LoadCompanyandAddressbyCompanyCodeandAddressType(company, dbconn);

            Assert.Single(dt.Rows);
            DataRow r = dt.Rows[0];
            Assert.Equal("LRX", r["CompanyCode"]);
            Assert.Equal("Lorrerex Sdn Bhd", r["CompanyName"]);
            Assert.Equal("123-A", r["RegistrationNumber"]);
            Assert.Equal("lrx.my", r["WebsiteAddress"]);
            Assert.Equal("HQ", r["Description"]);
            Assert.Equal("logo.png", r["Photograph"]);
            Assert.Equal("1 Jalan Ampang", r["Address1"]);
            Assert.Equal("50450", r["Postal"]);
            Assert.Equal("P1", r["PROFILECODE"]);
        }

        [Fact]
        public void LoadCodebyCountryGivesTheCompaniesOfThatCountry()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode) VALUES ('LRX'), ('SGC')");
            // Two companies in different countries. Filtering by MALAYSIA must return just LRX.
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies_Countries (CompanyCode, Country) VALUES ('LRX', 'MALAYSIA'), ('SGC', 'SINGAPORE')");
            Country country = new Country();
            country.Name = "MALAYSIA";

            DataTable dt = new CompanyDAL().LoadCodebyCountry(country, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("LRX", dt.Rows[0]["CompanyCode"]);
        }

        [Fact]
        public void LoadCommonLawReportTakesACompanyCodeWithAnApostrophe()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode, CompanyName) VALUES ('O''NEIL', 'O''Neil Sdn Bhd'), ('LRX', 'Lorrerex')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANY_CODE) VALUES ('E1', 'O''NEIL'), ('E2', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (PERIOD, EMPCODE, PAYCODE, AMT_EE, COMPANY) VALUES ('202401', 'E1', 'BASIC', 2000, 'O''NEIL'), ('202401', 'E2', 'BASIC', 1000, 'LRX')");
            // EMPSERV supplies NEW_SALARY per employee, company and period. Each company has one
            // employee, one BASIC pay row and one salary row.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, NEW_SALARY, company, period, CATEGORY) VALUES ('E1', 2000, 'O''NEIL', '202401', 'A'), ('E2', 1000, 'LRX', '202401', 'A')");

            // Unlike the Casual reports, the company code is passed bare, with a single
            // apostrophe. The DAL must match it against the stored O'NEIL rows.
            DataTable dt = new CompanyDAL().LoadCommonLawReport(new Period { Value = "202401" }, new Company { Code = "O'NEIL" }, new Query(), dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("O'Neil Sdn Bhd", dt.Rows[0]["CompanyName"]);
            // Large and Total both come to E1's 2000. LRX's 1000 must not be added, since the
            // report is for O'NEIL only.
            Assert.Equal(2000m, System.Convert.ToDecimal(dt.Rows[0]["Large"]));
            Assert.Equal(2000m, System.Convert.ToDecimal(dt.Rows[0]["Total"]));
        }
    }
}
