/*
 * Checks TP8_IncomeTaxDAL queries that gather the tax figures, company details and saved file path
 * used for the TP8 output. The first test seeds one company's employees, deductions, company
 * parameters and a user, then calls the lookups one after another on the same Linkobject. The
 * second checks how the Q wage-query flag, with the WQuery condition, removes employees from the
 * totals grouped by tenure of service.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class TP8_IncomeTaxDALTests
    {
        [Fact]
        public void LoadGrossSumsTheIncomeTaxOfTheCompanyAndTheYearsCompanyDetails()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANY_CODE) VALUES ('E1', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, COMPANY_CODE) VALUES ('E2', 'OTHER')");
            // Only this INCO row counts: the TRAN row has another code, and E2 belongs to another
            // company.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_DTRXAW (EMPCODE, PERIOD, ALLW_DED_CODE, AMOUNT) VALUES ('E1', '202406', 'INCO', -150.25)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_DTRXAW (EMPCODE, PERIOD, ALLW_DED_CODE, AMOUNT) VALUES ('E1', '202406', 'TRAN', -99)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_DTRXAW (EMPCODE, PERIOD, ALLW_DED_CODE, AMOUNT) VALUES ('E2', '202406', 'INCO', -40)");
            // COMPANY has trailing spaces and CADDR2 ends with a space; the lookups below trim
            // both.
            StandInDatabase.Execute(dbconn, "INSERT INTO PAYPARA1 ([YEAR], COMPANY, CINCOME_TAX_NO, CADDR1, CADDR2, CADDR3, CTEL_NO, CEMAIL_NO) VALUES (2024, 'PT LORREREX  ', '01.234', 'JL 1', 'BLOK A ', 'JAKARTA', '021', 'tax@lrx.id')");
            StandInDatabase.Execute(dbconn, "INSERT INTO USERACCESS (USERID) VALUES ('ADMIN')");
            Linkobject link = new Linkobject();
            link.Period = "202406";
            link.CCode = "LRX";
            // All three query strings are empty, so no employee is filtered out.
            link.WageQuery = link.UQuery = link.XQuery = "";
            link.Path = "C:\\TP8";
            TP8_IncomeTaxDAL dal = new TP8_IncomeTaxDAL();

            // The deduction is stored as -150.25 and returned as positive 150.25, compared to two
            // decimal places.
            Assert.Equal(150.25, dal.LoadGrossByCompanyAndPeriod(link, dbconn), 2);
            Assert.Equal("01.234", dal.LoadTransValuebyCompanyandStatutoryCode(link, dbconn).Rows[0]["TransValue"]);
            Assert.Equal("PT LORREREX", dal.LoadNamebyCode(link, dbconn));
            DataRow address = dal.LoadAddressByCompamy(link, dbconn).Rows[0];
            Assert.Equal("JL 1", address["Address1"]);
            // Address2 is CADDR2 with its trailing space dropped, followed directly by CADDR3.
            Assert.Equal("BLOK AJAKARTA", address["Address2"]);
            Assert.Equal("021", address["OFFICEPHONE"]);
            Assert.Equal("tax@lrx.id", address["OFFICEMAIL"]);
            // SavePath stores link.Path for the user, and getUserAccess reads it back as FILEPATH.
            dal.SavePath(link, dbconn, "ADMIN");
            LinkToken token = new LinkToken();
            token.User = "ADMIN";
            Assert.Equal("C:\\TP8", dal.getUserAccess(token, dbconn).Rows[0]["FILEPATH"]);
        }

        [Fact]
        public void GrossWageAndIncoByTenureLeaveOutTheEmployeesOfTheWageQueryWhenItsFlagIsQ()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Both employees share tenure T1 and an INCO deduction of -10.
            foreach (string emp in new string[] { "E1", "E2" })
            {
                StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('" + emp + "')");
                StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYMT (EMP_NO, TENURE_SERV) VALUES ('" + emp + "', 'T1')");
                StandInDatabase.Execute(dbconn, "INSERT INTO P_DTRXAW (EMPCODE, PERIOD, ALLW_DED_CODE, AMOUNT) VALUES ('" + emp + "', '202406', 'INCO', -10)");
            }
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CPF_WAGE, GROSS_WAGE) VALUES ('E1', '202406', 1000, 1000)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CPF_WAGE, GROSS_WAGE) VALUES ('E2', '202406', 2000, 2000)");
            Linkobject link = new Linkobject();
            link.Period = "202406";
            link.WageQuery = "Q";
            // With WageQuery Q, employees matching this condition are left out, so E2 drops from
            // the totals.
            link.WQuery = " AND EMP_NO = 'E2'";
            Code tenure = new Code();
            tenure.CODE = "T1";

            DataRow row = new TP8_IncomeTaxDAL().LoadGrossWageandIncobyTenureServiceandQueryandPeriod(tenure, link, dbconn).Rows[0];

            // What remains is E1 alone: count 1, gross wage 1000 and INCO 10, the stored -10
            // turned positive.
            Assert.Equal(1, Convert.ToInt32(row["employeecount"]));
            Assert.Equal(1000m, Convert.ToDecimal(row["GrossWage"]));
            Assert.Equal(10m, Convert.ToDecimal(row["Inco"]));
        }
    }
}
