/*
 * Checks PDetailDAL. Insert sets each detail's new PDID, and updates and deletes work by that ID
 * or by header. The in-depth loads join each detail to its TCondition and to that condition's
 * THeader; the THID query also joins PHeader and PLogic. Each test seeds the joined tables with
 * raw SQL first.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class PDetailDALTests
    {
        /// <summary>
        /// Builds a detail for header phid and condition tcid. The automated flag and external
        /// table name are fixed so the load can be checked against them.
        /// </summary>
        private static PDetail NewDetail(int phid, int tcid, string run)
        {
            PDetail pdetail = new PDetail();
            pdetail.PHeader.PHID = phid;
            pdetail.TCondition.TCID = tcid;
            pdetail.PDRun = run;
            pdetail.PDAutomated = "Y";
            pdetail.PDExternalTableName = "EXT";
            return pdetail;
        }

        [Fact]
        public void InsertGivesTheNewIdAndTheHeadersDetailsLoadWithTheirCondition()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO THeader (THID, THName, THTable) VALUES (7, 'Emp', 'EMPLOYEE')");
            StandInDatabase.Execute(dbconn, "INSERT INTO TCondition (TCID, THID, TCName, Condition) VALUES (3, 7, 'Active', 'STATUS=1')");
            PDetailDAL dal = new PDetailDAL();
            PDetail first = NewDetail(1, 3, "1");
            dal.Insert(first, dbconn);
            PDetail second = NewDetail(2, 3, "1");
            // Insert writes the new ID back into the object, so second.PDID is 2 afterwards.
            dal.Insert(second, dbconn);
            first.PDRun = "2";
            // first keeps PDID 1 from its insert, which Update uses to change PDRun to 2.
            dal.Update(first, dbconn);
            PHeader pheader = new PHeader();
            pheader.PHID = 1;

            // Only header 1's detail comes back. It is joined to condition 3 (TCName Active) and
            // through that condition to THeader 7 (THTable EMPLOYEE).
            DataTable dt = dal.LoadInDepth(pheader, dbconn);

            Assert.Equal(2, second.PDID);
            Assert.Single(dt.Rows);
            Assert.Equal(1, dt.Rows[0]["PDID"]);
            Assert.Equal("2", dt.Rows[0]["PDRun"]);
            Assert.Equal("Y", dt.Rows[0]["PDAutomated"]);
            Assert.Equal("EXT", dt.Rows[0]["PDExternalTableName"]);
            Assert.Equal("Active", dt.Rows[0]["TCName"]);
            Assert.Equal("EMPLOYEE", dt.Rows[0]["THTable"]);
            // Deleting by header removes header 1's details. The detail of header 2 remains until
            // it is deleted by its own PDID.
            dal.Delete(pheader, dbconn);
            Assert.Empty(dal.Load(pheader, dbconn).Rows);
            dal.Delete(second, dbconn);
            Assert.Empty(dal.Load(dbconn).Rows);
        }

        [Fact]
        public void LoadTconditionPheaderPdeatilAndPLogicByTheaderIDJoinsTheLogicOfEachHeader()
        {
            DbConnect dbconn = StandInDatabase.Open();
            // Condition 3 sits under THeader 7 and condition 4 under THeader 8. Both details below
            // belong to header 1, so the THID 7 query keeps only the condition-3 detail.
            StandInDatabase.Execute(dbconn, "INSERT INTO TCondition (TCID, THID, TCName) VALUES (3, 7, 'Active'), (4, 8, 'Other')");
            StandInDatabase.Execute(dbconn, "INSERT INTO PLogic (PLName) VALUES ('Bonus')");
            // Run A refers to PLID 1, and the details below refer to header 1. The expected PHName
            // and PLName show these are Run A and Bonus.
            StandInDatabase.Execute(dbconn, "INSERT INTO PHeader (PLID, PHName) VALUES (1, 'Run A')");
            PDetailDAL dal = new PDetailDAL();
            dal.Insert(NewDetail(1, 3, "1"), dbconn);
            dal.Insert(NewDetail(1, 4, "1"), dbconn);
            THeader theader = new THeader();
            theader.THID = 7;

            DataTable dt = dal.LoadTconditionPheaderPdeatilAndPLogicByTheaderID(theader, dbconn);

            Assert.Single(dt.Rows);
            Assert.Equal("Active", dt.Rows[0]["TCName"]);
            Assert.Equal("Run A", dt.Rows[0]["PHName"]);
            Assert.Equal("Bonus", dt.Rows[0]["PLName"]);
        }
    }
}
