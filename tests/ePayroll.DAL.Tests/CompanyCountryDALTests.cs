/*
 * Checks CompanyCountryDAL. Two companies are linked to one country and profile, and one of them
 * is moved to another profile by Update. Loading by profile and country then returns only the
 * matching company, with its name trimmed. After that company's links are deleted, the other
 * company's link still gives the country and can still be found under the first profile.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CompanyCountryDALTests
    {
        [Fact]
        public void InsertUpdateThenLoadTheCompaniesOfAProfileAndCountry()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO COUNTRIES (CountryCode, Country) VALUES ('MY', 'MALAYSIA')");
            // The trailing spaces in this name let the later assertion show that the load trims
            // CompanyName.
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode, CompanyName) VALUES ('LRX', 'Lorrerex Sdn Bhd  ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode, CompanyName) VALUES ('ABC', 'ABC Sdn Bhd')");
            CompanyCountryDAL dal = new CompanyCountryDAL();
            Company company = new Company { Code = "LRX" };
            company.CompanyCountry.Country.Name = "MALAYSIA";
            company.CompanyCountry.Profile.Code = "P1";
            dal.Insert(company.CompanyCountry, dbconn);
            CompanyCountry other = new CompanyCountry();
            other.Company.Code = "ABC";
            other.Country.Name = "MALAYSIA";
            other.Profile.Code = "P1";
            dal.Insert(other, dbconn);
            company.CompanyCountry.Profile.Code = "P2";
            // Update keeps the company and country and changes the profile. Afterwards P2 matches
            // only this company, and the other stays on P1.
            dal.Update(company.CompanyCountry, dbconn);

            Profile profile = new Profile { Code = "P2" };
            // The profile's Country.Code holds the country name, the same value the links were
            // stored with through Country.Name.
            profile.Country.Code = "MALAYSIA";
            DataTable dt = dal.LoadCodeandNamebyProfileCodeandCountryCode(profile, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("LRX", dt.Rows[0]["CompanyCode"]);
            Assert.Equal("Lorrerex Sdn Bhd", dt.Rows[0]["CompanyName"]);
            dal.DeletebyCompany(company, dbconn);
            // One row remains because the other company's link still names the country.
            Assert.Single(dal.LoadUniqueCountry(dbconn).Rows);
            profile.Code = "P1";
            Assert.Equal("ABC", dal.LoadCodeandNamebyProfileCodeandCountryCode(profile, dbconn).Rows[0]["CompanyCode"]);
        }
    }
}
