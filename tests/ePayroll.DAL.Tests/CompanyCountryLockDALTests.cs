/*
 * Covers CompanyCountryLockDAL's period locks. Three unlocked rows are inserted for two companies
 * in one country, and one row is flipped to locked. The rows are then read back by company,
 * country and period, and by year with an extra query. Finally every lock of one company is
 * deleted. The EMPLOYEE rows give that company employees, and no call here writes to that table.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class CompanyCountryLockDALTests
    {
        /// <summary>
        /// Always uses one country. Callers pass null for the period or the lock value when they
        /// only search or delete.
        /// </summary>
        private static CompanyCountryLock Lock(string company, string period, string locked)
        {
            CompanyCountryLock l = new CompanyCountryLock { Lock = locked };
            l.Company.Code = company;
            l.Country.Name = "MALAYSIA";
            l.Period.Value = period;
            return l;
        }

        [Fact]
        public void InsertUpdateThenLoadTheLockOfAPeriod()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANY_CODE) VALUES ('E1', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANY_CODE) VALUES ('E2', 'LRX')");
            CompanyCountryLockDAL dal = new CompanyCountryLockDAL();
            dal.Insert(Lock("LRX", "202401", "0"), dbconn);
            dal.Insert(Lock("LRX", "202402", "0"), dbconn);
            dal.Insert(Lock("ABC", "202401", "0"), dbconn);

            // Only the row that matches company, country and period changes. The other company's
            // row for the same period stays "0".
            dal.UpdateLockByCompanyandCountryandPeriod(Lock("LRX", "202401", "1"), dbconn);

            Assert.Equal("1", dal.LoadLockByCompanyandCountryandPeriod(Lock("LRX", "202401", null), dbconn).Rows[0]["LOCK"]);
            Assert.Equal("0", dal.LoadLockByCompanyandCountryandPeriod(Lock("ABC", "202401", null), dbconn).Rows[0]["LOCK"]);
            // An empty UQuery is passed. The assertion expects a single row for this company, with
            // the flipped period and lock 1, even though the company has a second period in the
            // same year.
            DataTable dt = dal.LoadbyCompanyandCountryandYearandUQuery(Lock("LRX", "202401", null), new Query { UQuery = "" }, dbconn);
            Assert.Single(dt.Rows);
            Assert.Equal("LRX", dt.Rows[0]["COMPANY_CODE"]);
            Assert.Equal("MALAYSIA", dt.Rows[0]["COUNTRY"]);
            Assert.Equal("202401", dt.Rows[0]["LOCKPERIOD"]);
            Assert.Equal("1", dt.Rows[0]["LOCK"]);
            // With a null period, Delete removes every period of the company in that country, and
            // the other company's lock survives.
            dal.Delete(Lock("LRX", null, null), dbconn);
            Assert.Empty(dal.LoadLockByCompanyandCountryandPeriod(Lock("LRX", "202402", null), dbconn).Rows);
            Assert.Single(dal.LoadLockByCompanyandCountryandPeriod(Lock("ABC", "202401", null), dbconn).Rows);
        }
    }
}
