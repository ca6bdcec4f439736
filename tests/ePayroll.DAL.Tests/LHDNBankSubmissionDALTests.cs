/*
 * Checks the LHDN bank submission queries against a database seeded by OpenWithDeductions: three
 * employees on the 202401 service roll of user ADMIN, PCB, CP39 and CP38 allowance codes for 2024,
 * and four deduction rows. Each test builds its arguments with Param and reads the sums in the
 * returned DataTable, so the seeded amounts fix every expected number.
 */
using System.Collections.Generic;
using System.Data;
using DataAccess;
using Lorrerex.DbUtil;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class LHDNBankSubmissionDALTests
    {
        /// <summary>
        /// Seeds E1 with PCB 100 and CP39 20 in 202401 plus PCB 999 in 202312, E2 with CP38 50, and
        /// E3 with nothing, so period filtering, code grouping and an employee without deductions
        /// each show up in the sums.
        /// </summary>
        private static DbConnect OpenWithDeductions()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, INCOME_TAX_AC_NO) VALUES ('E1', 'Ann', 'SG1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E2', 'Bob')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME) VALUES ('E3', 'Cid')");
            foreach (string emp in new[] { "E1", "E2", "E3" })
                StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, USERID, PERIOD) VALUES ('" + emp + "', 'ADMIN', '202401')");
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR]) VALUES ('PCB', 2024)");
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR]) VALUES ('CP39', 2024)");
            StandInDatabase.Execute(dbconn, "INSERT INTO ALLOWNCE (ALLOW_CODE, [YEAR]) VALUES ('CP38', 2024)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_DTRXAW (EMPCODE, PERIOD, ALLW_DED_CODE, AMOUNT) VALUES ('E1', '202401', 'PCB', 100)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_DTRXAW (EMPCODE, PERIOD, ALLW_DED_CODE, AMOUNT) VALUES ('E1', '202401', 'CP39', 20)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_DTRXAW (EMPCODE, PERIOD, ALLW_DED_CODE, AMOUNT) VALUES ('E1', '202312', 'PCB', 999)");
            StandInDatabase.Execute(dbconn, "INSERT INTO P_DTRXAW (EMPCODE, PERIOD, ALLW_DED_CODE, AMOUNT) VALUES ('E2', '202401', 'CP38', 50)");
            return dbconn;
        }

        /// <summary>
        /// FormulaCode and Type go in under bare keys, while LoginYear, LoginPeriod and LoginUserId
        /// carry the connection's ParamSyntax prefix; the login values match the seeded 2024
        /// allowances and the 202401 ADMIN service rows.
        /// </summary>
        private static Dictionary<string, object> Param(DbConnect dbconn, string formula, string type)
        {
            return new Dictionary<string, object>
            {
                { "FormulaCode", formula }, { "Type", type },
                { dbconn.ParamSyntax + "LoginYear", 2024 }, { dbconn.ParamSyntax + "LoginPeriod", "202401" }, { dbconn.ParamSyntax + "LoginUserId", "ADMIN" }
            };
        }

        [Fact]
        public void LhdnQueryListsEachEmployeesPcbAndCp38OfThePeriod()
        {
            DbConnect dbconn = OpenWithDeductions();

            // Expects E1 and then Bob only, because E3 has no deduction; E1's SumPCB is 100 PCB
            // plus 20 CP39 = 120, and its 999 PCB from 202312 is left out.
            DataTable dt = new LHDNBankSubmissionDAL().LHDNQuery(dbconn, Param(dbconn, "", ""));

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("E1", dt.Rows[0]["EMP_NO"]);
            Assert.Equal("SG1", dt.Rows[0]["INCOME_TAX_AC_NO"]);
            Assert.Equal(120m, System.Convert.ToDecimal(dt.Rows[0]["SumPCB"]));
            Assert.Equal(0m, System.Convert.ToDecimal(dt.Rows[0]["SumCP38"]));
            Assert.Equal("Bob", dt.Rows[1]["EMP_NAME"]);
            Assert.Equal(50m, System.Convert.ToDecimal(dt.Rows[1]["SumCP38"]));
        }

        [Fact]
        public void AmountByAllowanceCodeSumsPcbPerEmployeeOrCp38InTotal()
        {
            DbConnect dbconn = OpenWithDeductions();
            LHDNBankSubmissionDAL dal = new LHDNBankSubmissionDAL();

            // With type PCB the sum is per employee, and only E1 has PCB or CP39 rows, which gives
            // one row of 120; with type CP38 the first row carries E2's 50.
            DataTable pcb = dal.GetAmountByAllowanceCode(dbconn, Param(dbconn, "NPCB", "PCB"));
            Assert.Single(pcb.Rows);
            Assert.Equal("E1", pcb.Rows[0]["EMPCODE"]);
            Assert.Equal(120m, System.Convert.ToDecimal(pcb.Rows[0]["SumAmount"]));
            DataTable cp38 = dal.GetAmountByAllowanceCode(dbconn, Param(dbconn, "", "CP38"));
            Assert.Equal(50m, System.Convert.ToDecimal(cp38.Rows[0]["SumAmount"]));
        }
    }
}
