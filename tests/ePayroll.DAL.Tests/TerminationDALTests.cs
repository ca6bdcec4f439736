/*
 * Checks TerminationDAL on one employee's termination record: InsertTermination returns the new id
 * through a ref argument, UpdateWithDrawDate records a withdrawal, the load by employee returns
 * every stored field, and Delete removes the record. The asserts show where each Employee property
 * is stored, for example Notice_by in TENDER_TYPE and TerminationReason in REASON_TERMINATE_CODE.
 */
using System;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.BO;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class TerminationDALTests
    {
        [Fact]
        public void InsertGivesTheIdThenWithdrawAndLoadByEmployee()
        {
            DbConnect dbconn = StandInDatabase.Open();
            Employee employee = new Employee();
            employee.No = "E1";
            employee.Notice_period = "30";
            employee.Remark = "Resigned";
            employee.IsWithDrawn = "0";
            employee.IsReEmploy = "1";
            employee.Reason = "Better offer";
            employee.Notice_by = "E";
            employee.TerminationReason = "RES";
            employee.ServiceYear = "5.5";
            employee.Myage = "35";
            employee.TenderDate = new DateTime(2024, 5, 1);
            employee.TerminationDate = new DateTime(2024, 5, 31);
            employee.LastDateOfWork = new DateTime(2024, 5, 30);
            TerminationDAL dal = new TerminationDAL();
            int autoId = 0;
            // autoId starts at 0 and holds the id of the new row afterwards, 1 on an empty table.
            dal.InsertTermination(employee, ref autoId, dbconn);
            Assert.Equal(1, autoId);
            // The update is keyed on AutoID, so the returned id is copied into the employee as the
            // string "1".
            employee.AutoID = "1";
            employee.IsWithDrawn = "1";
            employee.WithdrawnDate = new DateTime(2024, 5, 15);
            // DateTime.MinValue for both dates is expected to be stored as DBNull, as the asserts
            // on TERMINATION_DATE and LAST_DAY_WORK check.
            employee.TerminationDate = DateTime.MinValue;
            employee.LastDateOfWork = DateTime.MinValue;

            dal.UpdateWithDrawDate(employee, dbconn);

            DataTable dt = dal.LoadTerminationRecordByEmpNo(employee, dbconn);
            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("1", row["IS_WITHDRAWN"]);
            Assert.Equal(new DateTime(2024, 5, 15), Convert.ToDateTime(row["WITHDRAWN_DATE"]));
            Assert.Equal(DBNull.Value, row["TERMINATION_DATE"]);
            Assert.Equal(DBNull.Value, row["LAST_DAY_WORK"]);
            // TenderDate was not changed before the update and keeps the inserted 2024-05-01.
            Assert.Equal(new DateTime(2024, 5, 1), Convert.ToDateTime(row["TENDER_DATE"]));
            Assert.Equal("30", row["NOTICE_PRD"]);
            Assert.Equal("E", row["TENDER_TYPE"]);
            Assert.Equal("RES", row["REASON_TERMINATE_CODE"]);
            Assert.Equal("Better offer", row["REASON"]);
            Assert.Equal("1", row["IS_REEMPLOYMENT"]);
            // ServiceYear is given as the string "5.5" and reads back as a decimal, while Myage
            // reads back as the string "35".
            Assert.Equal(5.5m, Convert.ToDecimal(row["SERVICE_YEAR"]));
            Assert.Equal("35", row["AGE"]);
            dal.Delete(employee, dbconn);
            Assert.Empty(dal.LoadTerminationRecord(employee, dbconn).Rows);
        }
    }
}
