/*
 * Checks TpayslipDAL on stored payslips: GenerateEPayslip saves one per employee for the period
 * and cycle held in ReportUtility, GetPayslipByPeriod reads them back with the employee's email
 * details and company name, and ClearE_Payslip removes them. E1 has email and password set and E2
 * does not.
 */
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class TpayslipDALTests
    {
        [Fact]
        public void GeneratedPayslipsAreReadBackForEmailingAndCleared()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode, CompanyName) VALUES ('LRX', 'Lorrerex')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, EMAIL_AC_NO, E_PASS, COMPANYCODE) VALUES ('E1', 'ALI', 'ali@lrx.my', 'pw', 'LRX')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, COMPANYCODE) VALUES ('E2', 'SITI', 'LRX')");
            Period period = new Period();
            period.Value = "202406";
            ReportUtility util = new ReportUtility();
            util.EPayCycle = "1";
            util.UserID = "ADMIN";
            TpayslipDAL dal = new TpayslipDAL();
            util.EmpNo = "E1";
            // The hex string is expected to be stored as binary, coming back as the bytes 0x25,
            // 0x50.
            util.sPdfData = "0x2550";
            Assert.True(dal.GenerateEPayslip(util, period, dbconn));
            util.EmpNo = "E2";
            // util keeps the same sPdfData, so E2's payslip holds the same bytes.
            Assert.True(dal.GenerateEPayslip(util, period, dbconn));
            EmailPayslip e1 = new EmailPayslip();
            // The trailing space in "E1 " still matches the stored E1, and EMPCODE comes back as
            // "E1".
            e1.Empno = "E1 ";
            e1.Period.Value = "202406";
            e1.Cycle.Code = "1";

            DataTable dt = dal.GetPayslipByPeriod(new List<EmailPayslip> { e1 }, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("E1", dt.Rows[0]["EMPCODE"]);
            Assert.Equal(new byte[] { 0x25, 0x50 }, (byte[])dt.Rows[0]["TPAYSLIP"]);
            Assert.Equal("ali@lrx.my", dt.Rows[0]["EMAIL_AC_NO"]);
            Assert.Equal("pw", dt.Rows[0]["E_PASS"]);
            Assert.Equal("ALI", dt.Rows[0]["EMP_NAME"]);
            Assert.Equal("Lorrerex", dt.Rows[0]["CompanyName"]);
            // util.EmpNo is still E2 here, and only E1's payslip is expected to remain, so the
            // clear reaches just E2's row.
            Assert.True(dal.ClearE_Payslip(util, period, new Query(), dbconn));
            DataTable left = new DataTable();
            dbconn.FillTable("SELECT EMPCODE FROM TPAYSLIP", dbconn.dbTrans, left);
            Assert.Single(left.Rows);
            Assert.Equal("E1", left.Rows[0]["EMPCODE"]);
        }
    }
}
