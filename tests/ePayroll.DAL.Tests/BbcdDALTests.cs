/*
 * Checks that BbcdDAL.Get, given a paycode, a period and a comma-separated company list, returns
 * one row per listed company with its EPF total and statutory value. Each of three companies gets
 * one employee, one statutory row, a company and address row and one EPF_EMP transaction, which
 * keeps the totals predictable.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class BbcdDALTests
    {
        [Fact]
        public void GetTotalsTheEPFOfEachCompanyInTheList()
        {
            DbConnect dbconn = StandInDatabase.Open();
            foreach (string[] c in new[] { new[] { "LRX", "E1" }, new[] { "ACM", "E2" }, new[] { "OTH", "E3" } })
            {
                StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANY_CODE, COMPANYCODE) VALUES ('" + c[1] + "', '" + c[0] + "', '" + c[0] + "')");
                StandInDatabase.Execute(dbconn, "INSERT INTO STATUTORY (COMPANYCODE, TRANSTYPE, TRANSVALUE) VALUES ('" + c[0] + "', 'CFUND_NO', 'EPF-" + c[0] + "')");
                StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode, CompanyName) VALUES ('" + c[0] + "', 'Company " + c[0] + "')");
                StandInDatabase.Execute(dbconn, "INSERT INTO Addresses (CompanyCode, Address1) VALUES ('" + c[0] + "', 'Jalan " + c[0] + "')");
                StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PAYCODE, PERIOD, AMT_EE, AMT_ER) VALUES ('" + c[1] + "', 'EPF_EMP', '202402', -110, 130)");
            }
            // COMPANYCODE lists LRX and ACM with a space after the comma, so OTH must be filtered
            // out even though its rows match the paycode and period.
            Dictionary<string, object> param = new Dictionary<string, object> { { "PayCode", "EPF_EMP" }, { "Period", "202402" }, { "COMPANYCODE", "LRX, ACM" } };

            DataTable dt = new BbcdDAL().Get(dbconn, param);

            // ErrMsg is expected to stay empty, which shows the query ran without a recorded
            // error.
            Assert.Equal("", dbconn.ErrMsg);
            Assert.Equal(new[] { "ACM", "LRX" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["COMPANY_CODE"]).OrderBy(c => c));
            // The expected 240 agrees with 130 - (-110) from the single transaction seeded for
            // each company.
            Assert.All(dt.Rows.Cast<DataRow>(), r => Assert.Equal(240m, System.Convert.ToDecimal(r["TotalEPF"])));
            Assert.Equal("EPF-LRX", dt.Select("COMPANY_CODE = 'LRX'")[0]["TRANSVALUE"]);
        }
    }
}
