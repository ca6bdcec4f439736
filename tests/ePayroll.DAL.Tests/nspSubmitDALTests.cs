/*
 * Inserts NSP submission rows for two employer codes, loads them for one employer, employee and
 * month, and then deletes them all. The EMP_CLD calendar rows give E1 a Saturday marked O, a
 * Saturday marked W and a Monday marked W in March 2024.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class nspSubmitDALTests
    {
        [Fact]
        public void SubmittedEmployeesLoadWithTheirFirstWorkingSaturdayOfTheMonth()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_CLD (EMP_NO, [DATE], WORKCODE) VALUES ('E1', '2024-03-02', 'O')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_CLD (EMP_NO, [DATE], WORKCODE) VALUES ('E1', '2024-03-09', 'W')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_CLD (EMP_NO, [DATE], WORKCODE) VALUES ('E1', '2024-03-11', 'W')");
            nspSubmitDAL dal = new nspSubmitDAL();
            nsp obj = new nsp();
            obj.EmprCode = "ER1";
            obj.EmpNo = "E1";
            obj.EmpName = "Ali";
            obj.F_Cat = "A";
            obj.F_Code = "01";
            // SatDate matches the calendar's 2024-03-09 W entry. The other Saturday, 2024-03-02,
            // carries code O, and 2024-03-11 is a Monday.
            obj.SatDate = "2024-03-09";
            obj.LoginPeriod = "202403";
            dal.InsertNSPSubmit(obj, dbconn);
            // The same employee is submitted again under employer ER2, which the ER1 filter must
            // leave out.
            obj.EmprCode = "ER2";
            dal.InsertNSPSubmit(obj, dbconn);
            obj.EmprCode = "ER1";
            obj.EmpFromTo = "E1";
            obj.year = "2024";
            obj.month = "3";

            DataTable dt = dal.LoadNSPSubmit(dbconn, obj);

            Assert.Equal(string.Empty, dbconn.ErrMsg);
            Assert.Single(dt.Rows);
            Assert.Equal("Ali", dt.Rows[0]["EMP_NAME"]);
            // FORMULA_CODE is F_Cat followed by F_Code, so A + 01 = A01. The date comes back as
            // day/month/year text.
            Assert.Equal("A01", dt.Rows[0]["FORMULA_CODE"]);
            Assert.Equal("09/03/2024", dt.Rows[0]["DATE_SAT_OFF"]);
            // DeleteNSPSubmit takes no filter, and the reload afterwards expects no rows.
            dal.DeleteNSPSubmit(dbconn);
            Assert.Empty(dal.LoadNSPSubmit(dbconn, obj).Rows);
        }
    }
}
