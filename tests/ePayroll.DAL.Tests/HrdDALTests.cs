/*
 * Checks that HrdDAL.Get sums the HRD wage and contribution per employee for one company and
 * period. It drops employees with nothing to report and returns the rows numbered in the requested
 * sort order. The seeded YTDEMPL rows cover a second row in the same period, another period, a
 * zero row and another company. Each of these cases appears in the expected totals.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class HrdDALTests
    {
        [Fact]
        public void GetSumsHrdWagesAndContributionOfTheCompanysEmployeesInThePeriod()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE, EMP_PASS_AC_NO) VALUES ('E2', 'Bob', 'LRX', 'FW')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E1', 'Ann', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E3', 'Cid', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E4', 'Dan', 'OTHER')");
            StandInDatabase.Execute(dbconn, "INSERT INTO YTDEMPL (EMP_CODE, PERIOD, HRD_WAGE, HRD) VALUES ('E1', '202401', 1000, 10)");
            StandInDatabase.Execute(dbconn, "INSERT INTO YTDEMPL (EMP_CODE, PERIOD, HRD_WAGE, HRD) VALUES ('E1', '202401', 500, 5)");
            StandInDatabase.Execute(dbconn, "INSERT INTO YTDEMPL (EMP_CODE, PERIOD, HRD_WAGE, HRD) VALUES ('E1', '202402', 700, 7)");
            StandInDatabase.Execute(dbconn, "INSERT INTO YTDEMPL (EMP_CODE, PERIOD, HRD_WAGE, HRD) VALUES ('E2', '202401', 2000, 20)");
            StandInDatabase.Execute(dbconn, "INSERT INTO YTDEMPL (EMP_CODE, PERIOD, HRD_WAGE, HRD) VALUES ('E3', '202401', 0, 0)");
            StandInDatabase.Execute(dbconn, "INSERT INTO YTDEMPL (EMP_CODE, PERIOD, HRD_WAGE, HRD) VALUES ('E4', '202401', 900, 9)");
            // Period and COMPANYCODE are keyed with dbconn.ParamSyntax as parameter names. SortBy
            // and Query go in under plain keys.
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "SortBy", "dbo.EMPLOYEE.EMP_NO" },
                { "Query", "" },
                { dbconn.ParamSyntax + "Period", "202401" },
                { dbconn.ParamSyntax + "COMPANYCODE", "LRX" }
            };

            // The third argument becomes the result's table name.
            DataTable dt = new HrdDAL().Get(dbconn, param, "HRD");

            Assert.Equal(string.Empty, dbconn.ErrMsg);
            Assert.Equal("HRD", dt.TableName);
            // E1 sums 1000 + 500 = 1500 wages and 10 + 5 = 15 contribution, and its 202402 row is
            // ignored. E2 adds 2000/20. E3, with all zeros, and E4, in company OTHER, are left
            // out, which gives two rows.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            Assert.Equal(1, System.Convert.ToInt32(dt.Rows[0]["RowNo"]));
            // E1 has no EMP_PASS_AC_NO, and its WORKER_TYPE comes back as an empty string rather
            // than DBNull.
            Assert.Equal("", dt.Rows[0]["WORKER_TYPE"]);
            Assert.Equal(1500m, System.Convert.ToDecimal(dt.Rows[0]["HRDWages"]));
            Assert.Equal(15m, System.Convert.ToDecimal(dt.Rows[0]["HRDContribution"]));
            Assert.Equal("Bob", dt.Rows[1]["EMP_NAME"]);
            Assert.Equal("FW", dt.Rows[1]["WORKER_TYPE"]);
            Assert.Equal(20m, System.Convert.ToDecimal(dt.Rows[1]["HRDContribution"]));
        }
    }
}
