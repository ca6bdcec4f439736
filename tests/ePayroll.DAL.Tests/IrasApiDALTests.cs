/*
 * Checks IrasApiDAL, which stores submission headers for each company, year, batch and document,
 * and detail rows that link a header to employees. It also reads the organisation details used for
 * a submission. The test inserts two headers with details and marks one as submitted with a status
 * code and message. It then checks the reads by status, employee count, document and organisation,
 * and finally deletes the unsubmitted header and then the submitted one.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class IrasApiDALTests
    {
        /// <summary>
        /// Builds a header for the same company, year, user and submission date, with only batch,
        /// document ID and status varying.
        /// </summary>
        private static IrasApi Header(string batch, string documentId, string status)
        {
            IrasApi header = new IrasApi();
            header.COMPANY_CODE = "LRX";
            header.YEAR = "2024";
            header.BATCH = batch;
            header.DOCUMENT_IND = "O";
            header.DOCUMENTID = documentId;
            header.DOCUMENTDATA = "{}";
            header.SUB_STATUS = status;
            header.USERID = "ADMIN";
            header.SUB_DATE = "2024-02-01";
            header.TOTAL = "1";
            return header;
        }

        /// <summary>
        /// Writes one detail row for the header whose record ID is given. InsertHeader has an
        /// overload that accepts an IrasApiDetail.
        /// </summary>
        private static void Detail(IrasApiDAL dal, int recordId, string emp, DbConnect dbconn)
        {
            IrasApiDetail detail = new IrasApiDetail();
            detail.RECORDID = recordId.ToString();
            detail.EMPCODE = emp;
            detail.ID = "1";
            detail.ACTIVE = "Y";
            dal.InsertHeader(detail, dbconn);
        }

        [Fact]
        public void SavesSubmissionsAndReadsThemByStatusThenDeletesTheUnsubmitted()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, NEW_IC) VALUES ('E1', 'Ann', 'S1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO, EMP_NAME, NEW_IC) VALUES ('E2', 'Bob', 'S2')");
            // The registration number is stored with a trailing space so that trimming can be
            // checked below.
            StandInDatabase.Execute(dbconn, "INSERT INTO Companies (CompanyCode, RegistrationNumber) VALUES ('LRX', '201912345K ')");
            StandInDatabase.Execute(dbconn, "INSERT INTO IR8APARA (PAYER_ID, COMPANY_CODE, [YEAR]) VALUES ('8', 'LRX', 2024)");
            IrasApiDAL dal = new IrasApiDAL();
            // InsertHeader returns the new header's record ID, which is 1 and then 2 here. The
            // details are attached using these values.
            int submitted = dal.InsertHeader(Header("1", "IR8A", "N"), dbconn);
            int pending = dal.InsertHeader(Header("2", "IR8S", "N"), dbconn);
            Assert.Equal(1, submitted);
            Assert.Equal(2, pending);
            Detail(dal, submitted, "E1", dbconn);
            Detail(dal, submitted, "E2", dbconn);
            // The submitted header gets two employees and the pending one gets one, so there are
            // three detail rows in all.
            Detail(dal, pending, "E2", dbconn);
            // The update names batch 1, IR8A, and carries status Y together with the status code
            // and message.
            IrasApi done = Header("1", "IR8A", "Y");
            done.IRAS_STATUSCODE = "200";
            done.IRAS_MESSAGE = "Accepted";
            dal.UpdateHeader(done, dbconn);

            // GetApiMessageSubmitted returns the message stored by the update.
            Assert.Equal("Accepted", dal.GetApiMessageSubmitted(done, dbconn).Rows[0]["IRAS_MESSAGE"]);
            // The updated header is found under status S, while the header that was not updated is
            // still found under N.
            Assert.Equal("IR8A", dal.GetIrasApiHeaderByUserIDAndStatusAndCompanyCode(Header(null, null, "S"), dbconn).Rows[0]["DOCUMENTID"]);
            Assert.Equal("IR8S", dal.GetIrasApiHeaderByUserIDAndStatusAndCompanyCode(Header(null, null, "N"), dbconn).Rows[0]["DOCUMENTID"]);
            // TOTAL_COUNT is 2, the two employees attached to the submitted header.
            Assert.Equal(2, System.Convert.ToInt32(dal.GetEmpCount(Header(null, null, "Y"), dbconn).Rows[0]["TOTAL_COUNT"]));
            // Only E2 is attached to the IR8S document, so a single employee comes back.
            DataTable emps = dal.GetEmpDetailByDocumentID(Header(null, "IR8S", "N"), dbconn);
            Assert.Single(emps.Rows);
            Assert.Equal("Bob", emps.Rows[0]["EMP_NAME"]);
            // REGISTRATIONNUMBER is returned without its trailing space.
            Assert.Equal("201912345K", dal.GetOrganizationID(done, dbconn).Rows[0]["REGISTRATIONNUMBER"]);
            // PAYER_ID comes from the IR8APARA row for the company and year.
            Assert.Equal("8", dal.GetOrganizationType(done, dbconn).Rows[0]["PAYER_ID"]);

            // Removes the pending header and its single detail row, but leaves the submitted
            // header.
            dal.DeleteAllIfNotSubmitted(Header(null, null, null), dbconn);
            Assert.Empty(dal.GetIrasApiHeaderByUserIDAndStatusAndCompanyCode(Header(null, null, "N"), dbconn).Rows);
            DataTable details = new DataTable();
            dbconn.FillTable("SELECT * FROM IRASAPI_DTL", false, ref details);
            // Of the three detail rows, the two under the submitted header remain.
            Assert.Equal(2, details.Rows.Count);
            // The submitted header still counts its two employees after the delete.
            Assert.Equal(2, System.Convert.ToInt32(dal.GetEmpCount(Header(null, null, "Y"), dbconn).Rows[0]["TOTAL_COUNT"]));
            // Deleting by batch and document ID removes the submitted header as well, so its
            // message can no longer be read.
            dal.DeleteHeader(Header("1", "IR8A", null), dbconn);
            Assert.Empty(dal.GetApiMessageSubmitted(done, dbconn).Rows);
        }
    }
}
