/*
 * Tests IBGFileTransferDAL, whose methods take their inputs as a dictionary of parameters. The
 * tests cover the format header and detail reads, the transfer query for an employer bank, and the
 * mass payment query. Parameter keys differ by method: one is built with the connection's
 * ParamSyntax prefix, the others are plain names. The last two tests each seed a single employee
 * whose amount could be repeated through a join, and expect it once.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class IBGFileTransferDALTests
    {
        [Fact]
        public void ReadsTheIbgFormatsByDescriptionAndTheFieldsOfOneCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_IBG_H (CODE, [DESC]) VALUES ('MBB', 'Maybank')");
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_IBG_H (CODE, [DESC]) VALUES ('CIMB', 'CIMB Bank')");
            // MBB gets two detail rows and the other code gets one, so the two-row result below
            // holds only MBB's fields.
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_IBG_D (CODE, FIELDTYPE) VALUES ('MBB', 'H')");
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_IBG_D (CODE, FIELDTYPE) VALUES ('MBB', 'D')");
            StandInDatabase.Execute(dbconn, "INSERT INTO OUTDSK_IBG_D (CODE, FIELDTYPE) VALUES ('CIMB', 'H')");
            IBGFileTransferDAL dal = new IBGFileTransferDAL();

            // With a null parameter dictionary, both header rows are returned.
            DataTable formats = dal.Get_OUTDSK_IBG_H(dbconn, null);
            Assert.Equal(2, formats.Rows.Count);
            // Ordering by CODE and ordering by DESC put the same row first here, so these asserts
            // do not tell the two orders apart.
            Assert.Equal("CIMB", formats.Rows[0]["CODE"]);
            Assert.Equal("Maybank", formats.Rows[1]["DESC"]);

            // The key is CODE with dbconn.ParamSyntax in front, so it matches the prefix this
            // connection uses.
            Dictionary<string, object> param = new Dictionary<string, object> { { dbconn.ParamSyntax + "CODE", "MBB" } };
            DataTable fields = dal.OUTDSK_IBG_D_Get_By_CODE(dbconn, param);
            Assert.Equal(2, fields.Rows.Count);
            Assert.Equal("MBB", fields.Rows[0]["CODE"]);
            Assert.Equal(string.Empty, dbconn.ErrMsg);
        }

        [Fact]
        public void GetSumsEachTransferOnceWhenEmployerBanksShareABranch()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // ER_BANK_CODE ties this employee to employer bank ER1.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, ER_BANK_CODE) VALUES ('E1', 'Ali', 'ER1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID, BANK_BRANCH, BANK_AC_NO) VALUES ('E1', 'MBB', 'KL01', '5140')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPSERV (EMP_NO, PERIOD) VALUES ('E1', '202401')");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, PERIOD, CYCLE, BANK_ID, BANK_AC_NO, TRAN_AMT) VALUES ('E1', '202401', 'M', 'MBB', '5140', 1000)");
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKMASTER (BANK_ID, BANK_BRANCH) VALUES ('MBB', 'KL01')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYER_BANK (ER_BANK_CODE, BANK_ID, BANK_BRANCH) VALUES ('ER1', 'MBB', 'KL01')");
            // ER1 has a second EMPLOYER_BANK row with another bank id but the same branch, KL01.
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYER_BANK (ER_BANK_CODE, BANK_ID, BANK_BRANCH) VALUES ('ER1', 'CIMB', 'KL01')");
            // These keys are plain names, unlike the prefixed CODE key in the test above.
            Dictionary<string, object> param = new Dictionary<string, object> { { "Period", "202401" }, { "Cycle", "M" }, { "EmployerBank", "ER1" }, { "Query", "" } };

            DataTable dt = new IBGFileTransferDAL().Get(dbconn, param);

            // A single row of 1000 shows the transfer is returned once, not once for each ER1 row
            // that shares its branch.
            Assert.Single(dt.Rows);
            Assert.Equal(1000m, System.Convert.ToDecimal(dt.Rows[0]["TRAN_AMT"]));
        }

        [Fact]
        public void MbbMassPaymentTakesTheBankAmountsOfThePeriodsCyclesOncePerEmployee()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, BANK_AC_NO) VALUES ('E1', 'Ali', '5140')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_BNK (EMP_NO, BANK_ID, BANK_BRANCH, BANK_AC_NO, [PERCENT]) VALUES ('E1', 'MBB', 'KL01', '5140', 100)");
            StandInDatabase.Execute(dbconn, "INSERT INTO PAY_BANK (BANK_ID, BANK_BRANCH) VALUES ('MBB', 'KL01')");
            // P_HTRX holds two cycle-M rows and one cycle-B row for February, plus one January
            // row, so a join on it could repeat the employee.
            StandInDatabase.Execute(dbconn, "INSERT INTO P_HTRX (EMPCODE, PERIOD, CYCLE, PAYCODE) VALUES ('E1', '202402', 'M', 'BASIC'), ('E1', '202402', 'M', 'OT'), ('E1', '202402', 'B', 'BONUS'), ('E1', '202401', 'M', 'BASIC')");
            // The bank amounts are 1000 for February cycle M, 500 for February cycle B, and 900
            // for January cycle M.
            StandInDatabase.Execute(dbconn, "INSERT INTO BANKTRX (EMP_NO, PERIOD, CYCLE, BANK_ID, BANK_AC_NO, TRAN_AMT) VALUES ('E1', '202402', 'M', 'MBB', '5140', 1000), ('E1', '202402', 'B', 'MBB', '5140', 500), ('E1', '202401', 'M', 'MBB', '5140', 900)");
            // CYCLE is a comma-separated list without quotes.
            Dictionary<string, object> param = new Dictionary<string, object> { { "PERIOD", "202402" }, { "CYCLE", "M,B" } };

            DataTable dt = new IBGFileTransferDAL().IBG_MBBMAS_Query(dbconn, param);

            Assert.Single(dt.Rows);
            // 1500 = 1000 + 500 from both February cycles. January's 900 is excluded, and the
            // several P_HTRX rows do not multiply the amount.
            Assert.Equal(1500m, System.Convert.ToDecimal(dt.Rows[0]["NETT_WAGE"]));
            // PERCENT is the value seeded in EMP_BNK.
            Assert.Equal(100m, System.Convert.ToDecimal(dt.Rows[0]["PERCENT"]));
        }
    }
}
