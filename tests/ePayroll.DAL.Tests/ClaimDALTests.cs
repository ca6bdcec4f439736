/*
 * Checks ClaimDAL.Get and Load against two MEDICAL claims for E1 in 202401, whose cost centre is
 * described by a CST code row. Get is expected to return only the approved, transferred claim,
 * joined to its cost centre name, and null when nothing matches. Load with an EmpCode QI returns
 * both claims.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.Class;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ClaimDALTests
    {
        [Fact]
        public void GetReturnsTheApprovedTransferredClaimsWithTheCostCentreName()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO CODE (CODE, [DESC], CATEGORY) VALUES ('CC1', 'Head Office', 'CST')");
            StandInDatabase.Execute(dbconn, "INSERT INTO MEDICAL (EMPCODE, ALLW_DED_CODE, ACCOUNT_CODE, COST_CENTRE, EMPLOYEE_AMOUNT, EMPLOYER_AMOUNT, PERIOD_TO_TRANSFER, CLAIM_APPROVED, TRANSFER_TO_PAYROLL) VALUES ('E1', 'MED', 'A100', 'CC1', 20, 80, '202401', 1, 1)");
            // This claim is transferred but not approved, so Get leaves it out, while Load still
            // counts it.
            StandInDatabase.Execute(dbconn, "INSERT INTO MEDICAL (EMPCODE, ALLW_DED_CODE, ACCOUNT_CODE, COST_CENTRE, EMPLOYEE_AMOUNT, EMPLOYER_AMOUNT, PERIOD_TO_TRANSFER, CLAIM_APPROVED, TRANSFER_TO_PAYROLL) VALUES ('E1', 'MED', 'A100', 'CC1', 5, 5, '202401', 0, 1)");
            ClaimDAL dal = new ClaimDAL();

            DataTable dt = dal.Get(new Claim { EmpCode = "E1", AllowDedCode = "MED", PeriodToTransfer = "202401" }, dbconn);

            Assert.Single(dt.Rows);
            DataRow r = dt.Rows[0];
            Assert.Equal("E1", r["EMPCODE"]);
            Assert.Equal("MED", r["ALLW_DED_CODE"]);
            Assert.Equal("A100", r["ACCOUNT_CODE"]);
            Assert.Equal("CC1", r["COST_CENTRE"]);
            Assert.Equal("Head Office", r["CST_DESC"]);
            Assert.Equal(20m, System.Convert.ToDecimal(r["EMPLOYEE_AMOUNT"]));
            Assert.Equal(80m, System.Convert.ToDecimal(r["EMPLOYER_AMOUNT"]));
            // For period 202402 no claim matches, and Get returns null rather than an empty table,
            // so callers must check for null.
            Assert.Null(dal.Get(new Claim { EmpCode = "E1", AllowDedCode = "MED", PeriodToTransfer = "202402" }, dbconn));
            // The QI list filters on EmpCode alone, and the empty Claim is expected to add no
            // further condition, so both rows come back.
            Assert.Equal(2, dal.Load(new Claim(), new List<QI> { new QI("EmpCode", "E1") }, dbconn).Rows.Count);
        }
    }
}
