/*
 * Checks Form8ADAL.Get, which is driven by a parameter dictionary. It returns SOCSO rows for the
 * pay code and period, but only for employees whose company code appears in the comma-separated
 * COMPANYCODE list. The call leaves no error message on the connection.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class Form8ADALTests
    {
        [Fact]
        public void GetListsTheSocsoOfTheEmployeesOfTheCompaniesInTheList()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, HIRED_DATE) VALUES "
                + "('E1', 'Ali', 'LRX ', '2024-02-05'), ('E2', 'Badrul', 'ACM', '2020-01-01'), ('E3', 'Chong', 'OTH', '2020-01-01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PAYCODE, PERIOD, AMT_EE, AMT_ER, TRIAL_RUN) VALUES "
                + "('E1', 'SOCSO_EMP', '202402', -10, 35, 'F'), ('E2', 'SOCSO_EMP', '202402', -5, 15, 'F'), ('E3', 'SOCSO_EMP', '202402', -7, 20, 'F')");
            // "LRX,ACM" selects E1 and E2. E3 in OTH is left out even though it has a matching
            // P_HTRX row.
            Dictionary<string, object> param = new Dictionary<string, object> { { "PayCode", "SOCSO_EMP" }, { "Period", "202402" }, { "COMPANYCODE", "LRX,ACM" }, { "Query", "" } };

            DataTable dt = new Form8ADAL().Get(dbconn, param);

            Assert.Equal("", dbconn.ErrMsg);
            Assert.Equal(new[] { "E1", "E2" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["EMP_NO"]));
            // E1's PlusVal of 45 matches its employer amount 35 minus the negative employee amount
            // -10.
            Assert.Equal(45m, System.Convert.ToDecimal(dt.Rows[0]["PlusVal"]));
            // E1's stored code 'LRX ' has a trailing space, yet the list still matches it and the
            // value returns trimmed.
            Assert.Equal("LRX", dt.Rows[0]["COMPANYCODE"]);
            // E1, hired within 2024-02, keeps its HIRED_DATE. E2, hired in 2020, comes back with
            // DBNull.
            Assert.NotEqual(System.DBNull.Value, dt.Rows[0]["HIRED_DATE"]);
            Assert.Equal(System.DBNull.Value, dt.Rows[1]["HIRED_DATE"]);
        }
    }
}
