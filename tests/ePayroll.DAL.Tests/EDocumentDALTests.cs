/*
 * Checks EDocumentDAL. Documents are stored with text content, name, extension, employee, company
 * and size. They are read back by employee number and by file ID, and deleted by file ID. An
 * upload date left unset is stored as null.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EDocumentDALTests
    {
        [Fact]
        public void InsertThenGetByEmployeeAndByFileIDAndDelete()
        {
            DbConnect dbconn = StandInDatabase.Open();
            EDocumentDAL dal = new EDocumentDAL();
            // FileContent is stored and returned as the same string.
            dal.Insert(new EDocument { FileContent = "JVBERi0=", FileName = "contract", FileExtension = ".pdf", EmpNo = "E1", CompanyCode = "LRX", filesize = "5", UPLOAD_DATE = new DateTime(2024, 3, 1) }, dbconn);
            dal.Insert(new EDocument { FileContent = "x", FileName = "other", FileExtension = ".txt", EmpNo = "E2", CompanyCode = "LRX", filesize = "1" }, dbconn);

            // Only the first employee's document comes back. Its FILEID is 1 because the table
            // starts empty.
            DataTable dt = dal.GetByEmpNo(new FilterBy { EmpNo = "E1" }, dbconn);

            Assert.Single(dt.Rows);
            DataRow r = dt.Rows[0];
            Assert.Equal(1, Convert.ToInt32(r["FILEID"]));
            Assert.Equal("JVBERi0=", r["FILECONTENT"]);
            Assert.Equal("contract", r["FILENAME"]);
            Assert.Equal(".pdf", r["FILEEXTENSION"]);
            Assert.Equal("LRX", r["CompanyCode"]);
            Assert.Equal("5", r["FileSize"]);
            Assert.Equal(new DateTime(2024, 3, 1), r["UPLOAD_DATE"]);
            // The second document had no UPLOAD_DATE, so the value comes back as DBNull rather
            // than a default date.
            Assert.Equal(DBNull.Value, dal.GetByFileID(new EDocument { FieldID = "2" }, dbconn).Rows[0]["UPLOAD_DATE"]);
            // FieldID carries the FILEID that GetByFileID and DeleteByFieldID both match on.
            dal.DeleteByFieldID(new EDocument { FieldID = "1" }, dbconn);
            Assert.Empty(dal.GetByFileID(new EDocument { FieldID = "1" }, dbconn).Rows);
        }
    }
}
