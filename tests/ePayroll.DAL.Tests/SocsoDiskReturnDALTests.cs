/*
 * Runs the SOCSO disk return query against one seeded company, employee, pay item and history
 * transaction, then checks how each output column is formatted. Parameters arrive in a dictionary
 * whose keys carry dbconn.ParamSyntax, plus a Query entry holding a raw filter fragment.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class SocsoDiskReturnDALTests
    {
        [Fact]
        public void GetSocsoDiskReturnSumsTheSocsoOfTheEmployeesHiredThatMonth()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode, RegistrationNumber) VALUES ('LRX', '123-456 A')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, NEW_IC, SOCSO_AC_NO, COMPANY_CODE, HIRED_DATE) VALUES ('E1', 'ali', '800101-14-5555', 'S 1', 'LRX', '2024-03-05')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PAYITEM_MY (EMP_NO, IS_CHG_SOCSO, ER_SOCSO_AC_NO) VALUES ('E1', '1', 'ER9 ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (PERIOD, EMPCODE, PAYCODE, AMT_EE, AMT_ER, CPFREFERENCE) VALUES ('202403', 'E1', 'SOCSO', -10.25, 35.45, 'REF 1')");
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add(dbconn.ParamSyntax + "Period", "202403");
            param.Add(dbconn.ParamSyntax + "PayCode", "SOCSO");
            param.Add(dbconn.ParamSyntax + "CPFREFERENCE", "REF 1");
            // The Query key has no ParamSyntax prefix and holds SQL text that filters on company
            // code.
            param.Add("Query", " AND EMPLOYEE.COMPANY_CODE = 'LRX' ");

            DataTable dt = new SocsoDiskReturnDAL().GetSocsoDiskReturn(dbconn, param, "SOCSO");

            Assert.Equal("", dbconn.ErrMsg);
            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            // The hire date comes back as day, month and four-digit year with no separators, and
            // PERIOD as month then year. The name is upper-cased, and dashes and spaces are
            // stripped from the IC, account and reference numbers.
            Assert.Equal("05032024", row["EmploymentDate"]);
            Assert.Equal("ALI", row["EMP_NAME"]);
            Assert.Equal("032024", row["PERIOD"]);
            Assert.Equal("800101145555", row["IC"]);
            Assert.Equal("S1", row["SOCSO_AC_NO"]);
            Assert.Equal("REF1", row["CPFREFERENCE"]);
            // 45.70 is 10.25 plus 35.45, so the negative AMT_EE counts by its size, not its sign.
            Assert.Equal(45.70m, System.Convert.ToDecimal(row["TotalSocso"]));
            Assert.Equal("ER9", row["ER_SOCSO_AC_NO"]);
            Assert.Equal("123456A", row["RegistrationNumber"]);
            Assert.Equal("B", row["SocsoStatus"]);
        }
    }
}
