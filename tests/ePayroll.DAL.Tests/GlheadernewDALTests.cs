/*
 * Checks GlheadernewDAL, which stores GL header rows tying a category and allowance code to debit
 * and credit GL accounts. Reads join those rows with GLCODE descriptions and types, and with
 * GLLINE descriptions. OpenWithHeaders seeds two GL codes, one GL line and three headers, and both
 * tests start from it. The second test shows Get_GLHeaderNew and GetGLTypeOfGLCode setting isSwap.
 * For a negative employer or positive employee amount on the listed pay codes, they exchange debit
 * and credit together with their descriptions.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class GlheadernewDALTests
    {
        /// <summary>
        /// Every header gets debit 5000, credit 2000, DRLineId 1 and cost centre CC1, so lookups
        /// differ only by GLID, category, allowance code and description.
        /// </summary>
        private static GLHeaderNew NewHeader(string glid, string category, string allow, string desc)
        {
            GLHeaderNew header = new GLHeaderNew();
            header.GLID = glid;
            header.Category = category;
            header.AllowCode = allow;
            header.Description = desc;
            header.DRAccount = "5000";
            header.CRAccount = "2000";
            header.CreatedUserId = "ADMIN";
            header.CreatedDate = "2024-01-31";
            header.DRCtr = "Y";
            header.DRLineId = "1";
            header.DRCostCentre = "CC1";
            header.FunctionalArea = "FA";
            header.ShowAllowDesc = "Y";
            return header;
        }

        /// <summary>
        /// PAYCODE and Allow_Code take the same value. Amounts start at "0", which leaves isSwap
        /// false.
        /// </summary>
        private static GL NewGL(string code, string category, string paycode)
        {
            GL gl = new GL();
            gl.CODE = code;
            gl.Category = category;
            gl.PAYCODE = paycode;
            gl.Allow_Code = paycode;
            gl.AMTEE = "0";
            gl.AMTER = "0";
            return gl;
        }

        private static DbConnect OpenWithHeaders()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO GLCODE (GLCODE, [DESC], GLTYPE) VALUES ('5000', 'Salary expense', 'E')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GLCODE (GLCODE, [DESC], GLTYPE) VALUES ('2000', 'Salary payable', 'L')");
            StandInDatabase.Execute(dbconn, "INSERT INTO GLLINE ([DESC]) VALUES ('Line one')");
            GlheadernewDAL dal = new GlheadernewDAL();
            Assert.True(dal.Insert_GLHeaderNew(NewHeader("BS", "A", "CPFER", "CPF employer"), dbconn));
            Assert.True(dal.Insert_GLHeaderNew(NewHeader("BMWL", "B", "CPFER", "CPF employer B"), dbconn));
            // This header has an empty GLID and is the only BASIC header, the one the HasGLLine
            // lookup returns.
            Assert.True(dal.Insert_GLHeaderNew(NewHeader("", "A", "BASIC", "Basic"), dbconn));
            return dbconn;
        }

        [Fact]
        public void InsertsAndReadsHeadersWithTheirAccounts()
        {
            DbConnect dbconn = OpenWithHeaders();
            GlheadernewDAL dal = new GlheadernewDAL();

            bool isSwap = false;
            // Code BS, category A and CPFER match exactly one header. With zero amounts, 5000
            // stays on the debit side, with its description and GL type joined from GLCODE.
            DataTable bs = dal.Get_GLHeaderNew(ref isSwap, NewGL("BS", "A", "CPFER"), dbconn);
            Assert.False(isSwap);
            Assert.Single(bs.Rows);
            Assert.Equal("5000", bs.Rows[0]["GLCODE_DR"]);
            Assert.Equal("Salary expense", bs.Rows[0]["GLCODE_DR_DESC"]);
            Assert.Equal("Salary payable", bs.Rows[0]["GLCODE_CR_DESC"]);
            Assert.Equal("L", bs.Rows[0]["GLCODE_CR_GLTYPE"]);
            Assert.Equal("CC1", bs.Rows[0]["DR_COSTCTR"]);
            Assert.Equal("FA", bs.Rows[0]["FUNCTIONAL_AREA"]);

            GL withLine = NewGL("X", "A", "BASIC");
            withLine.HasGLLine = true;
            // With HasGLLine the row carries line descriptions. DRLineId 1 resolves to 'Line one',
            // while the unset credit line comes back as DBNull.
            DataTable lined = dal.Get_GLHeaderNew(ref isSwap, withLine, dbconn);
            Assert.Single(lined.Rows);
            Assert.Equal("Line one", lined.Rows[0]["DRLineDesc"]);
            Assert.Equal(System.DBNull.Value, lined.Rows[0]["CRLineDesc"]);

            // For category B and CPFER, code X gives the BMWL header, while code GB gives two
            // rows.
            Assert.Equal("CPF employer B", dal.GLHeaderNew_GetByCategoryAllow_Code(NewGL("X", "B", "CPFER"), dbconn).Rows[0]["DESCRIPTION"]);
            Assert.Equal(2, dal.GLHeaderNew_GetByCategoryAllow_Code(NewGL("GB", "B", "CPFER"), dbconn).Rows.Count);
            // A null filter returns all three headers.
            Assert.Equal(3, dal.GLHeaderNew_GetAll(null, dbconn).Rows.Count);

            // The two allowance codes come back once each: BASIC first, then CPFER described as
            // 'CPF employer'.
            DataTable allows = dal.GetAllAllowCodesAndDesc(dbconn);
            Assert.Equal(2, allows.Rows.Count);
            Assert.Equal("BASIC", allows.Rows[0]["ALLOW_CODE"]);
            Assert.Equal("CPF employer", allows.Rows[1]["DESCRIPTION"]);
            Assert.Equal("Basic", dal.GetAllAllowCodesAndDesc(dbconn, "BASIC").Rows[0]["DESCRIPTION"]);

            // B with CPFER counts as assigned but A with CPFER does not, although both categories
            // hold a CPFER header.
            Assert.True(dal.IsAssignmentSet(NewHeader(null, "B", "CPFER", null), dbconn));
            Assert.False(dal.IsAssignmentSet(NewHeader(null, "A", "CPFER", null), dbconn));
        }

        [Fact]
        public void ANegativeEmployerOrPositiveEmployeeContributionSwapsDebitAndCreditWithTheirDescriptions()
        {
            DbConnect dbconn = OpenWithHeaders();
            GlheadernewDAL dal = new GlheadernewDAL();
            bool isSwap = false;
            // Each pay code gets a BS header in category A; CPFER already has one from
            // OpenWithHeaders. Each is then looked up both by code BS and through the GL line path
            // with code X.
            foreach (string paycode in new[] { "CPFER", "JKNER", "SDF", "FWL", "CPFEE", "JKNEE", "CDAC", "MOSQ", "SINDA", "EUCF" })
            {
                if (paycode != "CPFER")
                    dal.Insert_GLHeaderNew(NewHeader("BS", "A", paycode, paycode), dbconn);
                foreach (string code in new[] { "BS", "X" })
                {
                    GL gl = NewGL(code, "A", paycode);
                    gl.HasGLLine = code == "X";
                    // Employer -10 and employee 10 are set together, so every pay code meets
                    // whichever side triggers its swap.
                    gl.AMTER = "-10";
                    gl.AMTEE = "10";
                    // isSwap is passed by ref and reset each time, so a true from an earlier
                    // iteration cannot pass the assertion.
                    isSwap = false;
                    DataTable dt = dal.Get_GLHeaderNew(ref isSwap, gl, dbconn);

                    Assert.True(isSwap);
                    // After the swap, 2000 sits on the debit side and 5000 on the credit side,
                    // each keeping its own GLCODE description.
                    Assert.Equal("2000", dt.Rows[0]["GLCODE_DR"]);
                    Assert.Equal("Salary payable", dt.Rows[0]["GLCODE_DR_DESC"]);
                    Assert.Equal("5000", dt.Rows[0]["GLCODE_CR"]);
                    Assert.Equal("Salary expense", dt.Rows[0]["GLCODE_CR_DESC"]);
                }
            }
            GL refund = NewGL("BS", "A", "CPFER");
            refund.AMTER = "-10";
            // GetGLTypeOfGLCode takes the connection by ref. A negative employer amount alone
            // swaps the same way, and it also reports the debit side's GL type, L from account
            // 2000.
            DataTable types = dal.GetGLTypeOfGLCode(ref isSwap, refund, ref dbconn);
            Assert.Equal("2000", types.Rows[0]["GLCODE_DR"]);
            Assert.Equal("L", types.Rows[0]["GLCODE_DR_GLTYPE"]);
            Assert.Equal("Salary payable", types.Rows[0]["GLCODE_DR_DESC"]);
            Assert.Equal("Salary expense", types.Rows[0]["GLCODE_CR_DESC"]);
        }
    }
}
