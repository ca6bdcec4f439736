/*
 * Checks TDetailDAL on the column details of one header (THID 7): insert fills in ids, update by
 * id, loads by header, by an id list and of the first table name, and delete by id. Both details
 * come from one helper and differ only in column and external name.
 */
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class TDetailDALTests
    {
        /// <summary>
        /// Builds a detail for EMPLOYEE under header 7 with category "1", which reads back as
        /// TDMappingType "1".
        /// </summary>
        private static TDetail NewDetail(string column, string external)
        {
            TDetail detail = new TDetail();
            detail.THeader.THID = 7;
            detail.TDTableName = "EMPLOYEE";
            detail.TDColumnName = column;
            detail.TDColumnType = "CHAR";
            detail.TDFormat = "";
            detail.TDFormula = "";
            detail.TDLength = "10";
            detail.TDExternalColumnName = external;
            detail.Category.ID = "1";
            return detail;
        }

        [Fact]
        public void InsertUpdateAndLoadTheHeadersDetails()
        {
            DbConnect dbconn = StandInDatabase.Open();
            TDetailDAL dal = new TDetailDAL();
            TDetail empNo = NewDetail("EMP_NO", "Staff No");
            dal.Insert(empNo, dbconn);
            TDetail name = NewDetail("EMP_NAME", "Name");
            dal.Insert(name, dbconn);
            // Insert writes each new id back, so the second detail gets TDID 2.
            Assert.Equal(2, name.TDID);
            name.TDLength = "40";
            name.TDColumnType = "VARCHAR";

            dal.UpdatebyID(name, dbconn);

            DataTable dt = dal.LoadTdExternalColumnNamebyTheader(empNo.THeader, dbconn);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("Name", dt.Rows[1]["TdExternalColumnName"]);
            Assert.Equal("VARCHAR", dt.Rows[1]["TDCOLUMNTYPE"]);
            Assert.Equal(40, System.Convert.ToInt32(dt.Rows[1]["TDLength"]));
            Assert.Equal("EMPLOYEE", dal.LoadFirstTdTableNamebyTHeader(empNo.THeader, dbconn));
            // The ids are passed as one comma-separated string, and both details come back.
            DataTable sorted = dal.LoadBySortedID("2,1", dbconn);
            Assert.Equal(2, sorted.Rows.Count);
            Assert.Equal("1", dal.Load(empNo.THeader, dbconn).Rows[0]["TDMappingType"].ToString());
            dal.DeletebyID(empNo, dbconn);
            // After the EMP_NO detail is deleted, EMP_NAME is the first remaining column of the
            // header.
            Assert.Equal("EMP_NAME", dal.LoadTdColumnNamebyTHeader(empNo.THeader, dbconn).Rows[0]["TDColumnName"]);
        }
    }
}
