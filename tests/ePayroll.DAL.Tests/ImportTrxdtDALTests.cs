/*
 * Checks ImportTrxdtDAL, which stores import column definitions that are linked to an allowance
 * pay code. The test inserts columns, counts them by pay code, asks for the next column sequence,
 * and checks how the allowance fields map to stored columns. It then deletes by pay code and
 * confirms that both the count and the next sequence follow the deletion.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class ImportTrxdtDALTests
    {
        /// <summary>
        /// Builds a column for temp ID 1 with the given sequence and pay code. Calculation and rate
        /// types are fixed so that their stored values can be checked.
        /// </summary>
        private static ImportTransaction Column(string seq, string paycode)
        {
            ImportTransaction column = new ImportTransaction();
            column.TempID = "1";
            column.Columnseq = seq;
            column.TableType = "T";
            column.Allowance.Code = paycode;
            column.Allowance.CalcType = "AMT";
            column.Allowance.RateType = "F";
            return column;
        }

        [Fact]
        public void InsertsCountsGivesTheNextSequenceAndDeletesByPayCode()
        {
            DbConnect dbconn = StandInDatabase.Open();
            ImportTrxdtDAL dal = new ImportTrxdtDAL();
            dal.Insert(Column("9", "OT"), dbconn);
            dal.Insert(Column("10", "OT"), dbconn);
            dal.Insert(Column("2", "ALW"), dbconn);

            // A sequence is not needed for counting, so null is passed and only the allowance code
            // matters.
            Assert.Equal(2, dal.CountByAllowanceCode(Column(null, "OT").Allowance, dbconn));
            // The stored sequences are 9, 10 and 2, and the result is 11, one past the numeric
            // maximum. Comparing them as text would have made 9 the largest.
            Assert.Equal("11", dal.GetLatestColumnSequenceFromImportTrxdt(dbconn));
            DataTable dt = new DataTable();
            dbconn.FillTable("SELECT * FROM IMPORTTRXDT WHERE PAYCODE = 'ALW'", false, ref dt);
            // The allowance code is stored in both PAYCODE and COLUMNDESC, and the calculation
            // type is stored in FIELDCODE.
            Assert.Equal("ALW", dt.Rows[0]["COLUMNDESC"]);
            Assert.Equal("AMT", dt.Rows[0]["FIELDCODE"]);
            Assert.Equal("T", dt.Rows[0]["TABLETYPE"]);
            Assert.Equal("F", dt.Rows[0]["RATETYPE"]);

            dal.Delete(Column(null, "OT").Allowance, dbconn);
            Assert.Equal(0, dal.CountByAllowanceCode(Column(null, "OT").Allowance, dbconn));
            // After the OT columns are deleted, only sequence 2 is left, so the next sequence
            // drops to 3.
            Assert.Equal("3", dal.GetLatestColumnSequenceFromImportTrxdt(dbconn));
        }
    }
}
