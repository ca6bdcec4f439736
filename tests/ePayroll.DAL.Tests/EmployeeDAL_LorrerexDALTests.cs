/*
 * Covers two EmployeeDAL calls driven by dictionaries. StatutorySave writes work pass and levy
 * fields keyed by column name, and UpdateEmpCol copies pay parameter flags onto an employee. Both
 * are checked through GetEmpByEmpNo, which takes the employee key in a dictionary and returns a
 * table whose first row is read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lorrerex.DbUtil;
using Lorrerex.eSolution.ePayroll.DAL;
using Xunit;

namespace ePayroll.DAL.Tests
{
    public class EmployeeDAL_LorrerexDALTests
    {
        [Fact]
        public void StatutorySaveStoresThePassWithEmptyDatesAsNullAndGetEmpByEmpNoReadsItBack()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PAYITEM_MY (EMP_NO) VALUES ('E1')");
            // Each key names a column. Empty date strings are expected back as DBNull, while
            // filled dates come back as DateTime values.
            Dictionary<string, object> paramEE = new Dictionary<string, object>
            {
                { "EMP_NO", "E1" }, { "EMP_PASS_AC_NO", "WP123" }, { "WP_TYPE", "S" }, { "EP_TYPE", "" }, { "RENEWAL", "Y" },
                { "FWL_TO_PR_DATE", "" }, { "PR_APPROVE_DATE", "" }, { "NTL_DATE", "" }, { "EMP_PASS_ISSUE_DATE", "2024-01-15" },
                { "WORKPERMIT_DURATION", "24" }, { "EMP_PASS_EXPIRY", "2026-01-14" }, { "EMP_PASS_CANCEL", "" }, { "FUND_LEVY", "A1" }
            };
            EmployeeDAL dal = new EmployeeDAL();

            dal.StatutorySave(dbconn, paramEE);

            DataRow row = dal.GetEmpByEmpNo(dbconn, new Dictionary<string, object> { { "EMP_NO", "E1" } }).Rows[0];
            Assert.Equal("WP123", row["EMP_PASS_AC_NO"]);
            Assert.Equal("S", row["WP_TYPE"]);
            Assert.Equal("Y", row["RENEWAL"]);
            Assert.Equal(DBNull.Value, row["PR_APPROVE_DATE"]);
            Assert.Equal(new DateTime(2024, 1, 15), row["EMP_PASS_ISSUE_DATE"]);
            // WORKPERMIT_DURATION is passed as the string 24 and read back as the same string.
            Assert.Equal("24", row["WORKPERMIT_DURATION"]);
            Assert.Equal(new DateTime(2026, 1, 14), row["EMP_PASS_EXPIRY"]);
            Assert.Equal(DBNull.Value, row["EMP_PASS_CANCEL"]);
            Assert.Equal("A1", row["FUND_LEVY"]);
        }

        [Fact]
        public void UpdateEmpColWritesThePayParametersDecimalAsSqlServerWritesItAsText()
        {
            DbConnect dbconn = StandInDatabase.Open();
            StandInDatabase.Execute(dbconn, "INSERT INTO EMPLOYEE (EMP_NO) VALUES ('E1')");
            StandInDatabase.Execute(dbconn, "INSERT INTO EMP_PAYITEM_MY (EMP_NO) VALUES ('E1')");
            // DEDUCT_MID_CPF feeds IS_MID_DEDUCT_EPF and DEDUCT_MID_SOCSO feeds
            // IS_MID_DEDUCT_SOCSO on the employee.
            StandInDatabase.Execute(dbconn, "INSERT INTO PAYPARA1 (DEDUCT_MID_CPF, DEDUCT_MID_SOCSO) VALUES ('Y', 1)");
            EmployeeDAL dal = new EmployeeDAL();

            // Only EMP_NO is passed, and the flag values come from PAYPARA1, so that table must
            // hold a row before the call.
            dal.UpdateEmpCol(new Dictionary<string, object> { { "EMP_NO", "E1" } }, dbconn);

            DataRow row = dal.GetEmpByEmpNo(dbconn, new Dictionary<string, object> { { "EMP_NO", "E1" } }).Rows[0];
            Assert.Equal("Y", row["IS_MID_DEDUCT_EPF"]);
            Assert.Equal("1.00", row["IS_MID_DEDUCT_SOCSO"]); // DECIMAL(18,2) into NVARCHAR
        }
    }
}
